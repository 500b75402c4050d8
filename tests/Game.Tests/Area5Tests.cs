using System.Linq;
using Player;
using Xunit;

/// <summary>Area 5 (My Page): the start path a new player types, from the title to My Page, and the nickname's checks.</summary>
[Collection("game")]
public class Area5Tests
{
	/// <summary>New account: tap the title, choose to skip the tutorial, start; ends on the nickname screen.</summary>
	static void StartToNickname()
	{
		// A new player: the account starts in the tutorial.
		GameWorld.server.api.newAccountTutorial = 1;
		GameWorld.Boot();
		PlayerHost.Execute("press Title");
		PlayerHost.Execute("send Title OnPressTutorialSkip");
		PlayerHost.Execute("send Title OnPressStart");
		PlayerHost.Wait(3f);
		GameWorld.server.api.newAccountTutorial = 0;
		Assert.NotNull(PlayerHost.Find("TutorialNickname/nickname"));
	}

	static int NameRequests()
	{
		return GameWorld.server.api.requests.Count(r => r.Key.StartsWith("tutorial/username"));
	}

	[Fact]
	public void TypedNicknameReachesMyPage()
	{
		StartToNickname();
		PlayerHost.Execute("type TutorialNickname/nickname Hana");
		PlayerHost.Execute("send TutorialNickname OnClickDone");
		PlayerHost.Wait(3f);
		// My Page shows the home answer (no guild yet); on a first access the news opens over it.
		Assert.True(PlayerHost.Find("MyPage").activeSelf);
		Assert.Equal("GLD_NOT_BELONG", PlayerHost.Find("MyPage/guildNameLabel").GetComponent<UILabel>().text);
		Assert.Equal("Hana", MonoSingleton<DataManager>.instance.userName);
		// The header (shown as My Page's scene file asks) carries the nickname and the server's player data.
		MonoSingleton<SceneManager>.instance.ShowHeader(true);
		var header = MonoSingleton<SceneManager>.instance.GetHeader();
		Assert.Equal("Hana", header._name.text);
		Assert.Equal("100", header._coin.text);
		var req = GameWorld.server.api.requests.Last(r => r.Key.StartsWith("tutorial/username"));
		Assert.Equal("Hana", req.Value["name"]);
	}

	[Fact]
	public void NgWordOrEmptyNicknameIsRefused()
	{
		StartToNickname();
		int sent = NameRequests();
		Alert.cautionDesc = null;
		PlayerHost.Execute("type TutorialNickname/nickname badword");
		PlayerHost.Execute("send TutorialNickname OnClickDone");
		PlayerHost.Wait(1f);
		Assert.Equal("CMN_CANT_SET_NG_WORD", Alert.cautionDesc);
		Assert.Equal(sent, NameRequests());

		PlayerHost.Execute("type TutorialNickname/nickname \"\"");
		PlayerHost.Execute("send TutorialNickname OnClickDone");
		Assert.Equal("TTRL_NOT_INPUT_NAME", PlayerHost.Find("TutorialNickname/warnLabel").GetComponent<UILabel>().text);
		PlayerHost.Wait(2f);
		Assert.Equal(sent, NameRequests());
		Assert.NotEqual(SceneId.MyPage, MonoSingleton<SceneManager>.instance.CurrentSceneId);
	}
}
