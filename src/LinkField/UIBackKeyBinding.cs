using UnityEngine;

/// <summary>
/// Binds the device's back key to the object it sits on: while enabled, a back key press (OnBackKey) acts as a
/// tap on that object (OnClick).
/// </summary>
public class UIBackKeyBinding : MonoBehaviour
{
	public void OnBackKey()
	{
		if (enabled && gameObject.activeInHierarchy) gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
