/*
 * Shows a confirmation panel listing a composition's skill and ability items, with one layout when
 * some items are marked for salvage and another when none are. In the salvage case it fills
 * blank-book counters, then sends the marked ids in a precheck request. The yes button is enabled
 * only when the response status is 0. Status 1 or 2 instead prepares a buy popup. A successful
 * purchase writes the new owned count into exeData and calls Show again with the same arguments,
 * which repeats the precheck. Show must run first, because the callbacks read the exeData,
 * allItemData and salvageItemData fields it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompositionSkillBookSalvage : MonoBehaviour
{
	[SerializeField]
	AssetBundleLoader loader;
	[SerializeField]
	BuyBlankBookPopup buyPopup;
	[SerializeField]
	UIScrollView scrollView;
	[SerializeField]
	GameObject prefab;
	[SerializeField]
	GameObject salvageGroup;
	[SerializeField]
	GameObject noneGroup;
	[SerializeField]
	UILabel salvageMsgLabel;
	[SerializeField]
	UITable counterTable;
	[SerializeField]
	BlankBookCounter skillCounter;
	[SerializeField]
	BlankBookCounter abilityCounter;
	[SerializeField]
	UILabel noneMsgLabel;
	[SerializeField]
	GameObject buyBlankbookButton;

	[SerializeField]
	Commons.LongTap yesButton;

	// レアルくんボーナスのメッセージ表示先
	[SerializeField]
	UIBalloon rookieBonusMessage;
	[SerializeField]
	UISprite wakabaMark;

	// レアル君分色付け
	[SerializeField]
	UILabel beforeSBlankNum;
	[SerializeField]
	UILabel afterSBlankNum;
	[SerializeField]
	UILabel beforeABlankNum;
	[SerializeField]
	UILabel afterABlankNum;

	/// <summary>
	/// Created on the first precheck that returns status 1 or 2, then reused by later calls to
	/// Show.
	/// </summary>
	private BonusData.Loaders loaders;
	private CompositionData.CompositionExecute exeData;
	private List<CompositionResult.SkillItem> allItemData;
	/// <summary>
	/// Null means no item is marked for salvage. OnInitializeItem and OnPressButton branch on this
	/// to choose the list and the ids they use.
	/// </summary>
	private List<CompositionResult.SkillItem> salvageItemData;
	private System.Action<bool, int[]> onSetSkills;

	internal void Show(CompositionData.CompositionExecute exeData, List<CompositionResult.SkillItem> allItemData, System.Action<bool, int[]> onSetSkills)
	{
		// Yes stays disabled until a precheck answers 0. The no-salvage branch enables it
		// directly.
		yesButton.isEnabled = false;
		this.gameObject.SetActive(true);
		// Cleared so a list from an earlier call cannot survive a re-show that has no salvage
		// items.
		salvageItemData = null;
		this.exeData = exeData;
		this.allItemData = allItemData;
		this.onSetSkills = onSetSkills;

		// Examples: items of both types give CMPS_SKILL_AND_ABILITY, abilities only give
		// CMN_ABILITY, skills only give CMN_SKILL, and an empty list gives an empty string.
		string noticeItemName = String.Empty;
		if (allItemData.Any(i => i.type == Composition.TYPE.ABILITY))
		{
			noticeItemName = allItemData.Any(i => i.type == Composition.TYPE.SKILL)
				? Localization.Get("CMPS_SKILL_AND_ABILITY")
				: Localization.Get("CMN_ABILITY");
		}
		else
		{
			noticeItemName = allItemData.Any(i => i.type == Composition.TYPE.SKILL)
				? Localization.Get("CMN_SKILL")
				: String.Empty;
		}

		if (allItemData.Count(i => i.data.isSalvage) > 0)
		{
			salvageItemData = allItemData.Where(i => i.data.isSalvage).ToList();
			salvageGroup.SetActive(true);
			noneGroup.SetActive(false);
			salvageMsgLabel.text = Localization.Format("CMPS_CONFIRM_SALVAGE", noticeItemName);

			// Each counter hides itself when its type has no salvage items, because Init activates
			// it only when consume > 0.
			skillCounter.Init(exeData.num_sk_blankbook,
				salvageItemData.Count(i => i.type == Composition.TYPE.SKILL),
				// レアルくんが使用可能か
				exeData.isRookieBonusAvailable);
			abilityCounter.Init(exeData.num_ab_blankbook,
				salvageItemData.Count(i => i.type == Composition.TYPE.ABILITY),
				// レアルくんが使用可能か
				exeData.isRookieBonusAvailable);
			// レアルくんボーナス表示
			controlRookieBonus(exeData.isRookieBonusAvailable);

			// Runs after the counters have changed their visibility, so only the shown rows are
			// laid out.
			counterTable.Reposition();
			Commons.ScrollViewUtility.SetScrollView(scrollView, prefab, salvageItemData, OnInitializeItem, 7);

			// The precheck reads salvageItemData, so it is only called from this branch where the
			// list is non-null.
			UpdateBuyButton();
		}
		else
		{
			salvageGroup.SetActive(false);
			noneGroup.SetActive(true);
			noneMsgLabel.text = Localization.Format("CMPS_CONFIRM_NO_SALVAGE", noticeItemName);

			Commons.ScrollViewUtility.SetScrollView(scrollView, prefab, allItemData, OnInitializeItem, 7);

			// With nothing to salvage, no blank books are consumed and no precheck is made.
			yesButton.isEnabled = true;

			buyBlankbookButton.SetActive(false);
			// レアルくんボーナス非表示
			controlRookieBonus(false);
		}
	}

	/// <summary>
	/// Fills a recycled row. realIndex indexes whichever list Show passed to SetScrollView, and the
	/// same null check picks that list here.
	/// </summary>
	public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
	{
		var c = obj.GetComponent<CompositionResultSkillItem>();
		c.useButton = false;
		// Tapping a row opens the skill book detail scene for that item's master id.
		c.onClickThis = master =>
		{
			MonoSingleton<SceneManager>.instance.AddScene(
				SceneId.SkillBookDetail,
				new SkillBookDetail.Param(master.id));
		};

		var item = salvageItemData != null ? salvageItemData[realIndex] : allItemData[realIndex];

		c.type = item.type;
		c.data = item.data;
		c.isSelectable = false;
	}


	/// <summary>
	/// Sends the master ids of the salvage items and shows the loading overlay until a response
	/// branch hides it. If the response has no status key, none of the branches run and the overlay
	/// is not hidden here.
	/// </summary>
	void UpdateBuyButton()
	{
		var ps = new ProtocolService.DefaultService();

		ps.url = "card/booklize/some/precheck/";

		ps.requestObject.param.Add(
			"skillids",
			salvageItemData.Select(i => i.data.master.id).ToArray());

		ps.onRecieveResponse += response =>
		{
			var dict = response.responseObject.param;
			object statusData;
			if (dict.TryGetValue("status", out statusData))
			{
				// int.Parse throws if the status is not numeric text.
				var status = int.Parse(statusData.ToString());
				switch (status)
				{
					case 0:
						buyBlankbookButton.SetActive(false);
						yesButton.isEnabled = true;
						MonoSingleton<SceneManager>.instance.HideLoading();
						break;

					// The status is passed on as shortType. OnBuyBlankbook and the popup read 1 as
					// skill books and 2 as ability books.
					case 1:
					case 2:
						yesButton.isEnabled = false;
						buyBlankbookButton.SetActive(true);
						if (loaders == null)
						{
							loaders = new BonusData.Loaders(loader);
						}
						buyPopup.Init(loaders, dict, status, OnBuyBlankbook);

						// The handler clears onLoad on its first run. This way it fires once per
						// Load, and the handler added on the next precheck does not stack on an
						// old one.
						loader.onLoad.Add(new EventDelegate(delegate
						{
							loader.onLoad.Clear();
							MonoSingleton<SceneManager>.instance.HideLoading();
						}));
						loader.Load();
						break;

					default:
						Debug.LogError(string.Format("Status Error!:{0}", statusData));
						MonoSingleton<SceneManager>.instance.HideLoading();
						break;


				}
			}
		};

		ps.isLoading = false;
		ProtocolManager.Request(ps);

		MonoSingleton<SceneManager>.instance.ShowLoading(false);
	}

	/// <summary>
	/// A button named "yes" passes true and the ids to the callback without hiding the panel. The
	/// ids are re-filtered from allItemData, or null when nothing is salvaged. Any other button
	/// hides the panel.
	/// </summary>
	public void OnPressButton(GameObject go)
	{
		if (go.name == "yes")
		{
			if (onSetSkills != null)
			{
				if (salvageItemData != null)
				{
					onSetSkills(true, allItemData.Where(i => i.data.isSalvage).Select(i => i.data.master.id).ToArray());
				}
				else
				{
					onSetSkills(true, null);
				}
			}
		}
		else
		{
			Hide();
		}
	}

	internal void Hide()
	{
		this.gameObject.SetActive(false);
	}

	public void OnClickBuyBlankbookButton()
	{
		buyPopup.Show();
	}

	public void OnClickBuyBlankbookPopupCloseButton()
	{
		buyPopup.Hide();
	}

	/// <summary>
	/// Handles the purchase response. Status 1 closes the popup and opens the shop, and reopens the
	/// popup after stones reload. Other statuses are ignored.
	/// </summary>
	void OnBuyBlankbook(int shortType, System.Collections.Generic.IDictionary<string, object> data)
	{
		object param;
		if (data.TryGetValue("status", out param))
		{
			switch (int.Parse(param.ToString()))
			{
				case 0:
					if (data.TryGetValue("owned", out param))
					{
						if (shortType == 1)
						{
							exeData.num_sk_blankbook = int.Parse(param.ToString());
						}
						else if (shortType == 2)
						{
							exeData.num_ab_blankbook = int.Parse(param.ToString());
						}
						else
						{
							Debug.LogError(string.Format("Invalid short item type!:{0}", shortType));
						}
					}
					buyPopup.ShowResult();
					// Re-running Show rebuilds the counters from the updated count and requests a
					// new precheck.
					Show(exeData, allItemData, onSetSkills);
					break;

				case 1:
					buyPopup.Hide();
					MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onReloadStone = buyPopup.Show;
					MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(String.Empty);
					break;
			}
		}
	}

	/// <summary>
	/// Shows owned blank books before and after salvage. For example, own 5 and consume 2 show 5
	/// then 3. With the rookie bonus they show 5 then 5.
	/// </summary>
	[System.Serializable]
	class BlankBookCounter
	{
		[SerializeField]
		GameObject baseObject;
		[SerializeField]
		ShopCurrency beforeCount;
		[SerializeField]
		ShopCurrency afterCount;

		internal void Init(int own, int consume, bool isRookieBonus = false)
		{
			baseObject.SetActive(consume > 0);
			beforeCount.num = own;
			// レアルくんボーナスが使用可能であれば消費数を0に
			if (isRookieBonus)
			{
				consume = 0;
			}
			afterCount.num = own - consume;
		}
	}

	[System.Serializable]
	class BuyBlankBookPopup
	{
		[SerializeField]
		GameObject baseObject;
		[SerializeField]
		CharacterDetailBrankBookBuyConfirmPopup confirm;
		[SerializeField]
		GameObject result;
		[SerializeField]
		UILabel resultLabel;

		BonusData.Loaders loaders;
		System.Action<int, System.Collections.Generic.IDictionary<string, object>> callback;

		BonusData.Item buyItem;

		int shortType;
		int price;
		int num = 1;

		internal void Init(BonusData.Loaders loaders, Dictionary<string, object> data, int shortType, System.Action<int, System.Collections.Generic.IDictionary<string, object>> callback)
		{
			this.loaders = loaders;
			this.shortType = shortType;
			this.callback = callback;

			object param;
			if (data.TryGetValue("item", out param))
			{
				buyItem = new BonusData.Item(loaders, param as System.Collections.Generic.IDictionary<string, object>);
			}
			if (data.TryGetValue("price", out param))
			{
				price = int.Parse(param.ToString());
			}
			if (data.TryGetValue("num", out param))
			{
				num = int.Parse(param.ToString());
			}

			confirm.onClickCancel = Hide;
			confirm.onClickNo = Hide;
			confirm.onClickYes = ExecuteBuy;
		}

		/// <summary>
		/// Depends on Init having set loaders and buyItem.
		/// </summary>
		internal void Show()
		{
			baseObject.SetActive(true);
			confirm.IconInitPopup(loaders, buyItem, price, num);
			result.SetActive(false);
		}

		internal void ShowResult()
		{
			confirm.gameObject.SetActive(false);
			result.SetActive(true);
			// Uses the singular format when num is 1 or less. shortType 1 names the skill item,
			// and any other value names the ability item.
			resultLabel.text = Localization.Format(num <= 1 ? "BOOK_CREATE_BUY_FORMAT" : "BOOK_CREATE_BUY_FORMAT_ANY",
				(shortType == 1 ? Localization.Get("CMN_SKILL_BOOKLIZE_ITEM") : Localization.Get("CMN_ABILITY_BOOKLIZE_ITEM")),
				num);
		}

		internal void Hide()
		{
			baseObject.SetActive(false);
			confirm.gameObject.SetActive(false);
			result.SetActive(false);
		}

		/// <summary>
		/// Posts the type and count. The callback receives the raw response parameters together
		/// with shortType.
		/// </summary>
		void ExecuteBuy()
		{
			var ps = new ProtocolService.DefaultService();

			ps.url = "card/buyblank/";
			
			ps.requestObject.param.Add("type", shortType);
			ps.requestObject.param.Add("num", num);
			
			ps.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response)
			{
				if (callback != null)
				{
					callback(shortType, response.responseObject.param);
				}
			};

			ps.isLoading = false;
			ProtocolManager.Request(ps);
		}
	}
	///////////////////////////////
	/// 若葉君分
	///////////////////////////////
	private void controlRookieBonus(bool isRookieBonusAvailable)
	{
		// Only acts when the bonus is available and there is a message to show.
		if (isRookieBonusAvailable && !String.IsNullOrEmpty(exeData.rookieBonusMessage))
		{
			rookieBonusMessage.text = exeData.rookieBonusMessage;
			// Puts the mark 20 units left of the balloon label's left edge, assuming the label is
			// centered. For example, a width of 200 gives x = -120.
			wakabaMark.transform.localPosition = new Vector3((rookieBonusMessage.label.width / 2f * -1f) - 20f, wakabaMark.transform.localPosition.y, wakabaMark.transform.localPosition.z);
			// Wraps the current count text in NGUI color markup, which turns it green up to the
			// [-] tag.
			beforeSBlankNum.text = String.Format("[00ff00]{0}[-]", beforeSBlankNum.text);
			afterSBlankNum.text = String.Format("[00ff00]{0}[-]", afterSBlankNum.text);
			beforeABlankNum.text = String.Format("[00ff00]{0}[-]", beforeABlankNum.text);
			afterABlankNum.text = String.Format("[00ff00]{0}[-]", afterABlankNum.text);
		}
		else
		{
			rookieBonusMessage.text = String.Empty;
		}
	}
}
