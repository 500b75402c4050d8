using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A download of an asset bundle by name and version. A name already fetched at that version counts
/// as cached (IsVersionCached) until CleanCache.
/// </summary>
public class WWWEx : IDisposable
{
	/// <summary>Whether the extended (larger) cache is in use; set from the player's setting at login.</summary>
	public static bool isUseExtraCache;

	private static Dictionary<string, string> cachedVersions = new Dictionary<string, string>();

	private WWW www;
	private string name;
	private string version;

	public WWWEx(string url, string name, string version)
	{
		this.www = new WWW(url);
		this.name = name;
		this.version = version;
	}

	public static WWWEx LoadFromCacheOrDownload(string url, string name, int version)
	{
		return new WWWEx(url, name, version.ToString());
	}

	public bool isDone { get { return www.isDone; } }
	public string error { get { return www.error; } }
	public string url { get { return www.url; } }
	public float progress { get { return www.progress; } }

	/// <summary>The bundle once downloaded; its name is then cached at this version.</summary>
	public AssetBundle assetBundle
	{
		get
		{
			var bundle = www.assetBundle;
			if (bundle != null) cachedVersions[name] = version;
			return bundle;
		}
	}

	public static bool IsVersionCached(string name, string version)
	{
		string v;
		return cachedVersions.TryGetValue(name, out v) && v == version;
	}

	public static void CleanCache()
	{
		cachedVersions.Clear();
		Caching.ClearCache();
	}

	public void Dispose()
	{
		www.Dispose();
	}
}

/// <summary>A download that failed: the url and the error text.</summary>
public class WWWExErrorException : Exception
{
	public string url;
	public string error;

	public WWWExErrorException(string url, string error) : base(url + ": " + error)
	{
		this.url = url;
		this.error = error;
	}
}
