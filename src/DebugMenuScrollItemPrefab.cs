using System;
using UnityEngine;

/// <summary>
/// One row of My Page's debug menu: a label and the action a tap runs.
/// </summary>
public class DebugMenuScrollItemPrefab : MonoBehaviour
{
	[SerializeField]
	private UILabel label;

	private Action onClick;

	public void Init(string text, Action onClick)
	{
		label.text = text;
		this.onClick = onClick;
	}

	private void OnClick()
	{
		if (onClick != null) onClick();
	}
}
