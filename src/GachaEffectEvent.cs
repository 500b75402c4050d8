/*
 * Relays events from scene objects to every subscribed GachaEffect through one static event.
 * SendEvent passes a step notice with index 0, while PlayBGM and PlaySE wrap a sound ID in the
 * matching event type. Nothing happens when no GachaEffect is subscribed.
 */
using UnityEngine;

/// <summary>
/// ガチャ演出に受け渡すイベント用クラス
/// </summary>
public class GachaEffectEvent : MonoBehaviour {
	/// <summary>
	/// 更新用デリゲート
	/// こちらがgachaEffect側のReceiveEventを呼ぶ
	/// </summary>
	public delegate void SendEventDelegate (GachaEffect.EventType e, int index = 0);
	public static event SendEventDelegate __sendEventDelegate;

	/// <summary>
	/// シーン側より各イベント発火を伝えるメソッド
	/// Animatorから切り替え時に呼び出される形が好ましい
	/// </summary>
	public void SendEvent (GachaEffect.EventType e) {
        if (__sendEventDelegate != null) {
            __sendEventDelegate (e);
        }
    }

	/// <summary>
	/// 音再生機能
	/// </summary>
	public void PlayBGM(int soundID){
		if( __sendEventDelegate != null) {
			__sendEventDelegate ( GachaEffect.EventType.PlayBGM, soundID);
		}
	}
	public void PlaySE(int soundID){
		if( __sendEventDelegate != null) {
			__sendEventDelegate ( GachaEffect.EventType.PlaySE, soundID);
		}
	}
}
