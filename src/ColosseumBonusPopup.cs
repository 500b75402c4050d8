using UnityEngine;

/// <summary>
/// The class-up bonus popup on the colosseum result: the reward's icon, name and count. Ready
/// once its assets are loaded; closing it calls onFinished.
/// </summary>
public class ColosseumBonusPopup : MonoBehaviour
{
	[SerializeField] private MultiTypeIcon icon;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel numLabel;

	public System.Action onFinished;

	private BonusData.Loaders loaders;

	public bool isReady { get; private set; }

	public void AddAssets(AssetBundleLoader loader, BonusData.Item item)
	{
		isReady = false;
		loaders = new BonusData.Loaders(loader);
		item.AddAssets(loaders);
	}

	public void OnLoadAssets(AssetBundleLoader loader, BonusData.Item item)
	{
		icon.Init(loaders, item, false);
		nameLabel.text = item.category == BonusData.ITEMCATEGORY.GRAN ? Localization.Format("CMN_GRAN_UNIT_FORMAT", item.num.ToString()) : item.name;
		numLabel.text = item.category == BonusData.ITEMCATEGORY.GRAN ? string.Empty : string.Format("x{0}", item.num);
		isReady = true;
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void OnClickClose()
	{
		gameObject.SetActive(false);
		var call = onFinished;
		if (call != null) call();
	}
}
