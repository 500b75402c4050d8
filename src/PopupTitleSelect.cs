/*
 * Lists the titles the player owns so one can be picked for a front or back slot. The object
 * passed to Show picks the slot by its name, which also sets the suffix for the stored sort
 * settings and the keys and type masks sent to the list, shop and sort popups. CreateList keeps
 * only owned titles whose type shares a bit with both the user filter and the mask. Tapping an
 * item stores it in selectedTitle and hides the popup with the caller's object, so the caller
 * reads selectedTitle after the popup hides.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupTitleSelect : PopupTitleList
{
	private static TitleData.TYPE frontFilter = TitleData.TYPE.FIX | TitleData.TYPE.FRONT;

	private static TitleData.TYPE backFilter = TitleData.TYPE.FIX | TitleData.TYPE.BACK;

	[SerializeField]
	protected PopupTitleList titleList;

	[HideInInspector]
	public CharacterTitle.UserTitle selectedTitle;

	private GameObject cbobject;

	public void Show(CharacterTitle _parent, UIPopup.Callback _callback, TitleData.TYPE _mask, GameObject _obj)
	{
		cbobject = _obj;
		selectedTitle = null;
		// An object named "front" gives the suffix "_Front"; any other name gives "_Back".
		Show(_parent, _callback, _mask, (!(cbobject.name == "front")) ? "_Back" : "_Front");
	}

	protected override void CreateList()
	{
		List<CharacterTitle.UserTitle> titles = this.parent.GetUserTitle(this.sortParam, this.sortDir);
		this.contents.Clear();
		foreach (CharacterTitle.UserTitle item in titles)
		{
			// The title must be owned and its type must share a bit with the filter and the mask;
			// for example, type FRONT with filter and mask FIX|FRONT is kept, while type BACK
			// gives zero and is dropped.
			if (item.count > 0 && ((uint)item.title.type & (uint)this.filterParam & (uint)this.filterMask) != 0)
			{
				this.contents.Add(item);
			}
		}
	}

	protected override void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		TitleItem1 component = obj.GetComponent<TitleItem1>();
		component.data = this.contents[realIdx];
	}

	protected override void OnItemTap(TitleItem1 item)
	{
		// selectedTitle is cleared in Show, so it stays null unless an item is tapped.
		selectedTitle = item.data;
		Hide(cbobject);
	}

	public void OnPressTitleList()
	{
		// Objects named neither "front" nor "back" open nothing.
		if (cbobject.name == "front")
		{
			titleList.Show(parent, null, filterMask, "_Select_Front");
		}
		else if (cbobject.name == "back")
		{
			titleList.Show(parent, null, filterMask, "_Select_Back");
		}
	}

	public void OnPressTitleShop()
	{
		if (cbobject.name == "front")
		{
			titleShop.Show(parent, null, filterMask, "_Select_Front");
		}
		else if (cbobject.name == "back")
		{
			titleShop.Show(parent, null, filterMask, "_Select_Back");
		}
	}

	public void OnPressSort()
	{
		if (cbobject.name == "front")
		{
			titleSort.Show(parent, OnSortCallback, sortDir, sortParam, filterParam, TitleData.TYPE.FIX | TitleData.TYPE.FRONT);
		}
		else if (cbobject.name == "back")
		{
			titleSort.Show(parent, OnSortCallback, sortDir, sortParam, filterParam, TitleData.TYPE.FIX | TitleData.TYPE.BACK);
		}
	}

	private void OnSortCallback(object obj)
	{
		// Only an "ok" result is applied; the new settings are saved under this popup's key and
		// the list is rebuilt.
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
