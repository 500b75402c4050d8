using UnityEngine;

/// <summary>
/// A number picker: a label with plus and minus buttons, kept between min and max. The buttons
/// change the value and report it through onChangeValue; setting value from code only redraws.
/// </summary>
public class Spinner : MonoBehaviour
{
	public delegate void OnChangeValueDelegate(int value);

	[SerializeField] private UILabel label;
	[SerializeField] private UIButton plusButton;
	[SerializeField] private UIButton minusButton;

	public OnChangeValueDelegate onChangeValue;

	private int _value;
	private int min;
	private int max;

	public int value
	{
		get { return _value; }
		set { _value = Mathf.Clamp(value, min, max); Redraw(); }
	}

	public void Setup(int value, int min, int max)
	{
		this.min = min;
		this.max = Mathf.Max(min, max);
		this.value = value;
	}

	public void OnClickPlus() { Step(1); }

	public void OnClickMinus() { Step(-1); }

	void Step(int delta)
	{
		int next = Mathf.Clamp(_value + delta, min, max);
		if (next == _value) return;
		value = next;
		if (onChangeValue != null) onChangeValue(_value);
	}

	void Redraw()
	{
		if (label != null) label.text = _value.ToString();
		if (plusButton != null) plusButton.isEnabled = _value < max;
		if (minusButton != null) minusButton.isEnabled = _value > min;
	}
}
