using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Area 14 (colosseum, rate battles, rankings): the rules the colosseum's jobs rest on.</summary>
[Collection("Engine")]
public class Area14Tests
{
	/// <summary>A component as a prefab holds it: its null serialized Component/GameObject fields get child objects.</summary>
	static T Make<T>() where T : Component
	{
		EngineHost.ResetAll();
		var c = new GameObject(typeof(T).Name).AddComponent<T>();
		for (var t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.GetValue(c) != null) continue;
				var child = new GameObject(f.Name);
				child.transform.parent = c.transform;
				if (f.FieldType == typeof(GameObject)) f.SetValue(c, child);
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) f.SetValue(c, child.AddComponent(f.FieldType));
			}
		}
		return c;
	}

	[Fact]
	public void BattleConfirmCountsBattlesUpToTicketsAndEnergy()
	{
		var popup = Make<ColosseumBattleConfirm>();
		object answer = null;
		popup.Show(true, 1, 1, 2, "use tickets", r => answer = r);
		for (int i = 0; i < 5; i++) popup.OnClickPlus();
		Assert.Equal(3, popup.useTotal);
		popup.OnClickMinus();
		popup.OnClickYes();
		Assert.Equal("yes", answer);
		Assert.Equal(2, popup.useTotal);
		Assert.False(popup.gameObject.activeSelf);
	}

	[Fact]
	public void BattleConfirmRefusesWithoutTicket()
	{
		var popup = Make<ColosseumBattleConfirm>();
		object answer = null;
		popup.Show(false, 1, 0, null, r => answer = r);
		popup.OnClickYes();
		Assert.Null(answer);
		Assert.True(popup.gameObject.activeSelf);
		popup.OnClickNo();
		Assert.Equal("no", answer);
	}

	[Fact]
	public void PagerPopupClosesWithTheChosenPage()
	{
		var pager = Make<CommonPagerPopup>();
		var prefab = new GameObject("row");
		prefab.AddComponent<UILabel>();
		typeof(CommonPagerPopup).GetField("itemPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pager, prefab);
		object chosen = "none";
		pager.Show(new List<string> { "1-100", "101-200" }, r => chosen = r);
		pager.Select("301-400");
		Assert.Equal("none", chosen);
		pager.Select("101-200");
		Assert.Equal("101-200", chosen);
	}
}

/// <summary>Area 14: the colosseum as the program opens it (My Page's rookie ranking block), its battle, result and tickets.</summary>
[Collection("game")]
public class Area14SceneTests
{
	static string Text(string path)
	{
		var go = Player.PlayerHost.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	static bool WaitFor(string root, float seconds)
	{
		for (float t = 0; t < seconds; t += 0.5f)
		{
			var go = Player.PlayerHost.Find(root);
			if (go != null && go.activeInHierarchy) return true;
			Player.PlayerHost.Wait(0.5f);
		}
		return false;
	}

	static void OpenColosseum()
	{
		Assert.NotNull(GameWorld.server);
		GameWorld.Boot();
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send Title StartLogin");
		Player.PlayerHost.Wait(10f);
		Player.PlayerHost.Execute("send MyPage/_subHeader/rookieRankingMenu OnClickColosseum");
		Assert.True(WaitFor("Colosseum/main", 5f));
		Player.PlayerHost.Wait(1f);
	}

	[Fact]
	public void RandomEntryFightsShowsTheResultAndUsesATicket()
	{
		OpenColosseum();
		Assert.Equal("3", Text("Colosseum/ticketInfo/_ticket_count"));
		Player.PlayerHost.Execute("send Colosseum OnClickRandomEntry");
		Assert.True(WaitFor("ColosseumResult", 20f));
		Player.PlayerHost.Wait(1f);
		Assert.Equal("Rival A", Text("ColosseumResult/mainView/enemyInfo/userName"));
		Assert.Equal("30pt", Text("ColosseumResult/mainView/currentPoint"));
		Player.PlayerHost.Execute("send ColosseumResult OnResultDone");
		Assert.True(WaitFor("Colosseum/main", 5f));
		Player.PlayerHost.Wait(1f);
		Assert.Equal("2", Text("Colosseum/ticketInfo/_ticket_count"));
		Assert.Equal("30/100", Text("Colosseum/classInfo/pointLabel"));
		// The record keeps the win.
		Player.PlayerHost.Execute("send Colosseum OnClickRecord");
		Player.PlayerHost.Wait(1f);
		Assert.True(Player.PlayerHost.Find("Colosseum/recordPopup").activeInHierarchy);
		Assert.Equal("1", Text("Colosseum/recordPopup/winCount"));
	}

	[Fact]
	public void TicketsAreBoughtUntilTheCoinsRunOutThenTheShopIsOffered()
	{
		OpenColosseum();
		Player.PlayerHost.Execute("send Colosseum ShowBuyConfirmPopup");
		Assert.True(Player.PlayerHost.Find("Colosseum/buyConfirmPopup").activeSelf);
		// 100 coins buy 20 tickets at 5 each.
		for (int i = 0; i < 20; i++)
		{
			Player.PlayerHost.Execute("send Colosseum OnClickBuyTicket");
			Player.PlayerHost.Wait(0.2f);
		}
		Assert.Equal("23", Text("Colosseum/ticketInfo/_ticket_count"));
		Assert.Equal(string.Empty, Text("ApplicationManager/gotoShopPopup/descLabel"));
		Player.PlayerHost.Execute("send Colosseum OnClickBuyTicket");
		Player.PlayerHost.Wait(0.5f);
		Assert.Equal("23", Text("Colosseum/ticketInfo/_ticket_count"));
		Assert.Equal("SHOP_NOT_ENOUGH_COIN", Text("ApplicationManager/gotoShopPopup/descLabel"));
		Assert.False(Player.PlayerHost.Find("Colosseum/buyConfirmPopup").activeSelf);
	}

	[Fact]
	public void SelectedOpponentIsFoughtAndALossGivesFewPoints()
	{
		OpenColosseum();
		Player.PlayerHost.Execute("send Colosseum OnClickSelectEntry");
		Assert.True(WaitFor("BattleMulti/entrySelect", 5f));
		Player.PlayerHost.Wait(1f);
		var select = Player.PlayerHost.Find("BattleMulti/entrySelect").GetComponent<ColosseumEntrySelect>();
		var rival = select.GetComponentsInChildren<ColosseumEntryVSUser>().First(u => u.Data != null && u.Data.name == "Rival C");
		select.OnSelectUser(rival);
		select.OnClickStart();
		Player.PlayerHost.Execute("send BattleMulti/entrySelect/confirmPopup OnClickYes");
		Assert.True(WaitFor("ColosseumResult", 20f));
		Player.PlayerHost.Wait(1f);
		Assert.Equal("Rival C", Text("ColosseumResult/mainView/enemyInfo/userName"));
		Assert.Equal("5pt", Text("ColosseumResult/mainView/currentPoint"));
		var battle = GameWorld.server.api.requests.Last(r => r.Key.StartsWith("colosseum/battle"));
		Assert.Equal(rival.Data.uid.ToString(), battle.Value["uid"].ToString());
	}

	[Fact]
	public void ReplayedBattleIsKeptAsAFavouriteAndDeletedFromTheProfile()
	{
		OpenColosseum();
		Player.PlayerHost.Execute("send Colosseum OnClickRandomEntry");
		Assert.True(WaitFor("ColosseumResult", 20f));
		Player.PlayerHost.Execute("send ColosseumResult OnResultDone");
		Assert.True(WaitFor("Colosseum/main", 5f));
		Player.PlayerHost.Wait(1f);
		// The history list: its item replays the battle, then the favourite popup keeps it.
		Player.PlayerHost.Execute("send Colosseum OnPressHistory");
		Player.PlayerHost.Wait(1f);
		var colosseum = Player.PlayerHost.Find("Colosseum");
		var item = colosseum.GetComponentsInChildren<ColosseumHistoryItem>().First(i => i.data != null && !i.data.spacer);
		item.OnPressButton();
		var record = colosseum.GetComponentInChildren<ColosseumPopupFavoriteBattleRecord>(true);
		var shown = typeof(ColosseumPopupFavoriteBattleRecord).GetField("item", BindingFlags.Instance | BindingFlags.NonPublic);
		for (int i = 0; i < 40 && shown.GetValue(record) == null; i++) Player.PlayerHost.Wait(0.5f);
		Assert.Same(item, shown.GetValue(record));
		record.OnClickPublicRecord();
		Player.PlayerHost.Wait(1f);
		// The player's profile lists it in its favourite battles; deleting empties the slot.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile);
		Assert.True(WaitFor("CharacterProfile", 5f));
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send CharacterProfile OnLoadAsset");
		Player.PlayerHost.Execute("send CharacterProfile OnPressFavoriteBattle");
		Assert.True(WaitFor("PopupFavoriteBattle", 5f));
		var popup = Player.PlayerHost.Find("PopupFavoriteBattle").GetComponent<PopupFavoriteBattle>();
		var slots = (List<FavoriteBattle>)typeof(PopupFavoriteBattle).GetField("battles", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup);
		for (int i = 0; i < 3; i++)
		{
			var fb = new GameObject(i.ToString()).AddComponent<FavoriteBattle>();
			fb.transform.parent = popup.transform;
			EngineHost.prefabFiller(fb);
			slots.Add(fb);
		}
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send PopupFavoriteBattle OnLoadAsset");
		Assert.Equal(1, slots[0].data.register_flg);
		Assert.Equal(item.data.no, slots[0].data.no);
		Assert.Equal(0, slots[1].data.register_flg);
		popup.OnReplayDelete(slots[0]);
		popup.OnDeleteExecute();
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send PopupFavoriteBattle OnLoadAsset");
		Assert.Equal(0, slots[0].data.register_flg);
		Assert.True(slots[0].notData.activeSelf);
	}
}
