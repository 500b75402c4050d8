using static GameWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Area 14 (colosseum, rate battles, rankings): the rules the colosseum's jobs rest on.</summary>
[Collection("Engine")]
public class Area14Tests
{
	/// <summary>A component as a prefab holds it: its null serialized Component/GameObject fields get child objects.</summary>
	static T Make<T>() where T : Component
	{
		EngineHost.ResetAll();
		var c = new GameObject(typeof(T).Name).AddComponent<T>();
		for (var t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.GetValue(c) != null) continue;
				var child = new GameObject(f.Name);
				child.transform.parent = c.transform;
				if (f.FieldType == typeof(GameObject)) f.SetValue(c, child);
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) f.SetValue(c, child.AddComponent(f.FieldType));
			}
		}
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
		var prefab = new GameObject("row");
		prefab.AddComponent<UILabel>();
		typeof(CommonPagerPopup).GetField("itemPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pager, prefab);
		object chosen = "none";
		pager.Show(new List<string> { "1-100", "101-200" }, r => chosen = r);
		pager.Select("301-400");
		Assert.Equal("none", chosen);
		pager.Select("101-200");
		Assert.Equal("101-200", chosen);
	}
}

/// <summary>Area 14: the colosseum as the program opens it (My Page's rookie ranking block), its battle, result and tickets.</summary>
[Collection("game")]
public class Area14SceneTests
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
		Assert.True(WaitFor("ColosseumResult", 20f));
		Player.PlayerHost.Wait(1f);
		Assert.Equal("Rival A", Text("ColosseumResult/mainView/enemyInfo/userName"));
		Assert.Equal("30pt", Text("ColosseumResult/mainView/currentPoint"));
		Player.PlayerHost.Execute("send ColosseumResult OnResultDone");
		Assert.True(WaitFor("Colosseum/main", 5f));
		Player.PlayerHost.Wait(1f);
		Assert.Equal("2", Text("Colosseum/ticketInfo/_ticket_count"));
		Assert.Equal("30/100", Text("Colosseum/classInfo/pointLabel"));
		// The record keeps the win.
		Player.PlayerHost.Execute("send Colosseum OnClickRecord");
		Player.PlayerHost.Wait(1f);
		Assert.True(Player.PlayerHost.Find("Colosseum/recordPopup").activeInHierarchy);
		Assert.Equal("1", Text("Colosseum/recordPopup/winCount"));
	}

	[Fact]
	public void TicketsAreBoughtUntilTheCoinsRunOutThenTheShopIsOffered()
	{
		OpenColosseum();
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
		Assert.True(WaitFor("ColosseumResult", 20f));
		Player.PlayerHost.Execute("send ColosseumResult OnResultDone");
		Assert.True(WaitFor("Colosseum/main", 5f));
		Player.PlayerHost.Wait(1f);
		// The history list: its item replays the battle, then the favourite popup keeps it.
		Player.PlayerHost.Execute("send Colosseum OnPressHistory");
		Player.PlayerHost.Wait(1f);
		var colosseum = Player.PlayerHost.Find("Colosseum");
		var item = colosseum.GetComponentsInChildren<ColosseumHistoryItem>().First(i => i.data != null && !i.data.spacer);
		item.OnPressButton();
		var record = colosseum.GetComponentInChildren<ColosseumPopupFavoriteBattleRecord>(true);
		var shown = typeof(ColosseumPopupFavoriteBattleRecord).GetField("item", BindingFlags.Instance | BindingFlags.NonPublic);
		for (int i = 0; i < 40 && shown.GetValue(record) == null; i++) Player.PlayerHost.Wait(0.5f);
		Assert.Same(item, shown.GetValue(record));
		record.OnClickPublicRecord();
		Player.PlayerHost.Wait(1f);
		// The player's profile lists it in its favourite battles; deleting empties the slot.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile);
		Assert.True(WaitFor("CharacterProfile", 5f));
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send CharacterProfile OnLoadAsset");
		Player.PlayerHost.Execute("send CharacterProfile OnPressFavoriteBattle");
		Assert.True(WaitFor("PopupFavoriteBattle", 5f));
		var popup = Player.PlayerHost.Find("PopupFavoriteBattle").GetComponent<PopupFavoriteBattle>();
		var slots = (List<FavoriteBattle>)typeof(PopupFavoriteBattle).GetField("battles", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup);
		for (int i = 0; i < 3; i++)
		{
			var fb = new GameObject(i.ToString()).AddComponent<FavoriteBattle>();
			fb.transform.parent = popup.transform;
			EngineHost.prefabFiller(fb);
			slots.Add(fb);
		}
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send PopupFavoriteBattle OnLoadAsset");
		Assert.Equal(1, slots[0].data.register_flg);
		Assert.Equal(item.data.no, slots[0].data.no);
		Assert.Equal(0, slots[1].data.register_flg);
		popup.OnReplayDelete(slots[0]);
		popup.OnDeleteExecute();
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send PopupFavoriteBattle OnLoadAsset");
		Assert.Equal(0, slots[0].data.register_flg);
		Assert.True(slots[0].notData.activeSelf);
	}
}

/// <summary>Area 14: rankings and rate battles, as the program opens them.</summary>
[Collection("game")]
public class Area14JobTests
{
	static T Child<T>(Component parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		var c = go.AddComponent<T>();
		Player.SceneBuilder.Fill(c);
		return c;
	}

	/// <summary>
	/// What the scene files hold and the builder can't know: Ranking's dialog is a RankingTop with its monthly rankers and
	/// an open button for the monthly ranking; RankingCommon's views have their term toggles (named 0..4) and scroll contents.
	/// </summary>
	static GameObject Layout(string name, GameObject root)
	{
		if (name == "Ranking")
		{
			var top = Child<Ranking.RankingTop>(root.transform, "top");
			var colosseum = (Ranking.RankingTopColosseumList)Get(top, "colosseumList");
			var list = (List<Ranking.RankingRankerUserPrefab>)Get(colosseum, "monthlyRankerList");
			for (int i = 0; i < 3; i++) list.Add(Child<Ranking.RankingRankerUserPrefab>(colosseum, "ranker" + i));
			var open = Child<Ranking.RankingOpenButton>(colosseum, "monthlyButton");
			Set(open, "show", Ranking.AddSceneParam.COLOSSEUM_MONTHLY);
			Set(root.GetComponents<MonoBehaviour>().First(m => m.GetType().FullName == "Ranking.Ranking"), "mainPanel", top);
		}
		if (name == "RankingCommon")
		{
			var detail = root.GetComponent<Ranking.CommonRanking>();
			var panel = (Ranking.CommonRankingDetail)Get(detail, "detailPanel");
			var insidePanel = Get(detail, "guildInsidePanel");
			var inside = (UIScrollView)Get(insidePanel, "scrollView");
			if (inside.GetComponent<UIScrollContent>() == null) inside.gameObject.AddComponent<UIScrollContent>();
			// Its term toggles 0..2 (month, total, this month).
			var infos = (System.Collections.IList)Get(insidePanel, "toggles");
			var infoType = infos.GetType().GetGenericArguments()[0];
			for (int i = 0; i < 3; i++)
			{
				var info = Activator.CreateInstance(infoType);
				var toggle = Child<UIToggle>((Component)insidePanel, i.ToString());
				Set(info, "toggle", toggle);
				Set(info, "back", Child<UISprite>(toggle, "back"));
				Set(info, "check", Child<UISprite>(toggle, "check"));
				infos.Add(info);
			}
			foreach (var view in new[] { "colosseumView", "rookieView" })
			{
				var v = Get(panel, view);
				var toggles = (List<UIToggle>)Get(v, "toggles");
				var scroll = (UIScrollView)Get(v, "scrollView");
				if (scroll.GetComponent<UIScrollContent>() == null) scroll.gameObject.AddComponent<UIScrollContent>();
				for (int i = 0; view == "colosseumView" && i < 5; i++) toggles.Add(Child<UIToggle>(((GameObject)Get(v, "root")).transform, i.ToString()));
			}
		}
		if (name == "RateBattle")
		{
			var battle = root.GetComponent<RateBattle.RateBattle>();
			var panels = (List<RateBattle.BattlePanel>)Get(battle, "panels");
			var home = Child<RateBattle.RateBattleHome>(root.transform, "home");
			var users = (List<RateBattle.RankItem>)Get(home, "users");
			for (int i = 0; i < 3; i++) users.Add(Child<RateBattle.RankItem>(home, "user" + i));
			var history = Child<RateBattle.RateBattleHistory>(root.transform, "history");
			history.content = RateBattle.BattlePanel.CONTENT.HISTORY;
			panels.Add(home);
			panels.Add(history);
		}
		if (name == "GuildHome")
		{
			var home = root.GetComponent<Guild.GuildHome>();
			for (int i = home.topMessages.Count; i < 3; i++) home.topMessages.Add(Child<Guild.GuildHomeTopMessage>(root.transform, "top" + i));
			foreach (var top in home.topMessages) if (top.icon.GetComponent<BoxCollider>() == null) top.icon.gameObject.AddComponent<BoxCollider>();
			foreach (var d in root.GetComponentsInChildren<Guild.GuildMessageDialog>(true)) EngineHost.prefabFiller(d);
		}
		return root;
	}

	static void WithLayout(Action run)
	{
		var build = EngineHost.sceneBuilder;
		EngineHost.sceneBuilder = name => Layout(name, build(name));
		try { run(); }
		finally { EngineHost.sceneBuilder = build; }
	}

	static string Text(string path)
	{
		var go = Player.PlayerHost.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	static List<string> Names(GameObject root)
	{
		return root.GetComponentsInChildren<Ranking.RankingRankerUserPrefab>().Where(r => r.data != null).Select(r => r.data.uname).ToList();
	}

	/// <summary>My Page's menu button "Ranking" opens the ranking dialog: the colosseum's rankers, from the server's ranking.</summary>
	[Fact]
	public void RankingListsTheColosseumRankersAndItsMonthlyRankingFiltersByTerm()
	{
		GameWorld.Login();
		WithLayout(() =>
		{
			Player.PlayerHost.Find("MyPage").GetComponent<MyPage>().OnPressMenu(new GameObject("Ranking"));
			Player.PlayerHost.Wait(2f);
			Player.PlayerHost.Execute("send Ranking/top OnLoadAsset");
			Player.PlayerHost.Wait(1f);
			Assert.Equal(new[] { "Rival C", "Rival B", "Rival A" }, Enumerable.Range(0, 3).Select(i => Text("Ranking/top/colosseumList/ranker" + i + "/nameLabel")));
			Assert.Equal("80", Text("Ranking/top/colosseumList/ranker0/pointLabel"));
			// The monthly ranking: every ranker and the player's own place (no wins yet: last).
			Assert.StartsWith("sent", Player.PlayerHost.Execute("send Ranking/top/colosseumList/monthlyButton OpenRanking"));
			Player.PlayerHost.Wait(2f);
			Player.PlayerHost.Execute("send RankingCommon/detailPanel OnLoadAsset");
			Player.PlayerHost.Wait(1f);
			var panel = Player.PlayerHost.Find("RankingCommon/detailPanel");
			Assert.Equal(new[] { "Rival C", "Rival B", "Rival A", string.Empty }, Names(panel));
			Assert.Equal("4CMN_RANK_UNIT", panel.GetComponentsInChildren<UILabel>().Last(l => l.name == "rankLabel").text);
			var sent = GameWorld.server.api.requests.Last(r => r.Key.StartsWith("ranking/category/detail")).Value;
			Assert.Equal(((int)Ranking.TERMTYPE.MONTH).ToString(), sent["term"].ToString());
			// The weekly term toggle asks again for that term.
			var weekly = ((List<UIToggle>)Get(Get(panel.GetComponent<Ranking.CommonRankingDetail>(), "colosseumView"), "toggles"))[1];
			weekly.value = true;
			panel.GetComponent<Ranking.CommonRankingDetail>().OnValueChange(weekly);
			Player.PlayerHost.Wait(1f);
			sent = GameWorld.server.api.requests.Last(r => r.Key.StartsWith("ranking/category/detail")).Value;
			Assert.Equal(((int)Ranking.TERMTYPE.WEEKLY).ToString(), sent["term"].ToString());
			Assert.Equal("1", sent["category"].ToString());
		});
	}

	/// <summary>My Page's rookie ranking block opens the rookie ranking (this week's, weekday 0).</summary>
	[Fact]
	public void RookieRankingFromMyPageListsTheRookiesOfTheWeek()
	{
		GameWorld.Login();
		WithLayout(() =>
		{
			Assert.StartsWith("sent", Player.PlayerHost.Execute("send MyPage/_subHeader/rookieRankingMenu OnClickRanking"));
			Player.PlayerHost.Wait(2f);
			Player.PlayerHost.Execute("send RankingCommon/detailPanel OnLoadAsset");
			Player.PlayerHost.Wait(1f);
			var rookie = Player.PlayerHost.Find("RankingCommon/detailPanel");
			var detail = rookie.GetComponent<Ranking.CommonRankingDetail>();
			Assert.True(((GameObject)Get(Get(detail, "rookieView"), "root")).activeSelf);
			Assert.False(((GameObject)Get(Get(detail, "colosseumView"), "root")).activeSelf);
			Assert.Equal(new[] { "Rival C", "Rival B", "Rival A", string.Empty }, Names(rookie));
			var sent = GameWorld.server.api.requests.Last(r => r.Key.StartsWith("ranking/category/detail")).Value;
			Assert.Equal("0", sent["weekday"].ToString());
			Assert.Equal(((int)Ranking.RANKCATEGORY.ROOKIE).ToString(), sent["category"].ToString());
		});
	}

	/// <summary>The guild's event list (guild home's event button): an event's ranking button opens the ranking inside the guild.</summary>
	[Fact]
	public void GuildEventRankingListsTheGuildsMembers()
	{
		GameWorld.Login();
		WithLayout(() =>
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
			for (int i = 0; i < 20 && !(Player.PlayerHost.Find("GuildEntry/main")?.activeInHierarchy ?? false); i++) Player.PlayerHost.Wait(1f);
			foreach (var line in new[] { "send GuildEntry OnClickPopupCreateName", "type GuildEntry/popupCreateName/guildName Dawn",
				"send GuildEntry/popupCreateName OnClickPopupCreatePolicy", "send GuildEntry/popupCreatePolicy OnClickPopupCreateConfirm",
				"send GuildEntry/popupCreateConfirm OnClickPopupCreateGuild", "send GuildEntry/popupCreateConfirm/confirmDialog OnTapYes", "send GuildEntry/msgDialog OnTap" })
			{
				Assert.False(Player.PlayerHost.Execute(line).StartsWith("error"), line);
				Player.PlayerHost.Wait(1f);
			}
			for (int i = 0; i < 20 && !(Player.PlayerHost.Find("GuildHome/main")?.activeInHierarchy ?? false); i++) Player.PlayerHost.Wait(1f);
			Assert.StartsWith("sent", Player.PlayerHost.Execute("send GuildHome OnClickEventButton"));
			Player.PlayerHost.Wait(2f);
			var item = Player.PlayerHost.Find("GuildHome").GetComponentsInChildren<Guild.GuildEventItem>().First();
			item.OnTapRanking();
			Player.PlayerHost.Wait(2f);
			Player.PlayerHost.Execute("send RankingCommon/guildInsidePanel OnLoadAsset");
			Player.PlayerHost.Wait(1f);
			Assert.Equal("1", GameWorld.server.api.requests.Last(r => r.Key.StartsWith("ranking/guild/inside")).Value["evid"].ToString());
			// The guild's one member, the player: first, with no wins yet; the first term toggle is on.
			Assert.Equal("1CMN_RANK_UNIT", Text("RankingCommon/guildInsidePanel/rankLabel"));
			Assert.Equal("0", Text("RankingCommon/guildInsidePanel/pointLabel"));
			Assert.True(Player.PlayerHost.Find("RankingCommon/guildInsidePanel/0").GetComponent<UIToggle>().value);
			Assert.Equal(string.Empty, Text("RankingCommon/guildInsidePanel/errorPopMsg"));
		});
	}

	/// <summary>
	/// The rate battle, from the footer's battle menu (BattleTop): its home shows the rate and the top players, the records, rewards and ranking popups; matching pairs the player with
	/// the waiting player of the nearest rate.
	/// </summary>
	[Fact]
	public void RateBattleShowsRateRecordsRewardsAndMatchesTheNearestRate()
	{
		GameWorld.Login();
		WithLayout(() =>
		{
			Assert.StartsWith("sent", Player.PlayerHost.Execute("send SceneManager ShowFooter true"));
			Assert.StartsWith("sent", Player.PlayerHost.Execute("send SceneManager/footer OnPressBattle"));
			Player.PlayerHost.Wait(2f);
			Assert.StartsWith("sent", Player.PlayerHost.Execute("send BattleTop OnClickRateBattle"));
			Player.PlayerHost.Wait(2f);
			Player.PlayerHost.Execute("send RateBattle OnLoadAsset");
			Player.PlayerHost.Wait(2f);
			Player.PlayerHost.Execute("send RateBattle/home OnLoadAsset");
			Player.PlayerHost.Wait(1f);
			Assert.Equal("1500", Text("RateBattle/home/rateLabel"));
			Assert.Equal("Season 1", Text("RateBattle/home/infoLabel"));
			Assert.Equal(new[] { "Rival A", "Rival B", "Rival C" }, Enumerable.Range(0, 3).Select(i => Text("RateBattle/home/user" + i + "/nameLabel")));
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
			var status = Player.PlayerHost.Find("RateBattle").GetComponent<RateBattle.RateBattle>().battleStatus;
			Assert.Equal(RateBattle.RCODE.NONE, status.rcode);
			Assert.Equal(RateBattle.ROOMSTATUS.WAITREADY, status.status.roomsts);
			Assert.Equal("Rival A", status.status.vsdata.uname);
		});
	}

	/// <summary>
	/// After a match src opens the rate battle room panel (SetContent(ROOM)), which src does not have: the home stays. The next
	/// matching finds the room settled (RCODE.RESULT): its error popup, then rate/result's result popup (opponent, rate change, new
	/// rate); the history lists the battle and its replay plays it in the battle scene.
	/// </summary>
	[Fact]
	public void RateBattleMatchIsSettledShownAndReplayedFromTheHistory()
	{
		GameWorld.Login();
		WithLayout(() =>
		{
			Player.PlayerHost.Execute("send SceneManager ShowFooter true");
			Player.PlayerHost.Execute("send SceneManager/footer OnPressBattle");
			Player.PlayerHost.Wait(2f);
			Player.PlayerHost.Execute("send BattleTop OnClickRateBattle");
			Player.PlayerHost.Wait(2f);
			Player.PlayerHost.Execute("send RateBattle OnLoadAsset");
			Player.PlayerHost.Wait(2f);
			Player.PlayerHost.Execute("send RateBattle/home OnLoadAsset");
			Player.PlayerHost.Wait(1f);
			var battle = Player.PlayerHost.Find("RateBattle").GetComponent<RateBattle.RateBattle>();
			Player.PlayerHost.Execute("send RateBattle/home OnPressButton matching");
			Player.PlayerHost.Wait(1f);
			Assert.Equal(RateBattle.ROOMSTATUS.WAITREADY, battle.battleStatus.status.roomsts);
			Assert.DoesNotContain((List<RateBattle.BattlePanel>)Get(battle, "panels"), p => p.content == RateBattle.BattlePanel.CONTENT.ROOM);
			Assert.True(Player.PlayerHost.Find("RateBattle/home").activeSelf);
			Player.PlayerHost.Execute("send RateBattle/home OnPressButton matching");
			Player.PlayerHost.Wait(1f);
			Assert.Equal(RateBattle.RCODE.RESULT, battle.battleStatus.rcode);
			Assert.Equal("The result of your last battle is in.", Text("RateBattle/home/errorPopup/msgLabel"));
			Player.PlayerHost.Find("RateBattle/home/errorPopup").GetComponent<RateBattle.ErrorPopup>().Close("ok");
			Player.PlayerHost.Wait(1f);
			Player.PlayerHost.Execute("send RateBattle/home/resultPopup OnLoadAsset");
			Assert.True(battle.battleResult.result.win);
			Assert.Equal("Rival A", Text("RateBattle/home/resultPopup/vsName"));
			Assert.Equal("[0000bb]+20[-]", Text("RateBattle/home/resultPopup/rateLabel"));
			Assert.Equal("1520", Text("RateBattle/home/resultPopup/nowRateLabel"));
			Player.PlayerHost.Find("RateBattle/home/resultPopup").GetComponent<RateBattle.RateBattleResult>().OnPressButton(new GameObject("ok"));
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
		});
	}
}
