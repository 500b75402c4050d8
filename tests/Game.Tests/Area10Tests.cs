using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Area 10 (gacha, shop, titles and lotteries): its scenes after login, as the program opens them.</summary>
[Collection("game")]
public class Area10Tests
{
	static void Login()
	{
		Assert.NotNull(GameWorld.server);
		GameWorld.Boot();
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send Title StartLogin");
		PlayerHost.Wait(10f);
		Assert.NotNull(MonoSingleton<DataManager>.instance.playerData);
	}

	static GameObject Open(SceneId id, object param = null)
	{
		MonoSingleton<SceneManager>.instance.AddScene(id, param);
		for (int i = 0; i < 60 && PlayerHost.Find(id.ToString()) == null; i++) PlayerHost.Frames(1);
		PlayerHost.Wait(2f);
		return PlayerHost.Find(id.ToString());
	}

	static string Label(string path) { return PlayerHost.Find(path).GetComponent<UILabel>().text; }

	static GameObject OpenTitleShop()
	{
		Login();
		Assert.NotNull(Open(SceneId.CharacterTitle));
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Trim('/') == "home/title");
		PlayerHost.Execute("send CharacterTitle OnPressTitleShop");
		PlayerHost.Wait(1f);
		return PlayerHost.Find("CharacterTitle/titleShop");
	}

	/// <summary>The title shop lists the master's priced titles; a tap opens the confirm, yes buys it with gran.</summary>
	[Fact]
	public void TitleShopListsAndBuys()
	{
		var shop = OpenTitleShop();
		Assert.True(shop.activeInHierarchy);
		Assert.Equal("Veteran", Label("CharacterTitle/titleShop/scrollView/itemPrefab/titleLabel"));
		Assert.Equal("100", Label("CharacterTitle/titleShop/scrollView/itemPrefab/moneyLabel"));
		Assert.Equal("1,000", Label("CharacterTitle/titleShop/moneyLabel"));
		PlayerHost.Execute("send CharacterTitle/titleShop/scrollView/itemPrefab OnItemTap");
		PlayerHost.Wait(0.5f);
		Assert.True(PlayerHost.Find("CharacterTitle/titleShop/titlePurchaseConfirm").activeInHierarchy);
		Assert.Equal("900", Label("CharacterTitle/titleShop/titlePurchaseConfirm/toMoney"));
		// The confirm's "yes" button, as the scene file holds it.
		new GameObject("yes").transform.SetParent(PlayerHost.Find("CharacterTitle/titleShop/titlePurchaseConfirm").transform, false);
		PlayerHost.Execute("send CharacterTitle/titleShop/titlePurchaseConfirm OnPressButton CharacterTitle/titleShop/titlePurchaseConfirm/yes");
		PlayerHost.Wait(2f);
		var buy = GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "home/title/purchase");
		Assert.Equal("2", buy.Value["tid"].ToString());
		Assert.Equal(900, MonoSingleton<DataManager>.instance.playerData.gran);
		// The "purchased" popup's OK closes it, and the scene reloads the titles.
		var done = PlayerHost.Find("CharacterTitle/titleShop/titlePurchaseConfirm/titlePurchase");
		Assert.True(done.activeInHierarchy);
		PlayerHost.Execute("send CharacterTitle/titleShop/titlePurchaseConfirm/titlePurchase Close");
		PlayerHost.Wait(2f);
		Assert.True(GameWorld.server.api.requests.Last().Key.Trim('/') == "home/title");
	}

	/// <summary>A title already owned is masked when the shop opens again, and a tap on it opens nothing.</summary>
	[Fact]
	public void TitleShopRefusesOwnedTitle()
	{
		TitleShopListsAndBuys();
		PlayerHost.Execute("send CharacterTitle OnPressTitleShop");
		PlayerHost.Wait(1f);
		var rows = PlayerHost.Find("CharacterTitle/titleShop/scrollView").transform;
		var row = rows.GetChild(rows.childCount - 1).gameObject;
		Assert.Equal("1", row.transform.Find("countLabel").GetComponent<UILabel>().text);
		Assert.True(row.transform.Find("maskSprite").gameObject.activeSelf);
		row.GetComponent<TitleItem1>().OnItemTap();
		PlayerHost.Wait(0.5f);
		Assert.False(PlayerHost.Find("CharacterTitle/titleShop/titlePurchaseConfirm").activeInHierarchy);
	}

	/// <summary>Opens the lottery as Colosseum does; the loader's onLoad is wired to OnLoadAsset in the scene file, so it is sent.</summary>
	static void OpenTreasureDraw()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.TreasureDraw);
		PlayerHost.Wait(3f);
		PlayerHost.Execute("send TreasureDraw OnLoadAsset");
		PlayerHost.Wait(0.5f);
	}

	/// <summary>The lottery shows the tickets held; on the next visit the drawing, and the prize is received once.</summary>
	[Fact]
	public void TreasureDrawTicketsThenPrize()
	{
		Login();
		OpenTreasureDraw();
		Assert.True(PlayerHost.Find("TreasureDraw/ticketView").activeInHierarchy);
		Assert.Equal("3", Label("TreasureDraw/ticketView/numLabel"));
		OpenTreasureDraw();
		Assert.True(PlayerHost.Find("TreasureDraw/resultView").activeInHierarchy);
		int gran = MonoSingleton<DataManager>.instance.playerData.gran;
		PlayerHost.Execute("send TreasureDraw/resultView OnTapReceive");
		PlayerHost.Wait(2f);
		Assert.Equal("1000", Label("TreasureDraw/resultView/confirmPopup/totalLabel"));
		PlayerHost.Execute("send TreasureDraw/resultView/confirmPopup OnTapDone");
		PlayerHost.Wait(2f);
		Assert.Equal("Received 1000 gran.", Label("TreasureDraw/resultView/confirmPopup/prizeLabel"));
		Assert.Equal(gran + 1000, MonoSingleton<DataManager>.instance.playerData.gran);
	}

	/// <summary>A prize already received is not asked for again: Done only closes the popup.</summary>
	[Fact]
	public void TreasureDrawPrizeReceivedOnce()
	{
		TreasureDrawTicketsThenPrize();
		int asked = GameWorld.server.api.requests.Count(r => r.Key.Trim('/') == "colosseum/treasure/recieve");
		PlayerHost.Execute("send TreasureDraw/resultView OnTapReceive");
		PlayerHost.Wait(2f);
		PlayerHost.Execute("send TreasureDraw/resultView/confirmPopup OnTapDone");
		PlayerHost.Wait(2f);
		Assert.Equal(asked, GameWorld.server.api.requests.Count(r => r.Key.Trim('/') == "colosseum/treasure/recieve"));
		Assert.False(PlayerHost.Find("TreasureDraw/resultView/confirmPopup/main").activeSelf);
	}

	/// <summary>Opens the currency shop as the shop top's stone button does, taps the first stone, answers the age question.</summary>
	static GameObject BuyFirstStone()
	{
		// The store's catalog, as the Player fills it.
		UnityEngine.Purchasing.UnityPurchasing.catalog["stone_10"] = 120m;
		UnityEngine.Purchasing.UnityPurchasing.catalog["stone_50"] = 600m;
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShopCharge, null);
		PlayerHost.Wait(3f);
		var rows = PlayerHost.Find("ShopCharge/scrollView").transform;
		Assert.True(rows.childCount >= 2);
		rows.GetChild(0).GetComponent<ShopLineupItem>().OnTapBuyButton();
		PlayerHost.Wait(0.5f);
		PlayerHost.Execute("send ShopCharge/ageConfigPopup OnClickConfigUnlimit");
		PlayerHost.Execute("send ShopCharge/ageConfigPopup/ageConfirmPopup OnClickYes");
		PlayerHost.Wait(2f);
		return PlayerHost.Find("ShopCharge/resultPopup");
	}

	/// <summary>The store stand-in answers unpaid: the purchase is refused and no stone is credited.</summary>
	[Fact]
	public void ShopChargePurchaseRefusedUnpaid()
	{
		Login();
		int coin = MonoSingleton<DataManager>.instance.playerData.coin;
		var result = BuyFirstStone();
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Trim('/') == "shop/stone/check");
		Assert.True(result.activeInHierarchy);
		Assert.Equal("SHOP_CANCELED_BUY", Label("ShopCharge/resultPopup/msgLabel"));
		Assert.Equal(coin, MonoSingleton<DataManager>.instance.playerData.coin);
	}

	/// <summary>A purchase the test sets paid goes through: the receipt reaches the server, the stones are credited.</summary>
	[Fact]
	public void ShopChargePurchasePaidByTest()
	{
		Login();
		int coin = MonoSingleton<DataManager>.instance.playerData.coin;
		UnityEngine.Purchasing.UnityPurchasing.SetPaid("stone_10");
		BuyFirstStone();
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Trim('/') == "shop/stone/purchase");
		Assert.EndsWith("SHOP_BOUGHT", Label("ShopCharge/resultPopup/msgLabel"));
		Assert.Equal(coin + 10, MonoSingleton<DataManager>.instance.playerData.coin);
	}

	/// <summary>The shop top (as ShopCharge's back button opens it) asks shop/top and shows its menu once loaded.</summary>
	[Fact]
	public void ShopTopOpens()
	{
		Login();
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Shop, null);
		PlayerHost.Wait(3f);
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Trim('/') == "shop/top");
		Assert.True(PlayerHost.Find("Shop/main").activeInHierarchy);
	}
}
