/*
 * Runs the event item-box screen. On scene start it fetches the box's top info from the server,
 * loads the banner, background and cost-item icon bundles, then fills the labels and enables the
 * single and ten-draw buttons from the owned count and the entries left in the box. A draw goes
 * through the confirm popup, a purchase request, a second asset load and the result popup. Closing
 * the result popup reloads the screen assets using the top data from the purchase response.
 * topData holds the latest server state and is replaced by both responses. Update redraws the
 * countdown at most once per whole second.
 */
using Commons;
using EventGacha;
using ProtocolService;
using System.Collections.Generic;
using UnityEngine;

namespace EventGacha {
public class EventGacha : MonoBehaviour {
    /// <summary>
    /// One loader serves both the screen assets and the draw results, so each response handler
    /// clears it before queuing new work.
    /// </summary>
    [SerializeField] private AssetBundleLoader loader = null;
    [SerializeField] private GameObject mainPanel = null;
    [SerializeField] private GameObject maskPanel = null;
    [SerializeField] private UITexture bgTextures = null;
    [SerializeField] private UITexture titleTextures = null;
    [SerializeField] private UILabel remainLabel = null;    
    [SerializeField] private UILabel nameLabel = null;
    [SerializeField] private UILabel numLabel = null;
    [SerializeField] private UILabel price1Label = null;
    [SerializeField] private UILabel price10Label = null;
    [SerializeField] private UILabel ownedLabel = null;
    [SerializeField] private List<UITexture> icons = new List<UITexture>();
    [SerializeField] private LongTap gacha1 = null;
    [SerializeField] private LongTap gacha10 = null;
    [SerializeField] private UILabel resetableLabel = null;
    [SerializeField] private EventGachaDetail detailPopup = null;
    [SerializeField] private EventGachaPurchaseConfirm confirmPopup = null;
    [SerializeField] private EventGachaResult resultPopup = null;
    [SerializeField] private LongTap questButton = null;
    [SerializeField] private LongTap enemyButton = null;
    [SerializeField] private UIGrid buttonGrid = null;

    EventDelegate.Callback onReload = null;
    string eventID = string.Empty;
    /// <summary>
    /// Last whole second of realtimeSinceStartup that Update handled; setting it to 0 makes the
    /// next Update redraw even within the same second.
    /// </summary>
    long lastUpdate = 0;
    /// <summary>
    /// Whole-second realtime taken when Reload ran; the countdown subtracts it, so time spent
    /// loading counts against remainTime.
    /// </summary>
    long startTime = 0;
    /// <summary>
    /// Seconds left as the server reported them in the latest top info.
    /// </summary>
    long remainTime = 0;
    /// <summary>
    /// Cost-item icon, loaded once per Reload and handed both to every icon on the screen and to
    /// the purchase confirm popup.
    /// </summary>
    Texture2D iconTex = null;
    /// <summary>
    /// Created on first entry and then reused; it wraps the same loader that the screen uses.
    /// </summary>
    BonusData.Loaders loaders = null;

    [HideInInspector] public TopData topData = null;
    ExecuteData executeData = null;

    /// <summary>
    /// Both panels start hidden; OnLoadAsset shows the main panel once the first assets arrive.
    /// </summary>
    void Awake() {
        mainPanel.gameObject.SetActive(false);
        maskPanel.gameObject.SetActive(false);
    }

    public void OnStartScene(object param) {
        if (loaders == null) {
            loaders = new BonusData.Loaders(loader);
        }
        // A scene parameter that is not a string, or is empty, falls back to the fixed id "107".
        eventID = param as string;
        if (string.IsNullOrEmpty(eventID)) {
            eventID = "107";
        }
        SendRequest();
    }

    /// <summary>
    /// Fetches the box top info; the detail popup's close callback also calls this after a reset.
    /// The connect loading shown here is hidden in OnLoadAsset.
    /// </summary>
    void SendRequest() {
        DefaultService _reqTop = new DefaultService();
        _reqTop.url = "event/itembox/";
        _reqTop.request.param.Add("evid", eventID);        
        _reqTop.onRecieveResponse += OnReceiveProtocol;
        // The service's own loading flag is off because the scene-level connect indicator is shown
        // on the next line.
        _reqTop.isLoading = false;
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        ProtocolManager.Request(_reqTop);
    }

    void OnReceiveProtocol(ProtocolServiceBase service) {
        loader.Clear();
        EventGachaTop data = new EventGachaTop(service.responseObject.param);
        topData = data.top_info;

        Reload();
    }

    /// <summary>
    /// Restarts the countdown base and queues the three screen bundles. EventDelegate.Set replaces
    /// the single onLoad handler, which undoes the result handler set by the purchase path.
    /// </summary>
    void Reload() {
        startTime = (long)Time.realtimeSinceStartup;
        loader.Add("dranonex/bg/1");
        loader.Add("item_illust/" + topData.itemid.ToString());
        loader.Add(AssetBundleNameUtility.GetEventLargeBanner(topData.evid, 0));
        EventDelegate.Set(loader.onLoad, OnLoadAsset);
        loader.Load(true);
    }

    public void OnLoadAsset() {
        MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
        mainPanel.gameObject.SetActive(true);
        // Both the bundle path and the asset name are derived from the event id, so a banner must
        // exist for every evid the server returns.
        titleTextures.mainTexture = loader.LoadObject(AssetBundleNameUtility.GetEventLargeBanner(topData.evid, 0), topData.evid.ToString()) as Texture2D;
        titleTextures.MakePixelPerfect();
        bgTextures.mainTexture = loader.LoadObject("dranonex/bg/1", "tex") as Texture2D;
        iconTex = loader.LoadObject("item_illust/" + topData.itemid.ToString(), "S") as Texture2D;
        foreach (var icon in icons) {
            icon.mainTexture = iconTex;
        }

        nameLabel.text = topData.boxname;
        numLabel.text = string.Format("{0}/{1}", topData.remain_count, topData.total_count);
        price1Label.text = topData.num.ToString() + Localization.Get("EVGACHA_UNIT");
        price10Label.text = topData.ten_num.ToString() + Localization.Get("EVGACHA_UNIT");
        ownedLabel.text = topData.owned.ToString();
        // Example: owned 25, num 10, ten_num 100, remain_count 50 enables the single draw and
        // disables the ten draw; remain_count 5 would disable the ten draw even with enough items
        // owned.
        if(topData.owned >= topData.num && topData.remain_count >= 1) {
            gacha1.isEnabled = true;
        } else {
            gacha1.isEnabled = false;
        }
        if (topData.owned >= topData.ten_num && topData.remain_count >= 10) {
            gacha10.isEnabled = true;
        } else {
            gacha10.isEnabled = false;
        }
        resetableLabel.text = topData.reset_info;
        // Hiding the enemy button and then calling Reposition closes the gap it leaves in the
        // button grid.
        enemyButton.gameObject.SetActive(topData.is_share);
        buttonGrid.Reposition();

        // lastUpdate is reset to 0 so that the direct Update call below is not skipped by the
        // once-per-second guard.
        remainTime = topData.remain_sec;
        lastUpdate = 0;
        Update();
    }

    private void Update() {
        long realtime = (long)Time.realtimeSinceStartup;
        // Skips frames that fall within the same whole second, so the label text is rebuilt at
        // most once per second.
        if(lastUpdate == realtime) {
            return;
        }
        lastUpdate = realtime;
        // realtime now holds the elapsed seconds since Reload.
        realtime -= startTime;
        if(realtime < remainTime) {
            // Only the largest non-zero unit is shown. Example: remainTime 100000 at elapsed 0
            // gives 1 day 3 h 46 m 40 s, so the days format shows 1; with 59 s left the seconds
            // branch shows 59.
            System.TimeSpan t = System.TimeSpan.FromSeconds(remainTime - realtime);
            if (t.Days > 0) {
                remainLabel.text = Localization.Format("CMN_REMAIN_DAYS_FORMAT", t.Days);
            } else if(t.Hours > 0) {
                remainLabel.text = Localization.Format("CMN_REMAIN_HOURS_FORMAT", t.Hours);
            } else if (t.Minutes > 0) {
                remainLabel.text = Localization.Format("CMN_REMAIN_MINUTES_FORMAT", t.Minutes);
            } else {
                remainLabel.text = Localization.Format("CMN_REMAIN_SECONDS_FORMAT", t.Seconds);
            }
        } else {
            // Reached once elapsed time equals or passes remainTime.
            remainLabel.text = Localization.Get("CMN_REMAIN_END");
        }
    }

    /// <summary>
    /// Dispatches on the pressed GameObject's name, so the button objects must be named exactly as
    /// these cases.
    /// </summary>
    public void OnPressButton(GameObject go) {
        switch (go.name) {
            case "1":
                string name = topData.item.name;
                int num = topData.num;
                int curOwned = topData.owned;
                // Preview of the balance after the draw. Example: owned 25 and num 10 give 15. The
                // button guard keeps this value from going below zero when pressed normally.
                int nextOwned = topData.owned - topData.num;
                confirmPopup.Show(ConfirmCallback1, name, num, curOwned, nextOwned, iconTex);
                break;

            case "10":
                string name10 = topData.item.name;
                int num10 = topData.ten_num;
                int curOwned10 = topData.owned;
                int nextOwned10 = topData.owned - topData.ten_num;
                confirmPopup.Show(ConfirmCallback10, name10, num10, curOwned10, nextOwned10, iconTex);
                break;

            case "detail":
                // Box number 0 makes the detail popup request without a count, and its close
                // callback refetches the top info because a reset changes the box.
                detailPopup.Show((object dummy) => {
                    SendRequest();
                }, eventID, 0);
                break;

            case "quest":
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuest, new EventQuestBootParam { isSpecialQuest = false });
                break;
             
            case "enemy":
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShareEvent, null);
                break;

            case "announce":
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, new AnnounceWebView.BootParam { url = topData.anUrl} );
                break;
                
            default:
                // Any unmatched name is only logged to the debug window.
                MonoSingleton<CommonDebugWindow>.instance.AddMessage(string.Format("OnPressButton:{0}", go.name));
                break;
        }
    }
    /// <summary>
    /// Only the answer "yes" sends a purchase; any other answer closes without a request.
    /// </summary>
    public void ConfirmCallback1(object param) {
        if(param.ToString() == "yes") {
            SendPurchaseRequest(topData.num);
        }
    }
    public void ConfirmCallback10(object param) {
        if(param.ToString() == "yes") {
            SendPurchaseRequest(topData.ten_num);
        }
    }
    /// <summary>
    /// Sends the cost of the chosen draw (num or ten_num) as the num parameter; the response goes
    /// to OnReceivePurchaseProtocol.
    /// </summary>
    void SendPurchaseRequest(int num) {
        DefaultService service = new DefaultService();
        service.url = "event/itembox/execute/";
        service.request.param.Add("evid", eventID);
        service.request.param.Add("num", num);
        service.onRecieveResponse += OnReceivePurchaseProtocol;
        service.isLoading = false;
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        ProtocolManager.Request(service);
    }
    void OnReceivePurchaseProtocol(ProtocolServiceBase service) {
        loader.Clear();
        // Won items are built with the shared loaders before Load runs, so their icons load
        // together with the results.
        executeData = new ExecuteData(service.responseObject.param, loaders);
        // topData takes the post-draw state, so the Reload after the result popup shows the
        // updated counts and owned amount.
        topData = executeData.top_info;
        
        // Redirects the loader to the result handler; Reload later sets it back to OnLoadAsset.
        EventDelegate.Set(loader.onLoad, OnLoadResultAsset);
        loader.Load(true);
    }

    void OnLoadResultAsset() {
        MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
        resultPopup.Show(OnResultCallback, executeData, loaders);
    }

    /// <summary>
    /// Reloads the screen from the topData already received with the purchase, with no new server
    /// request. The loading shown here is hidden when OnLoadAsset runs.
    /// </summary>
    void OnResultCallback(object param) {
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        Reload();
    }

    public void OnBackKey() {
        MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, null);
    }
}
}
