using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list content whose rows differ in size: the owner says each row's size (onItemSize), where a
/// row lies (onRealItemPos) and which row lies at a position (onRealIndex); the rows (children)
/// are placed there and filled through onInitializeItem with their row index (0 at the top).
/// maxIndex is the number of rows the list holds.
/// </summary>
public class UIScrollVariableContent : MonoBehaviour
{
	public delegate int OnItemSize(int realIndex);
	public delegate int OnRealIndex(float pos);
	public delegate float OnRealItemPos(int realIndex);

	public int itemSize = 100;
	public int maxIndex;
	public UIWrapContent.OnInitializeItem onInitializeItem;
	public OnItemSize onItemSize;
	public OnRealIndex onRealIndex;
	public OnRealItemPos onRealItemPos;

	private List<Transform> mChildren = new List<Transform>();

	/// <summary>The rows, in list order.</summary>
	public List<Transform> childrens { get { return mChildren; } }

	/// <summary>Takes the rows in their order from the top and places and fills them from row 0.</summary>
	public void SortBasedOnScrollMovement()
	{
		Collect();
		mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		Place();
	}

	/// <summary>Takes the rows in their names' order and places and fills them from row 0.</summary>
	public void SortAlphabetically()
	{
		Collect();
		mChildren.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		Place();
	}

	private void Collect()
	{
		mChildren.Clear();
		for (int i = 0; i < transform.childCount; i++) mChildren.Add(transform.GetChild(i));
	}

	/// <summary>Row i goes to onRealItemPos(i) (i item sizes down by default); rows past maxIndex are hidden.</summary>
	private void Place()
	{
		for (int i = 0; i < mChildren.Count; i++)
		{
			Transform t = mChildren[i];
			bool used = i < maxIndex;
			t.gameObject.SetActive(used);
			if (!used) continue;
			float y = onRealItemPos != null ? onRealItemPos(i) : -i * (onItemSize != null ? onItemSize(i) : itemSize);
			t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z);
			if (onInitializeItem != null) onInitializeItem(t.gameObject, i, i);
		}
	}
}
