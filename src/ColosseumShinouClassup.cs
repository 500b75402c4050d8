/*
 * Queues the action's spine asset and sound effects on the loader, builds the spine object once
 * they are loaded, then Play shows the group name, runs the animation and calls onFinished after
 * duration seconds; all three steps should get the same action.
 */
using UnityEngine;

/// <summary>
/// The SHINOU event's group-up effect: the group's animation (from the result's group action)
/// with its name, then onFinished.
/// </summary>
public class ColosseumShinouClassup : ColosseumEffectBase
{
	[SerializeField] private UILabel groupLabel;
	[SerializeField] private SpineUtility spine;

	public void AddAssets(AssetBundleLoader loader, ColosseumResult.Action action)
	{
		if (!string.IsNullOrEmpty(action.assetName)) loader.Add(action.assetName);
		foreach (var se in action.seids) loader.Add("se/" + se);
	}

	public void OnLoadAssets(AssetBundleLoader loader, ColosseumResult.Action action)
	{
		if (!string.IsNullOrEmpty(action.assetName))
		{
			spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect(action.assetName, action.objName), loader), string.Empty);
		}
	}

	public void Play(ColosseumResult.Action action)
	{
		gameObject.SetActive(true);
		groupLabel.text = action.evgname;
		// The assetName check matches OnLoadAssets: with no asset name no spine object was
		// created, so there is nothing to animate.
		if (!string.IsNullOrEmpty(action.anim) && !string.IsNullOrEmpty(action.assetName)) spine.SetAnimation(action.anim, false);
		StartCoroutine(FinishAfter(duration, Finish));
	}
}
