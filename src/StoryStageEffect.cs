/*
 * Plays full-screen story effects on mask sprites, an Animation and a Spine object: flash, shake,
 * fill, fades, wipes and one-shot Spine animations. Each timed effect sets inProgress when it
 * starts, and a completion callback clears it, so callers can poll IsProgress to wait. That
 * callback is a tween finish event, an Invoke delay or a Spine Complete event. Fades and wipes
 * share one mask: an "out" command leaves it covering the screen and an "in" command removes it.
 * Init must supply the scenario before SpineEffect looks up Spine data.
 */
using UnityEngine;
using Spine.Unity;

public class StoryStageEffect : MonoBehaviour {

	[SerializeField] private UISprite				maskSprite;
	[SerializeField] private TweenAlpha				maskTweenAlpha;
	[SerializeField] private TweenPosition			maskTweenPos;
	[SerializeField] private UISprite				flashMaskSprite;
	[SerializeField] private TweenAlpha				flashMaskTweenAlpha;
	[SerializeField] private Animation				shakeAnim;
	[SerializeField] private SpineUtility			effectSpine;

	bool inProgress = false;
	/// <summary>
	/// Fallback length used when a command's time is 0. The three phase fields below are
	/// overwritten by each Flash.
	/// </summary>
	private float	defaultTime = 1.0f;
	private float	inTime = 0.3f;
	private float	peakTime = 0.1f;
	private float	outTime = 0.6f;
	
	StoryData.Scenario	scenario;
	
	// 実行中判定
	public bool IsProgress()
	{
		return inProgress;
	}

	// リセット
	public void Init(StoryData.Scenario sc)
	{
		scenario = sc;
	}

	#region フラッシュ
	public void Flash(StoryData.Command cmd)
	{
		flashMaskSprite.color = cmd.GetColorOption(Color.white);
		flashMaskTweenAlpha.gameObject.SetActive(true);
		EventDelegate.Set(flashMaskTweenAlpha.onFinished, OnFinishedFlash);
		float time = (cmd.time == 0.0f) ? defaultTime : cmd.time;

		// Splits the total into 30% fade-in, 10% hold and 60% fade-out; a 2-second flash gives
		// 0.6, 0.2 and 1.2 seconds.
		inTime = time * 0.3f;
		peakTime = time * 0.1f;
		outTime = time * 0.6f;

        inProgress = true;
		flashMaskTweenAlpha.duration = inTime;
		flashMaskTweenAlpha.PlayForward();
		flashMaskTweenAlpha.ResetToBeginning();
	}

	// エフェクト終了時の処理
	public void OnFinishedFlash()
	{
		// Holds at full brightness for peakTime before fading out. Invoke finds the method by
		// name, so renaming OnDelayFinishedFlash breaks this.
		Invoke("OnDelayFinishedFlash", peakTime);
	}

	public void OnDelayFinishedFlash()
	{
		// Swaps the finish handler so the reverse tween ends the flash instead of leading back
		// into the hold.
		EventDelegate.Set(flashMaskTweenAlpha.onFinished, OnEndMaskEffect);
		flashMaskTweenAlpha.duration = outTime;
		flashMaskTweenAlpha.PlayReverse();
	}

	// エフェクト終了時の処理
	public void OnEndMaskEffect()
	{
		flashMaskTweenAlpha.gameObject.SetActive(false);
		inProgress = false;
	}
	#endregion

	#region シェイク
	public void Shake(StoryData.Command cmd)
	{
		inProgress = true;
		shakeAnim.Rewind();
		// Loops the clip for the whole duration until OnEndShake, invoked by name after time
		// seconds, stops it.
		shakeAnim.clip.wrapMode = WrapMode.Loop;
		shakeAnim.Play();
		float time = (cmd.time == 0.0f) ? defaultTime : cmd.time;
		Invoke("OnEndShake", time);
	}

	public void OnEndShake()
	{
		shakeAnim.Stop();
		// Puts this object back at its origin so the shake leaves no offset.
		gameObject.transform.localPosition = Vector3.zero;
		inProgress = false;
	}
	#endregion

	#region フェード
	public void Fill(StoryData.Command cmd)
	{
		// Shows the mask at once, with no tween and without touching inProgress.
		maskSprite.color = cmd.GetColorOption(Color.black);
		maskSprite.gameObject.SetActive(true);
	}

	public void FadeOut(StoryData.Command cmd)
	{
		inProgress = true;
		maskSprite.color = cmd.GetColorOption(Color.black);
		// Clears any offset left by a wipe so the fade covers the whole screen.
		maskTweenAlpha.gameObject.transform.localPosition = Vector3.zero;
		maskTweenAlpha.gameObject.SetActive(true);
		EventDelegate.Set(maskTweenAlpha.onFinished, OnEndOut);
		maskTweenAlpha.duration = (cmd.time == 0.0f) ? 1.0f : cmd.time;
		maskTweenAlpha.PlayForward();
		maskTweenAlpha.ResetToBeginning();
	}

	public void FadeIn(StoryData.Command cmd)
	{
		inProgress = true;
		// Keeps the mask's current colour unless an option overrides it. The mask is not activated
		// here, so a fade, fill or wipe must already be showing it.
		maskSprite.color = cmd.GetColorOption(maskSprite.color);
		EventDelegate.Set(maskTweenAlpha.onFinished, OnEndIn);
		maskTweenAlpha.duration = (cmd.time == 0.0f) ? 1.0f : cmd.time;
		maskTweenAlpha.PlayReverse();
	}

	public void WipeOut(StoryData.Command cmd)
	{
		inProgress = true;
		maskSprite.color = cmd.GetColorOption(Color.black);
		// "rev" of "1" flips the start side, and "dir" of "v" slides vertically by 1136 while
		// anything else slides horizontally by 642. For example, rev 1 with no dir starts at
		// (-642, 0, 0) and slides to the centre.
		float value = (cmd.GetArgs("rev", string.Empty) == "1") ? -1.0f : 1.0f;
		if (cmd.GetArgs("dir", string.Empty) == "v")
		{
			maskTweenPos.from = new Vector3(   0, 1136.0f * value, 0);
		}
		else
		{
			maskTweenPos.from = new Vector3(642.0f * value, 0, 0);
		}
		maskTweenPos.to = Vector3.zero;
		maskTweenPos.gameObject.transform.localPosition = maskTweenPos.from;
		maskTweenPos.gameObject.SetActive(true);
		EventDelegate.Set(maskTweenPos.onFinished, OnEndOut);
		maskTweenPos.duration = (cmd.time == 0.0f) ? 1.0f : cmd.time;
		maskTweenPos.PlayForward();
		maskTweenPos.ResetToBeginning();
	}

	public void WipeIn(StoryData.Command cmd)
	{
		inProgress = true;
		maskSprite.color = cmd.GetColorOption(maskSprite.color);
		float value = (cmd.GetArgs("rev", string.Empty) == "1") ? -1.0f : 1.0f;
		if (cmd.GetArgs("dir", string.Empty) == "v")
		{
			maskTweenPos.to = new Vector3(   0, 1136.0f * value, 0);
		}
		else
		{
			maskTweenPos.to = new Vector3(642.0f * value, 0, 0);
		}
		// Mirror of WipeOut: the mask slides from the centre out to the offset, uncovering the
		// screen.
		maskTweenPos.from = Vector3.zero;
		maskTweenPos.gameObject.transform.localPosition = maskTweenPos.from;
		maskTweenPos.gameObject.SetActive(true);
		EventDelegate.Set(maskTweenPos.onFinished, OnEndIn);
		maskTweenPos.duration = (cmd.time == 0.0f) ? 1.0f : cmd.time;
		maskTweenPos.PlayForward();
		maskTweenPos.ResetToBeginning();
	}

	void OnEndOut()
	{
		inProgress = false;
	}
	void OnEndIn()
	{
		// Hides the object holding maskTweenAlpha once the mask has gone. OnEndOut leaves it
		// shown.
		maskTweenAlpha.gameObject.SetActive(false);
		inProgress = false;
	}
	#endregion

	#region スパインエフェクト
	public void SpineEffect(StoryData.Command cmd)
	{
		StoryData.Spine spData = scenario.GetSpine(cmd.target);
		// An unknown target returns without setting inProgress, so the command does not wait.
		if (spData == null) return;
		effectSpine.Create(spData.spineAsset);
		effectSpine.FlipX = (cmd.args.ContainsKey("flip") && cmd.args["flip"] == "1") ? true : false;
		effectSpine.renderer.sortingLayerName = "Stage";
		effectSpine.sortingOrder = 110;
		effectSpine.gameObject.transform.localPosition = new Vector3(cmd.pos.x, cmd.pos.y, 0.0f);
		effectSpine.gameObject.SetActive(true);
		// A scale of 0 means unset and becomes 1.
		float scale = (cmd.scale == 0.0f) ? 1.0f : cmd.scale;
		effectSpine.gameObject.transform.localScale = new Vector3(scale, scale,1.0f);
		effectSpine.gameObject.transform.localPosition = new Vector3(cmd.pos.x, cmd.pos.y, 0.0f);
		// アニメーションの再生
		Spine.TrackEntry track = null;
		string lastAnim = null;
        // The first animation replaces whatever is playing, and the rest queue after it with no
        // delay, so track ends up as the last entry. That entry's Complete event ends the effect.
        // With no animations, track stays null, inProgress is not set and the object remains
        // active.
        foreach (string anim in cmd.anims)
		{
			if (lastAnim == null) { lastAnim = anim; track = effectSpine.SetAnimation(anim, false); }
			else track = effectSpine.AddAnimation(anim, false, 0.0f);
		}
		if (track != null)
		{
			track.Complete += OnFinishedSpineEffect;
			inProgress = true;
		}
	}
	
	// スパインエフェクト終了時の処理
	public void OnFinishedSpineEffect(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		effectSpine.gameObject.SetActive(false);
		inProgress = false;
	}
	#endregion
}
