/*
 * Binds a UI slider to a numeric field of a component through reflection. SetField stores the
 * target and normalizes the field's current value into the slider's 0 to 1 range. OnVlueChange
 * maps the slider back and writes the field.
 */
using UnityEngine;
using System.Reflection;

public class FieldSlider : MonoBehaviour
{
	/// <summary>
	/// スライダ.
	/// </summary>
	public UISlider slider;

	/// <summary>
	/// タイトル.
	/// </summary>
	public UILabel titleText;

	/// <summary>
	/// 値.
	/// </summary>
	public UILabel valueText;

	private Component comp;

	private FieldInfo info;

	private RangeAttribute range;

	public void SetField(Component c, FieldInfo i)
	{
		comp = c;
		info = i;
		var list = info.GetCustomAttributes(typeof(RangeAttribute), false) as RangeAttribute[];
		// Without a Range attribute the field is treated as spanning 0 to 1.
		range = list.Length > 0 ? list[0] : new RangeAttribute(0, 1);
		titleText.text = info.Name;
		slider.value = Mathf.InverseLerp(range.min, range.max, float.Parse(info.GetValue(comp).ToString()));
	}

	public void OnVlueChange()
	{
		if (info != null && comp != null)
		{
			float value = Mathf.Lerp(range.min, range.max, slider.value);

			if(info.FieldType == typeof(int))
			{
				// The cast truncates, e.g. range 0 to 10 at slider 0.37 gives 3.7, stored as 3.
				info.SetValue(comp, (int)value);
				valueText.text = ((int)value).ToString();
			}
			else
			{
				info.SetValue(comp, value);
				valueText.text = value.ToString();
			}

			comp.SendMessage("OnValidate", SendMessageOptions.DontRequireReceiver);
		}
	}
}
