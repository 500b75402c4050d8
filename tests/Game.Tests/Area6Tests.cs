using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Area 6 (characters, accessories, skills, items): its scenes after login, as SceneManager opens them.</summary>
[Collection("game")]
public class Area6Tests
{
	/// <summary>Opens a scene and steps frames until its root is built; its serialized lists get their entries as the scene file holds them.</summary>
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
			if (root != null)
			{
				FillLists(root);
				return root;
			}
			PlayerHost.Frames(1);
		}
		return null;
	}

	/// <summary>Empty serialized lists of components (tabs, toggles) get five children named 0..4.</summary>
	static void FillLists(GameObject root)
	{
		foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>(true))
		{
			for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!f.FieldType.IsGenericType || f.FieldType.GetGenericTypeDefinition() != typeof(List<>)) continue;
					var et = f.FieldType.GetGenericArguments()[0];
					if (!typeof(Component).IsAssignableFrom(et) || et.IsAbstract || !(f.GetValue(mb) is IList list) || list.Count > 0) continue;
					for (int i = 0; i < 5; i++)
					{
						var child = new GameObject(i.ToString());
						child.transform.parent = mb.transform;
						var c = child.AddComponent(et);
						if (EngineHost.prefabFiller != null) EngineHost.prefabFiller(c);
						list.Add(c);
					}
				}
			}
		}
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

	[Fact]
	public void AccessoryListOpensTheTappedAccessorysDetail()
	{
		GameWorld.Login();
		Open(SceneId.AcceList, null);
		PlayerHost.Wait(2f);
		Assert.Equal("3/100", Text("AcceList/charCount"));
		var icons = PlayerHost.Find("AcceList/scrollIcon/scrollContent/line00").GetComponent<AccessoryIconContainer>().icons;
		Assert.Equal(3, icons.Count(i => i.gameObject.activeSelf));
		icons[0].OnTap();
		var detail = WaitRoot(SceneId.AcceDetail);
		PlayerHost.Wait(2f);
		var shown = detail.GetComponent<AcceDetail>().data;
		Assert.Equal(icons[0].data.eid, shown.eid);
		Assert.Equal(shown.master.name, Text("AcceDetail/acceName"));
		Assert.Equal(shown.master.iltr, Text("AcceDetail/viewProf/illustrator"));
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
		var icons = PlayerHost.Find("CharacterSelect/scrollIcon/scrollContent/line00").GetComponent<CharacterIconContainer>().icons;
		Assert.Equal(new long[] { 1001, 1002, 1003 }, icons.Where(i => i.gameObject.activeSelf).Select(i => i.data.mid).OrderBy(m => m));
	}

	[Fact]
	public void CharacterBookGreysTheCharactersNotOwned()
	{
		GameWorld.Login();
		Open(SceneId.CharacterBook, null);
		PlayerHost.Wait(2f);
		PlayerHost.Execute("send CharacterBook OnLoadAsset");
		int all = MonoSingleton<DataManager>.instance.AllCharacterList().Count();
		Assert.Equal("3/" + all, Text("CharacterBook/numCount"));
		var shown = PlayerHost.Find("CharacterBook/scrollIcon/scrollContent").GetComponentsInChildren<CharacterIcon>().Select(i => i.data).ToList();
		Assert.Equal(all, shown.Count);
		Assert.Equal(new long[] { 1004, 1005 }, shown.Where(d => d.disable).Select(d => d.mid).OrderBy(m => m));
	}

	[Fact]
	public void AbilityStockShowsTheCharactersAbilitiesAndClosesWithThePicker()
	{
		GameWorld.Login();
		Open(SceneId.AbilityStock, new AbilityStock.Param("1", null));
		PlayerHost.Wait(2f);
		var picker = PlayerHost.Find("AbilityStock/abilitySelect");
		Assert.True(picker.activeInHierarchy);
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Trim('/') == "card/carddetail" && r.Value["cid"].ToString() == "1");
		PlayerHost.Execute("send AbilityStock/abilitySelect OnTapCancel");
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("AbilityStock"));
	}

	[Fact]
	public void MultiSkillDetailShowsTheSkillOfItsId()
	{
		GameWorld.Login();
		Open(SceneId.MultiSkillDetail, 4001L);
		PlayerHost.Wait(1f);
		var skill = MonoSingleton<DataManager>.instance.GetMultiMaster(4001L);
		Assert.Equal(skill.name, Text("MultiSkillDetail/skillNameLabel"));
		PlayerHost.Execute("send MultiSkillDetail OnClickCancel");
		PlayerHost.Wait(1f);
		Assert.False(Shown("MultiSkillDetail/main"));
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
	public void SortMenuHandsBackTheSkillOrder()
	{
		GameWorld.Login();
		SortMenu.Result chosen = null;
		var param = new SortMenu.BootParam { initStatus = new SortMenu.Result(SortMenu.MODE.SKILL), onSelected = r => chosen = r };
		Open(SceneId.SortMenu, param);
		PlayerHost.Wait(1f);
		var order = new GameObject("asc");
		order.AddComponent<SortMenuOrderButtonType>().type = SortMenu.ORDER_TYPE.ASC;
		var view = PlayerHost.Find("SortMenu/skillView").GetComponent<SortMenuSkillView>();
		view.OnClickSortOrder(order);
		view.OnClickOk();
		PlayerHost.Wait(1f);
		Assert.NotNull(chosen);
		Assert.Equal(SortMenu.MODE.SKILL, chosen.mode);
		Assert.Equal(SortMenu.ORDER_TYPE.ASC, chosen.orderType);
	}

	/// <summary>My Page's "MyChar" menu opens the player's own profile (its loader's onLoad is wired in the scene file, so it is sent).</summary>
	static void OpenOwnProfile()
	{
		GameWorld.Login();
		PlayerHost.Find("MyPage").GetComponent<MyPage>().OnPressMenu(new GameObject("MyChar"));
		Assert.NotNull(WaitRoot(SceneId.CharacterProfile));
		PlayerHost.Wait(2f);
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
		PlayerHost.Execute("send CharacterProfile/nameEditPopup OnPressOk CharacterProfile/nameEditPopup/submitButton");
		PlayerHost.Wait(1f);
		Assert.False(PlayerHost.Find("CharacterProfile/nameEditPopup").activeSelf);
		PlayerHost.Execute("send CharacterProfile RequestProfileData");
		PlayerHost.Wait(1f);
		Assert.Equal("Kaede", Text("CharacterProfile/userName"));
	}

	[Fact]
	public void ProfileCommentIsKeptWithItsDateAndAnNgOneIsRefused()
	{
		OpenOwnProfile();
		Assert.Equal("CHR_PROFILE_COMMENT", Text("CharacterProfile/commentLabel"));
		PlayerHost.Execute("send CharacterProfile OnPressTextEdit");
		PlayerHost.Execute("type CharacterProfile/commentEditPopup/commentInput Hello there");
		PlayerHost.Execute("send CharacterProfile/commentEditPopup OnPressOk CharacterProfile/commentEditPopup");
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send CharacterProfile RequestProfileData");
		PlayerHost.Wait(1f);
		Assert.Equal("Hello there", Text("CharacterProfile/commentLabel"));
		Assert.EndsWith("CMN_UPDATE", Text("CharacterProfile/commentUpdateLabel"));
		Alert.cautionDesc = string.Empty;
		PlayerHost.Execute("send CharacterProfile OnPressTextEdit");
		PlayerHost.Execute("type CharacterProfile/commentEditPopup/commentInput no cheat here");
		PlayerHost.Execute("send CharacterProfile/commentEditPopup OnPressOk CharacterProfile/commentEditPopup");
		Assert.Equal("CMN_CANT_SET_NG_WORD", Alert.cautionDesc);
		Assert.True(PlayerHost.Find("CharacterProfile/commentEditPopup").activeSelf);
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
		var detail = OpenDetail("1");
		detail.viewSkill.OnTapBooklizeButton();
		PlayerHost.Wait(1f);
		var popup = detail.GetComponentInChildren<CharacterDetailMultiBooklize>(true);
		var plates = (List<CharacterDetailSkillPlate>)typeof(CharacterDetailMultiBooklize).GetField("skills", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup);
		Assert.Equal("Skill Blank Book" + "CMN_POSSESSION_NUM", Text(PlayerHost.PathOf(popup.gameObject) + "/skNameLabel"));
		// The plates' selected and disabled marks start hidden, as the scene file holds them.
		foreach (var plate in popup.GetComponentsInChildren<CharacterDetailSkillPlate>(true))
			foreach (var mark in new[] { "selected", "disable" })
				((GameObject)typeof(CharacterDetailSkillPlate).GetField(mark, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(plate)).SetActive(false);
		plates[0].OnTap();
		Assert.Equal("1", Text(PlayerHost.PathOf(popup.gameObject) + "/nextSkillItem"));
		var shelf = (List<Dictionary<string, object>>)typeof(GameServer.Api).GetMethod("Books", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { GameWorld.Me() });
		int books = Convert.ToInt32(shelf.First(b => Convert.ToInt32(b["skillid"]) == 2001)["num"]);
		popup.OnExecute();
		PlayerHost.Wait(2f);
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
		var detail = OpenDetail("1");
		detail.viewSkill.OnTapBooklizeButton();
		PlayerHost.Wait(1f);
		var popup = detail.GetComponentInChildren<CharacterDetailMultiBooklize>(true);
		string path = PlayerHost.PathOf(popup.gameObject);
		foreach (var plate in popup.GetComponentsInChildren<CharacterDetailSkillPlate>(true))
			foreach (var mark in new[] { "selected", "disable" })
				((GameObject)GameWorld.Get(plate, mark)).SetActive(false);
		((List<CharacterDetailSkillPlate>)GameWorld.Get(popup, "skills"))[0].OnTap();
		Assert.Equal("-1", Text(path + "/nextSkillItem"));
		int asked = GameWorld.server.api.requests.Count(r => r.Key.Trim('/') == "card/booklize");
		popup.OnExecute();
		PlayerHost.Wait(1f);
		// The buy popup's loader calls OnLoadAsset, as the scene file wires it.
		var buy = (CharacterDetailBuyBlank)GameWorld.Get(popup, "buyBlankPopup");
		buy.OnLoadAsset();
		Assert.Equal(asked, GameWorld.server.api.requests.Count(r => r.Key.Trim('/') == "card/booklize"));
		Assert.Contains("Skill Blank Book", ((UILabel)GameWorld.Get(buy, "confirmLabel")).text);
		int coin = MonoSingleton<DataManager>.instance.playerData.coin;
		Assert.Equal((coin - 10).ToString(), ((UILabel)GameWorld.Get(buy, "afterCoin")).text);
		buy.OnPressYes();
		PlayerHost.Wait(1f);
		buy.OnResultClose();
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
		var detail = OpenDetail(cid);
		var view = detail.viewSkill;
		view.OnEnableLatentSkill();
		PlayerHost.Wait(1f);
		var unlock = detail.unlockPopup;
		var button = (Commons.LongTap)typeof(CharacterDetailUnlock).GetField("button", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(unlock);
		Assert.True(unlock.gameObject.activeSelf);
		Assert.False(button.isEnabled);
		unlock.OnClickExecute();
		PlayerHost.Wait(1f);
		Assert.DoesNotContain(cid, me.uskillOpen);
		unlock.OnClickClose();
		items[4] = 2;
		view.OnEnableLatentSkill();
		PlayerHost.Wait(1f);
		Assert.True(button.isEnabled);
		unlock.OnClickExecute();
		PlayerHost.Wait(2f);
		Assert.Contains(cid, me.uskillOpen);
		Assert.Equal(0, me.items[4]);
		Assert.False(unlock.gameObject.activeSelf);
		// Unlocked: the latent button now switches it off and on, as the server keeps it.
		view.OnEnableLatentSkill();
		PlayerHost.Wait(1f);
		Assert.Contains(cid, me.uskillOff);
		Assert.False(PlayerHost.Find(PlayerHost.PathOf(view.gameObject) + "/enableMark").activeSelf);
	}
}

/// <summary>Area 6: the rules its views rest on.</summary>
[Collection("Engine")]
public class Area6RuleTests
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
