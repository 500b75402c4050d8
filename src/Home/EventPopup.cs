/*
 * Shows a popup that lists events fetched from the server and sends a chosen event to its matching
 * scene. OnStartScene requests "home/event/". OnReceiveResponse rebuilds eventInfo, queues each
 * non-empty banner asset on the shared loader and starts loading. OnLoadAsset then replaces the
 * table's rows with one item per event, and each item gets the loader and its EventInfo. JumpScene
 * is static and dispatches on event type; colosseum entry makes its own request and shows the
 * reply as an alert.
 */
namespace Home
{
    using ProtocolService;
    using System.Collections.Generic;
    using UnityEngine;

    public class EventPopup : MonoBehaviour
    {
        [SerializeField]
        private AssetBundleLoader loader;
        [SerializeField]
        private GameObject main;
        [SerializeField]
        private UIScrollView scrollView;
        [SerializeField]
        private UITable table;
        [SerializeField]
        private UISlider slider;
        [SerializeField]
        private UILabel noEvent;
        [SerializeField]
        private List<GameObject> prefabs = new List<GameObject>();
        [SerializeField]
        private GameObject defaultPrefab;
        /// <summary>
        /// Parsed events from the latest response, cleared and refilled on each reply; when it is
        /// empty, OnLoadAsset shows the noEvent label instead of rows.
        /// </summary>
        private List<EventInfo> eventInfo = new List<EventInfo>();

        private void Awake()
        {
            // Stays hidden until OnLoadAsset turns it on, so the panel is not shown while the
            // event request is pending.
            this.main.SetActive(false);
        }

        /// <summary>
        /// Sends the entry request with the event's val as "evid", then maps the returned status to
        /// a localized caution shown in an Alert scene. If the reply has no "shinou_info", the
        /// loading indicator is hidden and no alert appears.
        /// </summary>
        private static void ExecuteColosseumEntry(EventSummary data)
        {
            DefaultService service = new DefaultService();
            service.url = "colosseum/event/entry/";
            service.request.param.Add("evid", data.val);
            service.onRecieveResponse += delegate (ProtocolServiceBase response) {
                MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
                object obj2 = null;
                if (response.responseObject.param.TryGetValue("shinou_info", out obj2))
                {
                    ShinouInfo info = new ShinouInfo((IDictionary<string, object>) (obj2 as IDictionary<string, object>));
                    if (info != null)
                    {
                        switch (info.status)
                        {
                            // Only a successful entry sets a close callback, which swaps back to
                            // this popup; every other status only sets the text.
                            case ShinouInfo.Status.ENABLE:
                                Alert.cautionDesc = Localization.Get("MYPG_SHINOU_ENTRIED");
                                Alert.onCloseCaution = delegate {
                                    MonoSingleton<SceneManager>.instance.SwapScene(SceneId.EventPopup, null);
                                };
                                break;

                            case ShinouInfo.Status.ALREADY:
                                Alert.cautionDesc = Localization.Get("MYPG_SHINOU_ENTRY_ALREADY");
                                break;

                            case ShinouInfo.Status.NO_BATTALION:
                                Alert.cautionDesc = Localization.Get("MYPG_SHINOU_ATTENTION");
                                break;

                            // ENTRY, NO_JOIN and any unlisted status all share the same
                            // cannot-enter message.
                            case ShinouInfo.Status.ENTRY:
                                Alert.cautionDesc = Localization.Get("MYPG_SHINOU_CANT_ENTRY");
                                break;

                            case ShinouInfo.Status.NO_JOIN:
                                Alert.cautionDesc = Localization.Get("MYPG_SHINOU_CANT_ENTRY");
                                break;

                            default:
                                Alert.cautionDesc = Localization.Get("MYPG_SHINOU_CANT_ENTRY");
                                break;
                        }
                        MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
                    }
                }
            };
            service.isLoading = false;
            ProtocolManager.Request(service);
            // The indicator is turned on by hand because isLoading is false; the first step of the
            // response callback hides it, whatever the reply holds.
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        }

        /// <summary>
        /// Matches a prefab whose GameObject name parses to the type's integer value, so a prefab
        /// named "3" serves the type whose value is 3. Falls back to defaultPrefab when nothing
        /// matches. A name checked before the match that is not an integer makes int.Parse throw.
        /// </summary>
        private GameObject GetPrefab(EVTYPE type)
        {
            using (List<GameObject>.Enumerator enumerator = this.prefabs.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    GameObject current = enumerator.Current;
                    if (int.Parse(current.name) == ((int) type))
                    {
                        return current;
                    }
                }
            }
            return this.defaultPrefab;
        }

        public static void JumpScene(EventSummary data)
        {
            // Null data does nothing.
            if (data != null)
            {
                switch (data.type)
                {
                    case EVTYPE.COLOSSEUM:
                        MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Colosseum, new ColosseumData.ColosseumBootParam(ColosseumData.MODE.SHINOU, data.val, SceneId.MyPage));
                        break;

                    case EVTYPE.COLOSSEUM_ENTRY:
                        ExecuteColosseumEntry(data);
                        break;

                    case EVTYPE.LUCKYBOX:
                        // The popup is removed before MysteryBag is added, and val is passed as a
                        // string.
                        MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.EventPopup);
                        MonoSingleton<SceneManager>.instance.AddScene(SceneId.MysteryBag, data.val.ToString());
                        break;

                    case EVTYPE.QUEST:
                    case EVTYPE.SHARE:
                    case EVTYPE.QUEST_NO_RANK:
                    case EVTYPE.QUEST_REAL:
                        // Quest-like types change straight to data.scene. EventQuestSelect instead
                        // gets a boot param that marks a special quest when val equals 1.
                        if (data.scene != SceneId.EventQuestSelect)
                        {
                            MonoSingleton<SceneManager>.instance.ChangeScene(data.scene, null);
                            break;
                        }
                        MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, new EventQuestBootParam { isSpecialQuest = data.val == 1 });
                        break;

                    case EVTYPE.EVENTGACHA:
                        MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventGacha, data.val.ToString());
                        break;

                    default:
                        // Any other type changes scene only when data.scene is set to something
                        // other than None.
                        if (data.scene != SceneId.None)
                        {
                            MonoSingleton<SceneManager>.instance.ChangeScene(data.scene, null);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Destroys a loader handed back by an item; null is ignored.
        /// </summary>
        public void OnCloseItem(AssetBundleLoader loader)
        {
            if (loader != null)
            {
                loader.Destory();
            }
        }

        public void OnLoadAsset()
        {
            // Ends the loading indicator that OnStartScene turned on by hand.
            MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
            this.main.SetActive(true);
            // Clears old rows first, so a repeated load does not duplicate items.
            NGUITools.DestroyChildren(this.table.transform);
            foreach (EventInfo info in this.eventInfo)
            {
                GameObject prefab = this.GetPrefab(info.type);
                if (this.prefabs != null)
                {
                    EventPopupItemBase component = NGUITools.AddChild(this.table.gameObject, prefab).GetComponent<EventPopupItemBase>();
                    // An instantiated prefab without an EventPopupItemBase stays in the table but
                    // gets no data.
                    if (component != null)
                    {
                        component.loader = this.loader;
                        component.data = info;
                    }
                }
            }
            // The table must be laid out before the scroll view is reset, so that the reset uses
            // the new content size.
            this.table.Reposition();
            this.scrollView.ResetPosition();
            this.noEvent.gameObject.SetActive(this.eventInfo.Count == 0);
        }

        private void OnReceiveResponse(ProtocolServiceBase service)
        {
            // A reply without "events" leaves the list empty, and the popup then shows noEvent.
            this.eventInfo.Clear();
            object obj2 = null;
            if (service.responseObject.param.TryGetValue("events", out obj2))
            {
                foreach (object obj3 in obj2 as object[])
                {
                    this.eventInfo.Add(new EventInfo(obj3 as IDictionary<string, object>));
                }
            }
            // Clearing first keeps banners from an earlier response out of this load.
            this.loader.Clear();
            foreach (EventInfo info in this.eventInfo)
            {
                if (!string.IsNullOrEmpty(info.banner_asset))
                {
                    this.loader.Add(info.banner_asset);
                }
            }
            this.loader.Load(true);
        }

        public void OnPressClose()
        {
            // Every scene is told about this SceneRoot before the popup scene is removed.
            MonoSingleton<SceneManager>.instance.SendMessageAll("OnCloseAddedScene", base.GetComponent<SceneRoot>());
            MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.EventPopup);
        }

        public void OnStartScene(object param)
        {
            DefaultService service = new DefaultService();
            service.url = "home/event/";
            service.onRecieveResponse += new ProtocolServiceBase.OnRecieveResponse(this.OnReceiveResponse);
            // isLoading is false, so the indicator is shown by hand and later hidden in
            // OnLoadAsset.
            service.isLoading = false;
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
            ProtocolManager.Request(service);
        }
    }
}
