// Stand-in for NGUI (Tasharen's UI kit): UIPopupList. Its items and chosen value are kept; a new value runs onChange.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Drop-down list: a tap opens it, choosing sets value (onChange runs with current set), CloseSelf closes it.</summary>
public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mSelectedItem;
	protected bool mOpen;

	static UIPopupList mOpenList;

	/// <summary>As NGUI: whether a popup list is open now (the one opened last).</summary>
	public static bool isOpen { get { return mOpenList != null && mOpenList.mOpen; } }

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			mOpen = false;
			UIPopupList old = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = old; }
		}
	}

	public void CloseSelf() { mOpen = false; }

	protected virtual void OnClick() { mOpen = !mOpen; if (mOpen) mOpenList = this; }
}
