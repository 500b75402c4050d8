using static GameWorld;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Composition, alchemy, rarity change, selling: their scenes after login, as SceneManager opens them.</summary>
[Collection("game")]
public class CompositionTests
{
	static GameObject Open(SceneId id, object param)
	{
		MonoSingleton<SceneManager>.instance.AddScene(id, param);
		for (int i = 0; i < 60; i++)
		{
			var root = PlayerHost.Find(id.ToString());
			if (root != null) return root;
			PlayerHost.Frames(1);
		}
		return null;
	}

	/// <summary>Sends a handler to the object of component c (what its button or loader would call), then steps a second.</summary>
	static void Send(Component c, string method)
	{
		Assert.StartsWith("sent", PlayerHost.Execute("send " + PlayerHost.PathOf(c.gameObject) + " " + method));
		PlayerHost.Wait(1f);
	}

	static string Text(GameObject root, string name)
	{
		return root.GetComponentsInChildren<UILabel>(true).First(l => l.name == name).text;
	}

	/// <summary>The base list (after its assets load), the character tapped, and the confirm it opens.</summary>
	static ChangeRarityConfirm Choose(GameObject root, string cid)
	{
		Send(root.GetComponentInChildren<ChangeRarityBaseSelect>(true), "OnLoadAsset");
		root.GetComponentsInChildren<CharacterIcon>().First(i => i.data.cid == cid).OnTap();
		PlayerHost.Wait(1f);
		return root.GetComponentInChildren<ChangeRarityConfirm>();
	}

	[Fact]
	public void ChangeRarityRaisesTheChosenCharacterUntilMaterialRunsOut()
	{
		GameWorld.Login();
		var root = Open(SceneId.ChangeRarity, null);
		PlayerHost.Wait(1f);
		Send(root.GetComponent<ChangeRarity>(), "OnLoadAsset");
		var result = root.GetComponentInChildren<ChangeRarityResult>(true);
		// Two changes: each takes one of the two materials owned and raises the max level by ten.
		foreach (var max in new[] { "50", "60" })
		{
			var confirm = Choose(root, "2");
			Assert.True(confirm.canExecute);
			Assert.Equal(max, Text(root, "afterMaxLvLabel"));
			Send(confirm, "OnClickOK");
			Send(result, "OnLoadAsset");
			Assert.Equal(max, Text(root, "maxLv"));
			Send(result, "OnTapClose");
		}
		// No material left: the confirm shows 0/1 and OK does nothing.
		var last = Choose(root, "2");
		Assert.False(last.canExecute);
		Assert.Equal("0/1", Text(root, "numLabel"));
		Send(last, "OnClickOK");
		Assert.False(result.gameObject.activeSelf);
	}

	[Fact]
	public void SkillBookListsTheSkillsMetAndOpensOne()
	{
		GameWorld.Login();
		var root = Open(SceneId.SkillBook, new SkillBook.BootParam { type = SkillBook.TYPE.SKILL });
		PlayerHost.Wait(1f);
		Send(root.GetComponent<SkillBook>(), "OnLoadAsset");
		Assert.Equal("3/3", Text(root, "numCount"));
		var plates = root.GetComponentsInChildren<SkillInfo>();
		// A skill not yet met shows no name and takes no tap; a met one opens its detail.
		Assert.Contains(plates, p => p.GetComponentInChildren<UILabel>().text == "???" && p.onClick == null);
		var met = plates.First(p => p.onClick != null);
		met.OnClick();
		PlayerHost.Wait(1f);
		Assert.NotNull(PlayerHost.Find("SkillDetail"));
	}

	[Fact]
	public void AlchemyFusesTenChosenBooksAndIsOffBefore()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Party, null);
		PlayerHost.Wait(2f);
		Do("send Party OnClickAlchemy");
		PlayerHost.Wait(2f);
		// Books of four copies each: Water Shot, Fire Slash, Guard Up. Execute is off until the ten meters are full.
		void Plus(int book, int n) { for (int i = 0; i < n; i++) Do("send Alchemy/bookScrollView/bookPrefab#" + book + "/spinner OnClickPlus"); }
		Plus(1, 2);
		Plus(2, 1);
		Assert.Equal("3/10", Label("Alchemy/countLabel"));
		PlayerHost.Execute("press Alchemy/execButton");
		PlayerHost.Wait(1f);
		Assert.False(Shown("Alchemy/confirmPopup"));
		Plus(1, 2);
		Plus(2, 2);
		Plus(3, 3);
		Assert.Equal("10/10", Label("Alchemy/countLabel"));
		PlayerHost.Execute("press Alchemy/execButton");
		PlayerHost.Wait(1f);
		Do("send Alchemy/confirmPopup Close yes");
		Assert.Equal("CMN_GET_ITEMS_FORMAT gran 1000 CMN_ITEM_UNIT", Label("Alchemy/resultPopup/itemLabel"));
		Assert.Equal(2000, MonoSingleton<DataManager>.instance.playerData.gran);
	}

	/// <summary>Opens the Composition scene from the party menu (Party.OnClickComposition or OnClickAwake).</summary>
	static GameObject OpenComposition(string partyButton)
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Party, null);
		PlayerHost.Wait(2f);
		Assert.StartsWith("sent", PlayerHost.Execute("send Party " + partyButton));
		PlayerHost.Wait(2f);
		return PlayerHost.Find("Composition");
	}

	static void Do(string line)
	{
		Assert.StartsWith("sent", PlayerHost.Execute(line));
		PlayerHost.Wait(1f);
	}

	static string Label(string path)
	{
		return PlayerHost.Find(path).GetComponent<UILabel>().text;
	}

	static bool Shown(string path)
	{
		var go = PlayerHost.Find(path);
		return go != null && go.activeInHierarchy;
	}

	[Fact]
	public void CompositionFeedsAMaterialToTheBaseUntilGranRunsShort()
	{
		GameWorld.Login();
		var root = OpenComposition("OnClickComposition");
		Assert.True(Shown("Composition/BASE"));
		// Base 1 (Akane) eats 2 (Aoi: rare 30, Lv1 = 750 exp for 750 gran): Lv1 -> Lv5.
		Do("send Composition/BASE/iconRoot/1 OnTap");
		Assert.True(Shown("Composition/MATERIAL"));
		Assert.Null(PlayerHost.Find("Composition/MATERIAL/iconRoot/1"));
		Do("send Composition/MATERIAL/iconRoot/2 OnTap");
		Do("send Composition/MATERIAL OnClickOK");
		Do("send Composition/MATERIAL OnClickConfirmOK");
		Assert.Equal("1,000", Text(root, "granLabel"));
		Do("send Composition/CONFIRM OnClickExe");
		Do("send Composition/SKILLCONFIRM OnClickExe");
		Assert.True(Shown("Composition/CHARACTION"));
		Do("send Composition/CHARACTION OnClick");
		Assert.True(Shown("Composition/CHARRESULT"));
		Assert.Equal("Lv.5/", Text(root, "lv"));
		Assert.Equal("(+4)", Text(root, "upLv"));
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Contains("composition/setskill"));

		// Again with the same base: 3 (Midori: 500 gran) is more than the 250 left; nothing is spent or taken.
		Do("send Composition/CHARRESULT OnClickRestart");
		Assert.Null(PlayerHost.Find("Composition/MATERIAL/iconRoot/2"));
		Do("send Composition/MATERIAL/iconRoot/3 OnTap");
		Do("send Composition/MATERIAL OnClickOK");
		Do("send Composition/MATERIAL OnClickConfirmOK");
		Assert.Equal("250", Text(root, "granLabel"));
		Do("send Composition/CONFIRM OnClickExe");
		Do("send Composition/SKILLCONFIRM OnClickExe");
		Assert.True(Shown("Composition/exeError"));
		Assert.Equal("CMPS_NOT_ENOUGH_GRAN", Text(root, "checkLabel"));
		Assert.True(Shown("Composition/SKILLCONFIRM"));
	}

	[Fact]
	public void AwakeningRaisesTheMaxLevelAndIsBarredWhenGranIsShort()
	{
		GameWorld.Login();
		var root = OpenComposition("OnClickAwake");
		// Akane (max Lv40) awakened with Aoi for 600 gran: max Lv50.
		Do("send Composition/BASE/iconRoot/1 OnTap");
		Do("send Composition/MATERIAL/iconRoot/2 OnTap");
		Do("send Composition/MATERIAL OnClickOK");
		Do("send Composition/MATERIAL OnClickConfirmOK");
		Assert.True(Shown("Composition/AWAKECONFIRM"));
		Assert.Equal("600", Label("Composition/AWAKECONFIRM/need_gran"));
		Assert.True(root.GetComponentInChildren<CompositionAwakeConfirm>().execButton.isEnabled);
		Do("send Composition/AWAKECONFIRM OnClickExec");
		Do("send Composition/AWAKECHARACTION OnClick");
		Assert.True(Shown("Composition/CHARRESULT"));
		Assert.Equal("50", Label("Composition/CHARRESULT/maxLv"));

		// Again with Midori: 600 is more than the 400 left, so the confirm's execute button is off.
		Do("send Composition/CHARRESULT OnClickRestart");
		Do("send Composition/MATERIAL/iconRoot/3 OnTap");
		Do("send Composition/MATERIAL OnClickOK");
		Do("send Composition/MATERIAL OnClickConfirmOK");
		Assert.Equal("400", Label("Composition/AWAKECONFIRM/granNum"));
		Assert.False(root.GetComponentInChildren<CompositionAwakeConfirm>().execButton.isEnabled);
	}

	[Fact]
	public void AccessoryCompositionLevelsTheBaseAccessory()
	{
		GameWorld.Login();
		var root = OpenComposition("OnClickComposition");
		// The accessory tab: accessory 1 (rare 20) eats 2 and 3 (rare 10 and 30: 100 + 300 exp for 400 gran): Lv1 -> Lv3.
		Do("send Composition/BASE OnClickAccessory");
		Do("send Composition/BASE/iconRoot/1 OnTap");
		Do("send Composition/MATERIAL/iconRoot/2 OnTap");
		Do("send Composition/MATERIAL/iconRoot/3 OnTap");
		Do("send Composition/MATERIAL OnClickOK");
		Do("send Composition/MATERIAL OnClickConfirmOK");
		Assert.True(Shown("Composition/ACCSCONFIRM"));
		Assert.Equal("400", Label("Composition/ACCSCONFIRM/need_gran"));
		Do("send Composition/ACCSCONFIRM OnClickExec");
		Do("send Composition/ACCSACTION OnClick");
		Assert.True(Shown("Composition/ACCSRESULT"));
		Assert.Equal("Lv3/", Label("Composition/ACCSRESULT/lv"));
		// The base comes back with no material left to pick.
		Do("send Composition/ACCSRESULT OnClickNext");
		Assert.Empty(PlayerHost.Find("Composition/MATERIAL/iconRoot").GetComponentsInChildren<AccessoryIcon>());
	}

	[Fact]
	public void CharacterDisposalSellsThePickedCharactersOnceARareOneIsConfirmed()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Party, null);
		PlayerHost.Wait(2f);
		Do("send Party OnClickCharacterDisposal");
		Do("send CharacterDisposal OnLoadAsset");
		Assert.Equal("CMN_ITEM_HAVE_FRACTION_FORMAT 3 100", Label("CharacterDisposal/charCount"));
		// Rarest first: Aoi (rare 30, 300 gran) and Midori (rare 20, 200 gran) picked.
		const string icons = "CharacterDisposal/variableContent/ItemContainer/iconPrefab#";
		Do("send " + icons + "1 OnTap");
		Do("send " + icons + "3 OnTap");
		Assert.Equal("500", Label("CharacterDisposal/gran"));
		int sales = GameWorld.server.api.requests.Count(r => r.Key.Contains("card/cardsell/execute"));
		Do("send CharacterDisposal OnClickSell");
		// A rare one among them: Yes does nothing until the warning is ticked.
		Assert.True(Shown("CharacterDisposal/confirmPopup/attentionLabel"));
		Do("send CharacterDisposal/confirmPopup OnPressYes");
		Assert.True(Shown("CharacterDisposal/confirmPopup"));
		Assert.Equal(sales, GameWorld.server.api.requests.Count(r => r.Key.Contains("card/cardsell/execute")));
		Do("send CharacterDisposal/confirmPopup OnPressUserOK");
		Do("send CharacterDisposal/confirmPopup OnPressYes");
		Do("send CharacterDisposal OnLoadAsset");
		Assert.Equal("CMN_ITEM_HAVE_FRACTION_FORMAT 1 100", Label("CharacterDisposal/charCount"));
		Assert.Equal("CMN_CHARACTERCHR_DETAIL_SOLD", Label("CharacterDisposal/resultPopup/resultText"));
		var sold = GameWorld.server.api.requests.Last(r => r.Key.Contains("card/cardsell/execute")).Value;
		Assert.Equal(500, System.Convert.ToInt32(sold["price"]));
	}

	[Fact]
	public void AccessoryDisposalSellsThePickedAccessories()
	{
		GameWorld.Login();
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Party, null);
		PlayerHost.Wait(2f);
		Do("send Party OnClickCharacterDisposal");
		Do("send CharacterDisposal OnLoadAsset");
		Do("send CharacterDisposal OnClickShowAccesoryView");
		Assert.Equal("CMN_ITEM_HAVE_FRACTION_FORMAT 3 100", Label("CharacterDisposal/accesoryView/accsCount"));
		// Rarest first: the second and third (rare 20 and 10: 100 + 50 gran) picked and sold.
		const string icons = "CharacterDisposal/accesoryView/scrollIcon/scrollContent/line00/iconPrefab#";
		Do("send " + icons + "2 OnTap");
		Do("send " + icons + "3 OnTap");
		Assert.Equal("150", Label("CharacterDisposal/accesoryView/gran"));
		Do("send CharacterDisposal/accesoryView OnClickSell");
		Do("send CharacterDisposal/confirmPopup OnPressYes");
		Assert.Equal("CMN_ITEM_HAVE_FRACTION_FORMAT 1 100", Label("CharacterDisposal/accesoryView/accsCount"));
		Assert.Equal("CMN_ACCESSORYCHR_DETAIL_SOLD", Label("CharacterDisposal/resultPopup/resultText"));
		Assert.Equal(1150, MonoSingleton<DataManager>.instance.playerData.gran);
	}

	[Fact]
	public void CompositionTeachesTheBaseTheSkillOfABook()
	{
		GameWorld.Login();
		var root = OpenComposition("OnClickComposition");
		// Akane takes Water Shot from its book (the second book: Aoi's skill) for 100 gran.
		Do("send Composition/BASE/iconRoot/1 OnTap");
		Do("send Composition/MATERIAL OnClickBook");
		Do("send Composition/MATERIAL OnClickSkillPlus 1");
		Do("send Composition/MATERIAL OnClickOK");
		Do("send Composition/MATERIAL OnClickConfirmOK");
		Do("send Composition/CONFIRM OnClickExe");
		Do("send Composition/SKILLCONFIRM OnClickExe");
		Do("send Composition/CHARACTION OnClick");
		Assert.Equal("Fire Slash", Label("Composition/CHARRESULT/skills#1/nameLabel"));
		Assert.Equal("Water Shot", Label("Composition/CHARRESULT/skills#2/nameLabel"));
		Assert.Equal("Vitality", Label("Composition/CHARRESULT/abilities#1/nameLabel"));
		// Back to the materials: one copy of the book's four used.
		Do("send Composition/CHARRESULT OnClickRestart");
		var books = root.GetComponent<Composition>().compData.books;
		Assert.Equal(3, books.First(b => b.skillid == 2003).num);
		Assert.Equal(4, books.First(b => b.skillid == 2001).num);
	}
}
