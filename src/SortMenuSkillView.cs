using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sort menu's skill panel: the order (ascending, descending) and the skill type the list is
/// sorted by; OK hands the result to onClickSortMenu. The result edited is the caller's initStatus.
/// </summary>
public class SortMenuSkillView : MonoBehaviour
{
	public delegate void onClickSortMenuDelegate(SortMenu.Result result = null);

	public onClickSortMenuDelegate onClickSortMenu;

	[SerializeField]
	private List<UIToggle> orderToggles = new List<UIToggle>();

	[SerializeField]
	private List<UIToggle> skillToggles = new List<UIToggle>();

	private SortMenu.Result result;

	public void Show(SortMenu.Result initStatus)
	{
		result = initStatus ?? new SortMenu.Result(SortMenu.MODE.SKILL);
		foreach (UIToggle toggle in orderToggles)
		{
			var button = toggle.GetComponent<SortMenuOrderButtonType>();
			toggle.value = button != null && button.type == result.orderType;
		}
		foreach (UIToggle toggle in skillToggles)
		{
			var button = toggle.GetComponent<SortMenuSkillButtonType>();
			toggle.value = button != null && button.type == result.skillType;
		}
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public SortMenu.Result GetResult()
	{
		return result;
	}

	public void OnClickSortOrder(GameObject obj)
	{
		result.orderType = obj.GetComponent<SortMenuOrderButtonType>().type;
	}

	public void OnClickSkillBtn(GameObject obj)
	{
		result.skillType = obj.GetComponent<SortMenuSkillButtonType>().type;
	}

	public void OnClickOk()
	{
		if (onClickSortMenu != null) onClickSortMenu(GetResult());
	}
}
