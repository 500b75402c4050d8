/*
 * Presents the ability sort options by adopting the caller's SortMenu.Result or building a default
 * one (descending, no ability), then reflecting it into the toggles. Show must run first, because
 * the click handlers and GetResult all work on the stored result. OnClickOk then passes the
 * updated result to onClickSortMenu.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortMenuAbilityView : MonoBehaviour
{
	public SortMenuAbilityView.onClickSortMenuDelegate onClickSortMenu;

	[SerializeField]
	private List<UIToggle> orderToggles = new List<UIToggle>();

	[SerializeField]
	private List<UIToggle> abilityToggles = new List<UIToggle>();

	[SerializeField]
	private UIToggle singleTarget;

	[SerializeField]
	private UIToggle multipleTarget;

	/// <summary>
	/// When Show receives a non-null status, this is the caller's own object, so changes made here
	/// are visible on it.
	/// </summary>
	private SortMenu.Result result;

	public void Show(SortMenu.Result initStatus)
	{
		this.result = ((initStatus == null) ? new SortMenu.Result(SortMenu.MODE.ABILITY)
		{
			orderType = SortMenu.ORDER_TYPE.DESC,
			abilityType = SortMenu.ABILITY_TYPE.NONE
		} : initStatus);
		// Only the first order toggle whose button type matches is switched on. If none matches,
		// no order toggle is touched.
		foreach (UIToggle current in this.orderToggles)
		{
			if (current.gameObject.GetComponent<SortMenuOrderButtonType>().type == this.result.orderType)
			{
				current.value = true;
				break;
			}
		}
		this.singleTarget.value = this.result.isSelected_SingleTarget;
		this.multipleTarget.value = this.result.isSelected_MultipleTarget;
		// Every ability toggle gets its label text from its type, and any toggle whose type equals
		// the stored abilityType is switched on.
		foreach (UIToggle current2 in this.abilityToggles)
		{
			SortMenu.ABILITY_TYPE type = current2.gameObject.GetComponent<SortMenuAbilityButtonType>().type;
			UILabel[] componentsInChildren = current2.GetComponentsInChildren<UILabel>();
			for (int j = 0; j < componentsInChildren.Length; j++)
			{
				UILabel uILabel = componentsInChildren[j];
				uILabel.text = type.ToText(0);
			}
			if (this.result.abilityType == type)
			{
				current2.value = true;
			}
		}
		base.gameObject.SetActive(true);
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Copies the two target toggles into the result and empties filterList. Returns null if Show
	/// was never called.
	/// </summary>
	public SortMenu.Result GetResult()
	{
		if (this.result != null)
		{
			this.result.filterList.Clear();
			this.result.isSelected_SingleTarget = this.singleTarget.value;
			this.result.isSelected_MultipleTarget = this.multipleTarget.value;
		}
		return this.result;
	}

	public void OnClickSortOrder(GameObject obj)
	{
		this.result.orderType = obj.GetComponent<SortMenuOrderButtonType>().type;
	}

	public void OnClickAbilityBtn(GameObject obj)
	{
		this.result.abilityType = obj.GetComponent<SortMenuAbilityButtonType>().type;
	}

	public void OnClickOk()
	{
		if (this.onClickSortMenu != null)
		{
			this.onClickSortMenu(this.GetResult());
		}
	}

	public delegate void onClickSortMenuDelegate(SortMenu.Result result = null);
}
