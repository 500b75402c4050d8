using System.Collections;
using UnityEngine;

/// <summary>A short text that pops up (a gain, "Lv UP!!"): after delay it rises and fades for a second, then goes.</summary>
public class PopupLabel : MonoBehaviour
{
	public UILabel label;
	public float delay;
	public float duration = 1f;
	public float rise = 40f;

	IEnumerator Start()
	{
		if (delay > 0f) yield return new WaitForSeconds(delay);
		var from = transform.localPosition;
		for (float t = 0f; t < duration; t += Time.deltaTime)
		{
			transform.localPosition = from + new Vector3(0f, rise * t / duration, 0f);
			label.alpha = 1f - t / duration;
			yield return null;
		}
		Destroy(gameObject);
	}
}
