using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Area 17 (debug scenes): the debug menu of My Page's sub menu, on a server that turns debug mode on.</summary>
[Collection("game")]
public class Area17Tests
{
	/// <summary>My Page with its sub menu's debug menu open (debug mode as the server's home answer sets it).</summary>
	static void OpenDebugMenu()
	{
		GameWorld.server.api.debug = true;
		try { Area5Tests.ToMyPage(); }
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
		Area5Tests.ToMyPage();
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
		Assert.NotNull(PlayerHost.Find("Story"));
		Assert.Equal("A0102001", GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "story").Value["name"]);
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
}
