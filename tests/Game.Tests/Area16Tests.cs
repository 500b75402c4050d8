using static GameWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Area 16 test helpers: a logged-in player, scene layouts (what the unwritten scene files hold), labels.</summary>
static class Area16
{
	public static GameServer.Api api { get { return GameWorld.server.api; } }

	public static void Login()
	{
		GameWorld.Boot();
		MonoSingleton<DataManager>.instance.InitAccount();
		MonoSingleton<ProtocolManager>.instance.Login();
		PlayerHost.Wait(3);
	}

	public static GameServer.Account Account { get { return GameWorld.Me(); } }

	public static string Label(string path)
	{
		return PlayerHost.Find(path).GetComponent<UILabel>().text;
	}

	public static T Get<T>(object o, string field)
	{
		return (T)GameWorld.Get(o, field);
	}

	/// <summary>A child of parent holding a T, filled as the scene builder fills a scene's objects.</summary>
	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.autoAddComponents = true;
		var c = go.AddComponent<T>();
		SceneBuilder.Fill(c);
		return c;
	}

	/// <summary>Lays out scene NAME as its scene file would (lists, wiring) while the body runs.</summary>
	public static void WithLayout(string name, Action<GameObject> layout, Action body)
	{
		var build = EngineHost.sceneBuilder;
		EngineHost.sceneBuilder = n =>
		{
			var root = build(n);
			if (n == name) layout(root);
			return root;
		};
		try { body(); }
		finally { EngineHost.sceneBuilder = build; }
	}
}

/// <summary>Area 16 (events, bonuses, campaigns): the jobs through their scenes, against the server stand-in.</summary>
[Collection("game")]
public class Area16Tests
{
	public Area16Tests()
	{
		Area16.Login();
	}

	/// <summary>The weekly revolver's eight capsules and the tween each plays when it is the one won.</summary>
	static void WeeklyLayout(GameObject root)
	{
		var revolver = root.GetComponent<WeeklyBonus>() == null ? null : Area16.Get<WeeklyBonusRevolver>(root.GetComponent<WeeklyBonus>(), "revolver");
		for (int i = 0; i < 8; i++)
		{
			var item = Area16.Child<SlotItem>(revolver.slotPanel, "item" + i);
			item.tween = item.gameObject.AddComponent<TweenScale>();
			revolver.items.Add(item);
		}
	}

	[Fact]
	public void WeeklyBonusRevolverStopsOnTheSlotWonAndLoginBonusFollows()
	{
		Area16.api.dailyBonus = true;
		var acc = Area16.Account;
		int gran = acc.gran, coin = acc.coin;
		Area16.WithLayout("WeeklyBonus", WeeklyLayout, () =>
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
			PlayerHost.Wait(3);
		});
		Area16.api.dailyBonus = false;
		var home = Area16.api.requests.Last(r => r.Key.Trim('/') == "home");
		Assert.NotNull(PlayerHost.Find("WeeklyBonus"));
		// The light wipe's tween ends (its onFinished is the scene file's wiring), then the wipe opens the slot.
		PlayerHost.Execute("send WeeklyBonus/revolver OnWipeLightsFinished");
		PlayerHost.Wait(1);
		Assert.Equal("MYPG_WEEKLY_TOUCH_START", Area16.Label("WeeklyBonus/revolver/msgLabel"));
		PlayerHost.Execute("send WeeklyBonus/revolver OnTouch");
		Assert.Equal("MYPG_WEEKLY_TOUCH_STOP", Area16.Label("WeeklyBonus/revolver/msgLabel"));
		PlayerHost.Execute("send WeeklyBonus/revolver OnTouch");
		PlayerHost.Wait(5);
		// The capsule the revolver stopped on (its fix mark shown) is the slot the server said was won; the result popup names it.
		var revolver = PlayerHost.Find("WeeklyBonus/revolver").GetComponent<WeeklyBonusRevolver>();
		int index = Area16.Get<WeeklyBonus.WeeklyBonusData>(revolver, "bonusData").index;
		string won = Area16.Label("WeeklyBonus/revolver/bonusPopup/nameLabel");
		Assert.Equal(won, revolver.items[index].name.text);
		Assert.True(revolver.items[index].fix.gameObject.activeSelf);
		Assert.True(PlayerHost.Find("WeeklyBonus/revolver/bonusPopup").activeSelf);
		Assert.Equal(gran + coin + int.Parse(won.Split('x')[1]) + 50, acc.gran + acc.coin);
		PlayerHost.Execute("send WeeklyBonus/revolver/bonusPopup OnClickClose");
		PlayerHost.Wait(2);
		Assert.Null(PlayerHost.Find("WeeklyBonus"));
		Assert.NotNull(PlayerHost.Find("LoginBonus"));
	}

	/// <summary>The login bonus's ten day cells.</summary>
	static void LoginBonusLayout(GameObject root)
	{
		var bonus = root.GetComponent<LoginBonus>();
		var area = Area16.Get<GameObject>(bonus, "itemsArea");
		var items = Area16.Get<List<LoginBonusItem>>(bonus, "items");
		for (int i = 0; i < 10; i++) items.Add(Area16.Child<LoginBonusItem>(area, "day" + (i + 1)));
	}

	[Fact]
	public void LoginBonusMarksTodaysRewardReceived()
	{
		Area16.api.dailyBonus = true;
		var acc = Area16.Account;
		int gran = acc.gran;
		Area16.WithLayout("LoginBonus", LoginBonusLayout, () =>
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
			PlayerHost.Wait(3);
			// The weekly bonus comes first; ending it hands on to the login bonus.
			PlayerHost.Execute("send WeeklyBonus OnFinished");
			PlayerHost.Wait(3);
		});
		Area16.api.dailyBonus = false;
		// Day 1's cell is marked got and the popup names its reward, which the server granted with home/.
		Assert.True(PlayerHost.Find("LoginBonus/itemsArea/day1/alreadyGetMask").activeSelf);
		Assert.False(PlayerHost.Find("LoginBonus/itemsArea/day2/alreadyGetMask").activeSelf);
		Assert.Equal("CMN_ITEMS_FORMAT Gran x50 50", Area16.Label("LoginBonus/bonusNameLabel"));
		Assert.Equal(1, acc.loginDays);
		Assert.True(acc.gran >= gran + 50);
		PlayerHost.Execute("send LoginBonus OnTapToHidePopup");
		PlayerHost.Execute("send LoginBonus OnTapToFinish");
		PlayerHost.Wait(1);
		Assert.Null(PlayerHost.Find("LoginBonus"));
		// A second home/ in the same login brings no bonus again.
		Area16.api.dailyBonus = true;
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
		PlayerHost.Wait(3);
		Area16.api.dailyBonus = false;
		Assert.Null(PlayerHost.Find("WeeklyBonus"));
		Assert.Equal(1, acc.loginDays);
	}

	[Fact]
	public void SpecialLoginBonusOpensFirstThenTheWeeklyBonusFollows()
	{
		// GAME_SERVER_DAILY_BONUS=special: home/ flags the special bonus besides the daily ones.
		Area16.api.dailyBonus = Area16.api.specialBonus = true;
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
		PlayerHost.Wait(3);
		Area16.api.dailyBonus = Area16.api.specialBonus = false;
		// It opens over My Page first, alone.
		Assert.NotNull(PlayerHost.Find("SpecialLoginBonus"));
		Assert.Null(PlayerHost.Find("WeeklyBonus"));
		// Closed, My Page goes on with the weekly bonus.
		PlayerHost.Execute("send SpecialLoginBonus OnClickClose");
		PlayerHost.Wait(2);
		Assert.Null(PlayerHost.Find("SpecialLoginBonus"));
		Assert.NotNull(PlayerHost.Find("WeeklyBonus"));
	}

	[Fact]
	public void DarknessShopWelcomeBonusCountsTheVisitAndMarksTodaysReward()
	{
		// GAME_SERVER_DAILY_BONUS=darkness: the darkness shop's first visit of a login carries its welcome bonus.
		Area16.api.darknessBonus = true;
		var acc = Area16.Account;
		int coin = acc.coin;
		Area16.WithLayout("DarknessLoginBonus", LoginBonusLayout, () =>
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShopDarkness, null);
			PlayerHost.Wait(3);
		});
		// Over the shop (its mask up): the welcome count in place of the login day, day 1 got, its reward named and granted.
		Assert.True(PlayerHost.Find("ShopDarkness/welcomeBonusMask").activeSelf);
		Assert.Equal("1", Area16.Label("DarknessLoginBonus/welcomeCountLabel"));
		Assert.False(PlayerHost.Find("DarknessLoginBonus/loginDayGroup").activeSelf);
		Assert.True(PlayerHost.Find("DarknessLoginBonus/itemsArea/day1/alreadyGetMask").activeSelf);
		Assert.False(PlayerHost.Find("DarknessLoginBonus/itemsArea/day2/alreadyGetMask").activeSelf);
		Assert.False(PlayerHost.Find("DarknessLoginBonus/itemsArea/day5").activeSelf);
		Assert.Equal("CMN_ITEMS_FORMAT Coin x300 300", Area16.Label("DarknessLoginBonus/bonusNameLabel"));
		Assert.Equal(coin + 300, acc.coin);
		PlayerHost.Execute("send DarknessLoginBonus OnTapToHidePopup");
		PlayerHost.Execute("send DarknessLoginBonus OnTapToFinish");
		PlayerHost.Wait(1);
		Assert.Null(PlayerHost.Find("DarknessLoginBonus"));
		Assert.False(PlayerHost.Find("ShopDarkness/welcomeBonusMask").activeSelf);
		// Back in the shop in the same login: no second welcome.
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShopDarkness, null);
		PlayerHost.Wait(3);
		Area16.api.darknessBonus = false;
		Assert.Null(PlayerHost.Find("DarknessLoginBonus"));
		Assert.Equal(1, acc.welcomeDays);
	}

	/// <summary>A survey mission's row of the mission list (enquete 1 of the server stand-in), tapped: it opens the survey.</summary>
	static MissionListItem OpenSurvey()
	{
		var row = new GameObject("missionRow");
		row.autoAddComponents = true;
		var item = row.AddComponent<MissionListItem>();
		SceneBuilder.Fill(item);
		item.Init(new MissionListItem.Data(new Dictionary<string, object> { { "name", "Answer the survey" }, { "enqueteid", 1 }, { "rate", 0 }, { "progress", "0/1" } }));
		PlayerHost.Execute("click missionRow");
		PlayerHost.Wait(2);
		return item;
	}

	static void Choose(string text)
	{
		var option = PlayerHost.Find("UserEnquete/answerPage/selectField").GetComponentsInChildren<UILabel>().First(l => l.text == text);
		// Rows share one name, so the tap goes to the row's toggle itself.
		option.transform.parent.GetComponentInChildren<UIToggle>().gameObject.SendMessage("OnClick");
		PlayerHost.Frames(5);
	}

	[Fact]
	public void SurveyAnsweredAndSent()
	{
		var item = OpenSurvey();
		Assert.Equal("A short survey about the game: three questions.", Area16.Label("UserEnquete/preConfirmDescLabel"));
		PlayerHost.Execute("send UserEnquete ClickPreConfirmYesButton");
		Assert.Equal("Q.1/3", Area16.Label("UserEnquete/answerPage/qNoLabel"));
		Choose("Every week");
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		Assert.Equal("Which modes do you like?", Area16.Label("UserEnquete/answerPage/qDescLabel"));
		Choose("Quests");
		Choose("Guild battles");
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		PlayerHost.Execute("type UserEnquete/answerPage/textField/input More events \"please\"");
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		// The summary is shown; next sends.
		Assert.False(PlayerHost.Find("UserEnquete/answerPage").activeSelf);
		int gran = Area16.Account.gran;
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		PlayerHost.Wait(2);
		Assert.Equal("{\"qno1\":{\"text\":\"\", \"opt\":[2]},\"qno2\":{\"text\":\"\", \"opt\":[1,3]},\"qno3\":{\"text\":\"More events \\\"please\\\"\", \"opt\":[]}}", Area16.Account.enqueteAnswers[1]);
		Assert.Equal(gran + 100, Area16.Account.gran);
		Assert.Equal("Thank you for answering! 100 gran were sent.", Alert.cautionDesc);
		// The mission row shows the survey done, and the survey closed.
		Assert.Equal("100%", Area16.Label("missionRow/rateLabel"));
		Assert.True(PlayerHost.Find("missionRow/getMark").activeSelf);
		Assert.Null(PlayerHost.Find("UserEnquete"));
	}

	[Fact]
	public void UnansweredRequiredQuestionIsRefusedAndAnsweredSurveyDoesNotOpenAgain()
	{
		int sent = Area16.api.requests.Count(r => r.Key.Trim('/') == "home/enquete/answer");
		OpenSurvey();
		PlayerHost.Execute("send UserEnquete ClickPreConfirmYesButton");
		Alert.cautionDesc = null;
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		Assert.Equal("UENQ_NOANSWER_STATE", Alert.cautionDesc);
		Assert.Equal("Q.1/3", Area16.Label("UserEnquete/answerPage/qNoLabel"));
		// An answer longer than the text question's limit (40) is refused too.
		Choose("Every day");
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		PlayerHost.Execute("type UserEnquete/answerPage/textField/input " + new string('a', 41));
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		Assert.Equal("UENQ_TEXT_LIMIT_FORMAT 40 41", Alert.cautionDesc);
		Assert.Equal(sent, Area16.api.requests.Count(r => r.Key.Trim('/') == "home/enquete/answer"));
		// Once answered, the survey is refused when opened again.
		Area16.Account.enqueteAnswers[1] = "{}";
		PlayerHost.Execute("send UserEnquete OnExecuteClose");
		OpenSurvey();
		Assert.Equal("UENQ_ANSWER_ALREADY", Alert.cautionDesc);
		Assert.Null(PlayerHost.Find("UserEnquete"));
	}

	[Fact]
	public void ProtectEventShowsItsTimeLeftAndHistoryOpensADaysWaves()
	{
		// My Page's protect banner shows the event and opens it.
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
		PlayerHost.Wait(3);
		var banner = PlayerHost.Find("MyPage").GetComponentInChildren<MypageProtectEventInfo>();
		Assert.Equal("Protect the shrine", Area16.Get<UILabel>(banner, "battleName").text);
		PlayerHost.Execute("send " + PlayerHost.PathOf(banner.gameObject) + " OnPressProtectEvent");
		PlayerHost.Wait(2);
		Assert.StartsWith("CMN_REMAIN_DAYS_FORMAT ", Area16.Label("ProtectEvent/remainLabel"));
		PlayerHost.Execute("send ProtectEvent OnPressHistory");
		PlayerHost.Wait(2);
		// The day rows (the wave view's header is a day row too).
		var days = PlayerHost.Find("ProtectHistory").GetComponentsInChildren<ProtectEvent.ProtectHistoryDatePrefab>().Where(d => d.name != "headerViewer").ToArray();
		var history = Area16.Account.protectHistory;
		Assert.Equal(history.Count, days.Length);
		Assert.Equal(history[0]["day"], Area16.Get<UILabel>(days[0], "dateLabel").text);
		Assert.True(Area16.Get<GameObject>(days[days.Length - 1], "undecidedMark").activeSelf);
		days[0].OnTapDetailButton();
		var waves = PlayerHost.Find("ProtectHistory").GetComponentsInChildren<ProtectEvent.ProtectHistoryWavePrefab>();
		Assert.Equal(3, waves.Length);
		var wave = (Dictionary<string, object>)((object[])history[0]["waves"])[0];
		Assert.Equal("Defeated " + wave["score"], Area16.Get<UILabel>(waves[0], "scoreLabel").text);
		Assert.Equal(history[0]["day"], Area16.Get<UILabel>(PlayerHost.Find("ProtectHistory/headerViewer").GetComponent<ProtectEvent.ProtectHistoryDatePrefab>(), "dateLabel").text);
		PlayerHost.Execute("send ProtectHistory OnTapCloseButton");
		Assert.Null(PlayerHost.Find("ProtectHistory"));
	}

	/// <summary>The share event's three panels (top, enemy list, guild shares), their tabs and the loaders' wiring.</summary>
	static void ShareEventLayout(GameObject root)
	{
		var scene = root.GetComponent<ShareEvent.ShareEvent>();
		var panels = Area16.Get<List<ShareEvent.ShareEventPanel>>(scene, "panels");
		var tabs = Area16.Get<List<UIToggle>>(scene, "tabs");
		var kinds = new[] { typeof(ShareEvent.ShareEventTop), typeof(ShareEvent.ShareEventList), typeof(ShareEvent.ShareEventGuild) };
		for (int i = 0; i < kinds.Length; i++)
		{
			var go = new GameObject(kinds[i].Name);
			go.transform.SetParent(root.transform, false);
			go.autoAddComponents = true;
			var panel = (ShareEvent.ShareEventPanel)go.AddComponent(kinds[i]);
			SceneBuilder.Fill(panel);
			panel.content = (ShareEvent.ShareEventPanel.CONTENT)i;
			var loader = Area16.Get<AssetBundleLoader>(panel, "loader");
			EventDelegate.Set(loader.onLoad, panel.OnLoadAsset);
			panels.Add(panel);
			tabs.Add(Area16.Child<UIToggle>(root, i.ToString()));
		}
		EventDelegate.Set(Area16.Get<AssetBundleLoader>(scene, "loader").onLoad, scene.OnLoadAsset);
	}

	static void OpenShareEvent()
	{
		Area16.WithLayout("ShareEvent", ShareEventLayout, () =>
		{
			// My Page's share event banner opens it.
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShareEvent, null);
			PlayerHost.Wait(2);
		});
	}

	[Fact]
	public void ShareEventListsItsEnemiesAndShowsOnesDetail()
	{
		OpenShareEvent();
		Assert.Equal("CMN_EVENT_INFO", Area16.Label("ShareEvent/titleLabel"));
		Assert.StartsWith("CMN_REMAIN_DAYS_FORMAT ", Area16.Label("ShareEvent/remainLabel"));
		PlayerHost.Execute("send ShareEvent OnPressTab ShareEvent/1");
		PlayerHost.Wait(1);
		Assert.Equal("ESHARE_ENEMY_LIST", Area16.Label("ShareEvent/titleLabel"));
		var rows = PlayerHost.Find("ShareEvent/ShareEventList").GetComponentsInChildren<ShareEvent.EnemyListItem>();
		Assert.Equal(new[] { "Stone Golem", "Flame Wyrm", "Frost Witch" }, rows.SelectMany(r => r.data).Select(d => d.name).ToArray());
		// The row's second button: the Flame Wyrm's detail.
		rows[0].OnPressButton(new GameObject("1"));
		PlayerHost.Wait(1);
		var detail = PlayerHost.Find("ShareEvent/ShareEventList/detailPopup");
		Assert.True(detail.activeSelf);
		Assert.Equal("Ashes follow it", Area16.Label("ShareEvent/ShareEventList/detailPopup/titleLabel"));
		Assert.Single(detail.GetComponentsInChildren<ShareEventEnemyDetailQuestItem>());
	}

	[Fact]
	public void ShareEventBattleDefeatsTheEnemyAndShowsTheReward()
	{
		OpenShareEvent();
		PlayerHost.Execute("send ShareEvent OnPressTab ShareEvent/2");
		PlayerHost.Wait(1);
		var row = PlayerHost.Find("ShareEvent/ShareEventGuild").GetComponentsInChildren<ShareEvent.GuildShareItem>().First();
		var enemy = row.data;
		Area16.WithLayout("ShareEventBattle", root =>
		{
			// The battle's end hands back to the share battle (the scene file wires it).
			var play = Area16.Get<ShareEvent.ShareEventBattlePlay>(root.GetComponent<ShareEvent.ShareEventBattle>(), "battlePlay");
			var loader = Area16.Get<BattleLoader>(play, "battleLoader");
			loader.onFinish.Add(new EventDelegate(play.OnBattleFinished));
		}, () =>
		{
			row.OnPressButton();
			PlayerHost.Wait(2);
		});
		Assert.Equal(enemy.byword, Area16.Label("ShareEventBattle/titleLabel"));
		// The finder may share it with the guild, once.
		PlayerHost.Execute("send ShareEventBattle OnPressShare");
		PlayerHost.Wait(1);
		Assert.Equal("ESHARE_GUILD_SHARE_FINISH", Area16.Label("ShareEventBattle/shareButtonLabel"));
		Assert.Equal("2", Area16.Label("ShareEventBattle/remainLabel"));
		PlayerHost.Execute("send ShareEventBattle OnPressBattle");
		int gran = Area16.Account.gran;
		PlayerHost.Execute("send ShareEventBattle OnPressBattleStart");
		PlayerHost.Wait(2);
		// The battle plays and ends by itself; the shared enemy's HP (600) falls to the party's attack, so the reward shows.
		PlayerHost.Wait(5);
		Assert.True(PlayerHost.Find("ShareEventBattle/resultPopup").activeSelf);
		Assert.Equal("CMN_ITEMS_FORMAT Gran 300", Area16.Label("ShareEventBattle/resultPopup/bonusNameLabel"));
		Assert.Equal(gran + 300, Area16.Account.gran);
		Assert.Equal(new[] { 1, 0 }, Area16.Account.shareRecord[enemy.eid]);
		Area16.WithLayout("ShareEvent", ShareEventLayout, () =>
		{
			PlayerHost.Find("ShareEventBattle/resultPopup").GetComponent<ShareEventResult>().OnPressButton(new GameObject("return"));
			PlayerHost.Wait(2);
		});
		// Back on the guild tab, the defeated enemy is gone from the list.
		Assert.Equal("ESHARE_GUILD_SHARE", Area16.Label("ShareEvent/titleLabel"));
		Assert.DoesNotContain(PlayerHost.Find("ShareEvent/ShareEventGuild").GetComponentsInChildren<ShareEvent.GuildShareItem>(), r => r.data.eid == enemy.eid);
	}

	/// <summary>The devotion screen's top panel with its three hearts, and the loaders' wiring.</summary>
	static void DranonexLayout(GameObject root)
	{
		var scene = root.GetComponent<Dranonex.Dranonex>();
		var top = Area16.Child<Dranonex.DranonexTop>(Area16.Get<GameObject>(scene, "mainPanel"), "top");
		GameWorld.Set(scene, "topPanel", top);
		var hearts = Area16.Get<List<Dranonex.DranonexHeart>>(top, "hearts");
		for (int i = 0; i < 3; i++) hearts.Add(Area16.Child<Dranonex.DranonexHeart>(top.gameObject, "heart" + (i + 1)));
		EventDelegate.Set(Area16.Get<AssetBundleLoader>(top, "loader").onLoad, top.OnLoadAsset);
		// The character shown is the navigator's own skeleton.
		var chara = Area16.Get<Dranonex.SelectChara>(top, "selectChara");
		chara.chara = chara.naviChara.spine;
		var presents = Area16.Get<Dranonex.DranonexPresentPopup>(top, "presentPopup");
		EventDelegate.Set(Area16.Get<AssetBundleLoader>(presents, "loader").onLoad, presents.OnLoadAsset);
	}

	[Fact]
	public void DranonexHeartGivesItsRewardAndPresentsAreReceived()
	{
		Area16.WithLayout("Dranonex", DranonexLayout, () =>
		{
			// My Page's devotion button.
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Dranonex);
			PlayerHost.Wait(2);
		});
		const string top = "Dranonex/mainPanel/top";
		Assert.Equal("Akane", Area16.Label(top + "/nameLabel"));
		// Heart 1 is full (glowing): tapping it receives its reward, which also releases the next character.
		Assert.True(PlayerHost.Find(top + "/heart1/achievementMark").activeSelf);
		var acc = Area16.Account;
		int gran = acc.gran;
		Assert.DoesNotContain(1002L, acc.dxReleased);
		PlayerHost.Execute("send " + top + "/heart1 OnTap");
		PlayerHost.Wait(1);
		Assert.Equal("CMN_GET_ITEMS_FORMAT Gran x200 200 CMN_ITEM_UNIT", Area16.Label(top + "/missionPopup/bonusPopup/itemName"));
		Assert.Equal("CMN_NOTE_FORMAT A new character can be chosen.", Area16.Label(top + "/missionPopup/bonusPopup/sendPlaceDescLabel"));
		Assert.Equal(gran + 200, acc.gran);
		Assert.Contains(1002L, acc.dxReleased);
		// Heart 2 is not full: it only shows its progress.
		PlayerHost.Execute("send " + top + "/heart2 OnTap");
		Assert.Equal("4/10", Area16.Label(top + "/missionPopup/progressLabel"));
		PlayerHost.Execute("send " + top + "/missionPopup OnPressClose");
		// Two presents wait; "receive all" takes both.
		PlayerHost.Execute("send " + top + " OnPressPresent");
		PlayerHost.Wait(1);
		var rows = PlayerHost.Find(top + "/presentPopup").GetComponentsInChildren<Dranonex.DranonexPresentItem>();
		Assert.Equal(new[] { "SK_PRESENT_FORMAT Gran x100 100", "SK_PRESENT_FORMAT Coin x300 300" }, rows.Select(r => Area16.Get<UILabel>(r, "nameLabel").text).ToArray());
		int coin = acc.coin;
		PlayerHost.Execute("send " + top + "/presentPopup OnPressAllReceive");
		PlayerHost.Wait(1);
		PlayerHost.Execute("send " + top + "/presentPopup/multiPopup OnPressClose");
		PlayerHost.Wait(1);
		Assert.Empty(acc.dxPresents);
		Assert.Equal(coin + 300, acc.coin);
		// The list is reloaded empty: its "receive all" button is off.
		Assert.False(PlayerHost.Find(top + "/presentPopup/allButton").GetComponent<Commons.LongTap>().isEnabled);
	}

	[Fact]
	public void SharingTwiceIsRefusedAndAnEnemyDefeatedMeanwhileEscapes()
	{
		OpenShareEvent();
		PlayerHost.Execute("send ShareEvent OnPressTab ShareEvent/2");
		PlayerHost.Wait(1);
		var row = PlayerHost.Find("ShareEvent/ShareEventGuild").GetComponentsInChildren<ShareEvent.GuildShareItem>().Last();
		row.OnPressButton();
		PlayerHost.Wait(2);
		PlayerHost.Execute("send ShareEventBattle OnPressShare");
		PlayerHost.Wait(1);
		PlayerHost.Execute("send ShareEventBattle OnPressShare");
		PlayerHost.Wait(1);
		Assert.Equal("ESHARE_GUILD_SHARE_ERROR", Area16.Label("ShareEventBattle/messageLabel"));
		Assert.Single(Area16.Account.shared);
		// Another player defeats it before this battle starts: the server answers that it escaped.
		var hp = (Dictionary<int, int>)typeof(GameServer.Api).GetField("shareHp", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Area16.api);
		int left = hp[row.data.eid];
		hp[row.data.eid] = 0;
		PlayerHost.Execute("send ShareEventBattle OnPressBattle");
		PlayerHost.Execute("send ShareEventBattle OnPressBattleStart");
		PlayerHost.Wait(1);
		hp[row.data.eid] = left;
		Assert.Equal("ESHARE_ESCAPE_FORMAT " + row.data.name, Area16.Label("ShareEventBattle/messageLabel"));
		Assert.Null(PlayerHost.Find("Battle"));
	}

	[Fact]
	public void LobiPostSharesTheRecordingAndWithoutOneItsButtonsAreOff()
	{
		Kayac.Lobi.SDK.LobiRecBridge.recordedMovie = null;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.LobiPost);
		PlayerHost.Wait(1);
		Assert.False(PlayerHost.Find("LobiPost/btnPost").GetComponent<UIButton>().isEnabled);
		PlayerHost.Execute("send LobiPost OnClose");
		PlayerHost.Wait(1);
		// A quest replay was recorded (its title saved as the game does before recording).
		Kayac.Lobi.SDK.LobiRecBridge.recordedMovie = "replay";
		PlayerPrefs.SetString("RecTitle", "Quest 1001 replay");
		int posts = Kayac.Lobi.SDK.LobiRecBridge.posts.Count;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.LobiPost);
		PlayerHost.Wait(1);
		Assert.True(PlayerHost.Find("LobiPost/btnPost").GetComponent<UIButton>().isEnabled);
		PlayerHost.Execute("send LobiPost OnPost");
		PlayerHost.Wait(1);
		Assert.Equal("Quest 1001 replay", Kayac.Lobi.SDK.LobiRecBridge.posts[posts][0]);
		Assert.False(Kayac.Lobi.SDK.LobiRecBridge.HasMovie());
		// Closing the post view closed the scene.
		Assert.Null(PlayerHost.Find("LobiPost"));
	}

	static void ToMyPage()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
		PlayerHost.Wait(3);
	}

	/// <summary>The search screen's row prefab (five character and five equipment icon slots) and its two source buttons.</summary>
	static void SearchLayout(GameObject root)
	{
		var search = root.GetComponent<SearchGameData.SearchGameData>();
		var prefab = Area16.Get<GameObject>(search, "prefab");
		var row = prefab.AddComponent<SearchGameData.SearchGameDataResultListItemPrefab>();
		for (int i = 0; i < 5; i++)
		{
			Area16.Get<List<CharacterIconBase>>(row, "charIcons").Add(Area16.Child<CharacterIconBase>(prefab, "char" + i));
			Area16.Get<List<AccessoryIconBase>>(row, "accsIcons").Add(Area16.Child<AccessoryIconBase>(prefab, "accs" + i));
		}
		var buttons = Area16.Get<System.Collections.IList>(search, "selectSearchModeButtons");
		foreach (var (name, type) in new[] { ("master", 1), ("user", 2) })
		{
			var b = Area16.Child<SearchGameData.SearchGameDataTypeToggleButton>(root, name);
			var f = b.GetType().GetField("searchType", BindingFlags.Instance | BindingFlags.NonPublic);
			f.SetValue(b, Enum.ToObject(f.FieldType, type));
			buttons.Add(b);
		}
	}

	static long[] SearchResult()
	{
		return PlayerHost.Find("SearchGameData/scrollView").GetComponentsInChildren<CharacterIconBase>().Where(c => c.data != null).Select(c => c.data.mid).ToArray();
	}

	[Fact]
	public void SearchGameDataFindsByNameAndUserDataOnlyWhatThePlayerOwns()
	{
		ToMyPage();
		Area16.WithLayout("SearchGameData", SearchLayout, () =>
		{
			PlayerHost.Execute("send MyPage OnOpenSubMenu");
			PlayerHost.Execute("send MyPage/_submenu OnPressSubMenu SearchGameData");
			PlayerHost.Wait(2);
		});
		Assert.True(PlayerHost.Find("SearchGameData/main").activeSelf);
		// The game's data: any character by name, asking the server nothing.
		int asked = Area16.api.requests.Count(r => r.Key.Trim('/') == "book/search");
		PlayerHost.Execute("type SearchGameData/input Hikari");
		PlayerHost.Execute("send SearchGameData OnTapSearchExecuteButton");
		PlayerHost.Wait(1);
		Assert.Equal(new long[] { 1004 }, SearchResult());
		// The player's data: the server answers only what the player owns (the starting three, not Hikari).
		PlayerHost.Execute("send SearchGameData/user OnTapThisButton");
		PlayerHost.Wait(1);
		Assert.Equal(asked + 1, Area16.api.requests.Count(r => r.Key.Trim('/') == "book/search"));
		Assert.Empty(SearchResult());
		PlayerHost.Execute("type SearchGameData/input Aoi");
		PlayerHost.Execute("send SearchGameData OnTapSearchExecuteButton");
		PlayerHost.Wait(1);
		Assert.Equal(new long[] { 1002 }, SearchResult());
		// An empty search asks nothing and keeps the rows.
		PlayerHost.Execute("type SearchGameData/input \"\"");
		PlayerHost.Execute("send SearchGameData OnTapSearchExecuteButton");
		PlayerHost.Wait(1);
		Assert.Equal(asked + 2, Area16.api.requests.Count(r => r.Key.Trim('/') == "book/search"));
		Assert.Equal(new long[] { 1002 }, SearchResult());
	}

	[Fact]
	public void CroProCampaignIsEnteredAndItsMissionRewardReceivedOnce()
	{
		Area16.api.debug = true;
		try
		{
			ToMyPage();
			// The debug menu's last entry opens the cross-promotion.
			PlayerHost.Execute("send MyPage OnOpenSubMenu");
			PlayerHost.Execute("send MyPage/_submenu ShowDebugMenu");
			PlayerHost.Execute("click MyPage/_submenu/debugMenuTable/debugMenuItemPrefab#13");
			PlayerHost.Wait(2);
		}
		finally { Area16.api.debug = false; }
		Assert.True(PlayerHost.Find("CroProCampaign/main").activeSelf);
		PlayerHost.Execute("send CroProCampaign/scrollView/prefab OnTapThis");
		PlayerHost.Wait(2);
		Assert.Equal("CRPR_ENTRY_YET", Area16.Label("CroProCampaign/statusLabel"));
		Assert.Equal("CRPR_MISSION_NOT_ACHIEVED", Area16.Label("CroProCampaign/scrollView#2/prefab/recieveButtonLabel"));
		// Entering: the server's message, then the campaign reloaded as started, its missions achieved.
		PlayerHost.Execute("send CroProCampaign OnTapUpdateButton");
		PlayerHost.Wait(1);
		Assert.Equal("You entered the campaign.", Alert.cautionDesc);
		PlayerHost.Execute("send Alert OnPressClose");
		PlayerHost.Wait(2);
		Assert.Equal("CRPR_ENTRY_ALREADY", Area16.Label("CroProCampaign/statusLabel"));
		Assert.Equal("CRPR_MISSION_ACHIEVED", Area16.Label("CroProCampaign/scrollView#2/prefab/recieveButtonLabel"));
		var acc = Area16.Account;
		int gran = acc.gran;
		PlayerHost.Execute("send CroProCampaign/scrollView#2/prefab OnTapReceiveButton");
		PlayerHost.Wait(1);
		Assert.Equal("Gran×300", Area16.Label("CroProCampaign/rewardLabel"));
		Assert.Equal(gran + 300, acc.gran);
		PlayerHost.Execute("send CroProCampaign OnTapCloseRewardPopupButton");
		PlayerHost.Wait(2);
		Assert.Equal("CRPR_MISSION_RECEIVED_REWARD", Area16.Label("CroProCampaign/scrollView#2/prefab/recieveButtonLabel"));
		// Asked again, the reward is not given twice.
		PlayerHost.Execute("send CroProCampaign/scrollView#2/prefab OnTapReceiveButton");
		PlayerHost.Wait(1);
		Assert.Equal(gran + 300, acc.gran);
	}

	[Fact]
	public void MyPageEventPopupShowsOnceLoadedAndCloses()
	{
		ToMyPage();
		// The older event popup (MyPageEventPopup) as scene EventPopup's class, in place of Home.EventPopup.
		Area16.WithLayout("EventPopup", root =>
		{
			UnityEngine.Object.DestroyImmediate(root.GetComponent<Home.EventPopup>());
			foreach (Transform t in root.transform.Cast<Transform>().ToArray()) UnityEngine.Object.DestroyImmediate(t.gameObject);
			SceneBuilder.Fill(root.AddComponent<MyPageEventPopup>());
		}, () =>
		{
			PlayerHost.Execute("send MyPage OnPressEvent null");
			PlayerHost.Wait(1);
		});
		Assert.Contains(Area16.api.requests, r => r.Key.Trim('/') == "home/event");
		Assert.False(PlayerHost.Find("EventPopup/main").activeSelf);
		PlayerHost.Execute("send EventPopup OnLoadAsset");
		Assert.True(PlayerHost.Find("EventPopup/main").activeSelf);
		PlayerHost.Execute("send EventPopup OnPressClose");
		PlayerHost.Wait(1);
		Assert.Null(PlayerHost.Find("EventPopup"));
		Assert.Equal(SceneId.MyPage, MonoSingleton<SceneManager>.instance.CurrentSceneId);
	}
}
