/*
 * Wraps a Spine character on the quest map. It loads the model for an id, switches between run and
 * wait animations while tracking isRunning, and forwards the end of its position tween through
 * onEndRunThrough.
 */
using UnityEngine;

public class QuestCharacter : MonoBehaviour {

	public delegate void OnEndRunThroughCallback();
	public OnEndRunThroughCallback onEndRunThrough = null;

	public SpineUtility creator;
	public QuestPlay parent;

	[HideInInspector]
	public bool isRunning = false;

	public void Init(AssetBundleLoader loader, long mid) {
		creator.SetAsset("char", mid, "motion");
		creator.LoadAsset(loader);
		creator.Create(string.Empty);
		creator.FlipX = false;
		creator.defaultMix = 0.1f;
	}

	public void RunStart() {
		isRunning = true;
		creator.SetAnimation(CHRANIM.RUN, true);
	}

	public void RunEnd() {
		isRunning = false;
		creator.SetAnimation(CHRANIM.WAIT, true);
	}

	public void RunThrough() {
		// Needs a TweenPosition on the same object and plays it forward.
		TweenPosition tp = GetComponent<TweenPosition>();
		tp.PlayForward();
	}

	public void OnEndRunThrough() {
		if(onEndRunThrough != null) {
			onEndRunThrough();
		}
	}

	public void OnClick() {

	}

}
