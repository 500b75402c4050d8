/*
 * Shares invitation text through LINE, Facebook, SMS or mail by building an Android Intent and
 * starting it from the current Unity activity. That activity is read once, when the class is first
 * used. launchInvitation always takes the Android path. Any exception from the Java calls is
 * logged and reported as false, while a started activity returns true.
 */
using UnityEngine;
using System;

public class ApplicationPlugin
{
	public enum APPTYPE
	{
		LINE,
		FACEBOOK,
		SMS,
		MAIL,
	}

	static AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");

	public static bool launchInvitation(APPTYPE type, string text)
	{
		return invitationForAndroid(type, text);
	}

	static bool invitationForAndroid(APPTYPE type, string text)
	{
		using(var intent = new AndroidJavaObject ("android.content.Intent")) {
			
			try {
				
				switch (type) {
				case APPTYPE.LINE:
					using(var uri = new AndroidJavaClass ("android.net.Uri")) {
						intent.Call<AndroidJavaObject>("setAction", "android.intent.action.VIEW");
						// The text is URI-encoded with Uri.encode before it is appended to the
						// message path.
						var uriString = string.Format("http://line.naver.jp/R/msg/text/{0}", uri.CallStatic<string>("encode", text));
						intent.Call<AndroidJavaObject>("setData", uri.CallStatic<AndroidJavaObject>("parse", uriString));
						activity.Call("startActivity", intent);
					}
					break;
				case APPTYPE.FACEBOOK:
					intent.Call<AndroidJavaObject>("setAction", "android.intent.action.SEND");
					intent.Call<AndroidJavaObject>("setType", "text/plain");
					// Limiting the intent to this package means startActivity throws when that app
					// is absent, and the catch below turns this into false.
					intent.Call<AndroidJavaObject>("setPackage", "com.facebook.katana");
					intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", text);
					activity.Call("startActivity", intent);
					break;
				case APPTYPE.SMS:
					using(var uri = new AndroidJavaClass ("android.net.Uri")) {
						intent.Call<AndroidJavaObject>("setAction", "android.intent.action.SENDTO");
						intent.Call<AndroidJavaObject>("setData", uri.CallStatic<AndroidJavaObject>("parse", "smsto:"));
						// The text goes under both the SMS body key and EXTRA_TEXT.
						intent.Call<AndroidJavaObject>("putExtra", "sms_body", text);
						intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", text);
						activity.Call("startActivity", intent);
					}
					break;
				case APPTYPE.MAIL:
					using(var uri = new AndroidJavaClass ("android.net.Uri")) {
						intent.Call<AndroidJavaObject>("setAction", "android.intent.action.SENDTO");
						intent.Call<AndroidJavaObject>("setData", uri.CallStatic<AndroidJavaObject>("parse", "mailto:"));
						intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", text);
						activity.Call("startActivity", intent);
					}
					break;
				// Reached only for a value cast outside the four defined types.
				default:
					return false;
				}
			} catch (Exception e) {
				Debug.LogError(e.Message);
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Returns true without doing anything; launchInvitation does not call it.
	/// </summary>
	static bool invitationForIOS(APPTYPE type, string text)
	{
		return true;
	}
}
