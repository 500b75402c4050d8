using UnityEngine;

/// <summary>
/// Shows a dark-shop entrance banner with a looping Spine effect in two phases. Init stores its
/// inputs and queues the effect bundle, and OnLoadAsset builds both once the loader is done. An
/// empty banner URL keeps the entrance hidden and makes OnLoadAsset return early.
/// </summary>
public class MyPageShopDarknessEntrance : MonoBehaviour
{
  [SerializeField] private UITexture banner;
  [SerializeField] private SpineUtility effectSpine;
  private AssetBundleLoader loader;
  private ImageLoader imgLoader;
  private string bannerUrl;
  private int spineNo;
  private bool isInited;

  internal void Init(AssetBundleLoader loader, ImageLoader imgLoader, string bannerUrl, int spineNo)
  {
    this.gameObject.SetActive(false);
    this.loader = loader;
    this.imgLoader = imgLoader;
    this.bannerUrl = bannerUrl;
    this.spineNo = spineNo;
    if (string.IsNullOrEmpty(bannerUrl))
      return;
    // The bundle path comes from spineNo; for spineNo 3 it is "home_bg/shop_dr_ef/3". OnLoadAsset
    // uses the same path.
    loader.Add(string.Format("home_bg/shop_dr_ef/{0}", (object) spineNo));
    this.gameObject.SetActive(true);
    this.isInited = true;
  }

  internal void OnLoadAsset()
  {
    if (string.IsNullOrEmpty(this.bannerUrl))
      return;
    this.imgLoader.LoadTexture(this.banner, this.bannerUrl, true);
    SpineUtility.SpineAssetDirect data = new SpineUtility.SpineAssetDirect(string.Format("home_bg/shop_dr_ef/{0}", (object) this.spineNo), "motion");
    this.effectSpine.Create(SpineUtility.Load(data, this.loader), string.Empty, (string) null, -1);
    // Loops the "yamishop" animation on the effect.
    this.effectSpine.SetAnimation("yamishop", true);
  }

  internal void ReShow()
  {
    // Shows the entrance again only if Init found a banner URL.
    this.gameObject.SetActive(this.isInited);
  }

  public void OnClickGotoShop()
  {
    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShopDarkness, null);
  }
}
