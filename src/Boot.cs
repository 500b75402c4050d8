using UnityEngine;
using Commons;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// 起動シーン.
/// </summary>
public class Boot : MonoBehaviour
{
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	private static void AppsFlyerInitialize()
	{
		MonoSingleton<CommonDebugWindow>.instance.AddMessage("Initialize AppsFlyer");

		var appsFlyerKey = "YOUR_APPSFLYER_DEV_KEY";
		AppsFlyer.setAppsFlyerKey(appsFlyerKey);
		AppsFlyer.setAppID(Application.identifier);
		AppsFlyer.init(appsFlyerKey, "AppsFlyerTrackerCallbacks");
	}

	// シーンの開始時.
	private void OnStartScene(object param)
	{
		// デバッグウィンドウメッセージ.
		MonoSingleton<CommonDebugWindow>.instance.AddMessage(
			string.Format("{0} ver:{1}", Application.identifier, MonoSingleton<SystemSetting>.instance.version));
#if UNITY_EDITOR
		MonoSingleton<SystemSetting>.instance.ReplaceDomain("http://app.gameserver.example/game/");
		MonoSingleton<SystemSetting>.instance.ReplaceImgDomain("http://cdn.gameserver.example/game/");
		MonoSingleton<SystemSetting>.instance.ReplaceChatUrl("ws://chat.gameserver.example/socket.io/?EIO=4&transport=websocket");
#else
		MonoSingleton<SystemSetting>.instance.ReplaceDomain("http://app.gameserver.example/game/");
		MonoSingleton<SystemSetting>.instance.ReplaceImgDomain("http://cdn.gameserver.example/game/");
		MonoSingleton<SystemSetting>.instance.ReplaceChatUrl("ws://chat.gameserver.example/socket.io/?EIO=4&transport=websocket");
#endif
		MonoSingleton<SystemSetting>.instance.ReplaceDomain(MonoSingleton<SystemSetting>.instance.domain);
		MonoSingleton<SystemSetting>.instance.ReplaceImgDomain(MonoSingleton<SystemSetting>.instance.imgDomain);
		MonoSingleton<SystemSetting>.instance.ReplaceChatUrl(MonoSingleton<SystemSetting>.instance.chaturl);

		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = true;
		// Activate the Play Games platform. This will make it the default
		// implementation of Social.Active
		PlayGamesPlatform.Activate();

		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Title);
	}
}
