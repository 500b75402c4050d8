/*
 * A Unity panel that lists guild events from the server and reports opening and returning to its
 * caller through a callback. Show resets the scroll view and list, requests "guild/event/" and
 * shows the loading overlay. OnReceiveResponse builds the event list and sets the mission button.
 * It then queues a one-time handler on the asset loader and starts loading. When loading finishes,
 * that handler activates the panel, fills the scroll view through OnInitializeItem, hides the
 * overlay and fires OPEN. Taps on list items go to a web view, a ranking scene or the event's own
 * scene.
 */
using Commons;
using Ranking;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Guild
{
    public class GuildHomeEvent : MonoBehaviour
    {
        public enum EVENT
        {
            OPEN = 1,
            RETURN,
        }

        public delegate void OnEventCallback(EVENT ev);
        /// <summary>
        /// Assigned only in Show, so Show must run before OnClickReturn or load completion invoke
        /// it.
        /// </summary>
        private OnEventCallback onEvent;

        [SerializeField] private GuildHome guildHome;
        [SerializeField] private AssetBundleLoader loader;
        [SerializeField] private ImageLoader imageLoader;
        [SerializeField] private UIScrollView scrollView;
        [SerializeField] private UIScrollBar scrollBar;
        [SerializeField] private GameObject itemObject;

        [SerializeField] private LongTap missionBtn;

        /// <summary>
        /// Shared list: cleared in Show, filled in OnReceiveResponse, and read by OnInitializeItem
        /// through realIndex.
        /// </summary>
        List<GuildEventItem.Data> events = new List<GuildEventItem.Data>();

        public void Show(OnEventCallback callback)
        {
            // Re-enabled here because a previous load with zero or two events turns scrolling and
            // the bar off.
            scrollView.enabled = true;
            scrollBar.gameObject.SetActive(true);
            onEvent = callback;
            UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
            content.ClearAll();

            events.Clear();

            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "guild/event/";
            service.onRecieveResponse += OnReceiveResponse;
            service.isLoading = false;
            ProtocolManager.Request(service);

            // The overlay stays up until the loader's onLoad handler hides it.
            MonoSingleton<SceneManager>.instance.ShowLoading(true);
        }

        void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
        {
            IDictionary<string, object> res = service.responseObject.param;

            object obj;
            GuildEventItem.Data lastData = null;
            // Each entry of the "events" array becomes one Data built with the shared loader, in
            // server order, and lastData ends on the final one.
            if (res.TryGetValue("events", out obj))
            {
                // This local shadows the field, so the field is reached through this.events.
                object[] events = obj as object[];
                foreach (var e in events)
                {
                    GuildEventItem.Data eventData = new GuildEventItem.Data(loader, e as IDictionary<string, object>);
                    this.events.Add(eventData);
                    lastData = eventData;
                }
            }

            // Only the final item gets hideBorder set; an empty list sets nothing.
            if(lastData != null)
            {
                lastData.hideBorder = true;
            }

            // A value of 0 hides the button, 1 shows it enabled, and any other value (for example
            // 2) shows it disabled. Without the key, the button keeps its previous state.
            if (res.TryGetValue("mission", out obj))
            {
                int mission = int.Parse(obj.ToString());

                if (mission == 0)
                {
                    missionBtn.gameObject.SetActive(false);
                }
                else
                {
                    missionBtn.gameObject.SetActive(true);
                    missionBtn.isEnabled = (mission == 1);
                }
            }

            // The handler empties onLoad first, so it runs once and is not stacked again by the
            // next Show.
            loader.onLoad.Add(new EventDelegate(delegate ()
            {
                // 다운로드가 완료된 시점에 onLoad에 적용이 되었기에 onLoad 리스트 clear
                loader.onLoad.Clear();

                this.gameObject.SetActive(true);

                ScrollViewUtility.SetScrollView(scrollView, itemObject, events, OnInitializeItem);

                MonoSingleton<SceneManager>.instance.HideLoading();

                // One event sets the bar to 0.7. Zero or two events turn scrolling off and hide
                // the bar. Three or more leave both as set in Show.
                if (events.Count == 1)
                {
                    scrollBar.value = 0.7f;
                }
                else if (events.Count <= 2)
                {
                    scrollView.enabled = false;
                    scrollBar.gameObject.SetActive(false);
                }

                onEvent(EVENT.OPEN);
            }));

            loader.Load();
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void OnClickReturn()
        {
            onEvent(EVENT.RETURN);
        }

        public void OnClickGuildMission()
        {
            Mission.BootParam param = new Mission.BootParam(global::MissionData.Category.GUILD);
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.Mission, param);
        }

        /// <summary>
        /// Handlers are reassigned each time an item object is reused for a new realIndex.
        /// </summary>
        private void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
        {
            GuildEventItem item = obj.GetComponent<GuildEventItem>();

            if (item != null)
            {
                item.Init(loader, imageLoader, events[realIndex]);
                item.onTapBanner = OnTapBanner;
                item.onTapRanking = OnTapRanking;
                item.onTapEvent = OnTapEvent;
            }
        }

        void OnTapBanner(GuildEventItem.Data data)
        {
            AnnounceWebView.BootParam param = new AnnounceWebView.BootParam();
            param.url = data.imgTapUrl;
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, param);
        }

        void OnTapRanking(GuildEventItem.Data data)
        {
            // Opens the guild-internal ranking for this event's id.
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, CommonRanking.CreateGuildInsideRankingParam(data.eventId));
        }

        void OnTapEvent(GuildEventItem.Data data)
        {
            data.ChangeEventScene();
        }
    }
}
