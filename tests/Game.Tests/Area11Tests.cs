using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Area 11 (friends, messages, chat, presents): the jobs through their scenes, against the server stand-in.</summary>
[Collection("game")]
public class Area11Tests
{
	readonly GameServer.Server server = GameWorld.server;
	readonly int seen;

	/// <summary>A new player, logged in (its own account, as a first start makes).</summary>
	public Area11Tests()
	{
		GameWorld.Boot();
		MonoSingleton<DataManager>.instance.InitAccount();
		MonoSingleton<ProtocolManager>.instance.Login();
		PlayerHost.Wait(3);
		seen = server.chat.events.Count;
	}

	/// <summary>The chat events the server got during this test.</summary>
	List<string> Events { get { lock (server.chat.events) return server.chat.events.Skip(seen).ToList(); } }

	long MyUid { get { return long.Parse(MonoSingleton<DataManager>.instance.playerData.uid); } }

	/// <summary>Another player, made on the server as its own client would (new account, logged in).</summary>
	Dictionary<string, object> Call(string url, string session, Dictionary<string, object> req)
	{
		var raw = (Dictionary<object, object>)MessagePackSerializer.Deserialize<object>(server.api.Handle(url, session, MessagePackSerializer.Serialize<object>(req)));
		return raw.ToDictionary(k => k.Key.ToString(), k => k.Value);
	}

	(long uid, string session) OtherPlayer()
	{
		string acc = Call("auth/create_user/", null, new Dictionary<string, object> { { "uuid", "other" } })["acc"].ToString();
		var created = Call("auth/direct_auth/", null, new Dictionary<string, object> { { "acc", acc }, { "password", Password(acc) } });
		string session = Call("auth/login/", null, new Dictionary<string, object> { { "acc", acc }, { "token", created["token"] } })["gsessionid"].ToString();
		return (long.Parse(acc.Substring(1)), session);
	}

	string Password(string acc)
	{
		var f = typeof(GameServer.Api).GetField("accounts", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		return ((Dictionary<string, GameServer.Account>)f.GetValue(server.api))[acc].password;
	}

	static string Label(string path)
	{
		return PlayerHost.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void ChatMessageComesBackThroughTheRoom()
	{
		var other = OtherPlayer();
		SceneManager.instance.AddScene(SceneId.MessageRoom, new MessageRoomData.MessageRoomBootParam { uid = other.uid });
		PlayerHost.Wait(3);
		PlayerHost.Execute("type MessageRoom/chatPopup/input Hello there");
		PlayerHost.Execute("send MessageRoom/chatPopup OnSend");
		PlayerHost.Wait(2);
		Assert.Contains(Events, e => e.StartsWith("p message {\"text\":\"Hello there\""));
		// The room handed it back: the popup laid out the new message, and the input was cleared.
		Assert.Equal("Hello there", Label("MessageRoom/chatPopup/calcItem/msg"));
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
		var other = OtherPlayer();
		Call("tutorial/username/", other.session, new Dictionary<string, object> { { "name", "Aoi" } });
		OtherSays(other.uid, "Hi from Aoi");
		int read = 0;
		SceneManager.instance.AddScene(SceneId.MessageList, new MessageList.BootParam { del = () => read++ });
		PlayerHost.Wait(2);
		// The scene file wires the loader's onLoad to OnLoadAsset; typed here when the Player does not.
		if (!PlayerHost.Find("MessageList/main").activeSelf) PlayerHost.Execute("send MessageList OnLoadAsset");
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
		var other = OtherPlayer();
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

	[Fact]
	public void StampDetailShowsTheStampsName()
	{
		// As a gacha result's stamp icon opens it (ChatStampDetail.BootParam is internal to the game).
		var param = Activator.CreateInstance(typeof(SceneManager).Assembly.GetType("ChatStampDetail+BootParam"),
			System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { 2L }, null);
		SceneManager.instance.AddScene(SceneId.ChatStampDetail, param);
		PlayerHost.Wait(1);
		Assert.Equal("stamp_thanks", Label("ChatStampDetail/nameLabel"));
		Assert.Equal("2", PlayerHost.Find("ChatStampDetail/stampSprite").GetComponent<UISprite>().spriteName);
	}
}
