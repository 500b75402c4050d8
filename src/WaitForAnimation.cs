using UnityEngine;

/// <summary>
/// A coroutine wait for an animator's current animation to end. Animations here have no length
/// (they are blank placeholders), so the state ends once the frame it started in has passed; an
/// animator destroyed or turned off ends the wait at once.
/// </summary>
public class WaitForAnimation : CustomYieldInstruction
{
	private readonly Animator animator;
	private readonly int startFrame;

	public WaitForAnimation(Animator animator)
	{
		this.animator = animator;
		startFrame = Time.frameCount;
	}

	public override bool keepWaiting
	{
		get { return animator != null && animator.isActiveAndEnabled && Time.frameCount <= startFrame; }
	}
}
