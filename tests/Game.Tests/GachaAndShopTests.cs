using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Gacha, shop, titles and lotteries: their scenes after login, as the program opens them.</summary>
[Collection("game")]
public class GachaAndShopTests
{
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
		GameWorld.Login();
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
		// The confirm's "yes" button.
		PlayerHost.Execute("send CharacterTitle/titleShop/titlePurchaseConfirm OnPressButton yes");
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
		GameWorld.Login();
		OpenTreasureDraw();
		Assert.True(PlayerHost.Find("TreasureDraw/ticketView").activeInHierarchy);
		Assert.Equal("3", Label("TreasureDraw/ticketView/numLabel"));
		OpenTreasureDraw();
		Assert.True(PlayerHost.Find("TreasureDraw/resultView").activeInHierarchy);
		int gran = MonoSingleton<DataManager>.instance.playerData.gran;
		PlayerHost.Execute("send TreasureDraw/resultView OnTapReceive");
		PlayerHost.Wait(2f);
		Assert.Equal("1000", Label("TreasureDraw/resultView/confirmPopup/main/labelTable/totalLabel"));
		PlayerHost.Execute("send TreasureDraw/resultView/confirmPopup OnTapDone");
		PlayerHost.Wait(2f);
		Assert.Equal("Received 1000 gran.", Label("TreasureDraw/resultView/confirmPopup/prizePop/prizeScrollView/prizeLabel"));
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

	/// <summary>Opens the currency shop by the shop top's stone button, taps the first stone, answers the age question.</summary>
	static GameObject BuyFirstStone()
	{
		OpenShop(1);
		var rows = PlayerHost.Find("ShopCharge/scrollView").transform;
		Assert.True(rows.childCount >= 2);
		rows.GetChild(0).GetComponent<ShopLineupItem>().OnTapBuyButton();
		PlayerHost.Wait(0.5f);
		PlayerHost.Execute("send ShopCharge/ageConfigPopup OnClickConfigUnlimit");
		PlayerHost.Execute("send ShopCharge/ageConfirmPopup OnClickYes");
		PlayerHost.Wait(2f);
		return PlayerHost.Find("ShopCharge/resultPopup");
	}

	/// <summary>The store stand-in answers unpaid: the purchase is refused and no stone is credited.</summary>
	[Fact]
	public void ShopChargePurchaseRefusedUnpaid()
	{
		GameWorld.Login();
		int coin = MonoSingleton<DataManager>.instance.playerData.coin;
		var result = BuyFirstStone();
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Trim('/') == "shop/stone/check");
		Assert.True(result.activeInHierarchy);
		Assert.Equal("SHOP_CANCELED_BUY", Label("ShopCharge/resultPopup/msgLabel"));
		Assert.Equal(coin, MonoSingleton<DataManager>.instance.playerData.coin);
	}

	/// <summary>The header's plus button adds the stone shop over the screen; its close button takes it away again.</summary>
	[Fact]
	public void StoneShopAddedByTheHeaderClosesItself()
	{
		GameWorld.Login();
		MonoSingleton<ApplicationManager>.instance.gotoShopPopup.GotoShop();
		PlayerHost.Wait(3f);
		Assert.Equal(SceneId.ShopCharge, MonoSingleton<SceneManager>.instance.CurrentSceneId);
		PlayerHost.Execute("send ShopCharge OnClickClose");
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("ShopCharge"));
	}

	/// <summary>A purchase the test sets paid goes through: the receipt reaches the server, the stones are credited.</summary>
	[Fact]
	public void ShopChargePurchasePaidByTest()
	{
		GameWorld.Login();
		int coin = MonoSingleton<DataManager>.instance.playerData.coin;
		UnityEngine.Purchasing.UnityPurchasing.SetPaid("stone_10");
		BuyFirstStone();
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Trim('/') == "shop/stone/purchase");
		Assert.EndsWith("SHOP_BOUGHT", Label("ShopCharge/resultPopup/msgLabel"));
		Assert.Equal(coin + 10, MonoSingleton<DataManager>.instance.playerData.coin);
	}

	/// <summary>The stone shop's history button lists the stones bought, under the stones held; closing it takes it away.</summary>
	[Fact]
	public void StoneShopHistoryListsThePurchase()
	{
		GameWorld.Login();
		UnityEngine.Purchasing.UnityPurchasing.SetPaid("stone_10");
		BuyFirstStone();
		PlayerHost.Execute("send ShopCharge OnClickHistory");
		PlayerHost.Wait(2f);
		var rows = PlayerHost.Find("ShopHistory/grid").GetComponentsInChildren<UILabel>();
		Assert.StartsWith("10 stones x10 120 ", rows.Single().text);
		Assert.Equal(MonoSingleton<DataManager>.instance.playerData.coin.ToString("#,0"), Label("ShopHistory/paidLabel"));
		PlayerHost.Execute("send ShopHistory OnClickClose");
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("ShopHistory"));
	}

	/// <summary>The shop top (as ShopCharge's back button opens it) asks shop/top and shows its menu once loaded.</summary>
	[Fact]
	public void ShopTopOpens()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Shop, null);
		PlayerHost.Wait(3f);
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Trim('/') == "shop/top");
		Assert.True(PlayerHost.Find("Shop/main").activeInHierarchy);
	}

	/// <summary>Opens the gacha from the footer (shown, as My Page's scene shows it).</summary>
	static void OpenGacha()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.ShowFooter(false);
		MonoSingleton<SceneManager>.instance.GetFooter().OnPressGacha();
		PlayerHost.Wait(3f);
	}

	const string GachaItems = "Gacha/viewParent/viewPrefab";

	/// <summary>Presses a gacha's button (item in the carousel, from 1; its button btn#1 single, btn#2 multi) and executes the confirmed draw.</summary>
	static void Draw(int item, string button)
	{
		PlayerHost.Execute("send " + GachaItems + "/itemPrefab#" + item + "/" + button + " OnPressGacha");
		PlayerHost.Wait(0.5f);
		PlayerHost.Execute("send Gacha OnClickGachaExecute");
		PlayerHost.Wait(3f);
	}

	/// <summary>Gacha: the list comes from the server; a single draw's confirm shows the coin before and after, the draw
	/// spends it, and the drawn card is shown once the effect has played.</summary>
	[Fact]
	public void GachaDrawSpendsCoinAndShowsTheCard()
	{
		OpenGacha();
		Assert.Equal(3, PlayerHost.Find(GachaItems).transform.childCount);
		Assert.Equal("5個", Label(GachaItems + "/itemPrefab/btn#1/specialPrice"));
		PlayerHost.Execute("send " + GachaItems + "/itemPrefab/btn#1 OnPressGacha");
		PlayerHost.Wait(0.5f);
		Assert.Equal("Standard Gacha", Label("Gacha/gachaConfirm/gachaNameLabel"));
		var coins = PlayerHost.Find("Gacha/gachaConfirm").GetComponentsInChildren<UILabel>().Where(l => l.name == "afterLabel").Select(l => l.text);
		Assert.Contains("95", coins);
		// The first confirm shows its rule text (the key, as no text is held).
		Assert.Equal("CMN_COIN_CONSUMPTION_REGULATION_1", Label("Gacha/gachaConfirm/coinCostView/coinCostDescLabel"));
		PlayerHost.Execute("send Gacha OnClickGachaExecute");
		PlayerHost.Wait(3f);
		var draw = GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "gacha/execute");
		Assert.Equal("11", draw.Value["tid"].ToString());
		Assert.Equal(95, MonoSingleton<DataManager>.instance.playerData.coin);
		Assert.True(PlayerHost.Find("Gacha/tapMask").activeInHierarchy);
		PlayerHost.Execute("send Gacha OnTapMask");
		PlayerHost.Wait(3f);
		// The effect is skipped (its skip button), and the drawn card is shown.
		PlayerHost.Execute("send Gacha OnEffectSkip");
		PlayerHost.Wait(1f);
		Assert.False(PlayerHost.Find("Gacha/tapMask").activeInHierarchy);
		Assert.True(PlayerHost.Find("Gacha/resultView/singleView").activeInHierarchy);
		var card = PlayerHost.Find("Gacha/resultView/singleView/charIcon").GetComponent<Gacha.GachaCharIcon>();
		Assert.NotNull(card);
		// The card joined the account: the result's Done brings the list back.
		PlayerHost.Execute("send Gacha/resultView OnClickDone");
		PlayerHost.Wait(3f);
		Assert.True(PlayerHost.Find(GachaItems).activeInHierarchy);
	}

	/// <summary>The confirm shows the balance of the gacha's own currency, in the view of its pay type: a coin gacha coin
	/// 100 -> 95 (the free coin's wallet, after the paid one), the Gran Gacha gran 1,000 -> 400; the other view hidden.</summary>
	[Fact]
	public void GachaConfirmShowsTheBalanceOfItsCurrency()
	{
		OpenGacha();
		PlayerHost.Execute("send " + GachaItems + "/itemPrefab/btn#1 OnPressGacha");
		PlayerHost.Wait(0.5f);
		Assert.Equal(new[] { true, false }, new[] { "coinCostView", "normalCostView" }.Select(v => PlayerHost.Find("Gacha/gachaConfirm/" + v).activeInHierarchy));
		Assert.Equal(new[] { "100", "95" }, new[] { Label("Gacha/gachaConfirm/coinCostView/beforeLabel#2"), Label("Gacha/gachaConfirm/coinCostView/afterLabel#2") });
		PlayerHost.Execute("send Gacha CloseGachaConfirm");
		PlayerHost.Execute("send Gacha OnClickNextButton");
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send " + GachaItems + "/itemPrefab#2/btn OnPressGacha");
		PlayerHost.Wait(0.5f);
		Assert.Equal(new[] { false, true }, new[] { "coinCostView", "normalCostView" }.Select(v => PlayerHost.Find("Gacha/gachaConfirm/" + v).activeInHierarchy));
		Assert.Equal(new[] { "1,000", "400" }, new[] { Label("Gacha/gachaConfirm/normalCostView/beforeLabel"), Label("Gacha/gachaConfirm/normalCostView/afterLabel") });
	}

	/// <summary>Stamp card: a multi draw of ten (45 coin) stamps the Standard Gacha's card, and its square's bonus (10 coin) is given.</summary>
	[Fact]
	public void GachaMultiDrawStampsTheCard()
	{
		OpenGacha();
		PlayerHost.Execute("send " + GachaItems + "/itemPrefab OnPressStamp");
		PlayerHost.Wait(1f);
		Assert.Equal("0/5", Label("Gacha/stampView/sheetLabel"));
		Draw(1, "btn#2");
		Assert.Equal("12", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "gacha/execute").Value["tid"].ToString());
		PlayerHost.Execute("send Gacha OnTapMask");
		PlayerHost.Execute("send Gacha OnEffectSkip");
		// The ten cards drawn.
		Assert.Equal(10, PlayerHost.Find("Gacha/resultView/multiView").GetComponentsInChildren<Gacha.GachaCharIcon>().Length);
		PlayerHost.Execute("send Gacha/resultView OnClickDone");
		PlayerHost.Wait(3f);
		Assert.Equal(65, MonoSingleton<DataManager>.instance.playerData.coin);
		PlayerHost.Execute("send " + GachaItems + "/itemPrefab OnPressStamp");
		PlayerHost.Wait(1f);
		Assert.Equal("1/5", Label("Gacha/stampView/sheetLabel"));
		Assert.Equal("Stamp card", Label("Gacha/stampView/headLabel"));
	}

	/// <summary>Select gacha: a draw before a pick is refused (its caution popup); Hikari, picked in its detail, is the card drawn.</summary>
	[Fact]
	public void SelectGachaDrawsThePickedCharacter()
	{
		OpenGacha();
		PlayerHost.Execute("send Gacha OnClickNextButton");
		PlayerHost.Execute("send Gacha OnClickNextButton");
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send " + GachaItems + "/itemPrefab#3/btn OnPressGacha");
		Assert.Equal("GACHA_EXECUTE_SELECT_CARD_FORMAT CMN_CHARACTER", Label("Gacha/selectErrorPopup/selectErrorPopuplabel"));
		PlayerHost.Execute("send " + GachaItems + "/itemPrefab#3 OnTapSelect");
		PlayerHost.Wait(3f);
		PlayerHost.Execute("send GachaDetail/selectView/selectScrollView/itemPrefab#1/container/charIcon OnTap");
		PlayerHost.Execute("send GachaDetail OnTapDone");
		PlayerHost.Wait(3f);
		Assert.Null(PlayerHost.Find("GachaDetail"));
		Draw(3, "btn");
		Assert.Equal("1004", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "gacha/execute").Value["selmid"].ToString());
		Assert.Contains(GameWorld.Me().chars, c => c["mid"].ToString() == "1004");
	}

	/// <summary>A draw with too little gran is refused: the error popup says so and nothing is spent.</summary>
	[Fact]
	public void GachaDrawRefusedWithTooLittleGran()
	{
		OpenGacha();
		// The carousel turns to the next gacha (the gran one).
		PlayerHost.Execute("send Gacha OnClickNextButton");
		PlayerHost.Wait(1f);
		Draw(2, "btn");
		Assert.Equal(400, MonoSingleton<DataManager>.instance.playerData.gran);
		PlayerHost.Execute("send Gacha OnTapMask");
		PlayerHost.Execute("send Gacha OnEffectSkip");
		PlayerHost.Execute("send Gacha/resultView OnClickDone");
		PlayerHost.Wait(3f);
		// The list comes back centred on the gacha just drawn (the server's nextgid), now first.
		Draw(1, "btn");
		Assert.Equal("600", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "gacha/execute").Value["cost_num"].ToString());
		Assert.True(PlayerHost.Find("Gacha/errorPopup").activeInHierarchy);
		Assert.Equal("GHA_ERR_NOGRAN", Label("Gacha/errorPopup/errorMsg"));
		Assert.Equal(400, MonoSingleton<DataManager>.instance.playerData.gran);
	}

	/// <summary>GachaDetail (the list item's contents and rates buttons): the server's contents by rarity, then its rates.</summary>
	[Fact]
	public void GachaDetailShowsContentsThenRates()
	{
		OpenGacha();
		PlayerHost.Execute("send " + GachaItems + "/itemPrefab OnTapDetail");
		PlayerHost.Wait(2f);
		var ask = GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "gacha/card_list");
		Assert.Equal("1", ask.Value["gid"].ToString());
		Assert.Equal("GACHA_CONTENTS", Label("GachaDetail/titleLabel"));
		// One row at least per rarity of the four the server lists.
		Assert.True(PlayerHost.Find("GachaDetail/contentsView/scrollView").transform.childCount >= 4);
		var shown = PlayerHost.Find("GachaDetail/contentsView/scrollView").GetComponentsInChildren<CharacterIconBase>().Where(i => i.data != null).Select(i => i.data.mid).ToList();
		Assert.Contains(1004L, shown);
		Assert.Contains(1005L, shown);
		PlayerHost.Execute("send GachaDetail OnClickCancel");
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("GachaDetail"));
		PlayerHost.Execute("send " + GachaItems + "/itemPrefab OnTapRate");
		PlayerHost.Wait(2f);
		Assert.Equal("GACHA_PERCENTAGE", Label("GachaDetail/titleLabel"));
		Assert.True(PlayerHost.Find("GachaDetail/baseObject/scrollView/scrollContent").transform.childCount > 0);
	}

	/// <summary>Opens the item shop as the shop top's item button (a GotoShopButton of type ITEM) does, and buys the row's item.</summary>
	static void BuyInItemShop(int row)
	{
		var rows = PlayerHost.Find("ShopBasic/scrollView").transform;
		rows.GetChild(row).GetComponent<ShopLineupItem>().OnTapBuyButton();
		PlayerHost.Wait(0.5f);
		PlayerHost.Execute("send ShopBasic/confirmPopup OnClickYes");
		PlayerHost.Wait(2f);
	}

	/// <summary>The shop top (the footer's shop button) and its button of a shop: 1 coin (stones), 2 item, 4 event.</summary>
	static void OpenShop(int button)
	{
		MonoSingleton<SceneManager>.instance.GetFooter().OnPressShop();
		PlayerHost.Wait(3f);
		Assert.StartsWith("pressed", PlayerHost.Execute("press Shop/gotoButtons#" + button));
		PlayerHost.Wait(3f);
	}

	static void OpenItemShop() { GameWorld.Login(); OpenShop(2); }

	/// <summary>Event shop: the event's lots priced in tickets; a trade spends them, the next one with too few is refused; the history lists the trade.</summary>
	[Fact]
	public void EventShopTradesTicketsThenRefusesWhenTooFewAndKeepsHistory()
	{
		GameWorld.Login();
		OpenShop(4);
		Assert.Equal("SHP_EVENTSHOP", Label("ShopEvent/titleLabel"));
		// The event's banner opens its lots.
		PlayerHost.Execute("send ShopEvent GoToTradeList 1");
		Assert.Equal("100", Label("ShopEvent/currencyViewer/grid/currency3"));
		Assert.Equal("Awakening Stone", Label("ShopEvent/itemScrollView/itemPrefab#3/productNameLabel"));
		for (int i = 0; i < 2; i++)
		{
			PlayerHost.Execute("send ShopEvent/itemScrollView/itemPrefab#3 OnTapExchangeButton");
			PlayerHost.Execute("send ShopEvent/confirmPopup OnClickYes");
			PlayerHost.Wait(2f);
			if (i == 0)
			{
				Assert.Equal("SHOP_RESULT_MSG_FORMAT Awakening Stone SHOP_EXCHANGE", Label("ShopEvent/resultPopup/msgLabel"));
				Assert.Equal("40", Label("ShopEvent/currencyViewer/grid/currency3"));
				Assert.Equal("1/2", Label("ShopEvent/itemScrollView/itemPrefab#3/remainLabel"));
				PlayerHost.Execute("send ShopEvent/resultPopup OnClickOK");
			}
		}
		Assert.StartsWith("SHOP_NOT_ENOUGH_ITEM_FORMAT", Label("ShopEvent/resultPopup/msgLabel"));
		Assert.Equal("40", Label("ShopEvent/currencyViewer/grid/currency3"));
		// The event shop's history lists the one trade made.
		PlayerHost.Execute("send ShopEvent OnClickHistory");
		PlayerHost.Wait(2f);
		Assert.StartsWith("Awakening Stone x1 60 ", PlayerHost.Find("ShopHistory/grid").GetComponentsInChildren<UILabel>().Single().text);
	}

	/// <summary>Shop (ShopBasic): the lineup from the server; an item bought with coin, the coin spent and the result shown.</summary>
	[Fact]
	public void ItemShopBuysWithCoin()
	{
		OpenItemShop();
		Assert.Equal("SHP_ITEMSHOP", PlayerHost.Find("ShopBasic/shopTitle").GetComponent<UILocalize>().key);
		Assert.Equal(6, PlayerHost.Find("ShopBasic/scrollView").GetComponentsInChildren<ShopLineupItem>().Length);
		BuyInItemShop(3);
		var trade = GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "shop/trade");
		Assert.Equal("2-4", trade.Value["shop_id"].ToString());
		Assert.Equal(60, MonoSingleton<DataManager>.instance.playerData.coin);
		Assert.True(PlayerHost.Find("ShopBasic/resultPopup").activeInHierarchy);
		Assert.StartsWith("SHOP_RESULT_MSG_FORMAT", Label("ShopBasic/resultPopup/msgLabel"));
	}

	/// <summary>An item that costs more coin than held is refused: the top-up prompt opens and no coin is spent.</summary>
	[Fact]
	public void ItemShopRefusesWithTooLittleCoin()
	{
		OpenItemShop();
		BuyInItemShop(3);
		PlayerHost.Execute("send ShopBasic/resultPopup OnClickOK");
		BuyInItemShop(3);
		Assert.Equal(20, MonoSingleton<DataManager>.instance.playerData.coin);
		BuyInItemShop(3);
		Assert.True(PlayerHost.Find("ApplicationManager/gotoShopPopup").activeInHierarchy);
		Assert.Equal(20, MonoSingleton<DataManager>.instance.playerData.coin);
	}

	/// <summary>Darkness shop (My Page's entrance opens it): the server's lineup and texts; an item bought with coin.</summary>
	[Fact]
	public void DarknessShopBuysWithCoin()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShopDarkness, null);
		PlayerHost.Wait(3f);
		Assert.Equal("Darkness Shop", Label("ShopDarkness/shopTitleLabel"));
		Assert.Equal("10", Label("ShopDarkness/scrollView/itemPrefab/_price"));
		PlayerHost.Find("ShopDarkness/scrollView").transform.GetChild(0).GetComponent<ShopLineupItem>().OnTapBuyButton();
		PlayerHost.Execute("send ShopDarkness/confirmPopup OnClickYes");
		PlayerHost.Wait(2f);
		Assert.Equal("1000-1", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "shop/trade").Value["shop_id"].ToString());
		Assert.Equal(90, MonoSingleton<DataManager>.instance.playerData.coin);
		Assert.Equal("2/3", Label("ShopDarkness/scrollView/itemPrefab/remainLabel"));
	}

	/// <summary>Mystery bag (My Page adds it with the bag's id): its boxes and counts; two bags bought with coin, each drawing a box;
	/// with too little coin left the confirm's buy button is off.</summary>
	[Fact]
	public void MysteryBagSellsBoxesUntilCoinRunsShort()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.MysteryBag, "100001");
		PlayerHost.Wait(3f);
		// The loader's onLoad, as the scene file wires it.
		PlayerHost.Execute("send MysteryBag OnLoadAsset");
		Assert.Equal("MYPG_BAG_COIN_FORMAT 40", Label("MysteryBag/priceLabel"));
		for (int i = 0; i < 2; i++)
		{
			PlayerHost.Execute("send MysteryBag OnPressPurchase");
			PlayerHost.Execute("send MysteryBag/confirmPopup Close yes");
			PlayerHost.Wait(2f);
			Assert.StartsWith("MYPG_BAG_BOUGHT_FORMAT", Label("MysteryBag/resultPopup/resultLabel"));
			PlayerHost.Execute("send MysteryBag/resultPopup Close ok");
			PlayerHost.Wait(2f);
			PlayerHost.Execute("send MysteryBag OnLoadAsset");
		}
		Assert.Equal(20, MonoSingleton<DataManager>.instance.playerData.coin);
		var titles = PlayerHost.Find("MysteryBag/table").GetComponentsInChildren<UILabel>().Where(l => l.name == "titleLabel").Select(l => l.text).ToList();
		// Two of the four boxes are gone.
		Assert.Equal(2, titles.Sum(t => int.Parse(t.Substring(t.LastIndexOf('(') + 1, 1))));
		PlayerHost.Execute("send MysteryBag OnPressPurchase");
		Assert.Equal("-20", Label("MysteryBag/confirmPopup/confirmAfterCoin"));
		Assert.False(PlayerHost.Find("MysteryBag/confirmPopup/confirmPurchaseButton").GetComponent<Commons.LongTap>().isEnabled);
	}

	/// <summary>Event gacha (the home's event popup opens it with the event id): the box's prizes left and the tokens held; single draws
	/// take 10 tokens and a prize each, until the tokens are spent and the draw button goes off; the ten draw stays off throughout.</summary>
	[Fact]
	public void EventGachaDrawsFromTheBoxUntilTokensRunOut()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventGacha, "107");
		PlayerHost.Wait(3f);
		Assert.Equal("20/20", Label("EventGacha/numLabel"));
		Assert.Equal("30", Label("EventGacha/ownedLabel"));
		Assert.False(PlayerHost.Find("EventGacha/gacha10").GetComponent<Commons.LongTap>().isEnabled);
		for (int i = 0; i < 3; i++)
		{
			PlayerHost.Execute("send EventGacha OnPressButton 1");
			Assert.Equal((30 - 10 * i - 10).ToString(), Label("EventGacha/confirmPopup/nextLabel"));
			PlayerHost.Execute("send EventGacha/confirmPopup Close yes");
			PlayerHost.Wait(2f);
			// The prize drawn, in the result's first slot of ten.
			Assert.Equal(new[] { "x1" }, PlayerHost.Find("EventGacha/resultPopup").GetComponentsInChildren<EventGacha.EventGachaResultItem>().Select(p => p.transform.Find("label").GetComponent<UILabel>().text));
			PlayerHost.Execute("send EventGacha/resultPopup Close ok");
			PlayerHost.Wait(2f);
		}
		Assert.Equal("10", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "event/itembox/execute").Value["num"].ToString());
		Assert.Equal("17/20", Label("EventGacha/numLabel"));
		Assert.Equal("0", Label("EventGacha/ownedLabel"));
		Assert.False(PlayerHost.Find("EventGacha/gacha1").GetComponent<Commons.LongTap>().isEnabled);
	}
}
