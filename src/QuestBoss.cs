/*
 * Runs a quest's boss fight. It gets the boss play data from the server, or from the boot
 * parameter on a retry, loads the quest master bundle, and can play a story before and after the
 * fight. It then moves on to the result, the next boss or quest selection. Control passes through
 * callbacks: the server response lands in OnReceiveQuestExecute, OnLoadAsset chooses between a new
 * battle, a resumed retry and ending straight away, and OnBattleFinished and EndQuestEvent decide
 * what follows. bootParam and playData are shared by all of these and must be set before
 * OnLoadAsset runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuestData;
using ProtocolService;
using StoryData;

public class QuestBoss : MonoBehaviour {

	[SerializeField]
	private GameObject main;
	[SerializeField]
	private AssetBundleLoader loader;
	public BattleLoader battleLoader;
	[SerializeField]
	private TutorialGuide tutorialGuide;

	/// <summary>
	/// Set in OnStartScene and read by every later step; its retryInfo selects the retry branches
	/// in OnLoadAsset and is cleared before a following boss.
	/// </summary>
	private QuestBossBootParam bootParam = null;

	/// <summary>
	/// Built from bootParam on a retry or from the server response otherwise; its next result type
	/// steers EndQuestEvent and OnBattleFinished.
	/// </summary>
	private PlayBoss playData = null;
	private PlayClear clearData = null;
	/// <summary>
	/// True only between a reload started in OnBattleFinished and the following OnLoadAsset, which
	/// resets it.
	/// </summary>
	private bool isRetry = false;
	/// <summary>
	/// Enemy action held while the tutorial guide is shown; TutorialNavi step 1 releases it.
	/// </summary>
	private BattleAnimation battleAnimation = null;

	void Awake () {
		// Main content stays hidden until OnLoadAsset has the data and assets it needs.
		main.gameObject.SetActive(false);
	}

	void OnStartScene(object param) {
		bootParam = param as QuestBossBootParam;
		// A missing or wrongly typed parameter is replaced with fixed chapter, quest, party and
		// support ids and five card ids, so later steps never see a null bootParam.
		if(bootParam == null) {
			bootParam = new QuestBossBootParam();
			bootParam.chapterId = 1;
			bootParam.questId = 1;
			bootParam.partyId = 1;
			bootParam.supportUserId = "1";
			bootParam.cids = new List<string>() { "160404000000005", "160404800000000", "160404700000000", "160404600000000", "160404500000000" };
		}
		// A retry already carries its data, so only the quest master bundle is queued and no
		// request is sent.
		if(bootParam.retryInfo != null) {
			loader.Clear();
			loader.Add("data/master/quest");
			loader.Load();
			playData = new PlayBoss(bootParam);
		}
		else {
			DefaultService service = new DefaultService();
			// The tutorial endpoint takes only the quest id; the regular one also takes chapter,
			// party, support user and card ids.
			if(ProtocolManager.instance.isTutorial) {
				service.url = "tutorial/quest/play/boss/";
				service.request.param.Add("qid", bootParam.questId);
			}
			else {
				service.url = "quest/play/boss/";
				service.request.param.Add("qcid", bootParam.chapterId);
				service.request.param.Add("qid", bootParam.questId);
				service.request.param.Add("pid", bootParam.partyId);
				service.request.param.Add("uid", bootParam.supportUserId);
				service.request.param.Add("cids", bootParam.cids);
			}
			service.onRecieveResponse = OnReceiveQuestExecute;
			// The service's own loading display is turned off, and the connect loading screen is
			// shown instead once the request is sent.
			service.isLoading = false;
			ProtocolManager.Request(service);
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
	}

	public void OnReceiveQuestExecute(ProtocolServiceBase service) {
		IDictionary<string, object> resObject = service.responseObject.param;
		// Clearing first means only the quest master, plus tutorial assets in the tutorial, are
		// queued for this load.
		loader.Clear();
		loader.Add("data/master/quest");
		if(ProtocolManager.instance.isTutorial) {
			object value = null;
			if(resObject.TryGetValue("tutorial", out value)) {
				tutorialGuide.LoadCharScenario(value as IDictionary<string, object>);
			}
			tutorialGuide.AddAssets(loader);
		}
		playData = new PlayBoss(loader, resObject);
		// With a pre-battle story, loading waits until the story scene finishes and
		// OnFinishedPreStory starts it; otherwise it starts at once.
		if(!string.IsNullOrEmpty (playData.pre_bossStory)) {
			StoryData.BootParam param = new StoryData.BootParam();
			param.scenarioName = playData.pre_bossStory;
			param.chapterCName = playData.chapterCName;
			param.chapterCaption = playData.chapterCaption;
			param.chapterTitle = playData.chapterTitle;
			param.areaCaption = playData.areaCaption;
			param.areaName = playData.areaName;
			param.onFinished = OnFinishedPreStory;
			SceneManager.instance.AddScene(SceneId.Story, param);
		}
		else {
			loader.Load ();
		}
	}

	public void OnFinishedPreStory() {
		loader.Load ();
		SceneManager.instance.RemoveScene(SceneId.Story);
	}

	/// <summary>
	/// After a reload with isRetry set, the battle counts as over and BattleFinished runs directly.
	/// Otherwise the chapter master is read first. A retry then either resumes the battle or, when
	/// its status is NONE, ends it. A normal start launches a new battle.
	/// </summary>
	public void OnLoadAsset() {
		if(isRetry) {
			isRetry = false;
			main.gameObject.SetActive(true);
			SceneManager.instance.HideSpineLoading();
			SceneManager.instance.HideLoading(0.0f);
			BattleFinished();
		}
		else {
			// For chapterId 3 this reads chapter3.json from the quest master bundle.
			string jsonFileName = string.Format("chapter{0}.json", playData.chapterId);
			ChapterMaster masterData = new ChapterMaster(loader.LoadObject("data/master/quest", jsonFileName) as TextAsset);
			playData.SetMaster(masterData);
			if(bootParam.retryInfo != null) {
				if(bootParam.retryInfo.retrystatus != RETRYTYPE.NONE) {
					main.gameObject.SetActive(true);
					SceneManager.instance.HideSpineLoading();
					SceneManager.instance.HideLoading(0.0f);
					battleLoader.autoSkip = bootParam.autoSkip;
					// Resumes with an empty battle direction; the last argument is true only for
					// an AUTO retry.
					battleLoader.BattleContinue(new BattleData.BattleDirection(new Dictionary<string, object>()), 0.0f, 0.0f, true, bootParam.retryInfo.retrystatus == RETRYTYPE.AUTO);
				}
				else {
					main.gameObject.SetActive(true);
					SceneManager.instance.HideSpineLoading();
					SceneManager.instance.HideLoading(0.0f);
					BattleFinished();
				}
			}
			else {
				main.gameObject.SetActive(true);
				SceneManager.instance.HideLoading(0.0f);
				StartQuestBossBattle();
			}
		}
	}
	
	private void StartQuestBossBattle() {
		// In the tutorial the guide is shown, player controls are hidden and each finished action
		// is routed through ActionFinishedHook.
		if(ProtocolManager.instance.isTutorial) {
			tutorialGuide.OnLoadAssets(loader);
			tutorialGuide.gameObject.SetActive(true);
			battleLoader.actionFinishedHook = ActionFinishedHook;
			battleLoader.hideControl = true;
		}
		battleLoader.autoSkip = bootParam.autoSkip;
		// The last argument is true when the play data's next result is LOSE_RETRY.
		battleLoader.BattleStart(playData.battleData, 0.0f, 0.0f, playData.next == RESULTTYPE.LOSE_RETRY);
	}

	/// <summary>
	/// Player actions finish at once; an enemy action is held in battleAnimation until the tutorial
	/// guide lets it go.
	/// </summary>
	private void ActionFinishedHook(BattleAnimation anim) {
		BattleData.BattleAction action = anim.curret_action;
		if(action.is_player) {
			anim.OnActionFinish();
		}
		else {
			battleAnimation = anim;
			TutorialNavi();
		}
	}

	/// <summary>
	/// Step 0 shows the character's guidance and passes TutorialNavi as its callback, so the next
	/// step runs when that ends. Step 1 removes the guide, drops the hook, finishes the held action
	/// and restores controls. Other step values do nothing.
	/// </summary>
	private void TutorialNavi() {
		int step = tutorialGuide.NextStep();
		switch(step) {
		case 0:
			tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario(0), TutorialNavi);
			break;
		case 1:
			tutorialGuide.HideNaviChar();
			tutorialGuide.SetMask(false);
			battleAnimation.CancelActionFinishedHook();
			battleAnimation.OnActionFinish();
			battleAnimation.ShowControl();
			break;
		}
	}

	public void OnBattleFinished(QuestRetryParam param) {
		// retry is nulled after use, so the same retry data is applied only once.
		if(param != null && param.retry != null) {
			playData.RetryUpdate(param.retry);
			param.retry = null;
			// When the updated result is NONE and there is no clear data, assets are reloaded with
			// isRetry set. OnLoadAsset then ends the battle, so BattleFinished is not called here.
			if(playData.next == RESULTTYPE.NONE && clearData == null) {
				isRetry = true;
				SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
				loader.Load();
				return;
			}
		}
		BattleFinished();
	}

	private void BattleFinished() {
		EndQuestEvent();
	}

	public void EndQuestEvent() {
		// Without a boss story, NONE shows the result and LOSE_CLEAR shows it except for SPECIAL
		// quests. BOSS fetches the next boss, and any other result returns to quest selection.
		// With a story, the result follows once the story finishes.
		if(string.IsNullOrEmpty (playData.bossStory)) {
			if(playData.next == RESULTTYPE.NONE) {
				ShowResult();
			}
			else if(playData.next == RESULTTYPE.LOSE_CLEAR) {
				if(bootParam.qType != QUESTTYPE.SPECIAL)
					ShowResult();
			}
			else if(playData.next == RESULTTYPE.BOSS) {
				// Clearing retryInfo makes the next OnLoadAsset start a new battle for the
				// following boss instead of taking a retry branch.
				bootParam.retryInfo = null;
				NextBoss();
			}
			else {
				OnFinishedResult();
			}
		}
		else {
			StoryData.BootParam param = new StoryData.BootParam();
			param.scenarioName = playData.bossStory;
			param.chapterCName = playData.chapterCName;
			param.chapterCaption = playData.chapterCaption;
			param.chapterTitle = playData.chapterTitle;
			param.areaCaption = playData.areaCaption;
			param.areaName = playData.areaName;
			param.onFinished = OnFinishedStory;
			SceneManager.instance.AddScene(SceneId.Story, param);
		}
	}

	public void OnFinishedStory() {
		ShowResult();
		SceneManager.instance.RemoveScene(SceneId.Story);
	}

	public void ShowResult() {
		if(ProtocolManager.instance.isTutorial) {
			// The tutorial does not open the result scene; every scene is sent
			// OnFinishedTutorialScene with this component.
			SceneManager.instance.SendMessageAll("OnFinishedTutorialScene", this);
		}
		else {
			SceneManager.instance.ChangeScene(SceneId.QuestResult, ResultBootParam());
		}
	}

	public QuestResultBootParam ResultBootParam() {
		// Builds the result parameter from the boot parameter and attaches the current play data.
		QuestResultBootParam param = new QuestResultBootParam(bootParam);
		param.bossData = playData;
		return param;
	}

	public void OnFinishedResult() {
		// Quest types other than EVENT and SPECIAL return to the chapter's area. EVENT and SPECIAL
		// go to event quest selection, told apart by isSpecialQuest.
		switch(bootParam.qType) {
		default:
			QuestAreaBootParam param1 = new QuestAreaBootParam(bootParam.chapterId, 0, 0);
			SceneManager.instance.ChangeScene(SceneId.QuestArea, param1);
			break;
		case QUESTTYPE.EVENT:
			EventQuestBootParam param2 = new EventQuestBootParam();
			param2.isSpecialQuest = false;
			SceneManager.instance.ChangeScene(SceneId.EventQuestSelect, param2);
			break;
		case QUESTTYPE.SPECIAL:
			EventQuestBootParam param3 = new EventQuestBootParam();
			param3.isSpecialQuest = true;
			SceneManager.instance.ChangeScene(SceneId.EventQuestSelect, param3);
			break;
		}
	}

	public void NextBoss() {
		// Sends the same request as a regular start in OnStartScene, always to the non-tutorial
		// endpoint, and OnReceiveQuestExecute handles the response again.
		DefaultService service = new DefaultService();
		service.url = "quest/play/boss/";
		service.request.param.Add("qcid", bootParam.chapterId);
		service.request.param.Add("qid", bootParam.questId);
		service.request.param.Add("pid", bootParam.partyId);
		service.request.param.Add("uid", bootParam.supportUserId);
		service.request.param.Add("cids", bootParam.cids);
		service.onRecieveResponse = OnReceiveQuestExecute;
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

}
