/*
 * Copies the chapter's parties into party selector data and loads their assets; that data must
 * exist before Ready hands it to the selector and shows the helper. Done asks the server whether
 * the quest can be played while a loading screen is shown. The answer then either opens the quest
 * point recovery popup or builds the quest play boot parameters and changes scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Commons;

/// <summary>
/// The quest area's last popup: the party to take (the chapter's parties, the last used one first)
/// and the chosen helper; Done checks the quest points on the server and starts the quest (through
/// its opening story when it has one).
/// </summary>
public class QuestPopupConfirm : QuestPopup
{
	[SerializeField] PartySelector partySelector;
	[SerializeField] QuestSupportUser support;
	[SerializeField] LongTap doneButton;
	[SerializeField] GameObject returnBtn;

	PartySelector.Data psData;

	/// <summary>
	/// Looked up again on every access, so this page must stay under a QuestArea.
	/// </summary>
	QuestArea parent { get { return GetComponentInParent<QuestArea>(); } }

	public void AddAssets(AssetBundleLoader loader)
	{
		var chapter = parent.GetChapterData();
		// Stays 0 when no party matches lastusepid, so the first party is preselected.
		int lastIndex = 0;
		var parties = new List<ColosseumData.Party>();
		foreach (var src in chapter.parties)
		{
			var p = new ColosseumData.Party { pid = src.pid, name = src.name, bpt = src.bpt };
			foreach (var c in src.chars)
			{
				p.chars.Add(new ColosseumData.Char
				{
					mid = c.mid, cid = c.cid, attr = c.attr, rare = c.rare, awake = c.awake, flock = c.flock, skillid = c.skillid,
					level = c.level, party = c.party, sortDispParam = c.sortDispParam, hp = c.hp, atk = c.atk, def = c.def, agi = c.agi,
					skills = c.skills, pskills = c.pskills, acce = c.acce, acce_awake = c.acceAwake,
				});
			}
			// Taken before Add, so Count is the new party's index: with pids 5, 7, 9 and
			// lastusepid 7, lastIndex is 1.
			if (p.pid == chapter.lastusepid) lastIndex = parties.Count;
			parties.Add(p);
		}
		psData = ColosseumData.PartySelectorData.Create(parties);
		partySelector.AddAssets(loader, psData, lastIndex);
	}

	public override void Ready()
	{
		var loaders = parent.GetLoaders();
		partySelector.OnLoadAssets(loaders.loader, psData);
		var user = parent.GetAreaData().selectedUser;
		support.gameObject.SetActive(user != null);
		if (user != null) support.Init(loaders.iconAsset, user);
		// Set replaces the tap handlers, so calling Ready again does not stack OnClickDone.
		EventDelegate.Set(doneButton.onTap, OnClickDone);
		// Called last so the page is built before the slide starts.
		base.Ready();
	}

	public LongTap GetDoneButton()
	{
		return doneButton;
	}

	public void OnClickDone()
	{
		var service = new ProtocolService.DefaultService();
		service.url = "quest/area/lastcheck/";
		service.request.param.Add("qid", parent.GetAreaData().selectedQuest.questId);
		service.onRecieveResponse += OnReceiveQuestPlayableCheck;
		service.isLoading = false;
		ProtocolManager.Request(service);
		// The request hides its own loading, and this connect loading screen stays up until the
		// answer arrives.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>Too few quest points opens the recovery popup; otherwise the quest starts.</summary>
	public void OnReceiveQuestPlayableCheck(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		var param = service.responseObject.param;
		// Only the key's presence matters; its value is passed to the popup untouched.
		if (param.ContainsKey("shortage_qpt"))
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.QuestAreaRecoveryQuestPointPopup, new QuestAreaRecoveryQuestPointPopup.BootParam { returnBtn = returnBtn, questId = parent.GetAreaData().selectedQuest.questId, data = param });
			return;
		}
		var chapter = parent.GetChapterData();
		var area = parent.GetAreaData();
		var boot = new QuestData.QuestPlayBootParam();
		boot.chapterId = chapter.id;
		boot.questId = area.selectedQuest.questId;
		boot.partyId = partySelector.GetCurrentPartyData().pid;
		// With no helper chosen, "0" is sent as the helper's id.
		boot.supportUserId = area.selectedUser == null ? "0" : area.selectedUser.uid;
		boot.qType = QuestData.QUESTTYPE.NORMAL;
		if (!string.IsNullOrEmpty(area.selectedQuest.openingStory))
		{
			var story = new StoryData.BootParam();
			story.scenarioName = area.selectedQuest.openingStory;
			story.chapterCName = chapter.cname;
			story.chapterCaption = chapter.caption;
			story.chapterTitle = chapter.title;
			story.areaCaption = area.caption;
			story.areaName = area.name;
			story.nextSceneId = SceneId.QuestPlay;
			// QuestPlay gets the same boot parameters once the story ends.
			story.nextSceneParam = boot;
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Story, story);
		}
		else
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestPlay, boot);
		}
	}
}
