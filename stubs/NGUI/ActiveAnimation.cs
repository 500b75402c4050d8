// Stand-in for NGUI (Tasharen's UI kit): ActiveAnimation, UIPlayAnimation, UISpriteAnimation, UIDragDropItem. A played clip is over when the Animation stops playing it (at once when it has no such clip).
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

/// <summary>Plays a clip of an Animation and, once the Animation no longer plays it, runs onFinished (and may disable the object).</summary>
public class ActiveAnimation : MonoBehaviour
{
	public static ActiveAnimation current;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	Animation mAnim;
	string mClip;
	Direction mLastDirection = Direction.Toggle;
	Direction mDisableDirection = Direction.Toggle;
	bool mNotify;
	bool mPlaying;

	public bool isPlaying { get { return mPlaying; } }

	void Update()
	{
		if (!mPlaying) { enabled = false; return; }
		if (mAnim != null && mAnim.enabled && (string.IsNullOrEmpty(mClip) ? mAnim.isPlaying : mAnim.IsPlaying(mClip))) return;
		mPlaying = false;
		enabled = false;
		if (!mNotify) return;
		mNotify = false;
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = null; }
		if (mDisableDirection != Direction.Toggle && mLastDirection == mDisableDirection) NGUITools.SetActive(gameObject, false);
	}

	void Play(string clipName, Direction playDirection)
	{
		if (playDirection == Direction.Toggle) playDirection = mLastDirection != Direction.Forward ? Direction.Forward : Direction.Reverse;
		if (mAnim != null)
		{
			// The clip always plays forward from wherever the Animation has it, and playDirection
			// is only stored. NGUI's ActiveAnimation sets each matching state's speed to the
			// direction's sign, so Reverse plays backwards from the clip's end.
			if (string.IsNullOrEmpty(clipName)) mAnim.Play();
			else mAnim.Play(clipName);
		}
		mClip = clipName;
		mLastDirection = playDirection;
		mNotify = true;
		mPlaying = true;
		enabled = true;
	}

	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection, EnableCondition enableBeforePlay, DisableCondition disableCondition)
	{
		if (anim == null) return null;
		if (!NGUITools.GetActive(anim.gameObject))
		{
			if (enableBeforePlay != EnableCondition.EnableThenPlay) return null;
			NGUITools.SetActive(anim.gameObject, true);
		}
		ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
		if (aa == null) aa = anim.gameObject.AddComponent<ActiveAnimation>();
		aa.mAnim = anim;
		aa.mDisableDirection = (Direction)(int)disableCondition;
		aa.onFinished.Clear();
		aa.Play(clipName, playDirection);
		return aa;
	}

	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection)
	{
		return Play(anim, clipName, playDirection, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
	}
}

/// <summary>Plays an animation clip forward or back; when it ends it may disable the object and runs onFinished.</summary>
public class UIPlayAnimation : MonoBehaviour
{
	public static UIPlayAnimation current;

	public Animation target;
	public string clipName;
	public Direction playDirection = Direction.Forward;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	void Awake()
	{
		if (target == null) target = GetComponentInChildren<Animation>();
	}

	public void Play(bool isForward) { Play(isForward, true); }

	/// <summary>
	/// onlyIfDifferent is ignored in this stub. NGUI's UIPlayAnimation returns early when asked for
	/// the same direction as last time.
	/// </summary>
	public void Play(bool isForward, bool onlyIfDifferent)
	{
		Direction dir = isForward ? playDirection : (Direction)(-(int)playDirection);
		if (target != null)
		{
			ActiveAnimation anim = ActiveAnimation.Play(target, clipName, dir, ifDisabledOnPlay, disableWhenFinished);
			if (anim == null) return;
			if (onFinished.Count > 0) EventDelegate.Add(anim.onFinished, OnFinished, true);
			return;
		}
		// No animation to play: the end state is reached at once.
		if ((int)disableWhenFinished != 0 && (int)dir == (int)disableWhenFinished) NGUITools.SetActive(gameObject, false);
		OnFinished();
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	void OnFinished()
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = null; }
	}
}

/// <summary>Cycles a sprite through the atlas sprites whose names start with namePrefix.</summary>
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] protected int mFPS = 30;
	[SerializeField] protected string mPrefix = "";
	[SerializeField] protected bool mLoop = true;
	[SerializeField] protected bool mSnap = true;

	protected UISprite mSprite;
	protected float mDelta = 0f;
	protected int mIndex = 0;
	protected bool mActive = true;
	protected List<string> mSpriteNames = new List<string>();

	public int frames { get { return mSpriteNames.Count; } }
	public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }
	public string namePrefix { get { return mPrefix; } set { if (mPrefix != value) { mPrefix = value; RebuildSpriteList(); } } }
	public bool loop { get { return mLoop; } set { mLoop = value; } }
	public bool isPlaying { get { return mActive; } }

	protected virtual void Start() { RebuildSpriteList(); }

	protected virtual void Update()
	{
		if (!mActive || mSpriteNames.Count < 2 || mFPS <= 0) return;
		mDelta += Time.unscaledDeltaTime;
		float rate = 1f / mFPS;
		while (rate < mDelta)
		{
			mDelta = rate > 0f ? mDelta - rate : 0f;
			if (++mIndex >= mSpriteNames.Count)
			{
				mIndex = 0;
				mActive = mLoop;
			}
			// mSnap is never read here. NGUI's UISpriteAnimation makes the sprite pixel-perfect on
			// each frame change when snap is on.
			if (mActive) mSprite.spriteName = mSpriteNames[mIndex];
		}
	}

	public void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite == null || mSprite.atlas == null) return;
		foreach (UISpriteData sd in mSprite.atlas.spriteList)
		{
			if (string.IsNullOrEmpty(mPrefix) || sd.name.StartsWith(mPrefix)) mSpriteNames.Add(sd.name);
		}
		mSpriteNames.Sort();
	}

	public void Play() { mActive = true; }
	public void Pause() { mActive = false; }

	public void ResetToBeginning()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (mSprite != null && mSpriteNames.Count > 0) mSprite.spriteName = mSpriteNames[0];
	}
}

/// <summary>Drag and drop: a drag after a press starts it, the end of the drag (or the release) drops it on the hovered object.</summary>
public class UIDragDropItem : MonoBehaviour
{
	public bool interactable = true;

	protected bool mDragging = false;

	protected virtual void Awake() { }

	protected virtual void OnPress(bool isPressed)
	{
		if (interactable && !isPressed && mDragging) StopDragging(UICamera.hoveredObject);
	}

	protected virtual void OnDragStart()
	{
		if (!interactable || !enabled || mDragging) return;
		mDragging = true;
		OnDragDropStart();
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (interactable && mDragging && enabled) OnDragDropMove(delta);
	}

	protected virtual void OnDragEnd()
	{
		if (interactable && enabled) StopDragging(UICamera.hoveredObject);
	}

	public void StopDragging(GameObject go)
	{
		if (!mDragging) return;
		mDragging = false;
		OnDragDropRelease(go);
	}

	protected virtual void OnDragDropStart() { }

	protected virtual void OnDragDropMove(Vector2 delta) { transform.localPosition += (Vector3)delta; }

	/// <summary>
	/// This is empty in this stub. NGUI's UIDragDropItem moves the item under the container it was
	/// dropped on, or back to its former parent.
	/// </summary>
	protected virtual void OnDragDropRelease(GameObject surface) { }
}
