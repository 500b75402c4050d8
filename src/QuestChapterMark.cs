/*
 * Drives a Spine chapter cursor. It scales with the map zoom and loops only at full zoom. When
 * clicked, it plays an exit animation that calls back once.
 */
using UnityEngine;
using QuestData;

public class QuestChapterMark : MonoBehaviour {

	public delegate void OnFinishedCallback();
	public OnFinishedCallback onFinished = null;

	[SerializeField]
	private SpineUtility spine;

	[HideInInspector]
	public ChapterSummary data;

	public float scaleMin = 0.3f;
	public float scaleMax = 0.4f;

	private bool enableAnimation = true;

	public void Init(SpineUtility.SpineAsset spineAsset, bool zoomOut) {
		spine.Create(spineAsset, string.Empty, null, -1);
		if(zoomOut)
			spine.SetAnimation("quest_cursor_pinchout", true);
		else
			spine.SetAnimation("quest_cursor_loop", true);
	}

	public void OnChangeScale(float scaleRate) {
		// Interpolates between scaleMin and scaleMax; with the defaults, a rate of 0.5 gives 0.35.
		float scale = scaleMin + (scaleMax - scaleMin) * scaleRate;
		transform.localScale = new Vector3(scale, scale, 1.0f);
		// Only an exact rate of 1.0 turns the looping animation on.
		SetAnimation(scaleRate == 1.0f);
	}

	public void SetAnimation(bool on) {
		// The animation changes only when the state flips, so repeated calls do not restart it.
		if(enableAnimation != on) {
			enableAnimation = on;
			if(enableAnimation)
				spine.SetAnimation("quest_cursor_loop", true);
			else
				spine.SetAnimation("quest_cursor_pinchout", true);
		}
	}

	public void OnClick(OnFinishedCallback callback) {
		onFinished = callback;
		var track = spine.SetAnimation("quest_cursor_out", false);
		track.Complete += OnComplete;
	}

	void OnComplete (Spine.AnimationState state, int trackIndex, int loopCount) {
		if(onFinished != null) {
			var tmp = onFinished;
			// The callback is cleared before it runs, so it fires once even if completion is
			// reported again.
			onFinished = null;
			tmp();
		}
	}

}
