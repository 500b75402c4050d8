/*
 * Entry confirmation popup: Show fills either the data's confirm message or a localized prompt
 * naming the area set earlier via setSelectedAreaData, then lets the base popup display it.
 */
using UnityEngine;

using Pd;

namespace Tournament
{
	/// <summary>
	/// 入場のタップをした時に出るポップアップ
	/// 確認メッセージがある場合はそちらを出力
	/// 確認メッセージがない場合はチームエリアコンテンツで選択したエリアの名前を表示
	/// </summary>
	public class EntryConfirm : TournamentPopup
	{
		[SerializeField]
		private UILabel message;	// 確認メッセージ

		[SerializeField]
		private UILabel areaConfirmLabel;	// チームエリア選択コンテンツで選択したエリア名の表示

		/// <summary>
		/// Null until setSelectedAreaData runs; it must be set before Show for the area prompt to
		/// appear.
		/// </summary>
		private AreaData selectedArea;

		public override void Show(TournamentData data, UIPopup.Callback callback)
		{
			// The message takes priority; with neither a message nor an area, both labels keep
			// their previous state and text.
			if (!string.IsNullOrEmpty(data.confirmMessage))
			{
				message.text = data.confirmMessage;
				message.gameObject.SetActive(true);
				areaConfirmLabel.gameObject.SetActive(false);
			}
			else if (selectedArea != null)
			{
				message.gameObject.SetActive(false);
				areaConfirmLabel.gameObject.SetActive(true);
				areaConfirmLabel.text = Localization.Format("TNMT_AREA_SELECT_CONFIRM", selectedArea.name);
			}

			base.Show(data, callback);
		}

		/// <summary>
		/// 入場可能な場合
		/// 任意エリアに参加
		/// </summary>
		public void OnPressYes()
		{
			Close("yes");
		}

		public void setSelectedAreaData(AreaData selectedArea)
		{
			this.selectedArea = selectedArea;
		}
	}
}
