using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>Tweens the focal size of the camera's depth of field (on the same object) from `from` to `to`.</summary>
public class TweenCameraFocus : UITweener
{
	public float from;
	public float to = 20f;

	DepthOfFieldDeprecated mFocus;
	float mValue;

	DepthOfFieldDeprecated focus
	{
		get { return mFocus ?? (mFocus = GetComponent<DepthOfFieldDeprecated>()); }
	}

	public float value
	{
		get { return focus != null ? focus.focalSize : mValue; }
		set { mValue = value; if (focus != null) focus.focalSize = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
