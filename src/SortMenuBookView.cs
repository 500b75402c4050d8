/*
 * Presents the book sort options, with rare descending as the default when no status is given.
 * Show copies the result into the sort, order and skill/ability target toggles and shows the view.
 * The click handlers update the stored result, and OnClickOk reports it through onClickSortMenu
 * after GetResult rebuilds the filter from the toggles.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortMenuBookView : MonoBehaviour
{
	public SortMenuBookView.onClickSortMenuDelegate onClickSortMenu;

	[SerializeField]
	private List<UIToggle> sortToggles = new List<UIToggle>();

	[SerializeField]
	private List<UIToggle> orderToggles = new List<UIToggle>();

	[SerializeField]
	private UITable sortToggleTable;

	private SortMenu.Result result;

	[SerializeField]
	private UIToggle skillTarget;

	[SerializeField]
	private UIToggle abilityTarget;

	public void Show(SortMenu.Result initStatus)
	{
		this.result = ((initStatus == null) ? new SortMenu.Result(SortMenu.MODE.BOOK)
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
			// With bookType NONE, no sort toggle is changed. Otherwise each visible toggle is on
			// only when its type matches.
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
		// Bit tests against bookfilter: SKILL|ABILITY turns on both target toggles, and NONE turns
		// both off.
		this.skillTarget.value = ((this.result.bookfilter & SortMenu.BOOKTYPE.SKILL) != SortMenu.BOOKTYPE.NONE);
		this.abilityTarget.value = ((this.result.bookfilter & SortMenu.BOOKTYPE.ABILITY) != SortMenu.BOOKTYPE.NONE);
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
			this.result.mode = SortMenu.MODE.BOOK;
			// Starting from NONE and OR-ing in the checked toggles means skill alone gives SKILL
			// and both give SKILL|ABILITY. Other bits from the incoming status are dropped.
			this.result.bookfilter = SortMenu.BOOKTYPE.NONE;
			this.result.bookfilter |= ((!this.skillTarget.value) ? SortMenu.BOOKTYPE.NONE : SortMenu.BOOKTYPE.SKILL);
			this.result.bookfilter |= ((!this.abilityTarget.value) ? SortMenu.BOOKTYPE.NONE : SortMenu.BOOKTYPE.ABILITY);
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

	/// <summary>
	/// The parameter defaults to null, so a handler can be invoked without an argument.
	/// </summary>
	public delegate void onClickSortMenuDelegate(SortMenu.Result result = null);
}
