using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A raw file fetched by TextLoader (a Spine atlas, json, scale or png), kept as bytes.
/// </summary>
public class TextAssetEx
{
	public string name;
	public byte[] bytes;

	public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

	public TextAssetEx(string name, byte[] bytes)
	{
		this.name = name;
		this.bytes = bytes ?? new byte[0];
	}
}

/// <summary>
/// Fetches loose files (not asset bundles) from the image domain, e.g. "web/spine/NAME/" plus
/// each file name, one after another; onLoad runs once all have answered. A file that failed
/// is missing: LoadObject gives null for it.
/// </summary>
public class TextLoader : MonoBehaviour
{
	public List<EventDelegate> onLoad = new List<EventDelegate>();

	private Dictionary<string, TextAssetEx> files = new Dictionary<string, TextAssetEx>();

	public Coroutine LoadTextFiles(string path, List<string> names)
	{
		files.Clear();
		return StartCoroutine(CoLoad(path, new List<string>(names)));
	}

	private IEnumerator CoLoad(string path, List<string> names)
	{
		foreach (string file in names)
		{
			if (string.IsNullOrEmpty(file) || files.ContainsKey(file)) { continue; }
			using (UnityWebRequest www = UnityWebRequest.Get(CommonURL.Filter(MonoSingleton<SystemSetting>.instance.imgDomain + path + file)))
			{
				yield return www.SendWebRequest();
				if (!www.isNetworkError && !www.isHttpError)
				{
					files[file] = new TextAssetEx(file, www.downloadHandler.data);
				}
			}
		}
		EventDelegate.Execute(onLoad);
	}

	public TextAssetEx LoadObject(string name)
	{
		TextAssetEx asset;
		return (name != null && files.TryGetValue(name, out asset)) ? asset : null;
	}
}
