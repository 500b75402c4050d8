/*
 * Drives the link field screen: it fetches the top status, queues the assets that status needs,
 * and shows the first view only after the loader finishes. When the event is in session a second
 * request fetches entry data before loading starts, and the entry button later opens the main view
 * with that data. A static table maps campaign voice keys to sound asset names, filled from the
 * top response and read by PlayCampaignVoice from any caller. Update polls the break timer and
 * repeats the whole fetch when it runs out, while isAccessingInfomation keeps it idle during a
 * fetch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LinkField
{
    public class LinkField : MonoBehaviour
    {
        [SerializeField] private AssetBundleLoader loader;
        [SerializeField] private GameObject main;
        [SerializeField] private LinkFieldBgSprites mainBg;
        [SerializeField] private LinkFieldBgSprites confirmBg;
        [SerializeField] private LinkFieldMainView mainView;
        [SerializeField] private LinkFieldFirstView firstView;

        private TopData topData;
        private LinkFieldData data;


        /// <summary>
        /// Static, so it is shared by all instances and outlives the scene; it is cleared and
        /// refilled only when a top response carries "cpvoices".
        /// </summary>
        private static readonly Dictionary<string, string> campaignVoiceDict = new Dictionary<string, string>();

        /// <summary>
        /// Set by the first entry tap that starts the main view and never cleared here, so while
        /// mainView is not yet initialized any further tap is ignored.
        /// </summary>
        private bool _isPressedInitTiming = false;

        /// <summary>
        /// Starts true so Update does nothing before the first assets finish loading.
        /// </summary>
        private bool isAccessingInfomation = true;


        private void Awake()
        {
            main.SetActive(false);

            // Returning from the main view shows the first view again.
            mainView.onTapReturnButton = () =>
            {
                firstView.Show();
            };
        }

        public void OnStartScene(object param)
        {
            CheckLinkFieldInformation();
        }

        private void CheckLinkFieldInformation()
        {
            isAccessingInfomation = true;

            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "linkfield/top/";
            service.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response)
            {
                topData = new TopData(response.responseObject.param);

                // キャンペーンボイス取得
                if (response.responseObject.param.TryGetValue("cpvoices", out var cpvoices))
                {
                    campaignVoiceDict.Clear();
                    var dict = cpvoices as Dictionary<string, object>;
                    foreach (var key in dict.Keys)
                    {
                        // Each voice is queued on the loader as "se/{name}" so PlayCampaignVoice
                        // can later read it from the loaded bundle.
                        loader.Add($"se/{dict[key].ToString()}");
                        campaignVoiceDict.Add(key, dict[key].ToString());
                    }
                }

                // A next battle time already in the past is reset through SettingNextBattleTime
                // before the first view reads it.
                if (topData.nextBattleTimeOnDevice < System.DateTime.UtcNow)
                {
                    topData.SettingNextBattleTime(10L, true);
                }

                // アセット取得完了まで表示できないので待つ
                firstView.AddAsset(loader, topData);
                // The callback clears the loader's onLoad list first, so a later fetch that adds
                // its own callback does not run this one again.
                loader.onLoad.Add(new EventDelegate(() =>
                {
                    loader.onLoad.Clear();
                    main.SetActive(true);
                    firstView.OnLoadAsset();
                    firstView.Show();

                    isAccessingInfomation = false;

                    // data is still null when the event is not in session; Reload then returns
                    // without touching the backgrounds.
                    mainBg.Reload(loader, data);
                    confirmBg.Reload(loader, data);

                    PlayCampaignVoice(loader, "entry");
                }));

                // The entry request is sent only in session, and the loader starts only after its
                // response, so data and the collabo spine list are queued before loading;
                // otherwise loading starts right away.
                if (topData.statusCode == TopData.STATUS_CODE.IN_SESSION)
                {
                    ProtocolService.DefaultService Fservice = new ProtocolService.DefaultService();
                    Fservice.url = "linkfield/entry/";
                    Fservice.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response2)
                    {
                        data = new LinkFieldData(loader, response2.responseObject.param);
                        data.bgid = topData.bgid;
                        if (topData.collaboId > 0)
                        {
                            loader.Add($"collabo/{topData.collaboId}/linkfield/spine/list");
                        }

                        loader.Load(true);
                    };
                    ProtocolManager.Request(Fservice);
                }
                else
                {
                    loader.Load(true);
                }
            };
            ProtocolManager.Request(service);
        }

        public void OnEntryButton()
        {
            if (!topData.isEntried)
            {
                ProtocolService.DefaultService service = new ProtocolService.DefaultService();
                service.url = "linkfield/guildentry/";
                service.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response)
                {
                    var param = response.responseObject.param;
                    if (param.TryGetValue("linkfield", out var linkfield))
                    {
                        // A "linkfield" object in the response replaces the top status with the
                        // new one.
                        topData = new TopData(linkfield as IDictionary<string, object>);
                    }
                    if (param.TryGetValue("rcode", out var rcode))
                    {
                        // An rcode of 1 replaces the top status with one built only from "stcode"
                        // set to "999", and the first view is reloaded with that.
                        int r = int.Parse(rcode.ToString());
                        if(r == 1)
                        {
                            Dictionary<string, object> testData = new Dictionary<string, object>();
                            testData.Add("stcode", 999.ToString());
                            topData = new TopData(testData);
                        }
                    }
                    firstView.Reload(topData);
                };
                ProtocolManager.Request(service);
            }
            else if (topData.statusCode == TopData.STATUS_CODE.IN_SESSION)
            {
                // 連続タップで2回呼ばれる問題の対策
                if (!mainView.isInited && _isPressedInitTiming)
                {
                    return;
                }

                _isPressedInitTiming = true;
                StartCoroutine(showMainView());
            }
        }

        /// <summary>
        /// Waits one frame at a time until the entry response has set data, then either hides the
        /// first view and reloads an existing main view, or initializes the main view for the first
        /// time with the shared loader.
        /// </summary>
        private IEnumerator showMainView()
        {
            // Request linkfield/entry has been completed
            while (true)
            {
                yield return null;
                if (data != null)
                {
                    break;
                }
            }

            if (mainView.isInited)
            {
                firstView.Hide();
                mainView.Reload(data);
            }
            else
            {
                mainView.Init(loader, data);
            }
        }

        /// <summary>
        /// Plays the voice mapped to key and returns the clip; an unknown key plays nothing and
        /// returns null.
        /// </summary>
        internal static AudioClip PlayCampaignVoice(AssetBundleLoader loader, string key)
        {
            if (campaignVoiceDict.ContainsKey(key))
            {
                string voiceKey = campaignVoiceDict[key];
                AudioClip se = null;
                MonoSingleton<SoundManager>.instance.PlaySE(se = loader.LoadObject($"se/{voiceKey}", voiceKey) as AudioClip);
                return se;
            }

            return null;
        }

        // 休憩時間のタイマーを監視し、
        // 0になったら再取得しに行く
        private void Update()
        {
            if (isAccessingInfomation) { return; }
            if (topData.statusCode != TopData.STATUS_CODE.BREAK_TIME) { return; }

            // When UpdateNextBattleTimeLabel reports true the whole top fetch runs again, and
            // setting isAccessingInfomation stops this polling until that fetch's assets load.
            if (firstView.UpdateNextBattleTimeLabel())
            {
                CheckLinkFieldInformation();
            }
        }
    }
}
