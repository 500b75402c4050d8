/*
 * Builds the home-page sub header in two phases around one shared AssetBundleLoader. Init reads
 * the server data dictionary, fills the scrolling billboard, passes the protect, rookie and
 * dynamic-notice data to their child components, and chooses a source for each left-top banner,
 * queuing any needed asset bundles on the loader. OnLoadAsset, called once those bundles are
 * loaded, creates each chosen banner from leftBannerPrefab, sets its texture, attaches tap
 * handlers, and then repositions the tables. Banner state set by Init is kept in fields until
 * OnLoadAsset reads it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Commons;

namespace Home
{
  internal class MyPageSubHeader : MonoBehaviour
  {
    [SerializeField] private UITable mainTable;
    [SerializeField] private UITable rightTable;
    [SerializeField] private UITable leftTable;
    [SerializeField] private GameObject spacer;
    [SerializeField] private Billboard billbord;
    [SerializeField] private GameObject billBordBg;
    [SerializeField] private MypageProtectEventInfo protectEventInfo;
    [SerializeField] private MyPageRookieRanking rookieRankingMenu;
    [SerializeField] private MyPageDynamicNoticeBannerTable dnBannerTable;
    [SerializeField] private GameObject leftBannerPrefab;
    /// <summary>
    /// Cleared and refilled on each Init call, so messages from an earlier call are not kept.
    /// </summary>
    private List<Billboard.BillboardInfo> billbordInfo = new List<Billboard.BillboardInfo>();

    private UITexture battleShipBanner;
    private UITexture shopDarknessBanner;
    /// <summary>
    /// A banner comes from an asset bundle when both the bundle and object names are set, and
    /// otherwise from a downloaded image URL.
    /// </summary>
    private string darknessBannerAsset = string.Empty;
    private string darknessBannerAssetName = string.Empty;
    private string darknessBannerImgURL = string.Empty;
    private string battleshipBannerAsset = string.Empty;
    private string battleshipBannerAssetName = string.Empty;
    private string battleshipBannerImgURL = string.Empty;
    private IDictionary<string, object> protectEvInfo;
    /// <summary>
    /// These are attached only in OnLoadAsset when a banner is created, so they must be assigned
    /// before that call.
    /// </summary>
    internal EventDelegate onTapDarknessBanner;
    internal EventDelegate onTapBattleshipBanner;

    /// <summary>
    /// Set by Init when a usable banner source was found; OnLoadAsset creates a banner only when
    /// its flag is true.
    /// </summary>
    internal bool usingDarknessBanner { get; private set; }
    internal bool usingBattleshipBanner { get; private set; }

    internal void Init(AssetBundleLoader loader, IDictionary<string, object> data)
    {
      billbord.SetWidth(UIScaler.GetWidth(GetComponentInParent<UIRoot>()));
      billbordInfo.Clear();
      object obj;
      if (data.TryGetValue("home_notice_list", out obj))
        billbordInfo.AddRange((obj as object[]).Select(o => new Billboard.BillboardInfo(o as IDictionary<string, object>)));
      // With no notices, the background and spacer are hidden as well, so the header takes no room
      // for an empty billboard.
      if (billbordInfo.Count > 0)
      {
        billBordBg.SetActive(true);
        spacer.SetActive(true);
        billbord.SetMessages(billbordInfo);
      }
      else
      {
        billBordBg.SetActive(false);
        spacer.SetActive(false);
      }
      if (data.TryGetValue("protect", out obj))
      {
        // Stored because OnLoadAsset passes it again to protectEventInfo.Init once the assets
        // queued here are loaded.
        protectEvInfo = obj as IDictionary<string, object>;
        protectEventInfo.AddAsset(loader, protectEvInfo);
      }
      if (data.TryGetValue("rookie_info", out obj))
      {
        rookieRankingMenu.Init(obj as IDictionary<string, object>);
        rookieRankingMenu.gameObject.SetActive(true);
      }
      else
        rookieRankingMenu.gameObject.SetActive(false);
      if (data.TryGetValue("dn_banners", out obj))
      {
        dnBannerTable.gameObject.SetActive(true);
        dnBannerTable.AddAsset(loader, obj as object[]);
      }
      else
        dnBannerTable.gameObject.SetActive(false);
      // The image URL key is read only when the asset key is absent. If the asset key exists but
      // its name key is missing or empty, the flag stays false and the banner is not shown, even
      // if a URL is also present.
      usingBattleshipBanner = false;
      if (data.TryGetValue("bs_leftop_banner_asset", out obj))
      {
        battleshipBannerAsset = obj.ToString();
        if (data.TryGetValue("bs_leftop_banner_asset_name", out obj))
        {
          battleshipBannerAssetName = obj.ToString();
          if (!string.IsNullOrEmpty(battleshipBannerAssetName))
          {
            // Only the bundle is queued here; the texture object is taken from it in OnLoadAsset.
            loader.Add(battleshipBannerAsset);
            usingBattleshipBanner = true;
          }
        }
      }
      else
      {
        if (data.TryGetValue("bs_leftop_banner_imgurl", out obj))
        {
          battleshipBannerImgURL = obj.ToString();
          usingBattleshipBanner = true;
        }
      }
      usingDarknessBanner = false;
      if (data.TryGetValue("yami_leftop_banner_asset", out obj))
      {
        darknessBannerAsset = obj.ToString();
        if (data.TryGetValue("yami_leftop_banner_asset_name", out obj))
        {
          darknessBannerAssetName = obj.ToString();
          if (!string.IsNullOrEmpty(darknessBannerAssetName))
          {
            loader.Add(darknessBannerAsset);
            usingDarknessBanner = true;
          }
        }
      }
      else
      {
        if (data.TryGetValue("yami_leftop_banner_imgurl", out obj))
        {
          darknessBannerImgURL = obj.ToString();
          usingDarknessBanner = true;
        }
      }
    }

    internal void OnLoadAsset(AssetBundleLoader loader, ImageLoader imgLoader)
    {
      // Must run after the loader has finished, since it reads bundles queued by Init.
      protectEventInfo.Init(loader, protectEvInfo);
      dnBannerTable.OnLoadAsset(loader);
      if (usingBattleshipBanner)
      {
        // Each enabled banner becomes a separate prefab instance under leftTable.
        GameObject go = NGUITools.AddChild(leftTable.gameObject, leftBannerPrefab);
        battleShipBanner = go.GetComponent<UITexture>();
        if (onTapBattleshipBanner != null)
          go.GetComponent<LongTap>().onTap.Add(onTapBattleshipBanner);
        // The bundle source wins when both names are set; otherwise the image URL is used if
        // present.
        if (!string.IsNullOrEmpty(battleshipBannerAsset) && !string.IsNullOrEmpty(battleshipBannerAssetName))
          battleShipBanner.mainTexture = loader.LoadObject(battleshipBannerAsset, battleshipBannerAssetName) as Texture2D;
        else
        {
          if (!string.IsNullOrEmpty(battleshipBannerImgURL))
            imgLoader.LoadTexture(battleShipBanner, battleshipBannerImgURL, true);
        }
        battleShipBanner.MakePixelPerfect();
      }
      if (usingDarknessBanner)
      {
        GameObject go = NGUITools.AddChild(leftTable.gameObject, leftBannerPrefab);
        shopDarknessBanner = go.GetComponent<UITexture>();
        if (onTapDarknessBanner != null)
          go.GetComponent<LongTap>().onTap.Add(onTapDarknessBanner);
        if (!string.IsNullOrEmpty(darknessBannerAsset) && !string.IsNullOrEmpty(darknessBannerAssetName))
          shopDarknessBanner.mainTexture = loader.LoadObject(darknessBannerAsset, darknessBannerAssetName) as Texture2D;
        else
        {
          if (!string.IsNullOrEmpty(darknessBannerImgURL))
            imgLoader.LoadTexture(shopDarknessBanner, darknessBannerImgURL, true);
        }
        shopDarknessBanner.MakePixelPerfect();
      }
      // The side tables are laid out before mainTable, after the new banners have been added as
      // children.
      rightTable.Reposition();
      leftTable.Reposition();
      mainTable.Reposition();
    }

    internal void HideDarknessBanner()
    {
      // shopDarknessBanner is assigned only when OnLoadAsset ran with usingDarknessBanner true, so
      // call this only in that case.
      shopDarknessBanner.gameObject.SetActive(false);
    }
  }
}
