/*
 * A list entry that shows an animation name in its label and reports itself through onSelectItem
 * when its toggle becomes checked.
 */
using UnityEngine;

public class DebugMosionItem : MonoBehaviour
{
	public delegate void OnSelectItem(DebugMosionItem item);

	[SerializeField]
	private UILabel label;

	public DebugMosionItem.OnSelectItem onSelectItem;

	private UIToggle _toggle;
	private UIToggle toggle
	{
		// Looks up the UIToggle on first access and caches it.
		get { return _toggle ?? (_toggle = this.GetComponent<UIToggle>()); }
	}

	public string animName
	{
		get { return label.text; }
		set { label.text = value; }
	}

	public void OnCheck()
	{
		if(toggle.value && onSelectItem != null)
		{
			onSelectItem(this);
		}
	}
}
