using static GameWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Test helpers of the event and bonus tests: a logged-in player, labels.</summary>
static class EventAndBonusHelpers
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
}

/// <summary>Events, bonuses, campaigns: the jobs through their scenes, against the server stand-in.</summary>
[Collection("game")]
public class EventAndBonusTests
{
	public EventAndBonusTests()
	{
		EventAndBonusHelpers.Login();
	}

	[Fact]
	public void WeeklyBonusRevolverStopsOnTheSlotWonAndLoginBonusFollows()
	{
		EventAndBonusHelpers.api.dailyBonus = true;
		var acc = EventAndBonusHelpers.Account;
		int gran = acc.gran, coin = acc.coin;
		ToMyPage();
		EventAndBonusHelpers.api.dailyBonus = false;
		var home = EventAndBonusHelpers.api.requests.Last(r => r.Key.Trim('/') == "home");
		Assert.NotNull(PlayerHost.Find("WeeklyBonus"));
		// The light wipe's tween ends (its onFinished is the scene file's wiring), then the wipe opens the slot.
		PlayerHost.Execute("send WeeklyBonus/revolver OnWipeLightsFinished");
		PlayerHost.Wait(1);
		Assert.Equal("MYPG_WEEKLY_TOUCH_START", EventAndBonusHelpers.Label("WeeklyBonus/revolver/msgLabel"));
		PlayerHost.Execute("send WeeklyBonus/revolver OnTouch");
		Assert.Equal("MYPG_WEEKLY_TOUCH_STOP", EventAndBonusHelpers.Label("WeeklyBonus/revolver/msgLabel"));
		PlayerHost.Execute("send WeeklyBonus/revolver OnTouch");
		PlayerHost.Wait(5);
		// The capsule the revolver stopped on (its fix mark shown) is the slot the server said was won; the result popup names it.
		var revolver = PlayerHost.Find("WeeklyBonus/revolver").GetComponent<WeeklyBonusRevolver>();
		int index = EventAndBonusHelpers.Get<WeeklyBonus.WeeklyBonusData>(revolver, "bonusData").index;
		string won = EventAndBonusHelpers.Label("WeeklyBonus/revolver/bonusPopup/nameLabel");
		Assert.Equal(won, revolver.items[index].name.text);
		Assert.True(revolver.items[index].fix.gameObject.activeSelf);
		Assert.True(PlayerHost.Find("WeeklyBonus/revolver/bonusPopup").activeSelf);
		Assert.Equal(gran + coin + int.Parse(won.Split('x')[1]) + 50, acc.gran + acc.coin);
		PlayerHost.Execute("send WeeklyBonus/revolver/bonusPopup OnClickClose");
		PlayerHost.Wait(2);
		Assert.Null(PlayerHost.Find("WeeklyBonus"));
		Assert.NotNull(PlayerHost.Find("LoginBonus"));
	}

	[Fact]
	public void LoginBonusMarksTodaysRewardReceived()
	{
		EventAndBonusHelpers.api.dailyBonus = true;
		var acc = EventAndBonusHelpers.Account;
		int gran = acc.gran;
		ToMyPage();
		// The weekly bonus comes first; ending it hands on to the login bonus.
		PlayerHost.Execute("send WeeklyBonus OnFinished");
		PlayerHost.Wait(3);
		EventAndBonusHelpers.api.dailyBonus = false;
		// Day 1's cell is marked got and the popup names its reward, which the server granted with home/.
		Assert.True(PlayerHost.Find("LoginBonus/itemsArea/items/alreadyGetMask").activeSelf);
		Assert.False(PlayerHost.Find("LoginBonus/itemsArea/items#2/alreadyGetMask").activeSelf);
		Assert.Equal("CMN_ITEMS_FORMAT Gran x50 50", EventAndBonusHelpers.Label("LoginBonus/bonusNameLabel"));
		Assert.Equal(1, acc.loginDays);
		Assert.True(acc.gran >= gran + 50);
		PlayerHost.Execute("send LoginBonus OnTapToHidePopup");
		PlayerHost.Execute("send LoginBonus OnTapToFinish");
		PlayerHost.Wait(1);
		Assert.Null(PlayerHost.Find("LoginBonus"));
		// A second home/ in the same login brings no bonus again.
		EventAndBonusHelpers.api.dailyBonus = true;
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
		PlayerHost.Wait(3);
		EventAndBonusHelpers.api.dailyBonus = false;
		Assert.Null(PlayerHost.Find("WeeklyBonus"));
		Assert.Equal(1, acc.loginDays);
	}

	[Fact]
	public void SpecialLoginBonusOpensFirstThenTheWeeklyBonusFollows()
	{
		// GAME_SERVER_DAILY_BONUS=special: home/ flags the special bonus besides the daily ones.
		EventAndBonusHelpers.api.dailyBonus = EventAndBonusHelpers.api.specialBonus = true;
		int gran = EventAndBonusHelpers.Account.gran;
		ToMyPage();
		EventAndBonusHelpers.api.dailyBonus = EventAndBonusHelpers.api.specialBonus = false;
		// It opens over My Page first, alone, with the bonus home/ granted.
		Assert.Equal("CMN_ITEMS_FORMAT Gran x1000 1000", EventAndBonusHelpers.Label("SpecialLoginBonus/bonusNameLabel"));
		Assert.Null(PlayerHost.Find("WeeklyBonus"));
		// Closed, My Page goes on with the weekly bonus.
		PlayerHost.Execute("send SpecialLoginBonus OnClickClose");
		PlayerHost.Wait(2);
		Assert.Null(PlayerHost.Find("SpecialLoginBonus"));
		Assert.NotNull(PlayerHost.Find("WeeklyBonus"));
		Assert.True(EventAndBonusHelpers.Account.gran >= gran + 1000);
	}

	[Fact]
	public void ProtectResultShowsTheLastDecidedDayAfterTheLoginBonus()
	{
		// The first home/ of a login with the bonus says protect_result: it follows the login bonus.
		EventAndBonusHelpers.api.dailyBonus = true;
		ToMyPage();
		EventAndBonusHelpers.api.dailyBonus = false;
		PlayerHost.Execute("send WeeklyBonus OnFinished");
		PlayerHost.Wait(3);
		PlayerHost.Execute("send LoginBonus OnTapToHidePopup");
		PlayerHost.Execute("send LoginBonus OnTapToFinish");
		PlayerHost.Wait(2);
		// Yesterday's result (today's is undecided), as the history reads it.
		var day = EventAndBonusHelpers.Account.protectHistory[EventAndBonusHelpers.Account.protectHistory.Count - 2];
		Assert.Equal(day["day"], EventAndBonusHelpers.Label("ProtectResultPopup/dayResult/dateLabel"));
		Assert.Equal(day["hp"] + "/10000", EventAndBonusHelpers.Label("ProtectResultPopup/dayResult/hpLabel"));
		Assert.Equal((int)day["success"] == 1, PlayerHost.Find("ProtectResultPopup/dayResult/successMark").activeSelf);
		PlayerHost.Execute("send ProtectResultPopup OnClickClose");
		PlayerHost.Wait(1);
		Assert.Null(PlayerHost.Find("ProtectResultPopup"));
	}

	[Fact]
	public void DarknessShopWelcomeBonusCountsTheVisitAndMarksTodaysReward()
	{
		// GAME_SERVER_DAILY_BONUS=darkness: the darkness shop's first visit of a login carries its welcome bonus.
		EventAndBonusHelpers.api.darknessBonus = true;
		var acc = EventAndBonusHelpers.Account;
		int coin = acc.coin;
		ToMyPage();
		PlayerHost.Execute("send MyPage/shopEntrance OnClickGotoShop");
		PlayerHost.Wait(3);
		// Over the shop (its mask up): the welcome count in place of the login day, day 1 got, its reward named and granted.
		Assert.True(PlayerHost.Find("ShopDarkness/welcomeBonusMask").activeSelf);
		Assert.Equal("1", EventAndBonusHelpers.Label("DarknessLoginBonus/welcomeCountLabel"));
		Assert.False(PlayerHost.Find("DarknessLoginBonus/loginDayGroup").activeSelf);
		Assert.True(PlayerHost.Find("DarknessLoginBonus/itemsArea/items/alreadyGetMask").activeSelf);
		Assert.False(PlayerHost.Find("DarknessLoginBonus/itemsArea/items#2/alreadyGetMask").activeSelf);
		Assert.False(PlayerHost.Find("DarknessLoginBonus/itemsArea/items#5").activeSelf);
		Assert.Equal("CMN_ITEMS_FORMAT Coin x300 300", EventAndBonusHelpers.Label("DarknessLoginBonus/bonusNameLabel"));
		Assert.Equal(coin + 300, acc.coin);
		PlayerHost.Execute("send DarknessLoginBonus OnTapToHidePopup");
		PlayerHost.Execute("send DarknessLoginBonus OnTapToFinish");
		PlayerHost.Wait(1);
		Assert.Null(PlayerHost.Find("DarknessLoginBonus"));
		Assert.False(PlayerHost.Find("ShopDarkness/welcomeBonusMask").activeSelf);
		// Back in the shop in the same login: no second welcome.
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShopDarkness, null);
		PlayerHost.Wait(3);
		EventAndBonusHelpers.api.darknessBonus = false;
		Assert.Null(PlayerHost.Find("DarknessLoginBonus"));
		Assert.Equal(1, acc.welcomeDays);
	}

	const string SurveyRow = "Mission/grid/itemPrefab#2";

	/// <summary>My Page's mission list, its normal missions' survey row (enquete 1 of the server stand-in) tapped: it opens the survey.</summary>
	static void OpenSurvey()
	{
		if (PlayerHost.Find("Mission") == null)
		{
			ToMyPage();
			PlayerHost.Execute("send MyPage OnPressMenu Mission");
			PlayerHost.Wait(1);
			PlayerHost.Execute("send Mission OnClickTab 2");
			PlayerHost.Wait(1);
		}
		PlayerHost.Execute("click " + SurveyRow);
		PlayerHost.Wait(2);
	}

	static void Choose(string text)
	{
		var option = PlayerHost.Find("UserEnquete/mainPopup/answerPage/selectField").GetComponentsInChildren<UILabel>().First(l => l.text == text);
		// Rows share one name, so the tap goes to the row's toggle itself.
		option.transform.parent.GetComponentInChildren<UIToggle>().gameObject.SendMessage("OnClick");
		PlayerHost.Frames(5);
	}

	[Fact]
	public void SurveyAnsweredAndSent()
	{
		OpenSurvey();
		Assert.Equal("A short survey about the game: three questions.", EventAndBonusHelpers.Label("UserEnquete/preConfirmPopup/preConfirmDescLabel"));
		PlayerHost.Execute("send UserEnquete ClickPreConfirmYesButton");
		Assert.Equal("Q.1/3", EventAndBonusHelpers.Label("UserEnquete/mainPopup/answerPage/qNoLabel"));
		Choose("Every week");
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		Assert.Equal("Which modes do you like?", EventAndBonusHelpers.Label("UserEnquete/mainPopup/answerPage/qDescLabel"));
		Choose("Quests");
		Choose("Guild battles");
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		PlayerHost.Execute("type UserEnquete/mainPopup/answerPage/textField/input More events \"please\"");
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		// The summary is shown; next sends.
		Assert.False(PlayerHost.Find("UserEnquete/mainPopup/answerPage").activeSelf);
		int gran = EventAndBonusHelpers.Account.gran;
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		PlayerHost.Wait(2);
		Assert.Equal("{\"qno1\":{\"text\":\"\", \"opt\":[2]},\"qno2\":{\"text\":\"\", \"opt\":[1,3]},\"qno3\":{\"text\":\"More events \\\"please\\\"\", \"opt\":[]}}", EventAndBonusHelpers.Account.enqueteAnswers[1]);
		Assert.Equal(gran + 100, EventAndBonusHelpers.Account.gran);
		Assert.Equal("Thank you for answering! 100 gran were sent.", Alert.cautionDesc);
		// The mission row shows the survey done, and the survey closed.
		Assert.Equal("100%", EventAndBonusHelpers.Label(SurveyRow + "/rateLabel"));
		Assert.True(PlayerHost.Find(SurveyRow + "/getMark").activeSelf);
		Assert.Null(PlayerHost.Find("UserEnquete"));
	}

	[Fact]
	public void UnansweredRequiredQuestionIsRefusedAndAnsweredSurveyDoesNotOpenAgain()
	{
		int sent = EventAndBonusHelpers.api.requests.Count(r => r.Key.Trim('/') == "home/enquete/answer");
		OpenSurvey();
		PlayerHost.Execute("send UserEnquete ClickPreConfirmYesButton");
		Alert.cautionDesc = null;
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		Assert.Equal("UENQ_NOANSWER_STATE", Alert.cautionDesc);
		Assert.Equal("Q.1/3", EventAndBonusHelpers.Label("UserEnquete/mainPopup/answerPage/qNoLabel"));
		// An answer longer than the text question's limit (40) is refused too.
		Choose("Every day");
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		PlayerHost.Execute("type UserEnquete/mainPopup/answerPage/textField/input " + new string('a', 41));
		PlayerHost.Execute("send UserEnquete SetNextQuestion");
		Assert.Equal("UENQ_TEXT_LIMIT_FORMAT 40 41", Alert.cautionDesc);
		Assert.Equal(sent, EventAndBonusHelpers.api.requests.Count(r => r.Key.Trim('/') == "home/enquete/answer"));
		// Once answered, the survey is refused when opened again.
		EventAndBonusHelpers.Account.enqueteAnswers[1] = "{}";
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
		Assert.Equal("Protect the shrine", EventAndBonusHelpers.Get<UILabel>(banner, "battleName").text);
		PlayerHost.Execute("send " + PlayerHost.PathOf(banner.gameObject) + " OnPressProtectEvent");
		PlayerHost.Wait(2);
		Assert.StartsWith("CMN_REMAIN_DAYS_FORMAT ", EventAndBonusHelpers.Label("ProtectEvent/remainLabel"));
		PlayerHost.Execute("send ProtectEvent OnPressHistory");
		PlayerHost.Wait(2);
		// The day rows (the wave view's header is a day row too).
		var days = PlayerHost.Find("ProtectHistory").GetComponentsInChildren<ProtectEvent.ProtectHistoryDatePrefab>().Where(d => d.name != "headerViewer").ToArray();
		var history = EventAndBonusHelpers.Account.protectHistory;
		Assert.Equal(history.Count, days.Length);
		Assert.Equal(history[0]["day"], EventAndBonusHelpers.Get<UILabel>(days[0], "dateLabel").text);
		Assert.True(EventAndBonusHelpers.Get<GameObject>(days[days.Length - 1], "undecidedMark").activeSelf);
		days[0].OnTapDetailButton();
		var waves = PlayerHost.Find("ProtectHistory").GetComponentsInChildren<ProtectEvent.ProtectHistoryWavePrefab>();
		Assert.Equal(3, waves.Length);
		var wave = (Dictionary<string, object>)((object[])history[0]["waves"])[0];
		Assert.Equal("Defeated " + wave["score"], EventAndBonusHelpers.Get<UILabel>(waves[0], "scoreLabel").text);
		Assert.Equal(history[0]["day"], EventAndBonusHelpers.Get<UILabel>(PlayerHost.Find("ProtectHistory/headerViewer").GetComponent<ProtectEvent.ProtectHistoryDatePrefab>(), "dateLabel").text);
		PlayerHost.Execute("send ProtectHistory OnTapCloseButton");
		Assert.Null(PlayerHost.Find("ProtectHistory"));
	}

	/// <summary>My Page's share event banner opens the event.</summary>
	static void OpenShareEvent()
	{
		ToMyPage();
		PlayerHost.Execute("send MyPage/shareEventInfo OnPressShareEvent");
		PlayerHost.Wait(2);
	}

	/// <summary>The tab of panel N (1 top, 2 enemy list, 3 guild shares) tapped.</summary>
	static void Tab(int n)
	{
		PlayerHost.Execute("send ShareEvent OnPressTab " + (n - 1));
		PlayerHost.Wait(2);
	}

	[Fact]
	public void ShareEventListsItsEnemiesAndShowsOnesDetail()
	{
		OpenShareEvent();
		Assert.Equal("CMN_EVENT_INFO", EventAndBonusHelpers.Label("ShareEvent/titleLabel"));
		Assert.StartsWith("CMN_REMAIN_DAYS_FORMAT ", EventAndBonusHelpers.Label("ShareEvent/remainLabel"));
		Tab(2);
		Assert.Equal("ESHARE_ENEMY_LIST", EventAndBonusHelpers.Label("ShareEvent/titleLabel"));
		var row = "ShareEvent/panels#2/scrollView/itemPrefab";
		Assert.Equal(new[] { "Stone Golem", "Flame Wyrm", "Frost Witch" }, new[] { "", "#2", "#3" }.Select(n => EventAndBonusHelpers.Label(row + "/name" + n)).ToArray());
		// The row's second button: the Flame Wyrm's detail.
		PlayerHost.Execute("send " + row + " OnPressButton 1");
		PlayerHost.Wait(1);
		var detail = PlayerHost.Find("ShareEvent/panels#2/detailPopup");
		Assert.True(detail.activeSelf);
		Assert.Equal("Ashes follow it", EventAndBonusHelpers.Label("ShareEvent/panels#2/detailPopup/titleLabel"));
		Assert.Single(detail.GetComponentsInChildren<ShareEventEnemyDetailQuestItem>());
	}

	[Fact]
	public void ShareEventBattleDefeatsTheEnemyAndShowsTheReward()
	{
		OpenShareEvent();
		Tab(3);
		var enemy = PlayerHost.Find("ShareEvent/panels#3/scrollView/itemPrefab").GetComponent<ShareEvent.GuildShareItem>().data;
		PlayerHost.Execute("send ShareEvent/panels#3/scrollView/itemPrefab OnPressButton");
		PlayerHost.Wait(2);
		Assert.Equal(enemy.byword, EventAndBonusHelpers.Label("ShareEventBattle/titleLabel"));
		// The finder may share it with the guild, once.
		PlayerHost.Execute("send ShareEventBattle OnPressShare");
		PlayerHost.Wait(1);
		Assert.Equal("ESHARE_GUILD_SHARE_FINISH", EventAndBonusHelpers.Label("ShareEventBattle/shareButtonLabel"));
		Assert.Equal("2", EventAndBonusHelpers.Label("ShareEventBattle/remainLabel"));
		PlayerHost.Execute("send ShareEventBattle OnPressBattle");
		int gran = EventAndBonusHelpers.Account.gran;
		PlayerHost.Execute("send ShareEventBattle OnPressBattleStart");
		PlayerHost.Wait(2);
		// The battle plays to its ending, tapped; the shared enemy's HP (600) falls to the party's attack, so the reward shows.
		Assert.True(TapBattleEnding());
		PlayerHost.Wait(2);
		Assert.True(PlayerHost.Find("ShareEventBattle/resultPopup").activeSelf);
		Assert.Equal("CMN_ITEMS_FORMAT Gran 300", EventAndBonusHelpers.Label("ShareEventBattle/resultPopup/bonusNameLabel"));
		Assert.Equal(gran + 300, EventAndBonusHelpers.Account.gran);
		Assert.Equal(new[] { 1, 0 }, EventAndBonusHelpers.Account.shareRecord[enemy.eid]);
		PlayerHost.Execute("send ShareEventBattle/resultPopup OnPressButton return");
		PlayerHost.Wait(3);
		// Back on the guild tab, the defeated enemy is gone from the list.
		Assert.Equal("ESHARE_GUILD_SHARE", EventAndBonusHelpers.Label("ShareEvent/titleLabel"));
		Assert.DoesNotContain(PlayerHost.Find("ShareEvent/panels#3").GetComponentsInChildren<ShareEvent.GuildShareItem>(), r => r.data.eid == enemy.eid);
	}

	[Fact]
	public void DranonexHeartGivesItsRewardAndPresentsAreReceived()
	{
		// My Page's devotion button.
		ToMyPage();
		PlayerHost.Execute("send MyPage OnPressDranonex Dranonex");
		PlayerHost.Wait(2);
		const string top = "Dranonex/topPanel";
		Assert.Equal("Akane", EventAndBonusHelpers.Label(top + "/nameLabel"));
		// Heart 1 is full (glowing): tapping it receives its reward, which also releases the next character.
		Assert.True(PlayerHost.Find(top + "/hearts/achievementMark").activeSelf);
		var acc = EventAndBonusHelpers.Account;
		int gran = acc.gran;
		Assert.DoesNotContain(1002L, acc.dxReleased);
		PlayerHost.Execute("send " + top + "/hearts OnTap");
		PlayerHost.Wait(1);
		Assert.Equal("CMN_GET_ITEMS_FORMAT Gran x200 200 CMN_ITEM_UNIT", EventAndBonusHelpers.Label(top + "/missionPopup/bonusPopup/itemName"));
		Assert.Equal("CMN_NOTE_FORMAT A new character can be chosen.", EventAndBonusHelpers.Label(top + "/missionPopup/bonusPopup/sendPlaceDescLabel"));
		Assert.Equal(gran + 200, acc.gran);
		Assert.Contains(1002L, acc.dxReleased);
		// Heart 2 is not full: it only shows its progress.
		PlayerHost.Execute("send " + top + "/hearts#2 OnTap");
		Assert.Equal("4/10", EventAndBonusHelpers.Label(top + "/missionPopup/progressLabel"));
		PlayerHost.Execute("send " + top + "/missionPopup OnPressClose");
		// Two presents wait; "receive all" takes both.
		PlayerHost.Execute("send " + top + " OnPressPresent");
		PlayerHost.Wait(1);
		var rows = PlayerHost.Find(top + "/presentPopup").GetComponentsInChildren<Dranonex.DranonexPresentItem>();
		Assert.Equal(new[] { "SK_PRESENT_FORMAT Gran x100 100", "SK_PRESENT_FORMAT Coin x300 300" }, rows.Select(r => EventAndBonusHelpers.Get<UILabel>(r, "nameLabel").text).ToArray());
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
		Tab(3);
		var row = PlayerHost.Find("ShareEvent/panels#3/scrollView/itemPrefab#3").GetComponent<ShareEvent.GuildShareItem>();
		PlayerHost.Execute("send ShareEvent/panels#3/scrollView/itemPrefab#3 OnPressButton");
		PlayerHost.Wait(2);
		PlayerHost.Execute("send ShareEventBattle OnPressShare");
		PlayerHost.Wait(1);
		PlayerHost.Execute("send ShareEventBattle OnPressShare");
		PlayerHost.Wait(1);
		Assert.Equal("ESHARE_GUILD_SHARE_ERROR", EventAndBonusHelpers.Label("ShareEventBattle/messageLabel"));
		Assert.Single(EventAndBonusHelpers.Account.shared);
		// Another player defeats it before this battle starts: the server answers that it escaped.
		var hp = (Dictionary<int, int>)typeof(GameServer.Api).GetField("shareHp", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(EventAndBonusHelpers.api);
		int left = hp[row.data.eid];
		hp[row.data.eid] = 0;
		PlayerHost.Execute("send ShareEventBattle OnPressBattle");
		PlayerHost.Execute("send ShareEventBattle OnPressBattleStart");
		PlayerHost.Wait(1);
		hp[row.data.eid] = left;
		Assert.Equal("ESHARE_ESCAPE_FORMAT " + row.data.name, EventAndBonusHelpers.Label("ShareEventBattle/messageLabel"));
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

	static long[] SearchResult()
	{
		return PlayerHost.Find("SearchGameData/scrollView").GetComponentsInChildren<CharacterIconBase>().Where(c => c.data != null).Select(c => c.data.mid).ToArray();
	}

	[Fact]
	public void SearchGameDataFindsByNameAndUserDataOnlyWhatThePlayerOwns()
	{
		ToMyPage();
		PlayerHost.Execute("send MyPage OnOpenSubMenu");
		PlayerHost.Execute("send MyPage/_submenu OnPressSubMenu SearchGameData");
		PlayerHost.Wait(2);
		Assert.True(PlayerHost.Find("SearchGameData/main").activeSelf);
		// The game's data: any character by name, asking the server nothing.
		int asked = EventAndBonusHelpers.api.requests.Count(r => r.Key.Trim('/') == "book/search");
		PlayerHost.Execute("type SearchGameData/input Hikari");
		PlayerHost.Execute("send SearchGameData OnTapSearchExecuteButton");
		PlayerHost.Wait(1);
		Assert.Equal(new long[] { 1004 }, SearchResult());
		// The player's data: the server answers only what the player owns (the starting three, not Hikari).
		PlayerHost.Execute("send SearchGameData/selectSearchModeButtons#2 OnTapThisButton");
		PlayerHost.Wait(1);
		Assert.Equal(asked + 1, EventAndBonusHelpers.api.requests.Count(r => r.Key.Trim('/') == "book/search"));
		Assert.Empty(SearchResult());
		PlayerHost.Execute("type SearchGameData/input Aoi");
		PlayerHost.Execute("send SearchGameData OnTapSearchExecuteButton");
		PlayerHost.Wait(1);
		Assert.Equal(new long[] { 1002 }, SearchResult());
		// An empty search asks nothing and keeps the rows.
		PlayerHost.Execute("type SearchGameData/input \"\"");
		PlayerHost.Execute("send SearchGameData OnTapSearchExecuteButton");
		PlayerHost.Wait(1);
		Assert.Equal(asked + 2, EventAndBonusHelpers.api.requests.Count(r => r.Key.Trim('/') == "book/search"));
		Assert.Equal(new long[] { 1002 }, SearchResult());
	}

	/// <summary>My Page's debug menu, its last entry: the cross-promotion.</summary>
	static void OpenCroProCampaign()
	{
		EventAndBonusHelpers.api.debug = true;
		try
		{
			ToMyPage();
			// The debug menu's last entry opens the cross-promotion.
			PlayerHost.Execute("send MyPage OnOpenSubMenu");
			PlayerHost.Execute("send MyPage/_submenu ShowDebugMenu");
			PlayerHost.Execute("click MyPage/_submenu/debugMenuTable/debugMenuItemPrefab#13");
			PlayerHost.Wait(2);
		}
		finally { EventAndBonusHelpers.api.debug = false; }
	}

	[Fact]
	public void CroProCampaignIsEnteredAndItsMissionRewardReceivedOnce()
	{
		OpenCroProCampaign();
		Assert.True(PlayerHost.Find("CroProCampaign/main").activeSelf);
		PlayerHost.Execute("send CroProCampaign/scrollView/prefab OnTapThis");
		PlayerHost.Wait(2);
		Assert.Equal("CRPR_ENTRY_YET", EventAndBonusHelpers.Label("CroProCampaign/statusLabel"));
		Assert.Equal("CRPR_MISSION_NOT_ACHIEVED", EventAndBonusHelpers.Label("CroProCampaign/scrollView#2/prefab/recieveButtonLabel"));
		// Entering: the server's message, then the campaign reloaded as started, its missions achieved.
		PlayerHost.Execute("send CroProCampaign OnTapUpdateButton");
		PlayerHost.Wait(1);
		Assert.Equal("You entered the campaign.", Alert.cautionDesc);
		PlayerHost.Execute("send Alert OnPressClose");
		PlayerHost.Wait(2);
		Assert.Equal("CRPR_ENTRY_ALREADY", EventAndBonusHelpers.Label("CroProCampaign/statusLabel"));
		Assert.Equal("CRPR_MISSION_ACHIEVED", EventAndBonusHelpers.Label("CroProCampaign/scrollView#2/prefab/recieveButtonLabel"));
		var acc = EventAndBonusHelpers.Account;
		int gran = acc.gran;
		PlayerHost.Execute("send CroProCampaign/scrollView#2/prefab OnTapReceiveButton");
		PlayerHost.Wait(1);
		Assert.Equal("Gran×300", EventAndBonusHelpers.Label("CroProCampaign/rewardLabel"));
		Assert.Equal(gran + 300, acc.gran);
		PlayerHost.Execute("send CroProCampaign OnTapCloseRewardPopupButton");
		PlayerHost.Wait(2);
		Assert.Equal("CRPR_MISSION_RECEIVED_REWARD", EventAndBonusHelpers.Label("CroProCampaign/scrollView#2/prefab/recieveButtonLabel"));
		// Asked again, the reward is not given twice.
		PlayerHost.Execute("send CroProCampaign/scrollView#2/prefab OnTapReceiveButton");
		PlayerHost.Wait(1);
		Assert.Equal(gran + 300, acc.gran);
	}

	[Fact]
	public void CroProCampaignEntryForAnotherGameLeavesNoLoadingOverTheScreen()
	{
		OpenCroProCampaign();
		PlayerHost.Execute("send CroProCampaign OnTapForOtherGameButton");
		PlayerHost.Execute("send CroProCampaign/scrollView/prefab OnTapThis");
		PlayerHost.Wait(2);
		var loading = EventAndBonusHelpers.Get<Loading>(MonoSingleton<SceneManager>.instance, "loading");
		Assert.False(loading.gameObject.activeSelf);
		// The entry answered with no message to show: the screen is free again at once.
		EventAndBonusHelpers.api.failOnce["cropro/entry"] = new KeyValuePair<int, Dictionary<string, object>>(0, new Dictionary<string, object>());
		PlayerHost.Execute("send CroProCampaign OnTapRecordButton");
		PlayerHost.Wait(1);
		Assert.Contains("cropro/entry", EventAndBonusHelpers.api.requests.Select(r => r.Key.Trim('/')));
		Assert.False(loading.gameObject.activeSelf);
	}
}
