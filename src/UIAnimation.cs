using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

/// <summary>
/// Plays clips of an Animation (anim) by name, forward or backward, and runs onFinished when the
/// clip is over; dsiable hides the object at the end. animName and forward tell what was played last.
/// </summary>
public class UIAnimation : MonoBehaviour
{
	public Animation anim;
	public string animName;
	public bool forward = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	/// <summary>Plays the last clip again in the current direction.</summary>
	public void Play()
	{
		Play(animName, forward, false);
	}

	public void Play(bool forward)
	{
		Play(animName, forward, false);
	}

	public void Play(string clipName, bool forward = true, bool dsiable = false)
	{
		animName = clipName;
		this.forward = forward;
		var disable = !dsiable ? DisableCondition.DoNotDisable : forward ? DisableCondition.DisableAfterForward : DisableCondition.DisableAfterReverse;
		var played = ActiveAnimation.Play(anim, clipName, forward ? Direction.Forward : Direction.Reverse, EnableCondition.EnableThenPlay, disable);
		if (played == null)
		{
			EventDelegate.Execute(onFinished);
			return;
		}
		EventDelegate.Set(played.onFinished, OnFinished);
	}

	public void Stop()
	{
		if (anim != null) anim.Stop();
	}

	private void OnFinished()
	{
		EventDelegate.Execute(onFinished);
	}
}
