/*
 * Shows or hides the rate panel; Show ignores its dictionary argument.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaRate : MonoBehaviour
{
	public void Show(IDictionary<string, object> dic = null)
	{
		this.gameObject.SetActive(true);
	}

	public void OnClose()
	{
		this.gameObject.SetActive(false);
	}
}
