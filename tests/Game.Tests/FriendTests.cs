using static GameWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MessagePack;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Helpers of the friend tests, used by others too: a new logged-in player, other players made on the server, labels.</summary>
static class FriendHelpers
{
	public static GameServer.Server server { get { return GameWorld.server; } }

	/// <summary>A new player, logged in (its own account, as a first start makes).</summary>
	public static void Login()
	{
		GameWorld.Boot();
		MonoSingleton<DataManager>.instance.InitAccount();
		MonoSingleton<ProtocolManager>.instance.Login();
		PlayerHost.Wait(3);
	}

	public static long MyUid { get { return long.Parse(MonoSingleton<DataManager>.instance.playerData.uid); } }

	public static Dictionary<string, object> Call(string url, string session, Dictionary<string, object> req)
	{
		var raw = (Dictionary<object, object>)MessagePackSerializer.Deserialize<object>(server.api.Handle(url, session, MessagePackSerializer.Serialize<object>(req)));
		return raw.ToDictionary(k => k.Key.ToString(), k => k.Value);
	}

	/// <summary>Another player, made on the server as its own client would (new account, logged in, named).</summary>
	public static (long uid, string session) OtherPlayer(string name = "Other")
	{
		string acc = Call("auth/create_user/", null, new Dictionary<string, object> { { "uuid", "other" } })["acc"].ToString();
		var accounts = (Dictionary<string, GameServer.Account>)typeof(GameServer.Api).GetField("accounts", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(server.api);
		var auth = Call("auth/direct_auth/", null, new Dictionary<string, object> { { "acc", acc }, { "password", accounts[acc].password } });
		string session = Call("auth/login/", null, new Dictionary<string, object> { { "acc", acc }, { "token", auth["token"] } })["gsessionid"].ToString();
		Call("tutorial/username/", session, new Dictionary<string, object> { { "name", name } });
		return (long.Parse(acc.Substring(1)), session);
	}

	public static string Label(string path)
	{
		return PlayerHost.Find(path).GetComponent<UILabel>().text;
	}
}

/// <summary>Friends, messages, chat, presents: the jobs through their scenes, against the server stand-in.</summary>
[Collection("game")]
public class FriendTests
{
	readonly GameServer.Server server = GameWorld.server;
	readonly int seen;

	public FriendTests()
	{
		FriendHelpers.Login();
		seen = server.chat.events.Count;
	}

	/// <summary>The chat events the server got during this test.</summary>
	List<string> Events { get { lock (server.chat.events) return server.chat.events.Skip(seen).ToList(); } }

	static long MyUid { get { return FriendHelpers.MyUid; } }

	static Dictionary<string, object> Call(string url, string session, Dictionary<string, object> req) { return FriendHelpers.Call(url, session, req); }

	static string Label(string path) { return FriendHelpers.Label(path); }

	[Fact]
	public void ChatMessageComesBackThroughTheRoom()
	{
		var other = FriendHelpers.OtherPlayer();
		SceneManager.instance.AddScene(SceneId.MessageRoom, new MessageRoomData.MessageRoomBootParam { uid = other.uid });
		PlayerHost.Wait(3);
		foreach (var text in new[] { "Hello there", "See you" })
		{
			PlayerHost.Execute("type MessageRoom/chatPopup/input " + text);
			PlayerHost.Execute("send MessageRoom/chatPopup OnSend");
			PlayerHost.Wait(2);
		}
		Assert.Contains(Events, e => e.StartsWith("p message {\"text\":\"Hello there\""));
		// The room handed them back: each is a row of the conversation, and the input was cleared.
		Assert.Equal(new[] { "Hello there", "See you" }, new[] { 1, 2 }.Select(i => Label("MessageRoom/chatPopup/container/item#" + i + "/msg")));
		Assert.False(PlayerHost.Find("MessageRoom/chatPopup/container/item#3").activeSelf);
		Assert.Equal("", PlayerHost.Find("MessageRoom/chatPopup/input").GetComponent<UIInputEx>().value);
		// The other player finds it in the room's history and as one unread message.
		var room = Call("message/room/", other.session, new Dictionary<string, object> { { "cuid", MyUid.ToString() } });
		Assert.Equal("Hello there", ((Dictionary<object, object>)((object[])room["messages"])[0])["msg"]);
	}

	/// <summary>The other player's own chat client says TEXT in the personal room of the two.</summary>
	void OtherSays(long uid, string text)
	{
		var socket = new GameObject("otherClient").AddComponent<SocketIO.SocketIOComponent>();
		socket.url = MonoSingleton<SystemSetting>.instance.chaturl;
		socket.On("connect", e => socket.Emit("p connected", new JSONObject(new Dictionary<string, string> { { "uid", uid.ToString() }, { "cuid", MyUid.ToString() } })));
		socket.On("p connected", e => socket.Emit("p message", new JSONObject(new Dictionary<string, string> { { "text", text }, { "stamp", "0" } })));
		socket.Connect();
		for (int i = 0; i < 60 && !Events.Any(e => e.StartsWith("p message")); i++) PlayerHost.Wait(0.1f);
		UnityEngine.Object.DestroyImmediate(socket.gameObject);
	}

	[Fact]
	public void MessageListShowsWhoWroteAndOpensTheRoom()
	{
		var other = FriendHelpers.OtherPlayer("Aoi");
		OtherSays(other.uid, "Hi from Aoi");
		int read = 0;
		SceneManager.instance.AddScene(SceneId.MessageList, new MessageList.BootParam { del = () => read++ });
		PlayerHost.Wait(2);
		Assert.Equal("Aoi", Label("MessageList/scrollView/prefabItem/item/userName"));
		// Tapping the row opens the room with its history and counts the unread message read.
		PlayerHost.Execute("send MessageList/scrollView/prefabItem OnClickMessage");
		PlayerHost.Wait(2);
		Assert.Equal(1, read);
		Assert.Null(PlayerHost.Find("MessageList"));
		Assert.Equal("Hi from Aoi", Label("MessageRoom/chatPopup/calcItem/msg"));
	}

	[Fact]
	public void NgWordIsNotSent()
	{
		var other = FriendHelpers.OtherPlayer();
		SceneManager.instance.AddScene(SceneId.MessageRoom, new MessageRoomData.MessageRoomBootParam { uid = other.uid });
		PlayerHost.Wait(3);
		PlayerHost.Execute("type MessageRoom/chatPopup/input you cheat");
		PlayerHost.Execute("send MessageRoom/chatPopup OnSend");
		PlayerHost.Wait(1);
		Assert.DoesNotContain(Events, e => e.StartsWith("p message"));
		Assert.Equal("CMN_CANT_SAY_NG_WORD", Alert.cautionDesc);
	}

	[Fact]
	public void InvitationShowsTheCodeAndSharesIt()
	{
		// As My Page's "FriendInvitation" button opens it.
		SceneManager.instance.AddScene(SceneId.FriendInvitation, null);
		PlayerHost.Wait(2);
		Assert.True(PlayerHost.Find("FriendInvitation/main").activeSelf);
		Assert.Equal("5", Label("FriendInvitation/remainLabel"));
		int before = SocialConnector.shared.Count;
		PlayerHost.Execute("send FriendInvitation OnSendInvitation");
		Assert.Equal("Invitation code: " + MyUid, SocialConnector.shared[before].Key);
	}

	/// <summary>Opens the present box as My Page's present button does.</summary>
	static void OpenPresentBox()
	{
		PlayerHost.Execute("send SceneManager ShowHeader true");
		SceneManager.instance.AddScene(SceneId.Present);
		PlayerHost.Wait(2);
	}

	static List<string> Rows(string view)
	{
		return PlayerHost.Find("Present/" + view).GetComponentsInChildren<PresentItem>(false).Select(i => i.data.name).ToList();
	}

	[Fact]
	public void PresentsAreReceivedOneByOneThenAllAndListedInTheHistory()
	{
		OpenPresentBox();
		Assert.Equal(new List<string> { "Coin", "Gran", "Stamina Potion" }, Rows("boxView").OrderBy(n => n).ToList());
		int coin = MonoSingleton<DataManager>.instance.playerData.coin;
		PlayerHost.Find("Present/boxView").GetComponentsInChildren<PresentItem>().First(i => i.data.name == "Coin").OnPressButton();
		PlayerHost.Wait(2);
		Assert.Equal(2, Rows("boxView").Count);
		Assert.Equal(coin + 50, MonoSingleton<DataManager>.instance.playerData.coin);
		Assert.Equal((coin + 50).ToString(), Label("SceneManager/header/_coin"));
		// "Receive all" asks first; yes takes the rest.
		PlayerHost.Execute("send Present OnClickAllGetButton");
		PlayerHost.Execute("send Present/confirmPopup OnClickYes");
		PlayerHost.Wait(2);
		Assert.Empty(Rows("boxView"));
		PlayerHost.Execute("send Present OnChangeValue Present/historyView Present/historyViewTab");
		PlayerHost.Wait(2);
		Assert.Equal(3, Rows("historyView").Count);
	}

	[Fact]
	public void APresentIsSoldForItsPrice()
	{
		OpenPresentBox();
		PlayerHost.Execute("send Present/boxView ChangeSellMode");
		PlayerHost.Find("Present/boxView").GetComponentsInChildren<PresentItem>().First(i => i.data.name == "Stamina Potion").OnPressButton();
		Assert.Equal("100", Label("Present/boxView/totalGranLabel"));
		int gran = MonoSingleton<DataManager>.instance.playerData.gran;
		PlayerHost.Execute("send Present/boxView ShowSellPopup");
		PlayerHost.Execute("send Present/boxView/sellPopup OnDone");
		PlayerHost.Wait(2);
		Assert.Equal(gran + 100, MonoSingleton<DataManager>.instance.playerData.gran);
		Assert.Equal(new List<string> { "Coin", "Gran" }, Rows("boxView").OrderBy(n => n).ToList());
	}
}

[Collection("game")]
/// <summary>The Friend scene's jobs (search, apply, approve, deny, the list and its message button).</summary>
public class FriendSceneTests
{
	public FriendSceneTests()
	{
		FriendHelpers.Login();
	}

	static long MyUid { get { return FriendHelpers.MyUid; } }

	static Dictionary<string, object> Call(string url, string session, Dictionary<string, object> req) { return FriendHelpers.Call(url, session, req); }

	static (long uid, string session) OtherPlayer(string name) { return FriendHelpers.OtherPlayer(name); }

	static string Label(string path) { return FriendHelpers.Label(path); }

	/// <summary>Taps a tab of the Friend scene: its toggle turns on, the one on before turns off, and each tells the scene.</summary>
	internal static void Open(string view)
	{
		Assert.StartsWith("clicked", PlayerHost.Execute("click Friend/" + view + "Tab"));
		PlayerHost.Wait(1);
	}

	[Fact]
	public void OneTabAndItsViewAtATime()
	{
		SceneManager.instance.AddScene(SceneId.Friend, new Friend.Friend.BootParam());
		PlayerHost.Wait(1);
		var views = new[] { "listView", "searchView", "appView", "approvalView" };
		bool[] Shown() => views.Select(v => PlayerHost.Find("Friend/" + v).activeSelf).ToArray();
		// The scene opens on the friend list; another tab hides it.
		Assert.Equal(new[] { true, false, false, false }, Shown());
		Open("approvalView");
		Assert.Equal(new[] { false, false, false, true }, Shown());
		Assert.Equal(new[] { false, false, false, true }, views.Select(v => PlayerHost.Find("Friend/" + v + "Tab").GetComponent<UIToggle>().value));
	}

	[Fact]
	public void AnApprovedPlayersGreetingIsMarkedUntilItsRoomIsRead()
	{
		SceneManager.instance.AddScene(SceneId.Friend, new Friend.Friend.BootParam());
		PlayerHost.Wait(1);
		Open("approvalView");
		PlayerHost.Execute("send Friend/approvalView/scrollView/prefabItem#1 OnApproval");
		PlayerHost.Wait(1);
		PlayerHost.Execute("send Friend OnClose");
		const string row = "MessageList/scrollView/prefabItem";
		SceneManager.instance.AddScene(SceneId.MessageList, new MessageList.BootParam());
		PlayerHost.Wait(2);
		Assert.Equal("Crimson Master", Label(row + "/item/userName"));
		Assert.Equal("!", Label(row + "/noticeNum/_sprite/_label"));
		Assert.True(PlayerHost.Find(row + "/noticeNum/_sprite").activeInHierarchy);
		// Once the room is read, the row bears no mark.
		PlayerHost.Execute("send " + row + " OnClickMessage");
		PlayerHost.Wait(2);
		PlayerHost.Execute("send MessageRoom OnClose");
		SceneManager.instance.AddScene(SceneId.MessageList, new MessageList.BootParam());
		PlayerHost.Wait(2);
		Assert.False(PlayerHost.Find(row + "/noticeNum/_sprite").activeSelf);
	}

	[Fact]
	public void SearchByIdAppliesAndTheOtherApproves()
	{
		var aoi = OtherPlayer("Aoi");
		SceneManager.instance.AddScene(SceneId.Friend, new Friend.Friend.BootParam());
		PlayerHost.Wait(1);
		Open("searchView");
		var search = PlayerHost.Find("Friend/searchView").GetComponent<Friend.FriendSearchView>();
		// The player's own id (the handover id) is shown to copy and share.
		Assert.Equal(MyUid.ToString(), search.userId.value);
		PlayerHost.Execute("type Friend/searchView/searchId " + aoi.uid);
		PlayerHost.Execute("send Friend/searchView OnSearch");
		PlayerHost.Wait(1);
		Assert.Equal("Aoi", Label("Friend/searchView/applyItem/item/userName"));
		PlayerHost.Execute("send Friend/searchView/applyItem OnApply");
		PlayerHost.Wait(1);
		Assert.Equal("AoiFRND_APPLY", Alert.cautionDesc);
		// Applying twice is refused.
		PlayerHost.Execute("send Friend/searchView/applyItem OnApply");
		PlayerHost.Wait(1);
		Assert.Equal("FRND_REGISTER_ALREADY", Alert.cautionDesc);
		// The application waits in the "applied" tab until Aoi approves it.
		Open("appView");
		Assert.Equal("Aoi", Label("Friend/appView/scrollView/prefabItem/item/userName"));
		Assert.Equal(0, Convert.ToInt32(Call("friend/appok/", aoi.session, new Dictionary<string, object> { { "friendid", MyUid } })["status"]));
		Open("listView");
		Assert.Equal("FRND_NUM 1/30", Label("Friend/friendNumFooterLabel"));
	}

	[Fact]
	public void TheServersPlayersApplyOneIsApprovedOneDeniedAndTheFriendGetsAGift()
	{
		int approvals = -1;
		SceneManager.instance.AddScene(SceneId.Friend, new Friend.Friend.BootParam { del = n => approvals = n });
		PlayerHost.Wait(1);
		Open("approvalView");
		Assert.Equal(2, PlayerHost.Find("Friend").GetComponent<Friend.Friend>().ApprovalNum);
		Assert.Equal("Crimson Master", Label("Friend/approvalView/scrollView/prefabItem#1/item/userName"));
		PlayerHost.Execute("send Friend/approvalView/scrollView/prefabItem#1 OnApproval");
		PlayerHost.Wait(1);
		Assert.Equal("Crimson MasterFRND_APPROVAL", Alert.cautionDesc);
		Assert.Equal(1, approvals);
		// The list is asked again: Azure's application is the one row left.
		PlayerHost.Execute("send Friend/approvalView/scrollView/prefabItem#1 OnDeny");
		PlayerHost.Wait(1);
		Assert.Equal("Azure MasterFRND_APPLY_DENY", Alert.cautionDesc);
		Assert.Equal(0, approvals);
		Open("approvalView");
		Open("listView");
		Assert.Equal("FRND_NUM 1/30", Label("Friend/friendNumFooterLabel"));
		Assert.Equal("Crimson Master", Label("Friend/listView/scrollView/prefabItem/item/userName"));
		// The friend is among whom My Page's item list gives to.
		var sent = Call("item/sendlist/", MonoSingleton<ProtocolManager>.instance.GetSessionId(), new Dictionary<string, object>());
		Assert.Equal("Crimson Master", ((Dictionary<object, object>)((object[])sent["send_users"]).Single())["name"]);
		// The friend's message button opens the room with them, in place of the Friend scene.
		PlayerHost.Execute("send Friend/listView/scrollView/prefabItem OnMessage");
		PlayerHost.Wait(2);
		Assert.Null(PlayerHost.Find("Friend"));
		Assert.NotNull(PlayerHost.Find("MessageRoom/chatPopup"));
	}

	[Fact]
	public void TheFriendLimitIsExtendedFromTheFooter()
	{
		SceneManager.instance.AddScene(SceneId.Friend, new Friend.Friend.BootParam());
		PlayerHost.Wait(1);
		Open("listView");
		Assert.Equal("FRND_NUM 0/30", Label("Friend/friendNumFooterLabel"));
		PlayerHost.Execute("send Friend OnTapExpandFriendMaxPopup");
		PlayerHost.Wait(1);
		PlayerHost.Execute("send ShopExpandLimit ExecExpand");
		PlayerHost.Wait(1);
		Assert.Equal("FRND_NUM 0/35", Label("Friend/friendNumFooterLabel"));
		Assert.Equal(35, Convert.ToInt32(Call("friend/", MonoSingleton<ProtocolManager>.instance.GetSessionId(), new Dictionary<string, object>())["friendmax"]));
	}
}
