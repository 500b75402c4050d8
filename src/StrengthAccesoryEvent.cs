/*
 * Forwards background-music and sound-effect requests, each with a sound ID, from any instance to
 * the handlers registered on one static event, tagged with StrengthAccesory.EventType values.
 * Requests made while no handler is registered are dropped.
 */
using UnityEngine;

public class StrengthAccesoryEvent : MonoBehaviour {

	public delegate void SendEventDelegate(StrengthAccesory.EventType e,int soundID = 0);
	
	private static SendEventDelegate sendEvent = null;

	public static event SendEventDelegate __sendEventDelegate {
		add{
			SendEventDelegate tmp;
			SendEventDelegate source = sendEvent;

			do{
				tmp = source;
				// Retries until the field still held the snapshot at swap time, so a concurrent
				// add or remove is not overwritten.
				source = System.Threading.Interlocked.CompareExchange<SendEventDelegate>(ref sendEvent,tmp + value,source);

			}while(source != tmp);
		}

		remove{
			SendEventDelegate tmp;
			SendEventDelegate source = sendEvent;

			do{
				tmp = source;
				source = System.Threading.Interlocked.CompareExchange<SendEventDelegate>(ref sendEvent,tmp - value,source);

			}while(source != tmp);
		}

	}

	public void PlayBGM(int soundID){
		if(null != StrengthAccesoryEvent.sendEvent){
			StrengthAccesoryEvent.sendEvent(StrengthAccesory.EventType.PlayBGM,soundID);
		}
	}

	public void PlaySE(int soundID){
		if(null != StrengthAccesoryEvent.sendEvent){
			StrengthAccesoryEvent.sendEvent(StrengthAccesory.EventType.PlaySE,soundID);
		}
	}

}
