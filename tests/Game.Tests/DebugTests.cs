using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Debug scenes: the debug menu of My Page's sub menu, on a server that turns debug mode on.</summary>
[Collection("game")]
public class DebugTests
{
	/// <summary>My Page with its sub menu's debug menu open (debug mode as the server's home answer sets it).</summary>
	static void OpenDebugMenu()
	{
		GameWorld.server.api.debug = true;
		try { MyPageTests.ToMyPage(); }
		finally { GameWorld.server.api.debug = false; }
		PlayerHost.Execute("send Announce OnClickCancel");
		PlayerHost.Execute("send MyPage OnOpenSubMenu");
		PlayerHost.Execute("send MyPage/_submenu ShowDebugMenu");
	}

	static string Label(string path)
	{
		return PlayerHost.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void DebugMenuOpensTheBackgroundCheckAndPlaysAStoryOnTheChosenBackground()
	{
		OpenDebugMenu();
		Assert.True(PlayerHost.Find("MyPage/_submenu/debugMenuBtn").activeSelf);
		Assert.Equal("MYPG_DEBUG_BG", Label("MyPage/_submenu/debugMenuTable/debugMenuItemPrefab#4/label"));
		PlayerHost.Execute("click MyPage/_submenu/debugMenuTable/debugMenuItemPrefab#4");
		PlayerHost.Wait(2f);
		Assert.Equal(SceneId.DebugScene, MonoSingleton<SceneManager>.instance.CurrentSceneId);
		Assert.True(PlayerHost.Find("DebugScene/main").activeSelf);
		Assert.Equal(new[] { "1", "2", "3" }, PlayerHost.Find("DebugScene/storyList").GetComponent<UIPopupList>().items);
		PlayerHost.Execute("type DebugScene/storyList 2");
		PlayerHost.Execute("send DebugScene OnPlayStory");
		PlayerHost.Wait(1f);
		// The story opens over the debug screen, which hides until it ends.
		Assert.NotNull(PlayerHost.Find("Story"));
		Assert.False(PlayerHost.Find("DebugScene/main").activeSelf);
	}

	[Fact]
	public void WithoutDebugModeTheDebugMenuStaysShut()
	{
		MyPageTests.ToMyPage();
		PlayerHost.Execute("send Announce OnClickCancel");
		PlayerHost.Execute("send MyPage OnOpenSubMenu");
		Assert.False(PlayerHost.Find("MyPage/_submenu/debugMenuBtn").activeSelf);
		PlayerHost.Execute("send MyPage/_submenu ShowDebugMenu");
		Assert.False(PlayerHost.Find("MyPage/_submenu/debugMenu").activeSelf);
		Assert.Equal(0, PlayerHost.Find("MyPage/_submenu/debugMenuTable").transform.childCount);
	}

	[Fact]
	public void StoryDebugListsScenariosButSamplesAndPlaysTheOneTapped()
	{
		OpenDebugMenu();
		PlayerHost.Execute("click MyPage/_submenu/debugMenuTable/debugMenuItemPrefab#2");
		PlayerHost.Wait(2f);
		Assert.Equal("A0101001", Label("StoryDebug/scrollView/itemPrefab/btnText"));
		Assert.Equal("1.", Label("StoryDebug/scrollView/itemPrefab/idxText"));
		var names = PlayerHost.Find("StoryDebug/scrollView").GetComponentsInChildren<StoryDebugScenario>().Select(s => s.data.name).ToList();
		Assert.DoesNotContain("sample_short", names);
		PlayerHost.Execute("send StoryDebug/scrollView/itemPrefab#2 OnTapButton");
		PlayerHost.Wait(1f);
		Assert.Equal("A0102001", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "story").Value["name"]);
		// The loader's onLoad (wired as the scene file does) starts it: its first line shows.
		PlayerHost.Wait(3f);
		Assert.Equal("Story A0102001: the journey begins.", Label("Story/monoText"));
	}

	[Fact]
	public void DebugEffectPutsTheChosenFilterOnTheCameraWithItsSlider()
	{
		OpenDebugMenu();
		PlayerHost.Execute("click MyPage/_submenu/debugMenuTable/debugMenuItemPrefab#6");
		PlayerHost.Wait(2f);
		// The scene file wires the loader's onLoad and the list's onChange; typed here.
		PlayerHost.Execute("send DebugEffect OnLoadAsset");
		Assert.Equal("AAA_Blood", PlayerHost.Find("DebugEffect/filterList").GetComponent<UIPopupList>().value);
		PlayerHost.Execute("type DebugEffect/filterList TV_80");
		PlayerHost.Execute("send DebugEffect OnValueChange");
		PlayerHost.Wait(0.5f);
		var camera = PlayerHost.Find("DebugEffect/camera");
		Assert.NotNull(camera.GetComponent<CameraFilterPack_TV_80>());
		Assert.Equal("Intensity", Label("DebugEffect/grid/fieldprefab/titleText"));
		// A name not in the list clears the camera and the sliders.
		PlayerHost.Execute("type DebugEffect/filterList NoSuchFilter");
		PlayerHost.Execute("send DebugEffect OnValueChange");
		PlayerHost.Wait(0.5f);
		Assert.Null(camera.GetComponent<CameraFilterPackEffect>());
		Assert.Equal(0, PlayerHost.Find("DebugEffect/grid").transform.childCount);
	}

	[Fact]
	public void AccessoryDetailOpenedByTheGachaDetailsNameShowsAndClosesItself()
	{
		MyPageTests.ToMyPage();
		// GachaDetail opens a prize accessory of the master table as SceneId.AccessoryDetail.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AccessoryDetail, new AcceDetail.BootParam { mid = 3001, isMaster = true });
		PlayerHost.Wait(3f);
		Assert.Equal("Wind Charm", Label("AccessoryDetail/acceName"));
		PlayerHost.Execute("send AccessoryDetail OnClickClose");
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("AccessoryDetail"));
	}

	[Fact]
	public void ConfirmShowsTheShopsErrorCodeAndClosesItself()
	{
		MyPageTests.ToMyPage();
		// ShopCharge refuses a purchase priced at zero before asking the store.
		var service = new ProtocolService.DefaultService();
		service.errorCode = ErrorCode.SHOP_COST_MONEY_ZERO.ToText();
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Confirm, service);
		PlayerHost.Wait(2f);
		Assert.Equal("ALERT_ERRORCODE_FORMAT E200", Label("Confirm/errorCodeLabel"));
		PlayerHost.Execute("send Confirm OnPressClose");
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("Confirm"));
	}

	[Fact]
	public void FootersBattleButtonOpensTheBattleMenuWhichOpensTheRateBattle()
	{
		MyPageTests.ToMyPage();
		MonoSingleton<SceneManager>.instance.GetFooter().OnPressBattle();
		PlayerHost.Wait(2f);
		Assert.Equal(SceneId.BattleTop, MonoSingleton<SceneManager>.instance.CurrentSceneId);
		PlayerHost.Execute("send BattleTop OnClickRateBattle");
		PlayerHost.Wait(3f);
		Assert.Equal(SceneId.RateBattle, MonoSingleton<SceneManager>.instance.CurrentSceneId);
	}

	[Fact]
	public void SubMenusAccessoryBookListsTheAccessoriesAndOpensAnOwnedOne()
	{
		MyPageTests.ToMyPage();
		PlayerHost.Execute("send Announce OnClickCancel");
		PlayerHost.Execute("send MyPage OnOpenSubMenu");
		var button = new GameObject("AcceBook");
		PlayerHost.Find("MyPage/_submenu").GetComponent<MypageSubMenu>().OnPressBookMenu(button);
		UnityEngine.Object.DestroyImmediate(button);
		PlayerHost.Wait(3f);
		var icons = PlayerHost.Find("AcceBook/grid").GetComponentsInChildren<AccessoryIconBase>();
		Assert.Equal(new[] { "3001", "3002", "3003" }, icons.Select(i => i.name));
		// The new player owns all three.
		Assert.DoesNotContain(icons, i => i.IsDisable());
		icons[0].OnTap();
		PlayerHost.Wait(3f);
		Assert.Equal("Wind Charm", Label("AcceDetail/acceName"));
		PlayerHost.Execute("send AcceDetail OnClickClose");
		PlayerHost.Execute("send AcceBook OnClickReturn");
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("AcceBook"));
	}

	[Fact]
	public void DebugCharaBuildsTheChosenCharacterAndPlaysAMotionOfIt()
	{
		OpenDebugMenu();
		PlayerHost.Execute("click MyPage/_submenu/debugMenuTable/debugMenuItemPrefab#1");
		PlayerHost.Wait(2f);
		// The scene's fade shaders.
		Assert.Equal(new[] { "Circle", "Wipe" }, PlayerHost.Find("DebugChara/fadeList").GetComponent<UIPopupList>().items);
		// The loader's onLoad (scene wiring) fills the character list from the server's master ids.
		PlayerHost.Execute("send DebugChara OnLoadAsset");
		var chara = PlayerHost.Find("DebugChara/charaList").GetComponent<UIPopupList>();
		Assert.Equal("1001", chara.value);
		PlayerHost.Execute("type DebugChara/charaList 1002");
		PlayerHost.Execute("send DebugChara OnCharaSelect");
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send DebugChara OnLoadChara");
		var character = PlayerHost.Find("DebugChara/character").GetComponent<SpineUtility>();
		Assert.Equal("char/1002", character.asset.assetName);
		// The motion list holds the (blank) skeleton's animations; the one ticked plays, looped.
		var items = PlayerHost.Find("DebugChara/motionGrid").GetComponentsInChildren<DebugMosionItem>();
		Assert.Contains(items, i => i.animName == "idle");
		var dead = items.Single(i => i.animName == "dead");
		dead.GetComponent<UIToggle>().value = true;
		dead.OnCheck();
		Assert.Equal("dead", character.state.GetCurrent(0).animation.name);
		PlayerHost.Wait(0.5f);
		Assert.Matches(@"^0\.[45]\ds$", Label("DebugChara/timeLabel"));
		// The dead motion fades the character to grey from 40% of its length; each loop's Complete starts it white again.
		PlayerHost.Wait(0.3f);
		Assert.True(character.skeletonAnimation.skeleton.r < 1f);
		PlayerHost.Wait(0.3f);
		Assert.Equal(1f, character.skeletonAnimation.skeleton.r);
		Assert.Matches(@"^0\.[01]\ds$", Label("DebugChara/timeLabel"));
	}

	[Fact]
	public void DebugScenesQuestStarts()
	{
		OpenDebugMenu();
		PlayerHost.Execute("click MyPage/_submenu/debugMenuTable/debugMenuItemPrefab#4");
		PlayerHost.Wait(2f);
		PlayerHost.Execute("type DebugScene/questList 2");
		PlayerHost.Execute("send DebugScene OnPlayQuest");
		PlayerHost.Wait(3f);
		// The debug quest (1010100) is the server's, open and free: the run starts on it, in the chapter the screen names
		// (its master file loaded) and on the background picked.
		Assert.Equal(1010100, (int)GameWorld.Me().questRun["qid"]);
		Assert.True(GameWorld.WaitFor("QuestPlay/main", 5f));
		var play = PlayerHost.Find("QuestPlay").GetComponent<QuestPlay>().playData;
		Assert.Equal(1, play.master.id);
		Assert.Equal(2, play.groundId);
	}

	[Fact]
	public void DebugSpinePlaysEachSkeletonAndAnAnimationUntilItCompletes()
	{
		OpenDebugMenu();
		PlayerHost.Execute("click MyPage/_submenu/debugMenuTable/debugMenuItemPrefab#3");
		PlayerHost.Wait(2f);
		Assert.True(PlayerHost.Find("DebugSpine/main").activeSelf);
		var list = PlayerHost.Find("DebugSpine/spineList").GetComponent<UIPopupList>().items;
		Assert.Equal(10, list.Count);
		Assert.Equal(list.OrderBy(x => x).ToList(), list);
		var spine = PlayerHost.Find("DebugSpine/spine").GetComponent<SpineUtility>();
		foreach (var name in list)
		{
			PlayerHost.Execute("type DebugSpine/spineList " + name);
			PlayerHost.Execute("send DebugSpine OnChangeSpineList");
			PlayerHost.Wait(1f);
			PlayerHost.Execute("send DebugSpine OnPlay");
			Assert.Equal(PlayerHost.Find("DebugSpine/animationList").GetComponent<UIPopupList>().items[0], spine.state.ToString());
		}
		PlayerHost.Execute("type DebugSpine/spineList Battle Win");
		PlayerHost.Execute("send DebugSpine OnChangeSpineList");
		PlayerHost.Wait(1f);
		// Built from its (blank) bundle's skeleton: the animations the battle's finish plays.
		var anims = PlayerHost.Find("DebugSpine/animationList").GetComponent<UIPopupList>();
		Assert.Equal(new[] { "win01_in", "win01_loop" }, anims.items);
		PlayerHost.Execute("type DebugSpine/animationList win01_loop");
		PlayerHost.Execute("send DebugSpine OnPlay");
		Assert.Equal("win01_loop", spine.state.ToString());
		// Play stays off until the animation completes.
		var button = PlayerHost.Find("DebugSpine/button").GetComponent<UIButton>();
		Assert.False(button.isEnabled);
		PlayerHost.Wait(1.2f);
		Assert.True(button.isEnabled);
	}
}
