using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Push notifications by type: a type is registered while its setting (PlayerPrefs, PUSHTYPE.KeyName)
/// is on; Cancel drops it.
/// </summary>
internal static class PushNotification
{
	private static HashSet<PUSHTYPE> registered = new HashSet<PUSHTYPE>();

	public static void UpdatePushConfig(PUSHTYPE type)
	{
		if (PlayerPrefs.GetInt(type.KeyName(), 1) != 0) registered.Add(type);
		else Cancel(type);
	}

	public static void Cancel(PUSHTYPE type)
	{
		registered.Remove(type);
	}
}
