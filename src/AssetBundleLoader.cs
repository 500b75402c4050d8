using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of asset bundles a screen needs: Add the names, Load them through the AssetBundleManager
/// (onLoad runs when all are there), then LoadObject picks an object out of a loaded bundle.
/// </summary>
public class AssetBundleLoader : MonoBehaviour
{
	public List<string> assetNames = new List<string>();
	public List<EventDelegate> onLoad = new List<EventDelegate>();

	private Dictionary<string, float> progress = new Dictionary<string, float>();

	public void Add(string name)
	{
		if (!string.IsNullOrEmpty(name) && !assetNames.Contains(name)) assetNames.Add(name);
	}

	public void Add(List<string> names)
	{
		foreach (var name in names) Add(name);
	}

	/// <summary>
	/// True when the bundle is already loaded (someone else's); otherwise it is added to this list
	/// and false is returned.
	/// </summary>
	public bool CheckLoadedAndAdd(string name)
	{
		if (MonoSingleton<AssetBundleManager>.instance.IsLoadedAssetBundle(name)) return true;
		Add(name);
		return false;
	}

	/// <summary>Releases every listed bundle and removes the loader.</summary>
	public void Destory()
	{
		Unload();
		Destroy(this);
	}

	/// <summary>Loads the listed bundles; with isAutoUnload they go when their scene is removed.</summary>
	public Coroutine Load(bool isAutoUnload = true)
	{
		return MonoSingleton<AssetBundleManager>.instance.Load(this, isAutoUnload);
	}

	/// <summary>The object of that name in the loaded bundle, or null.</summary>
	public Object LoadObject(string assetName, string objectName)
	{
		var bundle = MonoSingleton<AssetBundleManager>.instance.GetAssetBundle(assetName);
		return bundle == null ? null : bundle.LoadAsset(objectName);
	}

	/// <summary>Releases one bundle and drops it from the list.</summary>
	public void Unload(string name)
	{
		MonoSingleton<AssetBundleManager>.instance.UnloadAssets(name);
		assetNames.Remove(name);
		progress.Remove(name);
	}

	/// <summary>Releases every listed bundle.</summary>
	public void Unload()
	{
		foreach (var name in assetNames.ToArray()) Unload(name);
	}

	/// <summary>Empties the list (the bundles stay loaded for whoever else uses them).</summary>
	public void Clear()
	{
		assetNames.Clear();
		progress.Clear();
	}

	/// <summary>Progress of one bundle's download (0..1), as the manager reports it.</summary>
	public void OnProgress(string name, float value)
	{
		progress[name] = value;
	}
}
