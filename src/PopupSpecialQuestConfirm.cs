/*
 * Confirms a special quest before it starts. The party selector is set up once from the event's
 * battalions, with the last used party preselected, and Done asks the server whether the quest can
 * be played. If the reply reports a quest point shortage, a recovery popup opens instead.
 * Otherwise the quest starts with the chosen party and no support user, going through the opening
 * story scene first when the quest has one.
 */
using UnityEngine;

using Quest = QuestData;

using System.Collections;
using System.Collections.Generic;

public class PopupSpecialQuestConfirm : QuestPopup {

	public EventQuestArea parent;

	[SerializeField]
	PartyBnSelector selector;

	[SerializeField]
	GameObject returnBtn;

	[SerializeField]
	GameObject noticePopup;

	bool isAlreadyDone = false;

	public override void Ready()
	{
		if (!isAlreadyDone) {
			QuestData.EventQuestData evarea = parent.GetQuestData();
			QuestData.Loaders loaders = parent.GetLoaders();
			
			selector.Init(
				loaders.iconAsset,
				evarea.battalions,
				evarea.lastusepgid
			);


			isAlreadyDone = true;
		}
		
		if (null != onFinishedInit) {
			onFinishedInit(!nextFlag?next:prev, this, nextFlag);
		}
	}
	
	public void OnClickDone()
	{
		QuestData.EventArea evarea = parent.GetAreaData();


		// 체력 소비 확인

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "quest/area/lastcheck/";
		service.request.param.Add ("qid", evarea.selectedQuest.questId);
		service.onRecieveResponse += OnReceiveQuestPlayableCheck;
		// With isLoading off, the overlay is shown by hand below and hidden as the first step of
		// the response handler.
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveQuestPlayableCheck(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		IDictionary<string, object> result = service.responseObject.param;
		object isShortageqpt;
		// Only the key's presence matters; its value is not read, and the whole response is passed
		// on to the recovery popup.
		if (result.TryGetValue("shortage_qpt", out isShortageqpt))
		{
			MonoSingleton<SceneManager>.instance.AddScene(
				SceneId.QuestAreaRecoveryQuestPoint,
				new QuestAreaRecoveryQuestPointPopup.BootParam {
					returnBtn = returnBtn,
					questId = parent.GetAreaData().selectedQuest.questId,
					data = result
				});
		}
		else
		{
			GoToQuestPlay();
		}
	}

	private void GoToQuestPlay()
	{
		QuestData.EventArea evarea = parent.GetAreaData();
		PartyBnData.PartyBattalion partyBn = selector.GetSelected();

		QuestData.QuestPlayBootParam questParam = new global::QuestData.QuestPlayBootParam ();
		questParam.chapterId = evarea.chapterId;
		questParam.questId = evarea.selectedQuest.questId;
		// pgid is a string on the party data, so a non-numeric value makes int.Parse throw here.
		questParam.partyGid = int.Parse(partyBn.pgid);
		questParam.partyId = 0;	//이제 필요없음
		questParam.supportUserId = "0"; //이래야 헬퍼없이 한다.
		questParam.qType = QuestData.QUESTTYPE.SPECIAL;
		
		if(!string.IsNullOrEmpty(evarea.selectedQuest.openingStory)) //오프닝스토리
		{
			StoryData.BootParam param = new StoryData.BootParam();
			param.scenarioName  = evarea.selectedQuest.openingStory;
			param.areaCaption   = evarea.caption;
			param.areaName      = evarea.name;
			// The story scene is given QuestPlay and the quest parameters, so play starts after
			// the story.
			param.nextSceneId   = SceneId.QuestPlay;
			param.nextSceneParam = questParam;
			
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Story, param);
		}
		else
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestPlay, questParam);
		}
	}

	public void ShowNoticePopup()
	{
		noticePopup.SetActive(true);
	}

	public void HideNoticePopup()
	{
		noticePopup.SetActive(false);
	}
}
