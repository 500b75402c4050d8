using static GameWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

/// <summary>The character list, a character's detail, a skill's detail and an item's detail, as the program opens them.</summary>
[Collection("game")]
public class CharacterJobsTests
{
	static string Text(string path)
	{
		var go = PlayerHost.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	static void Do(string line)
	{
		Assert.StartsWith("sent", PlayerHost.Execute(line));
		PlayerHost.Wait(1f);
	}

	/// <summary>The party menu's character list button (Party.OnClickCharacterList), as the footer's party button opens the party menu.</summary>
	static GameObject OpenCharacterList()
	{
		GameWorld.Login();
		Do("send SceneManager ShowFooter true");
		Do("send SceneManager/footer OnPressParty");
		Do("send Party OnClickCharacterList");
		PlayerHost.Wait(1f);
		return PlayerHost.Find("CharacterList");
	}

	static List<long> Shown(GameObject list)
	{
		return list.GetComponentsInChildren<CharacterIcon>().Where(i => i.data != null).Select(i => i.data.mid).ToList();
	}

	[Fact]
	public void CharacterListIsSortedAndFilteredBySortMenu()
	{
		var list = OpenCharacterList();
		Assert.Equal("CMN_ITEM_HAVE_FRACTION_FORMAT 3 100", Text("CharacterList/charCount"));
		// Rarity, descending: the two rare-30 characters before Midori (rare 20).
		Assert.Equal(1003L, Shown(list).Last());
		// SortMenu: agility, ascending (Aoi 110, Akane 120, Midori 160), as its buttons are tapped.
		Do("send CharacterList OnClickSortMenu");
		Do("send SortMenu/charView OnClickSortMenu SortMenu/charView/agi");
		Do("send SortMenu/charView OnClickSortOrder SortMenu/charView/asc");
		Do("send SortMenu/charView OnClickOk");
		Assert.Null(PlayerHost.Find("SortMenu"));
		Assert.Equal(new long[] { 1002, 1001, 1003 }, Shown(list));
		Assert.Equal("CMN_AGI/MYPG_ASC_ORDER", Text("CharacterList/sortButtonLabel"));
		// The water filter keeps Aoi only; the count stays the number owned.
		Assert.StartsWith("clicked", PlayerHost.Execute("click CharacterList/2"));
		Do("send CharacterList OnValueChange");
		Assert.Equal(new long[] { 1002 }, Shown(list));
		Assert.Equal("CMN_ITEM_HAVE_FRACTION_FORMAT 3 100", Text("CharacterList/charCount"));
		// The order is kept when the list opens again (the filters are not).
		Do("send CharacterList OnClickCancel");
		Do("send Party OnClickCharacterList");
		Assert.Equal(new long[] { 1002, 1001, 1003 }, Shown(PlayerHost.Find("CharacterList")));
	}

	[Fact]
	public void CharacterDetailShowsTheTappedCharactersStatusAndOpensItsSkill()
	{
		var list = OpenCharacterList();
		var icon = list.GetComponentsInChildren<CharacterIcon>().First(i => i.data != null && i.data.mid == 1003);
		icon.OnTap();
		PlayerHost.Wait(2f);
		Do("send CharacterDetail OnLoadAsset");
		Assert.Equal("Midori", Text("CharacterDetail/charName"));
		Assert.Equal("POP_CHARA_LV_FORMAT 1 30", Text("CharacterDetail/charLevelLabel"));
		var status = PlayerHost.Find("CharacterDetail/viewParam").GetComponentsInChildren<UILabel>().Where(l => l.name == "hpLabel" || l.name == "atkLabel").Select(l => l.text).ToList();
		Assert.Contains("1000", status);
		Assert.Contains("260", status);
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.StartsWith("card/carddetail") && r.Value["cid"].ToString() == icon.data.cid);
		Assert.Equal("Guard Up", Text("CharacterDetail/viewBase/skill1/nameLabel"));
		// The skill plate shows the scene's one skill info, whose book button opens the skill's detail.
		Do("send CharacterDetail/viewBase/skill1 OnTap");
		Do("send CharacterDetail/skillInfo OnClickBookButton");
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("CharacterDetail"));
		Assert.Equal("2002", GameWorld.server.api.requests.Last(r => r.Key.StartsWith("book/skill/detail")).Value["id"].ToString());
		// Guard Up is of the second type: the ability view shows it.
		Assert.Equal("ENCYCLOPEDIA_ABILITY", Text("SkillDetail/titleLabel"));
		Assert.StartsWith("Raises defense of the party.", Text("SkillDetail/abilityView/abiDescLabel"));
		// Its level tabs, its material characters and those who learn it (Akane and Midori); a level it lacks shows nothing.
		var rows = PlayerHost.Find("SkillDetail/abilityView/iconScrollGrid").GetComponentsInChildren<SkillDetailHorizontalScrollViewPrefab>();
		Assert.Equal(new[] { "BOOK_SKILL_PROSSESSION_MAT1", "BOOK_ABILITY_FIRST_CHARA" }, rows.Select(r => r.GetComponentInChildren<UILabel>().text));
		foreach (var row in rows) Assert.Equal(new long[] { 1001, 1003 }, row.GetComponentsInChildren<CharacterIconBase>().Select(i => i.data.mid).OrderBy(m => m));
		Do("send SkillDetail/abilityView OnClickToggleButton SkillDetail/abilityView/3");
		Assert.Equal("", Text("SkillDetail/abilityView/abiDescLabel"));
	}

	[Fact]
	public void SkillDetailShowsTheSkillTappedInTheListAndWhoHasIt()
	{
		var list = OpenCharacterList();
		Do("send CharacterList OnChangeViewType");
		var frame = list.GetComponentsInChildren<CompositionCharItemFrame>().First(f => f.data != null && f.data.mid == 1002);
		frame.OnClickSkill(0);
		PlayerHost.Wait(2f);
		Assert.Equal("2003", GameWorld.server.api.requests.Last(r => r.Key.StartsWith("book/skill/detail")).Value["id"].ToString());
		Assert.Equal("ENCYCLOPEDIA_SKILL", Text("SkillDetail/titleLabel"));
		Assert.Equal("Water Shot", Text("SkillDetail/skillInfo/nameLabel"));
		Assert.Equal("Deals water damage to one enemy.", Text("SkillDetail/skillView/skillDescLabel"));
		// Aoi and Kuro learn Water Shot.
		var holders = PlayerHost.Find("SkillDetail/skillView/charGrid").GetComponentsInChildren<CharacterIconBase>().Select(i => i.data.mid).OrderBy(m => m);
		Assert.Equal(new long[] { 1002, 1005 }, holders);
	}

	/// <summary>The party menu's alchemy; a book's skill button opens the rewards of its table (the popup's loader calls OnLoadAsset).</summary>
	static void OpenAlchemyRewards()
	{
		GameWorld.Login();
		Do("send SceneManager ShowFooter true");
		Do("send SceneManager/footer OnPressParty");
		Do("send Party OnClickAlchemy");
		Do("send Alchemy OnLoadAsset");
		Do("send Alchemy/bookScrollView/bookPrefab#2 OnSkillClick");
		Do("send Alchemy/rewardPopup OnLoadAsset");
		Assert.Equal("0", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "card/alchemy/detail").Value["tid"].ToString());
	}

	[Fact]
	public void ItemDetailShowsTheItemOfAnAlchemyReward()
	{
		OpenAlchemyRewards();
		string rows = "Alchemy/rewardPopup/table/itemPrefab";
		Assert.Equal("Stamina Potion", Text(rows + "#2/nameLabel"));
		Do("send " + rows + "#2/icon OnTap");
		Do("send ItemDetail OnLoadAsset");
		Assert.Equal("Stamina Potion", Text("ItemDetail/nameLabel"));
		Assert.Equal(MonoSingleton<DataManager>.instance.getItemData(1).desc, Text("ItemDetail/descLabel"));
		Do("send ItemDetail OnClickCancel");
		Assert.Null(PlayerHost.Find("ItemDetail"));
		// Gran has no detail: its icon takes no tap.
		Assert.Equal("Gran", Text(rows + "#1/nameLabel"));
		Do("send " + rows + "#1/icon OnTap");
		Assert.Null(PlayerHost.Find("ItemDetail"));
	}

	/// <summary>My Page's present button: the icon of an item present opens its detail; a coin present's takes no tap.</summary>
	[Fact]
	public void ItemDetailShowsTheItemOfAPresent()
	{
		GameWorld.Login();
		Do("send MyPage OnPressBox box");
		string rows = "Present/boxView/view/itemPrefab";
		Assert.Equal("Stamina Potion", Text(rows + "#3/_name"));
		Do("send " + rows + "#3/_icon OnTap");
		Do("send ItemDetail OnLoadAsset");
		Assert.Equal("Stamina Potion", Text("ItemDetail/nameLabel"));
		Do("send ItemDetail OnClickCancel");
		Assert.Null(PlayerHost.Find("ItemDetail"));
		Assert.Equal("Coin", Text(rows + "#1/_name"));
		Do("send " + rows + "#1/_icon OnTap");
		Assert.Null(PlayerHost.Find("ItemDetail"));
	}

	[Fact]
	public void MultiSkillDetailShowsTheMultiSkillOfAnAlchemyReward()
	{
		OpenAlchemyRewards();
		Do("send Alchemy/rewardPopup/table/itemPrefab#4/icon OnTap");
		Assert.Equal("Link Attack", Text("MultiSkillDetail/skillNameLabel"));
		Assert.Equal("Attack together.", Text("MultiSkillDetail/effectInfoLabel"));
		Do("send MultiSkillDetail OnClickCancel");
		var main = PlayerHost.Find("MultiSkillDetail/main");
		Assert.True(main == null || !main.activeInHierarchy);
	}

	/// <summary>My Page's item list, the row of an item that can be given (Gacha Ticket, 2 held); its gift popup as the row's tap opens it.</summary>
	static ItemList.ItemGiftDetailPopup OpenGift()
	{
		Do("send MyPage/_submenu OnPressSubMenu ItemList");
		PlayerHost.Wait(1f);
		Assert.Equal("Gacha Ticket", Text("ItemList/scrollView/itemPrefab#3/_name"));
		Do("send ItemList/scrollView/itemPrefab#3 OnTap");
		var gift = (ItemList.ItemGiftDetailPopup)Get(PlayerHost.Find("ItemList").GetComponent<ItemList.ItemList>(), "giftPopup");
		Assert.True(gift.gameObject.activeInHierarchy);
		return gift;
	}

	/// <summary>Gift: two tickets to a friend picked from the server's list; they reach the friend's present box and leave the giver's stock.</summary>
	[Fact]
	public void ItemListGivesAGiftItemToAFriend()
	{
		GameWorld.Login();
		var aoi = FriendHelpers.OtherPlayer("Aoi");
		GameWorld.Me().friends.Add(aoi.uid);
		var gift = OpenGift();
		string path = PlayerHost.PathOf(gift.gameObject);
		Assert.Equal("1", Text(path + "/countLabel"));
		Do("send " + path + " OnDownPlus");
		Do("send " + path + " OnUpPlus");
		Assert.Equal("2", Text(path + "/countLabel"));
		Do("send " + path + " OnClickUse");
		// The user list's loader calls OnLoadAsset, as the scene file wires it.
		var select = (ItemList.ItemSelectUserPopup)Get(gift, "selectPopup");
		Do("send " + PlayerHost.PathOf(select.gameObject) + " OnLoadAsset");
		var user = select.GetComponentsInChildren<ItemSendUser>().Single();
		Assert.Equal("Aoi", user.userName.text);
		user.OnTap();
		var message = (ItemList.ItemMessagePopup)Get(select, "messagePopup");
		Do("send " + PlayerHost.PathOf(message.gameObject) + " OnClickButton yes");
		Assert.Contains("Aoi Gacha Ticket 2", ((UILabel)Get(message, "resultLabel")).text);
		Do("send " + PlayerHost.PathOf(message.gameObject) + " OnClickButton ok");
		PlayerHost.Wait(1f);
		Assert.False(gift.gameObject.activeSelf);
		var present = GameWorld.Account(aoi.uid).presents.Last();
		Assert.Equal("3", present["mid"].ToString());
		Assert.Equal("2", present["num"].ToString());
		Assert.Equal(0, CharacterTests.Items(GameWorld.Me())[3]);
		// The list is asked again: the tickets are gone from it.
		Assert.Equal("5", Text("ItemList/numLabel"));
	}

	/// <summary>The count to give stays within the stock: more than held is cut to the stock; none leaves the next step shut.</summary>
	[Fact]
	public void GiftCountStaysWithinTheStock()
	{
		GameWorld.Login();
		var gift = OpenGift();
		string path = PlayerHost.PathOf(gift.gameObject);
		var input = (UIInputEx)Get(gift, "giftNumInput");
		input.value = "9";
		Do("send " + path + " OnInputValueChange");
		Assert.Equal("2", input.value);
		input.value = "0";
		Do("send " + path + " OnInputValueChange");
		Assert.False(((Commons.LongTap)Get(gift, "useButton")).isEnabled);
		int asked = GameWorld.server.api.requests.Count(r => r.Key.Trim('/') == "item/sendlist");
		Do("send " + path + " OnClickUse");
		Assert.Equal(asked, GameWorld.server.api.requests.Count(r => r.Key.Trim('/') == "item/sendlist"));
	}
}
