// Stand-in for the SocialConnector plug-in (the platform's share sheet): SocialConnector.Share.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Each share is logged and kept in <see cref="shared"/> (text, url), as no share sheet opens here.</summary>
public static class SocialConnector
{
	public static readonly List<KeyValuePair<string, string>> shared = new List<KeyValuePair<string, string>>();

	public static void Share(string text, string url)
	{
		shared.Add(new KeyValuePair<string, string>(text, url));
		Debug.Log("[SocialConnector] share: " + text + " " + url);
	}
}
