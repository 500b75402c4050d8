using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Area 8's jobs with no test of their own before: the world map, a quest's detail, the boss, a battle, the battle ship.</summary>
[Collection("game")]
public class Area8JobsTests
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
		// The scene file's title animation (one clip), its inga effect hidden until shown, and the loader's onLoad -> OnLoadAsset.
		Field<SpineUtility>(quest, "ingaSpine").gameObject.SetActive(false);
		var anim = Field<Animation>(Field<QuestChapterTitle>(quest, "chapterTitle"), "anim");
		anim.clip = new AnimationClip { name = "title" };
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

	/// <summary>A chapter's areas (as the world map opens them), with the area popup's next page, the quest list, as the scene file links them.</summary>
	static QuestArea OpenQuestArea(int chapter)
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestArea, new QuestData.QuestAreaBootParam(chapter, 0, 0));
		var area = Open("QuestArea").GetComponent<QuestArea>();
		PlayerHost.Wait(2f);
		PlayerHost.Execute("send QuestArea OnLoadAsset");
		var list = new GameObject("questPopup") { autoAddComponents = true };
		list.transform.SetParent(area.popupLayer.transform, false);
		var select = list.GetComponent<QuestPopupQuestSelect>();
		Field<GameObject>(select, "listPrefab").name = "quest";
		area.startPopup.next = select;
		select.prev = area.startPopup;
		area.GetType().GetField("questPopup", Flags).SetValue(area, select);
		return area;
	}

	/// <summary>Quest detail (a quest row's detail button): the server's enemies of the quest fill the popup's enemy slots;
	/// the reward button turns to the rewards page and back.</summary>
	[Fact]
	public void QuestDetailShowsTheQuestsEnemies()
	{
		GameWorld.Login();
		var area = OpenQuestArea(1);
		area.OnClickArea(area.GetChapterData().areas[0]);
		// The area popup's go button.
		area.NextPopup(area.startPopup);
		PlayerHost.Wait(0.5f);
		var rows = area.GetComponentsInChildren<QuestSelectItem>(true);
		Assert.Equal(new[] { 1001, 1002 }, rows.Select(r => r.Data.questId));
		PlayerHost.Execute("send " + PlayerHost.PathOf(rows[1].gameObject) + "#2 OnClickQuestDetail");
		var detail = Open("QuestDetail").GetComponent<QuestDetail>();
		// The popup's three enemy slots (scene file).
		var popup = Field<QuestDetailPopup>(detail, "normalDetail");
		var slots = Field<System.Collections.Generic.List<MonsterIcon>>(popup, "monsterIcons");
		for (int i = 0; i < 3; i++)
		{
			var slot = new GameObject("enemy" + i) { autoAddComponents = true };
			slot.transform.SetParent(popup.transform, false);
			slots.Add(slot.GetComponent<MonsterIcon>());
		}
		PlayerHost.Wait(2f);
		Assert.Equal("1002", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "quest/detail").Value["qid"].ToString());
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(SceneId.QuestDetail, MonoSingleton<SceneManager>.instance.CurrentSceneId);
		// Rewards, then back to the detail (shown again with the slots): one enemy.
		PlayerHost.Execute("send QuestDetail ShowRewardPopup");
		Assert.False(popup.gameObject.activeSelf);
		PlayerHost.Execute("send QuestDetail OnReturn");
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(new[] { true, false, false }, slots.Select(x => x.gameObject.activeSelf));
		PlayerHost.Execute("send QuestDetail OnReturn");
		PlayerHost.Wait(0.5f);
		Assert.Null(PlayerHost.Find("QuestDetail"));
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
