using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// My Page's background: home/ "bg_setting" {bgid, collabo} names the background bundle, queued
/// on the loader and shown after the load; no bgid keeps the default background.
/// </summary>
public class MyPageBgObjeSetting : MonoBehaviour
{
	[SerializeField]
	private UITexture background;

	private AssetBundleLoader loader;
	private string assetName;

	internal void Init(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		this.loader = loader;
		assetName = null;
		object obj;
		if (data == null || !data.TryGetValue("bgid", out obj)) return;
		var collabo = data.TryGetValue("collabo", out var c) ? int.Parse(c.ToString()) : 0;
		assetName = Commons.AssetBundleNameUtility.GetBackGroundTexture(int.Parse(obj.ToString()), collabo);
		loader.Add(assetName);
	}

	internal void Show()
	{
		if (assetName != null) background.mainTexture = loader.LoadObject(assetName, "bg.png") as Texture2D;
	}
}
