/*
 * Runs the share event screen. OnStartScene shows the loading overlay and requests "share/";
 * OnReceiveProtocol parses the reply into eventData, records startTime and queues the background
 * bundle. OnLoadAsset fills the title banner, badge, background and campaign voice, picks the two-
 * or three-button layout and shows the start panel. SetContent swaps panels and syncs the tab
 * toggles by the panel's CONTENT ordinal, keeping maskPanel up until the panel opens, while Update
 * counts down from startTime on realtimeSinceStartup and LoadImage lets panels download textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace ShareEvent
{
    public class ShareEvent : MonoBehaviour
    {
        [SerializeField]
        private AssetBundleLoader loader;
        [SerializeField]
        private ImageLoader imageLoader;
        [SerializeField]
        private List<ShareEventPanel> panels = new List<ShareEventPanel>();
        /// <summary>
        /// Indexed by CONTENT ordinal; each tab object's name holds that ordinal for OnPressTab.
        /// </summary>
        [SerializeField]
        private List<UIToggle> tabs = new List<UIToggle>();
        [SerializeField]
        private GameObject mainPanel; //background Image etc
        [SerializeField]
        private GameObject maskPanel; //封印/クローズボタン
        [SerializeField]
        private UITexture bgTextures;
        [SerializeField]
        private UITexture titleTextures;
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private NoticeNumPrefab guildShareBadge;
        [SerializeField]
        private UILabel remainLabel;
        [SerializeField]
        private Commons.LongTap rankingBtn;
        [SerializeField]
        private Commons.LongTap questButton;
        /// <summary>
        /// Shown when a player outside a guild presses ranking; OnPressHint closes it.
        /// </summary>
        [SerializeField]
        private GameObject hintPanel;
        /// <summary>
        /// Only one of the two button layouts is active, chosen by is_boxgacha.
        /// </summary>
        [SerializeField]
        private GameObject button2Panel;
        [SerializeField]
        private GameObject button3Panel;

        private EventDelegate.Callback onReload;

        /// <summary>
        /// Last panel given to Show; SetContent skips switching to it unless asked to reload.
        /// </summary>
        private ShareEventPanel currentPanel;

        private BonusData.Loaders loaders;
        /// <summary>
        /// Stays at the enum default unless OnStartScene is given a CONTENT.
        /// </summary>
        private ShareEventPanel.CONTENT startContent;

        /// <summary>
        /// Countdown state: last whole second drawn, clock reading when the reply arrived, and
        /// seconds left at that moment.
        /// </summary>
        private long lastUpdate;
        private long startTime;
        private long remainTime;

        [HideInInspector]
        public ShareEventData eventData;

        private void Awake()
        {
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
            // Any other param type leaves startContent unchanged.
            if (param is ShareEventPanel.CONTENT)
            {
                startContent = (ShareEventPanel.CONTENT)param;
            }

            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "share/";
            service.onRecieveResponse += OnReceiveProtocol;

            // The overlay is hidden only in OnLoadAsset, covering the request and the bundle
            // download.
            service.isLoading = false;
            MonoSingleton<SceneManager>.instance.ShowLoading(true);
            ProtocolManager.Request(service);
        }

        /// <summary>
        /// 共有イベント情報
        /// </summary>
        /// <param name="service"></param>
        private void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
        {
            loader.Clear();

            eventData = new ShareEventData(service.responseObject.param, loaders);

            // Taken when the reply arrives, so time spent loading assets counts against the
            // deadline.
            startTime = (long)Time.realtimeSinceStartup;
            loader.Add("quest/evbg/1");

            loader.Load();
        }

        public void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading();

            mainPanel.gameObject.SetActive(true);
            // A banner URL is downloaded; otherwise the texture named by the event id, e.g. "123",
            // is read from the large-banner bundle for that id.
            if (!string.IsNullOrEmpty(eventData.info.imgurl))
            {
                imageLoader.LoadTexture(titleTextures, eventData.info.imgurl, true);
            }
            else
            {
                titleTextures.mainTexture = loader.LoadObject(Commons.AssetBundleNameUtility.GetEventLargeBanner(eventData.info.evid), eventData.info.evid.ToString()) as Texture2D;
            }

            // Resizes the widget to its texture's own size.
            titleTextures.MakePixelPerfect();
            guildShareBadge.Init(eventData.info.count);
            bgTextures.mainTexture = loader.LoadObject("quest/evbg/1", "bg") as Texture2D;
            // campaignVoice is optional and takes its assets from this loader.
            if (eventData.campaignVoice != null)
            {
                eventData.campaignVoice.OnLoadAsset(loader);
            }

            if (eventData.is_boxgacha)
            {
                button2Panel.SetActive(false);
                button3Panel.SetActive(true);
            }
            else
            {
                button2Panel.SetActive(true);
                button3Panel.SetActive(false);
            }

            // "reload" forces the start panel to run Show even if it is already current.
            SetContent(null, startContent, "reload");

            // enddate is used as seconds left, counted from startTime; lastUpdate is cleared
            // before the direct Update call that fills the label.
            remainTime = eventData.info.enddate;
            lastUpdate = 0;
            Update();
        }

        /// <summary>
        /// Runs every frame, also before a reply arrives; remainTime is still 0 then, so the end
        /// text is shown.
        /// </summary>
        void Update()
        {
            TimeSpan ts;
            long now = (long)Time.realtimeSinceStartup;
            if (lastUpdate == now) { return; }
            lastUpdate = now;
            now -= startTime;
            if (now < remainTime)
            {
                // Example: remainTime 90000 and 1000 s elapsed leave 89000 s, which is 1 d 0 h 43
                // m 20 s, shown as 1 day.
                ts = TimeSpan.FromSeconds(remainTime - now);
                if (ts.Days > 0)
                {
                    remainLabel.text = Localization.Format("CMN_REMAIN_DAYS_FORMAT", ts.Days);
                }
                else if (ts.Hours > 0)
                {
                    remainLabel.text = Localization.Format("CMN_REMAIN_HOURS_FORMAT", ts.Hours);
                }
                else if (ts.Minutes > 0)
                {
                    remainLabel.text = Localization.Format("CMN_REMAIN_MINUTES_FORMAT", ts.Minutes);
                }
                else
                {
                    remainLabel.text = Localization.Format("CMN_REMAIN_SECONDS_FORMAT", ts.Seconds);
                }
            }
            else
            {
                // Rewritten each new second while time is up.
                remainLabel.text = Localization.Get("CMN_REMAIN_END");
            }
        }

        private ShareEventPanel GetPanel(ShareEventPanel.CONTENT cont)
        {
            foreach (ShareEventPanel pnl in panels)
            {
                if (pnl.content == cont) { return pnl; }
            }
            return null;
        }
        public void SetContent(ShareEventPanel curr, ShareEventPanel.CONTENT next, object param)
        {
            SetContent(curr, GetPanel(next), param);
        }

        public void SetContent(ShareEventPanel curr, ShareEventPanel next, object param)
        {
            if (next == null) { return; }
            // Switches only to a different panel, or when param is the string "reload".
            if (currentPanel != next
            || (!string.IsNullOrEmpty(param as string) && param.ToString() == "reload")
            )
            {
                for (int i = 0; i < tabs.Count; ++i)
                {
                    // Only the tab matching next.content is on, e.g. ordinal 1 turns on tabs[1]
                    // alone.
                    tabs[i].value = i == (int)next.content;
                }
                maskPanel.gameObject.SetActive(true);
                next.Show(curr, OnAnimationFinished, param);
                titleLabel.text = next.title;
                currentPanel = next;
            }
        }

        public void OnPressTab(GameObject go)
        {
            // Passing null as param means pressing the current tab does nothing.
            var cont = (ShareEventPanel.CONTENT)int.Parse(go.name);
            SetContent(currentPanel, cont, null);
        }

        public void OnPressRanking()
        {
            // Guild members get the ranking within their guild for this event id; others see the
            // hint panel.
            if (eventData.info.isGuildMember)
            {
                Ranking.CommonRanking.Param param = Ranking.CommonRanking.CreateGuildInsideRankingParam(eventData.info.evid.ToString());
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, param);
            }
            else
            {
                hintPanel.gameObject.SetActive(true);
            }
        }

        public void OnPressGacha()
        {
            // The gacha scene receives the event id as a string.
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventGacha, this.eventData.info.evid.ToString());
        }
        public void OnPressHint()
        {
            hintPanel.gameObject.SetActive(false);
        }
        public void OnPressQuest()
        {
            EventQuestBootParam param = new EventQuestBootParam();
            param.isSpecialQuest = false;
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, param);
        }

        private void OnAnimationFinished(ShareEventPanel panel)
        {
            maskPanel.gameObject.SetActive(false);
        }

        public void OnPressReturn()
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleTop);
            // The footer's battle button is set active to match the new scene.
            MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButtonFast(Footer.TYPE.BATTLE);
        }

        public delegate void LoadImageCallback(Texture2D tex);
        public void LoadImage(string url, LoadImageCallback onLoad)
        {
            StartCoroutine(this.DownloadImage(url, onLoad));
        }

        private IEnumerator DownloadImage(string url, LoadImageCallback onLoad)
        {
            Texture2D tex = null;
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
            // The request is disposed first; only the built texture is passed on.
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
