using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Area 8 (quests, battles, story): the story scene as the program opens it, and the rules the jobs rest on.</summary>
[Collection("game")]
public class Area8Tests
{
	static string Text(string path)
	{
		var go = PlayerHost.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	/// <summary>What the story scene's file wires: the loader's onLoad to OnLoadAsset, the mono text's typewriter to
	/// FinishedShowMonoText, and the header's labels (a serializable block's fields).</summary>
	static Story WireStory()
	{
		GameObject root = null;
		for (int i = 0; i < 30 && (root = PlayerHost.Find("Story")) == null; i++) PlayerHost.Frames(1);
		var story = root.GetComponent<Story>();
		var flags = BindingFlags.Instance | BindingFlags.NonPublic;
		var loader = (AssetBundleLoader)typeof(Story).GetField("loader", flags).GetValue(story);
		loader.onLoad.Add(new EventDelegate(story, "OnLoadAsset"));
		PlayerHost.Find("Story/monoText").GetComponent<TypewriterEffectEx>().onFinished.Add(new EventDelegate(story, "FinishedShowMonoText"));
		var header = typeof(Story).GetField("headerUI", flags).GetValue(story);
		foreach (var f in header.GetType().GetFields())
		{
			if (f.GetValue(header) != null) continue;
			var go = new GameObject(f.Name);
			go.transform.parent = story.transform;
			f.SetValue(header, go.AddComponent(f.FieldType));
		}
		return story;
	}

	/// <summary>Story: the scenario comes from the server, its lines type out, taps finish a line and go on, and the end hands back.</summary>
	[Fact]
	public void StoryPlaysTheServersScenarioToTheEnd()
	{
		GameWorld.Login();
		bool finished = false;
		var param = new StoryData.BootParam { scenarioName = "A10105002", onFinished = () => finished = true };
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, param);
		WireStory();
		for (int i = 0; i < 90 && string.IsNullOrEmpty(Text("Story/monoText")); i++) PlayerHost.Frames(1);
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Trim('/').EndsWith("story") && r.Value.ContainsKey("name") && (string)r.Value["name"] == "A10105002");
		// The typewriter has shown the first line's start; a tap shows it whole.
		Assert.StartsWith(Text("Story/monoText"), "Story A10105002: the journey begins.");
		Assert.NotEqual("Story A10105002: the journey begins.", Text("Story/monoText"));
		PlayerHost.Execute("send Story OnClickBackground");
		Assert.Equal("Story A10105002: the journey begins.", Text("Story/monoText"));
		PlayerHost.Execute("send Story OnClickBackground");
		PlayerHost.Wait(3f);
		Assert.Equal("Story A10105002: to be continued.", Text("Story/monoText"));
		Assert.False(finished);
		PlayerHost.Execute("send Story OnClickBackground");
		Assert.True(finished);
	}

	/// <summary>Story book: a story once seen is listed under its chapter (the main stories' counter counts the chapters seen).</summary>
	[Fact]
	public void StoryBookListsTheChaptersOfTheStoriesSeen()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, new StoryData.BootParam { scenarioName = "A20105002" });
		WireStory();
		PlayerHost.Wait(2f);
		// As the world map's story button does.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.StoryBook, null);
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send StoryBook ShowCaptionView MAINSTORY");
		PlayerHost.Wait(1f);
		var caption = GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "book/story/caption");
		Assert.Equal((int)StoryBook.MODE.MAINSTORY, System.Convert.ToInt32(caption.Value["mode"]));
		// One chapter (2) of the two has a story seen.
		Assert.Equal("1/2", Text("StoryBook/captionView/numCount"));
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

	/// <summary>Opens a quest run as the area's party popup does (QuestPopupConfirm.OnClickDone), wiring what the scene file
	/// holds: the background's five strips (each tween restarting its strip), the party's five icons, and the ground atlas's strips.</summary>
	static QuestPlay StartQuest(int qid)
	{
		var boot = new QuestData.QuestPlayBootParam { chapterId = qid / 1000, questId = qid, partyId = 1, supportUserId = "0", qType = QuestData.QUESTTYPE.NORMAL };
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestPlay, boot);
		for (int i = 0; i < 60 && PlayerHost.Find("QuestPlay") == null; i++) PlayerHost.Frames(1);
		var play = PlayerHost.Find("QuestPlay").GetComponent<QuestPlay>();
		var flags = BindingFlags.Instance | BindingFlags.NonPublic;
		for (int i = 0; i < 5; i++)
		{
			var layer = new GameObject("layer" + i) { autoAddComponents = true };
			layer.transform.SetParent(play._backGround.transform, false);
			var strip = layer.GetComponent<QuestPlayBackGroundLayer>();
			play._backGround.layers.Add(strip);
			var sprite = (UISprite)typeof(QuestPlayBackGroundLayer).GetField("layer", flags).GetValue(strip);
			sprite.gameObject.AddComponent<TweenPosition>().onFinished.Add(new EventDelegate(strip, "OnFinishedLoop"));
			var icon = new GameObject("char" + i) { autoAddComponents = true };
			icon.transform.SetParent(play.party.transform, false);
			play.chars.Add(icon.GetComponent<QuestPlayChar>());
		}
		PlayerHost.Wait(2f);
		var loader = (AssetBundleLoader)typeof(QuestPlay).GetField("loader", flags).GetValue(play);
		var ground = loader.LoadObject(QuestPlayBackGround.AssetName(1), QuestPlayBackGround.ObjectName(1)) as GameObject;
		if (ground != null)
		{
			var atlas = ground.GetComponent<UIAtlas>();
			for (int i = 0; i < 5; i++) atlas.spriteList.Add(new UISpriteData { name = i.ToString(), width = 1000, height = 200 });
		}
		// The loader's onLoad, as the scene file wires it.
		PlayerHost.Execute("send QuestPlay OnLoadAsset");
		return play;
	}

	/// <summary>Quest run: started with the server (quest points spent), a battle then an item on the road, each continued
	/// by a tap, and the result scene with the experience the server gave.</summary>
	[Fact]
	public void QuestRunsThroughItsEventsToTheResult()
	{
		GameWorld.Login();
		int qpt = MonoSingleton<DataManager>.instance.playerData.qpt, seen = GameWorld.server.api.requests.Count;
		StartQuest(1001);
		var start = GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "quest/play/start");
		Assert.Equal("1001", start.Value["qid"].ToString());
		Assert.Equal(qpt - 5, MonoSingleton<DataManager>.instance.playerData.qpt);
		for (int i = 0; i < 4 && PlayerHost.Find("QuestResult") == null; i++)
		{
			PlayerHost.Wait(3f);
			PlayerHost.Execute("send QuestPlay OnClickBackGround");
		}
		PlayerHost.Wait(2f);
		var events = GameWorld.server.api.requests.Skip(seen).Where(r => r.Key.Trim('/') == "quest/play/event").Select(r => r.Value["evno"].ToString()).ToList();
		Assert.Contains("1", events);
		Assert.Contains("2", events);
		Assert.Equal("QST_TOTAL_TURN_FORMAT 2", Text("QuestPlay/turnLabel"));
		Assert.NotNull(PlayerHost.Find("QuestResult"));
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Trim('/') == "quest/play/result");
		Assert.Equal("50", Text("QuestResult/userView/rankupPopup/nextExpLabel"));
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

	/// <summary>Event quests (the world map's event button opens EventQuestSelect): the server's event area is listed with its days left.</summary>
	[Fact]
	public void EventQuestSelectListsTheServersEventArea()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, new EventQuestBootParam { isSpecialQuest = false });
		for (int i = 0; i < 60 && PlayerHost.Find("EventQuestSelect") == null; i++) PlayerHost.Frames(1);
		PlayerHost.Wait(2f);
		var ask = GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "quest/eventarea");
		Assert.Equal("0", ask.Value["special"].ToString());
		// The loader's onLoad, as the scene file wires it.
		PlayerHost.Execute("send EventQuestSelect OnLoadAsset");
		PlayerHost.Wait(1f);
		Assert.Equal("EQUEST_SELECT_QUEST", Text("EventQuestSelect/topTitle"));
		Assert.Equal("CMN_REMAIN_DAYS_FORMAT 7", Text("EventQuestSelect/startPopup/scrollView/prefab/endDateLabel"));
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

	/// <summary>A lost boss (an area's last quest: its boss wins the run's first fight) opens the continue scene: no Stamina Potion held,
	/// so the item choice is locked and coin chosen; the coin retry (10) wins the boss again and the quest is cleared.</summary>
	[Fact]
	public void LostBossIsRetriedWithCoinAndTheQuestCleared()
	{
		GameWorld.Login();
		var me = GameWorld.Me();
		me.questsCleared.Add(1001);
		Area6Tests.Items(me)[1] = 0;
		Ask("quest/play/start/", 1002);
		int coin = MonoSingleton<DataManager>.instance.playerData.coin;
		// As QuestPlay opens the boss at the end of the road.
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestBoss, new QuestData.QuestBossBootParam { chapterId = 1, questId = 1002, partyId = 1, supportUserId = "0", cids = new List<string> { "1", "2", "3" } });
		GameObject root = null;
		for (int i = 0; i < 60 && (root = PlayerHost.Find("QuestBoss")) == null; i++) PlayerHost.Frames(1);
		var boss = root.GetComponent<QuestBoss>();
		// What the scene file wires: the loader's onLoad, and the battle's end to OnBattleFinished with the retry holder.
		var loader = (AssetBundleLoader)typeof(QuestBoss).GetField("loader", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(boss);
		loader.onLoad.Add(new EventDelegate(boss, "OnLoadAsset"));
		var finish = new EventDelegate(boss, "OnBattleFinished");
		finish.parameters[0].obj = new GameObject("retryParam").AddComponent<QuestRetryParam>();
		boss.battleLoader.onFinish.Add(finish);
		for (int i = 0; i < 40 && PlayerHost.Find("QuestContinue") == null; i++) PlayerHost.Wait(0.5f);
		PlayerHost.Wait(1f);
		var cont = PlayerHost.Find("QuestContinue").GetComponent<QuestContinue>();
		Assert.True(cont.itemLock.activeSelf);
		Assert.True(cont.coinToggle.value);
		Assert.Equal((coin - 10).ToString("#,0"), cont.afterCoin.text);
		cont.OnClickContinue();
		Assert.True(cont.coinContinueConfirmView.activeSelf);
		cont.OnExecuteCoinContinue();
		for (int i = 0; i < 40 && PlayerHost.Find("QuestResult") == null; i++) PlayerHost.Wait(0.5f);
		Assert.Equal("0", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "quest/play/retry").Value["type"].ToString());
		Assert.Equal(coin - 10, MonoSingleton<DataManager>.instance.playerData.coin);
		Assert.NotNull(PlayerHost.Find("QuestResult"));
		Assert.Contains(1002, me.questsCleared);
	}
	/// <summary>Event quest unlocked by item: the locked second quest names its price (an Awakening Stone); with none held the server
	/// refuses (not enough), with one it is spent and the quest opens (NEW), as the server keeps for the next run's start.</summary>
	[Fact]
	public void EventQuestIsUnlockedByItemAndRefusedWithoutIt()
	{
		GameWorld.Login();
		var me = GameWorld.Me();
		Area6Tests.Items(me)[4] = 0;
		// The event area picked (as on coming back to it): its quest list opens.
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, new EventQuestBootParam { isSpecialQuest = false, qcidSelected = 9, qaidSelected = 901 });
		for (int i = 0; i < 60 && PlayerHost.Find("EventQuestSelect") == null; i++) PlayerHost.Frames(1);
		PlayerHost.Wait(2f);
		// The scene file's links: the area list leads to the quest list; the loader's onLoad.
		var area = PlayerHost.Find("EventQuestSelect").GetComponent<EventQuestArea>();
		area.startPopup.next = PlayerHost.Find("EventQuestSelect/questPopup").GetComponent<PopupEventQuestSelect>();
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
		Area6Tests.Items(me)[4] = 1;
		row.OnClickLock();
		popup.OnClickExecuteUnlockByItem();
		PlayerHost.Wait(1f);
		Assert.Equal("EQUEST_UNLOCK_QUEST_BY_ITEM", result.text);
		Assert.Equal(QuestData.Quest.STATUS.NEW, quest.status);
		Assert.Equal(0, Area6Tests.Items(me)[4]);
		Assert.Contains(9002, me.eventUnlocked);
	}
}
