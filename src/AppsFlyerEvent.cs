/*
 * Passes a purchase event (id, category, revenue) to the current Android activity's
 * sendPurchaseEvent method, and makes no call when there is no activity. Both Java handles are
 * disposed afterward.
 */
using UnityEngine;

public class AppsFlyerEvent
{

	/// <summary>
	/// 課金
	/// </summary>
	public static void SendPurchaseEvent(string id, string category, int revenue){

		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
				if( currentActivity != null) {
					currentActivity.Call("sendPurchaseEvent",id,category,revenue);
				}
			}
		}
	}
}
