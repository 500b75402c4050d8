/*
 * Shows the outcome of a gacha draw. AddAssets reads the response's cards, registers each card's
 * master id with the equipment or icon loader, and keeps any added bonus. Once the loaders finish,
 * OnLoadAssets sets the background and fills the single or multi view. The first Done tap reveals
 * the bonus view if there is one; only a later tap reports completion through onFinished.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaResult : MonoBehaviour
{
	public delegate void OnFinishedCallback();

	public OnFinishedCallback onFinished;

	[SerializeField]
	private UITexture bgTexture;
	[SerializeField]
	private GachaResultSingle singleView;
	[SerializeField]
	private GachaResultMulti multiView;
	[SerializeField]
	private GachaResultBonus bonusView;

	private GachaData.GACHATYPE currentType;

	[HideInInspector]
	public List<GachaCharIcon.Data> dataList = new List<GachaCharIcon.Data>();

	private GachaData.AddBonus addBonus;

	public void AddAssets(GachaData.GACHATYPE type, BonusData.Loaders loaders, IDictionary<string, object> data)
	{
		// All three views are hidden before parsing, so nothing from the last draw shows while
		// assets load.
		this.singleView.gameObject.SetActive(false);
		this.multiView.gameObject.SetActive(false);
		this.bonusView.gameObject.SetActive(false);

		this.currentType = type;

		// Cleared so repeated draws do not pile up earlier cards.
		this.dataList.Clear();

		object obj;
		if(data.TryGetValue("param", out obj)) {
			IDictionary<string, object> param = obj as IDictionary<string, object>;
			if(param.TryGetValue("cards", out obj)) {
				object[] cards = obj as object[];
				foreach(object cardData in cards) {
					GachaCharIcon.Data gData = new GachaCharIcon.Data(cardData as IDictionary<string, object>);
					this.dataList.Add(gData);

					if(gData.category == BonusData.ITEMCATEGORY.EQUIPMENT) {
						loaders.accsAsset.AddLoadMasterId(gData.mid);
					} else {
						loaders.iconAsset.AddLoadMasterId(gData.mid);
					}
				}
			}

			if(param.TryGetValue("addbonus", out obj)) {
				this.addBonus = new GachaData.AddBonus(loaders, obj as IDictionary<string, object>);
			}
		}
	}

	public void OnLoadAssets(BonusData.Loaders loaders)
	{
		bgTexture.mainTexture = loaders.loader.LoadObject("common_bg/common_bg_13", "bg.png") as Texture2D;

		// Any other gacha type leaves both result views hidden.
		switch(currentType) {
		case GachaData.GACHATYPE.SINGLE:
			singleView.Init(dataList, loaders);
			singleView.gameObject.SetActive(true);
			break;
		case GachaData.GACHATYPE.MULTI:
			multiView.Init(dataList, loaders);
			multiView.gameObject.SetActive(true);
			break;
		}

		// The bonus view is filled here but stays hidden until OnClickDone.
		if(addBonus != null) {
			this.bonusView.Init(addBonus, loaders);
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		MonoSingleton<SceneManager>.instance.ShowFooter(false);
		MonoSingleton<SceneManager>.instance.HideHeader(false);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		MonoSingleton<SceneManager>.instance.ShowHeader(false);
	}

	/// <summary>
	/// [完了]タップ
	/// </summary>
	public void OnClickDone()
	{
		if(this.addBonus != null) {
			// 追加報酬
			this.multiView.gameObject.SetActive(false);
			this.singleView.gameObject.SetActive(false);
			this.bonusView.gameObject.SetActive(true);
			this.bonusView.OnActivate();

			// Cleared so the next Done tap reaches onFinished instead of showing the bonus again.
			this.addBonus = null;
		} else {
			if(onFinished != null) {
				onFinished();
			}
		}
	}
}
