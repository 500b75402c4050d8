/*
 * Presents the guild member sort options, defaulting to join date in ascending order. Show labels
 * every sort toggle from its guild type, switches on the matching ones, selects the order toggle
 * and repositions the table before showing the view. Clicks and OnClickOk then work on that same
 * stored result.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortMenuGuildView : MonoBehaviour
{
	public SortMenuGuildView.onClickSortMenuDelegate onClickSortMenu;

	[SerializeField]
	private List<UIToggle> sortToggles = new List<UIToggle>();

	[SerializeField]
	private List<UIToggle> orderToggles = new List<UIToggle>();

	[SerializeField]
	private UITable sortToggleTable;

	private SortMenu.Result result;

	public void Show(SortMenu.Result initStatus)
	{
		this.result = ((initStatus == null) ? new SortMenu.Result(SortMenu.MODE.GUILD)
		{
			guildType = SortMenu.GUILD_TYPE.JOIN_DATE,
			orderType = SortMenu.ORDER_TYPE.ASC
		} : initStatus);
		// Explicit enumerator form of a foreach, with disposal handled by the using block.
		using (List<UIToggle>.Enumerator enumerator = this.sortToggles.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UIToggle current = enumerator.Current;
				SortMenu.GUILD_TYPE type = current.gameObject.GetComponent<SortMenuGuildButtonType>().type;
				UILabel[] componentsInChildren = current.GetComponentsInChildren<UILabel>();
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					UILabel uILabel = componentsInChildren[i];
					uILabel.text = type.ToText(0);
				}
				// Unlike the other sort views, there is no NONE check: every active toggle is set
				// to whether its type equals guildType, and inactive toggles are left alone.
				if (current.gameObject.activeSelf)
				{
					current.value = (this.result.guildType == type);
				}
			}
		}
		using (List<UIToggle>.Enumerator enumerator2 = this.orderToggles.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				UIToggle current2 = enumerator2.Current;
				// Stops at the first order toggle matching orderType.
				if (current2.gameObject.GetComponent<SortMenuOrderButtonType>().type == this.result.orderType)
				{
					current2.value = true;
					break;
				}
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
			// Clears both filter lists. Mode, guildType and orderType are returned unchanged.
			this.result.attrFilterList.Clear();
			this.result.filterList.Clear();
		}
		return this.result;
	}

	public void OnClickSortMenu(GameObject obj)
	{
		this.result.guildType = obj.GetComponent<SortMenuGuildButtonType>().type;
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
