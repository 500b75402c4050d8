/*
 * Drives the game's multi battle and free battle scenes as a player would, and checks the result.
 * Commands are sent through PlayerHost, the tests wait on UI state, and they check the requests
 * that GameWorld.server's API records. Each test first boots the game and logs in; only after that
 * can footer, scene or panel commands reach their objects. Text, Run, Until, Active, OpenMulti and
 * MakeRoom are internal static so that MultiAndFreeBattleJobsTests can reuse them through its
 * using static. Every test here belongs to the "game" collection, so xUnit never runs them in
 * parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Multi battles and free battles: the jobs through their scenes, then the rules they rest on.</summary>
[Collection("game")]
public class MultiAndFreeBattleTests
{
	/// <summary>
	/// This has no null check, unlike Active, so a path that finds nothing makes this throw instead
	/// of failing an assertion.
	/// </summary>
	internal static string Text(string path) { return PlayerHost.Find(path).GetComponent<UILabel>().text; }

	internal static void Run(params string[] lines)
	{
		foreach (var l in lines)
		{
			// Each line runs in the order given, and the test fails on any reply starting with
			// "error"; the message names the line and the reply.
			var r = PlayerHost.Execute(l);
			Assert.False(r.StartsWith("error"), l + ": " + r);
			// After each line the scene gets one second to react, so three lines take at least
			// three seconds.
			PlayerHost.Wait(1f);
		}
	}

	internal static void Until(Func<bool> done)
	{
		// Polls up to 100 times, half a second apart, so it waits about 50 seconds at most.
		for (int i = 0; i < 100 && !done(); i++) PlayerHost.Wait(0.5f);
		// Checks done once more after the loop, so a condition that came true on the last wait
		// still passes. On failure the message lists every recorded request path and a dump of the
		// scene.
		Assert.True(done(), string.Join(",", GameWorld.server.api.requests.Select(q => q.Key)) + "\n" + PlayerHost.Dump());
	}

	/// <summary>
	/// A path that finds nothing counts as inactive. activeInHierarchy is also false when any
	/// parent is inactive.
	/// </summary>
	internal static bool Active(string path) { return PlayerHost.Find(path)?.activeInHierarchy ?? false; }

	/// <summary>Logs a new player in and opens multi battles as the footer's battle menu does.</summary>
	internal static MultiBattle.MultiBattle OpenMulti()
	{
		GameWorld.Boot();
		Run("send Title StartLogin");
		// The fixed ten seconds give the login time to finish before the footer commands are sent.
		PlayerHost.Wait(10f);
		Run("send SceneManager ShowFooter true", "send SceneManager/footer OnPressBattle", "send BattleTop OnClickMultiBattle");
		Until(() => Active("MultiBattle/home"));
		return PlayerHost.Find("MultiBattle").GetComponent<MultiBattle.MultiBattle>();
	}

	/// <summary>Makes a room "Dusk" in the first normal area at its first level, the player its owner.</summary>
	internal static MultiBattle.MultiBattle MakeRoom(MultiBattle.MultiBattle scene)
	{
		// Sets the scene's fields directly instead of walking through area and level selection. It
		// needs battleData loaded by OpenMulti, with at least one normal area that has at least
		// one level.
		scene.areaData = scene.battleData.normals[0];
		scene.battleLevel = scene.areaData.levels[0];
		scene.roomName = "Dusk";
		scene.SetContent(null, MultiBattle.MultiBattlePanel.CONTENT.ROOMCREATE, null);
		Until(() => Active("MultiBattle/roomCreate"));
		Run("send MultiBattle/roomCreate OnPressButton execButton");
		Until(() => Active("MultiBattle/battleReady"));
		return scene;
	}

	[Fact]
	public void MultiBattleCreatesARoomInAnAreaAndLevel()
	{
		OpenMulti();
		Run("send MultiBattle/home OnPressButton friend", "send MultiBattle/roomSelect OnPressButton create",
			"send MultiBattle/modeSelect OnPressButton normal");
		Until(() => Active("MultiBattle/areaSelect"));
		var areas = PlayerHost.Find("MultiBattle/areaSelect").GetComponentsInChildren<MultiBattle.MultiBattleAreaItem>();
		// The area ids are sorted first, so the order of the components does not matter.
		Assert.Equal(new[] { 1, 2 }, areas.Select(a => a.data.areaid).OrderBy(x => x).ToArray());
		areas.First(a => a.data.areaid == 2).OnPressButton();
		PlayerHost.Wait(1f);
		Assert.Equal("Lv1 1000\nLv2 2000\nLv3 3000", Text("MultiBattle/typeSelect/levelsLabel"));
		// This picks level 3, which is the level value checked in the create request below.
		Run("send MultiBattle/typeSelect OnSelectLevel 3");
		Until(() => Active("MultiBattle/roomCreate"));
		Run("type MultiBattle/roomCreate/nameInput Night raid", "send MultiBattle/roomCreate OnPressButton execButton");
		Until(() => Active("MultiBattle/battleReady"));
		var sent = GameWorld.server.api.requests.Last(q => q.Key.Trim('/') == "multibattle/room/create").Value;
		// The create request must carry the chosen area 2 and level 3, and the "friend" route
		// sends type "1".
		Assert.Equal(("2", "3", "1"), (sent["areaid"].ToString(), sent["level"].ToString(), sent["type"].ToString()));
		Assert.Equal("Night raid", Text("MultiBattle/battleReady/roomCommentLabel"));
		Assert.Equal("Forest", Text("MultiBattle/battleReady/areaNameLabel"));
	}

	[Fact]
	public void MultiBattleMatchesStartsAndShowsTheResult()
	{
		var multi = OpenMulti();
		// Only requests made after this point are checked, so requests from logging in and from
		// earlier tests are skipped.
		int seen = GameWorld.server.api.requests.Count;
		MakeRoom(multi);
		Run("send MultiBattle/battleReady OnPressButton ready");
		Until(() => Active("MultiBattle/battleWait"));
		Assert.Equal("Slime", Text("MultiBattle/battleWait/0/enemiy/nameLabel"));
		Run("send MultiBattle/battleWait OnPressButton start");
		// The battle play has to end before the result panel can appear.
		Assert.True(GameWorld.TapBattleEnding());
		Until(() => Active("MultiBattle/battleResult"));
		// The room was matched with one opponent for its one member, started, and its result fetched; the fight was played.
		var urls = GameWorld.server.api.requests.Skip(seen).Select(q => q.Key.Trim('/')).Where(u => u == "multibattle/matching" || u == "multibattle/start" || u == "multibattle/result");
		// The filter keeps only these three paths, so the comparison checks both their order and
		// that each was sent exactly once.
		Assert.Equal(new[] { "multibattle/matching", "multibattle/start", "multibattle/result" }, urls.ToArray());
		Assert.Equal("Slime", Text("MultiBattle/battlePlay/panels#1/npcName"));
		// The result lists the opponent.
		Assert.Equal("Slime", Text("MultiBattle/battleResult/enemies#1/nameLabel"));
	}

	[Fact]
	public void MultiBattleFindsRoomsAndJoinsOneButNotAFullOne()
	{
		OpenMulti();
		Run("send MultiBattle/home OnPressButton any", "send MultiBattle/roomSelect OnPressButton find");
		Until(() => Active("MultiBattle/roomFind"));
		var rooms = PlayerHost.Find("MultiBattle/roomFind").GetComponentsInChildren<MultiBattle.MultiBattleRoomItem>();
		Assert.Contains(rooms, r => r.data.name == "Full room");
		// A full room refuses the player: the server's error shows and the list stays.
		rooms.First(r => r.data.name == "Full room").OnPressButton();
		// A refused join opens no new panel to wait for, so a fixed wait is used before reading
		// the alert.
		PlayerHost.Wait(2f);
		Assert.Equal("MULTI_BTL_ROOM_FULL", Text("MultiBattlePopup/alert/msgLabel"));
		// The ready panel staying hidden shows that the player never entered the full room.
		Assert.False(Active("MultiBattle/battleReady"));
		rooms.First(r => r.data.name == "Open room").OnPressButton();
		Until(() => Active("MultiBattle/battleReady"));
		Assert.Equal("Open room", Text("MultiBattle/battleReady/roomCommentLabel"));
	}

	[Fact]
	public void RoomCreateRefusesAnNGWordName()
	{
		OpenMulti();
		int seen = GameWorld.server.api.requests.Count;
		var scene = PlayerHost.Find("MultiBattle").GetComponent<MultiBattle.MultiBattle>();
		scene.areaData = scene.battleData.normals[0];
		scene.SetContent(null, MultiBattle.MultiBattlePanel.CONTENT.ROOMCREATE, null);
		Until(() => Active("MultiBattle/roomCreate"));
		Run("type MultiBattle/roomCreate/nameInput badword", "send MultiBattle/roomCreate OnPressButton execButton");
		// The NG word is caught before any request goes out: the caution is set and no create
		// request appears after seen.
		Assert.Equal("CMN_CANT_SET_NG_WORD", Alert.cautionDesc);
		Assert.DoesNotContain(GameWorld.server.api.requests.Skip(seen), q => q.Key.Trim('/') == "multibattle/room/create");
	}

	static T Field<T>(object o, string name)
	{
		// GetField returns null for a name that isn't found, which then throws here. A value of
		// the wrong type throws an InvalidCastException from the cast.
		return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);
	}

	/// <summary>Logs a new player in, has them join (or not) the guild that scouted them, and opens free battles on the guild
	/// panel as the guild menu's sparring button does.</summary>
	static void OpenFree(bool join, FreeBattle.BattlePanel.CONTENT content = FreeBattle.BattlePanel.CONTENT.GUILD)
	{
		GameWorld.Boot();
		Run("send Title StartLogin");
		PlayerHost.Wait(10f);
		// Joining goes through the scout list. Without it the player has no guild, which
		// FreeBattleWithoutAGuildShowsTheEntryInstead relies on.
		if (join)
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
			Until(() => Active("GuildEntry/main"));
			Run("send GuildEntry OnClickPopupScoutSearch", "press GuildEntry/popupScoutList/grid/guildPrefab",
				"send GuildEntry/popupDetail onClickJoinBtn", "send GuildEntry/confirmDialog OnTapYes");
		}
		// The boot parameter chooses which panel free battles open on, and the Until below waits
		// for the matching one.
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.FreeBattle, new FreeBattle.BootParam(content));
		Until(() => Active(content == FreeBattle.BattlePanel.CONTENT.GUILD ? "FreeBattle/guild" : "FreeBattle/battalion"));
	}

	[Fact]
	public void FreeBattlePicksAGuildMemberAndTheirPartyForADuel()
	{
		OpenFree(true);
		var guild = PlayerHost.Find("FreeBattle/guild").GetComponent<FreeBattle.FreeBattleGuild>();
		var info = Field<FreeBattle.FreeBattleGuild.GuildInfo>(guild, "guildInfo");
		Assert.Equal(("Azure", "Azure Master"), (info.name.text, info.master.text));
		Run("send FreeBattle/guild OnPressSelect");
		// The guild's other members (its master, and players other tests brought in), the player left out.
		var members = PlayerHost.Find("FreeBattle/guild/selectMemberPopup").GetComponentsInChildren<FreeBattle.GuildMember>();
		// uid is compared as a string because playerData.uid is compared against
		// data.uid.ToString().
		Assert.DoesNotContain(members, m => m.data.uid.ToString() == MonoSingleton<DataManager>.instance.playerData.uid);
		var member = members.First(m => m.data.name == "Azure Master");
		member.OnPressButton();
		Until(() => Active("FreeBattle/guild/battlePanel"));
		var chgr = Field<object>(guild, "chgrInfo");
		Assert.Equal("Azure Master", Field<UILabel>(chgr, "name").text);
		Run("send FreeBattle/guild OnPressBattle");
		var sent = GameWorld.server.api.requests.Last(q => q.Key.Trim('/') == "freebattle/guild/battle").Value;
		// uid2 in the battle request must be the uid of the member that was pressed.
		Assert.Equal(member.data.uid.ToString(), sent["uid2"].ToString());
		Assert.Equal("1", sent["pid1"].ToString());
		// The duel plays in the battle scene.
		Assert.True(GameWorld.TapBattleEnding());
		// The battle scene's object is gone once the duel has ended and control has returned.
		Until(() => PlayerHost.Find("Battle") == null);
		// The free battle history (the home's "choice" button) lists it, and replays it.
		var scene = PlayerHost.Find("FreeBattle").GetComponent<FreeBattle.FreeBattle>();
		scene.SetContent(guild, FreeBattle.BattlePanel.CONTENT.CHOICEHISTORY, null);
		Until(() => Active("FreeBattle/choiceHistory"));
		// Rows with no data and spacer rows are left out, so only real history entries are
		// counted.
		var rows = PlayerHost.Find("FreeBattle/choiceHistory").GetComponentsInChildren<ColosseumHistoryItem>().Where(r => r.data != null && !r.data.spacer).ToList();
		Assert.Single(rows);
		Assert.Equal("Azure Master", rows[0].data.right.name);
		rows[0].OnPressButton();
		Until(() => PlayerHost.Find("Battle") != null);
		// Pressing the only row asks for a replay of entry "1" and reopens the battle scene.
		Assert.Equal("1", GameWorld.server.api.requests.Last(q => q.Key.Trim('/') == "freebattle/choice/history/replay").Value["no"].ToString());
	}

	[Fact]
	public void AGuildDuelWithAMemberWhoLeftShowsTheErrorAndHidesTheLoading()
	{
		OpenFree(true);
		Run("send FreeBattle/guild OnPressSelect");
		PlayerHost.Find("FreeBattle/guild/selectMemberPopup").GetComponentsInChildren<FreeBattle.GuildMember>().First(m => m.data.name == "Azure Master").OnPressButton();
		Until(() => Active("FreeBattle/guild/battlePanel"));
		// The server answers that the chosen member is gone.
		GameWorld.server.api.failOnce["freebattle/guild/battle"] = new KeyValuePair<int, Dictionary<string, object>>(0, new Dictionary<string, object> { { "status", 3 } });
		Run("send FreeBattle/guild OnPressBattle");
		PlayerHost.Wait(2f);
		// The fixed wait gives the error popup time to appear.
		Assert.True(Active("FreeBattle/guild/errorPopup"));
		Assert.Equal("BTL_USER_NOT_EXISTS", Text("FreeBattle/guild/errorPopup/msgLabel"));
		// The loading overlay must be hidden again after the failed call, or it would cover the
		// error.
		Assert.False(MonoSingleton<SceneManager>.instance.isLoadingActive);
	}

	[Fact]
	public void FreeBattleWithoutAGuildShowsTheEntryInstead()
	{
		OpenFree(false);
		Assert.True(Active("FreeBattle/guild/entryPanel"));
		Assert.False(Active("FreeBattle/guild/selectPanel"));
	}

	[Fact]
	public void FreeBattleBattalionFightsEachPlatoonAndShowsTheScore()
	{
		// As the battalion editor's return opens it.
		OpenFree(true, FreeBattle.BattlePanel.CONTENT.BATTALION);
		var battalion = PlayerHost.Find("FreeBattle/battalion").GetComponent<FreeBattle.FreeBattleBattalion>();
		// A bare GameObject named "battle" is passed in as the pressed button.
		battalion.OnPressButton(new GameObject("battle"));
		PlayerHost.Wait(2f);
		var entry = PlayerHost.Find("FreeBattle/battalion/selectPopup").GetComponent<FreeBattle.FreeBattleBattalionEntry>();
		Assert.True(entry.gameObject.activeSelf);
		entry.OnClickStart(new GameObject("exec"));
		// The label must also be non-empty, because the popup can be active before its score is
		// filled in.
		Until(() => Active("FreeBattle/battalion/resultPopup") && Text("FreeBattle/battalion/resultPopup/resultLabel") != "");
		var sent = GameWorld.server.api.requests.Last(q => q.Key.Trim('/') == "freebattle/battalion/battle").Value;
		Assert.Equal("1", sent["pgid"].ToString());
		// One platoon (the first party) against the guild master's: the score shows as wins/platoons.
		Assert.Equal("1/1", Text("FreeBattle/battalion/resultPopup/resultLabel"));
	}
}
