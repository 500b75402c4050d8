using System.Collections;
using UnityEngine;

/// <summary>
/// The hint shown over a held button: Show places it at the target and, once it has been held for
/// the duration, calls the callback; Hide (release or drag) takes it away and cancels the call.
/// </summary>
public class UITapInfo : MonoBehaviour
{
	public enum TYPE
	{
		NORMAL,
	}

	private static UITapInfo current;

	private EventDelegate.Callback callback;

	public static void Show(Transform target, int offset, float duration, EventDelegate.Callback callback, TYPE type)
	{
		Hide();
		var go = new GameObject("UITapInfo");
		go.transform.position = target.position + new Vector3(0f, offset, 0f);
		current = go.AddComponent<UITapInfo>();
		current.callback = callback;
		current.StartCoroutine(current.CoWait(duration));
	}

	public static void Hide()
	{
		if (current != null) Destroy(current.gameObject);
		current = null;
	}

	private IEnumerator CoWait(float duration)
	{
		yield return new WaitForSeconds(duration);
		var cb = callback;
		Hide();
		if (cb != null) cb();
	}
}
