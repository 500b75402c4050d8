using static GameWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Colosseum, rate battles, rankings: the rules the colosseum's jobs rest on.</summary>
[Collection("Engine")]
public class ColosseumTests
{
	/// <summary>A component as its prefab holds it, filled by the scene builder.</summary>
	static T Make<T>() where T : Component
	{
		EngineHost.ResetAll();
		var c = new GameObject(typeof(T).Name).AddComponent<T>();
		Player.SceneBuilder.Fill(c);
		return c;
	}

	[Fact]
	public void BattleConfirmCountsBattlesUpToTicketsAndEnergy()
	{
		var popup = Make<ColosseumBattleConfirm>();
		object answer = null;
		popup.Show(true, 1, 1, 2, "use tickets", r => answer = r);
		for (int i = 0; i < 5; i++) popup.OnClickPlus();
		Assert.Equal(3, popup.useTotal);
		popup.OnClickMinus();
		popup.OnClickYes();
		Assert.Equal("yes", answer);
		Assert.Equal(2, popup.useTotal);
		Assert.False(popup.gameObject.activeSelf);
	}

	[Fact]
	public void BattleConfirmRefusesWithoutTicket()
	{
		var popup = Make<ColosseumBattleConfirm>();
		object answer = null;
		popup.Show(false, 1, 0, null, r => answer = r);
		popup.OnClickYes();
		Assert.Null(answer);
		Assert.True(popup.gameObject.activeSelf);
		popup.OnClickNo();
		Assert.Equal("no", answer);
	}

	[Fact]
	public void PagerPopupClosesWithTheChosenPage()
	{
		var pager = Make<CommonPagerPopup>();
		object chosen = "none";
		pager.Show(new List<string> { "1-100", "101-200" }, r => chosen = r);
		pager.Select("301-400");
		Assert.Equal("none", chosen);
		pager.Select("101-200");
		Assert.Equal("101-200", chosen);
	}
}

/// <summary>The colosseum as the program opens it (My Page's rookie ranking block), its battle, result and tickets.</summary>
[Collection("game")]
public class ColosseumSceneTests
{
	static string Text(string path)
	{
		var go = Player.PlayerHost.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	static void OpenColosseum()
	{
		Assert.NotNull(GameWorld.server);
		GameWorld.Boot();
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send Title StartLogin");
		Player.PlayerHost.Wait(10f);
		Player.PlayerHost.Execute("send MyPage/_subHeader/rookieRankingMenu OnClickColosseum");
		Assert.True(WaitFor("Colosseum/main", 5f));
		Player.PlayerHost.Wait(1f);
	}

	[Fact]
	public void RandomEntryFightsShowsTheResultAndUsesATicket()
	{
		OpenColosseum();
		Assert.Equal("3", Text("Colosseum/ticketInfo/_ticket_count"));
		Player.PlayerHost.Execute("send Colosseum OnClickRandomEntry");
		Assert.True(TapBattleEnding());
		Assert.True(WaitFor("ColosseumResult", 20f));
		Player.PlayerHost.Wait(1f);
		Assert.Equal("Rival A", Text("ColosseumResult/mainView/enemyInfo/userName"));
		Assert.Equal("30pt", Text("ColosseumResult/mainView/currentPoint"));
		Player.PlayerHost.Execute("send ColosseumResult OnResultDone");
		Assert.True(WaitFor("Colosseum/main", 5f));
		Player.PlayerHost.Wait(1f);
		Assert.Equal("2", Text("Colosseum/ticketInfo/_ticket_count"));
		Assert.Equal("30/100", Text("Colosseum/classInfo/pointLabel"));
		// The record keeps the win; its popup shows from its button.
		Assert.False(Player.PlayerHost.Find("Colosseum/recordPopup").activeSelf);
		Player.PlayerHost.Execute("send Colosseum OnClickRecord");
		Player.PlayerHost.Wait(1f);
		Assert.True(Player.PlayerHost.Find("Colosseum/recordPopup").activeInHierarchy);
		Assert.Equal("1", Text("Colosseum/recordPopup/winCount"));
	}

	/// <summary>A colosseum fight's opening shows the player's side as the server's battle names it: her name and her party's power.</summary>
	[Fact]
	public void FightOpeningShowsThePlayersNameAndPartyPower()
	{
		OpenColosseum();
		GameWorld.Me().name = "Hana";
		Player.PlayerHost.Execute("send Colosseum OnClickRandomEntry");
		Assert.True(WaitFor("BattleMulti/battleLoader/opening", 10f));
		Assert.Equal("Hana", Text("BattleMulti/battleLoader/opening/userName#1"));
		Assert.Equal("CMN_POWER " + PartyTests.Parties().Get(0).bpt, Text("BattleMulti/battleLoader/opening/userPower#1"));
		Assert.Equal("Rival A", Text("BattleMulti/battleLoader/opening/userName#2"));
	}

	[Fact]
	public void TicketsAreBoughtUntilTheCoinsRunOutThenTheShopIsOffered()
	{
		OpenColosseum();
		Assert.False(Player.PlayerHost.Find("Colosseum/buyConfirmPopup").activeSelf);
		Player.PlayerHost.Execute("send Colosseum ShowBuyConfirmPopup");
		Assert.True(Player.PlayerHost.Find("Colosseum/buyConfirmPopup").activeSelf);
		// 100 coins buy 20 tickets at 5 each.
		for (int i = 0; i < 20; i++)
		{
			Player.PlayerHost.Execute("send Colosseum OnClickBuyTicket");
			Player.PlayerHost.Wait(0.2f);
		}
		Assert.Equal("23", Text("Colosseum/ticketInfo/_ticket_count"));
		Assert.Equal(string.Empty, Text("ApplicationManager/gotoShopPopup/descLabel"));
		Player.PlayerHost.Execute("send Colosseum OnClickBuyTicket");
		Player.PlayerHost.Wait(0.5f);
		Assert.Equal("23", Text("Colosseum/ticketInfo/_ticket_count"));
		Assert.Equal("SHOP_NOT_ENOUGH_COIN", Text("ApplicationManager/gotoShopPopup/descLabel"));
		Assert.False(Player.PlayerHost.Find("Colosseum/buyConfirmPopup").activeSelf);
	}

	[Fact]
	public void SelectedOpponentIsFoughtAndALossGivesFewPoints()
	{
		OpenColosseum();
		Player.PlayerHost.Execute("send Colosseum OnClickSelectEntry");
		Assert.True(WaitFor("BattleMulti/entrySelect", 5f));
		Player.PlayerHost.Wait(1f);
		var select = Player.PlayerHost.Find("BattleMulti/entrySelect").GetComponent<ColosseumEntrySelect>();
		var rival = select.GetComponentsInChildren<ColosseumEntryVSUser>().First(u => u.Data != null && u.Data.name == "Rival C");
		select.OnSelectUser(rival);
		select.OnClickStart();
		Player.PlayerHost.Execute("send BattleMulti/entrySelect/confirmPopup OnClickYes");
		Assert.True(TapBattleEnding());
		Assert.True(WaitFor("ColosseumResult", 20f));
		Player.PlayerHost.Wait(1f);
		Assert.Equal("Rival C", Text("ColosseumResult/mainView/enemyInfo/userName"));
		Assert.Equal("5pt", Text("ColosseumResult/mainView/currentPoint"));
		var battle = GameWorld.server.api.requests.Last(r => r.Key.StartsWith("colosseum/battle"));
		Assert.Equal(rival.Data.uid.ToString(), battle.Value["uid"].ToString());
	}

	[Fact]
	public void ReplayedBattleIsKeptAsAFavouriteAndDeletedFromTheProfile()
	{
		OpenColosseum();
		Player.PlayerHost.Execute("send Colosseum OnClickRandomEntry");
		Assert.True(TapBattleEnding());
		Assert.True(WaitFor("ColosseumResult", 20f));
		Player.PlayerHost.Execute("send ColosseumResult OnResultDone");
		Assert.True(WaitFor("Colosseum/main", 5f));
		Player.PlayerHost.Wait(1f);
		// The history list: its item replays the battle, then the favourite popup keeps it.
		Player.PlayerHost.Execute("send Colosseum OnPressHistory");
		Player.PlayerHost.Wait(1f);
		var colosseum = Player.PlayerHost.Find("Colosseum");
		var item = colosseum.GetComponentsInChildren<ColosseumHistoryItem>().First(i => i.data != null && !i.data.spacer);
		var record = colosseum.GetComponentInChildren<ColosseumPopupFavoriteBattleRecord>(true);
		Assert.False(record.gameObject.activeSelf);
		item.OnPressButton();
		Assert.True(TapBattleEnding());
		var shown = typeof(ColosseumPopupFavoriteBattleRecord).GetField("item", BindingFlags.Instance | BindingFlags.NonPublic);
		for (int i = 0; i < 40 && shown.GetValue(record) == null; i++) Player.PlayerHost.Wait(0.5f);
		Assert.Same(item, shown.GetValue(record));
		// The popup shows its record prompt only; its result (with the success message) after the record.
		Assert.True(Player.PlayerHost.Find("Colosseum/battleList/favoritePopup/recordConfrim").activeInHierarchy);
		Assert.False(Player.PlayerHost.Find("Colosseum/battleList/favoritePopup/result").activeSelf);
		record.OnClickPublicRecord();
		Player.PlayerHost.Wait(1f);
		Assert.True(Player.PlayerHost.Find("Colosseum/battleList/favoritePopup/result/resultSuccess").activeInHierarchy);
		Assert.False(Player.PlayerHost.Find("Colosseum/battleList/favoritePopup/result/resultFailuerDupulicated").activeSelf);
		// The player's profile lists it in its favourite battles; deleting empties the slot.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile);
		Assert.True(WaitFor("CharacterProfile", 5f));
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send CharacterProfile OnLoadAsset");
		Player.PlayerHost.Execute("send CharacterProfile OnPressFavoriteBattle");
		Assert.True(WaitFor("PopupFavoriteBattle", 5f));
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send PopupFavoriteBattle OnLoadAsset");
		var slot = Player.PlayerHost.Find("PopupFavoriteBattle/battles#1").GetComponent<FavoriteBattle>();
		Assert.Equal(1, slot.data.register_flg);
		Assert.Equal(item.data.no, slot.data.no);
		Assert.Equal(0, Player.PlayerHost.Find("PopupFavoriteBattle/battles#2").GetComponent<FavoriteBattle>().data.register_flg);
		// Its replay plays the battle; its delete empties the slot.
		Player.PlayerHost.Execute("send PopupFavoriteBattle/battles#1 OnTapReplayButton");
		Assert.True(TapBattleEnding());
		Assert.Equal(item.data.no.ToString(), GameWorld.server.api.requests.Last(r => r.Key.StartsWith("colosseum/favorite/replay")).Value["no"].ToString());
		Player.PlayerHost.Execute("send PopupFavoriteBattle/battles#1 OnTapDelete");
		Player.PlayerHost.Execute("send PopupFavoriteBattle OnDeleteExecute");
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send PopupFavoriteBattle OnLoadAsset");
		Assert.Equal(0, slot.data.register_flg);
		Assert.True(slot.notData.activeSelf);
	}
}

/// <summary>Rankings and rate battles, as the program opens them.</summary>
[Collection("game")]
public class RankingAndRateBattleTests
{
	static string Text(string path)
	{
		var go = Player.PlayerHost.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	static List<string> Names(GameObject root)
	{
		return root.GetComponentsInChildren<Ranking.RankingRankerUserPrefab>().Where(r => r.data != null).Select(r => r.data.uname).ToList();
	}

	/// <summary>My Page's menu button "Ranking" opens the ranking dialog (a RankingTop): the colosseum's rankers, from the server's ranking.</summary>
	[Fact]
	public void RankingListsTheColosseumRankers()
	{
		GameWorld.Login();
		Player.PlayerHost.Execute("send MyPage OnPressMenu Ranking");
		Player.PlayerHost.Wait(2f);
		Player.PlayerHost.Execute("send Ranking/mainPanel OnLoadAsset");
		Player.PlayerHost.Wait(1f);
		Assert.Equal(new[] { "Rival C", "Rival B", "Rival A" }, Enumerable.Range(1, 3).Select(i => Text("Ranking/mainPanel/colosseumList/monthlyRankerList#" + i + "/nameLabel")));
		Assert.Equal("80", Text("Ranking/mainPanel/colosseumList/monthlyRankerList#1/pointLabel"));
	}

	/// <summary>My Page's rookie ranking block opens the rookie ranking (this week's, weekday 0); the screens after it still get
	/// their answers.</summary>
	[Fact]
	public void RookieRankingFromMyPageListsTheRookiesOfTheWeek()
	{
		GameWorld.Login();
		Assert.StartsWith("sent", Player.PlayerHost.Execute("send MyPage/_subHeader/rookieRankingMenu OnClickRanking"));
		Player.PlayerHost.Wait(3f);
		var rookie = Player.PlayerHost.Find("RankingCommon/detailPanel");
		var detail = rookie.GetComponent<Ranking.CommonRankingDetail>();
		Assert.True(((GameObject)Get(Get(detail, "rookieView"), "root")).activeSelf);
		Assert.False(((GameObject)Get(Get(detail, "colosseumView"), "root")).activeSelf);
		Assert.Equal(new[] { "Rival C", "Rival B", "Rival A", string.Empty }, Names(rookie));
		Assert.Equal("4CMN_RANK_UNIT", Text("RankingCommon/detailPanel/rankLabel"));
		var sent = GameWorld.server.api.requests.Last(r => r.Key.StartsWith("ranking/category/detail")).Value;
		Assert.Equal("0", sent["weekday"].ToString());
		Assert.Equal(((int)Ranking.RANKCATEGORY.ROOKIE).ToString(), sent["category"].ToString());
		Player.PlayerHost.Execute("send MyPage/_subHeader/rookieRankingMenu OnClickColosseum");
		Assert.True(WaitFor("Colosseum/main", 5f));
	}

	/// <summary>The arena's ranking (its panel shown once loaded): the weekly tab asks for that term and lists its rankers under
	/// this month; Close removes the ranking and leaves the arena.</summary>
	[Fact]
	public void ColosseumRankingWeeklyTabListsItsRankersAndCloseReturnsToTheArena()
	{
		GameWorld.Login();
		Player.PlayerHost.Execute("send MyPage/_subHeader/rookieRankingMenu OnClickColosseum");
		Assert.True(WaitFor("Colosseum/main", 10f));
		Player.PlayerHost.Execute("send Colosseum OnClickRanking");
		Assert.True(WaitFor("RankingCommon/detailPanel", 5f));
		const string tab = "RankingCommon/detailPanel/root/1";
		Player.PlayerHost.Execute("click " + tab);
		Player.PlayerHost.Execute("send RankingCommon/detailPanel OnValueChange " + tab);
		Player.PlayerHost.Wait(2f);
		var sent = GameWorld.server.api.requests.Last(r => r.Key.StartsWith("ranking/category/detail")).Value;
		Assert.Equal(((int)Ranking.TERMTYPE.WEEKLY).ToString(), sent["term"].ToString());
		Assert.Equal(new[] { "Rival C", "Rival B", "Rival A", string.Empty }, Names(Player.PlayerHost.Find("RankingCommon/detailPanel")));
		Assert.Equal("CMN_YEAR_MONTH_FORMAT " + DateTime.Now.Year + " " + DateTime.Now.Month, Text("RankingCommon/detailPanel/pagerLabel"));
		// The month pager shows from its button alone and lists the terms.
		Assert.False(Player.PlayerHost.Find("RankingCommon/detailPanel/pagerPopup").activeSelf);
		Player.PlayerHost.Execute("send RankingCommon/detailPanel OnPressPager");
		Assert.Equal(Text("RankingCommon/detailPanel/pagerLabel"), Text("RankingCommon/detailPanel/pagerPopup/grid/0"));
		Player.PlayerHost.Execute("send RankingCommon/detailPanel Close");
		Player.PlayerHost.Wait(1f);
		Assert.Null(Player.PlayerHost.Find("RankingCommon"));
		Assert.True(Player.PlayerHost.Find("Colosseum/main").activeInHierarchy);
	}

	/// <summary>An event's ranking inside the guild (as the guild's event list opens it): the guild's one member, the player.</summary>
	[Fact]
	public void GuildEventRankingListsTheGuildsMembers()
	{
		var me = GameWorld.Login();
		// The guilds of other players first (as guild entry's search finds them), then the player's own.
		typeof(GameServer.Api).GetMethod("SeedGuilds", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(server.api, new object[] { me });
		typeof(GameServer.Api).GetMethod("NewGuild", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(server.api, new object[] { me, "Dawn", new int[4] });
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, Ranking.CommonRanking.CreateGuildInsideRankingParam("1"));
		Player.PlayerHost.Wait(2f);
		Player.PlayerHost.Execute("send RankingCommon/guildInsidePanel OnLoadAsset");
		Player.PlayerHost.Wait(1f);
		Assert.Equal("1", GameWorld.server.api.requests.Last(r => r.Key.StartsWith("ranking/guild/inside")).Value["evid"].ToString());
		Assert.Equal("1CMN_RANK_UNIT", Text("RankingCommon/guildInsidePanel/rankLabel"));
		Assert.Equal("0", Text("RankingCommon/guildInsidePanel/pointLabel"));
		Assert.Equal(string.Empty, Text("RankingCommon/guildInsidePanel/errorPopMsg"));
	}

	/// <summary>The rate battle from the footer's battle menu (BattleTop): its home with the player's rate and the top players.</summary>
	static RateBattle.RateBattle OpenRateBattle()
	{
		GameWorld.Login();
		foreach (var line in new[] { "send SceneManager ShowFooter true", "send SceneManager/footer OnPressBattle", "send BattleTop OnClickRateBattle",
			"send RateBattle OnLoadAsset", "send RateBattle/home OnLoadAsset" })
		{
			Assert.StartsWith("sent", Player.PlayerHost.Execute(line));
			Player.PlayerHost.Wait(2f);
		}
		return Player.PlayerHost.Find("RateBattle").GetComponent<RateBattle.RateBattle>();
	}

	/// <summary>The home's records and rewards popups; matching pairs the player with the waiting player of the nearest rate.</summary>
	[Fact]
	public void RateBattleShowsRecordsRewardsAndMatchesTheNearestRate()
	{
		var battle = OpenRateBattle();
		Assert.Equal("1500", Text("RateBattle/home/rateLabel"));
		Assert.Equal("Season 1", Text("RateBattle/home/infoLabel"));
		Assert.Equal(new[] { "Rival A", "Rival B", "Rival C" }, Enumerable.Range(1, 3).Select(i => Text("RateBattle/home/users#" + i + "/nameLabel")));
		Player.PlayerHost.Execute("send RateBattle/home OnPressButton detail");
		Player.PlayerHost.Wait(1f);
		Assert.Equal("0", Text("RateBattle/home/recordPopup/battleLabel"));
		Assert.Equal("--", Text("RateBattle/home/recordPopup/winRateLabel"));
		Player.PlayerHost.Execute("send RateBattle/home OnPressButton reward");
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send RateBattle/home/rewardPopup OnLoadAsset");
		Assert.Equal("Rewards are given at the end of the season.", Text("RateBattle/home/rewardPopup/infoLabel"));
		Assert.Contains(Player.PlayerHost.Find("RateBattle/home/rewardPopup").GetComponentsInChildren<UILabel>(), l => l.text == "Item 1 x1");
		Player.PlayerHost.Execute("send RateBattle/home OnPressButton matching");
		Player.PlayerHost.Wait(1f);
		Assert.Equal(RateBattle.RCODE.NONE, battle.battleStatus.rcode);
		Assert.Equal(RateBattle.ROOMSTATUS.WAITREADY, battle.battleStatus.status.roomsts);
		Assert.Equal("Rival A", battle.battleStatus.status.vsdata.uname);
	}

	/// <summary>
	/// After a match src opens the rate battle room panel (SetContent(ROOM)), which src does not have: the home stays. The next
	/// matching finds the room settled (RCODE.RESULT): its error popup, then rate/result's result popup (opponent, rate change, new
	/// rate); the history lists the battle and its replay plays it in the battle scene.
	/// </summary>
	[Fact]
	public void RateBattleMatchIsSettledShownAndReplayedFromTheHistory()
	{
		var battle = OpenRateBattle();
		Player.PlayerHost.Execute("send RateBattle/home OnPressButton matching");
		Player.PlayerHost.Wait(1f);
		Assert.Equal(RateBattle.ROOMSTATUS.WAITREADY, battle.battleStatus.status.roomsts);
		Assert.True(Player.PlayerHost.Find("RateBattle/home").activeSelf);
		Player.PlayerHost.Execute("send RateBattle/home OnPressButton matching");
		Player.PlayerHost.Wait(1f);
		Assert.Equal(RateBattle.RCODE.RESULT, battle.battleStatus.rcode);
		Assert.Equal("The result of your last battle is in.", Text("RateBattle/home/errorPopup/msgLabel"));
		Player.PlayerHost.Execute("send RateBattle/home/errorPopup Close ok");
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send RateBattle/home/resultPopup OnLoadAsset");
		Assert.True(battle.battleResult.result.win);
		Assert.Equal("Rival A", Text("RateBattle/home/resultPopup/vsName"));
		Assert.Equal("[0000bb]+20[-]", Text("RateBattle/home/resultPopup/rateLabel"));
		Assert.Equal("1520", Text("RateBattle/home/resultPopup/nowRateLabel"));
		Player.PlayerHost.Execute("send RateBattle/home/resultPopup OnPressButton ok");
		// The history: the battle, replayed through the rate battle's player (the scene file wires its loader's onFinish).
		Player.PlayerHost.Execute("send RateBattle/home OnPressButton history");
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send RateBattle/history OnLoadAsset");
		Player.PlayerHost.Wait(1f);
		var item = Player.PlayerHost.Find("RateBattle/history").GetComponentsInChildren<RateBattle.RateBattleHistoryItem>().First(i => i.data != null && !i.data.spacer);
		Assert.Equal("Rival A", item.data.right.name);
		Assert.Equal(1, item.data.win);
		item.OnPressButton();
		Player.PlayerHost.Wait(1f);
		Assert.Equal("1", GameWorld.server.api.requests.Last(r => r.Key.StartsWith("rate/replay")).Value["no"].ToString());
		Assert.NotNull(Player.PlayerHost.Find("Battle"));
	}
}
