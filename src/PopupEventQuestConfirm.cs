/*
 * Final confirmation popup shown before an event quest starts. AddAssets copies the quest screen's
 * parties into colosseum party records so the shared party selector can show them, preselects the
 * last used party and wires the selector's tap callbacks. Ready then loads the selector's assets
 * and the chosen support user. Pressing done asks the server to check the quest, and its response
 * either opens a quest-point recovery popup or starts the quest, going through the opening story
 * scene when the quest has one.
 */
using UnityEngine;
using Commons;

public class PopupEventQuestConfirm : QuestPopup {
    public EventQuestArea parent;
    [SerializeField]
	private PartySelector partySelector;
	[SerializeField]
	private PartyEditSkillPanel skillPanel;
	[SerializeField]
	private QuestSupportUser support;
	[SerializeField]
	private GameObject returnBtn;

    bool ready = false;
	private PartySelector.Data psData;

	public void AddAssets(AssetBundleLoader loader) {
		// lastindex stays 0 when no party has the last used id; with pids 5, 8, 3 and lastusepid
		// 8, index 1 is preselected.
		var lastParty = parent.GetQuestData().lastusepid;
		int lastindex = 0;
		System.Collections.Generic.List<ColosseumData.Party> partyList = new System.Collections.Generic.List<ColosseumData.Party>();
		foreach (var temp in parent.GetQuestData().parties) {
			var p = new ColosseumData.Party();
			p.pid = temp.pid;
			p.name = temp.name;
			p.bpt = temp.bpt;
			// Field-by-field copy: any field not listed here keeps its default in the selector.
			foreach (var tempChar in temp.chars) {
				var chars = new ColosseumData.Char();
				chars.mid = tempChar.mid;
				chars.cid = tempChar.cid;
				chars.attr = tempChar.attr;
				chars.rare = tempChar.rare;
				chars.awake = tempChar.awake;
				chars.flock = tempChar.flock;
				chars.price = tempChar.price;
				chars.select = tempChar.select;
				chars.disable = tempChar.disable;
				chars.skillid = tempChar.skillid;
				chars.party = tempChar.party;
				chars.sortDispParam = tempChar.sortDispParam;
				chars.level = tempChar.level;
				chars.hp = tempChar.hp;
				chars.atk = tempChar.atk;
				chars.def = tempChar.def;
				chars.agi = tempChar.agi;
				chars.pskills = tempChar.pskills;
				chars.skills = tempChar.skills;
				chars.acce = tempChar.acce;
				chars.acce_awake = tempChar.acceAwake;
				p.chars.Add(chars);
			}
			// The count before Add is this party's index; if two parties share the pid, the later
			// one wins.
			if (p.pid == lastParty) {
				lastindex = partyList.Count;
			}
			partyList.Add(p);
		}
		// psData must be built here before Ready, which passes it to OnLoadAssets.
		psData = ColosseumData.PartySelectorData.Create(partyList);
		partySelector.AddAssets(loader, psData, lastindex);
		partySelector.onTapCharSkills = OnTapCharSkills;
		partySelector.onTapAccessary = OnTapAccessory;
		partySelector.onTapCharacter = OnTapCharacter;
		skillPanel.onClose = OnCloseSkillPanel;
	}

    public override void Ready() {
		var data = parent.GetQuestData();
		var areaData = parent.GetAreaData();
		var quest = areaData.selectedQuest;
		var loaders = parent.GetLoaders();
		partySelector.OnLoadAssets(loaders.loader, psData);
		support.Init(loaders.iconAsset, areaData.selectedUser);
        // Set before the callback so that OnEnable does not run Ready a second time.
        ready = true;
        if (onFinishedInit != null) {
            // nextFlag decides which neighbouring popup the callback receives.
            onFinishedInit(nextFlag ? prev : next, this, nextFlag);
        }
    }

	void OnEnable() {
        // Ready runs on the first enable only; later enables reuse the loaded state.
        if (!ready) {
            Ready();
        }
	}

	void OnTapCharSkills(bool isDown, PartySelector.Data.Char data) {
		// The panel is shown while the press is held and hidden on release.
		if (isDown) {
			skillPanel.Show(data.abilis, data.skills);
		} else {
			skillPanel.Hide();
		}
	}
	
	void OnCloseSkillPanel() {
		partySelector.ResetSkillsSelected();
	}

	public void OnClickDone() {
		var areaData = parent.GetAreaData();

        var service = new ProtocolService.DefaultService();
        service.url = "quest/area/lastcheck/";
		service.request.param.Add("qid", areaData.selectedQuest.questId);
        service.onRecieveResponse += OnReceiveQuestPlayableCheck;
        // The request's own loading flag is off; the scene-wide loading overlay below is shown
        // instead and hidden when the response arrives.
        service.isLoading = false;
        ProtocolManager.Request(service);
        MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);

    }

    public void OnReceiveQuestPlayableCheck(ProtocolService.ProtocolServiceBase service) {
        MonoSingleton<SceneManager>.instance.HideLoading ();
        var param = service.responseObject.param;
        // The presence of this key marks a quest-point shortage; the whole response param goes to
        // the recovery popup along with the return button and quest id.
        if (param.ContainsKey("shortage_qpt")) {
            var questId = parent.GetAreaData().selectedQuest.questId;

            MonoSingleton<SceneManager>.instance.AddScene(SceneId.QuestAreaRecoveryQuestPointPopup, new QuestAreaRecoveryQuestPointPopup.BootParam { returnBtn = returnBtn, questId = questId, data = param });
       } else {
            GoToQuestPlay();
        }
    }

    private void GoToQuestPlay() {

		var areaData = parent.GetAreaData();

        // クエスト再生へ
        QuestData.QuestPlayBootParam param = new QuestData.QuestPlayBootParam();
		param.chapterId = areaData.chapterId;
		param.questId = areaData.selectedQuest.questId;
		// The party comes from the selector's current choice, not from lastusepid.
		param.partyId = partySelector.GetCurrentPartyData().pid;
		param.supportUserId = areaData.selectedUser.uid;
		param.qType = QuestData.QUESTTYPE.EVENT;

		// An opening story runs first and carries the play parameters as its next scene, so quest
		// play starts after it.
		if (!string.IsNullOrEmpty (areaData.selectedQuest.openingStory)) {
			StoryData.BootParam storyParam = new StoryData.BootParam ();
			storyParam.scenarioName = areaData.selectedQuest.openingStory;
			storyParam.areaCaption = areaData.caption;
			storyParam.areaName = areaData.name;
			storyParam.nextSceneId = SceneId.QuestPlay;
			storyParam.nextSceneParam = param;
			MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.Story, storyParam);
		} else {
			MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.QuestPlay, param);
		}
	}

	void OnTapAccessory(int mid, string eid, int pid, int pos) {
		// An empty id or "0" opens nothing.
		if (!string.IsNullOrEmpty(eid) && eid != "0") {
			AcceDetail.BootParam param = new AcceDetail.BootParam();
			param.eid = eid;
			MonoSingleton<SceneManager>.instance.AddScene (SceneId.AcceDetail, param);
		}
	}

	void OnTapCharacter(int mid, string cid) {
		if (!string.IsNullOrEmpty(cid) && cid != "0") {
			var param = new CharacterDetailData.BootParam();
			param.mid = mid;
			param.cid = cid;
			MonoSingleton<SceneManager>.instance.AddScene (SceneId.CharacterDetail, param);
		}
	}

	public void OnChangeCharacterAbility(object obj) {
		// Payloads of any other type are ignored.
		var data = obj as CharacterDetailData.Detail;
		if (data != null) {
			partySelector.ChangeCharacterAbility (data);
		}
	}
}
