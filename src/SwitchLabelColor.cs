/*
 * Swaps a label's tint and gradient colours between two settings whenever a toggle changes, so the
 * text shows the toggle's on or off state.
 */
using System;
using UnityEngine;

public class SwitchLabelColor : MonoBehaviour
{
	private void Awake()
	{
		// The label is taken from this same object, so the component must sit on the object that
		// holds the UILabel.
		UILabel component = base.GetComponent<UILabel>();
		this.label = component;
		EventDelegate.Add(this.toggle.onChange, new EventDelegate.Callback(this.OnChangeValue));
	}

	private void OnChangeValue()
	{
		// A true toggle value picks the on setting and false picks off; all three colours come
		// from the same setting.
		SwitchLabelColor.ColorSetting colorSetting = (!this.toggle.value) ? this.off : this.on;
		this.label.color = colorSetting.colorTint;
		this.label.gradientTop = colorSetting.gradientTop;
		this.label.gradientBottom = colorSetting.gradientBottom;
	}

	[SerializeField]
	private UIToggle toggle;

	[SerializeField]
	private SwitchLabelColor.ColorSetting on;

	[SerializeField]
	private SwitchLabelColor.ColorSetting off;

	private UILabel label;

	[Serializable]
	private class ColorSetting
	{
		public Color colorTint = Color.white;

		public Color gradientTop = Color.white;

		public Color gradientBottom = Color.white;
	}
}
