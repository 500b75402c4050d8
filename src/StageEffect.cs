using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The battle stage's camera work: zoom in on a fighter and back out, shake, and fading the stage
/// dark (Fade(true)) or back (Fade(false)); each zoom calls its delegate when done.
/// </summary>
public class StageEffect : MonoBehaviour
{
	public delegate void ZoomInDelegate();

	[SerializeField] GameObject stage;
	[SerializeField] UIWidget fadeMask;

	public float zoomScale = 1.3f;

	[NonSerialized] public bool is_zoomin;

	Vector3 basePosition;
	Vector3 baseScale = Vector3.one;

	/// <summary>Zooms on the fighter over time (after delay), then calls cb.</summary>
	public void ZoomIn(ZoomInDelegate cb, BattleCharacter target, float time, float delay)
	{
		StopAllCoroutines();
		if (!is_zoomin)
		{
			basePosition = stage.transform.localPosition;
			baseScale = stage.transform.localScale;
		}
		is_zoomin = true;
		var to = -target.transform.localPosition * zoomScale;
		StartCoroutine(CoMove(to, baseScale * zoomScale, time, delay, cb));
	}

	public void ZoomOut(ZoomInDelegate cb, float time, float delay)
	{
		StopAllCoroutines();
		is_zoomin = false;
		StartCoroutine(CoMove(basePosition, baseScale, time, delay, cb));
	}

	/// <summary>Shakes the stage for a moment (after delay).</summary>
	public void Shake(float delay)
	{
		StartCoroutine(CoShake(delay));
	}

	/// <summary>Darkens the stage (dark) or clears it, over time.</summary>
	public void Fade(bool dark, float time)
	{
		if (fadeMask == null) return;
		fadeMask.gameObject.SetActive(true);
		StartCoroutine(CoFade(fadeMask.alpha, dark ? 0.5f : 0f, time));
	}

	IEnumerator CoFade(float from, float to, float time)
	{
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			fadeMask.alpha = Mathf.Lerp(from, to, t / time);
			yield return null;
		}
		fadeMask.alpha = to;
	}

	/// <summary>Back to the stage's own place and scale, undimmed.</summary>
	public void Reset()
	{
		StopAllCoroutines();
		if (is_zoomin)
		{
			stage.transform.localPosition = basePosition;
			stage.transform.localScale = baseScale;
		}
		is_zoomin = false;
		if (fadeMask != null) fadeMask.alpha = 0f;
	}

	IEnumerator CoMove(Vector3 pos, Vector3 scale, float time, float delay, ZoomInDelegate cb)
	{
		if (delay > 0f) yield return new WaitForSeconds(delay);
		Vector3 p0 = stage.transform.localPosition, s0 = stage.transform.localScale;
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			stage.transform.localPosition = Vector3.Lerp(p0, pos, t / time);
			stage.transform.localScale = Vector3.Lerp(s0, scale, t / time);
			yield return null;
		}
		stage.transform.localPosition = pos;
		stage.transform.localScale = scale;
		if (cb != null) cb();
	}

	IEnumerator CoShake(float delay)
	{
		if (delay > 0f) yield return new WaitForSeconds(delay);
		var p0 = stage.transform.localPosition;
		for (int i = 0; i < 6; i++)
		{
			stage.transform.localPosition = p0 + new Vector3(i % 2 == 0 ? 8f : -8f, 0f, 0f);
			yield return null;
		}
		stage.transform.localPosition = p0;
	}
}

/// <summary>The white flash over the stage (a transformation): fades it in or out, then calls back.</summary>
public class FlashEffect : MonoBehaviour
{
	[SerializeField] UIWidget flash;

	public void PlayFadeIn(float time, float alpha, Action onFinished)
	{
		Play(alpha, 0f, time, onFinished);
	}

	public void PlayFadeOut(float time, float alpha, Action onFinished)
	{
		Play(0f, alpha, time, onFinished);
	}

	public void Stop()
	{
		StopAllCoroutines();
		flash.alpha = 0f;
		flash.gameObject.SetActive(false);
	}

	void Play(float from, float to, float time, Action onFinished)
	{
		StopAllCoroutines();
		flash.gameObject.SetActive(true);
		StartCoroutine(CoPlay(from, to, time, onFinished));
	}

	IEnumerator CoPlay(float from, float to, float time, Action onFinished)
	{
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			flash.alpha = Mathf.Lerp(from, to, t / time);
			yield return null;
		}
		flash.alpha = to;
		if (to <= 0f) flash.gameObject.SetActive(false);
		if (onFinished != null) onFinished();
	}
}

/// <summary>The title shown when a phase of the battle starts (id = the action's phase; 0 shows none).</summary>
public class BattleTitleEffect : MonoBehaviour
{
	public delegate void TitleEffectFinished(int id);

	[SerializeField] UILabel title;

	public float showTime = 1f;

	int shown;

	/// <summary>Forgets which titles were shown.</summary>
	public void Init()
	{
		shown = 0;
		Reset();
	}

	/// <summary>Shows the title of phase id once (false when id is 0 or already shown), then cb(id).</summary>
	public bool Play(int id, TitleEffectFinished cb)
	{
		if (id <= 0 || id == shown) return false;
		shown = id;
		title.text = Localization.Format("BTL_PHASE_TITLE_FORMAT", id);
		title.gameObject.SetActive(true);
		StartCoroutine(CoFinish(id, cb));
		return true;
	}

	public void Reset()
	{
		StopAllCoroutines();
		title.gameObject.SetActive(false);
	}

	IEnumerator CoFinish(int id, TitleEffectFinished cb)
	{
		yield return new WaitForSeconds(showTime);
		title.gameObject.SetActive(false);
		if (cb != null) cb(id);
	}
}
