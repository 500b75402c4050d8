// Written for area 9 (composition): CompositionConfirm, the Composition screen showing the fusion's cost (content CONFIRM). Global class; CompositionData.CompositionConfirm is its data.
using UnityEngine;

public class CompositionConfirm : CompositionContents
{
	public GameObject tutorialExeBtn;
	[SerializeField] UILabel granLabel;
	[SerializeField] UILabel coinLabel;

	public override void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		base.Show(loader, callback);
		if (granLabel != null) granLabel.text = confirmData.gran.ToString("#,0");
		if (coinLabel != null) coinLabel.text = confirmData.coin.ToString("#,0");
	}

	// Pays with gran (the tutorial's execute button) or with coins.
	public void OnClickExe()
	{
		OnFinish(CompositionData.PAYTYPE.GRAN);
	}

	public void OnClickCoin()
	{
		OnFinish(CompositionData.PAYTYPE.COIN);
	}
}
