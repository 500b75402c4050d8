/*
 * Shows an event banner on the attached UITexture, either from an asset bundle named by chapter
 * and area ids or from a URL through ImageLoader.
 */
using Commons;
using System;
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class EventQuestBannerPrefab : MonoBehaviour
{
	[HideInInspector, NonSerialized] UITexture texture = null;

	/// <summary>
	/// AssetBundleLoaderのAddAsset
	/// </summary>
	public static void AddAsset(AssetBundleLoader loader, int qcid, int qaid)
	{
		// Queues the bundle that the first Show overload expects to be loaded. For example, qcid 3
		// and qaid 7 reads asset 3_7 from quest/evbanner/3_7.
		loader.Add(string.Format("quest/evbanner/{0}_{1}", qcid, qaid));
	}


	/// <summary>
	/// バナー表示
	/// </summary>
	public void Show(AssetBundleLoader loader, int qcid, int qaid)
	{
		if(texture == null)
		{
			texture = GetComponent<UITexture>();
		}
		texture.mainTexture = loader.LoadObject(string.Format("quest/evbanner/{0}_{1}", qcid, qaid), string.Format("{0}_{1}", qcid, qaid)) as Texture2D;
		texture.MakePixelPerfect();
	}
	public void Show(ImageLoader imgLoader, string banner_url, bool resize = true)
	{
		if (texture == null)
		{
			texture = GetComponent<UITexture>();
		}
		imgLoader.LoadTexture(texture, banner_url, resize);
	}
	public void ClearImage()
	{
		texture.mainTexture = null;
	}
}
