using System;
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Guilds: the rules the guild jobs rest on.</summary>
[Collection("game")]
public class GuildTests
{
	[Fact]
	public void PolicyTextsMapBackToTheirValues()
	{
		var policy = new GuildData.GuildPolicyData { policyParam = 1, policyBattle = 2, policyTension = 0, policyChat = 2 };
		// Policy texts are compared through ToString.
		Assert.Equal(GuildData.GuildPolicyData.policyBattleText[2].ToString(), policy.GetPolicyBattleText());
		// The text a drop-down list shows is sent back as its index.
		Assert.Equal(1, policy.GetPolicyTensValue(GuildData.GuildPolicyData.policyTensText[1].ToString()));
		// A text that is no policy keeps the guild's current value.
		Assert.Equal(2, policy.GetPolicyChatValue("no such text"));
		// A value with no text gives an empty string.
		policy.policyParam = 99;
		Assert.Equal(string.Empty, policy.GetPolicyParamText());
	}

	[Fact]
	public void EntryDataReadsGuideLinesAndScouts()
	{
		var data = new GuildData.GuildEntryData(new Dictionary<string, object>
		{
			{ "navi_id", 1002 }, { "scout_cnt", 3 },
			{ "naviact", new object[] { new Dictionary<string, object> { { "voice", "1002_710" }, { "anims", new object[] { "001", "002" } } } } },
		});
		Assert.Equal(1002, data.naviId);
		Assert.Equal(3, data.scoutCount);
		Assert.Equal("1002_710", data.naviActions[0].voice);
		Assert.Equal(new List<string> { "001", "002" }, data.naviActions[0].anims);
		// Without "naviact" the list is empty, not null.
		Assert.Empty(new GuildData.GuildEntryData(new Dictionary<string, object>()).naviActions);
	}

	[Fact]
	public void PopupListRunsOnChangeOnlyForANewValue()
	{
		// A fresh engine state, so objects from earlier tests take no part.
		EngineHost.ResetAll();
		var list = new GameObject("policy").AddComponent<UIScrollablePopupList>();
		list.items = new List<string> { "a", "b" };
		var seen = new List<string>();
		// UIPopupList.current is read inside the handler, which is where it holds the list that
		// changed.
		list.onChange.Add(new EventDelegate(() => seen.Add(UIPopupList.current.value)));
		list.value = "b";
		// The same value again fires no change.
		list.value = "b";
		Assert.Equal(new List<string> { "b" }, seen);
		// Setting the value does not open the list.
		Assert.False(UIPopupList.isOpen);
	}

	internal static string Text(string path) { return PlayerHost.Find(path).GetComponent<UILabel>().text; }

	internal static void Run(params string[] lines)
	{
		foreach (var l in lines)
		{
			var r = PlayerHost.Execute(l);
			// The failing line and its result go into the message.
			Assert.False(r.StartsWith("error"), l + ": " + r);
			// A wait after each line gives its answer time to arrive before the next line.
			PlayerHost.Wait(1f);
		}
	}

	/// <summary>Logs a new player in and opens guild entry as My Page's guild button does.</summary>
	internal static void OpenEntry()
	{
		GameWorld.Boot();
		Run("send Title StartLogin");
		// Gives the login time to finish before entry is opened.
		PlayerHost.Wait(10f);
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
		for (int i = 0; i < 200 && !(PlayerHost.Find("GuildEntry/main")?.activeInHierarchy ?? false); i++) PlayerHost.Wait(1f);
		// On failure, the requests sent so far show how far login got.
		Assert.True(PlayerHost.Find("GuildEntry/main")?.activeInHierarchy ?? false, string.Join(",", GameWorld.server.api.requests.Select(q => q.Key)));
	}

	[Fact]
	public void EntrySearchesGuildsAndAppliesToOne()
	{
		OpenEntry();
		Run("send GuildEntry OnClickPopupRandamSearch");
		var rows = PlayerHost.Find("GuildEntry/popupSearchList/grid").GetComponentsInChildren<Guild.GuildSearchList>(true);
		// At least two guilds are needed, since Azure is picked from these rows below. The message
		// lists the names found.
		Assert.True(rows.Length >= 2, string.Join(",", rows.Select(g => g._data.guildName)));
		// The detail hides while its dialogs show, and OK brings it back.
		Run("press GuildEntry/popupSearchList/grid/guildPrefab", "send GuildEntry/popupDetail OnClickEntry", "send GuildEntry/confirmDialog OnTapYes");
		Assert.Equal("GLD_APPLIED", Text("GuildEntry/msgDialog/labelMessage"));
		Assert.True(PlayerHost.Find("GuildEntry/msgDialog").activeInHierarchy);
		// The same button then withdraws the application.
		Run("send GuildEntry/msgDialog OnTap", "send GuildEntry/popupDetail OnClickEntry", "send GuildEntry/confirmDialog OnTapYes");
		Assert.Equal("GLD_CANCELED_APPLY", Text("GuildEntry/msgDialog/labelMessage"));
		// A guild that already scouted the player takes no application (the server checks it).
		Run("send GuildEntry/msgDialog OnTap", "send GuildEntry/popupDetail OnClickCancel");
		PlayerHost.Find("GuildEntry/popupSearchList").GetComponent<Guild.GuildPopupSearchList>().OnClickPopupDetail(rows.First(g => g._data.guildName == "Azure"));
		Run("send GuildEntry/popupDetail OnClickEntry", "send GuildEntry/confirmDialog OnTapYes");
		// Azure already scouted the player.
		Assert.Equal("GLD_IS_INVITE_ALREADY", Text("GuildEntry/msgDialog/labelMessage"));
	}

	[Fact]
	public void SearchFindsAGuildByItsCodeOrPolicies()
	{
		OpenEntry();
		Run("send GuildEntry OnClickPopupSearch", "type GuildEntry/popupSaerch/searchId G100001", "send GuildEntry/popupSaerch OnClickPopupSearchList");
		// The search panel closes once the list shows.
		Assert.False(PlayerHost.Find("GuildEntry/popupSaerch").activeSelf);
		Assert.Equal(new[] { "Crimson" }, PlayerHost.Find("GuildEntry/popupSearchList/grid").GetComponentsInChildren<Guild.GuildSearchList>().Select(g => g._data.guildName));
		// The ID is cleared so the search goes by the policies.
		Run("send GuildEntry/popupSearchList OnClickCancel", "send GuildEntry OnClickPopupSearch", "type GuildEntry/popupSaerch/searchId",
			"type GuildEntry/popupSaerch/popupListPolicyBattle GLD_POLICY_BATTLE_1", "type GuildEntry/popupSaerch/popupListPolicyChat GLD_POLICY_CHAT_1",
			"send GuildEntry/popupSaerch OnClickPopupSearchList");
		// Only Azure has battle policy 1 and chat policy 1.
		Assert.Equal(new[] { "Azure" }, PlayerHost.Find("GuildEntry/popupSearchList/grid").GetComponentsInChildren<Guild.GuildSearchList>().Select(g => g._data.guildName));
	}

	[Fact]
	public void EntryCreatesAGuildWithItsNameAndPolicies()
	{
		OpenEntry();
		Run("send GuildEntry OnClickPopupCreateName", "send GuildEntry/popupCreateName OnClickPopupCreatePolicy");
		// An empty name is not taken: the warning shows and the policy step stays closed.
		Assert.Equal("GLD_NAME_NOTHING2", Text("GuildEntry/popupCreateName/warnLabel"));
		Assert.True(PlayerHost.Find("GuildEntry/popupCreateName").activeSelf);
		PlayerHost.Wait(2f);
		Run("type GuildEntry/popupCreateName/guildName Daybreak", "send GuildEntry/popupCreateName OnClickPopupCreatePolicy",
			"type GuildEntry/popupCreatePolicy/popupListPolicyChat GLD_POLICY_CHAT_2", "send GuildEntry/popupCreatePolicy OnClickPopupCreateConfirm");
		Assert.Equal("Daybreak", Text("GuildEntry/popupCreateConfirm/guildName"));
		Run("send GuildEntry/popupCreateConfirm OnClickPopupCreateGuild", "send GuildEntry/createConfirmDialog OnTapYes");
		Assert.Equal("GLD_SETUP_DONE", Text("GuildEntry/msgDialog/labelMessage"));
		var sent = GameWorld.server.api.requests.Last(q => q.Key.StartsWith("guild/create")).Value;
		Assert.Equal("Daybreak", sent["name"]);
		Assert.Equal(2, Convert.ToInt32(sent["policychat"]));
	}

	[Fact]
	public void EntryAnswersAScoutAndJoinsTheGuild()
	{
		OpenEntry();
		Run("send GuildEntry OnClickPopupScoutSearch", "press GuildEntry/popupScoutList/grid/guildPrefab",
			"send GuildEntry/popupDetail onClickJoinBtn", "send GuildEntry/confirmDialog OnTapYes");
		// Only the end is checked, as the message starts with more text.
		Assert.EndsWith("GLD_JOINED", Text("GuildEntry/msgDialog/labelMessage"));
		// "1" accepts the scout.
		Assert.Equal("1", GameWorld.server.api.requests.Last(q => q.Key.StartsWith("guild/approvaluser")).Value["ctrl_flg"].ToString());
	}

	/// <summary>Entry and home open with their panels hidden, each shows from its button; a member gets no master menu.</summary>
	[Fact]
	public void PanelsShowFromTheirButtonsTheMasterMenuToTheMasterAlone()
	{
		OpenEntry();
		bool Shown(string path) => PlayerHost.Find(path).activeInHierarchy;
		Assert.DoesNotContain(new[] { "popupBase", "popupSearchList", "popupScoutList", "popupDetail", "popupCreateName", "popupCreatePolicy", "popupCreateConfirm", "msgDialog" }, p => Shown("GuildEntry/" + p));
		Run("send GuildEntry OnClickPopupScoutSearch");
		Assert.True(Shown("GuildEntry/popupScoutList"));
		Assert.False(Shown("GuildEntry/popupScoutList/msgDialog"));
		Run("press GuildEntry/popupScoutList/grid/guildPrefab", "send GuildEntry/popupDetail onClickJoinBtn", "send GuildEntry/confirmDialog OnTapYes", "send GuildEntry/msgDialog OnTap");
		// Joining goes on to the home; wait up to 200 for it.
		Assert.True(GameWorld.WaitFor("GuildHome/main", 200f));
		Assert.DoesNotContain(new[] { "guildHomeMenu", "memberList", "eventView", "masterMenu", "tournamentRewardPopup", "guildHomeTop/dailyGiftPopup" }, p => Shown("GuildHome/" + p));
		Run("send GuildHome OnClickGuildMember");
		Assert.True(Shown("GuildHome/memberList"));
		Assert.False(Shown("GuildHome/designateSubMasterConfirm"));
		Run("send GuildHome/memberList OnClickCancel", "send GuildHome OnClickGuildMenu", "send GuildHome/guildHomeMenu OnClickGuildMasterMenu");
		Assert.True(Shown("GuildHome/guildHomeMenu"));
		// The master button is hidden, and pressing its handler opens nothing.
		Assert.False(Shown("GuildHome/guildHomeMenu/masterMenuBtn"));
		Assert.False(Shown("GuildHome/masterMenu"));
	}

	/// <summary>Creates guild NAME from entry; entry's reload hands the player over to the guild home.</summary>
	internal static void OpenHome(string name)
	{
		OpenEntry();
		Run("send GuildEntry OnClickPopupCreateName", "type GuildEntry/popupCreateName/guildName " + name,
			"send GuildEntry/popupCreateName OnClickPopupCreatePolicy", "send GuildEntry/popupCreatePolicy OnClickPopupCreateConfirm",
			"send GuildEntry/popupCreateConfirm OnClickPopupCreateGuild", "send GuildEntry/createConfirmDialog OnTapYes",
			"send GuildEntry/msgDialog OnTap");
		// Up to 200 waits; the scene check below decides.
		for (int i = 0; i < 200 && !(PlayerHost.Find("GuildHome/main")?.activeInHierarchy ?? false); i++) PlayerHost.Wait(1f);
		Assert.Equal(SceneId.GuildHome, MonoSingleton<SceneManager>.instance.CurrentSceneId);
	}

	[Fact]
	public void HomeShowsTheGuildAndPassesChatMessagesOn()
	{
		// A fixed name serves, as no other test here creates "Twilight".
		OpenHome("Twilight");
		Assert.Equal("Twilight", Text("GuildHome/guildHomeTop/guildName"));
		Run("send GuildHome/guildHomeTop OnClickGuildChat");
		foreach (var text in new[] { "hello guild", "meet at nine" })
		{
			Run("type GuildHome/chatRoom/chatPopup/input " + text, "send GuildHome/chatRoom/chatPopup OnSend");
			// Waits until the third top slot shows the message just sent.
			for (int i = 0; i < 100 && Text("GuildHome/topMessages#3/msg") != text; i++) PlayerHost.Wait(1f);
		}
		// The newest message fills the last of the top panel's three slots; the room lists both.
		Assert.Equal(new[] { "hello guild", "meet at nine" }, new[] { 2, 3 }.Select(i => Text("GuildHome/topMessages#" + i + "/msg")));
		Assert.False(PlayerHost.Find("GuildHome/topMessages#1").activeSelf);
		Assert.Equal(new[] { "hello guild", "meet at nine" }, new[] { 1, 2 }.Select(i => Text("GuildHome/chatRoom/chatPopup/container/item#" + i + "/msg")));
		// A banned word is not sent.
		Run("type GuildHome/chatRoom/chatPopup/input badword here", "send GuildHome/chatRoom/chatPopup OnSend");
		Assert.Equal("CMN_CANT_SAY_NG_WORD", Alert.cautionDesc);
		Assert.False(PlayerHost.Find("GuildHome/chatRoom/chatPopup/container/item#3").activeSelf);
		Run("send GuildHome OnClickGuildMember");
		Assert.Contains(GameWorld.server.api.requests, q => q.Key.StartsWith("guild/member"));
		// Back at the home, the top marks the guild's unread chat count; opening the chat clears the mark, and once
		// the chat is closed (read) the next home marks none.
		GuildJobsTests.EnterHome();
		// Two messages were sent, so the mark reads 2.
		Assert.Equal("2", Text("GuildHome/guildHomeTop/messageNoticeNum/_sprite/_label"));
		Assert.True(PlayerHost.Find("GuildHome/guildHomeTop/messageNoticeNum/_sprite").activeInHierarchy);
		Run("send GuildHome/guildHomeTop OnClickGuildChat");
		Assert.False(PlayerHost.Find("GuildHome/guildHomeTop/messageNoticeNum/_sprite").activeSelf);
		Run("send GuildHome/chatRoom/chatPopup OnClickCancelButton");
		GuildJobsTests.EnterHome();
		Assert.False(PlayerHost.Find("GuildHome/guildHomeTop/messageNoticeNum/_sprite").activeSelf);
	}

	[Fact]
	public void HomeGivesTheDailyGiftOnceAndTheMasterSetsTheNotice()
	{
		OpenHome("Midday");
		// The first tap takes the gift from the server; the second shows the gift kept since.
		Run("send GuildHome/guildHomeTop OnClickDailyGift", "send GuildHome/guildHomeTop OnClickDailyGift");
		// Two taps make one request.
		Assert.Single(GameWorld.server.api.requests, q => q.Key.StartsWith("guild/receivegift"));
		Assert.True(PlayerHost.Find("GuildHome/guildHomeTop/dailyGiftPopup").activeInHierarchy);
		Run("send GuildHome OnClickGuildMenu", "send GuildHome/guildHomeMenu OnClickGuildMasterMenu",
			"send GuildHome/masterMenu OnClickMasterMenuNoticeSetting",
			"type GuildHome/masterMenu/noticeSetting/input Meet at nine",
			"send GuildHome/masterMenu/noticeSetting OnClickRenewNotice");
		Assert.Equal("GLD_UPDATED", Text("GuildHome/masterMenu/noticeSettingDialog/labelMessage"));
		// The master can't leave the guild (the server refuses it).
		Run("send GuildHome/guildHomeMenu OnClickLeaveGuildBtn", "send GuildHome/guildHomeMenu/confirmDialog OnTapYes");
		Assert.Equal("GLD_CANT_LEAVE_MASTER", Text("GuildHome/guildHomeMenu/msgDialog/labelMessage"));
	}

	[Fact]
	public void MissionListShowsEachTabsMissionsAndCloses()
	{
		GameWorld.Boot();
		Run("send Title StartLogin");
		PlayerHost.Wait(10f);
		// My Page's menu opens the list on the daily tab.
		var button = new GameObject("Mission");
		// A bare object named "Mission" is passed as the pressed button.
		PlayerHost.Find("MyPage").GetComponent<MyPage>().OnPressMenu(button);
		// Destroyed at once, so later "Mission" lookups can find only the mission list.
		UnityEngine.Object.DestroyImmediate(button);
		PlayerHost.Wait(3f);
		var rows = PlayerHost.Find("Mission/grid").GetComponentsInChildren<MissionListItem>(true);
		Assert.Equal("Log in today", rows.Single().data.name);
		Run("send Mission OnClickTab 2");
		rows = PlayerHost.Find("Mission/grid").GetComponentsInChildren<MissionListItem>(true);
		Assert.Equal(new[] { "Clear 3 quests", "Answer the survey" }, rows.Select(r => r.data.name));
		// The survey row has enqueteid 1 and its get_flg unset.
		Assert.Equal(1, rows[1].data.enqueteid);
		Assert.False(rows[1].data.get_flg);
		Run("send Mission OnClickClose");
		Assert.Null(PlayerHost.Find("Mission"));
	}
}
