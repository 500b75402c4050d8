using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The result of a quest (or of its part up to a break): asks the server for the clear data
/// (experience, rank up, drops), shows the player's and characters' gains, then the special quest's
/// last view when there is one; Done hands over to the boot parameter's onFinished, or back to the
/// quest area.
/// </summary>
public class QuestResult : MonoBehaviour
{
	public delegate void OnFinishedCallback();

	[SerializeField] AssetBundleLoader loader;
	[SerializeField] QuestResultUserView userView;
	[SerializeField] QuestResultSpecialLastView specialView;

	QuestData.QuestResultBootParam bootParam;
	QuestData.Loaders loaders;
	QuestData.PlayClear clearData;
	QuestData.SpecialData special;

	void Awake()
	{
		loaders = new QuestData.Loaders(loader);
		userView.gameObject.SetActive(false);
		specialView.gameObject.SetActive(false);
	}

	void OnStartScene(object param)
	{
		bootParam = param as QuestData.QuestResultBootParam ?? new QuestData.QuestResultBootParam();
		var service = new ProtocolService.DefaultService();
		service.url = MonoSingleton<ProtocolManager>.instance.isTutorial ? "tutorial/quest/play/result/" : "quest/play/result/";
		service.request.param.Add("qcid", bootParam.chapterId);
		service.request.param.Add("qtype", (int)bootParam.qType);
		service.request.param.Add("retire", bootParam.isRetireOnSpecial ? 1 : 0);
		service.onRecieveResponse += OnReceiveResult;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveResult(ProtocolService.ProtocolServiceBase service)
	{
		var param = service.responseObject.param;
		clearData = new QuestData.PlayClear(loaders, param);
		// The party and helper the quest was played with, when the answer does not name them.
		if (clearData.party == null) clearData.party = bootParam.party;
		if (clearData.support == null) clearData.support = bootParam.support;
		object sp;
		special = param.TryGetValue("special", out sp) ? new QuestData.SpecialData(sp as IDictionary<string, object>) : null;
		loader.Clear();
		userView.AddAssets(loaders, clearData);
		if (special != null && special.rankData != null) specialView.AddAssets(loaders, special.rankData);
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		userView.OnLoadAssets(loaders, clearData);
		userView.onFinished = OnFinishedUserView;
		userView.Show();
	}

	void OnFinishedUserView()
	{
		userView.Hide();
		if (special != null && special.rankData != null)
		{
			specialView.OnLoadAssets(loaders, special.rankData);
			specialView.onFinished = Finish;
			specialView.Show();
			return;
		}
		Finish();
	}

	void Finish()
	{
		if (MonoSingleton<ProtocolManager>.instance.isTutorial)
		{
			MonoSingleton<SceneManager>.instance.SendMessageAll("OnFinishedTutorialScene", this);
			return;
		}
		if (bootParam.onFinished != null)
		{
			bootParam.onFinished();
			return;
		}
		if (bootParam.qType == QuestData.QUESTTYPE.NORMAL)
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestArea, new QuestData.QuestAreaBootParam(bootParam.chapterId));
		else
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, new EventQuestBootParam { isSpecialQuest = bootParam.qType == QuestData.QUESTTYPE.SPECIAL });
	}
}
