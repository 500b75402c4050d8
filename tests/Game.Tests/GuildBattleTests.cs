using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Guild battles and the link field: the jobs through their scenes, against the server stand-in.</summary>
[Collection("game")]
public class GuildBattleTests
{
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	readonly GameServer.Api api = GameWorld.server.api;
	int mark;

	/// <summary>The requests of URL sent since this test's login.</summary>
	List<Dictionary<string, object>> Sent(string url)
	{
		return api.requests.Skip(mark).Where(q => q.Key.TrimEnd('/') == url).Select(q => q.Value).ToList();
	}

	static string Label(string path) { return PlayerHost.Find(path).GetComponent<UILabel>().text; }

	static void Run(params string[] lines)
	{
		foreach (var l in lines)
		{
			var r = PlayerHost.Execute(l);
			Assert.False(r.StartsWith("error"), l + ": " + r);
			PlayerHost.Wait(1f);
		}
	}

	static void WaitFor(Func<bool> done, float seconds = 30f)
	{
		for (float t = 0; t < seconds && !done(); t += 0.5f) PlayerHost.Wait(0.5f);
	}

	/// <summary>Logs a new player in; with a guild name the player founds that guild (as guild entry's create does).</summary>
	GameServer.Account Login(string guild)
	{
		mark = api.requests.Count;
		GameWorld.Boot();
		PlayerHost.Execute("send Title StartLogin");
		PlayerHost.Wait(10f);
		var accounts = (Dictionary<string, GameServer.Account>)typeof(GameServer.Api).GetField("accounts", Any).GetValue(api);
		var me = accounts.Values.Where(a => a.session != null).OrderByDescending(a => a.uid).First();
		// The guilds of other players (as guild entry's search finds them), then the player's own.
		typeof(GameServer.Api).GetMethod("SeedGuilds", Any).Invoke(api, new object[] { me });
		if (guild != null) typeof(GameServer.Api).GetMethod("NewGuild", Any).Invoke(api, new object[] { me, guild, new int[4] });
		return me;
	}

	/// <summary>Opens the link field from My Page's link field button.</summary>
	static void OpenLinkField()
	{
		Run("send MyPage/main OnClickEntryButton");
		WaitFor(() => PlayerHost.Find("GuildLinkField/main")?.activeInHierarchy ?? false);
		Assert.True(PlayerHost.Find("GuildLinkField/main")?.activeInHierarchy ?? false, string.Join(",", GameWorld.server.api.requests.Select(q => q.Key)));
	}

	/// <summary>A guild master enters the link field: the entry button enters the guild, and once the short break is over
	/// the same button opens the field's 25 cells.</summary>
	Transform EnterField(GameServer.Account me)
	{
		OpenLinkField();
		Assert.Equal("LF_MSG_ENTRY_MASTER_ONLY", Label("GuildLinkField/firstView/otherDescLabel"));
		Run("send GuildLinkField OnEntryButton");
		Assert.True(me.lfEntried);
		WaitFor(() => Sent("linkfield/entry").Count > 0, 20f);
		PlayerHost.Wait(2f);
		Run("send GuildLinkField OnEntryButton");
		var grid = PlayerHost.Find("GuildLinkField/mainView/mainField/gridItemTable").transform;
		WaitFor(() => grid.childCount == 25);
		Assert.Equal(25, grid.childCount);
		return grid;
	}

	[Fact]
	public void LinkFieldBattleOnACellShowsItsPoints()
	{
		var me = Login("Dawn");
		var grid = EnterField(me);
		Assert.Equal("3", Label("GuildLinkField/mainView/ticketNumLabel"));
		// Cell 7: its confirm view, then the battle with the party chosen there.
		grid.GetChild(6).gameObject.SendMessage("OnTapThis");
		Run("send GuildLinkField/mainView/battleConfirmView OnClickDone");
		WaitFor(() => PlayerHost.Find("Battle") != null);
		Assert.Equal(1, me.lfSts[6]);
		Assert.Equal(2, me.lfTickets);
		// The battle's end (the battle loader's finish, wired in the scene file) shows the result.
		Run("send GuildLinkField/mainView OnFinishBattle");
		Assert.Equal("7", Label("GuildLinkField/mainView/battleResultView/attackNumberLabel"));
		Assert.Equal("100", Label("GuildLinkField/mainView/battleResultView/myGuildTotalPtLabel"));
		Run("send GuildLinkField/mainView/battleResultView OnClickReturn");
		WaitFor(() => Label("GuildLinkField/mainView/ticketNumLabel") == "2");
		Assert.Equal("2", Label("GuildLinkField/mainView/ticketNumLabel"));
	}

	[Fact]
	public void LinkFieldHistoryShowsAPastField()
	{
		var me = Login("Eve");
		me.lfField = 3;
		EnterField(me);
		// Fields 1 and 2 are past: the history's row holds their buttons, each named by its field.
		var row = PlayerHost.Find("GuildLinkField/mainView/historyListView").GetComponentsInChildren<LinkFieldHistoryButtonsPrefab>(true).Single();
		row.OnTapThisPrefab(new GameObject("2"));
		PlayerHost.Wait(2f);
		Assert.Equal("2", Sent("linkfield/grid").Single()["sfield"].ToString());
		Assert.True(PlayerHost.Find("GuildLinkField/mainView/historyListView/reloadButtonGroup").activeSelf);
	}

	[Fact]
	public void LinkFieldMemberSettingIsTheMastersOnly()
	{
		Login("Iris");
		OpenLinkField();
		Run("send GuildLinkField/firstView OnTapMemberSettingButton", "send GuildLinkField/firstView/memberSettingview OnTapMemberSettingButton",
			"send GuildLinkField/firstView/memberSettingview OnTapDecisionButton");
		Assert.Single(Sent("linkfield/member/setting"));
		Assert.Equal("LF_SUCCESSED_REGISTER", Alert.cautionDesc);
		// A member who is not the master: the server refuses the setting.
		var me = Login(null);
		var guilds = (System.Collections.IDictionary)typeof(GameServer.Api).GetField("guilds", Any).GetValue(api);
		typeof(GameServer.Api).GetMethod("Join", Any).Invoke(api, new object[] { me, guilds.Values.Cast<object>().First() });
		OpenLinkField();
		Run("send GuildLinkField/firstView OnTapMemberSettingButton", "send GuildLinkField/firstView/memberSettingview OnTapMemberSettingButton",
			"send GuildLinkField/firstView/memberSettingview OnTapDecisionButton");
		Assert.Equal("LF_CANT_SETTING_AUTH", Alert.cautionDesc);
	}

	[Fact]
	public void LinkFieldRefusesABattleWithoutTickets()
	{
		var me = Login("Dusk");
		me.lfTickets = 0;
		var grid = EnterField(me);
		grid.GetChild(0).gameObject.SendMessage("OnTapThis");
		PlayerHost.Wait(2f);
		Assert.Equal("LF_CANT_ATTACK_NO_COUNT", Alert.cautionDesc);
		Assert.Empty(Sent("linkfield/battle"));
	}

	[Fact]
	public void LinkFieldWithoutGuildCannotBeEntered()
	{
		Login(null);
		OpenLinkField();
		Assert.Equal("LF_MSG_GUILD_NONE", Label("GuildLinkField/firstView/otherDescLabel"));
		Assert.False(PlayerHost.Find("GuildLinkField/firstView/entryButton").GetComponent<Commons.LongTap>()?.isEnabled ?? true);
	}

	[Fact]
	public void LinkFieldResultsListTheRoundAndItsRanking()
	{
		var me = Login("Noon");
		me.lfPoint = 250;
		OpenLinkField();
		Run("send GuildLinkField/firstView OnTapResultButton");
		var row = PlayerHost.Find("GuildLinkField/firstView/resultView").GetComponentsInChildren<LinkField.LinkFieldResultPrefab>().FirstOrDefault();
		Assert.NotNull(row);
		Assert.Equal("250pt", row.GetComponentsInChildren<UILabel>().First(l => l.name == "myGuildPtLabel").text);
		row.gameObject.SendMessage("OnTapToShowMVP");
		PlayerHost.Wait(2f);
		Assert.Equal("1", Sent("linkfield/result/ranking").Single()["round"].ToString());
	}

	/// <summary>Opens the guild battle (no menu of this version opens it: SceneManager as a scene's change would); the
	/// loader's finish is wired to OnLoadAsset in the scene file.</summary>
	static GameObject OpenGuildBattle()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildBattle, null);
		WaitFor(() => PlayerHost.Find("GuildBattle") != null, 5f);
		PlayerHost.Wait(2f);
		return PlayerHost.Find("GuildBattle");
	}

	[Fact]
	public void GuildBattleAgainstARivalGuildScoresPoints()
	{
		var me = Login("Dawn");
		OpenGuildBattle();
		Run("send GuildBattle OnLoadAsset");
		Assert.Equal("Dawn", Label("GuildBattle/0/nameLabel"));
		Assert.Equal("Crimson", Label("GuildBattle/1/nameLabel"));
		// The rival's slot: its confirm popup, then the party select, then the battle.
		Run("click GuildBattle/1");
		Assert.Equal("Crimson", Label("GuildBattle/confirmPopup/guildName"));
		Run("send GuildBattle/confirmPopup OnPressButton battle", "send GuildBattle/selectPopup OnLoadAsset");
		Assert.Equal("GLD_BATTLE_START", Label("GuildBattle/selectPopup/buttonLabel"));
		Run("send GuildBattle/selectPopup OnPressButton battle");
		WaitFor(() => PlayerHost.Find("Battle") != null, 10f);
		Assert.Equal("1", Sent("guildbattle/battle").Single()["pid"].ToString());
		Assert.Equal(1, me.gbWins);
		Assert.True(me.gbCool.ContainsKey(1));
		// The battle's end (its ending tapped) shows the result.
		Assert.False(PlayerHost.Find("GuildBattle/resultPopup").activeSelf);
		Assert.True(GameWorld.TapBattleEnding());
		WaitFor(() => PlayerHost.Find("GuildBattle/resultPopup").activeSelf);
		Assert.True(PlayerHost.Find("GuildBattle/resultPopup").activeSelf);
		// Closing it polls the standings at once: the points won fly from the rival to the player's guild.
		Run("send GuildBattle/resultPopup OnPressButton close");
		Assert.Equal("100pt", Label("GuildBattle/0/pointLabel"));
		// Once the server says the battle is over, the finish screen shows the points it kept.
		api.failOnce["guildbattle/item"] = new KeyValuePair<int, Dictionary<string, object>>(0, new Dictionary<string, object> { { "rcode", 2 } });
		Run("send GuildBattle OnPressButton item");
		WaitFor(() => PlayerHost.Find("GuildBattleFinish") != null, 10f);
		Run("send GuildBattleFinish OnLoadAsset");
		Assert.Equal("100pt", Label("GuildBattleFinish/scoreLabel"));
	}

	GameServer.GbGuild Gb(long gid) { return (GameServer.GbGuild)typeof(GameServer.Api).GetMethod("Gb", Any).Invoke(api, new object[] { gid }); }

	[Fact]
	public void GuildBattleChainTurnsTheSlotAndGivesItsBonus()
	{
		var me = Login("Gale");
		var root = OpenGuildBattle();
		Run("send GuildBattle OnLoadAsset", "click GuildBattle/2");
		root.GetComponentInChildren<GuildBattle.GuildBattleConfirm>(true).OnPressButton(new GameObject("chain"));
		PlayerHost.Wait(2f);
		Run("send GuildBattle/selectPopup OnLoadAsset");
		Assert.Equal("GLD_DO_CHAIN", Label("GuildBattle/selectPopup/buttonLabel"));
		root.GetComponentInChildren<GuildBattle.GuildBattleSelect>(true).OnPressButton(new GameObject("battle"));
		PlayerHost.Wait(2f);
		long gid = long.Parse(Sent("guildbattle/chain").Single()["gid"].ToString());
		Assert.Equal("Azure", root.GetComponentsInChildren<GuildBattle.GuildIcon>().First(i => i.gid == gid).name);
		Assert.Equal(1, Gb(gid).chain);
		Run("send GuildBattle/chainPopup OnLoadAsset");
		Assert.Equal("CMN_NO_NAME_COUNT_FORMAT 10", Label("GuildBattle/chainPopup/bonusPopup/numLabel"));
	}

	[Fact]
	public void GuildBattleMiracleNeedsTheMpAndStartsForTheMaster()
	{
		var me = Login("Haze");
		var root = OpenGuildBattle();
		Run("send GuildBattle OnLoadAsset", "click GuildBattle/0", "send GuildBattle/deailPopup OnPressSelect");
		var rows = PlayerHost.Find("GuildBattle/deailPopup/miraclePopup/scrollView").GetComponentsInChildren<GuildBattle.MiracleItem>();
		Assert.Equal(2, rows.Length);
		// Rally costs 2000 of each attribute and the guild holds 1000 of the third: it can't be used.
		rows[1].SendMessage("OnClick");
		Assert.True(PlayerHost.Find("GuildBattle/deailPopup/miraclePopup/usePopup/disablePanel").activeSelf);
		Assert.Equal("GLD_MIRACLE_MP", Label("GuildBattle/deailPopup/miraclePopup/usePopup/pointLabel"));
		rows[0].SendMessage("OnClick");
		Assert.Equal("GLD_MIRACLE_CONFIRM", Label("GuildBattle/deailPopup/miraclePopup/usePopup/execLabel"));
		root.GetComponentInChildren<GuildBattle.GuildBattleUseMiracle>(true).OnClose(new GameObject("yes"));
		PlayerHost.Wait(2f);
		Assert.Equal("1", Sent("guildbattle/effect/start").Single()["efid"].ToString());
		Assert.Equal(1, Gb(me.gid).efid);
		Assert.Equal(2000, Gb(me.gid).mps[1]);
	}

	[Fact]
	public void GuildBattleWithoutGuildEndsOnTheFinishScreen()
	{
		Login(null);
		OpenGuildBattle();
		WaitFor(() => PlayerHost.Find("GuildBattleFinish") != null, 10f);
		Assert.Equal("1", Sent("guildbattle/entry").Count.ToString());
		Run("send GuildBattleFinish OnLoadAsset");
		Assert.Equal("0pt", Label("GuildBattleFinish/scoreLabel"));
		Assert.Equal("common_text_5", PlayerHost.Find("GuildBattleFinish/rankSprite").GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void MiracleNeedsEveryAttributesMp()
	{
		EngineHost.ResetAll();
		var item = new GameObject("miracle").AddComponent<GuildBattle.MiracleItem>();
		SceneBuilder.Fill(item);
		item.mps = new Dictionary<int, long> { { 1, 500 }, { 2, 100 } };
		item.data = new GuildBattle.EffectInfo(new Dictionary<string, object> { { "efid", 2 }, { "name", "Rally" },
			{ "mps", new object[] { new Dictionary<string, object> { { "attr", 1 }, { "mp", 120 } }, new Dictionary<string, object> { { "attr", 2 }, { "mp", 200 } } } } });
		Assert.True(item.disable);
		item.mps[2] = 200;
		Assert.False(item.disable);
		Assert.Equal("Rally", item.GetComponentsInChildren<UILabel>(true).First(l => l.name == "nameLabel").text);
	}
}
