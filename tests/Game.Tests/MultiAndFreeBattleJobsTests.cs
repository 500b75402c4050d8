using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using static MultiAndFreeBattleTests;

/// <summary>Inside a multi battle room: the waiting room's order swap, the room's stamps and the abilities.</summary>
[Collection("game")]
public class MultiAndFreeBattleJobsTests
{
	static readonly Type ChatStamp = typeof(SceneManager).Assembly.GetType("MultiBattle.MultiBattleChatStamp");

	/// <summary>Logs a new player in and opens multi battles as the footer's battle menu does.</summary>
	static MultiBattle.MultiBattle OpenHome()
	{
		return OpenMulti();
	}

	/// <summary>Opens multi battles and makes a room there (the player its owner).</summary>
	static MultiBattle.MultiBattle OpenRoom()
	{
		return MakeRoom(OpenHome());
	}

	/// <summary>Another player joins the room from their own client, and gets ready.</summary>
	static (long uid, string session) Joins(MultiBattle.MultiBattle scene, string name)
	{
		var other = FriendHelpers.OtherPlayer(name);
		var room = new Dictionary<string, object> { { "roomid", scene.roomStatus.roomid.ToString() } };
		Assert.Equal("0", FriendHelpers.Call("multibattle/room/entry/", other.session, room)["rcode"].ToString());
		FriendHelpers.Call("multibattle/ready/", other.session, room);
		return other;
	}

	/// <summary>The owner's "ready" matches the room (with the confirm taken) and the waiting room opens.</summary>
	static void Match()
	{
		Run("send MultiBattle/battleReady OnPressButton ready");
		Until(() => Active("MultiBattle/battleWait") && Text("MultiBattle/battleWait/1/player/nameLabel") != "");
	}

	/// <summary>The uid of the member shown in the waiting room's pairing I.</summary>
	static long Slot(int i) { return long.Parse(PlayerHost.Find("MultiBattle/battleWait/" + i + "/player").GetComponent<MultiBattle.MultiBattleMember>().data.uid); }

	static int Orders(int seen) { return GameWorld.server.api.requests.Skip(seen).Count(q => q.Key.Trim('/') == "multibattle/order"); }

	[Fact]
	public void PartySwapTradesTwoSlotsOfTheWaitingRoom()
	{
		var scene = OpenRoom();
		var aoi = Joins(scene, "Aoi");
		Match();
		Assert.Equal(new[] { FriendHelpers.MyUid, aoi.uid }, new[] { Slot(0), Slot(1) });
		int seen = GameWorld.server.api.requests.Count;
		Run("send MultiBattle/battleWait OnPressButton change");
		Assert.True(Active("MultiBattle/battleWait/partySwap/swapPanel"));
		Run("send MultiBattle/battleWait/partySwap OnPressSlot 0", "send MultiBattle/battleWait/partySwap OnPressSlot 1");
		Assert.False(Active("MultiBattle/battleWait/partySwap/swapPanel"));
		Until(() => Text("MultiBattle/battleWait/0/player/nameLabel") == "Aoi");
		Assert.Equal(new[] { aoi.uid, FriendHelpers.MyUid }, new[] { Slot(0), Slot(1) });
		var sent = GameWorld.server.api.requests.Skip(seen).Single(q => q.Key.Trim('/') == "multibattle/order").Value;
		Assert.Equal(("1", "2"), (sent["before"].ToString(), sent["after"].ToString()));
	}

	[Fact]
	public void HistoryListsThePlayersFoughtBeside()
	{
		var scene = OpenRoom();
		Joins(scene, "Aoi");
		Match();
		Run("send MultiBattle/battleWait OnPressButton start");
		Assert.True(GameWorld.TapBattleEnding());
		Until(() => Active("MultiBattle/battleResult"));
		Run("send MultiBattle/home OnPressButton history");
		Until(() => Active("MultiBattlePopup/history"));
		Assert.Equal("Aoi", PlayerHost.Find("MultiBattlePopup/history/scrollView").GetComponentInChildren<MultiBattle.MultiBattleHistoryItem>().data.uname);
	}

	[Fact]
	public void PartySwapOfASlotWithItselfSendsNothing()
	{
		var scene = OpenRoom();
		Joins(scene, "Aoi");
		Match();
		int seen = GameWorld.server.api.requests.Count;
		Run("send MultiBattle/battleWait OnPressButton change", "send MultiBattle/battleWait/partySwap OnPressSlot 1", "send MultiBattle/battleWait/partySwap OnPressSlot 1");
		Assert.False(Active("MultiBattle/battleWait/partySwap/swapPanel"));
		Assert.Equal(0, Orders(seen));
		Assert.Equal("Aoi", Text("MultiBattle/battleWait/1/player/nameLabel"));
	}

	[Fact]
	public void PartySwapIsTheOwnersOnly()
	{
		OpenHome();
		// Ren makes a public room; the player finds it and joins; Ren matches it.
		var ren = FriendHelpers.OtherPlayer("Ren");
		var made = FriendHelpers.Call("multibattle/room/create/", ren.session, new Dictionary<string, object> { { "name", "Ren's room" }, { "areaid", "1" }, { "level", "1" }, { "type", "2" } });
		string roomid = ((Dictionary<object, object>)made["status"])["roomid"].ToString();
		Run("send MultiBattle/home OnPressButton any", "send MultiBattle/roomSelect OnPressButton find");
		Until(() => Active("MultiBattle/roomFind"));
		PlayerHost.Find("MultiBattle/roomFind").GetComponentsInChildren<MultiBattle.MultiBattleRoomItem>().First(r => r.data.roomid.ToString() == roomid).OnPressButton();
		Until(() => Active("MultiBattle/battleReady"));
		FriendHelpers.Call("multibattle/matching/", ren.session, new Dictionary<string, object> { { "roomid", roomid } });
		// The room's next status takes the guest to the waiting room, where the order change (and the start) are the owner's.
		Until(() => Active("MultiBattle/battleWait") && Text("MultiBattle/battleWait/0/player/nameLabel") == "Ren");
		Assert.False(((Commons.LongTap)GameWorld.Get(PlayerHost.Find("MultiBattle/battleWait").GetComponent<MultiBattle.MultiBattleBattleWait>(), "changeButton")).isEnabled);
		Assert.False(((Commons.LongTap)GameWorld.Get(PlayerHost.Find("MultiBattle/battleWait").GetComponent<MultiBattle.MultiBattleBattleWait>(), "startButton")).isEnabled);
	}

	/// <summary>The lobby's balloons: the one of member slot I (its stamp sprite when shown, else null).</summary>
	static string Balloon(int i)
	{
		var s = PlayerHost.Find("MultiBattle/chatPrefab/viewersOnReady#" + (i + 1) + "/stampSprite");
		return s != null && s.activeInHierarchy ? s.GetComponent<UISprite>().spriteName : null;
	}

	List<string> ChatEvents(int seen) { lock (GameWorld.server.chat.events) return GameWorld.server.chat.events.Skip(seen).ToList(); }

	/// <summary>The other member's own chat client says TEXT in the room's chat.</summary>
	void OtherSays((long uid, string session) other, long roomid, string text)
	{
		int seen = GameWorld.server.chat.events.Count;
		var socket = new GameObject("otherClient").AddComponent<SocketIO.SocketIOComponent>();
		socket.url = MonoSingleton<SystemSetting>.instance.chaturl;
		socket.On("connect", e => socket.Emit("mb connected", new JSONObject(new Dictionary<string, string> { { "uid", other.uid.ToString() }, { "host_uid", roomid.ToString() } })));
		socket.On("mb connected", e => socket.Emit("mb message", new JSONObject(new Dictionary<string, string> { { "text", text }, { "stamp", "0" } })));
		socket.Connect();
		for (int i = 0; i < 60 && !ChatEvents(seen).Any(e => e.StartsWith("mb message")); i++) PlayerHost.Wait(0.1f);
		PlayerHost.Wait(0.5f);
		UnityEngine.Object.DestroyImmediate(socket.gameObject);
	}

	/// <summary>A room of the player and Aoi, once the lobby's status shows Aoi (the next poll) and the chat has joined the room.</summary>
	(long uid, string session) RoomWithAoi(out long roomid)
	{
		int seen = GameWorld.server.chat.events.Count;
		var scene = OpenRoom();
		var other = Joins(scene, "Aoi");
		Until(() => Text("MultiBattle/battleReady/members#2/nameLabel") == "Aoi" && ChatEvents(seen).Any(e => e.StartsWith("mb connected")));
		roomid = scene.roomStatus.roomid;
		return other;
	}

	[Fact]
	public void StampsGoThroughTheRoomToTheSendersBalloon()
	{
		var other = RoomWithAoi(out long roomid);
		int seen = GameWorld.server.chat.events.Count;
		// The quick bar holds the player's stamps; its first sends stamp 1 to the room, which hands it back to everyone.
		Run("send MultiBattle/chatPrefab/latestUseStamps/stamps#1 OnTapThis");
		Until(() => Balloon(0) == "1");
		Assert.Contains(ChatEvents(seen), e => e.StartsWith("mb message {\"text\":\"[stamp:1]\",\"stamp\":\"1\"}"));
		Assert.Null(Balloon(1));
		OtherSays(other, roomid, "[stamp:2]");
		Until(() => Balloon(1) == "2");
	}

	[Fact]
	public void TextThatIsNoStampShowsNoBalloon()
	{
		var other = RoomWithAoi(out long roomid);
		var sprite = PlayerHost.Find("MultiBattle/chatPrefab/viewersOnReady#2/stampSprite").GetComponent<UISprite>();
		Assert.NotEqual(2, sprite.height);
		OtherSays(other, roomid, "hello");
		// Aoi's balloon read it, found no stamp in it (its sprite emptied to 2x2) and stays hidden.
		Until(() => sprite.height == 2);
		Assert.Null(Balloon(1));
		Assert.Null(Balloon(0));
	}

	static string Skill(int slot) { return Text("MultiBattle/battleReady/members#" + (slot + 1) + "/skillLabel"); }

	static MultiBattle.MultiBattleAbilityItem[] OpenAbilities()
	{
		Assert.Equal("MULTI_BTL_NOABILITY", Skill(0));
		Run("send MultiBattle/battleReady/members#1 OnClickAbility");
		Until(() => Active("MultiBattlePopup/ability"));
		return PlayerHost.Find("MultiBattlePopup/ability/scrollView").GetComponentsInChildren<MultiBattle.MultiBattleAbilityItem>();
	}

	[Fact]
	public void AbilityChosenInTheRoomIsSetOnThePlayersSlot()
	{
		OpenRoom();
		var items = OpenAbilities();
		// Every ability listed, the first owned (a new player's), none set.
		Assert.Equal(new[] { "Link Attack", "Link Guard" }, items.Select(i => i.data.master.name).ToArray());
		Assert.Equal("1/2", Text("MultiBattlePopup/ability/numLabel"));
		items[0].OnPressItem();
		Assert.Equal("Link Attack", Text("MultiBattlePopup/ability/nameLabel"));
		Run("send MultiBattlePopup/ability OnPressExec");
		Until(() => Skill(0) == "Link Attack");
		Assert.Equal("4001", GameWorld.server.api.requests.Last(q => q.Key.Trim('/') == "multibattle/skill/set").Value["msid"].ToString());
		// The room's next status keeps it (the server holds it for the player).
		PlayerHost.Wait(16f);
		Assert.Equal("Link Attack", Skill(0));
	}

	[Fact]
	public void AbilityNotOwnedIsNotSet()
	{
		OpenRoom();
		var items = OpenAbilities();
		items[1].OnPressItem();
		Run("send MultiBattlePopup/ability OnPressExec");
		Until(() => !Active("MultiBattlePopup/ability"));
		Assert.Equal("0", GameWorld.server.api.requests.Last(q => q.Key.Trim('/') == "multibattle/skill/set").Value["msid"].ToString());
		Assert.Equal("MULTI_BTL_NOABILITY", Skill(0));
	}
}
