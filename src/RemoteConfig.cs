/*
 * Reads remote config values by key by calling a method on the current Android activity, with one
 * getter each for string, long and bool. Each call fetches UnityPlayer.currentActivity again,
 * returns whatever the Java method returns, and disposes the activity handle on exit.
 */
using UnityEngine;

public class RemoteConfig {

	public static string GetStringRemoteConfig(string key){
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
			var value = currentActivity.Call<string>("getStringRemoteConfig", key);

			return value;
		}
	}

	public static long GetLongRemoteConfig(string key){
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
			// The result is whatever long the Java method gives for the key; no default is applied
			// here.
			var value = currentActivity.Call<long>("getLongRemoteConfig", key);

			return value;
		}
	}

	public static bool GetBoolRemoteConfig(string key){
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
			var value = currentActivity.Call<bool>("getBoolRemoteConfig", key);

			return value;
		}
	}
}
