/*
 * Shows a character's recommendation view. Show stores the caller and data, queues icon loads for
 * the character and each nonzero recommended id, and starts the loader behind a loading screen.
 * OnLoadAsset removes that screen, reveals the main content and opens the top panel. Buttons
 * switch panels by their object's name.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterDetailRecommend : MonoBehaviour 
{
	[SerializeField]
	private AssetBundleLoader loader = null;
	[SerializeField]
	private List<CharacterDetailPanel> panels = new List<CharacterDetailPanel>();
	[SerializeField]
	private GameObject main = null;

	public CharacterDetailData.Detail detailData;
	public CharacterIconAsset charAsset;
	public CharacterDetailData.RecommendSkill recommendInfo;

	private CharacterDetail parent = null;
	private static Dictionary<string, int> panelIndexByName;

	public void Show(CharacterDetail p, CharacterDetailData.Detail data)
	{
		this.parent     = p;
		this.detailData = data;
		
		gameObject.SetActive(true);
		// Main content stays hidden until OnLoadAsset turns it on.
		main.gameObject.SetActive(false);

		// Created once, then reused by later Show calls.
		if (this.charAsset == null)
			this.charAsset = new CharacterIconAsset(loader);

		foreach (var recommend in this.detailData.recommends)
		{
			// An id of 0 is skipped and requests no icon.
			if (recommend.mid != 0L)
				this.charAsset.AddLoadMasterId(recommend.mid);
		}
		this.charAsset.AddLoadMasterId(this.detailData.mid);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0, false);
		main.SetActive(true);

		this.SetPanel(CharacterDetailPanel.PANEL.TOP);
	}
	
	public void ShowMessage(string msg)
	{
		this.parent.ShowMessage(msg);
	}
	
	private void SetPanel(CharacterDetailPanel.PANEL panel)
	{
		// Panels matching the requested kind are shown; every other one is hidden.
		foreach (var p in this.panels)
		{
			if (p.panel == panel)
				p.Show(this);
			else
				p.Hide();
		}
	}

	public void JumpQuest()
	{

	}
	
	public void OnPressNext(GameObject go)
	{
		// A null object yields a null name, which the default case handles by hiding the view.
		this.ChangePanel(go != null ? go.name : null);
	}

	public void ChangePanel(string name)
	{
		switch (name)
		{
		case "top":
			this.SetPanel(CharacterDetailPanel.PANEL.TOP);
			break;
		case "learn":
			this.SetPanel(CharacterDetailPanel.PANEL.LEARN);
			break;
		case "quest":
			this.SetPanel(CharacterDetailPanel.PANEL.QUEST);
			break;
		default:
			Hide();
			break;
		}
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
