/*
 * Runs the protect event screen in three stages. OnStartScene shows the loading overlay and
 * requests the "protect/" protocol. OnReceiveProtocol parses the reply into eventData, fixes a UTC
 * deadline and queues the banner and background bundles. OnLoadAsset, hooked to the loader's
 * completion, hides the overlay, fills the textures and shows the start panel. Panels registered
 * in Awake are swapped through SetContent, which keeps maskPanel up until the shown panel reports
 * it has opened, while Update redraws the remaining-time label and LoadImage lets panels download
 * textures on this component's coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace ProtectEvent
{
    public class ProtectEvent : MonoBehaviour
    {
        [SerializeField]
        private AssetBundleLoader loader;
        [SerializeField]
        private ImageLoader imageLoader;
        [SerializeField]
        private List<ProtectEventPanel> panels = new List<ProtectEventPanel>();
        [SerializeField]
        private GameObject mainPanel; //background Image etc
        [SerializeField]
        private GameObject maskPanel; //封印/クローズボタン
        [SerializeField]
        private UITexture bgTextures;
        [SerializeField]
        private UITexture eventBanner;
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UILabel remainLabel;

        private EventDelegate.Callback onReload;

        /// <summary>
        /// The last panel handed to Show; SetContent compares against it to skip switching to the
        /// panel already shown.
        /// </summary>
        private ProtectEventPanel currentPanel;
        /// <summary>
        /// Banner bundle name, set only when the reply has no banner URL; OnLoadAsset reads it in
        /// that same case.
        /// </summary>
        private string assetName = string.Empty;

        private BonusData.Loaders loaders;
        /// <summary>
        /// First panel to show; stays at the enum default (TOP) unless OnStartScene is given a
        /// CONTENT.
        /// </summary>
        private ProtectEventPanel.CONTENT startContent;

        [HideInInspector]
        public ProtectEventData eventData;
        /// <summary>
        /// Absolute UTC deadline, so the countdown stays right however often frames run.
        /// </summary>
        private System.DateTime timeLimit;

        private void Awake()
        {
            // Init hides each panel and hands it this component, which the panel's eventData
            // property reads from.
            foreach (var panel in panels)
            {
                panel.Init(this);
            }
            mainPanel.gameObject.SetActive(false);
            maskPanel.gameObject.SetActive(false);

            //計算後読み込みだとロジック設計できないので先にロードしておく
            loaders = new BonusData.Loaders(loader);
        }

        public void OnStartScene(object param)
        {
            // Any other param type leaves startContent as it was.
            if (param is ProtectEventPanel.CONTENT)
            {
                startContent = (ProtectEventPanel.CONTENT)param;
            }

            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "protect/";
            service.onRecieveResponse += OnReceiveProtocol;

            // The overlay is shown here and only hidden in OnLoadAsset, so it covers both the
            // request and the bundle download.
            service.isLoading = false;
            MonoSingleton<SceneManager>.instance.ShowLoading(true);
            ProtocolManager.Request(service);
        }

        /// <summary>
        /// プロテクト情報
        /// </summary>
        /// <param name="service"></param>
        private void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
        {
            loader.Clear();

            eventData = new ProtectEventData(service.responseObject.param, loaders);

            System.DateTime now = System.DateTime.UtcNow;
            // The reply gives seconds left; e.g. remain 90 puts the deadline 90 s after the reply
            // is handled.
            timeLimit = now.AddSeconds(eventData.remain);         

            // The banner comes from a bundle only when no URL is given. With collaboid 0 and
            // numbering 3 the name is "event/banner/protect/3"; with collaboid 5 it is
            // "collabo/5/banner/protect/3". The first format simply ignores argument {0}.
            if (string.IsNullOrEmpty(eventData.bannerImgUrl))
            {
                string basePath = "event/banner/protect/{1}";
                if (eventData.collaboid > 0)
                {
                    basePath = "collabo/{0}/banner/protect/{1}";
                }

                assetName = string.Format(basePath, eventData.collaboid, eventData.numbering);
                loader.Add(assetName);
            }
            loader.Add("quest/evbg/1");

            // OnLoadAsset runs once the queued bundles finish loading.
            loader.onLoad.Add(new EventDelegate(OnLoadAsset));
            loader.Load();
        }

        public void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading();

            mainPanel.gameObject.SetActive(true);
            bgTextures.mainTexture = loader.LoadObject("quest/evbg/1", "bg") as Texture2D;

            // "reload" forces the start panel to run Show even if it is already currentPanel.
            SetContent(null, startContent, "reload");

            if (!string.IsNullOrEmpty(eventData.bannerImgUrl))
            {
                imageLoader.LoadTexture(eventBanner, eventData.bannerImgUrl, true);
            }
            else
            {
                // The texture inside the banner bundle is named after numbering, e.g. "3.png".
                eventBanner.mainTexture = loader.LoadObject(assetName, string.Format("{0}.png", eventData.numbering)) as Texture2D;
            }

            // Fills the label at once instead of waiting for the next frame.
            Update();
        }

        void Update()
        {
            // The cast truncates fractions, so 59.9 s left displays as 59.
            UpdateRemainTimeLabel((int)(this.timeLimit - System.DateTime.UtcNow).TotalSeconds);
        }

        /// <summary>
        /// Last second drawn; a repeated value returns early, so the label is formatted at most
        /// once per second.
        /// </summary>
        int beforeSecond = 0;
        void UpdateRemainTimeLabel(int second)
        {
            // Past the deadline the label shows zero seconds.
            if (second < 0) { second = 0; }
            if (beforeSecond == second) { return; }
            beforeSecond = second;
            string key = string.Empty;
            // The largest unit that fits is used, with integer division: 59 gives 59 seconds, 5400
            // gives 1 hour, 90000 gives 1 day.
            if (second < 60)
            {
                key = Localization.Format("CMN_REMAIN_SECONDS_FORMAT", second);
            }
            else if (second < 3600)
            {
                key = Localization.Format("CMN_REMAIN_MINUTES_FORMAT", second / 60);
            }
            else if (second < 86400)
            {
                key = Localization.Format("CMN_REMAIN_HOURS_FORMAT", second / 3600);
            }
            else
            {
                key = Localization.Format("CMN_REMAIN_DAYS_FORMAT", second / 86400);
            }
            // Several seconds map to the same text, e.g. 130 and 125 both give 2 minutes, so the
            // label is only written when it changes.
            if (remainLabel.text != key)
            {
                remainLabel.text = key;
            }
        }

        /// <summary>
        /// Returns the first panel whose content matches, or null, which makes SetContent do
        /// nothing.
        /// </summary>
        private ProtectEventPanel GetPanel(ProtectEventPanel.CONTENT cont)
        {
            foreach (ProtectEventPanel pnl in panels)
            {
                if (pnl.content == cont) { return pnl; }
            }
            return null;
        }
        public void SetContent(ProtectEventPanel curr, ProtectEventPanel.CONTENT next, object param)
        {
            SetContent(curr, GetPanel(next), param);
        }

        public void SetContent(ProtectEventPanel curr, ProtectEventPanel next, object param)
        {
            if (next == null) { return; }
            // A panel is only reshown when it differs from currentPanel or param is the string
            // "reload"; currentPanel moves at once, before the open callback fires.
            if (currentPanel != next
            || (!string.IsNullOrEmpty(param as string) && param.ToString() == "reload")
            )
            {
                // Blocks input until OnAnimationFinished, which the panel invokes as its open
                // callback.
                maskPanel.gameObject.SetActive(true);
                next.Show(curr, OnAnimationFinished, param);
                titleLabel.text = next.title;
                currentPanel = next;
            }
        }

        public void OnPressQuest()
        {
            EventQuestBootParam param = new EventQuestBootParam();
            param.isSpecialQuest = false;
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, param);
        }

        public void OnPressHistory()
        {
            // The history scene receives the event id as its parameter.
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.ProtectHistory, eventData.evid);
        }

        public void OnPressTarget()
        {
            if (this.eventData.announceTarget != null)
            {
                // The target page gets a localized title; the detail page below passes none, so
                // the web view keeps its own title.
                this.showAnnounce(this.eventData.announceTarget, Localization.Get("EPROTECT_TARGET"));
            }
        }

        public void OnPressDetail()
        {
            if (this.eventData.announceDetail != null)
            {
                this.showAnnounce(this.eventData.announceDetail);
            }
        }

        /// <summary>
        /// Only WEBVIEW topics do anything. With browser set, the filtered id opens in the system
        /// browser; otherwise the id is passed as the URL of an in-app web view scene.
        /// </summary>
        private void showAnnounce(AnnounceData.Topic topic, string announceTitle = "")
        {
            switch (topic.type)
            {
                case AnnounceData.TYPE.WEBVIEW:
                    if (topic.browser)
                        Application.OpenURL(CommonURL.Filter(topic.id));
                    else
                    {
                        AnnounceWebView.BootParam boot = new AnnounceWebView.BootParam();
                        boot.url = topic.id;
                        if (!string.IsNullOrEmpty(announceTitle)) boot.specifiedTitle = announceTitle;
                        MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, boot);
                    }
                    break;
                default:break;
            }
        }

        private void OnAnimationFinished(ProtectEventPanel panel)
        {
            maskPanel.gameObject.SetActive(false);
        }
        internal delegate void LoadImageCallback(Texture2D tex); 
        /// <summary>
        /// Panels call this to fetch an image; the coroutine runs on this component.
        /// </summary>
        internal void LoadImage(string url, LoadImageCallback onLoad)
        {
            StartCoroutine(this.DownloadImage(url, onLoad));
        }

        private IEnumerator DownloadImage(string url, LoadImageCallback onLoad)
        {
            Texture2D tex = null;
            // The relative url is filtered and appended to the protocol domain.
            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(string.Format("{0}{1}", MonoSingleton<ProtocolManager>.instance.GetDomain(), CommonURL.Filter(url))))
            {
                yield return www.SendWebRequest();

                // On failure tex stays null and the callback still runs, receiving null.
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.LogError("www Error:" + www.error);
                }
                else
                {
                    tex = ImageLoader.GetTexture2DFromBytes(www.downloadHandler.data);
                }
            }
            // The request is disposed before the callback; only the built texture is passed on.
            if (onLoad != null)
            {
                onLoad(tex);
            }
        }

        public void OnBackKey()
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
        }

    }
}
