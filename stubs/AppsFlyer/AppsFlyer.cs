// Stand-in for the AppsFlyer plug-in (install attribution and event analytics): AppsFlyer. Nothing is sent: the settings and events are kept and logged.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	public static string devKey { get; private set; }
	public static string appId { get; private set; }
	public static string callbackObjectName { get; private set; }
	/// <summary>The events tracked so far: name and values.</summary>
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> events = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public static void setAppsFlyerKey(string key)
	{
		devKey = key;
	}

	public static void setAppID(string id)
	{
		appId = id;
	}

	public static void init(string key, string callbackObject)
	{
		devKey = key;
		callbackObjectName = callbackObject;
		Debug.Log("[AppsFlyer] init " + appId);
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
		Debug.Log("[AppsFlyer] " + eventName);
	}
}
