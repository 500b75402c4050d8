/*
 * Relays music and sound-effect requests with a sound ID to handlers on a static event shared by
 * every instance, using StrengthMixed.EventType tags.
 */
using UnityEngine;

public class StrengthMixedEffectEvent : MonoBehaviour {

	public delegate void SendEventDelegate(StrengthMixed.EventType e,int soundID = 0);
	
	private static SendEventDelegate sendEvent = null;

	public static event SendEventDelegate __sendEventDelegate {
		add{
			SendEventDelegate tmp;
			SendEventDelegate source = sendEvent;

			do{
				tmp = source;
				source = System.Threading.Interlocked.CompareExchange<SendEventDelegate>(ref sendEvent,tmp + value,source);

			}while(source != tmp);
		}

		remove{
			SendEventDelegate tmp;
			SendEventDelegate source = sendEvent;

			do{
				tmp = source;
				// Removal uses the same lock-free retry loop; removing a handler that was never
				// added leaves the chain unchanged.
				source = System.Threading.Interlocked.CompareExchange<SendEventDelegate>(ref sendEvent,tmp - value,source);

			}while(source != tmp);
		}

	}

	public void PlayBGM(int soundID){
		// With no subscribers, the request does nothing.
		if(null != StrengthMixedEffectEvent.sendEvent){
			StrengthMixedEffectEvent.sendEvent(StrengthMixed.EventType.PlayBGM,soundID);
		}
	}

	public void PlaySE(int soundID){
		if(null != StrengthMixedEffectEvent.sendEvent){
			StrengthMixedEffectEvent.sendEvent(StrengthMixed.EventType.PlaySE,soundID);
		}
	}

}
