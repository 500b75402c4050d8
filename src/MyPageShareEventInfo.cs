/*
 * Shows a share-event entry on the home page from ShareEvent.ShareInfo, and opens the share-event
 * scene when pressed. Passing null data hides the entry and leaves inited unchanged.
 */
using UnityEngine;

public class MyPageShareEventInfo : MonoBehaviour
{
  [SerializeField] private ImageLoader imageLoader;
  [SerializeField] private UITexture shareEventBanner;
  [SerializeField] private UILabel shareEventCaution;
  [SerializeField] private NoticeNumPrefab shareEventBadge;
  /// <summary>
  /// Becomes true only after Init receives non-null data.
  /// </summary>
  private bool _inited;

  public bool inited
  {
    get
    {
      return this._inited;
    }
  }

  public void Init(AssetBundleLoader loader, ShareEvent.ShareInfo data)
  {
    if (data != null)
    {
      this.gameObject.SetActive(true);
      this.shareEventCaution.gameObject.SetActive(data.appear);
      this.shareEventCaution.text = data.notice;
      // A non-empty image URL is downloaded. Otherwise the small event banner is loaded from the
      // event's bundle, which must already be loaded by the loader.
      if (!string.IsNullOrEmpty(data.imgurl))
        this.imageLoader.LoadTexture(this.shareEventBanner, data.imgurl, true);
      else
      {
        this.shareEventBanner.mainTexture = loader.LoadObject(Commons.AssetBundleNameUtility.GetEventSmallBanner(data.evid, 0), data.evid.ToString()) as Texture2D;
        // Only the bundle path calls MakePixelPerfect here.
        this.shareEventBanner.MakePixelPerfect();
      }
      this.shareEventBadge.Init(data.count);
      this._inited = true;
    }
    else
      this.gameObject.SetActive(false);
  }

  public void OnPressShareEvent()
  {
    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShareEvent, null);
  }
}
