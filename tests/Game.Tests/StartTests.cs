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
		// The text is "Ver." with the bundle version right after it, no space.
		Assert.Equal("Ver." + MonoSingleton<SystemSetting>.instance.bundleVersion, label.text);
	}
}
