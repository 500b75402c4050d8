/*
 * Manages two optional left-top banners on the my page, named darkness and battleship here. init
 * reads each banner's source from a server dictionary, either an asset bundle plus asset name or
 * an image URL, records whether it is used, and shows or hides its area. showBanner later sets the
 * texture from the matching source, so the loader must hold the bundle by then. Taps are forwarded
 * to callbacks set through the write-only onTap properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MyPageLefttopBannerTable : MonoBehaviour
{
	/// <summary>
	/// Values start at 1 and are matched in the switches below; any other value is ignored.
	/// </summary>
	public enum ObjectKind
	{
		SPACER = 1,
		LARGE_SPACER,
		BANNER_AREA_DARKNESS,
		BANNER_AREA_BATTLESHIP
	}

	[SerializeField]
	private GameObject spacer;

	[SerializeField]
	private GameObject largeSpacer;

	[SerializeField]
	private GameObject darknessBannerArea;

	[SerializeField]
	private GameObject battleshipBannerArea;

	[SerializeField]
	private UITexture darknessBanner;

	[SerializeField]
	private UITexture battleshipBanner;

	private Action _onTapDarknessBanner;

	private Action _onTapBattleshipBanner;

	private bool _usingDarknessBanner;

	private bool _usingBattleshipBanner;

	[NonSerialized]
	public string darknessBannerAsset = string.Empty;

	[NonSerialized]
	public string darknessBannerAssetName = string.Empty;

	[NonSerialized]
	public string darknessBannerImgURL = string.Empty;

	[NonSerialized]
	public string battleshipBannerAsset = string.Empty;

	[NonSerialized]
	public string battleshipBannerAssetName = string.Empty;

	[NonSerialized]
	public string battleshipBannerImgURL = string.Empty;

	public Action onTapDarknessBanner
	{
		set
		{
			this._onTapDarknessBanner = value;
		}
	}

	public Action onTapBattleshipBanner
	{
		set
		{
			this._onTapBattleshipBanner = value;
		}
	}

	public bool usingDarknessBanner
	{
		get
		{
			return this._usingDarknessBanner;
		}
	}

	public bool usingBattleshipBanner
	{
		get
		{
			return this._usingBattleshipBanner;
		}
	}

	public void init(IDictionary<string, object> data)
	{
		// A null dictionary leaves all flags and areas as they were.
		if (data == null)
		{
			return;
		}
		this._usingDarknessBanner = false;
		object obj;
		// The bundle pair wins over the URL: if the asset key is present but its asset name is
		// not, the banner stays unused and the URL key is not checked.
		if (data.TryGetValue("yami_leftop_banner_asset", out obj))
		{
			this.darknessBannerAsset = obj.ToString();
			if (data.TryGetValue("yami_leftop_banner_asset_name", out obj))
			{
				this.darknessBannerAssetName = obj.ToString();
				this._usingDarknessBanner = true;
			}
		}
		else if (data.TryGetValue("yami_leftop_banner_imgurl", out obj))
		{
			this.darknessBannerImgURL = obj.ToString();
			this._usingDarknessBanner = true;
		}
		// Applied on every non-null call, so a banner missing from this data has its area hidden.
		this.controlVisibility(MyPageLefttopBannerTable.ObjectKind.BANNER_AREA_DARKNESS, this._usingDarknessBanner);
		this._usingBattleshipBanner = false;
		if (data.TryGetValue("bs_leftop_banner_asset", out obj))
		{
			this.battleshipBannerAsset = obj.ToString();
			if (data.TryGetValue("bs_leftop_banner_asset_name", out obj))
			{
				this.battleshipBannerAssetName = obj.ToString();
				this._usingBattleshipBanner = true;
			}
		}
		else if (data.TryGetValue("bs_leftop_banner_imgurl", out obj))
		{
			this.battleshipBannerImgURL = obj.ToString();
			this._usingBattleshipBanner = true;
		}
		this.controlVisibility(MyPageLefttopBannerTable.ObjectKind.BANNER_AREA_BATTLESHIP, this._usingBattleshipBanner);
	}

	/// <summary>
	/// Turns the GameObject for the given kind on or off; the spacers are toggled only here and
	/// never by init.
	/// </summary>
	public void controlVisibility(MyPageLefttopBannerTable.ObjectKind kind, bool will_be_active)
	{
		switch (kind)
		{
		case MyPageLefttopBannerTable.ObjectKind.SPACER:
			this.spacer.SetActive(will_be_active);
			break;
		case MyPageLefttopBannerTable.ObjectKind.LARGE_SPACER:
			this.largeSpacer.SetActive(will_be_active);
			break;
		case MyPageLefttopBannerTable.ObjectKind.BANNER_AREA_DARKNESS:
			this.darknessBannerArea.SetActive(will_be_active);
			break;
		case MyPageLefttopBannerTable.ObjectKind.BANNER_AREA_BATTLESHIP:
			this.battleshipBannerArea.SetActive(will_be_active);
			break;
		}
	}

	/// <summary>
	/// Loads from the bundle only when both bundle strings are non-empty, and otherwise from the
	/// URL through the image loader. Kinds other than the two banner areas do nothing, as does a
	/// banner with neither source.
	/// </summary>
	public void showBanner(MyPageLefttopBannerTable.ObjectKind kind, AssetBundleLoader loader, ImageLoader imgLoader)
	{
		switch (kind)
		{
		case MyPageLefttopBannerTable.ObjectKind.BANNER_AREA_DARKNESS:
			if (!string.IsNullOrEmpty(this.darknessBannerAsset) && !string.IsNullOrEmpty(this.darknessBannerAssetName))
			{
				// The as-cast yields null if the object is not a Texture2D, which leaves the
				// banner without a texture.
				this.darknessBanner.mainTexture = (loader.LoadObject(this.darknessBannerAsset, this.darknessBannerAssetName) as Texture2D);
			}
			else if (!string.IsNullOrEmpty(this.darknessBannerImgURL))
			{
				imgLoader.LoadTexture(this.darknessBanner, this.darknessBannerImgURL, true);
			}
			break;
		case MyPageLefttopBannerTable.ObjectKind.BANNER_AREA_BATTLESHIP:
			if (!string.IsNullOrEmpty(this.battleshipBannerAsset) && !string.IsNullOrEmpty(this.battleshipBannerAssetName))
			{
				this.battleshipBanner.mainTexture = (loader.LoadObject(this.battleshipBannerAsset, this.battleshipBannerAssetName) as Texture2D);
			}
			else if (!string.IsNullOrEmpty(this.battleshipBannerImgURL))
			{
				imgLoader.LoadTexture(this.battleshipBanner, this.battleshipBannerImgURL, true);
			}
			break;
		}
	}

	/// <summary>
	/// Runs the callback for the given banner if one has been set; the spacer kinds do nothing.
	/// </summary>
	public void onTapBanner(MyPageLefttopBannerTable.ObjectKind kind)
	{
		switch (kind)
		{
		case MyPageLefttopBannerTable.ObjectKind.BANNER_AREA_DARKNESS:
			if (this._onTapDarknessBanner != null)
			{
				this._onTapDarknessBanner();
			}
			break;
		case MyPageLefttopBannerTable.ObjectKind.BANNER_AREA_BATTLESHIP:
			if (this._onTapBattleshipBanner != null)
			{
				this._onTapBattleshipBanner();
			}
			break;
		}
	}
}
