using System;
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using static GuildTests;

/// <summary>Guilds: GuildHome's master menu (policies, name, sub masters, handover, invitations, applications,
/// breakup), opened as the guild menu's master button opens it, against the server stand-in.</summary>
[Collection("game")]
public class GuildJobsTests
{
	/// <summary>
	/// Scene paths of the master menu and of the member list, which is also the list of sub master
	/// candidates, handover candidates and applicants.
	/// </summary>
	const string M = "GuildHome/masterMenu", L = "GuildHome/memberList";

	static int guilds;

	/// <summary>A guild name no earlier test took (names are the server's, one guild each).</summary>
	static string NewName() { return "Mg" + guilds++; }

	/// <summary>
	/// Looked up on each use rather than cached, because scene changes build a new GuildHome
	/// object.
	/// </summary>
	static Guild.GuildHome Home { get { return PlayerHost.Find("GuildHome").GetComponent<Guild.GuildHome>(); } }

	/// <summary>
	/// Read through reflection from the home's non-public field; GameWorld.Get also searches base
	/// classes and throws ArgumentException if no class has the field.
	/// </summary>
	static GuildData.GuildHomeData HomeData { get { return (GuildData.GuildHomeData)GameWorld.Get(Home, "homeData"); } }

	/// <summary>
	/// The logged-in player's own session, used to send requests as the master directly with
	/// FriendHelpers.Call.
	/// </summary>
	static string Session { get { return MonoSingleton<ProtocolManager>.instance.GetSessionId(); } }

	static Dictionary<string, object> Sent(string url)
	{
		// Matches by prefix, so a URL given without its trailing slash still matches. It takes the
		// latest such request since the server started, not only this test's. Last throws if there
		// is none.
		return GameWorld.server.api.requests.Last(q => q.Key.StartsWith(url)).Value;
	}

	/// <summary>Another player who applied to the player's guild (as that player's own client would) and, unless
	/// onlyApply, was taken in by the master.</summary>
	static (long uid, string session) Member(string name, bool onlyApply = false)
	{
		// The apply has to come before the approval; the approval is sent with the master's
		// session on that uid.
		var other = FriendHelpers.OtherPlayer(name);
		// Reads HomeData.gid, so a guild home must already be open.
		FriendHelpers.Call("guild/apply/", other.session, new Dictionary<string, object> { { "gid", HomeData.gid }, { "ctrl_flg", "1" } });
		if (!onlyApply) FriendHelpers.Call("guild/approval/", Session, new Dictionary<string, object> { { "uid", other.uid.ToString() }, { "ctrl_flg", "1" } });
		return other;
	}

	/// <summary>Opens guild entry, as My Page's guild button does; a player in a guild is handed on to its home.</summary>
	internal static void EnterHome()
	{
		// The home shown before the change is kept so the wait below only ends on a newly built
		// home; with no home, before is null and the wait lasts until one appears.
		var before = PlayerHost.Find("GuildHome");
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
		WaitHome(before);
	}

	/// <summary>Waits for a guild home other than BEFORE to show its main panel.</summary>
	static void WaitHome(GameObject before)
	{
		// At most 200 steps of one second of game time. It stops once the found home differs from
		// BEFORE and its main panel is active; on timeout the scene check below fails the test.
		for (int i = 0; i < 200 && (PlayerHost.Find("GuildHome") == before || !(PlayerHost.Find("GuildHome/main")?.activeInHierarchy ?? false)); i++) PlayerHost.Wait(1f);
		Assert.Equal(SceneId.GuildHome, MonoSingleton<SceneManager>.instance.CurrentSceneId);
	}

	static void OpenMasterMenu()
	{
		// The master button sits inside the guild menu, so the menu has to be opened first.
		Run("send GuildHome OnClickGuildMenu", "send GuildHome/guildHomeMenu OnClickGuildMasterMenu");
	}

	/// <summary>The rows a member or user list shows.</summary>
	static Guild.GuildMemberListItem[] Rows(string list)
	{
		// Inactive rows are included, which is why callers that care whether a row is shown check
		// activeInHierarchy themselves.
		return PlayerHost.Find(list + "/scrollView").GetComponentsInChildren<Guild.GuildMemberListItem>(true);
	}

	static void Tap(string list, long uid)
	{
		// Row data keeps the uid as a string, so the number is compared by its text. First throws
		// if no row has it; the wait gives the tap's request and screen time to finish.
		Rows(list).First(r => r.data.uid == uid.ToString()).OnTap();
		PlayerHost.Wait(2f);
	}

	/// <summary>The master menu's results show: the rename's and the notice's messages, the invite search's fields and rows;
	/// its return shows the guild menu again.</summary>
	[Fact]
	public void MasterMenusResultsShowAndItsReturnShowsTheGuildMenu()
	{
		OpenHome(NewName());
		OpenMasterMenu();
		// Active in the hierarchy, so a panel under a hidden parent counts as hidden.
		bool Shown(string path) => PlayerHost.Find(path).activeInHierarchy;
		Run("send " + M + " OnClickMasterMenuNameSetting", "type " + M + "/nameSetting/guildName Sunrise", "send " + M + "/nameSetting OnClickModifyName");
		Assert.True(Shown(M + "/nameSettingDialog"));
		Assert.Equal("GLD_NAME_CHANGED", Text(M + "/nameSettingDialog/labelMessage"));
		Run("send " + M + "/nameSettingDialog OnTap", "send " + M + " OnClickMasterMenuNoticeSetting",
			"type " + M + "/noticeSetting/input Meet at nine", "send " + M + "/noticeSetting OnClickRenewNotice");
		Assert.True(Shown(M + "/noticeSettingDialog"));
		Assert.Equal("GLD_UPDATED", Text(M + "/noticeSettingDialog/labelMessage"));
		Run("send " + M + "/noticeSettingDialog OnTap", "send " + M + " OnClickMasterMenuInviteUser");
		Assert.True(Shown("GuildHome/searchUser/rankMin") && Shown("GuildHome/searchUser/rankMax"));
		Run("type GuildHome/searchUser/rankMin 5", "type GuildHome/searchUser/rankMax 5", "send GuildHome/searchUser OnClickSearch");
		Assert.Contains(Rows("GuildHome/userList"), r => r.data.name == "Kai" && r.gameObject.activeInHierarchy);
		Run("send GuildHome/userList OnClickCancel", "send GuildHome/searchUser OnClickCancel", "send " + M + " OnClickReturn");
		Assert.True(Shown("GuildHome/guildHomeMenu"));
		Assert.False(Shown(M));
	}

	[Fact]
	public void MasterChangesThePolicies()
	{
		OpenHome(NewName());
		OpenMasterMenu();
		// Typing a popup list's text selects that entry: index 2's text should come back as
		// policybtl 2 in the request and as policyBattle 2 in the home data.
		Run("send " + M + " OnClickMasterMenuPolicySetting",
			"type " + M + "/policySetting/popupListPolicyBattle " + GuildData.GuildPolicyData.policyBattleText[2],
			"send " + M + "/policySetting OnClickModifyPolicy");
		Assert.Equal("GLD_UPDATED", Text(M + "/policySettingDialog/labelMessage"));
		Assert.Equal(2, Convert.ToInt32(Sent("guild/modifyinfo")["policybtl"]));
		Assert.Equal(2, HomeData.policy.policyBattle);
	}

	[Fact]
	public void MasterRenamesTheGuildButNotToANameInUse()
	{
		OpenHome(NewName());
		OpenMasterMenu();
		Run("send " + M + " OnClickMasterMenuNameSetting", "type " + M + "/nameSetting/guildName Haven", "send " + M + "/nameSetting OnClickModifyName");
		Assert.Equal("GLD_NAME_CHANGED", Text(M + "/nameSettingDialog/labelMessage"));
		Assert.Equal("Haven", HomeData.guildName);
		// Another guild's name is refused by the server.
		Run("send " + M + "/nameSetting OnClickDialogOk", "send " + M + " OnClickMasterMenuNameSetting",
			"type " + M + "/nameSetting/guildName Crimson", "send " + M + "/nameSetting OnClickModifyName");
		Assert.Equal("GLD_NAME_ALREADY_USED", Text(M + "/nameSettingDialog/labelMessage"));
		Assert.Equal("Haven", HomeData.guildName);
	}

	[Fact]
	public void NameSettingRefusesNGLongAndEmptyNames()
	{
		OpenHome(NewName());
		OpenMasterMenu();
		// Only requests sent after this count are checked at the end.
		int sent = GameWorld.server.api.requests.Count;
		Run("send " + M + " OnClickMasterMenuNameSetting", "type " + M + "/nameSetting/guildName badword", "send " + M + "/nameSetting OnClickModifyName");
		Assert.Equal("CMN_CANT_SET_NG_WORD", Alert.cautionDesc);
		// "NineChars" has nine characters; the client refuses it as too long before any request is
		// sent.
		Run("type " + M + "/nameSetting/guildName NineChars", "send " + M + "/nameSetting OnClickModifyName");
		Assert.Equal("GLD_NAME_WITHIN", Alert.cautionDesc);
		// A type line with no text clears the field. An empty name shows a warning label rather
		// than a caution.
		Run("type " + M + "/nameSetting/guildName", "send " + M + "/nameSetting OnClickModifyName");
		Assert.Equal("GLD_NAME_NOTHING", Text(M + "/nameSetting/warnLabel"));
		// None of the three refused names reached the server.
		Assert.DoesNotContain(GameWorld.server.api.requests.Skip(sent), q => q.Key.StartsWith("guild/modifyname"));
	}

	[Fact]
	public void MasterBreaksUpTheGuildAndIsBackAtEntry()
	{
		OpenHome(NewName());
		OpenMasterMenu();
		Run("send " + M + " OnClickMasterMenuBreakup", "send " + M + "/guildBreakup OnClickOk");
		Assert.Equal("GLD_BROKE_UP", Text(M + "/breakupDialog/labelMessage"));
		Run("send " + M + "/guildBreakup OnClickDialogOk");
		// The breakup leaves the home; entry's main panel is awaited for at most 100 seconds.
		for (int i = 0; i < 100 && !(PlayerHost.Find("GuildEntry/main")?.activeInHierarchy ?? false); i++) PlayerHost.Wait(1f);
		Assert.True(PlayerHost.Find("GuildEntry/main").activeInHierarchy);
	}

	[Fact]
	public void AGuildWithMembersIsNotBrokenUp()
	{
		OpenHome(NewName());
		Member("Mika");
		OpenMasterMenu();
		Run("send " + M + " OnClickMasterMenuBreakup", "send " + M + "/guildBreakup OnClickOk");
		Assert.Equal("GLD_CANT_BREAKUP_REST_MEMBER", Text(M + "/breakupDialog/labelMessage"));
		Run("send " + M + "/guildBreakup OnClickDialogOk");
		// With a member left, the refusal keeps the player in the home scene.
		Assert.Equal(SceneId.GuildHome, MonoSingleton<SceneManager>.instance.CurrentSceneId);
	}

	/// <summary>Opens the profile of the row of player UID in LIST, as the row's tap does, and taps its guild button.</summary>
	static void ProfileGuildButton(string list, long uid)
	{
		Tap(list, uid);
		// The row's tap changes the scene to the profile; up to 50 seconds are waited for it, then
		// the profile's asset load is sent by hand before its guild button.
		for (int i = 0; i < 50 && MonoSingleton<SceneManager>.instance.CurrentSceneId != SceneId.CharacterProfile; i++) PlayerHost.Wait(1f);
		Run("send CharacterProfile OnLoadAsset", "send CharacterProfile OnPressGuild");
	}

	[Fact]
	public void MasterAppointsASubMasterAndDismissesHim()
	{
		OpenHome(NewName());
		long mika = Member("Mika").uid;
		OpenMasterMenu();
		Run("send " + M + " OnClickMasterMenuSubMaster");
		// The master is left out of the list of candidates.
		Assert.Equal(new[] { mika.ToString() }, Rows(L).Select(r => r.data.uid));
		Tap(L, mika);
		Assert.Equal("GLD_ASSIGN_SUB_MASTER_CONFIRM", Text("GuildHome/designateSubMasterConfirm/labelMsg"));
		Run("send " + "GuildHome/designateSubMasterConfirm OnClickOk");
		Assert.Equal("GLD_ASSIGNED_SUB_MASTER", Text("GuildHome/designateSubMasterDialog/labelMessage"));
		// Position 2 is the sub master's; Single holds because Mika is the only candidate.
		Assert.Equal(2, Rows(L).Single().data.position);
		// The same row now dismisses him.
		Run("send " + "GuildHome/designateSubMasterConfirm OnClickDialogOk");
		Tap(L, mika);
		Assert.Equal("GLD_DISMISS_SUB_MASTER_CONFIRM", Text("GuildHome/designateSubMasterConfirm/labelMsg"));
		Run("send " + "GuildHome/designateSubMasterConfirm OnClickOk");
		Assert.Equal("GLD_DISMISSED_SUB_MASTER", Text("GuildHome/designateSubMasterDialog/labelMessage"));
		// Dismissal is sent as ctrl_flg "0".
		Assert.Equal("0", Sent("guild/submaster")["ctrl_flg"].ToString());
	}

	[Fact]
	public void AThirdSubMasterIsRefused()
	{
		OpenHome(NewName());
		var ids = new[] { Member("Mika").uid, Member("Noa").uid, Member("Rin").uid };
		OpenMasterMenu();
		Run("send " + M + " OnClickMasterMenuSubMaster");
		foreach (var uid in ids)
		{
			Tap(L, uid);
			Run("send " + "GuildHome/designateSubMasterConfirm OnClickOk", "send " + "GuildHome/designateSubMasterConfirm OnClickDialogOk");
		}
		Assert.Equal("GLD_CANT_ASSIGN_SUB_MASTER_MAX", Text("GuildHome/designateSubMasterDialog/labelMessage"));
		// The first two members became sub masters (position 2) and the third stayed at 0, while
		// the dialog still shows the third attempt's refusal.
		Assert.Equal(new[] { 2, 2, 0 }, ids.Select(u => Rows(L).First(r => r.data.uid == u.ToString()).data.position));
	}

	[Fact]
	public void MasterHandsTheGuildOverAndLosesTheMasterMenu()
	{
		OpenHome(NewName());
		long mika = Member("Mika").uid;
		OpenMasterMenu();
		Run("send " + M + " OnClickMasterDelegateMaster");
		Tap(L, mika);
		Run("send " + "GuildHome/delegateMasterConfirm OnClickOk");
		Assert.Equal("GLD_MASTER_DELEGATED", Text("GuildHome/delegateMasterDialog/labelMessage"));
		// OK goes through entry back to the home, where the player is a plain member now.
		var before = PlayerHost.Find("GuildHome");
		Run("send " + "GuildHome/delegateMasterConfirm OnClickDialogOk");
		WaitHome(before);
		Assert.False(HomeData.isGuildMaster);
		Assert.Equal(mika.ToString(), HomeData.guildMasterUID);
		Run("send GuildHome OnClickGuildMenu");
		// The master menu button is hidden now that the player is a plain member.
		Assert.False(PlayerHost.Find("GuildHome/guildHomeMenu/masterMenuBtn").activeSelf);
	}

	[Fact]
	public void HandingOverToAPlayerWhoLeftIsRefused()
	{
		OpenHome(NewName());
		var mika = Member("Mika");
		OpenMasterMenu();
		Run("send " + M + " OnClickMasterDelegateMaster");
		Tap(L, mika.uid);
		// Mika leaves while the confirmation is open.
		FriendHelpers.Call("guild/deletemember/", mika.session, new Dictionary<string, object> { { "uid", 0 } });
		Run("send " + "GuildHome/delegateMasterConfirm OnClickOk");
		Assert.Equal("GLD_NOT_GUILD_MEMBER", Text("GuildHome/delegateMasterDialog/labelMessage"));
		Run("send " + "GuildHome/delegateMasterConfirm OnClickDialogOk");
		// After the refusal the member list stays open and the player keeps the master role.
		Assert.True(PlayerHost.Find(L).activeSelf);
		Assert.True(HomeData.isGuildMaster);
	}

	[Fact]
	public void HandingOverAfterBeingDroppedShowsTheDialogThatLeadsToEntry()
	{
		OpenHome(NewName());
		long mika = Member("Mika").uid;
		OpenMasterMenu();
		Run("send " + M + " OnClickMasterDelegateMaster");
		Tap(L, mika);
		// The server answers that the player is no longer in the guild.
		GameWorld.server.api.failOnce["guild/delegateauth"] = new KeyValuePair<int, Dictionary<string, object>>(0, new Dictionary<string, object> { { "status", 1 } });
		Run("send " + "GuildHome/delegateMasterConfirm OnClickOk");
		Assert.True(PlayerHost.Find("GuildHome/delegateMasterDialog").activeInHierarchy);
		Assert.Equal("GLD_IS_DROPPED", Text("GuildHome/delegateMasterDialog/labelMessage"));
		// Its OK goes through entry, which hands the player on to the home again.
		var before = PlayerHost.Find("GuildHome");
		Run("send " + "GuildHome/delegateMasterDialog OnTap");
		WaitHome(before);
	}

	[Fact]
	public void MasterScoutsAPlayerFoundByRank()
	{
		OpenHome(NewName());
		var noa = FriendHelpers.OtherPlayer("Noa");
		GameWorld.Account(noa.uid).level = 77;
		OpenMasterMenu();
		// A range typed the wrong way round is searched the right way round.
		Run("send " + M + " OnClickMasterMenuInviteUser", "type " + "GuildHome/searchUser/rankMin 78", "type " + "GuildHome/searchUser/rankMax 76",
			"send " + "GuildHome/searchUser OnClickSearch");
		var sent = Sent("guild/member");
		// The range 78 to 76 is sent swapped as lvmin 76 and lvmax 78, so Noa at level 77 falls
		// inside it.
		Assert.Equal(new[] { 4, 76, 78 }, new[] { "type", "lvmin", "lvmax" }.Select(k => Convert.ToInt32(sent[k])));
		Assert.Equal(new[] { "Noa" }, Rows("GuildHome/userList").Select(r => r.data.name));
		ProfileGuildButton("GuildHome/userList", noa.uid);
		Assert.Equal("GLD_SOLICITATION", Text("CharacterProfile/guildConfirmPopup/labelMsg"));
		Run("send CharacterProfile/guildConfirmPopup OnClickOk");
		Assert.Equal("GLD_INVITED", Text("CharacterProfile/guildConfirmPopup/msgDialog/labelMessage"));
		Assert.Equal(noa.uid.ToString(), Sent("guild/invite")["uid"].ToString());
		// Noa finds the guild among the guilds that scouted him.
		var scouts = (object[])FriendHelpers.Call("guild/search/", noa.session, new Dictionary<string, object> { { "fav_flg", 2 } })["guild_list"];
		Assert.Contains(scouts, g => ((Dictionary<object, object>)g)["gname"].ToString() == HomeData.guildName);
		// His profile, opened again, withdraws the scout.
		Run("send CharacterProfile/guildConfirmPopup OnClickDialogOk", "send CharacterProfile OnClose");
		ProfileGuildButton("GuildHome/userList", noa.uid);
		Assert.Equal("GLD_CANCEL_SCOUT_CONFIRM", Text("CharacterProfile/guildConfirmPopup/labelMsg"));
		Run("send CharacterProfile/guildConfirmPopup OnClickOk");
		Assert.Equal("GLD_CANCELED_SCOUT", Text("CharacterProfile/guildConfirmPopup/msgDialog/labelMessage"));
		// The withdrawal is an invite request with ctrl_flg "0".
		Assert.Equal("0", Sent("guild/invite")["ctrl_flg"].ToString());
	}

	[Fact]
	public void ARankRangeThatIsNoNumberSearchesNothing()
	{
		OpenHome(NewName());
		OpenMasterMenu();
		int sent = GameWorld.server.api.requests.Count;
		// Only the minimum is typed, and it is not a number; no search request goes out and the
		// search popup stays open.
		Run("send " + M + " OnClickMasterMenuInviteUser", "type " + "GuildHome/searchUser/rankMin ten", "send " + "GuildHome/searchUser OnClickSearch");
		Assert.DoesNotContain(GameWorld.server.api.requests.Skip(sent), q => q.Key.StartsWith("guild/member"));
		Assert.True(PlayerHost.Find("GuildHome/searchUser").activeSelf);
	}

	[Fact]
	public void MasterTakesAnApplicantIn()
	{
		OpenHome(NewName());
		// onlyApply leaves Rin as an applicant, so she appears in the approval list.
		long rin = Member("Rin", onlyApply: true).uid;
		OpenMasterMenu();
		Run("send " + M + " OnClickMasterMenuApproval");
		Assert.Equal("GLD_JOIN_APPLY_USER", Text(L + "/memberCaption"));
		ProfileGuildButton(L, rin);
		Assert.Equal("GLD_RECEIVE_APPLY_SUBSCRIPTION", Text("CharacterProfile/guildConfirmPopup/labelMsg"));
		Run("send CharacterProfile/guildConfirmPopup OnClickOk");
		// The message is the applicant's name followed by the key.
		Assert.Equal("RinGLD_MEMBER_JOINED", Text("CharacterProfile/guildConfirmPopup/msgDialog/labelMessage"));
		Assert.Equal(GameWorld.Account(rin).gid.ToString(), HomeData.gid);
	}

	[Fact]
	public void AnApplicationWithdrawnMeanwhileIsNotTakenIn()
	{
		OpenHome(NewName());
		var rin = Member("Rin", onlyApply: true);
		OpenMasterMenu();
		Run("send " + M + " OnClickMasterMenuApproval");
		Tap(L, rin.uid);
		for (int i = 0; i < 50 && MonoSingleton<SceneManager>.instance.CurrentSceneId != SceneId.CharacterProfile; i++) PlayerHost.Wait(1f);
		// Rin withdraws with ctrl_flg "0" while her profile is open, so the master's OK that
		// follows is refused.
		FriendHelpers.Call("guild/apply/", rin.session, new Dictionary<string, object> { { "gid", HomeData.gid }, { "ctrl_flg", "0" } });
		Run("send CharacterProfile OnLoadAsset", "send CharacterProfile OnPressGuild", "send CharacterProfile/guildConfirmPopup OnClickOk");
		Assert.Equal("GLD_APPLY_CANCELD", Text("CharacterProfile/guildConfirmPopup/msgDialog/labelMessage"));
		// Rin's account gid 0 means she is in no guild.
		Assert.Equal(0L, GameWorld.Account(rin.uid).gid);
	}

	[Fact]
	public void ASubMasterGetsPoliciesButNotTheMastersOwnItems()
	{
		// Logs in without OpenHome, so the player founds no guild of his own and joins Sora's
		// instead.
		GameWorld.Boot();
		Run("send Title StartLogin");
		PlayerHost.Wait(10f);
		// Sora's guild takes the player in and makes him a sub master.
		var sora = FriendHelpers.OtherPlayer("Sora");
		// Appending Sora's uid keeps the guild name unique across tests.
		FriendHelpers.Call("guild/create/", sora.session, new Dictionary<string, object> { { "name", "Sora" + sora.uid } });
		// The new guild's gid is read back from Sora's own guild info, because the create answer
		// is not used here.
		string id = ((Dictionary<object, object>)FriendHelpers.Call("guild/", sora.session, new Dictionary<string, object>())["guildinfo"])["gid"].ToString();
		FriendHelpers.Call("guild/apply/", Session, new Dictionary<string, object> { { "gid", id }, { "ctrl_flg", "1" } });
		string me = MonoSingleton<DataManager>.instance.playerData.uid;
		FriendHelpers.Call("guild/approval/", sora.session, new Dictionary<string, object> { { "uid", me }, { "ctrl_flg", "1" } });
		FriendHelpers.Call("guild/submaster/", sora.session, new Dictionary<string, object> { { "uid", me }, { "ctrl_flg", "1" } });
		EnterHome();
		OpenMasterMenu();
		Assert.True(PlayerHost.Find(M).activeSelf);
		int sent = GameWorld.server.api.requests.Count;
		// Every menu button is pressed; only the policy setting should open for a sub master.
		Run("send " + M + " OnClickMasterMenuNameSetting", "send " + M + " OnClickMasterMenuBreakup", "send " + M + " OnClickMasterMenuSubMaster",
			"send " + M + " OnClickMasterDelegateMaster", "send " + M + " OnClickMasterMenuPolicySetting");
		Assert.False(PlayerHost.Find(M + "/nameSetting").activeSelf);
		Assert.False(PlayerHost.Find(M + "/guildBreakup").activeSelf);
		Assert.True(PlayerHost.Find(M + "/policySetting").activeSelf);
		// No guild/member request follows any of these clicks.
		Assert.DoesNotContain(GameWorld.server.api.requests.Skip(sent), q => q.Key.StartsWith("guild/member"));
		// Dismissed, the player is a plain member: the master button does nothing.
		FriendHelpers.Call("guild/submaster/", sora.session, new Dictionary<string, object> { { "uid", me }, { "ctrl_flg", "0" } });
		EnterHome();
		// With the sub master role gone, the master button leaves the master menu hidden and the
		// guild menu shown.
		Run("send GuildHome OnClickGuildMenu", "send GuildHome/guildHomeMenu OnClickGuildMasterMenu");
		Assert.False(PlayerHost.Find(M).activeSelf);
		Assert.True(PlayerHost.Find("GuildHome/guildHomeMenu").activeSelf);
	}
}
