/*
 * Checks startup: booting reaches the title scene, whose label shows the bundle version, and a
 * manifest read from text with preload forced marks each listed atlas for preload.
 */
using Xunit;
using Player;

[Collection("game")]
public class StartTests
{
	[Fact]
	public void BootHandsOverToTitleShowingTheBundleVersion()
	{
		GameWorld.Boot();
		Assert.Equal(SceneId.Title, MonoSingleton<SceneManager>.instance.CurrentSceneId);
		var label = PlayerHost.Find("Title/versionLabel").GetComponent<UILabel>();
		Assert.Equal("Ver." + MonoSingleton<SystemSetting>.instance.bundleVersion, label.text);
	}

	/// <summary>The atlas list is read with every entry forced to preload.</summary>
	[Fact]
	public void ManifestFromTextForcedToPreloadMarksEveryEntry()
	{
		// Two entry lines follow the version line, so the preload list holds 2 even though the
		// entries carry different fields.
		var manifest = new AssetManifest("Version:3\natlas/1/_common,abc\natlas/1/_icon,def,1,2,0\n", true);
		Assert.True(manifest.IsPreloadAssetBundle("atlas/1/_common"));
		Assert.Equal(2, manifest.GetPreloadAssetBundles().Count);
	}
}
