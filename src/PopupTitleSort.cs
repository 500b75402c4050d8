/*
 * Lets the user choose a sort direction, a sort key and a type filter for a title list. Show
 * copies in the current values and limits the filter to the mask. It shows only the containers
 * whose numeric name shares a bit with the mask, and sets the toggles while instant tweening is on
 * so they don't animate into place. The value handlers parse each toggle's object name as the enum
 * value. Callers read sortDir, sortParam and filterParam in their callback when it receives "ok".
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupTitleSort : TitlePopup
{
	[SerializeField]
	private UITable table;

	private CharacterTitle parent;

	private UIPopup.Callback callback;

	[SerializeField]
	private List<GameObject> containers = new List<GameObject>();

	[SerializeField]
	private List<UIToggle> dirToggles = new List<UIToggle>();

	[SerializeField]
	private List<UIToggle> sortToggles = new List<UIToggle>();

	[SerializeField]
	private List<UIToggle> filterToggles = new List<UIToggle>();

	/// <summary>
	/// Defaults to all types until Show sets it.
	/// </summary>
	private TitleData.TYPE filterMask = TitleData.TYPE.ALL;

	public void Show(CharacterTitle _parent, UIPopup.Callback _callback, TitleData.SORTDIR _dir, TitleData.SORT _sort, TitleData.TYPE _filter, TitleData.TYPE _mask = TitleData.TYPE.ALL)
	{
		parent = _parent;
		callback = _callback;
		filterMask = _mask;
		sortDir = _dir;
		sortParam = _sort;
		filterParam = _filter & filterMask;
		base.gameObject.SetActive(true);
		for (int i = 0; i < containers.Count; i++)
		{
			// Each container's object name must parse as an integer, since int.Parse throws
			// otherwise.
			containers[i].gameObject.SetActive((int.Parse(containers[i].name) & (int)filterMask) != 0);
		}
		table.Reposition();
		for (int j = 0; j < dirToggles.Count; j++)
		{
			dirToggles[j].instantTween = true;
		}
		for (int k = 0; k < sortToggles.Count; k++)
		{
			sortToggles[k].instantTween = true;
		}
		for (int l = 0; l < filterToggles.Count; l++)
		{
			filterToggles[l].instantTween = true;
		}
		int current = (int)sortDir;
		// A value of 0, or an index past the list, falls back to toggle 0; for example, direction
		// 5 with 3 toggles selects toggle 0.
		if (current > 0 && current < dirToggles.Count)
		{
			dirToggles[current].value = true;
		}
		else
		{
			dirToggles[0].value = true;
		}
		current = (int)sortParam;
		if (current > 0 && current < sortToggles.Count)
		{
			sortToggles[current].value = true;
		}
		else
		{
			sortToggles[0].value = true;
		}
		current = (int)filterParam;
		for (int m = 0; m < filterToggles.Count; m++)
		{
			// Toggle m shows bit m of the filter; for example, filter 5 (binary 101) turns on
			// toggles 0 and 2.
			filterToggles[m].value = (current & (1 << m)) != 0;
		}
		for (int n = 0; n < dirToggles.Count; n++)
		{
			dirToggles[n].instantTween = false;
		}
		for (int i = 0; i < sortToggles.Count; i++)
		{
			sortToggles[i].instantTween = false;
		}
		for (int i = 0; i < filterToggles.Count; i++)
		{
			filterToggles[i].instantTween = false;
		}
		Show(callback);
	}

	public void OnDirValueChange(UIToggle toggle)
	{
		// Only the toggle that turns on updates the value, so the toggle turning off in the same
		// group doesn't overwrite it.
		if (toggle.value)
		{
			sortDir = (TitleData.SORTDIR)int.Parse(toggle.name);
		}
	}

	public void OnSortValueChange(UIToggle toggle)
	{
		if (toggle.value)
		{
			sortParam = (TitleData.SORT)int.Parse(toggle.name);
		}
	}

	public void OnFilterValueChange(UIToggle toggle)
	{
		// The filter is rebuilt from every toggle, whichever one changed, by OR-ing the bit values
		// parsed from their names; the result is then cut to the mask.
		int filter = 0;
		for (int i = 0; i < filterToggles.Count; i++)
		{
			if (filterToggles[i].value)
			{
				filter |= int.Parse(filterToggles[i].name);
			}
		}
		filterParam = (TitleData.TYPE)((uint)filter & (uint)filterMask);
	}

	public override void OnTitleDataUpdate()
	{
	}
}
