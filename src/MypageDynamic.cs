/*
 * Builds the dynamic notice banner list in two phases. First, AddAsset turns each server entry
 * into a Data, whose constructor registers its banner bundle with the loader. After loading,
 * OnLoadAsset creates one prefab child per entry, initialises it with its texture and repositions
 * the table. Tapping a banner opens its announce URL in a web view if it has one, and otherwise
 * changes to the dynamic notice scene with its collabo and notice ids.
 */
using static Announce.DynamicNotice;
using MypageData;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class MyPageDynamicNoticeBanner : MonoBehaviour
{
	[SerializeField]
	private UITexture banner;

	private MyPageDynamicNoticeBanner.Data data;

	internal void Init(AssetBundleLoader loader, MyPageDynamicNoticeBanner.Data data)
	{
		this.data = data;
		// The texture inside the bundle is named after the notice id, so id 12 loads 12.png.
		this.banner.mainTexture = (loader.LoadObject(data.GetAssetName(), string.Format("{0}.png", data.dynamicNoticeId)) as Texture2D);
		this.banner.MakePixelPerfect();
	}

	public void OnTapThis()
	{
		if (!string.IsNullOrEmpty(this.data.announceUrl))
		{
			SceneManager instance = MonoSingleton<SceneManager>.instance;
			SceneId id = SceneId.AnnounceWebView;
			AnnounceWebView.BootParam b = new AnnounceWebView.BootParam
			{
				url = this.data.announceUrl
			};
			instance.AddScene(id, b);
		}
		else
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.DynamicNotice, new BootParam(this.data.collaboId, this.data.dynamicNoticeId));
		}
	}

	internal class Data
	{
		internal readonly int dynamicNoticeId;

		internal readonly int collaboId;

		internal readonly string announceUrl = string.Empty;

		internal Data(AssetBundleLoader loader, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("url", out obj))
			{
				this.announceUrl = obj.ToString();
			}
			if (data.TryGetValue("dnid", out obj))
			{
				this.dynamicNoticeId = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("collabo", out obj))
			{
				this.collaboId = int.Parse(obj.ToString());
			}
			loader.Add(this.GetAssetName());
		}

		/// <summary>
		/// A positive collabo id selects the collabo path: collabo 3 with notice 12 gives
		/// collabo/3/notice/dynamic/banner/12, while notice 12 alone gives
		/// common/notice/dynamic/banner/12.
		/// </summary>
		internal string GetAssetName()
		{
			if (this.collaboId > 0)
			{
				return string.Format("collabo/{0}/notice/dynamic/banner/{1}", this.collaboId, this.dynamicNoticeId);
			}
			return string.Format("common/notice/dynamic/banner/{0}", this.dynamicNoticeId);
		}
	}
}
internal class MyPageDynamicNoticeBannerTable : MonoBehaviour
{
	[SerializeField]
	private UITable table;

	[SerializeField]
	private GameObject prefab;

	private bool isInited;

	private List<MyPageDynamicNoticeBanner.Data> bannerData = new List<MyPageDynamicNoticeBanner.Data>();

	internal void AddAsset(AssetBundleLoader loader, object[] data)
	{
		// Cleared first so a repeat call replaces the list rather than appending to it.
		this.bannerData.Clear();
		this.bannerData.AddRange(from o in data
		select new MyPageDynamicNoticeBanner.Data(loader, o as IDictionary<string, object>));
		this.isInited = true;
	}

	internal void OnLoadAsset(AssetBundleLoader loader)
	{
		// Without a prior AddAsset the table is left as it is and no children are created.
		if (!this.isInited)
		{
			return;
		}
		base.gameObject.SetActive(true);
		foreach (MyPageDynamicNoticeBanner.Data current in this.bannerData)
		{
			GameObject gameObject = NGUITools.AddChild(this.table.gameObject, this.prefab);
			MyPageDynamicNoticeBanner component = gameObject.GetComponent<MyPageDynamicNoticeBanner>();
			component.Init(loader, current);
		}
		this.table.Reposition();
	}
}
