// Written for area 9 (composition): CompositionSkillConfirm, the Composition screen where the pay type is chosen and the fusion executed.
using UnityEngine;

public class CompositionSkillConfirm : CompositionContents
{
	public delegate void OnTutorial();
	public OnTutorial onTutorial;

	public UILabel stoneLabel;
	public GameObject tutorialGranBtn;
	public GameObject tutorialExeBtn;

	CompositionData.PAYTYPE payType = CompositionData.PAYTYPE.GRAN;

	// With blank books to dispose of, the pay step has nothing to choose.
	public bool isBlankDisposalOnTutorial { get { return confirmData != null && confirmData.isBlankDisposal; } }

	public override void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		base.Show(loader, callback);
		payType = cmpType == Composition.COMPTYPE.COIN ? CompositionData.PAYTYPE.COIN : CompositionData.PAYTYPE.GRAN;
		if (stoneLabel != null) stoneLabel.text = MonoSingleton<DataManager>.instance.playerData.coin.ToString("#,0");
	}

	void Tutorial()
	{
		if (onTutorial != null) onTutorial();
	}

	public void OnClickGran()
	{
		payType = CompositionData.PAYTYPE.GRAN;
		Tutorial();
	}

	public void OnClickCoin()
	{
		payType = CompositionData.PAYTYPE.COIN;
		Tutorial();
	}

	// Executes with the chosen pay type (Composition.OnComposeExecute).
	public void OnClickExe()
	{
		Tutorial();
		OnFinish(payType);
	}
}
