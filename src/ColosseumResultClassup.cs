using UnityEngine;

/// <summary>
/// The class-up effect on the colosseum result: the class before, then the class after. It
/// stops at idle (onIdle: a class-up bonus may be shown then) until Continue, then finishes.
/// </summary>
public class ColosseumResultClassup : ColosseumEffectBase
{
	[SerializeField] private UILabel beforeLabel;
	[SerializeField] private UILabel afterLabel;
	[SerializeField] private UISprite towerSprite;

	public System.Action onIdle;

	private ColosseumData.ClassInfo before;
	private ColosseumData.ClassInfo after;

	public void AddAssets(AssetBundleLoader loader, ColosseumResult.BootParam param)
	{
		before = param.classResultInfo.info_before;
		after = param.classResultInfo.info_after;
		loader.Add("colosseum/classup");
	}

	public void OnLoadAssets(AssetBundleLoader loader, ColosseumResult.BootParam param)
	{
		beforeLabel.text = string.Format("{0} {1}", Localization.Format("CMN_GROUP_NO_FORMAT", before.group_name), before.class_name);
		afterLabel.text = string.Format("{0} {1}", Localization.Format("CMN_GROUP_NO_FORMAT", after.group_name), after.class_name);
		towerSprite.spriteName = ColosseumData.TowerNamePlate.SpriteName(after.group_name);
	}

	public void Play()
	{
		gameObject.SetActive(true);
		StartCoroutine(FinishAfter(duration, () => { if (onIdle != null) onIdle(); }));
	}

	public void Continue()
	{
		StartCoroutine(FinishAfter(duration, Finish));
	}
}
