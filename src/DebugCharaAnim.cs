/*
 * Runs the serialized onChange delegates whenever OnChange is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugCharaAnim : MonoBehaviour {
	[SerializeField]
	private List<EventDelegate> onChange = new List<EventDelegate>();

	public void OnChange()
	{
		EventDelegate.Execute(this.onChange);
	}
}
