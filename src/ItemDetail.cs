/*
 * Shows an item's illustration, name and description as a scene. For announce items it first asks
 * the server for a page link and opens a web view instead. OnStartScene queues the illustration
 * bundle and loads it either at once or after the announce request returns without a url.
 * OnLoadAsset then fills the view and reveals it.
 */
using UnityEngine;

public class ItemDetail : MonoBehaviour
{
    public delegate void OnClose();

    public class BootParam
    {
        public int mid;
        public bool isAnnounce;
        public string shop_id;

        public BootParam(int mid, bool isAnnounce = false, string shopid = "")
        {
            this.mid = mid;
            this.isAnnounce = isAnnounce;
            this.shop_id = shopid;
        }
    }

    [SerializeField] private AssetBundleLoader loader;
    [SerializeField] private GameObject main;
    [SerializeField] private UITexture itemIllust;
    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UILabel descLabel;

    private BootParam bootParam;

    private void Awake()
    {
        // The panel stays hidden until OnLoadAsset has filled it.
        this.main.gameObject.SetActive(false);
    }

    public void OnStartScene(object obj)
    {
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);

        this.bootParam = obj as BootParam;
        if (this.bootParam == null)
            this.bootParam = new BootParam(500001);

        this.loader.Clear();
        // The bundle key built here must match the one OnLoadAsset reads back.
        this.loader.Add("item_illust/" + this.bootParam.mid);

        if (this.bootParam.isAnnounce)
        {
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "item/announce/";
            service.requestObject.param.Add("mid", this.bootParam.mid);
            service.requestObject.param.Add("shop_id", this.bootParam.shop_id);

            service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
            {
                object tmp;
                // With a url, the item scene is swapped for the web view and loading ends; without
                // one, the flow continues to the illustration as in the non-announce case.
                if (response.responseObject.param.TryGetValue("url", out tmp))
                {
                    MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, new AnnounceWebView.BootParam { url = tmp.ToString() });
                    MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.ItemDetail);
                    MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
                }
                else
                {
                    this.loader.Load(true);
                }

            };
            service.isLoading = false;
            ProtocolManager.Request(service);

        }
        else
        {
            this.loader.Load(true);
        }

    }
    public void OnLoadAsset()
    {
        itemIllust.mainTexture = this.loader.LoadObject("item_illust/" + this.bootParam.mid, "N.png") as Texture2D;
        MasterData.Item data = MonoSingleton<DataManager>.instance.getItemData(this.bootParam.mid);
        // An unknown item id shows blank labels rather than failing.
        if (data != null)
        {
            nameLabel.text = data.name;
            descLabel.text = data.desc;
        }
        else
        {
            nameLabel.text = string.Empty;
            descLabel.text = string.Empty;
        }
        this.main.gameObject.SetActive(true);
        MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
    }

    public void OnClickCancel()
    {
        MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.ItemDetail);
    }
}
