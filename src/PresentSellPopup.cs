/*
 * Shows a confirmation popup listing items to sell, warns when any is high rarity, and on confirm
 * passes their ids to the caller's callback before clearing the grid and hiding.
 */
using Commons;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PresentSellPopup : MonoBehaviour
{
	
	[SerializeField] UIWidget confirmWidget;
	[SerializeField] GameObject caution;
	[SerializeField] UIGrid itemGrid;
	[SerializeField] GameObject itemPrefab;
	[SerializeField] LongTap doneBtn;
	[SerializeField] GameObject checkMark;

	List<PresentData.Item> sellItems;
	OnDoneCallback onDone;

	/// <summary>
	/// 選択中のアイテムを反映させる
	/// </summary>
	public void Show(PresentItem.MODE mode, List<PresentData.Item> items, BonusData.Loaders loaders, OnDoneCallback callback)
	{
        // An empty list leaves the popup hidden and any earlier state untouched.
        if (items.Count < 1)
		{
			return;
		}

        onDone = callback;
		sellItems = items;

		// Grows the panel by one row per five items: 7 items give 620 + 6/5*115 = 735.
		confirmWidget.height = 620 + (items.Count - 1) / 5 * 115;

		gameObject.SetActive(true);

		var isCaution = false;
		foreach (var item in items)
		{

			var obj = NGUITools.AddChild(itemGrid.gameObject, itemPrefab);
			var icon = obj.GetComponent<MultiTypeIcon>();
			icon.Init(loaders, item, false);

			// 注意文言表示フラグの取得
			int rare = item.skill_rare;
			if (item.category == BonusData.ITEMCATEGORY.CARD)
			{
				var data = DataManager.instance.GetCharacter(item.mid);
				// Without master data the rarity is taken as 30, so unknown cards or equipment
				// also raise the caution.
				rare = (data == null) ? 30 : data.rare;
			}
			else if (item.category == BonusData.ITEMCATEGORY.EQUIPMENT)
			{
				var data = DataManager.instance.GetEquipment(item.mid);
				rare = (data == null) ? 30 : data.rare;
			}

			if (30 <= rare)
			{
				isCaution = true;
			}
		}
		itemGrid.Reposition();

		caution.SetActive(isCaution);
		// With a caution shown, selling stays disabled until the check mark is ticked via
		// OnTapCheck.
		doneBtn.isEnabled = !isCaution;
		checkMark.SetActive(false);
	}

	public void OnTapCheck()
	{
		checkMark.SetActive(!checkMark.activeSelf);
		doneBtn.isEnabled = checkMark.activeSelf;
	}

	public void OnClose()
	{
		NGUITools.DestroyChildren(itemGrid.transform);

		gameObject.SetActive(false);
	}

	public void OnDone()
	{
		List<int> ids = sellItems.Select((i) => i.id).ToList();
		if (onDone != null)
		{
			onDone(ids);
		}
		OnClose();
	}

	public delegate void OnDoneCallback(List<int> ids);
}
