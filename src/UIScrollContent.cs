using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's list content: NGUI's UIWrapContent (rows placed one item size apart and filled
/// through onInitializeItem) plus emptying and refilling the whole list.
/// </summary>
public class UIScrollContent : UIWrapContent
{
	/// <summary>The rows, in list order.</summary>
	public List<Transform> childrens
	{
		get { return mChildren; }
	}

	/// <summary>Removes every row.</summary>
	public void ClearAll()
	{
		var rows = new List<Transform>();
		foreach (Transform child in transform) rows.Add(child);
		foreach (var row in rows)
		{
			row.parent = null;
			Destroy(row.gameObject);
		}
		mChildren.Clear();
	}

	/// <summary>Empties the list for a refill (its callers add the rows again) and scrolls back to the start.</summary>
	public void ResetAll()
	{
		ClearAll();
		var scroll = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (scroll != null) scroll.ResetPosition();
		if (scroll != null && savedPosition != null)
		{
			scroll.transform.localPosition = savedPosition.Value;
			scroll.panel.clipOffset = savedClipOffset;
		}
	}

	Vector3? savedPosition;
	Vector2 savedClipOffset;

	/// <summary>Keeps the scroll view's present place; ResetAll goes back to it instead of the start.</summary>
	public void SaveCurrentPosition()
	{
		var scroll = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (scroll == null) return;
		savedPosition = scroll.transform.localPosition;
		savedClipOffset = scroll.panel.clipOffset;
	}
}
