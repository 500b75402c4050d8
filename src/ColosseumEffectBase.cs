using System.Collections;
using UnityEngine;

/// <summary>
/// Shared part of the colosseum result's effects: shown by Play, they run their animation for
/// duration seconds and then call onFinished; Hide puts them away.
/// </summary>
public class ColosseumEffectBase : MonoBehaviour
{
	[SerializeField] protected float duration = 1.5f;

	public System.Action onFinished;

	protected IEnumerator FinishAfter(float seconds, System.Action step)
	{
		yield return new WaitForSeconds(seconds);
		if (step != null) step();
	}

	protected void Finish()
	{
		var call = onFinished;
		if (call != null) call();
	}

	public void Hide()
	{
		StopAllCoroutines();
		gameObject.SetActive(false);
	}
}
