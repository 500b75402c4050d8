/*
 * Loads and plays a navigator character's Spine animation. AddAssets must run before Init, because
 * Init loads the bundle name that AddAssets stored. PopupAnimation plays the pop-up motion once
 * and then returns to the looping "001" motion.
 */
using UnityEngine;

public class QuestAreaNavi : MonoBehaviour {

	public SpineUtility creator;
	private string assetName;

	public void AddAssets(AssetBundleLoader loader, int naviId) {
		assetName = "quest/navi/navi_char_" + naviId;
		loader.Add(assetName);
	}

	public void Init(AssetBundleLoader loader, int naviId) {
		var assetDirect = new SpineUtility.SpineAssetDirect(assetName, "motion");
		creator.Create(SpineUtility.Load(assetDirect, loader), string.Empty, null);
		// A blend time of 0.2 smooths the switch between the pop-up and idle motions.
		creator.defaultMix = 0.2f;
		creator.SetAnimation("001", true);
	}

	public void PopupAnimation() {
		creator.SetAnimation("PopUp", false);
		creator.AddAnimation("001", true);
	}
}
