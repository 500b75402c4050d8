/*
 * Drives the CameraFade behind the scene manager's fade calls. Each method does nothing without a
 * CameraFade. Otherwise it sets started, so the caller does not run onFinish itself.
 */
using UnityEngine;

/// <summary>The scene manager's screen fade view (CameraFade with a CameraShader).</summary>
public partial class SceneManager
{
	[SerializeField] private CameraFade cameraFade;

	partial void FadeOutView(float duration, EventDelegate onFinish, Shader shader, ref bool started)
	{
		if (cameraFade == null) return;
		if (shader != null) SetCameraFadeShader(shader);
		// Clearing first leaves only this call's onFinish on the list, and the true flag removes
		// it after it runs once.
		cameraFade.onFadeOut.Clear();
		if (onFinish != null) EventDelegate.Add(cameraFade.onFadeOut, onFinish, true);
		cameraFade.FadeOut(duration);
		started = true;
	}

	partial void FadeInView(float duration, EventDelegate onFinish, ref bool started)
	{
		if (cameraFade == null) return;
		cameraFade.onFadeIn.Clear();
		if (onFinish != null) EventDelegate.Add(cameraFade.onFadeIn, onFinish, true);
		cameraFade.FadeIn(duration);
		started = true;
	}

	partial void ResetFadeView()
	{
		if (cameraFade != null) cameraFade.Stop();
	}

	partial void SetFadeShaderView(Shader shader)
	{
		if (cameraFade == null) return;
		var cs = cameraFade.GetComponent<CameraShader>();
		if (cs != null) cs.shader = shader;
	}
}
