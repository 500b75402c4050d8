using UnityEngine;

/// <summary>Tweens the value of the CameraShader on the same object (a screen fade).</summary>
[RequireComponent(typeof(CameraShader))]
public class TweenCameraShaderValue : UITweener
{
	public float from;
	public float to = 1f;

	private CameraShader mShader;

	public float value
	{
		get { return shader.value; }
		set { shader.value = value; }
	}

	private CameraShader shader
	{
		get { return mShader != null ? mShader : (mShader = GetComponent<CameraShader>()); }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
