/*
 * Presents the alchemy sort options. Show adopts or builds a SortMenu.Result (rare, descending by
 * default), writes labels and toggle states from it and makes the view visible. The click handlers
 * change bookType and orderType in place, and OnClickOk hands GetResult's output to
 * onClickSortMenu, so Show must come first.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortMenuAlchemyView : MonoBehaviour
{
	public SortMenuAlchemyView.onClickSortMenuDelegate onClickSortMenu;

	[SerializeField]
	private List<UIToggle> sortToggles = new List<UIToggle>();

	[SerializeField]
	private List<UIToggle> orderToggles = new List<UIToggle>();

	[SerializeField]
	private UITable sortToggleTable;

	[SerializeField]
	private UIToggle normalTarget;

	[SerializeField]
	private UIToggle eventTarget;

	private SortMenu.Result result;

	public void Show(SortMenu.Result initStatus)
	{
		this.result = ((initStatus == null) ? new SortMenu.Result(SortMenu.MODE.ALCHEMY)
		{
			bookType = SortMenu.BOO_KTYPE.RARE,
			orderType = SortMenu.ORDER_TYPE.DESC
		} : initStatus);
		foreach (UIToggle current in this.sortToggles)
		{
			SortMenu.BOO_KTYPE type = current.gameObject.GetComponent<SortMenuBookButtonType>().type;
			UILabel[] componentsInChildren = current.GetComponentsInChildren<UILabel>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				UILabel uILabel = componentsInChildren[i];
				uILabel.text = type.ToText(0);
			}
			// With bookType NONE, no sort toggle is changed. Otherwise each visible toggle is
			// switched on only when its type matches, and hidden toggles keep their state.
			if (this.result.bookType != SortMenu.BOO_KTYPE.NONE && current.gameObject.activeSelf)
			{
				current.value = (this.result.bookType == type);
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
		// Each target toggle reflects one flag bit: alchemyfilter NORMAL|EVENT turns both on,
		// while NORMAL alone turns on only normalTarget.
		this.normalTarget.value = ((this.result.alchemyfilter & SortMenu.ALCHEMYTYPE.NORMAL) != SortMenu.ALCHEMYTYPE.NONE);
		this.eventTarget.value = ((this.result.alchemyfilter & SortMenu.ALCHEMYTYPE.EVENT) != SortMenu.ALCHEMYTYPE.NONE);
		// Runs after the labels are rewritten, so the table lays out the toggles with their new
		// text.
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
			this.result.attrFilterList.Clear();
			this.result.filterList.Clear();
			this.result.mode = SortMenu.MODE.ALCHEMY;
			// The filter is rebuilt from NONE, so only NORMAL and EVENT survive, and with both
			// toggles off it stays NONE. Mode is forced to ALCHEMY and both filter lists are
			// emptied.
			this.result.alchemyfilter = SortMenu.ALCHEMYTYPE.NONE;
			this.result.alchemyfilter |= ((!this.normalTarget.value) ? SortMenu.ALCHEMYTYPE.NONE : SortMenu.ALCHEMYTYPE.NORMAL);
			this.result.alchemyfilter |= ((!this.eventTarget.value) ? SortMenu.ALCHEMYTYPE.NONE : SortMenu.ALCHEMYTYPE.EVENT);
		}
		return this.result;
	}

	public void OnClickSortMenu(GameObject obj)
	{
		this.result.bookType = obj.GetComponent<SortMenuBookButtonType>().type;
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
