/*
 * Result view: parses the draw winners from the response and queues their character icons on the
 * shared loader. After loading, it fills the top winner and as many list slots as there are
 * winners, and hides the unused slots. Tapping a winner opens that user's profile, and the receive
 * button opens the confirm popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TreasureDrawViewResult : TreasureDrawView
{
	[SerializeField] private TreasureDrawElected topElected = null;
	[SerializeField] private List<TreasureDrawElected> electeds = new List<TreasureDrawElected>();
	[SerializeField] private UITable electedTable = null;
	[SerializeField] private TreasureDrawReceiveConfirm confirmPopup = null;
	private TreasureDrawData.ResultViewData viewData = null;

	private CharacterIconAsset iconAsset = null;

	public override void OnReceiveResponse(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		viewData = new TreasureDrawData.ResultViewData(data);
		// The icon asset is created once, bound to the first loader passed in.
		if(iconAsset == null)
		{
			iconAsset = new CharacterIconAsset(loader);
		}
		foreach(TreasureDrawData.ElectedUser user in viewData.topElecteds)
		{
			iconAsset.AddLoadMasterId(user.mid);
		}
		foreach(TreasureDrawData.ElectedUser user in viewData.electeds)
		{
			iconAsset.AddLoadMasterId(user.mid);
		}
	}
	
	public override void OnLoadAsset(AssetBundleLoader loader)
	{
		// When there is no top winner, topElected is neither filled nor hidden.
		if(0 < viewData.topElecteds.Count)
		{
			topElected.Init(iconAsset, viewData.topElecteds[0]);
			topElected.onClick = OnClickCharacter;
		}
		for(int i = 0; i < electeds.Count; i++)
		{
			TreasureDrawElected item = electeds[i];
			if(i < viewData.electeds.Count)
			{
				item.gameObject.SetActive(true);
				item.Init(iconAsset, viewData.electeds[i]);
				item.onClick = OnClickCharacter;
			}
			else
			{
				item.gameObject.SetActive(false);
			}
		}
		electedTable.Reposition();
	}

	private void OnClickCharacter(TreasureDrawData.ElectedUser user)
	{
		// The user's uid is passed as the profile scene's parameter.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, user.uid);
	}

	public void OnTapReceive()
	{
		confirmPopup.Show();
	}
}
