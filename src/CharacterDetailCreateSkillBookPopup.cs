/*
 * Runs the popup that turns a character's skill into a skill book. Show stores a Data snapshot and
 * opens either the move notice or the confirm view. Confirming sends an execute request. That
 * request either opens the result view or, when the player lacks blank books, opens the buy popup.
 * A successful purchase updates the owned count in Data and leads back to the confirm view.
 * Finishing reloads the character detail scene for the same character.
 */
using CharacterDetailData;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterDetailCreateSkillBookPopup : MonoBehaviour
{
	public delegate void OnClick();

	/// <summary>
	/// Snapshot of everything the popup shows and sends, built once per Show from the detail
	/// screen's data.
	/// </summary>
	public class Data
	{
		public int slotIndex;

		public string targetCid;

		public BonusData.Item itemData;

		public int consumeNum;

		public int consumeItemPrice;

		public MasterData.Item itemMaster;

		public MasterData.Character charMaster;

		public MasterData.Skill skillMaster;

		public string typeName = "スキル";

		public string booklizeConfirmFormat = string.Empty;

		public BonusData.Loaders loaders;

		/// <summary>
		/// Master lookups go through DataManager: the character by detail.mid and the skill by
		/// skillId. skillMaster must be non-null because typeName reads its type here.
		/// </summary>
		public Data(CharacterDetailData.Detail detail, CharacterDetailData.BooklizeData booklizeData, string skillId)
		{
			slotIndex = booklizeData.slotIndex;
			targetCid = detail.cid;
			itemData = booklizeData.booklizeItem;
			consumeNum = booklizeData.consumeBooklizeItemNum;
			consumeItemPrice = booklizeData.consumeItemPrice;
			booklizeConfirmFormat = detail.booklizeConfirmFormat;
			charMaster = MonoSingleton<DataManager>.instance.GetCharacter(detail.mid);
			skillMaster = MonoSingleton<DataManager>.instance.GetSkill(skillId);
			itemMaster = booklizeData.booklizeItemMaster;
			// The label becomes "アビリティ" only when the detail allows ability naming and the skill's
			// type is 2; otherwise it stays "スキル".
			typeName = ((detail.isUseAblityBookName && skillMaster.type == 2) ? "アビリティ" : "スキル");
			loaders = booklizeData.loaders;
		}

		/// <summary>
		/// Called after a purchase so the confirm view's current and after counts use the new owned
		/// number.
		/// </summary>
		public void UpdateOwnItemNum(int num)
		{
			itemData.num = num;
		}
	}

	[Serializable]
	private class BaseView
	{
		[SerializeField]
		private GameObject popupBase;

		public bool isShowing
		{
			get
			{
				return popupBase.activeSelf;
			}
		}

		public void Show()
		{
			popupBase.SetActive(true);
		}

		public void Hide()
		{
			popupBase.SetActive(false);
		}
	}

	[Serializable]
	private class MoveView : BaseView
	{
		[SerializeField]
		private UILabel descLabel;

		public void Show(Data data)
		{
			descLabel.text = string.Format("{1}ブック生成は{0}キャラクター一覧の{0}詳細から実行してください。", Environment.NewLine, data.typeName);
			Show();
		}
	}

	[Serializable]
	private class ConfirmView : BaseView
	{
		[SerializeField]
		private UILabel titleLabel;

		[SerializeField]
		private UILabel descLabel1;

		[SerializeField]
		private UILabel descLabel2;

		[SerializeField]
		private UILabel currentNum;

		[SerializeField]
		private UILabel afterNum;

		public void Show(Data data)
		{
			titleLabel.text = string.Format("{0}ブック生成", data.typeName);
			// booklizeConfirmFormat comes from the server detail and is filled as {0} newline, {1}
			// item name, {2} character name, {3} skill name, {4} type name.
			descLabel1.text = string.Format(data.booklizeConfirmFormat, Environment.NewLine, data.itemMaster.name, data.charMaster.name, data.skillMaster.name, data.typeName);
			descLabel2.text = string.Format("{0}ブックを生成しますか？", data.typeName);
			currentNum.text = data.itemData.num.ToString("#,0");
			// The count after creation is owned minus consumed. For example, 5 owned and 3
			// consumed shows "2". "#,0" adds group separators, so 1234 shows "1,234".
			afterNum.text = (data.itemData.num - data.consumeNum).ToString("#,0");
			Color color;
			// A negative result turns the label red, and zero or more turns it yellow. For
			// example, 2 owned and 3 consumed shows "-1" in red.
			if (ColorUtility.TryParseHtmlString((data.itemData.num - data.consumeNum < 0) ? "#FF0000" : "#FFFF00", out color))
			{
				afterNum.color = color;
			}
			Show();
		}
	}

	[Serializable]
	private class BuyResultView : BaseView
	{
		[SerializeField]
		private UILabel descLabel;

		public void Show(Data data)
		{
			descLabel.text = string.Format("{0}を購入しました。", data.itemMaster.name);
			Show();
		}
	}

	[Serializable]
	private class CreateResultView : BaseView
	{
		[SerializeField]
		private CompositionSkillBookItem skillBookItem;

		[SerializeField]
		private UILabel presentLabel;

		public void Show(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			skillBookItem.asset = loaders.iconAsset;
			// The present label is hidden first, so it only appears when the response carries
			// "present_desc".
			presentLabel.gameObject.SetActive(false);
			object value;
			if (data.TryGetValue("bookdata", out value))
			{
				// The "bookdata" entry is parsed into a SkillBookInfo. Its icon data is copied
				// from the book's own mid, cid and master attribute and rarity.
				CompositionData.SkillBookInfo bookInfo = new CompositionData.SkillBookInfo(value as IDictionary<string, object>);
				bookInfo.iconData = new CharacterIconBase.Data
				{
					mid = bookInfo.mid,
					cid = bookInfo.cid,
					attr = bookInfo.master.attr,
					rare = bookInfo.master.rare
				};
				skillBookItem.data = bookInfo;
			}
			if (data.TryGetValue("present_desc", out value))
			{
				// The server text is used as a format string whose {0} becomes a newline.
				presentLabel.text = string.Format(value.ToString(), Environment.NewLine);
				presentLabel.gameObject.SetActive(true);
			}
			Show();
		}
	}

	[SerializeField]
	private MoveView moveView;

	[SerializeField]
	private ConfirmView confirmview;

	[SerializeField]
	private CharacterDetailBrankBookBuyConfirmPopup buyConfirmPopup;

	[SerializeField]
	private BuyResultView buyResultView;

	[SerializeField]
	private CreateResultView createResultView;

	/// <summary>
	/// Set by Show and read by every click handler and response callback.
	/// </summary>
	private Data data;

	/// <summary>
	/// Assigned only in Show's enabled branch. The execute and buy handlers pass it on, so they
	/// depend on Show having run with enable true.
	/// </summary>
	private BonusData.Loaders loaders;

	private void Awake()
	{
		// Declining the purchase closes the buy popup and reopens the confirm view with the same
		// data.
		buyConfirmPopup.onClickNo += delegate
		{
			buyConfirmPopup.gameObject.SetActive(false);
			confirmview.Show(data);
		};
		buyConfirmPopup.onClickYes = OnClickBuyBlankBook;
	}

	/// <summary>
	/// Every sub-view is hidden first so exactly one is visible afterwards: the move notice when
	/// enable is false, the confirm view otherwise.
	/// </summary>
	public void Show(Data data, bool enable)
	{
		this.data = data;
		base.gameObject.SetActive(true);
		moveView.Hide();
		confirmview.Hide();
		buyConfirmPopup.gameObject.SetActive(false);
		buyResultView.Hide();
		createResultView.Hide();
		if (!enable)
		{
			moveView.Show(data);
		}
		else
		{
			loaders = data.loaders;
			confirmview.Show(data);
		}
	}

	public void Hide()
	{
		// Closing while the result is shown reloads the detail scene, so the screen picks up the
		// new book state instead of just hiding.
		if (createResultView.isShowing)
		{
			OnClickFinishBooklize();
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	public void OnClickBooklizeExecute()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "card/booklize/execute/";
		service.request.param.Add("cid", data.targetCid);
		service.request.param.Add("skillid", data.skillMaster.id);
		service.request.param.Add("slotidx", data.slotIndex);
		// Status 0 means the book was created, and the whole response goes to the result view.
		// Status 1 opens the blank-book purchase at consumeItemPrice. The loading overlay is
		// cleared in every case.
		service.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response)
		{
			confirmview.Hide();
			IDictionary<string, object> param = response.responseObject.param;
			object value;
			if (param.TryGetValue("status", out value))
			{
				switch (int.Parse(value.ToString()))
				{
				case 0:
					createResultView.Show(loaders, param);
					break;
				case 1:
					buyConfirmPopup.IconInitPopup(loaders, data.itemData, data.consumeItemPrice);
					break;
				}
			}
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		};
		// The request's own loading display is turned off, and the overlay is shown here after the
		// request is queued instead.
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnClickBuyBlankBook()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "card/booklize/buyitem/";
		service.request.param.Add("skillid", data.skillMaster.id);
		service.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response)
		{
			IDictionary<string, object> param = response.responseObject.param;
			object value;
			// A "success" entry carries the new owned count. Without it, the shop popup opens, and
			// its reload callback reopens the buy popup with the same item and price.
			if (param.TryGetValue("success", out value))
			{
				buyConfirmPopup.gameObject.SetActive(false);
				data.UpdateOwnItemNum(int.Parse(value.ToString()));
				buyResultView.Show(data);
			}
			else
			{
				MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onReloadStone = delegate
				{
					buyConfirmPopup.gameObject.SetActive(false);
					buyConfirmPopup.IconInitPopup(loaders, data.itemData, data.consumeItemPrice);
				};
				MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(string.Empty);
			}
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		};
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnClickCancelBuyBlankBook()
	{
		buyConfirmPopup.gameObject.SetActive(false);
		confirmview.Show(data);
	}

	public void OnClickBuyResult()
	{
		buyResultView.Hide();
		confirmview.Show(data);
	}

	/// <summary>
	/// Swaps to a fresh detail scene for the target character, with god-up and skill-book creation
	/// enabled.
	/// </summary>
	public void OnClickFinishBooklize()
	{
		MonoSingleton<SceneManager>.instance.SwapCurrentScene(SceneId.CharacterDetail, new CharacterDetailData.BootParam
		{
			cid = data.targetCid,
			enableGodUp = true,
			enableCreateSkillbook = true
		});
	}
}
