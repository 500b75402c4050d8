using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Quests, battles, story: the story scene as the program opens it, and the rules the jobs rest on.</summary>
[Collection("game")]
public class QuestTests
{
	static string Text(string path)
	{
		var go = PlayerHost.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	/// <summary>Opens the story book (My Page's book menu) on its main stories' chapters.</summary>
	static void OpenStoryBook()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.StoryBook, null);
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send StoryBook/topView OnSelect MainBtn");
		PlayerHost.Wait(1f);
	}

	/// <summary>Story (a story seen, from the story book): the scenario comes from the server under the chapter's header, its
	/// lines type out, taps finish a line and go on, and the end hands back to the book.</summary>
	[Fact]
	public void StoryPlaysTheServersScenarioToTheEnd()
	{
		GameWorld.Login().storiesSeen.Add("A0102001");
		OpenStoryBook();
		PlayerHost.Execute("send StoryBook/captionView/scrollView/itemPrefab OnTap");
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send StoryBook/storyView/scrollView/itemPrefab OnTap");
		for (int i = 0; i < 90 && string.IsNullOrEmpty(Text("Story/monoText")); i++) PlayerHost.Frames(1);
		Assert.Equal("A0102001", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "story").Value["name"]);
		Assert.Equal("Chapter.01", Text("Story/chapterCName"));
		Assert.Equal("Area 2", Text("Story/areaName"));
		// The typewriter has shown the first line's start; a tap shows it whole.
		Assert.StartsWith(Text("Story/monoText"), "Story A0102001: the journey begins.");
		Assert.NotEqual("Story A0102001: the journey begins.", Text("Story/monoText"));
		PlayerHost.Execute("send Story OnClickBackground");
		Assert.Equal("Story A0102001: the journey begins.", Text("Story/monoText"));
		PlayerHost.Execute("send Story OnClickBackground");
		PlayerHost.Wait(3f);
		Assert.Equal("Story A0102001: to be continued.", Text("Story/monoText"));
		PlayerHost.Execute("send Story OnClickBackground");
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("Story"));
		Assert.True(PlayerHost.Find("StoryBook/storyView").activeInHierarchy);
	}

	/// <summary>Story book: a story once seen is filed under the chapter its name gives ("A" + chapter + area): the main stories'
	/// counter counts the chapters seen, and a chapter lists its own stories.</summary>
	[Fact]
	public void StoryBookListsTheChaptersOfTheStoriesSeen()
	{
		GameWorld.Login();
		// As StoryDebug opens a story.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, new StoryData.BootParam { scenarioName = "A0201001" });
		PlayerHost.Wait(2f);
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Story);
		OpenStoryBook();
		var caption = GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "book/story/caption");
		Assert.Equal((int)StoryBook.MODE.MAINSTORY, System.Convert.ToInt32(caption.Value["mode"]));
		// One chapter (2) of the two has a story seen.
		Assert.Equal("1/2", Text("StoryBook/captionView/numCount"));
		Assert.Equal("Chapter 2", Text("StoryBook/captionView/scrollView/itemPrefab/nameLabel"));
		PlayerHost.Execute("send StoryBook/captionView/scrollView/itemPrefab OnTap");
		PlayerHost.Wait(1f);
		Assert.Equal("2", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "book/story").Value["id"].ToString());
		Assert.Equal("Story A0201001", Text("StoryBook/storyView/scrollView/itemPrefab/nameLabel"));
	}

	[Fact]
	public void ScenarioReadsCommandsInOrderWithTheirArguments()
	{
		var scenario = new StoryData.Scenario(new Dictionary<string, object>
		{
			{ "name", "A1" },
			{ "character", new object[] { new Dictionary<string, object> { { "idname", "aoi" }, { "name", "Aoi" }, { "assetname", "char/1002" }, { "objname", "motion" } } } },
			{ "scenario", new object[]
				{
					new Dictionary<string, object> { { "command", "char:show" }, { "target", "aoi" }, { "anim", "idle,,walk" }, { "args", "depth=3,boxtype=2" } },
					new Dictionary<string, object> { { "command", "tapwait" } },
				} },
		});
		var show = scenario.NextCommand();
		Assert.Equal("char:show", show.name);
		Assert.Equal(new List<string> { "idle", "walk" }, show.anims);
		Assert.Equal("3", show.args["depth"]);
		Assert.Equal("tapwait", scenario.NextCommand().name);
		Assert.Null(scenario.NextCommand());
		Assert.Equal("Aoi", scenario.GetChar("aoi").name);
		Assert.Null(scenario.GetChar("nobody"));
	}

	[Fact]
	public void BattleDirectionKeepsBothSidesAndTheActionsTargets()
	{
		var direction = new BattleData.BattleDirection(new Dictionary<string, object>
		{
			{ "result", 1 },
			{ "players", new object[] { new Dictionary<string, object> { { "party", 1 }, { "index", 1 }, { "mid", 1001 }, { "hp", 300 }, { "mhp", 300 } } } },
			{ "enemies", new object[] { new Dictionary<string, object> { { "party", 0 }, { "index", 1 }, { "mid", 5001 }, { "hp", 0 }, { "mhp", 120 } } } },
			{ "actions", new object[] { new Dictionary<string, object> { { "party", 1 }, { "src", 1 }, { "params", new object[] {
				new Dictionary<string, object> { { "effects", new object[] { new Dictionary<string, object> { { "party", 0 }, { "index", 1 }, { "value", 120 } } } } } } } } } },
		});
		Assert.Equal(1, direction.result);
		Assert.Single(direction.actions);
		var action = direction.actions[0];
		Assert.True(action.is_player);
		var target = action.prms[0].target[0];
		Assert.False(target.is_player);
		Assert.Equal(120, target.value);
	}

	/// <summary>A transformation whose motion can't be set (no skeleton built) reports its end once, so the battle moves on once.</summary>
	[Fact]
	public void TransformationWithoutAMotionCompletesOnce()
	{
		EngineHost.ResetAll();
		var go = new GameObject("chara");
		var chara = go.AddComponent<BattleCharacter>();
		chara.character = go.AddComponent<SpineChara>();
		chara.animations.Add(new BattleCharacter.AnimInfo { anim = chara.character });
		int completes = 0;
		chara.PlayTransEffect(null, null, (c, type, param) => completes++);
		Assert.Equal(1, completes);
	}

	/// <summary>Animation completion drives battles and stories: a one-shot ends once its length has passed, then the queued one plays.</summary>
	[Fact]
	public void SpineAnimationCompletesThenPlaysTheQueuedOne()
	{
		EngineHost.ResetAll();
		var spine = new GameObject("spine").AddComponent<SpineChara>();
		spine.Create(new SpineUtility.SpineAssetDirect("char/1001", "motion"));
		int completes = 0;
		var entry = spine.SetAnimation(CHRANIM.ATTACK, false);
		entry.Complete += (state, track, loops) => completes++;
		spine.AddAnimation(CHRANIM.WAIT, true);
		Assert.Equal("attack", spine.state.GetCurrent(0).animation.name);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(0, completes);
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(1, completes);
		Assert.Equal("wait", spine.state.GetCurrent(0).animation.name);
		// The transformed form plays its own names.
		spine.trans = true;
		Assert.Equal("trans_idle", spine.SetAnimation(CHRANIM.IDLE, true).animation.name);
		Assert.True(CharaAnimAttribute.IsEqualAnim(CHRANIM.IDLE, "trans_idle"));
		Assert.False(CharaAnimAttribute.IsEqualAnim(CHRANIM.IDLE, "wait"));
	}

	[Fact]
	public void JsonReadsTheMasterFilesMaps()
	{
		var data = Json.Deserialize(new System.IO.StringReader("{\"id\": 3, \"name\": \"Chapter\", \"area\": {\"301\": {\"no\": 1}}, \"list\": [1, 2.5]}")) as Dictionary<string, object>;
		Assert.Equal(3L, data["id"]);
		Assert.Equal(1L, ((Dictionary<string, object>)((Dictionary<string, object>)data["area"])["301"])["no"]);
		Assert.Equal(2.5, ((List<object>)data["list"])[1]);
		Assert.Null(Json.Deserialize("not json"));
	}

	/// <summary>Opens a quest run as the area's party popup does (QuestPopupConfirm.OnClickDone).</summary>
	static QuestPlay StartQuest(int qid)
	{
		var boot = new QuestData.QuestPlayBootParam { chapterId = qid / 1000, questId = qid, partyId = 1, supportUserId = "0", qType = QuestData.QUESTTYPE.NORMAL };
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestPlay, boot);
		GameWorld.WaitFor("QuestPlay/main", 5f);
		return PlayerHost.Find("QuestPlay").GetComponent<QuestPlay>();
	}

	/// <summary>Quest run: started with the server (quest points spent), a battle then an item on the road, each continued
	/// by a tap, the boss at the road's end (QuestBoss), and the result with the experience the server gave.</summary>
	[Fact]
	public void QuestRunsThroughItsEventsToTheResult()
	{
		GameWorld.Login();
		int qpt = MonoSingleton<DataManager>.instance.playerData.qpt, seen = GameWorld.server.api.requests.Count;
		StartQuest(1001);
		var start = GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "quest/play/start");
		Assert.Equal("1001", start.Value["qid"].ToString());
		Assert.Equal(qpt - 5, MonoSingleton<DataManager>.instance.playerData.qpt);
		Assert.True(GameWorld.TapBattleEnding());
		Assert.Equal("QST_TOTAL_TURN_FORMAT 1", Text("QuestPlay/turnLabel"));
		PlayerHost.Execute("send QuestPlay OnClickBackGround");
		PlayerHost.Wait(3f);
		Assert.Equal("Stamina Potion", Text("QuestPlay/_questEvent/itemName"));
		Assert.Equal("QST_TOTAL_TURN_FORMAT 2", Text("QuestPlay/turnLabel"));
		PlayerHost.Execute("send QuestPlay OnClickBackGround");
		Assert.True(GameWorld.WaitFor("QuestBoss", 10f));
		Assert.True(GameWorld.TapBattleEnding());
		var events = GameWorld.server.api.requests.Skip(seen).Where(r => r.Key.Trim('/') == "quest/play/event").Select(r => r.Value["evno"].ToString());
		Assert.Equal(new[] { "1", "2" }, events);
		Assert.Equal("1001", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "quest/play/boss").Value["qid"].ToString());
		Assert.True(GameWorld.WaitFor("QuestResult/userView", 5f));
		Assert.Equal("50", Text("QuestResult/userView/rankupPopup/nextExpLabel"));
		// The view's appearing animation starts the rank bar: the exp gained, then each party member's row (its level and the
		// exp it got); no rank up, so no rank-up popup; no helper was taken.
		PlayerHost.Execute("send QuestResult/userView StartRankExpProgress");
		PlayerHost.Wait(3f);
		Assert.Equal("+50", Text("QuestResult/userView/exp"));
		Assert.Equal("1", Text("QuestResult/userView/rank"));
		Assert.False(PlayerHost.Find("QuestResult/userView/rankupPopup").activeSelf);
		Assert.Equal(new[] { "+30", "+30", "+30" }, Enumerable.Range(1, 3).Select(i => Text("QuestResult/userView/expItems#" + i + "/param/getExpLabel")));
		Assert.Equal("1", Text("QuestResult/userView/expItems#1/param/levelLabel"));
		Assert.False(PlayerHost.Find("QuestResult/userView/expItems#4/param").activeSelf);
		Assert.True(PlayerHost.Find("QuestResult/userView/NoSupportLabel").activeSelf);
		Assert.False(PlayerHost.Find("QuestResult/userView/supportData").activeSelf);
	}

	/// <summary>A run with no helper: once a member's exp bar has run, its row shows the exp left to its next level.</summary>
	[Fact]
	public void QuestResultWithoutHelperShowsTheExpToTheNextLevel()
	{
		GameWorld.Login();
		StartQuest(1001);
		PlayToTheBoss();
		Assert.True(GameWorld.WaitFor("QuestResult/userView", 5f));
		PlayerHost.Execute("send QuestResult/userView StartRankExpProgress");
		PlayerHost.Wait(3f);
		Assert.True(PlayerHost.Find("QuestResult/userView/expItems#1/param/nextExpLabel").activeSelf);
	}

	/// <summary>A result that reaches the next rank (the server's expmax) shows the rank-up popup, before and after; a tap closes it.</summary>
	[Fact]
	public void QuestResultShowsTheRankUpPopupOnARankUp()
	{
		GameWorld.Login().exp = 60;
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestResult, new QuestData.QuestResultBootParam());
		Assert.True(GameWorld.WaitFor("QuestResult/userView", 5f));
		PlayerHost.Execute("send QuestResult/userView StartRankExpProgress");
		Assert.True(GameWorld.WaitFor("QuestResult/userView/rankupPopup", 5f));
		Assert.Equal("1", Text("QuestResult/userView/rankupPopup/before"));
		Assert.Equal("2", Text("QuestResult/userView/rankupPopup/after"));
		Assert.Equal("2", Text("QuestResult/userView/rank"));
		PlayerHost.Execute("send QuestResult/userView/rankupPopup OnClick");
		Assert.False(PlayerHost.Find("QuestResult/userView/rankupPopup").activeSelf);
	}

	/// <summary>Plays a started run to its end: the road's battle (its ending tapped) and item, each continued by a tap, then the
	/// boss's battle (QuestBoss), its ending tapped.</summary>
	internal static void PlayToTheBoss()
	{
		Assert.True(GameWorld.TapBattleEnding());
		PlayerHost.Execute("send QuestPlay OnClickBackGround");
		PlayerHost.Wait(3f);
		PlayerHost.Execute("send QuestPlay OnClickBackGround");
		Assert.True(GameWorld.WaitFor("QuestBoss", 10f));
		Assert.True(GameWorld.TapBattleEnding());
	}

	/// <summary>A quest still locked (chapter 2 before chapter 1 is cleared) is refused by the server: no run starts.</summary>
	[Fact]
	public void LockedQuestIsRefused()
	{
		GameWorld.Login();
		int qpt = MonoSingleton<DataManager>.instance.playerData.qpt, seen = GameWorld.server.api.requests.Count;
		StartQuest(2001);
		PlayerHost.Wait(2f);
		Assert.Equal(qpt, MonoSingleton<DataManager>.instance.playerData.qpt);
		Assert.DoesNotContain(GameWorld.server.api.requests.Skip(seen), r => r.Key.Trim('/') == "quest/play/event");
	}

	/// <summary>Sends a request the way the quest scenes do and returns the server's answer.</summary>
	static System.Collections.Generic.IDictionary<string, object> Ask(string url, int qid)
	{
		System.Collections.Generic.IDictionary<string, object> answer = null;
		var service = new ProtocolService.DefaultService { url = url };
		service.request.param.Add("qid", qid);
		service.request.param.Add("pid", 1);
		service.onRecieveResponse += s => answer = s.responseObject.param;
		ProtocolManager.Request(service);
		for (int i = 0; i < 90 && answer == null; i++) PlayerHost.Frames(1);
		return answer;
	}

	/// <summary>The header's quest points are the server's: four runs started leave 0 (the server's rectime tells when they are
	/// full again), and a point's time passed brings one back, on the server as in the header's count.</summary>
	[Fact]
	public void HeaderQuestPointsFollowTheServers()
	{
		var me = GameWorld.Login();
		PlayerHost.Execute("send SceneManager ShowHeader true");
		for (int i = 0; i < 4; i++) Ask("quest/play/start/", 1001);
		PlayerHost.Wait(1.5f);
		Assert.Equal("0", Text("SceneManager/header/_questpVal"));
		Assert.Equal(0, me.qpt);
		me.qptTick -= 300;
		Ask("user/status/", 0);
		PlayerHost.Wait(1.5f);
		Assert.Equal(1, me.qpt);
		Assert.Equal("1", Text("SceneManager/header/_questpVal"));
		Assert.Equal(1, MonoSingleton<DataManager>.instance.playerData.qpt);
	}

	/// <summary>Quest points run short: the area's last check answers what recovers them, the recovery popup (as the party popup
	/// opens it) lists coin first, and 100 coin refill the quest points.</summary>
	[Fact]
	public void QuestPointsRecoveredWithCoinWhenShort()
	{
		GameWorld.Login();
		// Four runs started spend the 20 quest points.
		for (int i = 0; i < 4; i++) Ask("quest/play/start/", 1001);
		var check = Ask("quest/area/lastcheck/", 1001);
		Assert.True(check.ContainsKey("shortage_qpt"));
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.QuestAreaRecoveryQuestPointPopup,
			new QuestAreaRecoveryQuestPointPopup.BootParam { returnBtn = new GameObject("returnBtn"), questId = 1001, data = check });
		PlayerHost.Wait(2f);
		Assert.Equal(0, MonoSingleton<DataManager>.instance.playerData.qpt);
		PlayerHost.Execute("send QuestAreaRecoveryQuestPointPopup OnClickToGoItemList");
		var rows = PlayerHost.Find("QuestAreaRecoveryQuestPointPopup").GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.GetType().Name == "ItemListPrefab").ToList();
		// The coin row and the potions held (2).
		Assert.Equal(2, rows.Count);
		PlayerHost.Execute("send " + PlayerHost.PathOf(rows[0].gameObject) + " OnTap");
		PlayerHost.Execute("send QuestAreaRecoveryQuestPointPopup OnClickUseItem");
		PlayerHost.Wait(2f);
		var use = GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "quest/area/recovery");
		Assert.Equal("100", use.Value["consume_num"].ToString());
		Assert.Equal(20, MonoSingleton<DataManager>.instance.playerData.qpt);
		Assert.Equal(0, MonoSingleton<DataManager>.instance.playerData.coin);
	}

	/// <summary>A lost boss (an area's last quest: its boss wins the run's first fight) opens the continue scene: coin chosen,
	/// the coin retry (10) wins the boss again and the quest is cleared.</summary>
	[Fact]
	public void LostBossIsRetriedWithCoinAndTheQuestCleared()
	{
		GameWorld.Login();
		var me = GameWorld.Me();
		me.questsCleared.Add(1001);
		StartQuest(1002);
		int coin = MonoSingleton<DataManager>.instance.playerData.coin;
		PlayToTheBoss();
		Assert.True(GameWorld.WaitFor("QuestContinue/popup", 5f));
		Assert.Equal((coin - 10).ToString("#,0"), Text("QuestContinue/coinContinueConfirmView/afterCoin"));
		PlayerHost.Execute("click QuestContinue/coinToggle");
		PlayerHost.Execute("send QuestContinue OnClickContinue");
		Assert.True(PlayerHost.Find("QuestContinue/coinContinueConfirmView").activeSelf);
		PlayerHost.Execute("send QuestContinue OnExecuteCoinContinue");
		Assert.True(GameWorld.TapBattleEnding());
		Assert.True(GameWorld.WaitFor("QuestResult", 5f));
		Assert.Equal("0", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "quest/play/retry").Value["type"].ToString());
		Assert.Equal(coin - 10, MonoSingleton<DataManager>.instance.playerData.coin);
		Assert.Contains(1002, me.questsCleared);
	}

	/// <summary>The continue scene (as a lost quest battle opens it) refuses a coin retry with less coin than it costs: the shop's
	/// offer shows instead of the confirmation.</summary>
	[Fact]
	public void CoinContinueWithTooLittleCoinOffersTheShop()
	{
		GameWorld.Login();
		MonoSingleton<DataManager>.instance.playerData.coin = 5;
		int seen = GameWorld.server.api.requests.Count;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.QuestContinue, new Battle.Param());
		Assert.True(GameWorld.WaitFor("QuestContinue/popup", 5f));
		PlayerHost.Execute("click QuestContinue/coinToggle");
		PlayerHost.Execute("send QuestContinue OnClickContinue");
		Assert.Equal("SHOP_NOT_ENOUGH_COIN", Text("ApplicationManager/gotoShopPopup/descLabel"));
		Assert.False(PlayerHost.Find("QuestContinue/coinContinueConfirmView").activeSelf);
		Assert.DoesNotContain(GameWorld.server.api.requests.Skip(seen), r => r.Key.Trim('/') == "quest/play/retry");
	}

	/// <summary>Event quest unlocked by item: the locked second quest names its price (an Awakening Stone); with none held the server
	/// refuses (not enough), with one it is spent and the quest opens (NEW), as the server keeps for the next run's start.</summary>
	[Fact]
	public void EventQuestIsUnlockedByItemAndRefusedWithoutIt()
	{
		GameWorld.Login();
		var me = GameWorld.Me();
		CharacterTests.Items(me)[4] = 0;
		// The event area picked (as on coming back to it): its quest list opens.
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, new EventQuestBootParam { isSpecialQuest = false, qcidSelected = 9, qaidSelected = 901 });
		for (int i = 0; i < 60 && PlayerHost.Find("EventQuestSelect") == null; i++) PlayerHost.Frames(1);
		PlayerHost.Wait(2f);
		// The loader's onLoad.
		var area = PlayerHost.Find("EventQuestSelect").GetComponent<EventQuestArea>();
		PlayerHost.Execute("send EventQuestSelect OnLoadAsset");
		PlayerHost.Wait(1f);
		var row = area.GetComponentsInChildren<QuestSelectItem>(true).First(r => r.Data != null && r.Data.questId == 9002);
		var quest = row.Data;
		Assert.Equal(QuestData.Quest.STATUS.LOCKED, quest.status);
		Assert.True(quest.isEnableUnlock);
		var popup = area.GetComponentInChildren<EventQuestUnlockByItemConfirmPopup>(true);
		var result = (UILabel)typeof(EventQuestUnlockByItemConfirmPopup).GetField("resultDesc", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup);
		row.OnClickLock();
		Assert.Equal("0", Text(PlayerHost.PathOf(popup.gameObject) + "/beforeNumLabel"));
		popup.OnClickExecuteUnlockByItem();
		PlayerHost.Wait(1f);
		Assert.Equal("EQUEST_UNLOCK_BY_ITEM_NOT_ENOUGH", result.text);
		Assert.DoesNotContain(9002, me.eventUnlocked);
		popup.OnCloseTempUnlockResult();
		CharacterTests.Items(me)[4] = 1;
		row.OnClickLock();
		popup.OnClickExecuteUnlockByItem();
		PlayerHost.Wait(1f);
		Assert.Equal("EQUEST_UNLOCK_QUEST_BY_ITEM", result.text);
		Assert.Equal(QuestData.Quest.STATUS.NEW, quest.status);
		Assert.Equal(0, CharacterTests.Items(me)[4]);
		Assert.Contains(9002, me.eventUnlocked);
	}

	/// <summary>Return after the event quest's popup was cancelled leaves for the quest top.</summary>
	[Fact]
	public void EventQuestReturnAfterCancelLeavesForTheQuestTop()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, new EventQuestBootParam { isSpecialQuest = false });
		for (int i = 0; i < 60 && PlayerHost.Find("EventQuestSelect") == null; i++) PlayerHost.Frames(1);
		PlayerHost.Wait(2f);
		PlayerHost.Execute("send EventQuestSelect OnLoadAsset");
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send EventQuestSelect OnClickCancel");
		PlayerHost.Execute("send EventQuestSelect OnClickReturn");
		for (int i = 0; i < 60 && MonoSingleton<SceneManager>.instance.CurrentSceneId != SceneId.Quest; i++) PlayerHost.Frames(1);
		Assert.Equal(SceneId.Quest, MonoSingleton<SceneManager>.instance.CurrentSceneId);
	}
}
