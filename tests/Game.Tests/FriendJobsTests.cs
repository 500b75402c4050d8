using static GameWorld;
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// Friend, present and stamp jobs: the campaign present (CampaignPresent), which My Page opens over itself after the login bonuses
/// when the player came from the title with a campaign code waiting (DataManager.campaignData, from the app's link);
/// a chat stamp's detail from a gacha bonus.
/// </summary>
[Collection("game")]
public class FriendJobsTests
{
	/// <summary>Boots as the app opened from a campaign link (as `start.sh --link` does) and logs in from the title to My Page.</summary>
	static void LoginWithCode(string code)
	{
		GameWorld.Boot();
		PlayerHost.OpenLink("http://app.gameserver.example/game/campaign?cid=c7&code=" + code);
		PlayerHost.Execute("send Title StartLogin");
		PlayerHost.Wait(10f);
	}

	static System.Collections.Generic.Dictionary<string, object> LastRequest()
	{
		return GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "campaign/present").Value;
	}

	[Fact]
	public void CampaignCodeFromTheLinkIsRedeemedOverMyPage()
	{
		LoginWithCode("SPRING");
		// The news opens over both (as a login from the title does).
		Assert.NotNull(PlayerHost.Find("MyPage"));
		Assert.Equal("c7", LastRequest()["cid"]);
		Assert.Equal("SPRING", LastRequest()["code"]);
		// Accepted (status 0): the popup's body shows, and the code is spent.
		Assert.True(PlayerHost.Find("CampaignPresent/main").activeSelf);
		Assert.Null(MonoSingleton<DataManager>.instance.campaignData);
		Assert.StartsWith("sent", PlayerHost.Execute("send CampaignPresent OnClose"));
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("CampaignPresent"));
	}

	/// <summary>The Standard Gacha's second single draw brings a bonus of two chat stamps; a stamp's icon opens its detail.</summary>
	[Fact]
	public void AGachaBonusStampOpensItsDetail()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.GetFooter().OnPressGacha();
		PlayerHost.Wait(3f);
		for (int i = 0; i < 2; i++)
			foreach (var line in new[] { "send Gacha/viewParent/viewPrefab/itemPrefab/btn#1 OnPressGacha", "send Gacha OnClickGachaExecute", "send Gacha OnTapMask", "send Gacha OnEffectSkip", "send Gacha/resultView OnClickDone" })
			{
				PlayerHost.Execute(line);
				PlayerHost.Wait(3f);
			}
		// Done shows the bonus: two icons, the third slot hidden.
		Assert.True(PlayerHost.Find("Gacha/resultView/bonusView").activeInHierarchy);
		Assert.False(PlayerHost.Find("Gacha/resultView/bonusView/icon#3").activeSelf);
		// The hidden slot's count label is not shown (it sits on its icon).
		Assert.Equal(new[] { "x1", "x1" }, PlayerHost.Find("Gacha/resultView/bonusView").GetComponentsInChildren<UILabel>().Where(l => l.name == "numLabel" && l.gameObject.activeInHierarchy).Select(l => l.text));
		PlayerHost.Execute("send Gacha/resultView/bonusView/icon#2 OnTap");
		PlayerHost.Wait(1f);
		Assert.Equal("stamp_ok", FriendHelpers.Label("ChatStampDetail/nameLabel"));
		Assert.Equal("3", PlayerHost.Find("ChatStampDetail/stampSprite").GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void RefusedCodeClosesThePopupUnseen()
	{
		LoginWithCode("");
		Assert.Equal("", LastRequest()["code"]);
		Assert.Null(PlayerHost.Find("CampaignPresent"));
		Assert.Null(MonoSingleton<DataManager>.instance.campaignData);
	}
}

/// <summary>
/// The Friend scene's jobs left: an application cancelled, a friend removed (from the friend's profile, which the
/// row opens), the list sorted by the sort popup.
/// </summary>
[Collection("game")]
public class FriendSceneJobsTests
{
	public FriendSceneJobsTests()
	{
		FriendHelpers.Login();
	}

	static string MySession { get { return MonoSingleton<ProtocolManager>.instance.GetSessionId(); } }

	static Dictionary<string, object> Call(string url, string session, object friendid)
	{
		return FriendHelpers.Call(url, session, new Dictionary<string, object> { { "friendid", friendid }, { "friendtype", 1 } });
	}

	/// <summary>A friend of the player: they applied, the player approved (as the approval tab does).</summary>
	static (long uid, string session) MakeFriend(string name)
	{
		var other = FriendHelpers.OtherPlayer(name);
		Call("friend/appreq/", other.session, FriendHelpers.MyUid);
		Call("friend/appok/", MySession, other.uid);
		return other;
	}

	/// <summary>Opens the Friend scene (as My Page's "Friend" menu does) and one tab of it.</summary>
	static void OpenTab(string name)
	{
		SceneManager.instance.AddScene(SceneId.Friend, new Friend.Friend.BootParam());
		PlayerHost.Wait(1);
		FriendSceneTests.Open(name);
	}

	static List<string> Rows(string view)
	{
		return PlayerHost.Find("Friend/" + view + "/scrollView").GetComponentsInChildren<Friend.FriendItem>(false).Select(i => i.transform.Find("userName").GetComponent<UILabel>().text).ToList();
	}

	[Fact]
	public void CancelWithdrawsTheApplicationSent()
	{
		var aoi = FriendHelpers.OtherPlayer("Aoi");
		Call("friend/appreq/", MySession, aoi.uid);
		OpenTab("appView");
		Assert.Equal(new List<string> { "Aoi" }, Rows("appView"));
		// The row's cancel button asks first, naming who the application went to; yes withdraws it and reloads the tab.
		PlayerHost.Execute("send Friend/appView/scrollView/prefabItem OnCancel");
		Assert.Equal("AoiFRND_APPLY_CANCEL", FriendHelpers.Label("Friend/appView/cancelPopup/descLabel"));
		PlayerHost.Execute("send Friend/appView/cancelPopup OnYes");
		PlayerHost.Wait(1);
		Assert.False(PlayerHost.Find("Friend/appView/cancelPopup").activeSelf);
		Assert.Empty(Rows("appView"));
		Assert.Empty(GameWorld.Me().applied);
	}

	[Fact]
	public void RemoveEndsTheFriendshipFromTheFriendsProfile()
	{
		var aoi = MakeFriend("Aoi");
		OpenTab("listView");
		Assert.Equal("FRND_NUM 1/30", FriendHelpers.Label("Friend/friendNumFooterLabel"));
		// The row's detail opens Aoi's profile, whose friend button (a friend: "release") asks first and sends nothing yet.
		PlayerHost.Execute("send Friend/listView/scrollView/prefabItem/item OnDetail");
		PlayerHost.Wait(1);
		Assert.Equal("FRND_RELEASE", FriendHelpers.Label("CharacterProfile/friendBtnLabel"));
		int sent = GameWorld.server.api.requests.Count;
		PlayerHost.Execute("send CharacterProfile OnPressFriend");
		Assert.True(PlayerHost.Find("CharacterProfile/removeConfirmPopup").activeSelf);
		Assert.Equal(sent, GameWorld.server.api.requests.Count);
		PlayerHost.Execute("send CharacterProfile OnConfirmRemove");
		PlayerHost.Wait(1);
		Assert.Equal("FRND_CANCELED_REGISTER", Alert.cautionDesc);
		Assert.False(PlayerHost.Find("CharacterProfile/removeConfirmPopup").activeSelf);
		Assert.Equal("FRND_REQUEST", FriendHelpers.Label("CharacterProfile/friendBtnLabel"));
		Assert.Empty((object[])FriendHelpers.Call("friend/", aoi.session, new Dictionary<string, object>())["friends"]);
		// Back on the list (the profile closed, the tab chosen again): no friend left.
		PlayerHost.Execute("send Alert OnPressClose");
		PlayerHost.Execute("send CharacterProfile OnClose");
		PlayerHost.Execute("send Friend OnTabChange Friend/listViewTab Friend/listView");
		PlayerHost.Wait(1);
		Assert.Empty(Rows("listView"));
		Assert.Equal("FRND_NUM 0/30", FriendHelpers.Label("Friend/friendNumFooterLabel"));
	}

	[Fact]
	public void TheRowsRemoveButtonAsksThenEndsTheFriendship()
	{
		var aoi = MakeFriend("Aoi");
		OpenTab("listView");
		// The row's remove button asks first, naming the friend; yes removes them and reloads the list.
		PlayerHost.Execute("send Friend/listView/scrollView/prefabItem OnRemove");
		Assert.True(PlayerHost.Find("Friend/listView/popup").activeSelf);
		Assert.Equal("AoiFRND_CANCEL", FriendHelpers.Label("Friend/listView/popup/descLabel"));
		PlayerHost.Execute("send Friend/listView/popup OnYes");
		PlayerHost.Wait(1);
		Assert.False(PlayerHost.Find("Friend/listView/popup").activeSelf);
		Assert.Empty(Rows("listView"));
		Assert.Empty((object[])FriendHelpers.Call("friend/", aoi.session, new Dictionary<string, object>())["friends"]);
	}

	[Fact]
	public void SortOrdersTheFriendsByTheKeyAndOrderChosen()
	{
		MakeFriend("Aoi");
		MakeFriend("Kuro");
		var levels = new Dictionary<string, int> { { "Aoi", 12 }, { "Kuro", 30 } };
		foreach (var acc in ((Dictionary<string, GameServer.Account>)Get(GameWorld.server.api, "accounts")).Values.Where(x => levels.ContainsKey(x.name)))
			acc.level = levels[acc.name];
		OpenTab("listView");
		// By rank, highest first.
		PlayerHost.Execute("send Friend/listView OnClickSortButton");
		Assert.True(PlayerHost.Find("Friend/sortPopup").activeSelf);
		PlayerHost.Execute("click Friend/sortPopup/USER_RANK");
		PlayerHost.Execute("click Friend/sortPopup/DESC");
		PlayerHost.Execute("send Friend/sortPopup OnClickOk");
		Assert.False(PlayerHost.Find("Friend/sortPopup").activeSelf);
		Assert.Equal(new List<string> { "Kuro", "Aoi" }, Rows("listView"));
		Assert.Equal("FRND_SORT_RANKFRND_SORT_DESC_ORDER", FriendHelpers.Label("Friend/listView/sortButtonLabel"));
		// The popup opens on the choice made; ascending turns the list round.
		PlayerHost.Execute("send Friend/listView OnClickSortButton");
		Assert.True(PlayerHost.Find("Friend/sortPopup/USER_RANK").GetComponent<UIToggle>().value);
		PlayerHost.Execute("click Friend/sortPopup/ACC");
		PlayerHost.Execute("send Friend/sortPopup OnClickOk");
		Assert.Equal(new List<string> { "Aoi", "Kuro" }, Rows("listView"));
	}

	[Fact]
	public void TheRecordDateIsNoSortKeyBeforeFriendship()
	{
		var aoi = FriendHelpers.OtherPlayer("Aoi");
		Call("friend/appreq/", MySession, aoi.uid);
		OpenTab("appView");
		PlayerHost.Execute("send Friend/appView OnClickSortButton");
		Assert.False(PlayerHost.Find("Friend/sortPopup/RECORD_DATE").activeSelf);
		Assert.True(PlayerHost.Find("Friend/sortPopup/USER_CREATED").activeSelf);
	}
}
