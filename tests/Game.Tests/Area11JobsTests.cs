using System.Linq;
using Player;
using Xunit;

/// <summary>
/// Area 11 jobs: the campaign present (CampaignPresent), which My Page opens over itself after the login bonuses
/// when the player came from the title with a campaign code waiting (DataManager.campaignData, set by the app's link).
/// </summary>
[Collection("game")]
public class Area11JobsTests
{
	/// <summary>Boots, puts the campaign code in wait as the link would, and logs in from the title to My Page.</summary>
	static void LoginWithCode(string code)
	{
		GameWorld.Boot();
		MonoSingleton<DataManager>.instance.campaignData = new DataManager.CampaignData { cid = "c7", code = code };
		PlayerHost.Execute("send Title StartLogin");
		PlayerHost.Wait(10f);
	}

	static System.Collections.Generic.Dictionary<string, object> LastRequest()
	{
		return GameWorld.server.api.requests.Last(r => r.Key.Trim('/') == "campaign/present").Value;
	}

	[Fact]
	public void CampaignCodeFromTheLinkIsRedeemedOverMyPage()
	{
		LoginWithCode("SPRING");
		// The news opens over both (as a login from the title does).
		Assert.NotNull(PlayerHost.Find("MyPage"));
		Assert.Equal("c7", LastRequest()["cid"]);
		Assert.Equal("SPRING", LastRequest()["code"]);
		// Accepted (status 0): the popup's body shows, and the code is spent.
		Assert.True(PlayerHost.Find("CampaignPresent/main").activeSelf);
		Assert.Null(MonoSingleton<DataManager>.instance.campaignData);
		Assert.StartsWith("sent", PlayerHost.Execute("send CampaignPresent OnClose"));
		PlayerHost.Wait(1f);
		Assert.Null(PlayerHost.Find("CampaignPresent"));
	}

	[Fact]
	public void RefusedCodeClosesThePopupUnseen()
	{
		LoginWithCode("");
		Assert.Equal("", LastRequest()["code"]);
		Assert.Null(PlayerHost.Find("CampaignPresent"));
		Assert.Null(MonoSingleton<DataManager>.instance.campaignData);
	}
}
