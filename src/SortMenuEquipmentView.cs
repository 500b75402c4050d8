/*
 * Presents the equipment sort options, with rarity descending as the default result. Show sets
 * labels and toggle states from the result, hiding LEVEL, AWAKE, CREATED and NAME when isBookSort
 * is set, and shows the view. Sort and order clicks write into the same result, which OnClickOk
 * passes to onClickSortMenu.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortMenuEquipmentView : MonoBehaviour
{
	public SortMenuEquipmentView.onClickSortMenuDelegate onClickSortMenu;

	[SerializeField]
	private List<UIToggle> sortToggles = new List<UIToggle>();

	[SerializeField]
	private List<UIToggle> orderToggles = new List<UIToggle>();

	[SerializeField]
	private UITable sortToggleTable;

	private SortMenu.Result result;

	public void Show(SortMenu.Result initStatus)
	{
		this.result = ((initStatus == null) ? new SortMenu.Result(SortMenu.MODE.EQUIPMENT)
		{
			sortType = SortMenu.TYPE.RARE,
			orderType = SortMenu.ORDER_TYPE.DESC
		} : initStatus);
		// Each toggle's type comes from its SortMenuButtonType component, and all of its child
		// labels are set from that type.
		foreach (UIToggle current in this.sortToggles)
		{
			SortMenu.TYPE type = current.gameObject.GetComponent<SortMenuButtonType>().type;
			if (this.result.isBookSort)
			{
				switch (type)
				{
				case SortMenu.TYPE.LEVEL:
				case SortMenu.TYPE.AWAKE:
				case SortMenu.TYPE.CREATED:
				case SortMenu.TYPE.NAME:
					current.gameObject.SetActive(false);
					break;
				}
			}
			UILabel[] componentsInChildren = current.GetComponentsInChildren<UILabel>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				UILabel uILabel = componentsInChildren[i];
				uILabel.text = type.ToText(0);
			}
			// Only active toggles are set, so a toggle hidden for book sorting keeps its prior
			// state. With sortType NONE, none are set.
			if (this.result.sortType != SortMenu.TYPE.NONE && current.gameObject.activeSelf)
			{
				current.value = (this.result.sortType == type);
			}
		}
		foreach (UIToggle current2 in this.orderToggles)
		{
			if (current2.gameObject.GetComponent<SortMenuOrderButtonType>().type == this.result.orderType)
			{
				current2.value = true;
				break;
			}
		}
		this.sortToggleTable.Reposition();
		base.gameObject.SetActive(true);
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	public SortMenu.Result GetResult()
	{
		if (this.result != null)
		{
			// Empties both filter lists but leaves mode as it was given to Show.
			this.result.attrFilterList.Clear();
			this.result.filterList.Clear();
		}
		return this.result;
	}

	public void OnClickSortMenu(GameObject obj)
	{
		this.result.sortType = obj.GetComponent<SortMenuButtonType>().type;
	}

	public void OnClickOk()
	{
		if (this.onClickSortMenu != null)
		{
			this.onClickSortMenu(this.GetResult());
		}
	}

	public void OnClickSortOrder(GameObject obj)
	{
		this.result.orderType = obj.GetComponent<SortMenuOrderButtonType>().type;
	}

	public delegate void onClickSortMenuDelegate(SortMenu.Result result = null);
}
