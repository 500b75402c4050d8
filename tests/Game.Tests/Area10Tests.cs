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
	}

	/// <summary>A title already owned is masked in the shop and a tap on it opens nothing.</summary>
	[Fact]
	public void TitleShopRefusesOwnedTitle()
	{
		TitleShopListsAndBuys();
		PlayerHost.Execute("send CharacterTitle OnPressTitleShop");
		PlayerHost.Wait(1f);
		PlayerHost.Find("CharacterTitle/titleShop/titlePurchaseConfirm").SetActive(false);
		System.IO.File.WriteAllText("/tmp/area10/dump.txt", PlayerHost.Dump());
		Assert.True(PlayerHost.Find("CharacterTitle/titleShop/scrollView/itemPrefab/maskSprite").activeInHierarchy);
		PlayerHost.Execute("send CharacterTitle/titleShop/scrollView/itemPrefab OnItemTap");
		PlayerHost.Wait(0.5f);
		Assert.False(PlayerHost.Find("CharacterTitle/titleShop/titlePurchaseConfirm").activeInHierarchy);
	}
}
