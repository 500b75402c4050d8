/*
 * Confirms ticket use before a multi-battle starts, with no server call. Show fills in the ticket
 * name and icons from the boot parameter and shows the count before and after use. It then
 * switches between a create layout, when enough tickets remain, and a confirm layout stating the
 * shortfall. The two button groups are toggled as opposites, and the grid is re-laid out before
 * the popup is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using Commons;

namespace MultiBattle {
	/// <summary>
	/// 開始時の消費チケットPANEL
	/// </summary>
	public class MultiBattlePopupTicket : MultiBattlePopupBase {
	
		/// <summary>
		/// 起動時パラメータ
		/// </summary>
		public class Param {

			public TicketData ticketData;
			public int totalTicket;
			public int useTicket;

			public Param(TicketData data, int total, int use) {
				this.ticketData = data;
				this.totalTicket = total;
				this.useTicket = use;
			}
		}

		/// <summary>
		/// 上のタイトル
		/// </summary>
		[SerializeField]
		private UILabel titleLabel;

		/// <summary>
		/// メッセージ
		/// </summary>
		[SerializeField]
		private UILabel msgLabel;

		/// <summary>
		/// Fromのテキスト
		/// </summary>
		[SerializeField]
		private UILabel fromLabel;

		/// <summary>
		/// Toのテキスト
		/// </summary>
		[SerializeField]
		private UILabel toLabel;

		/// <summary>
		/// グリッド
		/// </summary>
		[SerializeField]
		private UIGrid grid;

		/// <summary>
		/// 起動時パラメータ
		/// </summary>
		private Param bootParam;

		/// <summary>
		/// 作成ボタン群
		/// </summary>
		[SerializeField]
		private List<GameObject> createButtons = new List<GameObject>();

		/// <summary>
		/// 確認ボタン群
		/// </summary>
		[SerializeField]
		private List<GameObject> confirmButtons = new List<GameObject>();

		/// <summary>
		/// ラベル大アイコン
		/// </summary>
		[SerializeField]
		private List<UITexture> bigIcons = new List<UITexture>();

		/// <summary>
		/// ラベル小アイコン
		/// </summary>
		[SerializeField]
		private List<UITexture> smallIcons = new List<UITexture>();

		/// <summary>
		/// チケット名
		/// </summary>
		[SerializeField]
		private UILabel ticketName;

		/// <summary>
		/// 起動
		/// </summary>
		public override void Show(object param, UIPopup.Callback callback) {
			onClose = callback;
			bootParam = param as Param;
			if (bootParam == null) {
				// A bad parameter closes the popup with an empty string, before anything is drawn.
				Close(string.Empty);
				return;
			}

			gameObject.SetActive (true);

			// With no ticket data, the icons keep their current textures and the name falls back
			// to a localized label.
			if (bootParam.ticketData != null)
			{
				ticketName.text = bootParam.ticketData.master.name;
				foreach (var icon in bigIcons)
				{
					icon.mainTexture = bootParam.ticketData.bigIcon;
				}
				foreach (var icon in smallIcons)
				{
					icon.mainTexture = bootParam.ticketData.smallIcon;
				}
			}
			else {
				ticketName.text = Localization.Get("CMN_KIZUNA_TICKET");
			}

			int from = bootParam.totalTicket;
			// Example: total 5 and use 3 give 2, so the create layout is chosen. Total 1 and use 3
			// give -2, so the confirm layout says 2 are missing.
			int to = bootParam.totalTicket - bootParam.useTicket;

			fromLabel.text = from.ToString ();
			toLabel.text = to.ToString ();
			// A result of exactly 0 still counts as enough tickets.
			if (to >= 0) {
				titleLabel.text = Localization.Get ("MULTI_BTL_TICKET_TITLE_CREATE");
				// Uses ticketName.text, which is set above, so the name must be assigned before
				// this step.
				msgLabel.text = string.Format (Localization.Get ("MULTI_BTL_TICKET_MSG_FORMAT"), ticketName.text, bootParam.useTicket.ToString ());
				toLabel.color = Color.yellow;
				foreach (var button in createButtons) {
					button.SetActive (true);
				}
				foreach (var button in confirmButtons) {
					button.SetActive (false);
				}
			}
			else {
				titleLabel.text = Localization.Get ("MULTI_BTL_TICKET_TITLE_CONFIRM");
				// Negating to turns the shortfall into a positive count for the message.
				msgLabel.text = string.Format (Localization.Get ("MULTI_BTL_TICKET_NOTICKET_FORMAT"), ticketName.text, (-to).ToString ());
				toLabel.color = Color.red;
				foreach (var button in createButtons) {
					button.SetActive (false);
				}
				foreach (var button in confirmButtons) {
					button.SetActive (true);
				}
			}
			// Runs after the buttons are toggled, so the grid lays out the new set of active
			// buttons.
			grid.Reposition ();

			base.Show(onClose);
		}
	}
}
