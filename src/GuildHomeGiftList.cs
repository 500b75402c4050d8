/*
 * Shows the list of possible daily gifts in a scroll view opened from GuildHomeDailyGiftPopup.
 * Init keeps the loaders, the home data's dailyGifts list and the popup, clears every child
 * toggle, activates itself and builds rows through UpdateGiftList. OnClickCancel hides the list
 * and reactivates the popup.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

public class GuildHomeGiftList : MonoBehaviour {

	/* ■変数宣言 ------------------------------------------------------------------------------------ */
	[SerializeField]
	private UIScrollView scrollView;
	[SerializeField]
	private GameObject dailyGiftListItem;
	private List<BonusData.Item> giftList = new List<BonusData.Item>();
	private	BonusData.Loaders	loaders;
	private GuildHomeDailyGiftPopup parent;


	/* ■メソッド テンプレ ------------------------------------------------------------------------------------ */

	/*
	初期化
	 */
	public void Init(GuildHomeDailyGiftPopup popup, BonusData.Loaders loaders, GuildData.GuildHomeData data) 
	{
		//保持
		this.loaders = loaders;
		giftList = data.dailyGifts;
		parent = popup;

		// 選択状態を無効化
		UIToggle[] toggleList = GetComponentsInChildren<UIToggle>();
		foreach(var toggle in toggleList)
		{
			// Toggles are reset on every open so no item still appears selected from a previous
			// visit.
			toggle.value = false;
		}

		this.gameObject.SetActive(true);
		UpdateGiftList();

	}

	/*
	リスト項目の更新
	*/
	public void UpdateGiftList ()
	{

		// Scroll初期化
		UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
		content.ClearAll();
		content.minIndex = 0;
		// maxIndex is Count - 1, so an empty list gives -1 and no rows.
		content.maxIndex = giftList.Count() - 1;
		content.onInitializeItem = OnInitializeItem;

		// Up to eight row objects are made, and the content reuses them for higher indexes through
		// OnInitializeItem.
		int itemSize = Mathf.Min(8, giftList.Count);
		for (int i = 0; i < itemSize; i++)
		{
			GameObject item = NGUITools.AddChild(scrollView.gameObject, dailyGiftListItem);
			OnInitializeItem(item, 0, i);
		}

		content.SortBasedOnScrollMovement();
		scrollView.ResetPosition();

	}

	/*
	リストの初期化
	 */
	public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
	{
		GuildGiftListItem item = obj.GetComponent<GuildGiftListItem>();
		// Each reused row is rebuilt from the gift at realIndex with the stored loaders.
		item.Init(loaders, giftList[realIndex]);
	}

	/*
	閉じる
	*/
	public void OnClickCancel()
	{

		this.gameObject.SetActive(false);
		// parent is the popup from Init, which hid itself before opening this list.
		parent.gameObject.SetActive(true);
	}

} // end GuildHomeGiftList
