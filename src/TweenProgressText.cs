using UnityEngine;

/// <summary>
/// Counts a number shown by the label on the same object from one value to another (coins, points),
/// written whole with thousands separators.
/// </summary>
public class TweenProgressText : UITweener
{
	public float from;
	public float to;

	private UILabel mLabel;
	private float mValue;

	public float value
	{
		get { return mValue; }
		set
		{
			mValue = value;
			if (mLabel == null) mLabel = GetComponent<UILabel>();
			if (mLabel != null) mLabel.text = string.Format("{0:#,0}", Mathf.RoundToInt(value));
		}
	}

	/// <summary>Counts from the value shown now to target over duration seconds.</summary>
	public void SetValue(float target, float duration)
	{
		from = mValue;
		to = target;
		this.duration = duration;
		ResetToBeginning();
		PlayForward();
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
