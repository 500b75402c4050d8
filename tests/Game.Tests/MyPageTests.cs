using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>My Page: the start path a new player types, from the title to My Page, and the nickname's checks.</summary>
[Collection("game")]
public class MyPageTests
{
	/// <summary>New account: tap the title, choose to skip the tutorial, start; ends on the nickname screen.</summary>
	static void StartToNickname()
	{
		// A new player: the account starts in the tutorial.
		GameWorld.server.api.newAccountTutorial = 1;
		GameWorld.Boot();
		PlayerHost.Execute("press Title");
		PlayerHost.Execute("send Title OnPressTutorialSkip");
		PlayerHost.Execute("send Title OnPressStart");
		PlayerHost.Wait(3f);
		GameWorld.server.api.newAccountTutorial = 0;
		Assert.NotNull(PlayerHost.Find("TutorialNickname/nickname"));
	}

	static int NameRequests()
	{
		return GameWorld.server.api.requests.Count(r => r.Key.StartsWith("tutorial/username"));
	}

	[Fact]
	public void TypedNicknameReachesMyPage()
	{
		StartToNickname();
		PlayerHost.Execute("type TutorialNickname/nickname Hana");
		PlayerHost.Execute("send TutorialNickname OnClickDone");
		PlayerHost.Wait(3f);
		// My Page shows the home answer (no guild yet); on a first access the news opens over it.
		Assert.True(PlayerHost.Find("MyPage").activeSelf);
		Assert.Equal("GLD_NOT_BELONG", PlayerHost.Find("MyPage/guildNameLabel").GetComponent<UILabel>().text);
		Assert.Equal("Hana", MonoSingleton<DataManager>.instance.userName);
		// The header (shown as My Page's scene file asks) carries the nickname and the server's player data.
		MonoSingleton<SceneManager>.instance.ShowHeader(true);
		var header = MonoSingleton<SceneManager>.instance.GetHeader();
		Assert.Equal("Hana", header._name.text);
		Assert.Equal("100", header._coin.text);
		var req = GameWorld.server.api.requests.Last(r => r.Key.StartsWith("tutorial/username"));
		Assert.Equal("Hana", req.Value["name"]);
	}

	/// <summary>Handover on a new device: the id and password typed in the title's handover view; a second press while the
	/// first login runs starts no other, and the account taken over reaches My Page.</summary>
	[Fact]
	public void HandoverPressedTwiceTakesOverTheAccountOnce()
	{
		var me = GameWorld.Login();
		me.hoid = "H" + me.uid;
		me.hopass = "pass1";
		GameWorld.Boot();
		int changes = Requests("auth/change_user"), logins = Requests("auth/direct_auth");
		PlayerHost.Execute("send Title OnPressHandover");
		PlayerHost.Execute("type Title/handoverView/handoverId " + me.hoid);
		PlayerHost.Execute("type Title/handoverView/handoverPass pass1");
		PlayerHost.Execute("send Title OnPressHandoverExecute");
		PlayerHost.Execute("send Title OnPressHandoverExecute");
		PlayerHost.Wait(5f);
		Assert.Equal(changes + 1, Requests("auth/change_user"));
		Assert.Equal(logins + 1, Requests("auth/direct_auth"));
		Assert.Equal(me.acc, MonoSingleton<DataManager>.instance.acc);
		Assert.True(PlayerHost.Find("MyPage").activeSelf);
	}

	[Fact]
	public void NgWordOrEmptyNicknameIsRefused()
	{
		StartToNickname();
		int sent = NameRequests();
		Alert.cautionDesc = null;
		PlayerHost.Execute("type TutorialNickname/nickname badword");
		PlayerHost.Execute("send TutorialNickname OnClickDone");
		PlayerHost.Wait(1f);
		Assert.Equal("CMN_CANT_SET_NG_WORD", Alert.cautionDesc);
		Assert.Equal(sent, NameRequests());

		PlayerHost.Execute("type TutorialNickname/nickname \"\"");
		PlayerHost.Execute("send TutorialNickname OnClickDone");
		Assert.Equal("TTRL_NOT_INPUT_NAME", PlayerHost.Find("TutorialNickname/warning/warnLabel").GetComponent<UILabel>().text);
		PlayerHost.Wait(2f);
		Assert.Equal(sent, NameRequests());
		Assert.NotEqual(SceneId.MyPage, MonoSingleton<SceneManager>.instance.CurrentSceneId);
	}
	/// <summary>A new player named Hana on My Page, reached from the title: a first access, so the news opens over it.</summary>
	internal static void ToMyPage()
	{
		StartToNickname();
		PlayerHost.Execute("type TutorialNickname/nickname Hana");
		PlayerHost.Execute("send TutorialNickname OnClickDone");
		PlayerHost.Wait(4f);
	}

	static string Label(string path)
	{
		return PlayerHost.Find(path).GetComponent<UILabel>().text;
	}

	static int Requests(string url)
	{
		return GameWorld.server.api.requests.Count(r => r.Key.Trim('/') == url);
	}

	[Fact]
	public void FirstAccessOpensTheNewsAndATopicOpensInTheWebView()
	{
		ToMyPage();
		// The news genre with unread topics comes first, newest first, five a page.
		Assert.Equal("News 1", Label("Announce/itemTable/itemPrefab/titleLabel"));
		Assert.Equal(5, PlayerHost.Find("Announce/itemTable").transform.childCount);
		Assert.Equal("7", Label("Announce/UnreadNum_Announce/_sprite/_label"));
		Assert.Equal("1/2", Label("Announce/pager/countLabel"));
		PlayerHost.Execute("send Announce/itemTable/itemPrefab OnTap");
		PlayerHost.Wait(1f);
		// The topic's page opens in the web view, and once the server has it read one news item fewer is unread.
		var web = PlayerHost.Find("AnnounceWebView/webViewObject").GetComponent<WebViewObject>();
		Assert.Equal("https://app.gameserver.example/game/static/announce_1.html", web.url);
		Assert.Equal("n1", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "announce/read").Value["nid"]);
		Assert.Equal("6", Label("Announce/UnreadNum_Announce/_sprite/_label"));
		Assert.False(PlayerHost.Find("Announce/itemTable/itemPrefab/newMark").activeSelf);
		// Closing both returns to My Page.
		PlayerHost.Execute("send AnnounceWebView OnClickCancel");
		PlayerHost.Execute("send Announce OnClickCancel");
		Assert.Null(PlayerHost.Find("Announce"));
		Assert.Equal(SceneId.MyPage, MonoSingleton<SceneManager>.instance.CurrentSceneId);
	}

	[Fact]
	public void PagerTurnsToTheLastPageAndNoFurther()
	{
		ToMyPage();
		PlayerHost.Execute("send Announce/pager OnTapNext");
		PlayerHost.Wait(1f);
		Assert.Equal("News 6", Label("Announce/itemTable/itemPrefab/titleLabel"));
		Assert.Equal(2, PlayerHost.Find("Announce/itemTable").transform.childCount);
		Assert.Equal("2/2", Label("Announce/pager/countLabel"));
		Assert.False(PlayerHost.Find("Announce/pager/nextBtn").activeSelf);
		// Past the last page nothing is asked; the page picker's choice of the page shown asks nothing either.
		int asked = Requests("announce");
		PlayerHost.Execute("send Announce/pager OnTapNext");
		PlayerHost.Execute("send Announce/pager OnTapCenter");
		PlayerHost.Execute("send Announce/pager/pagerPopup OnTapDecide");
		PlayerHost.Wait(1f);
		Assert.Equal(asked, Requests("announce"));
		Assert.False(PlayerHost.Find("Announce/pager/pagerPopup").activeSelf);
		// Picking page 1 in the picker goes back to it.
		PlayerHost.Execute("send Announce/pager OnTapCenter");
		PlayerHost.Execute("send Announce/pager/pagerPopup OnTapDown");
		PlayerHost.Execute("send Announce/pager/pagerPopup OnTapDecide");
		PlayerHost.Wait(1f);
		Assert.Equal("News 1", Label("Announce/itemTable/itemPrefab/titleLabel"));
		Assert.Equal("1/2", Label("Announce/pager/countLabel"));
	}

	[Fact]
	public void ServerCancelShowsItsMessageAndSendsThePlayerWhereItSays()
	{
		ToMyPage();
		PlayerHost.Execute("send Announce OnClickCancel");
		// The server refuses the news (status 8, Cancel): its message, the scene to leave and the scene to go to.
		GameWorld.server.api.failOnce["announce"] = new KeyValuePair<int, Dictionary<string, object>>(8, new Dictionary<string, object>
		{
			{ "title", "News" }, { "msg", "The news is closed for now" }, { "remv", (int)SceneId.Announce }, { "next", (int)SceneId.Title },
		});
		PlayerHost.Execute("send MyPage OnPressNews null");
		PlayerHost.Wait(1f);
		Assert.Equal("The news is closed for now", Label("Alert/cancelMessage"));
		Assert.True(PlayerHost.Find("Alert/cancelView").activeSelf);
		PlayerHost.Execute("send Alert OnPressClose");
		PlayerHost.Wait(2f);
		Assert.Null(PlayerHost.Find("Announce"));
		Assert.Null(PlayerHost.Find("Alert"));
		Assert.Equal(SceneId.Title, MonoSingleton<SceneManager>.instance.CurrentSceneId);
	}

	[Fact]
	public void ServerErrorCodeShowsTheCodeAndHomeGoesToTheTitle()
	{
		ToMyPage();
		PlayerHost.Execute("send Announce OnClickCancel");
		// Status 1 (server error) with the server's error code: shown, no retry; "home" returns to the title.
		GameWorld.server.api.failOnce["announce"] = new KeyValuePair<int, Dictionary<string, object>>(1, new Dictionary<string, object> { { "errorcode", "E42" } });
		PlayerHost.Execute("send MyPage OnPressNews null");
		PlayerHost.Wait(1f);
		Assert.True(PlayerHost.Find("Alert/errorCodeView").activeSelf);
		Assert.Equal("ALERT_UNEXPECTED_ERROR", Label("Alert/errorTitle"));
		PlayerHost.Execute("send Alert OnPressHome");
		PlayerHost.Wait(2f);
		Assert.Equal(SceneId.Title, MonoSingleton<SceneManager>.instance.CurrentSceneId);
	}
	[Fact]
	public void TipsShowTheirPagesSaveTheCheckAndLeadToTheirScreen()
	{
		ToMyPage();
		PlayerHost.Execute("send Announce OnClickCancel");
		// The rookie ranking's help button on My Page opens its tips: two pages, the second with a button to its screen.
		PlayerHost.Execute("send MyPage/_subHeader/rookieRankingMenu OnClickHelp");
		PlayerHost.Wait(2f);
		Assert.Equal(2, PlayerHost.Find("Tips/main/scrollView/centerOnChild").transform.childCount);
		Assert.Equal("Go", Label("Tips/main/scrollView/centerOnChild/contentPrefab#2/buttonLabel"));
		Assert.False(PlayerHost.Find("Tips/checkBox").GetComponent<UIToggle>().value);
		// "Don't show again" is saved when the tips close, and shown checked the next time.
		PlayerHost.Execute("click Tips/checkBox");
		PlayerHost.Execute("send Tips OnClickCancel");
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("Tips"));
		Assert.Equal(1, GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "tips/save").Value["check"]);
		PlayerHost.Execute("send MyPage/_subHeader/rookieRankingMenu OnClickHelp");
		PlayerHost.Wait(2f);
		Assert.True(PlayerHost.Find("Tips/checkBox").GetComponent<UIToggle>().value);
		// Closing unchanged saves nothing; the page's button goes to its screen (the colosseum for the rookie ranking).
		int saves = Requests("tips/save");
		PlayerHost.Execute("send Tips/main/scrollView/centerOnChild/contentPrefab#2 OnTapButton");
		PlayerHost.Wait(2f);
		Assert.Equal(saves, Requests("tips/save"));
		Assert.Equal(SceneId.Colosseum, MonoSingleton<SceneManager>.instance.CurrentSceneId);
	}

	static void OpenConfig()
	{
		PlayerHost.Execute("send MyPage OnOpenSubMenu");
		PlayerHost.Execute("send MyPage/_submenu OnPressSubMenu Config");
		PlayerHost.Wait(1f);
	}

	[Fact]
	public void SettingsAreKeptAndTheSoundFollows()
	{
		OnMyPage();
		OpenConfig();
		var bgm = PlayerHost.Find("ConfigMenu/configPopup/1").GetComponent<UIScrollBar>();
		Assert.Equal(1f, bgm.value);
		// The BGM bar to zero is heard at once, saved only once the server has the settings; the push notice off.
		PlayerHost.Execute("type ConfigMenu/configPopup/1 0");
		PlayerHost.Execute("send ConfigMenu/configPopup OnVolumeChange ConfigMenu/configPopup/1");
		Assert.Equal(0f, MonoSingleton<SoundManager>.instance.BGMVolume);
		Assert.Equal(1f, PlayerPrefs.GetFloat("ConfigMenu:Volume:1", 1f));
		PlayerHost.Execute("click ConfigMenu/configPopup/12");
		PlayerHost.Execute("send ConfigMenu/configPopup OnPressClose");
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("ConfigMenu"));
		Assert.False(GameWorld.Me().push[12]);
		// Opened again: both kept, and the sound stays off.
		OpenConfig();
		Assert.Equal(0f, PlayerHost.Find("ConfigMenu/configPopup/1").GetComponent<UIScrollBar>().value);
		Assert.False(PlayerHost.Find("ConfigMenu/configPopup/12").GetComponent<UIToggle>().value);
		Assert.Equal(0f, MonoSingleton<SoundManager>.instance.BGMVolume);
	}

	/// <summary>On My Page with the news closed.</summary>
	static void OnMyPage()
	{
		ToMyPage();
		PlayerHost.Execute("send Announce OnClickCancel");
	}

	[Fact]
	public void MyPageShowsTheMainPartyAndATappedMembersStatus()
	{
		OnMyPage();
		var my = PlayerHost.Find("MyPage").GetComponent<MyPage>();
		// The main party (the server's party 1: the three starting characters) stands on the page.
		Assert.True(my._chara.activeSelf);
		Assert.Equal(new long[] { 1001, 1002, 1003 }, my.characters.Select(c => c.chara.data.mid).ToArray());
		// Tapping one shows its status in place of the sub header.
		PlayerHost.Execute("click MyPage/_chara/chara1");
		var name = MonoSingleton<DataManager>.instance.GetCharacter(1002).name;
		Assert.Equal(name, Label("MyPage/_charInfo/_chardata/_name"));
		Assert.Equal("1", Label("MyPage/_charInfo/_chardata/_level"));
		Assert.Equal(my.characters[1].chara.data.hp.ToString(), Label("MyPage/_charInfo/_chardata/_hp"));
		Assert.True(my._charInfo.activeSelf);
		Assert.False(PlayerHost.Find("MyPage/_subHeader").activeSelf);
		// Another is refused while one is selected; once deselected it shows.
		PlayerHost.Execute("click MyPage/_chara/chara2");
		Assert.Equal(name, Label("MyPage/_charInfo/_chardata/_name"));
		PlayerHost.Execute("send MyPage DeselectCharacter");
		Assert.False(my._charInfo.activeSelf);
		PlayerHost.Execute("click MyPage/_chara/chara2");
		Assert.Equal(MonoSingleton<DataManager>.instance.GetCharacter(1003).name, Label("MyPage/_charInfo/_chardata/_name"));
	}

	[Fact]
	public void MyPageShowsTheGuildNameAndTheSubMenuCounts()
	{
		OnMyPage();
		PlayerHost.Execute("send MyPage OnPressMenu Guild");
		PlayerHost.Wait(3f);
		foreach (var line in new[] { "send GuildEntry OnClickPopupCreateName", "type GuildEntry/popupCreateName/guildName Dawn",
			"send GuildEntry/popupCreateName OnClickPopupCreatePolicy", "send GuildEntry/popupCreatePolicy OnClickPopupCreateConfirm",
			"send GuildEntry/popupCreateConfirm OnClickPopupCreateGuild", "send GuildEntry/createConfirmDialog OnTapYes" })
			Assert.DoesNotContain("error", PlayerHost.Execute(line));
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send SceneManager ShowFooter true");
		PlayerHost.Execute("send SceneManager/footer OnPressHome");
		PlayerHost.Wait(4f);
		// Two of the server's players apply to be friends; the one approved greets with a message, the other still waits.
		foreach (var line in new[] { "send MyPage OnOpenSubMenu", "send MyPage/_submenu OnPressSubMenu Friend", "wait 2", "click Friend/approvalViewTab",
			"send Friend OnTabChange Friend/approvalViewTab Friend/approvalView", "wait 1", "send Friend/approvalView/scrollView/prefabItem#1 OnApproval", "wait 1",
			"send SceneManager/footer OnPressHome", "wait 4" })
			PlayerHost.Execute(line);
		Assert.Equal("Dawn", Label("MyPage/guildNameLabel"));
		PlayerHost.Execute("send MyPage OnOpenSubMenu");
		Assert.Equal("1", Label("MyPage/_submenu/friendApprovalNum/_sprite/_label"));
		Assert.Equal("1", Label("MyPage/_submenu/messageNoticeNum/_sprite/_label"));
	}

	[Fact]
	public void GenreTabsListTheirTopics()
	{
		ToMyPage();
		string[] Titles() => PlayerHost.Find("Announce/itemTable").GetComponentsInChildren<UILabel>().Where(l => l.name == "titleLabel").Select(l => l.text).ToArray();
		PlayerHost.Execute("click Announce/mainteTab");
		PlayerHost.Execute("send Announce OnChangeGenre Announce/mainteTab");
		PlayerHost.Wait(1f);
		Assert.Equal(new[] { "Maintenance 1", "Maintenance 2" }, Titles());
		PlayerHost.Execute("click Announce/guideTab");
		PlayerHost.Execute("send Announce OnChangeGenre Announce/guideTab");
		PlayerHost.Wait(1f);
		Assert.Equal(new[] { "How to play 1", "How to play 2" }, Titles());
		// One tab is on at a time.
		Assert.Equal(new[] { false, false, true }, new[] { "newsTab", "mainteTab", "guideTab" }.Select(t => PlayerHost.Find("Announce/" + t).GetComponent<UIToggle>().value));
		Assert.Equal("2", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "announce").Value["genre"].ToString());
		// What is no tab falls back to the news.
		PlayerHost.Execute("send Announce OnChangeGenre Announce/pager");
		PlayerHost.Wait(1f);
		Assert.Equal("News 1", Titles()[0]);
	}

	[Fact]
	public void TipsPagesTurnAndTheMarkerFollows()
	{
		OnMyPage();
		PlayerHost.Execute("send MyPage/_subHeader/rookieRankingMenu OnClickHelp");
		PlayerHost.Wait(2f);
		bool On(int page) => PlayerHost.Find("Tips/pageGrid/" + page).GetComponent<UIToggle>().value;
		Assert.True(On(0) && !On(1));
		Assert.False(PlayerHost.Find("Tips/prevArrow").activeSelf);
		PlayerHost.Execute("send Tips OnTapNext");
		Assert.True(!On(0) && On(1));
		Assert.False(PlayerHost.Find("Tips/nextArrow").activeSelf);
		// Past the last page nothing turns; previous goes back.
		PlayerHost.Execute("send Tips OnTapNext");
		Assert.True(On(1));
		PlayerHost.Execute("send Tips OnTapPrev");
		Assert.True(On(0) && !On(1));
		Assert.True(PlayerHost.Find("Tips/nextArrow").activeSelf);
	}

	[Fact]
	public void HelpButtonsAskTheServerForTheirPageAndShowItsTitle()
	{
		OnMyPage();
		PlayerHost.Execute("send SceneManager ShowFooter true");
		PlayerHost.Execute("send SceneManager/footer OnPressBattle");
		PlayerHost.Wait(2f);
		PlayerHost.Execute("send BattleTop OnClickColosseum");
		PlayerHost.Wait(3f);
		PlayerHost.Execute("send Colosseum/helpButton OnTap");
		PlayerHost.Wait(1f);
		var sent = GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "announce/url").Value;
		Assert.Equal("1/14", sent["type"] + "/" + sent["urlid"]);
		Assert.Equal("Help 14", Label("CommonWebView/titleLabel"));
		Assert.EndsWith("announce_url_1_14.html", PlayerHost.Find("CommonWebView").GetComponent<CommonWebView>().url);
	}

	[Fact]
	public void EventPopupListsTheEventsAndJumpsToTheOnePicked()
	{
		OnMyPage();
		// My Page's carousel holds the running events' banners (their periods).
		Assert.Equal("12/11-12/24", Label("MyPage/eventPopupView/grid/0/label"));
		PlayerHost.Execute("send MyPage OnPressEvent null");
		PlayerHost.Wait(1f);
		// The scene file wires the loader's onLoad to OnLoadAsset.
		PlayerHost.Execute("send EventPopup OnLoadAsset");
		Assert.Equal(4, PlayerHost.Find("EventPopup/table").transform.childCount);
		Assert.Equal("Winter gacha", Label("EventPopup/table/defaultPrefab/title"));
		Assert.Equal("To the gacha", Label("EventPopup/table/defaultPrefab/buttonLabel"));
		Assert.Equal("12,345pt", Label("EventPopup/table/defaultPrefab#2/personal/point"));
		Assert.False(PlayerHost.Find("EventPopup/noEvent").activeSelf);
		// The mystery bags' jump button: the popup goes and the bag screen opens with the event's value.
		PlayerHost.Execute("send EventPopup/table/defaultPrefab#2 OnPressJump");
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("EventPopup"));
		Assert.NotNull(PlayerHost.Find("MysteryBag"));
	}

	[Fact]
	public void ArenaEventEntryIsTakenOnceAndRefusedTheSecondTime()
	{
		OnMyPage();
		PlayerHost.Execute("send MyPage OnPressEvent null");
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send EventPopup OnLoadAsset");
		Alert.cautionDesc = null;
		PlayerHost.Execute("send EventPopup/table/defaultPrefab#3 OnPressJump");
		PlayerHost.Wait(1f);
		Assert.Equal("MYPG_SHINOU_ENTRIED", Alert.cautionDesc);
		Assert.Equal(3, GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "colosseum/event/entry").Value["evid"]);
		PlayerHost.Execute("send EventPopup OnLoadAsset");
		PlayerHost.Execute("send EventPopup/table/defaultPrefab#3 OnPressJump");
		PlayerHost.Wait(1f);
		Assert.Equal("MYPG_SHINOU_ENTRY_ALREADY", Alert.cautionDesc);
	}

	[Fact]
	public void DynamicNoticeBannerOpensItsNoticeAndAUrlBannerItsPage()
	{
		OnMyPage();
		// home/ named two banners: a notice of its own and a web page.
		Assert.Equal(2, PlayerHost.Find("MyPage/_subHeader/dnBannerTable/table").transform.childCount);
		PlayerHost.Execute("send MyPage/_subHeader/dnBannerTable/table/prefab OnTapThis");
		PlayerHost.Wait(2f);
		Assert.Equal(SceneId.DynamicNotice, MonoSingleton<SceneManager>.instance.CurrentSceneId);
		Assert.Equal(1, GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "announce/dynamic").Value["dnid"]);
		Assert.True(PlayerHost.Find("DynamicNotice/main").activeSelf);
		var labels = PlayerHost.Find("DynamicNotice/scrollView").GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
		Assert.Equal(new[] { "Winter festival", "Events every day until 12/24" }, labels);
		Assert.Equal(2, PlayerHost.Find("DynamicNotice/imageTable").transform.childCount);
		// Back goes to My Page; the second banner opens its page in the web view.
		PlayerHost.Execute("send DynamicNotice OnBackKey");
		PlayerHost.Wait(3f);
		PlayerHost.Execute("send MyPage/_subHeader/dnBannerTable/table/prefab#2 OnTapThis");
		PlayerHost.Wait(1f);
		Assert.Equal("https://app.gameserver.example/game/static/notice_2.html", PlayerHost.Find("AnnounceWebView/webViewObject").GetComponent<WebViewObject>().url);
	}

	[Fact]
	public void TermsOpenInTheCommonWebView()
	{
		OnMyPage();
		PlayerHost.Execute("send MyPage OnOpenSubMenu");
		PlayerHost.Execute("send MyPage/_submenu OnPressSubMenu UserPolicy");
		PlayerHost.Wait(1f);
		var web = PlayerHost.Find("CommonWebView").GetComponent<CommonWebView>();
		Assert.Equal("TITLE_TERMS", Label("CommonWebView/titleLabel"));
		Assert.EndsWith(".html", web.url);
		PlayerHost.Execute("send CommonWebView OnClickClose");
		Assert.Null(PlayerHost.Find("CommonWebView"));
	}

	[Fact]
	public void InvitationAnsweredWithoutAMessageFreesTheScreen()
	{
		ToMyPage();
		// Opened from a friend's invitation link: the inviter's id waits until My Page sends it after the news.
		MonoSingleton<DataManager>.instance.invitaterHoid = "1";
		var sent = Requests("invitation/access");
		PlayerHost.Execute("send Announce OnClickCancel");
		PlayerHost.Wait(1f);
		// The server's answer holds no message: no alert, but the loading goes and the id is not kept to send again.
		Assert.True(Requests("invitation/access") > sent);
		Assert.False(MonoSingleton<SceneManager>.instance.isLoadingActive);
		Assert.Null(MonoSingleton<DataManager>.instance.invitaterHoid);
	}
}