using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

/// <summary>The quest jobs with no test of their own before: the world map, a quest's detail, the boss, a battle, the battle ship.</summary>
[Collection("game")]
public class QuestJobsTests
{
	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

	static string Text(string path)
	{
		var go = PlayerHost.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	static T Field<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, Flags).GetValue(o);
	}

	static GameObject Open(string scene)
	{
		GameObject root = null;
		for (int i = 0; i < 60 && (root = PlayerHost.Find(scene)) == null; i++) PlayerHost.Frames(1);
		return root;
	}

	/// <summary>World map (the footer's quest button): the chapters open to the player are listed, the plate shows the last;
	/// a tap on the plate shows the chapter's title, which at its end opens the chapter's areas.</summary>
	[Fact]
	public void QuestWorldMapOpensTheChosenChaptersAreas()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.GetFooter().OnPressQuest();
		var quest = Open("Quest").GetComponent<Quest>();
		PlayerHost.Wait(2f);
		// The loader's onLoad -> OnLoadAsset.
		PlayerHost.Execute("send Quest OnLoadAsset");
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Trim('/') == "quest");
		// Only chapter 1 is open (chapter 2 waits for chapter 1's quests).
		var world = Field<QuestData.WorldData>(quest, "world");
		Assert.Equal(new[] { 1 }, world.chapters.Select(c => c.id));
		Assert.Equal("Chapter.01", Text("Quest/chapterSelector/chapterName"));
		Assert.Equal("0%", Text("Quest/chapterSelector/completeRate"));
		PlayerHost.Execute("send Quest/chapterSelector OnClick");
		PlayerHost.Wait(1f);
		Assert.Equal("Chapter 1", Text("Quest/chapterTitle/chapterName"));
		PlayerHost.Execute("send Quest/chapterTitle OnEndAnimation");
		Open("QuestArea");
		PlayerHost.Wait(2f);
		Assert.Equal(SceneId.QuestArea, MonoSingleton<SceneManager>.instance.CurrentSceneId);
		Assert.Equal("1", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "quest/area").Value["id"].ToString());
	}

	const string Popups = "QuestArea/popupLayer/";

	/// <summary>A chapter's areas (as the world map opens them), its first area tapped and the area popup's go button.</summary>
	static void OpenQuestList(int chapter)
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestArea, new QuestData.QuestAreaBootParam(chapter, 0, 0));
		Open("QuestArea");
		PlayerHost.Wait(2f);
		PlayerHost.Execute("send QuestArea OnLoadAsset");
		PlayerHost.Execute("send QuestArea/areaMap/markParent/markPrefab(Clone) OnPressMark");
		Assert.StartsWith("sent", PlayerHost.Execute("send QuestArea NextPopup " + Popups + "startPopup"));
		PlayerHost.Wait(0.5f);
	}

	/// <summary>From the area's go button: a quest's detail (its chapter and area, its enemies and drops from the server), back
	/// to the list; the quest chosen, a helper, the party with its members and power, and Done opens the quest run.</summary>
	[Fact]
	public void QuestDetailShowsTheQuestsEnemies()
	{
		GameWorld.Login();
		OpenQuestList(1);
		Assert.Equal(new[] { "Quest 1001", "Quest 1002" }, PlayerHost.Find(Popups + "questPopup/scrollView").GetComponentsInChildren<QuestSelectItem>().Select(r => r.Data.name));
		PlayerHost.Execute("send " + Popups + "questPopup/scrollView/listPrefab#2 OnClickQuestDetail");
		Open("QuestDetail");
		PlayerHost.Wait(2f);
		Assert.Equal("1002", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "quest/detail").Value["qid"].ToString());
		const string detail = "QuestDetail/normalDetail/";
		Assert.Equal("Chapter.01 Chapter 1", Text(detail + "chapterNo"));
		Assert.Equal("Area 1", Text(detail + "areaTitle"));
		// Quest 1002 ends its area: the road's enemy, the boss, and the item it drops.
		var popup = PlayerHost.Find(detail.TrimEnd('/')).GetComponent<QuestDetailPopup>();
		Assert.Equal(new[] { true, false, false }, Field<System.Collections.Generic.List<MonsterIcon>>(popup, "monsterIcons").Select(x => x.gameObject.activeSelf));
		Assert.True(PlayerHost.Find(detail + "bossIcons").activeSelf);
		Assert.Single(PlayerHost.Find(detail + "grid").GetComponentsInChildren<MultiTypeIcon>());
		PlayerHost.Execute("send QuestDetail OnReturn");
		PlayerHost.Wait(0.5f);
		Assert.Null(PlayerHost.Find("QuestDetail"));

		PlayerHost.Execute("send " + Popups + "questPopup/scrollView/listPrefab#1 OnClick");
		// The helpers are the server's other players.
		var helper = PlayerHost.Find(Popups + "supportPopup/scrollView/userPrefab").GetComponent<QuestSupportUser>().data;
		Assert.NotEqual(GameWorld.Me().uid.ToString(), helper.uid);
		PlayerHost.Execute("send " + Popups + "supportPopup/scrollView/userPrefab OnTap");
		Assert.True(PlayerHost.Find(Popups + "decidePartyPopup").activeSelf);
		Assert.Equal(helper.name, Text(Popups + "decidePartyPopup/support/nickname"));
		const string party = Popups + "decidePartyPopup/partySelector/scrollViewContainer/scrollViewPrefab/Party1/";
		Assert.Equal(PartyTests.Parties().Get(0).bpt.ToString(), Text(party + "powerLabel"));
		Assert.StartsWith(MonoSingleton<DataManager>.instance.GetCharacter(1001).name, Text(party + "charGrid/Char1"));
		PlayerHost.Execute("send " + Popups + "decidePartyPopup OnClickDone");
		Assert.NotNull(Open("QuestPlay"));
		var start = GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "quest/play/start").Value;
		Assert.Equal("1001", start["qid"].ToString());
		Assert.Equal("1", start["pid"].ToString());
	}

	/// <summary>The area's popups a second time: Return from the helper popup steps back to the quest list, and after a tap
	/// outside, Area 2's mark and go list its own quests.</summary>
	[Fact]
	public void QuestAreaPopupsShowAgainAfterReturnAndCancel()
	{
		GameWorld.Login();
		OpenQuestList(1);
		PlayerHost.Execute("click " + Popups + "questPopup/scrollView/listPrefab#1");
		PlayerHost.Wait(0.5f);
		PlayerHost.Execute("send QuestArea OnClickReturn");
		PlayerHost.Wait(0.5f);
		Assert.True(PlayerHost.Find(Popups + "questPopup").activeInHierarchy);
		Assert.False(PlayerHost.Find(Popups + "supportPopup").activeSelf);
		PlayerHost.Execute("send QuestArea OnClickCancel");
		PlayerHost.Execute("send QuestArea/areaMap/markParent/markPrefab(Clone)#2 OnPressMark");
		PlayerHost.Execute("send QuestArea NextPopup " + Popups + "startPopup");
		PlayerHost.Wait(0.5f);
		Assert.True(PlayerHost.Find(Popups + "questPopup").activeInHierarchy);
		Assert.Equal("Quest 1003", Text(Popups + "questPopup/scrollView/listPrefab#1/questName"));
		Assert.Equal("Quest 1004", Text(Popups + "questPopup/scrollView/listPrefab#2/questName"));
	}

	/// <summary>A tap outside the area's popups closes them and lets the detail panel be dragged open again.</summary>
	[Fact]
	public void QuestAreaCancelLetsTheDetailPanelBeDraggedAgain()
	{
		GameWorld.Login();
		OpenQuestList(1);
		Assert.False(PlayerHost.Find("QuestArea/detailSwitch").GetComponent<BoxCollider>().enabled);
		PlayerHost.Execute("send QuestArea OnClickCancel");
		Assert.True(PlayerHost.Find("QuestArea/detailSwitch").GetComponent<BoxCollider>().enabled);
	}

	/// <summary>A quest's detail offers its rewards page (the server's show_reward), which lists its drops and the times cleared (twice).</summary>
	[Fact]
	public void QuestDetailOpensItsRewardsPage()
	{
		var me = GameWorld.Login();
		me.questsCleared.Add(1001);
		me.questsCleared.Add(1001);
		OpenQuestList(1);
		PlayerHost.Execute("send " + Popups + "questPopup/scrollView/listPrefab#1 OnClickQuestDetail");
		Assert.True(GameWorld.WaitFor("QuestDetail/normalDetail", 5f));
		Assert.True(PlayerHost.Find("QuestDetail/normalDetail/showRewardButton").activeSelf);
		PlayerHost.Execute("send QuestDetail ShowRewardPopup");
		Assert.True(PlayerHost.Find("QuestDetail/rewardPopup").activeInHierarchy);
		Assert.False(PlayerHost.Find("QuestDetail/normalDetail").activeSelf);
		Assert.Single(PlayerHost.Find("QuestDetail/rewardPopup/grid").GetComponentsInChildren<MultiTypeIcon>());
		Assert.Equal("2", Text("QuestDetail/rewardPopup/clearNum"));
	}

	/// <summary>The helper chosen in the area's popups joins the run (its slot shows the helper's card) and the result names it.</summary>
	[Fact]
	public void QuestHelperChosenJoinsTheRunAndTheResult()
	{
		GameWorld.Login();
		OpenQuestList(1);
		PlayerHost.Execute("click " + Popups + "questPopup/scrollView/listPrefab#1");
		var helper = PlayerHost.Find(Popups + "supportPopup/scrollView/userPrefab").GetComponent<QuestSupportUser>().data;
		PlayerHost.Execute("send " + Popups + "supportPopup/scrollView/userPrefab OnTap");
		PlayerHost.Execute("send " + Popups + "decidePartyPopup OnClickDone");
		Assert.True(GameWorld.WaitFor("QuestPlay/main", 10f));
		Assert.Equal(helper.uid, GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "quest/play/start").Value["uid"].ToString());
		Assert.Equal(helper.hp + "/" + helper.hp, Text("QuestPlay/party/support/hpLabel"));
		QuestTests.PlayToTheBoss();
		Assert.True(GameWorld.WaitFor("QuestResult/userView", 5f));
		Assert.True(PlayerHost.Find("QuestResult/userView/supportData").activeSelf);
		Assert.False(PlayerHost.Find("QuestResult/userView/NoSupportLabel").activeSelf);
		Assert.Equal(helper.name, Text("QuestResult/userView/supportData/supportUser/nickname"));
	}

	/// <summary>Event quests (the world map's event button): the area's go lists its quests; a locked one unlocked by its item
	/// (the held count follows); the timed unlock opens the area for an hour.</summary>
	[Fact]
	public void EventQuestsListUnlockByItemAndOpenForATime()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, new EventQuestBootParam { isSpecialQuest = false });
		Open("EventQuestSelect");
		PlayerHost.Wait(2f);
		PlayerHost.Execute("send EventQuestSelect OnLoadAsset");
		const string e = "EventQuestSelect/";
		Assert.StartsWith("sent", PlayerHost.Execute("send " + e + "startPopup/scrollView/prefab OnTap"));
		Assert.Equal("Quest 9002", Text(e + "questPopup/scrollView/listPrefab#2/questName"));
		Assert.Equal("2", Text(e + "questPopup/necessaryItemNum"));
		PlayerHost.Execute("send " + e + "questPopup/scrollView/listPrefab#2 OnClickLock");
		PlayerHost.Execute("send " + e + "unlockConfirmByItemPopup OnClickExecuteUnlockByItem");
		PlayerHost.Wait(1f);
		Assert.Equal("1", Text(e + "questPopup/necessaryItemNum"));
		Assert.Contains(9002, GameWorld.Me().eventUnlocked);

		PlayerHost.Execute("send " + e + "unlockConfirmByItemPopup OnCloseTempUnlockResult");
		PlayerHost.Execute("send EventQuestSelect OnClickReturn");
		PlayerHost.Execute("send " + e + "startPopup/scrollView/prefab OnTapLock");
		PlayerHost.Execute("send " + e + "unlockConfirmPopup OnClickExecuteUnlock");
		PlayerHost.Wait(1f);
		Assert.Equal("CMN_REMAIN_HOURS_FORMAT 1", Text(e + "startPopup/scrollView/prefab/endDateLabel"));
		Assert.Equal("0", Text(e + "startPopup/unlockItemNum"));
	}

	/// <summary>The quest point recovery popup is one scene opened under two ids (the area's and the special quests'): Close
	/// removes it either way.</summary>
	[Fact]
	public void QuestPointRecoveryClosesWhicheverWayItOpened()
	{
		GameWorld.Login();
		foreach (var id in new[] { SceneId.QuestAreaRecoveryQuestPointPopup, SceneId.QuestAreaRecoveryQuestPoint })
		{
			MonoSingleton<SceneManager>.instance.AddScene(id, new QuestAreaRecoveryQuestPointPopup.BootParam { returnBtn = new GameObject("returnBtn"), questId = 1001, data = new System.Collections.Generic.Dictionary<string, object>() });
			Assert.NotNull(Open(id.ToString()));
			PlayerHost.Wait(1f);
			Assert.StartsWith("sent", PlayerHost.Execute("send " + id + " OnClickClose"));
			PlayerHost.Wait(1f);
			Assert.Null(PlayerHost.Find(id.ToString()));
			Assert.DoesNotContain(id, MonoSingleton<SceneManager>.instance.sceneIds);
		}
	}

	/// <summary>Battle (the battle ship's, from its party view): the opening names the leaders, the blow's damage shows over
	/// the side it hit, and the ending holds the turns until a tap, which ends the battle.</summary>
	[Fact]
	public void BattleShowsItsOpeningTheDamageOnTheHitSideAndItsEnding()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleShip, BattleShip.BattleShip.BattleShipType.NORMAL);
		PlayerHost.Wait(2f);
		PlayerHost.Execute("type BattleShip/entryView/areaList Stage 1");
		PlayerHost.Execute("send BattleShip/entryView OnTapEntryButton");
		PlayerHost.Wait(2f);
		PlayerHost.Execute("send BattleShip OnTapBattleButton");
		PlayerHost.Execute("send BattleShip/partyView OnTapExecuteBattleButton");
		Assert.True(GameWorld.WaitFor("BattleShip/battleLoader/opening", 5f));
		Assert.Equal("Akane", Text("BattleShip/battleLoader/opening/charName"));
		Assert.True(GameWorld.WaitFor("Battle/battleAnimation/enemyRoot/enemy1/upperPanel/damagePrefab(Clone)", 10f));
		Assert.Equal("120", Text("Battle/battleAnimation/enemyRoot/enemy1/upperPanel/damagePrefab(Clone)/label"));
		Assert.Null(PlayerHost.Find("Battle/battleAnimation/playerRoot/player1/upperPanel/damagePrefab(Clone)"));
		Assert.True(GameWorld.WaitFor("BattleShip/battleLoader/ending/touchSprite", 10f));
		Assert.Equal("BTL_TURN_FORMAT 1", Text("BattleShip/battleLoader/ending/turnLabel"));
		PlayerHost.Execute("press BattleShip/battleLoader/ending");
		PlayerHost.Wait(2f);
		Assert.Null(PlayerHost.Find("Battle"));
	}

	/// <summary>Battle ship (My Page's banner): entry on a chosen stage, a battle with the chosen party (one of three a day,
	/// played by the Battle scene, back to the ship's top with the ranking the server keeps), its history, the rewards.</summary>
	[Fact]
	public void BattleShipEntersFightsAndListsTheHistory()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleShip, BattleShip.BattleShip.BattleShipType.NORMAL);
		Open("BattleShip");
		PlayerHost.Wait(2f);
		Assert.True(PlayerHost.Find("BattleShip/entryView").activeSelf);
		PlayerHost.Execute("type BattleShip/entryView/areaList Stage 2");
		PlayerHost.Execute("send BattleShip/entryView OnTapEntryButton");
		PlayerHost.Wait(2f);
		Assert.Equal("2", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "battleship/entry").Value["aid"].ToString());
		Assert.True(PlayerHost.Find("BattleShip/mainView").activeSelf);
		Assert.Equal("CMN_MORE_TIMES_FORMAT 3", Text("BattleShip/mainView/battleRemainLabel"));
		Assert.Equal("0", Text("BattleShip/mainView/topRankerGrid/prefab/scoreLabel"));
		PlayerHost.Execute("send BattleShip OnTapBattleButton");
		PlayerHost.Execute("send BattleShip/partyView OnTapExecuteBattleButton");
		Assert.True(GameWorld.TapBattleEnding());
		Assert.True(GameWorld.WaitFor("BattleShip/mainView", 5f));
		Assert.Equal("CMN_MORE_TIMES_FORMAT 2", Text("BattleShip/mainView/battleRemainLabel"));
		Assert.Equal("100", Text("BattleShip/mainView/myScoreLabel"));
		Assert.Equal("100", Text("BattleShip/mainView/topRankerGrid/prefab/scoreLabel"));
		PlayerHost.Execute("send BattleShip OnTapHistoryButton");
		PlayerHost.Wait(1f);
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Trim('/') == "battleship/history");
		Assert.Single(PlayerHost.Find("BattleShip/historyView").GetComponentsInChildren<MonoBehaviour>(), c => c.GetType().Name == "BattleShipHistoryViewPrefab");
		PlayerHost.Execute("send BattleShip OnTapRewardButton");
		PlayerHost.Wait(1f);
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Trim('/') == "battleship/reward");
	}

	/// <summary>Sudden battle (the debug menu's BattleMock): a battle with no direction ends at once, and the battle's end goes
	/// back to My Page.</summary>
	[Fact]
	public void BattleMockReturnsToMyPageAtTheBattlesEnd()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleMock, null);
		Open("BattleMock");
		for (int i = 0; i < 300 && MonoSingleton<SceneManager>.instance.CurrentSceneId != SceneId.MyPage; i++) PlayerHost.Frames(1);
		Assert.Equal(SceneId.MyPage, MonoSingleton<SceneManager>.instance.CurrentSceneId);
		Assert.Null(PlayerHost.Find("Battle"));
	}
}
