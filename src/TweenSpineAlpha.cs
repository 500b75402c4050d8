using UnityEngine;

/// <summary>Tweens the alpha of the Spine skeleton on the same object (or a child) from `from` to `to`.</summary>
public class TweenSpineAlpha : UITweener
{
	[Range(0f, 1f)] public float from = 0f;
	[Range(0f, 1f)] public float to = 1f;

	SpineUtility mSpine;

	SpineUtility spine
	{
		get { return mSpine ?? (mSpine = GetComponent<SpineUtility>() ?? GetComponentInChildren<SpineUtility>()); }
	}

	public float value
	{
		get { return spine != null ? spine.color.a : from; }
		set { if (spine != null) { var c = spine.color; c.a = value; spine.color = c; } }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = value; }
}
