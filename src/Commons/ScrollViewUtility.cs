using System.Collections.Generic;
using UnityEngine;

namespace Commons
{
	/// <summary>
	/// Fills a scroll view with a list: at most maxItems rows are made from the prefab and reused as
	/// the list scrolls; onInitializeItem fills a row (GameObject, row index, list index).
	/// </summary>
	public static class ScrollViewUtility
	{
		public static void SetScrollView<T>(this UIScrollView scrollView, GameObject prefab, IEnumerable<T> list, UIWrapContent.OnInitializeItem onInitializeItem, int maxItems = 10)
		{
			var content = scrollView.GetComponent<UIScrollContent>();
			if (content == null) content = scrollView.gameObject.AddComponent<UIScrollContent>();
			content.ClearAll();
			int count = list == null ? 0 : System.Linq.Enumerable.Count(list);
			content.onInitializeItem = onInitializeItem;
			content.minIndex = 0;
			content.maxIndex = count - 1;
			for (int i = 0; i < count && i < maxItems; i++)
			{
				NGUITools.AddChild(scrollView.gameObject, prefab);
			}
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
		}
	}
}
