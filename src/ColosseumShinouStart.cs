/*
 * Plays a battle-start Spine animation over a label showing the battle count, then hides itself
 * and runs the caller's callback. If the asset, skeleton or track entry can't be obtained, it
 * hides the Spine object and calls Hide after 1.6 seconds instead. A tap cancels that timer and
 * hides at once.
 */
using UnityEngine;

public class ColosseumShinouStart : MonoBehaviour
{
	public delegate void OnAnimationFinished();

	[SerializeField] UILabel msgLabel = null;
	[SerializeField] private SpineUtility spine = null;


	public string spineName
	{
		get{ return "battle_start/shinou";}
	}

	OnAnimationFinished onFinished;

	public void Show(int count, AssetBundleLoader loader, OnAnimationFinished callback)
	{
		onFinished = callback;
		gameObject.SetActive(true);
		msgLabel.text = Localization.Format("CMN_BATTLE_COUNT_FORMAT", count);
		SpineUtility.SpineAssetDirect assetdata = new SpineUtility.SpineAssetDirect(spineName);
		if(assetdata != null)
		{
			spine.gameObject.SetActive(true);
			spine.sortingOrder = 1;
			spine.Create(SpineUtility.Load(assetdata, loader), string.Empty);
			spine.skeletonAnimation.Reset();
			if(spine.skeletonAnimation.skeleton != null)
			{
				Spine.TrackEntry entry = spine.SetAnimation("shinou", false);
				if(entry != null)
				{
					entry.Event += OnSpineEvent;
					entry.Complete += OnSpineComplete;
					// Returning skips the timed fallback. Animation completion then reaches Hide
					// through OnSpineComplete.
					return;
				}
			}
		}
		spine.gameObject.SetActive(false);
		Invoke("Hide", 1.6f);
	}

	void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{

	}
	
	void OnSpineComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		OnFinish();
	}

	void OnFinish()
	{
		spine.gameObject.SetActive(false);
		Hide();
	}

	public void OnTap()
	{
		// Cancelling the pending timed Hide keeps it from firing again after the tap.
		CancelInvoke("Hide");
		Hide();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		// The callback is optional.
		if(onFinished != null)
			onFinished();
	}
}
