using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Parties: the party name popup and the requests the party screens rest on, after login.</summary>
[Collection("game")]
public class PartyTests
{
	/// <summary>Sends one request as the party screens do and returns the answer's param.</summary>
	static IDictionary<string, object> Request(string url, params (string, object)[] param)
	{
		IDictionary<string, object> got = null;
		var service = new ProtocolService.DefaultService();
		service.url = url;
		foreach (var p in param) service.request.param.Add(p.Item1, p.Item2);
		service.onRecieveResponse += s => got = s.responseObject.param;
		service.isLoading = false;
		ProtocolManager.Request(service);
		for (int i = 0; i < 300 && got == null; i++) PlayerHost.Frames(1);
		Assert.NotNull(got);
		return got;
	}

	internal static PartyData.Parties Parties()
	{
		var parties = new PartyData.Parties();
		parties.Init(null, Request("party/"), 5, null);
		return parties;
	}

	[Fact]
	public void PartyNameIsRefusedWhenEmptyOrNgAndKeptOtherwise()
	{
		GameWorld.Login();
		var popup = new GameObject("PartyNameEdit").AddComponent<PartyNameEdit>();
		EngineHost.prefabFiller(popup);
		var input = popup.GetComponentsInChildren<UIInputEx>(true).First();
		var button = new GameObject("ok");
		object result = null;
		popup.Show(r => result = r, 1, "Party 1");

		// An NG word is refused before anything is sent.
		int sent = GameWorld.server.api.requests.Count(r => r.Key.Contains("party/setname"));
		input.value = "cheat";
		popup.OnPressOk(button);
		Assert.Equal("CMN_CANT_SET_NG_WORD", Alert.cautionDesc);
		Assert.Equal(sent, GameWorld.server.api.requests.Count(r => r.Key.Contains("party/setname")));

		// An empty name is sent and refused by the server: the popup stays open.
		Alert.cautionDesc = string.Empty;
		input.value = string.Empty;
		popup.OnPressOk(button);
		PlayerHost.Wait(1f);
		Assert.Equal("CMN_CANT_SET_NG_WORD", Alert.cautionDesc);
		Assert.Null(result);

		input.value = "Front";
		popup.OnPressOk(button);
		PlayerHost.Wait(1f);
		Assert.Equal(button.name, result);
		Assert.Equal("Front", Parties().Get(0).name);
	}

	[Fact]
	public void PartySetupKeepsItsMembersAndRefusesUnknownOnes()
	{
		GameWorld.Login();
		var answer = Request("party/setup/all/", ("pid", 2), ("cids", new List<string> { "3", "0", "1" }), ("eids", new List<string> { "1", "0", "0" }));
		var party = new PartyData.Party(null, (IDictionary<string, object>)answer["party"]);
		Assert.Equal(new[] { "3", "0", "1", "0", "0" }, party.chars.Select(c => c.cid));
		Assert.NotEqual(0, party.chars[0].acce);

		var second = Parties().Get(1);
		Assert.Equal(new[] { "3", "0", "1", "0", "0" }, second.chars.Select(c => c.cid));
		Assert.Equal(party.bpt, second.bpt);

		answer = Request("party/setup/all/", ("pid", 2), ("cids", new List<string> { "99" }), ("eids", new List<string>()));
		Assert.True(answer.ContainsKey("message"));
		Assert.Equal("3", Parties().Get(1).chars[0].cid);

		Request("party/setmain/", ("pid", 2));
		Assert.True(Parties().Get(1).is_main);
		Assert.False(Parties().Get(0).is_main);
	}

	[Fact]
	public void PartyExpansionAddsASlotUntilTheCurrencyRunsOut()
	{
		GameWorld.Login();
		var limits = new ShopData.ShopExpandLimitData(Request("shop/expand/"));
		int before = limits.party_limit;
		int coin = MonoSingleton<DataManager>.instance.playerData.coin;
		int bought = 0;
		while (true)
		{
			var answer = Request("shop/expand/exec/", ("target", 5));
			limits.UpdateData(answer);
			if (!answer.ContainsKey("success")) break;
			bought++;
		}
		Assert.Equal(coin / limits.price, bought);
		Assert.Equal(before + bought, limits.party_limit);
		Assert.Equal(before + bought, Parties().parties.Count(p => !p.is_empty));
	}

	[Fact]
	public void BattalionEditorShowsItsPlatoonsAndOpensOneInThePlatoonEditor()
	{
		GameWorld.Login();
		Request("party/setup/all/", ("pgid", "1"), ("pid", 2), ("cids", new List<string> { "1", "2" }), ("eids", new List<string>()));
		// As the party menu's battalion button opens it (scene PartyBnEdit).
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Party, null);
		PlayerHost.Wait(2f);
		Assert.StartsWith("sent", PlayerHost.Execute("send Party OnClickPartyBnEdit"));
		PlayerHost.Wait(2f);
		var dm = MonoSingleton<DataManager>.instance;
		Assert.Equal("Battalion 1", Text("PartyBnEdit/battalionName"));
		Assert.Equal("Platoon 2: " + dm.GetCharacter(1001).name + ", " + dm.GetCharacter(1002).name, Text("PartyBnEdit/platoonGrid/Platoon2"));
		Assert.Equal("Platoon 1: -", Text("PartyBnEdit/platoonGrid/Platoon1"));

		// Its platoon 3 opens in the platoon editor (scene PartyPnEdit) on that platoon; a member placed there is saved to it,
		// and the editor hands the battalion back when closed.
		Assert.StartsWith("sent", PlayerHost.Execute("send PartyBnEdit OnClickPlatoon 3"));
		PlayerHost.Wait(2f);
		Assert.StartsWith("sent", PlayerHost.Execute("send PartyPnEdit OnLoadAsset"));
		Assert.True(PlayerHost.Find("PartyPnEdit/main").activeSelf);
		Assert.True(PlayerHost.Find("PartyPnEdit/partySelector/pagingGrid/2").GetComponent<UIToggle>().value);
		const string picker = "PartyPnEdit/charSelect";
		PlayerHost.Execute("send PartyPnEdit OnClickEditButton");
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send " + picker + " OnLoadAsset");
		var select = PlayerHost.Find(picker).GetComponent<PartyEditCharSelect>();
		var icon = select.GetCharIcon(2);
		string name = dm.GetCharacter(icon.data.mid).name;
		Drag(icon.gameObject, PlayerHost.Find(picker + "/charDropPanel/dropTarget#1"));
		PlayerHost.Execute("send " + picker + " OnClickDone");
		PlayerHost.Execute("send " + picker + " OnClickDone");
		PlayerHost.Execute("send " + picker + "/confirmPopup Close ok");
		PlayerHost.Wait(2f);
		Assert.StartsWith("sent", PlayerHost.Execute("send PartyPnEdit OnClickReturn"));
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("PartyPnEdit"));
		Assert.Equal("Platoon 3: " + name, Text("PartyBnEdit/platoonGrid/Platoon3"));
		Assert.Equal("Platoon 1: -", Text("PartyBnEdit/platoonGrid/Platoon1"));
	}

	static string Text(string path)
	{
		var go = PlayerHost.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	/// <summary>Opens PartyEdit as the tutorial does (AddScene) and lets it load its parties.</summary>
	static void OpenPartyEdit()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.PartyEdit, null);
		PlayerHost.Wait(2f);
		Assert.StartsWith("sent", PlayerHost.Execute("send PartyEdit OnLoadAsset"));
	}

	const string Party1 = "PartyEdit/partySelector/scrollViewContainer/scrollViewPrefab/Party1/";

	[Fact]
	public void PartyEditShowsTheSavedPartyAndSetsItMain()
	{
		GameWorld.Login();
		Request("party/setup/all/", ("pid", 1), ("cids", new List<string> { "2", "0", "3" }), ("eids", new List<string>()));
		OpenPartyEdit();
		var dm = MonoSingleton<DataManager>.instance;
		Assert.Equal("Party 1", Text("PartyEdit/_partyname"));
		Assert.StartsWith(dm.GetCharacter(1002).name + " Lv1", Text(Party1 + "charGrid/Char1"));
		Assert.Equal("-", Text(Party1 + "charGrid/Char2"));
		Assert.StartsWith(dm.GetCharacter(1003).name + " Lv1", Text(Party1 + "charGrid/Char3"));
		Assert.Equal(Parties().Get(0).bpt.ToString(), Text(Party1 + "powerLabel"));

		PlayerHost.Execute("send PartyEdit OnTapDefensePartyButton");
		PlayerHost.Wait(1f);
		Assert.True(Parties().Get(0).is_defense);
		Assert.False(Parties().Get(1).is_defense);
	}

	[Fact]
	public void PartyEditRenamesThroughItsNamePopup()
	{
		GameWorld.Login();
		OpenPartyEdit();
		PlayerHost.Execute("send PartyEdit OnTapPartyName");
		Assert.Equal("Party 1", PlayerHost.Find("PartyEdit/nameEdit/nameInput").GetComponent<UIInputEx>().value);
		PlayerHost.Execute("type PartyEdit/nameEdit/nameInput ngword");
		PlayerHost.Execute("send PartyEdit/nameEdit OnPressOk PartyEdit/nameEdit/submitButton");
		Assert.Equal("CMN_CANT_SET_NG_WORD", Alert.cautionDesc);
		Assert.Equal("Party 1", Parties().Get(0).name);
		PlayerHost.Execute("type PartyEdit/nameEdit/nameInput Vanguard");
		PlayerHost.Execute("send PartyEdit/nameEdit OnPressOk PartyEdit/nameEdit/submitButton");
		PlayerHost.Wait(1f);
		Assert.Equal("Vanguard", Parties().Get(0).name);
		Assert.False(PlayerHost.Find("PartyEdit/nameEdit").activeSelf);
	}

	[Fact]
	public void PartyExpandBuysSlotsUntilTheCurrencyRunsOut()
	{
		GameWorld.Login();
		OpenPartyEdit();
		PlayerHost.Execute("send PartyEdit OnTapPartyExpand");
		PlayerHost.Wait(1f);
		Assert.Equal("100", Text("PartyExpandLimit/baseObject#1/beforeStone"));
		Assert.Equal("70", Text("PartyExpandLimit/baseObject#1/afterStone"));
		PlayerHost.Execute("send PartyExpandLimit ExecExpand");
		PlayerHost.Wait(1f);
		Assert.Equal("2", Text("PartyExpandLimit/baseObject#2/beforeLimit"));
		Assert.Equal("3", Text("PartyExpandLimit/baseObject#2/afterLimit"));
		for (int i = 0; i < 3; i++)
		{
			PlayerHost.Execute("send PartyExpandLimit ExecExpand");
			PlayerHost.Wait(1f);
		}
		// 100 buys three slots at 30; the fourth try is refused and offers the shop.
		Assert.Equal("5", Text("PartyExpandLimit/baseObject#2/afterLimit"));
		Assert.Equal(5, Parties().parties.Count(p => !p.is_empty));
		var shop = MonoSingleton<ApplicationManager>.instance.gotoShopPopup;
		Assert.True(shop.gameObject.activeSelf);
	}

	// ---- PartyEditCharSelect: members and accessories placed by drag and drop (the Player's drag) ----

	const string CharSelect = "PartyEdit/charSelect";

	/// <summary>Opens PartyEdit from the party menu on its party n, then its member picker (the picker's loader's onLoad typed).</summary>
	static PartyEditCharSelect OpenCharSelect(int party = 1)
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Party, null);
		PlayerHost.Wait(2f);
		Assert.StartsWith("sent", PlayerHost.Execute("send Party OnClickPartyEdit"));
		PlayerHost.Wait(2f);
		Assert.StartsWith("sent", PlayerHost.Execute("send PartyEdit OnLoadAsset"));
		for (int i = 1; i < party; i++) PlayerHost.Execute("send PartyEdit/partySelector OnTapNext");
		Assert.StartsWith("sent", PlayerHost.Execute("send PartyEdit OnClickEditButton"));
		PlayerHost.Wait(1f);
		Assert.StartsWith("sent", PlayerHost.Execute("send " + CharSelect + " OnLoadAsset"));
		var charSelect = PlayerHost.Find(CharSelect).GetComponent<PartyEditCharSelect>();
		Assert.True(charSelect.gameObject.activeSelf);
		return charSelect;
	}

	/// <summary>The Player's drag from one object onto another (typed paths, each segment NAME#N).</summary>
	static void Drag(GameObject from, GameObject to)
	{
		Assert.StartsWith("dragged", PlayerHost.Execute("drag " + Path(from) + " " + Path(to)));
		PlayerHost.Wait(0.5f);
	}

	static string Path(GameObject go)
	{
		var parts = new List<string>();
		for (var t = go.transform; t != null; t = t.parent)
		{
			int n = 1;
			if (t.parent != null) for (int i = 0; t.parent.GetChild(i) != t; i++) if (t.parent.GetChild(i).name == t.name) n++;
			parts.Insert(0, t.parent == null ? t.name : t.name + "#" + n);
		}
		return string.Join("/", parts);
	}

	static GameObject Slot(string kind, int n)
	{
		return PlayerHost.Find(CharSelect + "/" + kind + "DropPanel/dropTarget#" + n);
	}

	/// <summary>A character (or accessory) icon of the list page, by its cid (eid), pulled up out of the list onto a slot.</summary>
	static void DragFromList(PartyEditCharSelect select, string id, GameObject slot)
	{
		GameObject icon = null;
		for (int i = 0; i < 4 && icon == null; i++)
		{
			var c = select.GetCharIcon(i);
			var a = select.GetAcceIcon(i);
			if (c != null && c.gameObject.activeSelf && c.data != null && c.data.cid == id) icon = c.gameObject;
			if (a != null && a.gameObject.activeSelf && a.data != null && a.data.eid == id) icon = a.gameObject;
		}
		Assert.NotNull(icon);
		Drag(icon, slot);
	}

	static string[] Members(PartyDragIcon drag)
	{
		return drag.dropTarget.Select(t => t.GetID() ?? "0").ToArray();
	}

	[Fact]
	public void PartyEditPlacesMembersAndAnAccessoryByDragAndDropAndSavesThem()
	{
		GameWorld.Login();
		var select = OpenCharSelect(2);
		var chars = select.GetDragCharacter();
		Assert.Equal(new[] { "0", "0", "0", "0", "0" }, Members(chars));

		// Aoi pulled up out of the list onto slot 3, then dragged from there to the leader's slot; Akane onto slot 2.
		DragFromList(select, "2", Slot("char", 3));
		Assert.Equal(new[] { "0", "0", "2", "0", "0" }, Members(chars));
		Drag(Slot("char", 3), Slot("char", 1));
		Assert.Equal(new[] { "2", "0", "0", "0", "0" }, Members(chars));
		DragFromList(select, "1", Slot("char", 2));
		Assert.Equal(new[] { "2", "1", "0", "0", "0" }, Members(chars));

		// The accessory page: accessory 3 onto the leader's accessory slot.
		Assert.StartsWith("sent", PlayerHost.Execute("send " + CharSelect + " OnClickDone"));
		var accs = select.GetDragAccessory();
		DragFromList(select, "3", Slot("accs", 1));
		Assert.Equal(new[] { "3", "0", "0", "0", "0" }, Members(accs));

		// Done shows the confirm; its OK saves party 2 (party/setup/all), and PartyEdit opened again shows it.
		Assert.StartsWith("sent", PlayerHost.Execute("send " + CharSelect + " OnClickDone"));
		Assert.True(PlayerHost.Find(CharSelect + "/confirmPopup").activeSelf);
		Assert.StartsWith("sent", PlayerHost.Execute("send " + CharSelect + "/confirmPopup Close ok"));
		PlayerHost.Wait(2f);
		Assert.False(select.gameObject.activeSelf);
		var saved = Parties().Get(1);
		Assert.Equal(new[] { "2", "1", "0", "0", "0" }, saved.chars.Select(c => c.cid));
		Assert.Equal("3", saved.chars[0].eid);
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Party, null);
		PlayerHost.Wait(2f);
		PlayerHost.Execute("send Party OnClickPartyEdit");
		PlayerHost.Wait(2f);
		PlayerHost.Execute("send PartyEdit OnLoadAsset");
		var dm = MonoSingleton<DataManager>.instance;
		const string party2 = "PartyEdit/partySelector/scrollViewContainer/scrollViewPrefab/Party2/";
		Assert.StartsWith(dm.GetCharacter(1002).name + " Lv1", Text(party2 + "charGrid/Char1"));
		Assert.StartsWith(dm.GetCharacter(1001).name + " Lv1", Text(party2 + "charGrid/Char2"));
	}

	[Fact]
	public void PartyEditRefusesAPartyWithoutLeaderAndRecommendFillsIt()
	{
		GameWorld.Login();
		Request("party/setup/all/", ("pid", 1), ("cids", new List<string> { "1", "2" }), ("eids", new List<string>()));
		var select = OpenCharSelect();
		var chars = select.GetDragCharacter();
		// The leader dragged off the slots (back onto the list) leaves the party; Done then refuses: no leader.
		Drag(Slot("char", 1), select.GetCharIcon(1).gameObject);
		Assert.Equal(new[] { "0", "2", "0", "0", "0" }, Members(chars));
		int saves = GameWorld.server.api.requests.Count(r => r.Key.Contains("party/setup/all"));
		Assert.StartsWith("sent", PlayerHost.Execute("send " + CharSelect + " OnClickDone"));
		Assert.True(PlayerHost.Find(CharSelect + "/errorPopup").activeSelf);
		Assert.Equal("PARTY_NO_EXISTS_LEADER", Text(CharSelect + "/errorPopup/errorMsg"));
		Assert.False(PlayerHost.Find(CharSelect + "/accsDropPanel").activeSelf);
		Assert.Equal(saves, GameWorld.server.api.requests.Count(r => r.Key.Contains("party/setup/all")));

		// Recommend fills the party (the three characters held, a leader first); Done then goes on to the accessories.
		Assert.StartsWith("sent", PlayerHost.Execute("send " + CharSelect + " OnClickRecommend"));
		Assert.Equal(new[] { "1", "2", "3" }, Members(chars).Where(c => c != "0").OrderBy(c => c));
		Assert.NotEqual("0", Members(chars)[0]);
		Assert.StartsWith("sent", PlayerHost.Execute("send " + CharSelect + " OnClickDone"));
		Assert.True(PlayerHost.Find(CharSelect + "/accsDropPanel").activeSelf);
	}

	/// <summary>
	/// DragDropIcon (UIDragDropItem) orders the party during a quest run: the scene's party icons carry it. The first member
	/// dropped on the second swaps their places, and the next event sends the server the party in the new order.
	/// </summary>
	[Fact]
	public void QuestPartyIconsSwapPlacesByDragAndDropAndTheEventSendsTheNewOrder()
	{
		GameWorld.Login();
		var play = (QuestPlay)typeof(QuestTests).GetMethod("StartQuest", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { 1001 });
		GameObject first = play.chars[0].gameObject, second = play.chars[1].gameObject;
		// The scene's icons stand in a row, 120 apart.
		Assert.Equal(new Vector3(120, 0, 0), second.transform.localPosition);
		var before = play.GetCids();
		Assert.NotEqual(before[0], before[1]);
		Drag(first, second);
		Assert.Equal(2, first.GetComponent<DragDropIcon>().param);
		Assert.Equal(1, second.GetComponent<DragDropIcon>().param);
		// Both icons slide to the other's place.
		PlayerHost.Wait(0.5f);
		Assert.Equal(new Vector3(120, 0, 0), first.transform.localPosition);
		Assert.Equal(Vector3.zero, second.transform.localPosition);
		var after = new[] { before[1], before[0] }.Concat(before.Skip(2)).ToList();
		Assert.Equal(after, play.GetCids());
		int seen = GameWorld.server.api.requests.Count;
		// The run goes on (past the first event's battle, its ending tapped) at a tap to the next one.
		for (int i = 0; i < 20 && !GameWorld.server.api.requests.Skip(seen).Any(r => r.Key.Trim('/') == "quest/play/event"); i++)
		{
			PlayerHost.Execute("press QuestPlay/_questEvent/battleLoader/ending");
			PlayerHost.Execute("send QuestPlay OnClickBackGround");
			PlayerHost.Wait(1f);
		}
		var ev = GameWorld.server.api.requests.Skip(seen).First(r => r.Key.Trim('/') == "quest/play/event").Value;
		Assert.Equal(after, ((object[])ev["cids"]).Select(c => c.ToString()));
	}
}
