using UnityEngine;

/// <summary>
/// Tweens the value (0..1) of the progress bar or slider on the same object, e.g. an HP or EXP
/// gauge; SetValue moves it from where it is to a target over a time.
/// </summary>
public class TweenProgressValue : UITweener
{
	public float from;
	public float to = 1f;

	private UIProgressBar mBar;
	private bool mCached;
	private float mValue;

	public virtual float value
	{
		get
		{
			if (!mCached) Cache();
			return mBar != null ? mBar.value : mValue;
		}
		set
		{
			if (!mCached) Cache();
			mValue = value;
			if (mBar != null) mBar.value = value;
		}
	}

	private void Cache()
	{
		mCached = true;
		mBar = GetComponent<UIProgressBar>();
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	/// <summary>Moves the value to target over duration seconds (after delay); no time sets it at once.</summary>
	public void SetValue(float target, float duration, float delay = 0f)
	{
		if (duration <= 0f && delay <= 0f)
		{
			enabled = false;
			from = to = target;
			value = target;
			return;
		}
		from = value;
		to = target;
		this.duration = duration;
		this.delay = delay;
		ResetToBeginning();
		PlayForward();
	}
}
