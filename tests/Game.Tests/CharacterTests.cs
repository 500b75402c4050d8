using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Characters, accessories, skills, items: their scenes after login, as SceneManager opens them.</summary>
[Collection("game")]
public class CharacterTests
{
	/// <summary>Opens a scene and steps frames until its root is built.</summary>
	static GameObject Open(SceneId id, object param)
	{
		MonoSingleton<SceneManager>.instance.AddScene(id, param);
		return WaitRoot(id);
	}

	static GameObject WaitRoot(SceneId id)
	{
		for (int i = 0; i < 60; i++)
		{
			var root = PlayerHost.Find(id.ToString());
			if (root != null) return root;
			PlayerHost.Frames(1);
		}
		return null;
	}

	static void Do(string line)
	{
		Assert.StartsWith("sent", PlayerHost.Execute(line));
		PlayerHost.Wait(1f);
	}

	static string Text(string path)
	{
		var go = PlayerHost.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	static bool Shown(string path)
	{
		var go = PlayerHost.Find(path);
		return go != null && go.activeInHierarchy;
	}

	/// <summary>The party menu's accessory list; a tapped icon opens its detail, whose skill tabs show the accessory's skills.</summary>
	[Fact]
	public void AccessoryListOpensTheTappedAccessorysDetail()
	{
		GameWorld.Login();
		Do("send SceneManager ShowFooter true");
		Do("send SceneManager/footer OnPressParty");
		Do("send Party OnClickAccessory");
		PlayerHost.Wait(1f);
		Assert.Equal("3/100", Text("AcceList/charCount"));
		Do("send AcceList/scrollIcon/scrollContent/line00/iconPrefab#3 OnTap");
		PlayerHost.Wait(1f);
		Assert.Equal("Wind Charm", Text("AcceDetail/acceName"));
		Assert.Equal("Illustrator C", Text("AcceDetail/viewProf/illustrator"));
		Assert.Equal("Charm of Speed", Text("AcceDetail/skillPanel/skillName"));
		// One skill: the first tab stays, the others hide; a tab past the skills shows none.
		Assert.True(Shown("AcceDetail/skillPanel/0"));
		Assert.False(Shown("AcceDetail/skillPanel/1"));
		Do("send AcceDetail/skillPanel OnClickTabButton AcceDetail/skillPanel/1");
		Assert.Equal("", Text("AcceDetail/skillPanel/skillName"));
		Do("send AcceDetail OnClickClose");
		Do("send AcceList/scrollIcon/scrollContent/line00/iconPrefab#1 OnTap");
		PlayerHost.Wait(1f);
		Assert.Equal("Red Ribbon", Text("AcceDetail/acceName"));
		Assert.False(Shown("AcceDetail/skillPanel/0"));
	}

	[Fact]
	public void AccessoryLockIsKeptAndAnUnknownOneShowsNothing()
	{
		GameWorld.Login();
		var detail = Open(SceneId.AcceDetail, new AcceDetail.BootParam { eid = "2" });
		PlayerHost.Wait(2f);
		Assert.Equal("Iron Bracelet", Text("AcceDetail/acceName"));
		Assert.False(Shown("AcceDetail/acceIcon/lockMark"));
		PlayerHost.Execute("send AcceDetail OnClickLock");
		PlayerHost.Wait(1f);
		Assert.True(Shown("AcceDetail/acceIcon/lockMark"));
		PlayerHost.Execute("send AcceDetail OnClickClose");
		PlayerHost.Wait(1f);
		Open(SceneId.AcceDetail, new AcceDetail.BootParam { eid = "2" });
		PlayerHost.Wait(2f);
		Assert.True(Shown("AcceDetail/acceIcon/lockMark"));
		PlayerHost.Execute("send AcceDetail OnClickClose");
		PlayerHost.Wait(1f);
		// No accessory of that mid: the scene closes at once.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, new AcceDetail.BootParam { mid = 9999, isMaster = true });
		PlayerHost.Wait(1f);
		Assert.False(Shown("AcceDetail/main"));
	}

	[Fact]
	public void CharacterSelectListsTheOwnedCharacters()
	{
		GameWorld.Login();
		Open(SceneId.CharacterSelect, null);
		PlayerHost.Wait(2f);
		PlayerHost.Execute("send CharacterSelect OnLoadAsset");
		Assert.Equal("3/100", Text("CharacterSelect/charCount"));
		var icons = PlayerHost.Find("CharacterSelect/scrollIcon/scrollView/scrollContent/line00").GetComponent<CharacterIconContainer>().icons;
		Assert.Equal(new long[] { 1001, 1002, 1003 }, icons.Where(i => i.gameObject.activeSelf).Select(i => i.data.mid).OrderBy(m => m));
	}

	/// <summary>My Page's book menu: the characters not owned are covered; an owned one's icon opens its detail.</summary>
	[Fact]
	public void CharacterBookCoversTheCharactersNotOwned()
	{
		GameWorld.Login();
		Do("send MyPage/_submenu OnPressBookMenu CharacterBook");
		int all = MonoSingleton<DataManager>.instance.AllCharacterList().Count();
		Assert.Equal("3/" + all, Text("CharacterBook/numCount"));
		var icons = PlayerHost.Find("CharacterBook/scrollIcon/scrollView/scrollContent").GetComponentsInChildren<CharacterIcon>().ToList();
		Assert.Equal(all, icons.Count);
		var covered = icons.Where(i => i.transform.Find("iconBase/disableCover").gameObject.activeSelf).ToList();
		Assert.Equal(icons.Select(i => i.data.mid).Except(new long[] { 1001, 1002, 1003 }).OrderBy(m => m), covered.Select(i => i.data.mid).OrderBy(m => m));
		icons.First(i => i.data.mid == 1001).OnTap();
		PlayerHost.Wait(1f);
		Assert.NotNull(PlayerHost.Find("CharacterDetail"));
	}

	/// <summary>The book's water filter lists its water characters, owned (Aoi) and not (Shizuku, Nami); off, all again.</summary>
	[Fact]
	public void CharacterBookFiltersByAttribute()
	{
		GameWorld.Login();
		Do("send MyPage/_submenu OnPressBookMenu CharacterBook");
		Func<List<long>> shown = () => PlayerHost.Find("CharacterBook/scrollIcon/scrollView/scrollContent").GetComponentsInChildren<CharacterIcon>().Select(i => i.data.mid).OrderBy(m => m).ToList();
		Assert.StartsWith("clicked", PlayerHost.Execute("click CharacterBook/2"));
		Do("send CharacterBook OnValueChange");
		Assert.Equal(new long[] { 1002, 212000030, 212000040 }, shown());
		Assert.StartsWith("clicked", PlayerHost.Execute("click CharacterBook/2"));
		Do("send CharacterBook OnValueChange");
		Assert.Equal(MonoSingleton<DataManager>.instance.AllCharacterList().Count(), shown().Count);
	}

	/// <summary>The party menu's sale: a character locked in lock mode is covered and can't be picked; another one can.</summary>
	[Fact]
	public void ALockedCharacterIsNotPickedForSale()
	{
		GameWorld.Login();
		Do("send SceneManager ShowFooter true");
		Do("send SceneManager/footer OnPressParty");
		Do("send Party OnClickCharacterDisposal");
		Do("send CharacterDisposal OnLoadAsset");
		string row = "CharacterDisposal/variableContent/ItemContainer/iconPrefab";
		Do("send CharacterDisposal OnTapLockModeButton");
		Do("send " + row + "#1 OnTap");
		Do("send CharacterDisposal OnTapLockModeButton");
		Do("send " + row + "#1 OnTap");
		Do("send " + row + "#3 OnTap");
		Assert.True(Shown(row + "#1/iconBase/disableCover"));
		Assert.False(Shown(row + "#1/iconBase/selectMark"));
		Assert.Equal("1", Text(row + "#3/iconBase/selectNumber"));
		Assert.Equal("ACCE_DISPO_LUMP_RELEASE_FORMAT 1 25", Text("CharacterDisposal/selectedCount"));
	}

	/// <summary>AbilityStock: Aoi's other ability, picked, is set (card/pskillset) and marked in the detail; the one in use, picked again, sends nothing.</summary>
	[Fact]
	public void AbilityStockSetsThePickedAbility()
	{
		GameWorld.Login();
		OpenDetail("2");
		Do("send CharacterDetail/viewSkill OnTapAbilitySelect");
		PlayerHost.Wait(1f);
		Assert.Equal("Vitality", Text("AbilityStock/abilitySelect/abilis#1/name"));
		Assert.Equal("Power Up", Text("AbilityStock/abilitySelect/abilis#2/name"));
		Do("send AbilityStock/abilitySelect/abilis#2 OnTap");
		Assert.Equal("Attack up 10%.", Text("AbilityStock/abilitySelect/selectedDesc"));
		Do("send AbilityStock/abilitySelect OnTapDone");
		PlayerHost.Wait(1f);
		Assert.Equal("2", GameWorld.server.api.requests.Single(r => r.Key.Trim('/') == "card/pskillset").Value["cid"].ToString());
		Assert.True(Shown("CharacterDetail/viewSkill/abilis#2/selected"));
		Assert.False(Shown("CharacterDetail/viewSkill/abilis#1/selected"));
		Do("send CharacterDetail/viewSkill OnTapAbilitySelect");
		PlayerHost.Wait(1f);
		Do("send AbilityStock/abilitySelect/abilis#2 OnTap");
		Do("send AbilityStock/abilitySelect OnTapDone");
		Assert.Single(GameWorld.server.api.requests, r => r.Key.Trim('/') == "card/pskillset");
		Assert.Null(PlayerHost.Find("AbilityStock"));
	}

	[Fact]
	public void ItemUseSpendsOneUntilNoneIsLeft()
	{
		GameWorld.Login();
		var root = Open(SceneId.ItemList, null);
		PlayerHost.Wait(2f);
		Assert.Equal("6", Text("ItemList/numLabel"));
		var row = root.GetComponentsInChildren<UILabel>(true).First(l => l.name == "_name" && l.text == "Stamina Potion").transform.parent.gameObject;
		var num = row.transform.Find("_num").GetComponent<UILabel>();
		Assert.Equal("2", num.text);
		int before = GameWorld.server.api.requests.Count(r => r.Key.Trim('/') == "item/use");
		for (int i = 0; i < 3; i++)
		{
			row.SendMessage("OnTap");
			PlayerHost.Execute("send ItemList/detailPopup OnClickUse");
			PlayerHost.Wait(1f);
		}
		// Two in stock: two uses spend them, the third is refused and the count stays at 0.
		Assert.Equal("0", num.text);
		Assert.Equal(before + 3, GameWorld.server.api.requests.Count(r => r.Key.Trim('/') == "item/use"));
	}

	[Fact]
	public void ItemUseShowsQuestPointsUpToTheCapAndThePointsBefore()
	{
		GameWorld.Login();
		var root = Open(SceneId.ItemList, null);
		PlayerHost.Wait(2f);
		int qpt = MonoSingleton<DataManager>.instance.playerData.qpt, max = MonoSingleton<DataManager>.instance.playerData.qptmax;
		var row = root.GetComponentsInChildren<UILabel>(true).First(l => l.name == "_name" && l.text == "Stamina Potion").transform.parent.gameObject;
		row.SendMessage("OnTap");
		PlayerHost.Execute("send ItemList/detailPopup OnClickConfirm");
		// The potion restores all quest points: the confirmation shows them refilled to the cap, not beyond it.
		Assert.EndsWith(qpt + " " + max, Text("ItemList/detailPopup/label2"));
		PlayerHost.Execute("send ItemList/detailPopup OnClickUse");
		PlayerHost.Wait(1f);
		// The result shows the points the player had before the use.
		Assert.EndsWith(qpt + " " + MonoSingleton<DataManager>.instance.playerData.qpt, Text("ItemList/detailPopup/label"));
	}

	/// <summary>My Page's "MyChar" menu opens the player's own profile (its loader's onLoad is wired in the scene file, so it is sent).</summary>
	static void OpenOwnProfile()
	{
		GameWorld.Login();
		Do("send MyPage OnPressMenu MyChar");
		Assert.NotNull(WaitRoot(SceneId.CharacterProfile));
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send CharacterProfile OnLoadAsset");
	}

	[Fact]
	public void ProfileNameIsKeptAndAnNgOrEmptyOneIsRefused()
	{
		OpenOwnProfile();
		string before = Text("CharacterProfile/userName");
		PlayerHost.Execute("send CharacterProfile OnPressNameEdit");
		Assert.Equal(before, PlayerHost.Find("CharacterProfile/nameEditPopup/nameInput").GetComponent<UIInputEx>().value);
		// An NG word is refused before anything is sent.
		int sent = GameWorld.server.api.requests.Count(r => r.Key.StartsWith("home/profile/name"));
		PlayerHost.Execute("type CharacterProfile/nameEditPopup/nameInput cheatKing");
		PlayerHost.Execute("send CharacterProfile/nameEditPopup OnPressOk CharacterProfile/nameEditPopup/submitButton");
		Assert.Equal("CMN_CANT_SET_NG_WORD", Alert.cautionDesc);
		Assert.Equal(sent, GameWorld.server.api.requests.Count(r => r.Key.StartsWith("home/profile/name")));
		PlayerHost.Execute("send Alert OnPressClose");
		// An empty name can't be submitted.
		PlayerHost.Execute("type CharacterProfile/nameEditPopup/nameInput");
		PlayerHost.Execute("send CharacterProfile/nameEditPopup OnChange");
		Assert.False(PlayerHost.Find("CharacterProfile/nameEditPopup/submitButton").GetComponent<Commons.LongTap>().isEnabled);
		PlayerHost.Execute("type CharacterProfile/nameEditPopup/nameInput Kaede");
		PlayerHost.Execute("send CharacterProfile/nameEditPopup OnChange");
		// The popup's OK button closes it; the profile shows the new name at once.
		Do("send CharacterProfile/nameEditPopup OnPressOk ok");
		Assert.False(PlayerHost.Find("CharacterProfile/nameEditPopup").activeSelf);
		Assert.Equal("Kaede", Text("CharacterProfile/userName"));
	}

	[Fact]
	public void ProfileCommentIsKeptWithItsDateAndAnNgOneIsRefused()
	{
		OpenOwnProfile();
		Assert.Equal("CHR_PROFILE_COMMENT", Text("CharacterProfile/commentLabel"));
		PlayerHost.Execute("send CharacterProfile OnPressTextEdit");
		PlayerHost.Execute("type CharacterProfile/commentEditPopup/commentInput Hello there");
		Do("send CharacterProfile/commentEditPopup OnPressOk ok");
		Assert.Equal("Hello there", Text("CharacterProfile/commentLabel"));
		Assert.EndsWith("CMN_UPDATE", Text("CharacterProfile/commentUpdateLabel"));
		Alert.cautionDesc = string.Empty;
		PlayerHost.Execute("send CharacterProfile OnPressTextEdit");
		PlayerHost.Execute("type CharacterProfile/commentEditPopup/commentInput no cheat here");
		PlayerHost.Execute("send CharacterProfile/commentEditPopup OnPressOk ok");
		Assert.Equal("CMN_CANT_SET_NG_WORD", Alert.cautionDesc);
		Assert.True(PlayerHost.Find("CharacterProfile/commentEditPopup").activeSelf);
	}

	/// <summary>The profile's title button: Veteran bought in the title shop and chosen for the front slot shows in that slot,
	/// and once confirmed, on the profile.</summary>
	[Fact]
	public void TheChosenTitleShowsInItsSlotAndOnTheProfile()
	{
		OpenOwnProfile();
		Do("send CharacterProfile OnPressTitleEdit");
		Do("send CharacterTitle OnPressTitleShop");
		Do("send CharacterTitle/titleShop/scrollView/itemPrefab OnItemTap");
		Do("send CharacterTitle/titleShop/titlePurchaseConfirm OnPressButton yes");
		Do("send CharacterTitle/titleShop/titlePurchaseConfirm/titlePurchase Hide ok");
		Do("send CharacterTitle/titleShop Hide close");
		Do("send CharacterTitle OnPressTitleSelect front");
		Assert.Equal("Veteran", Text("CharacterTitle/titleSelect/scrollView/itemPrefab#2/titleLabel"));
		Do("send CharacterTitle/titleSelect/scrollView/itemPrefab#2 OnItemTap");
		var title = PlayerHost.Find("CharacterTitle").GetComponent<CharacterTitle>();
		Assert.Equal("Veteran", ((CharacterTitle.TitleInfo)GameWorld.Get(title, "frontTitle")).title);
		Do("send CharacterTitle OnPressTitleSubmit");
		Do("send CharacterTitle/titleConfirm OnPressButton yes");
		Do("send CharacterTitle OnPressClose");
		Assert.Null(PlayerHost.Find("CharacterTitle"));
		Assert.Contains("Veteran", Text("CharacterProfile/userTitle/userTitleLable"));
	}

	[Fact]
	public void ProfileFavouriteIconOpensTheCharactersDetail()
	{
		OpenOwnProfile();
		// The main party's battle points: hp / 10 + attack + defence + agility of its three characters.
		var dm = MonoSingleton<DataManager>.instance;
		Assert.Equal(new long[] { 1001, 1002, 1003 }.Select(dm.GetCharacter).Sum(m => m.hp / 10 + m.atk + m.def + m.agi).ToString(), Text("CharacterProfile/totalPower"));
		var fav = PlayerHost.Find("CharacterProfile/favIcon").GetComponent<CharacterIconBase>();
		fav.OnTap();
		Assert.NotNull(WaitRoot(SceneId.CharacterDetail));
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send CharacterDetail OnLoadAsset");
		var master = MonoSingleton<DataManager>.instance.GetCharacter(fav.data.mid);
		Assert.Equal(master.name, Text("CharacterDetail/charName"));
		Assert.Equal(master.byword, Text("CharacterDetail/charNamePrefix"));
		Assert.Equal("POP_CHARA_LV_FORMAT 1 " + master.maxlv, Text("CharacterDetail/charLevelLabel"));
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.StartsWith("card/carddetail") && r.Value["cid"].ToString() == fav.data.cid);
	}

	/// <summary>A character's detail as the character list opens it (book making and god-up enabled); the loader's onLoad is the scene file's.</summary>
	static CharacterDetail OpenDetail(string cid)
	{
		var root = Open(SceneId.CharacterDetail, new CharacterDetailData.BootParam { cid = cid, enableGodUp = true, enableCreateSkillbook = true });
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send CharacterDetail OnLoadAsset");
		return root.GetComponent<CharacterDetail>();
	}

	/// <summary>Booklize: the skill tab's button opens the book maker; the skill picked becomes a book for one blank book, as the server keeps.</summary>
	[Fact]
	public void BooklizeMakesABookOfThePickedSkillForABlankBook()
	{
		GameWorld.Login();
		OpenDetail("1");
		Do("send CharacterDetail/viewSkill OnTapBooklizeButton");
		string path = "CharacterDetail/viewSkill/multiBooklizePopup";
		var popup = PlayerHost.Find(path).GetComponent<CharacterDetailMultiBooklize>();
		Assert.Equal("Skill Blank Book" + "CMN_POSSESSION_NUM", Text(path + "/skNameLabel"));
		Assert.Equal("Fire Slash", Text(path + "/skills#1/nameLabel"));
		// The ability in use is marked and takes no tap.
		Assert.True(Shown(path + "/abilis#1/disable"));
		Do("send " + path + "/abilis#1 OnTap");
		Assert.Equal("2", Text(path + "/nextAbilityItem"));
		Do("send " + path + "/skills#1 OnTap");
		Assert.True(Shown(path + "/skills#1/selected"));
		Assert.Equal("1", Text(path + "/nextSkillItem"));
		var shelf = (List<Dictionary<string, object>>)typeof(GameServer.Api).GetMethod("Books", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { GameWorld.Me() });
		int books = Convert.ToInt32(shelf.First(b => Convert.ToInt32(b["skillid"]) == 2001)["num"]);
		Do("send " + path + " OnExecute");
		PlayerHost.Wait(1f);
		var ask = GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "card/booklize");
		Assert.Equal("1", ((object[])ask.Value["s_slot_ids"])[0].ToString());
		Assert.Equal(1, GameWorld.Me().items[5]);
		Assert.Equal(books + 1, Convert.ToInt32(GameWorld.Me().books.First(b => Convert.ToInt32(b["skillid"]) == 2001)["num"]));
		var made = popup.GetComponentsInChildren<CompositionSkillBookItem>(true).Where(i => i.data != null).ToList();
		Assert.Single(made);
		Assert.Equal("Fire Slash", made[0].data.master.name);
	}

	/// <summary>The items the server holds for an account (given on first use).</summary>
	internal static Dictionary<long, int> Items(GameServer.Account a)
	{
		return (Dictionary<long, int>)typeof(GameServer.Api).GetMethod("Items", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { a });
	}

	/// <summary>Booklize with no skill blank book (master item 5): the precheck refuses, the buy popup names the item and its price,
	/// no book is made; buying one (coin spent) brings the count back to the book maker.</summary>
	[Fact]
	public void BooklizeWithNoBlankBookOffersToBuyOne()
	{
		GameWorld.Login();
		Items(GameWorld.Me())[5] = 0;
		OpenDetail("1");
		Do("send CharacterDetail/viewSkill OnTapBooklizeButton");
		string path = "CharacterDetail/viewSkill/multiBooklizePopup";
		Do("send " + path + "/skills#1 OnTap");
		Assert.Equal("-1", Text(path + "/nextSkillItem"));
		int asked = GameWorld.server.api.requests.Count(r => r.Key.Trim('/') == "card/booklize");
		Do("send " + path + " OnExecute");
		// The buy popup's loader calls OnLoadAsset, as the scene file wires it.
		Do("send " + path + "/buyBlankPopup OnLoadAsset");
		Assert.Equal(asked, GameWorld.server.api.requests.Count(r => r.Key.Trim('/') == "card/booklize"));
		Assert.Contains("Skill Blank Book", Text(path + "/buyBlankPopup/confirmLabel"));
		int coin = MonoSingleton<DataManager>.instance.playerData.coin;
		Assert.Equal((coin - 10).ToString(), Text(path + "/buyBlankPopup/afterCoin"));
		Do("send " + path + "/buyBlankPopup OnPressYes");
		Do("send " + path + "/buyBlankPopup OnResultClose");
		Assert.Equal(1, GameWorld.Me().items[5]);
		Assert.Equal(coin - 10, MonoSingleton<DataManager>.instance.playerData.coin);
		Assert.Equal("0", Text(path + "/nextSkillItem"));
	}

	/// <summary>Latent skill: too few Awakening Stones keep the unlock button off (and the server refuses); with enough, it is unlocked and kept, then switched off.</summary>
	[Fact]
	public void LatentSkillIsUnlockedWithStonesAndBarredWhenShort()
	{
		GameWorld.Login();
		var me = GameWorld.Me();
		var give = typeof(GameServer.Api).GetMethod("GachaChar", BindingFlags.Static | BindingFlags.NonPublic);
		var c = (Dictionary<string, object>)give.Invoke(null, new object[] { me, ((object[])GameServer.Api.master["character"]).Cast<Dictionary<string, object>>().First(m => Convert.ToInt32(m["id"]) == 1004) });
		string cid = c["cid"].ToString();
		var items = Items(me);
		items[4] = 1;
		OpenDetail(cid);
		Do("send CharacterDetail/viewSkill OnEnableLatentSkill");
		var button = PlayerHost.Find("CharacterDetail/unlockPopup/button").GetComponent<Commons.LongTap>();
		Assert.True(Shown("CharacterDetail/unlockPopup"));
		Assert.False(button.isEnabled);
		Do("send CharacterDetail/unlockPopup OnClickExecute");
		Assert.DoesNotContain(cid, me.uskillOpen);
		Do("send CharacterDetail/unlockPopup OnClickClose");
		items[4] = 2;
		Do("send CharacterDetail/viewSkill OnEnableLatentSkill");
		Assert.True(button.isEnabled);
		Do("send CharacterDetail/unlockPopup OnClickExecute");
		PlayerHost.Wait(1f);
		Assert.Contains(cid, me.uskillOpen);
		Assert.Equal(0, me.items[4]);
		Assert.False(Shown("CharacterDetail/unlockPopup"));
		// Unlocked: the latent button now switches it off and on, as the server keeps it.
		Do("send CharacterDetail/viewSkill OnEnableLatentSkill");
		Assert.Contains(cid, me.uskillOff);
		Assert.False(Shown("CharacterDetail/viewSkill/enableMark"));
	}
}

/// <summary>Characters, accessories, skills, items: the rules their views rest on.</summary>
[Collection("Engine")]
public class CharacterRuleTests
{
	[Fact]
	public void AtlasNamesFollowAttributeAndRarity()
	{
		Assert.Equal("attr_water", CommonAtlasSprite.GetAttrMarkSpriteName(2));
		Assert.Equal(CommonAtlasSprite.ATTR.GOD, CommonAtlasSprite.GetAttrInfo(6).attr);
		Assert.Equal("none", CommonAtlasSprite.AttrName(42));
		Assert.Equal("SSR+", CommonAtlasSprite.CharRarityName(40, true));
		Assert.Equal("skillrare3_s", CommonAtlasSprite.SkillRareSpriteName(3, true));
	}

	[Fact]
	public void VariableContentPlacesRowsWhereTheOwnerSays()
	{
		EngineHost.ResetAll();
		var content = new GameObject("content").AddComponent<UIScrollVariableContent>();
		for (int i = 0; i < 3; i++) new GameObject("row" + i).transform.parent = content.transform;
		var filled = new List<int>();
		content.maxIndex = 2;
		content.onRealItemPos = i => -150f * i;
		content.onInitializeItem = (go, wrap, real) => filled.Add(real);
		content.SortAlphabetically();
		Assert.Equal(new List<int> { 0, 1 }, filled);
		Assert.Equal(-150f, content.childrens[1].localPosition.y);
		Assert.False(content.childrens[2].gameObject.activeSelf);
	}

	[Fact]
	public void IconSelectionFollowsTheData()
	{
		EngineHost.ResetAll();
		var go = new GameObject("icon");
		var icon = go.AddComponent<CharacterIconBase>();
		var mark = new GameObject("selectMark");
		mark.transform.parent = go.transform;
		typeof(CharacterIconBase).GetField("selectMark", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(icon, mark);
		icon.Init(new CharacterIconBase.Data(1001) { select = 3 }, null);
		icon.ResetSelect(true);
		Assert.True(icon.IsSelected());
		Assert.True(mark.activeSelf);
		icon.ResetSelect(false);
		Assert.False(icon.IsSelected());
		Assert.False(mark.activeSelf);
		icon.SelectMark(1);
		Assert.True(icon.IsSelected());
	}
}
