/*
 * Plays a stamp effect: a near-instant fade-in, then a shrink from 20 times size to normal over
 * half a second.
 */
using UnityEngine;

public class QuestResultStampTween : MonoBehaviour {
	public delegate void OnFinishedCallback();
	public OnFinishedCallback	onFinished;

	[SerializeField]
	private TweenAlpha alpha;
	[SerializeField]
	private TweenScale scale;
	[SerializeField]
	private UISprite sprite;

	public void Init(bool isAlreadyCleared)
	{
		alpha.enabled = false;
		scale.enabled = false;
		sprite.gameObject.SetActive(isAlreadyCleared);
	}

	public void StartTween(bool isFirstStampTween, OnFinishedCallback callback = null)
	{
		this.onFinished = callback;

		alpha.enabled = true;
		// Only later stamps get a 0.2 s delay; the first keeps the tween's existing delay.
		if(isFirstStampTween == false)
		{
			alpha.delay = 0.2f;
		}
		alpha.duration = 0.01f;
		alpha.from = 0.0f;
		alpha.to = 1.0f;
		alpha.ResetToBeginning();
		alpha.PlayForward();
	}

	public void OnFinishedTweenAlpha()
	{
		scale.enabled = true;
		scale.duration = 0.5f;
		scale.from = new Vector3(20.0f, 20.0f);
		scale.to = Vector3.one;
		scale.ResetToBeginning();
		scale.PlayForward();

		// The callback runs as the scale tween starts, not when it ends.
		if(onFinished != null)
		{
			onFinished();
		}
	}
}
