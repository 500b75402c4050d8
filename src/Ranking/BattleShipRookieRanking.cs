/*
 * Shows a rookie ranking for a chosen past day. Show prepares the icon asset and requests data.
 * The response fills the day popup, selects the server's shown day and builds ranker entries, then
 * waits for the asset loader before activating the view, wiring the popup's change handler and
 * filling the scroll view. Picking another day re-requests with that day's list index.
 */
using UnityEngine;
using BattleShip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ranking
{
    class BattleShipRookieRanking : MonoBehaviour
    {
        [SerializeField]
        private AssetBundleLoader loader;
        [SerializeField]
        private UIScrollablePopupList dayList;
        [SerializeField]
        private UIScrollView scrollView;
        [SerializeField]
        private GameObject prefab;

        private CharacterIconAsset iconAsset;

        /// <summary>
        /// Entries for the current reply; cleared and refilled on each response and indexed by
        /// realIndex in OnInitializeItem.
        /// </summary>
        private List<BattleShipRankingPrefab.Data> rankerData = new List<BattleShipRankingPrefab.Data>();
        private System.Action<object> onCloseCallback;
        private EventDelegate onChangeCallback;

        /// <summary>
        /// init.
        /// </summary>
        /// <param name="dummy"></param>
        /// <param name="onCloseCallback"></param>
        virtual internal void Show(CommonRanking.Param dummy, System.Action<object> onCloseCallback)
        {
            // The icon asset is created once and reused whenever the view is shown again.
            if (this.iconAsset == null)
            {
                this.iconAsset = new CharacterIconAsset(this.loader);
            }

            this.onCloseCallback = onCloseCallback;

            // Day -1 is sent first; the reply's shownday then chooses the popup entry.
            this.GetRankingData();
        }

        private void GetRankingData(int day = -1)
        {
            // The handler is removed before the reply sets dayList.value, so that assignment
            // cannot trigger another request; it is re-added once assets load.
            this.dayList.onChange.Clear();

            var service = new ProtocolService.DefaultService();

            service.url = "ranking/category/rookie/";

            service.request.param.Add("day", day);

            service.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response)
            {
                var param = response.responseObject.param;

                object objTemp;



                if (param.TryGetValue("term", out objTemp))
                {
                    this.dayList.items.Clear();
                    // Entry i reads as now minus i+1 days in the localized format, so term 3 lists
                    // yesterday, two days ago and three days ago; a popup index is the same number
                    // later sent as day.
                    var term = int.Parse(objTemp.ToString());
                    this.dayList.items.AddRange(Enumerable.Select(Enumerable.Range(0, term),
                        i => (DateTime.Now - new TimeSpan((int)(i + 1), 0, 0, 0)).ToString(Localization.Get("BTLSHP_SCORE_RANKING_DATE_FORMAT"))));
                }



                if (param.TryGetValue("shownday", out objTemp))
                {
                    // shownday is an index into those entries.
                    this.dayList.value = this.dayList.items[int.Parse(objTemp.ToString())];
                }

                this.rankerData.Clear();
                if (param.TryGetValue("rankers", out objTemp))
                {
                    this.rankerData.AddRange(Enumerable.Select(objTemp as object[], o => new BattleShipRankingPrefab.Data(this.iconAsset, o as IDictionary<string, object>)));
                }

                // The loader callback clears itself, so it runs once per request.
                this.loader.onLoad.Add(new EventDelegate(delegate
                {
                    this.loader.onLoad.Clear();

                    this.dayList.onChange.Add(new EventDelegate(this.OnValueChangePopupList));

                    this.gameObject.SetActive(true);

                    Commons.ScrollViewUtility.SetScrollView<BattleShipRankingPrefab.Data>(this.scrollView, this.prefab, this.rankerData, this.OnInitializeItem);

                    MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
                }));

                this.loader.Load();
            };
            service.isLoading = false;

            ProtocolManager.Request(service);

            // The loading indicator stays up until the loader callback hides it.
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        }

        private void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
        {
            var prefab = obj.GetComponent<BattleShipRankingPrefab>();
            // Tapping a ranker's entry opens that character's profile by uid.
            prefab.Init(this.iconAsset, this.rankerData[realIndex], delegate (string uid)
            {
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, uid);
            });
        }

        public void OnClickClose()
        {
            if (this.onCloseCallback != null)
            {
                this.onCloseCallback(null);
            }
        }

        private void OnValueChangePopupList()
        {
            // The selected label's index becomes the day parameter; -1 if the label is not in the
            // list.
            this.GetRankingData(this.dayList.items.IndexOf(this.dayList.value));
        }
    }
}
