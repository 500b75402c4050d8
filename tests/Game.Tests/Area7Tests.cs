using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Area 7 (parties): the party name popup and the requests the party screens rest on, after login.</summary>
[Collection("game")]
public class Area7Tests
{
	static void Login()
	{
		Assert.NotNull(GameWorld.server);
		GameWorld.Boot();
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send Title StartLogin");
		PlayerHost.Wait(10f);
	}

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

	static PartyData.Parties Parties()
	{
		var parties = new PartyData.Parties();
		parties.Init(null, Request("party/"), 5, null);
		return parties;
	}

	[Fact]
	public void PartyNameIsRefusedWhenEmptyOrNgAndKeptOtherwise()
	{
		Login();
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
		Login();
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
		Login();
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
		Login();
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

		// Its platoon 2 opens in the platoon editor (scene PartyPnEdit), which hands the battalion back when closed.
		Assert.StartsWith("sent", PlayerHost.Execute("send PartyBnEdit OnClickPlatoon 2"));
		PlayerHost.Wait(2f);
		Assert.StartsWith("sent", PlayerHost.Execute("send PartyPnEdit OnLoadAsset"));
		Assert.True(PlayerHost.Find("PartyPnEdit/main").activeSelf);
		Assert.StartsWith("sent", PlayerHost.Execute("send PartyPnEdit OnClickReturn"));
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("PartyPnEdit"));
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
		Login();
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
		Login();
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
		Login();
		OpenPartyEdit();
		PlayerHost.Execute("send PartyEdit OnTapPartyExpand");
		PlayerHost.Wait(1f);
		Assert.Equal("100", Text("PartyExpandLimit/beforeStone"));
		Assert.Equal("70", Text("PartyExpandLimit/afterStone"));
		PlayerHost.Execute("send PartyExpandLimit ExecExpand");
		PlayerHost.Wait(1f);
		Assert.Equal("2", Text("PartyExpandLimit/beforeLimit"));
		Assert.Equal("3", Text("PartyExpandLimit/afterLimit"));
		for (int i = 0; i < 3; i++)
		{
			PlayerHost.Execute("send PartyExpandLimit ExecExpand");
			PlayerHost.Wait(1f);
		}
		// 100 buys three slots at 30; the fourth try is refused and offers the shop.
		Assert.Equal("5", Text("PartyExpandLimit/afterLimit"));
		Assert.Equal(5, Parties().parties.Count(p => !p.is_empty));
		var shop = MonoSingleton<ApplicationManager>.instance.gotoShopPopup;
		Assert.True(shop.gameObject.activeSelf);
	}
}
