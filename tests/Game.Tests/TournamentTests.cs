using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Tournaments: the Tournament scene's jobs, opened as FreeBattle opens it, against the server stand-in.</summary>
[Collection("game")]
public class TournamentTests
{
	public TournamentTests()
	{
		GameWorld.Boot();
		MonoSingleton<DataManager>.instance.InitAccount();
		MonoSingleton<ProtocolManager>.instance.Login();
		PlayerHost.Wait(3);
		// The footer prefab's grid animation holds a clip (the builder makes Animations bare).
		var footer = SceneManager.instance.GetFooter();
		if (footer.gridAnim.clip == null) footer.gridAnim.clip = new AnimationClip { name = "footer" };
	}

	static string Label(string path) { return PlayerHost.Find(path).GetComponent<UILabel>().text; }

	static bool Active(string path) { var go = PlayerHost.Find(path); return go != null && go.activeInHierarchy; }

	/// <summary>Typed commands in turn; the scene file wires each loader's onLoad to its OnLoadAsset, so those are sent.</summary>
	static void Type(params string[] lines)
	{
		foreach (var l in lines) PlayerHost.Execute(l);
	}

	/// <summary>Opens the tournament as FreeBattleClosed does with a joined code, and enters the Nth area of the list.</summary>
	static void Enter(int row)
	{
		SceneManager.instance.ChangeScene(SceneId.Tournament, "7");
		PlayerHost.Wait(2);
		Type("send Tournament/entry OnLoadAsset", "send Tournament/entry OnPreessAreaSelectButton",
			"send Tournament/entry/areaSelect/scrollView/itemPrefab#" + row + " OnTapBanner", "send Tournament/entry/confirmPopup OnPressYes", "wait 2");
	}

	static void Home()
	{
		Type("send Tournament/home OnLoadAsset", "wait 1");
	}

	/// <summary>Fights the next battle from home with the main party, through to the result's points.</summary>
	static void Battle()
	{
		Type("send Tournament/home OnPressBattle", "wait 2");
		Fight();
	}

	/// <summary>Fights the battle the battle panel shows, with the main party, through to the result's points.</summary>
	static void Fight()
	{
		Type("send Tournament/battle OnPressBattle", "wait 3");
		Assert.True(GameWorld.TapBattleEnding());
		// The battle loader's end (the scene's wiring) leads to the result.
		Type("wait 2");
	}

	[Fact]
	public void EntryPutsThePlayerInTheAreaAndOpensHome()
	{
		Enter(1);
		Home();
		Assert.True(Active("Tournament/home"));
		Assert.False(Active("Tournament/entry"));
		Assert.Equal("TNMT_AREA_ORDINAL_FORMAT East Area 1", Label("Tournament/home/areaLabel"));
		// No points yet: below the three rivals; day 1 lists its three battles to fight.
		Assert.Equal("0", Label("Tournament/home/pointLabel"));
		Assert.Equal("4", Label("Tournament/home/statusLabel"));
		Assert.Equal("TNMT_LOSE_TOTAL_GAME_FORMAT 3", Label("Tournament/home/resultGrid/resultPrefab/countLabel"));
	}

	[Fact]
	public void AreaAboveThePlayersLevelIsRefused()
	{
		Enter(3);
		Assert.True(Active("Tournament/entry/popupBase"));
		Assert.Equal("TNMT_AREA_FORMAT Masters", Label("Tournament/entry/popupBase/areaNameLabel"));
		Assert.Equal("Player level 30 or higher", Label("Tournament/entry/popupBase/enrtyQualificationLabel"));
		Assert.False(Active("Tournament/home"));
	}

	[Fact]
	public void BattleAddsPointsAndTheResultGoesBackHome()
	{
		Enter(1);
		Home();
		Battle();
		Assert.True(Active("Tournament/battleResult"));
		// The main party (2285 battle points) beats Rival A (100): 100 win + 30 alive + 22 hp + 5 turn points.
		Assert.Equal("+100", Label("Tournament/battleResult/winPanel/winPt"));
		Assert.Equal("157pt", Label("Tournament/battleResult/totlaPoint"));
		Type("send Tournament/battleResult OnClickDone", "wait 2");
		Home();
		Assert.Equal("157", Label("Tournament/home/pointLabel"));
		Assert.Equal("1", Label("Tournament/home/resultGrid/resultPrefab/winLabel"));
		// 157 points pass all three rivals (150, 90, 40).
		Assert.Equal("1", Label("Tournament/home/statusLabel"));
	}

	[Fact]
	public void FinalListsTheFinalistsAndFightsTheOneChosen()
	{
		Enter(4);
		Home();
		Assert.True(Active("Tournament/home/finalPanel"));
		Assert.Equal(3, PlayerHost.Find("Tournament/home/iconGrid").transform.childCount);
		Type("send Tournament/home OnPressBattle", "wait 2", "send Tournament/select OnLoadAsset", "wait 1");
		Assert.True(Active("Tournament/select/mainPanel"));
		// A blank row, the three finalists, a blank row; the third finalist is chosen.
		var item = PlayerHost.Find("Tournament/select/scrollView/itemPrefab#4").GetComponent<Tournament.SelectItem>();
		Assert.Equal("Rival C", item.data.uname);
		item.battleButton.onTap.ForEach(d => d.Execute());
		PlayerHost.Wait(2);
		var confirm = GameWorld.server.api.requests.Last(r => r.Key == "tournament/battle/confirm/").Value;
		Assert.Equal("300003", confirm["vs_uid"].ToString());
		Assert.True(Active("Tournament/battle/mainPanel"));
		// Rival C's 5000 battle points beat the party: no win points, 10 alive + 22 hp + 5 turn.
		Fight();
		Assert.Equal("37pt", Label("Tournament/battleResult/totlaPoint"));
		Assert.False(PlayerHost.Find("Tournament/battleResult/winPanel").activeSelf);
		Type("send Tournament/battleResult OnClickDone", "wait 2");
		Home();
		Assert.Equal("0", Label("Tournament/home/winLabel"));
		Assert.Equal("1", Label("Tournament/home/loseLabel"));
		var icons = PlayerHost.Find("Tournament/home/iconGrid").GetComponentsInChildren<Tournament.FinalIcon>();
		Assert.Equal("tournament_text_win", icons[2].transform.Find("result").GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void HistoryAndRankingShowTheBattleFought()
	{
		Enter(1);
		Home();
		Battle();
		Type("send Tournament/battleResult OnClickDone", "wait 2");
		Home();
		Type("send Tournament/home OnPressHistory", "wait 2", "send Tournament/history OnLoadAsset", "wait 1");
		Assert.Equal("157BP", Label("Tournament/history/grid/historyItemPrefab#2/pointLabel"));
		Type("send Tournament/history OnPressReturn", "wait 2", "send Tournament/home OnLoadAsset", "send Tournament/home OnPressCurrentRanking", "wait 2");
		Type("send Tournament/home/rankingPopup OnLoadAsset");
		// The player's 157 points lead: first (the top badge), Rival A (150) second.
		Assert.Equal("ranking_batch_a", PlayerHost.Find("Tournament/home/rankingPopup/myChara/rankSprite").GetComponent<UISprite>().spriteName);
		var second = PlayerHost.Find("Tournament/home/rankingPopup/scrollView/itemPrefab#2");
		Assert.Equal("Rival A", second.GetComponent<Tournament.RankCharaIcon>().data.uname);
		Assert.Equal("ranking_batch_b", second.transform.Find("rankSprite").GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void BattleWithNoneLeftReloadsWithTheError()
	{
		Enter(1);
		Home();
		for (int i = 0; i < 3; i++)
		{
			Battle();
			Type("send Tournament/battleResult OnClickDone", "wait 2");
			Home();
		}
		// All three fought: the battle buttons are off, and a battle asked for anyway answers the changed-date error.
		Assert.Equal("TNMT_BATTLE_END_MSG", Label("Tournament/home/messageLabel"));
		Type("send Tournament/home OnPressBattle", "wait 2", "send Tournament/battle OnLoadAsset", "wait 1");
		Assert.Equal("TNMT_CHANGED_DATE", Label("Tournament/battle/errorPopup/msgLabel"));
	}

	/// <summary>Free battle's closed-tournament panel (from the battle menu's free battle home), a code typed and sent; the answer's popup.</summary>
	static FreeBattle.ErrorPopup SendCode(string code)
	{
		Type("send SceneManager ShowFooter true", "send SceneManager/footer OnPressBattle", "wait 2", "send BattleTop OnClickFreeBattle", "wait 3",
			"send FreeBattle/home OnPressButton closed", "wait 2");
		foreach (char d in code) Type("send FreeBattle/closed OnPressNumber " + d);
		Type("send FreeBattle/closed OnPressOk", "send FreeBattle/closed/findConfirmPopup Close yes", "wait 2");
		return PlayerHost.Find("FreeBattle/closed/messagePopup").GetComponent<FreeBattle.ErrorPopup>();
	}

	[Fact]
	public void ClosedTournamentCodeOpensItsTournament()
	{
		var popup = SendCode("000123");
		Assert.Equal("FREE_BTL_DONE_ENTRY", popup.transform.Find("msgLabel").GetComponent<UILabel>().text);
		popup.Close();
		PlayerHost.Wait(2);
		Type("send Tournament/entry OnLoadAsset");
		Assert.True(Active("Tournament/entry"));
		Assert.Equal(123, Tournament.Tournament.tournamentID);
		Assert.Equal("123", GameWorld.server.api.requests.Last(r => r.Key == "tournament/").Value["tid"].ToString());
	}

	[Fact]
	public void UnknownClosedCodeIsRefused()
	{
		var popup = SendCode("000000");
		Assert.Equal("No tournament has that code", popup.transform.Find("msgLabel").GetComponent<UILabel>().text);
		popup.Close();
		PlayerHost.Wait(1);
		Assert.Null(PlayerHost.Find("Tournament"));
	}

	[Fact]
	public void HelpOpensOnItsFirstPageAndListsTheAreasRewards()
	{
		Enter(2);
		Home();
		Type("send Tournament/home OnPressHelp", "send Tournament/home/helpPopup OnLoadAsset");
		Assert.True(Active("Tournament/home/helpPopup/page1"));
		Assert.False(Active("Tournament/home/helpPopup/page2"));
		// Opened from home (entered), it offers the rewards rather than the entry.
		Assert.True(Active("Tournament/home/helpPopup/rewardButton"));
		Assert.False(Active("Tournament/home/helpPopup/entryButton"));
		Type("send Tournament/home/helpPopup OnPressReward", "wait 2", "send Tournament/home/helpPopup/rewardPopup OnLoadAsset");
		Assert.Equal("TNMT_AREA_ORDINAL_FORMAT West Area 1", Label("Tournament/home/helpPopup/rewardPopup/titleLabel"));
		Assert.Equal("2", GameWorld.server.api.requests.Last(r => r.Key == "tournament/reward/").Value["aid"].ToString());
		Assert.Equal("Rank 1", Label("Tournament/home/helpPopup/rewardPopup/scrollView/itemPrefab#1/titleLabel"));
	}
}
