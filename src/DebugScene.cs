/*
 * Debug menu that tries quests, battles and stories against chosen background IDs. OnStartScene
 * requests the ID lists, and OnReceiveResponse appends them to three popups and shows the menu.
 * The quest and story buttons push a scene through StartScene, which hides the menu and records
 * the scene id. Their onFinished callbacks lead to OnFinishedScene, which removes that scene and
 * shows the menu again. Battles take a separate request and start through battleLoader.
 */
using UnityEngine;

public class DebugScene : MonoBehaviour {

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private UIScrollablePopupList questList;
	[SerializeField]
	private UIScrollablePopupList battleList;
	[SerializeField]
	private UIScrollablePopupList storyList;

	[SerializeField]
	private BattleLoader battleLoader;

	/// <summary>
	/// Holds the scene pushed by StartScene. None means no debug scene is running, and then
	/// OnFinishedScene does nothing.
	/// </summary>
	private SceneId currentSceneId = SceneId.None;

	void Awake () {
		main.gameObject.SetActive(false);
	}

	void OnStartScene (object param) {
		ProtocolService.DefaultService ds = new ProtocolService.DefaultService();
		ds.url = "debug/backgrounds/";
		ds.onRecieveResponse += OnReceiveResponse;
		ds.isLoading = false;
		ProtocolManager.Request(ds);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	// IDリスト要求のコールバック.
	public void OnReceiveResponse (ProtocolService.ProtocolServiceBase service) 
	{
		var resParam = service.responseObject.param;

		// quest
		{
			object param;
			// Items are appended to whatever the popup already holds, and a missing key adds
			// nothing.
			if (resParam.TryGetValue("quest", out param))
			{
				foreach (var item in param as object[])
				{
					questList.items.Add(item.ToString());
				}
			}
		}

		// battle
		{
			object param;
			if (resParam.TryGetValue("battle", out param))
			{
				foreach (var item in param as object[])
				{
					battleList.items.Add(item.ToString());
				}
			}
		}

		// story
		{
			object param;
			if (resParam.TryGetValue("story", out param))
			{
				foreach (var item in param as object[])
				{
					storyList.items.Add(item.ToString());
				}
			}
		}

		// The menu appears only after all three lists are filled.
		main.gameObject.SetActive(true);
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f);
	}


	// クエスト開始
	public void OnPlayQuest()
	{
		// The selection must parse as an int: "12" gives bgid 12, while an empty or non-numeric
		// value throws.
		int bgid = int.Parse(questList.value);

		QuestData.QuestPlayBootParam bootParam = new QuestData.QuestPlayBootParam();
		// Chapter, quest, party and support user are fixed; only the background comes from the
		// popup.
		bootParam.chapterId = 1;
		bootParam.questId = 1010100;
		bootParam.partyId = 1;
		bootParam.supportUserId = "10001";
		
		bootParam.debug = new QuestData.QuestPlayBootParamDebug(bgid);
		// When the quest ends it calls OnFinishedScene, which removes the QuestPlay scene recorded
		// by StartScene.
		bootParam.debug.onFinished = OnFinishedScene;
	    StartScene(SceneId.QuestPlay, bootParam);
	}

	// 戦闘開始
	public void OnPlayBattle()
	{
		ProtocolService.DefaultService ds = new ProtocolService.DefaultService();
		ds.url = "colosseum/practice/execute/";
		ds.onRecieveResponse += OnReceiveBattle;
		ds.request.param.Add("pid1", "1");
		ds.request.param.Add("pid2", "2");
		ProtocolManager.Request(ds);
	}

	// 戦闘要求のコールバック.
	public void OnReceiveBattle (ProtocolService.ProtocolServiceBase service) 
	{
		BattleData.BattleDirection direction = new BattleData.BattleDirection(service.responseObject.param);
		// The background is read from battleList when the response arrives, not when the button
		// was pressed.
		direction.bgid = int.Parse(battleList.value);

		battleLoader.BattleStart(direction, 1f, 1f, false, false, false);
	}

	/// <summary>
	/// Restores only the header and footer; currentSceneId and the menu are left unchanged.
	/// </summary>
	public void OnBattleFinished()
	{
		MonoSingleton<SceneManager>.instance.ShowHeader(true);
		MonoSingleton<SceneManager>.instance.ShowFooter(true);
	}

	// ストーリー開始
	public void OnPlayStory()
	{
		StoryData.BootParam bootParam = new StoryData.BootParam()
        {
             scenarioName = "sample_short",
             chapterCName = string.Empty,
             chapterCaption = string.Empty,
             chapterTitle = Localization.Get("DBG_TITLE"),
             areaCaption = string.Empty,
             areaName = Localization.Get("DBG_CHECK_BG"),
             debugBg = int.Parse(storyList.value),
             onFinished = OnFinishedScene,
             isNoNeedToCheckSkip = false,
        };

		StartScene(SceneId.Story, bootParam);
	}

	/// <summary>
	/// Hides the menu before adding the scene. Calling this again before OnFinishedScene overwrites
	/// currentSceneId, so only the last scene is removed later.
	/// </summary>
	public void StartScene(SceneId id, object param)
	{
		main.gameObject.SetActive(false);
		currentSceneId = id;

		MonoSingleton<SceneManager>.instance.AddScene(id, param);
	}

	public void OnFinishedScene()
	{
		if (currentSceneId != SceneId.None)
		{
			// Hides a loading overlay that is still showing before the scene is removed.
			if (MonoSingleton<SceneManager>.instance.isLoadingActive)
			{
				MonoSingleton<SceneManager>.instance.HideLoading(0.0f, true);
			}

			MonoSingleton<SceneManager>.instance.RemoveScene(currentSceneId);

			MonoSingleton<SceneManager>.instance.ShowHeader(true);
			MonoSingleton<SceneManager>.instance.ShowFooter(true);

			// Resetting to None makes a second call do nothing.
			currentSceneId = SceneId.None;
			main.gameObject.SetActive(true);
		}
	}

	void OnEnable()
	{
		// Presses that hit no NGUI widget are sent to this object, which is how they reach
		// OnPress.
		UICamera.fallThrough = this.gameObject;
	}

	void OnDisable()
	{
		// Cleared on disable so that presses stop being routed here.
		UICamera.fallThrough = null;
	}

	void OnPress(bool isDown)
	{
		// A press down closes all three popups.
		if (isDown)
		{
			questList.CloseSelf();
			battleList.CloseSelf();
			storyList.CloseSelf();
		}
	}
}
