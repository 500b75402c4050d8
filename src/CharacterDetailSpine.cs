/*
 * Shows a character's Spine model, which plays a random action on tap and can switch between
 * normal and transformed forms. OnTransClick starts a chain of completion callbacks, TRANS_IN then
 * TRANS_LOOP with a fade-in then TRANS_OUT with a fade-out, that ends in OnCompleteTransEnd.
 * Whenever an animation track is missing, the chain jumps straight to the next step. is_busy
 * blocks taps while the chain runs, and is_trans is applied to the model at the end.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class CharacterDetailSpine : MonoBehaviour {
	public SpineChara creator;
	public Commons.LongTap transBtn;
	public TweenAlpha tween;
	[HideInInspector]
	public bool isRunning;

	bool enable_trans;
	bool is_trans;
	bool is_busy;

	/// <summary>
	/// The transform button's visibility is set before the asset check, so it still follows
	/// is_trans when the model asset is not in the loader and nothing is built.
	/// </summary>
	public void Init(AssetBundleLoader loader, CharacterDetailData.Detail data) {
		enable_trans = data.is_trans;
		this.transBtn.gameObject.SetActive(enable_trans);

		if (!loader.assetNames.Contains("char/" + data.mid)) {
			return;
		}
		
		this.gameObject.GetComponent<BoxCollider>().enabled = true;
		this.creator.SetAsset("char", data.mid, "motion");
		this.creator.LoadAsset(loader);
		this.creator.Create(string.Empty);
		this.creator.SetAnimation(CHRANIM.IDLE, true);
		is_trans = false;
		creator.trans = is_trans;
	}

	void OnEnable() {
		this.creator.SetAnimation(CHRANIM.IDLE, true);
	}

	/// <summary>
	/// Always hides the fade overlay; when activated, the model gets back its current form and idle
	/// loop.
	/// </summary>
	public void SetActive(bool active) {
		this.gameObject.SetActive(active);
		this.tween.gameObject.SetActive(false);
		if (active) {
			creator.trans = is_trans;
			creator.SetAnimation(CHRANIM.IDLE, true);
		}
	}

	/// <summary>
	/// Each action has a 50% chance, and the idle loop is queued to follow it.
	/// </summary>
	public void OnClick() {
		if(is_busy) {
			return;
		}

		if(UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f) {
			creator.SetAnimation(CHRANIM.ARIA, false);
		}
		else {
			creator.SetAnimation(CHRANIM.ATTACK, false);
		}
		creator.AddAnimation(CHRANIM.IDLE, true, 0.0f);
	}
	/// <summary>
	/// The busy flag is cleared on entry and set again only on the TRANS_IN path. is_trans flips
	/// before any animation, so OnCompleteTransEnd applies the new form.
	/// </summary>
	public void OnTransClick() {
		is_busy = false;

		if (!enable_trans) {
			return;
		}

		if(creator.Contains(CHRANIM.TRANS_IN, false, is_trans)) {
			is_trans = !is_trans;
			is_busy = true;
			var track = creator.SetAnimation(CHRANIM.TRANS_IN, false);
			if (track != null) {
				track.Complete += OnCompleteTransIn;
			}
			else {
				OnCompleteTransIn(null, 0, 0);
			}
		}
		else {
			is_trans = !is_trans;
			OnCompleteTransEnd(null, 0, 0);
		}
	}

	/// <summary>
	/// The 0.4 second tween fades the overlay from 0 to 1 while the loop plays.
	/// </summary>
	void OnCompleteTransIn(Spine.AnimationState state, int trackIndex, int loopCount) {
		var track = creator.SetAnimation(CHRANIM.TRANS_LOOP, false);
		if (track != null) {
			track.Complete += OnCompleteTransLoop;

			this.tween.gameObject.SetActive(true);
			this.tween.from = 0f;
			this.tween.to = 1f;
			this.tween.duration = 0.4f;
			this.tween.ResetToBeginning();
			this.tween.PlayForward();
		}
		else {
			OnCompleteTransLoop(null, 0, 0);
		}
	}

	/// <summary>
	/// The same tween fades the overlay from 1 back to 0 during TRANS_OUT.
	/// </summary>
	void OnCompleteTransLoop(Spine.AnimationState state, int trackIndex, int loopCount) {
		var track = creator.SetAnimation(CHRANIM.TRANS_OUT, false);
		if (track != null) {
			track.Complete += OnCompleteTransEnd;
			this.tween.from = 1f;
			this.tween.to = 0f;
			this.tween.duration = 0.4f;
			this.tween.ResetToBeginning();
			tween.PlayForward();
		}
		else {
			OnCompleteTransEnd(null, 0, 0);
		}
	}

	/// <summary>
	/// Ends the chain: hides the overlay, frees taps, applies the form and returns to idle.
	/// </summary>
	void OnCompleteTransEnd(Spine.AnimationState state, int trackIndex, int loopCount) {
		this.tween.gameObject.SetActive(false);

		is_busy = false;
		creator.trans = is_trans;
		creator.SetAnimation(CHRANIM.IDLE, true);
	}
}
