using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameWorld;

/// <summary>
/// The colosseum's SHINOU (battalion event) mode as the event popup opens it, and the class and rank ups of a
/// colosseum battle; the server keeps the points, classes, ranks and the event's tickets and challenges.
/// </summary>
[Collection("game")]
public class ColosseumShinouAndRankTests
{
	static string Text(object owner, string field)
	{
		return ((UILabel)Get(owner, field)).text;
	}

	/// <summary>My Page's event popup lists the SHINOU event (the server's events hold it while run) and its jump opens the colosseum in SHINOU mode.</summary>
	static Colosseum OpenShinou(GameServer.Account a, System.Action<GameServer.Account> setup = null)
	{
		if (setup != null) setup(a);
		Player.PlayerHost.Execute("send MyPage OnPressEvent null");
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send EventPopup OnLoadAsset");
		Assert.Equal("Shine orb arena", Player.PlayerHost.Find("EventPopup/table/defaultPrefab#4/title").GetComponent<UILabel>().text);
		Assert.StartsWith("sent", Player.PlayerHost.Execute("send EventPopup/table/defaultPrefab#4 OnPressJump"));
		Assert.True(WaitFor("Colosseum/main", 10f));
		Player.PlayerHost.Wait(1f);
		Assert.Equal(ColosseumData.MODE.SHINOU, Colosseum.bootParam.mode);
		return Player.PlayerHost.Find("Colosseum").GetComponent<Colosseum>();
	}

	/// <summary>
	/// SHINOU: the event's top (round, term, points, place, leader and its challenges left, the event's tickets); challenging the
	/// leader with the battalion wins 100 points, which lifts the group (the group-up effect plays its name); back on the top the
	/// points, place, tickets and challenges are the server's new ones.
	/// </summary>
	[Fact]
	public void ShinouEventChallengesTheLeaderWithTheBattalionAndGroupsUp()
	{
		var account = GameWorld.Login();
		var colosseum = OpenShinou(account);
		var info = Get(colosseum, "shinouInfo");
		var top = Get(info, "top");
		Assert.Equal("CMN_ORDINAL_TIMES_FORMAT 1", Text(info, "roundLabel"));
		Assert.Equal("0", Text(info, "pointLabel"));
		Assert.Equal("--", Text(info, "rankLabel"));
		Assert.Equal("Rival A", Text(top, "nameLabel"));
		Assert.Equal("CMN_MORE_TIMES_FORMAT 3", Text(top, "countLabel"));
		Assert.True(((Commons.LongTap)Get(top, "challengeButton")).isEnabled);
		Assert.Equal("3", ((ColosseumTicketInfo)Get(info, "ticketInfo"))._ticket_count.text);
		// The leader's challenge: the battalion entry, started at once.
		Player.PlayerHost.Execute("send Colosseum OnClickSelectEntry");
		Assert.True(WaitFor("BattleMulti/entryShinou", 10f));
		Player.PlayerHost.Wait(1f);
		Assert.Equal("Battalion 1", ((UILabel)Get(Get(Player.PlayerHost.Find("BattleMulti/entryShinou").GetComponent<ColosseumEntryShinou>(), "selector"), "currentName")).text);
		Player.PlayerHost.Execute("send BattleMulti/entryShinou OnClickStart");
		Assert.True(TapBattleEnding());
		Assert.True(WaitFor("ColosseumResult/mainView", 30f));
		var sent = server.api.requests.Last(r => r.Key.StartsWith("colosseum/battle")).Value;
		Assert.Equal("200001", sent["uid"].ToString());
		Assert.Equal("1", sent["pgid"].ToString());
		var view = Player.PlayerHost.Find("ColosseumResult/mainView").GetComponent<ColosseumResultMainView>();
		var shinou = Get(view, "shinouUIInfo");
		Assert.Equal("100EP", Text(shinou, "getpoint"));
		Assert.Equal("100", Text(shinou, "totalpoint"));
		Assert.Equal("3", Text(shinou, "rank"));
		// The group-up effect shows the new group, then goes.
		var groupUp = (ColosseumShinouClassup)Get(view, "shinouClassupEffect");
		for (int i = 0; i < 10 && !groupUp.gameObject.activeSelf; i++) Player.PlayerHost.Wait(0.2f);
		Assert.True(groupUp.gameObject.activeSelf);
		Assert.Equal("shinou_rank_2", Text(groupUp, "groupLabel"));
		Player.PlayerHost.Wait(2f);
		Assert.False(groupUp.gameObject.activeSelf);
		Assert.False(((Component)Get(view, "continueButton")).gameObject.activeSelf);
		Player.PlayerHost.Execute("send ColosseumResult OnResultDone");
		Assert.True(WaitFor("Colosseum/main", 10f));
		Player.PlayerHost.Wait(1f);
		colosseum = Player.PlayerHost.Find("Colosseum").GetComponent<Colosseum>();
		info = Get(colosseum, "shinouInfo");
		Assert.Equal("100", Text(info, "pointLabel"));
		Assert.Equal("3", Text(info, "rankLabel"));
		Assert.Equal("CMN_MORE_TIMES_FORMAT 2", Text(Get(info, "top"), "countLabel"));
		Assert.Equal("2", ((ColosseumTicketInfo)Get(info, "ticketInfo"))._ticket_count.text);
		Assert.Equal(1, account.shWins);
		// The event's record: wins, and its rows (the scene file's first two: the event points and the place).
		var record = (ColosseumShinouRecord)Get(colosseum, "shinouRecordPopup");
		var rows = (List<ColosseumShinouRecordItem>)Get(record, "items");
		Player.PlayerHost.Execute("send Colosseum OnClickRecord");
		Player.PlayerHost.Wait(1f);
		Assert.True(record.gameObject.activeSelf);
		Assert.Equal("1", Text(record, "winCount"));
		Assert.Equal("100CLSM_RECORD_TOTAL_EP_UNIT", Text(rows[0], "textLabel"));
		Assert.Equal("3CMN_RANK_UNIT", Text(rows[1], "textLabel"));
	}

	/// <summary>SHINOU's random entry: the event's ticket is confirmed first, and no opponent is named (the server picks one).</summary>
	[Fact]
	public void ShinouRandomEntryAsksForTheTicketAndNamesNoOpponent()
	{
		var account = GameWorld.Login();
		OpenShinou(account);
		Player.PlayerHost.Execute("send Colosseum OnClickRandomEntry");
		Assert.True(WaitFor("BattleMulti/entryShinou", 10f));
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send BattleMulti/entryShinou OnClickStart");
		Assert.True(WaitFor("BattleMulti/entryShinou/confirmPopup", 2f));
		Player.PlayerHost.Execute("send BattleMulti/entryShinou/confirmPopup OnClickYes");
		Assert.True(TapBattleEnding());
		Assert.True(WaitFor("ColosseumResult/mainView", 30f));
		var sent = server.api.requests.Last(r => r.Key.StartsWith("colosseum/battle")).Value;
		Assert.Equal("0", sent["uid"].ToString());
		Assert.Equal("shinou", sent["type"].ToString());
		Assert.Equal(40, account.shPoint);
		Assert.Equal(2, account.shTickets);
		Assert.Equal(3, account.shTopCount);
	}

	/// <summary>SHINOU refuses: with no event tickets the random match is off and does nothing; with no challenges left the leader's
	/// button is off, and a challenge sent anyway is refused by the server (no battle: the entry stays).</summary>
	[Fact]
	public void ShinouRefusesWithoutTicketsOrChallengesLeft()
	{
		var account = GameWorld.Login();
		var colosseum = OpenShinou(account, a => { a.shTickets = 0; a.shTopCount = 0; });
		Assert.False(((Commons.LongTap)Get(colosseum, "randomButton")).isEnabled);
		Assert.False(((Commons.LongTap)Get(Get(Get(colosseum, "shinouInfo"), "top"), "challengeButton")).isEnabled);
		Player.PlayerHost.Execute("send Colosseum OnClickRandomEntry");
		Player.PlayerHost.Wait(1f);
		Assert.NotNull(Player.PlayerHost.Find("Colosseum"));
		Assert.Null(Player.PlayerHost.Find("BattleMulti"));
		account.shTickets = 1;
		Player.PlayerHost.Execute("send Colosseum OnClickSelectEntry");
		Assert.True(WaitFor("BattleMulti/entryShinou", 10f));
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send BattleMulti/entryShinou OnClickStart");
		Player.PlayerHost.Wait(3f);
		Assert.Contains(server.api.requests, r => r.Key.StartsWith("colosseum/battle"));
		Assert.Null(Player.PlayerHost.Find("ColosseumResult"));
		Assert.Equal(1, account.shTickets);
		Assert.Equal(0, account.shPoint);
	}

	static void OpenColosseum()
	{
		Player.PlayerHost.Execute("send MyPage/_subHeader/rookieRankingMenu OnClickColosseum");
		Assert.True(WaitFor("Colosseum/main", 10f));
		Player.PlayerHost.Wait(1f);
	}

	/// <summary>
	/// A win at the class's edge: the class-up effect (F1 to F2) stops at idle for the class-up bonus (100 gran), then finishes;
	/// the rank bar's animation event and a tap bring the rank-up popup (rank 1 to 2 and the limits it raises); the top's class
	/// panel shows the new class, its floor and the points carried over.
	/// </summary>
	[Fact]
	public void WinAtTheClassEdgeClimbsAClassAndARank()
	{
		var account = GameWorld.Login();
		account.colPoint = 80;
		account.exp = 90;
		int gran = account.gran;
		OpenColosseum();
		Player.PlayerHost.Execute("send Colosseum OnClickRandomEntry");
		Assert.True(TapBattleEnding());
		Assert.True(WaitFor("ColosseumResult/mainView", 30f));
		var view = Player.PlayerHost.Find("ColosseumResult/mainView").GetComponent<ColosseumResultMainView>();
		var classup = (ColosseumResultClassup)Get(view, "classupEffect");
		var bonus = (ColosseumBonusPopup)Get(view, "bonusPopup");
		// The class-up stops at idle and shows the bonus popup (its close goes back to the effect).
		for (int i = 0; i < 20 && bonus.onFinished == null; i++) Player.PlayerHost.Wait(0.2f);
		Assert.NotNull(bonus.onFinished);
		Assert.True(classup.gameObject.activeSelf);
		Assert.Equal("CMN_GROUP_NO_FORMAT F F1", Text(classup, "beforeLabel"));
		Assert.Equal("CMN_GROUP_NO_FORMAT F F2", Text(classup, "afterLabel"));
		Assert.True(bonus.gameObject.activeSelf);
		Assert.Equal("CMN_GRAN_UNIT_FORMAT 100", Text(bonus, "nameLabel"));
		Assert.Equal(gran + 100, account.gran);
		bonus.OnClickClose();
		Player.PlayerHost.Wait(2f);
		Assert.False(classup.gameObject.activeSelf);
		// The result's animation reaches the rank bar (its clip's event), a tap skips to the end: the rank-up popup.
		Player.PlayerHost.Execute("send ColosseumResult/mainView OnGlanProgressStart");
		Player.PlayerHost.Execute("send ColosseumResult/mainView OnTapUIMask");
		var rankup = (UserRankup)Get(view, "rankupEffect");
		Assert.NotNull(rankup.onFinished);
		Assert.True(rankup.gameObject.activeSelf);
		Assert.Equal("1", ((UILabel)Get(Get(rankup, "level"), "before")).text);
		Assert.Equal("2", ((UILabel)Get(Get(rankup, "level"), "after")).text);
		Assert.Equal("21", ((UILabel)Get(Get(rankup, "questPt"), "after")).text);
		Assert.Equal("31", ((UILabel)Get(Get(rankup, "friendMax"), "after")).text);
		Assert.Equal("105", ((UILabel)Get(Get(rankup, "charMax"), "after")).text);
		Assert.Equal("100", Text(rankup, "nextExpLabel"));
		bool closed = false;
		rankup.onFinished += () => closed = true;
		rankup.OnClick();
		Assert.True(closed);
		Assert.False(rankup.gameObject.activeSelf);
		Player.PlayerHost.Execute("send ColosseumResult OnResultDone");
		Assert.True(WaitFor("Colosseum/main", 10f));
		Player.PlayerHost.Wait(1f);
		Assert.Equal("F2", Player.PlayerHost.Find("Colosseum/classInfo/classLabel").GetComponent<UILabel>().text);
		Assert.Equal("10/100", Player.PlayerHost.Find("Colosseum/classInfo/pointLabel").GetComponent<UILabel>().text);
		Assert.Equal(2, account.level);
		Assert.Equal(1012, account.colClass);
	}

	/// <summary>A loss climbs no class even at the class's edge (the result plays no class-up; the points wait at the top of the bar),
	/// and a battle that leaves the rank as it was brings no rank-up popup.</summary>
	[Fact]
	public void LossAtTheClassEdgeClimbsNoClassAndSameRankShowsNoRankup()
	{
		var account = GameWorld.Login();
		account.colPoint = 95;
		OpenColosseum();
		Player.PlayerHost.Execute("send Colosseum OnClickSelectEntry");
		Assert.True(WaitFor("BattleMulti/entrySelect", 10f));
		Player.PlayerHost.Wait(1f);
		var select = Player.PlayerHost.Find("BattleMulti/entrySelect").GetComponent<ColosseumEntrySelect>();
		select.OnSelectUser(select.GetComponentsInChildren<ColosseumEntryVSUser>().First(u => u.Data != null && u.Data.name == "Rival C"));
		select.OnClickStart();
		Player.PlayerHost.Execute("send BattleMulti/entrySelect/confirmPopup OnClickYes");
		Assert.True(TapBattleEnding());
		Assert.True(WaitFor("ColosseumResult/mainView", 30f));
		var view = Player.PlayerHost.Find("ColosseumResult/mainView").GetComponent<ColosseumResultMainView>();
		Player.PlayerHost.Wait(2f);
		Assert.False((bool)Get(view, "isClassup"));
		Assert.Null(((ColosseumResultClassup)Get(view, "classupEffect")).onIdle);
		Player.PlayerHost.Execute("send ColosseumResult/mainView OnGlanProgressStart");
		Player.PlayerHost.Execute("send ColosseumResult/mainView OnTapUIMask");
		Assert.Null(((UserRankup)Get(view, "rankupEffect")).onFinished);
		Assert.Equal("100pt", Player.PlayerHost.Find("ColosseumResult/mainView/currentPoint").GetComponent<UILabel>().text);
		Assert.Equal(1011, account.colClass);
		Assert.Equal(1, account.level);
	}
}
