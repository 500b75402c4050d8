/*
 * Lists titles that can be bought, meaning those with a price above zero. The list is narrowed by
 * the user's type filter and by a type mask from the caller, and a label shows how many of all
 * priced titles the player owns. Show stores the parent, mask and settings key, reads the player's
 * money, loads the saved sort settings and builds the list. The list recycles rows: at most 16
 * item objects are made, and OnInitializeItem binds each one to the title at its real index.
 * Tapping an enabled row opens the purchase confirmation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupTitleShop : TitlePopup
{
	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private GameObject itemPrefab;

	[SerializeField]
	private UISlider slider;

	[SerializeField]
	private UILabel itemCount;

	[SerializeField]
	private UILabel moneyLabel;

	[SerializeField]
	protected UILabel filterLabel;

	[SerializeField]
	private PopupTitleDetail titleDetail;

	[SerializeField]
	private PopupTitlePurchaseConfirm titlePurchaseConfirm;

	[SerializeField]
	private PopupTitleSort titleSort;

	private CharacterTitle parent;

	private UIPopup.Callback callback;

	private TitleData.TYPE filterMask;

	private long playerMoney;

	private List<CharacterTitle.UserTitle> contents = new List<CharacterTitle.UserTitle>();

	/// <summary>
	/// Key given to Show and returned by prefix; it is empty until Show runs.
	/// </summary>
	private string prefKey = string.Empty;

	public override string prefix
	{
		get
		{
			return prefKey;
		}
	}

	public void Show(CharacterTitle _parent, UIPopup.Callback _callback, TitleData.TYPE _mask, string _key)
	{
		parent = _parent;
		callback = _callback;
		filterMask = _mask;
		prefKey = _key;
		// Without player data the money counts as 0.
		playerMoney = ((!(MonoSingleton<DataManager>.instance.playerData == null)) ? MonoSingleton<DataManager>.instance.playerData.gran : 0);
		LoadSortParam();
		Init();
		Show(callback);
	}

	public override void OnTitleDataUpdate()
	{
		playerMoney = ((!(MonoSingleton<DataManager>.instance.playerData == null)) ? MonoSingleton<DataManager>.instance.playerData.gran : 0);
		Init();
	}

	private void Init()
	{
		base.gameObject.SetActive(true);
		moneyLabel.text = playerMoney.ToString("#,0");
		// The filter label shows only the filter bits that are inside the mask.
		filterLabel.text = GetFilterString(filterParam & filterMask);
		List<CharacterTitle.UserTitle> titles = parent.GetUserTitle(sortParam, sortDir);
		contents.Clear();
		int haveCount = 0;
		int totalCount = 0;
		foreach (CharacterTitle.UserTitle item in titles)
		{
			// Owned and total counts cover every priced title, whatever the filter; for example,
			// 10 priced titles with 4 owned give 4 of 10, even if the filter shows only 3 rows.
			if (item.title.price > 0)
			{
				if (((uint)item.title.type & (uint)filterParam & (uint)filterMask) != 0)
				{
					contents.Add(item);
				}
				totalCount++;
				if (item.count > 0)
				{
					haveCount++;
				}
			}
		}
		itemCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", haveCount, totalCount);
		UIScrollContent component = scrollView.GetComponent<UIScrollContent>();
		component.ResetAll();
		scrollView.restrictWithinPanel = true;
		component.onInitializeItem = OnInitializeItem;
		component.minIndex = 0;
		// With an empty list this becomes -1, and the loop below creates no rows.
		component.maxIndex = contents.Count - 1;
		// At most 16 rows are created; with 40 titles, 16 objects are made and the rest are shown
		// by rebinding those rows while scrolling.
		int createCount = Math.Min(contents.Count, 16);
		for (int i = 0; i < createCount; i++)
		{
			GameObject gameObject = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
			TitleItem1 titleItem = gameObject.GetComponent<TitleItem1>();
			titleItem.type = TitleItem1.TYPE.PURCHASE;
			titleItem.money = playerMoney;
			titleItem.onItemTap = OnItemTap;
			OnInitializeItem(gameObject, 0, i);
		}
		component.SortBasedOnScrollMovement();
		// The view and the slider go back to the top after every rebuild.
		scrollView.ResetPosition();
		slider.value = 0f;
	}

	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		TitleItem1 component = obj.GetComponent<TitleItem1>();
		component.data = contents[realIdx];
	}

	protected virtual void OnItemTap(TitleItem1 item)
	{
		// Whether a row is enabled is decided by TitleItem1; only enabled rows open the
		// confirmation, with no parent callback.
		if (item.isEnable)
		{
			titlePurchaseConfirm.Show(parent, null, item.data, playerMoney);
		}
	}

	public void OnPressSort()
	{
		// The mask is passed on so the sort popup offers only the types this shop allows.
		titleSort.Show(parent, OnSortCallback, sortDir, sortParam, filterParam, filterMask);
	}

	private void OnSortCallback(object obj)
	{
		// Only "ok" applies the new settings; then they are saved and the list is rebuilt.
		if (obj.ToString() == "ok")
		{
			sortDir = titleSort.sortDir;
			sortParam = titleSort.sortParam;
			filterParam = titleSort.filterParam;
			SaveSortParam();
			Init();
		}
	}
}
