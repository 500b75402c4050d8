/*
 * Shows the list of past admin battles and replays one on request. IsReady always returns false
 * after sending the history request, so the panel opens only after OnReceiveBattleList has stored
 * the list and queued the icons, and OnLoadAsset then resumes the transition. OnActive builds a
 * recycled scroll list whose item objects get their data by index from OnInitializeItem. Selecting
 * an item requests that battle's replay data and plays it with battleLoader; selecting the same
 * item again replays the kept data without a new request.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace FreeBattle
{
    // 自由対戦管理履歴ページ
    public class FreeBattleAdminHistory : BattlePanel
    {


        [SerializeField]
        private AssetBundleLoader loader;

        [SerializeField]
        private BattleLoader battleLoader; // バトル再生

        [SerializeField]
        private UIScrollView scrollView;

        [SerializeField]
        private UISlider slider;

        [SerializeField]
        private GameObject historyItemPrefab;

        /// <summary>
        /// Number of item objects created; when there are more entries, the scroll content reuses
        /// these objects and refills each one through OnInitializeItem.
        /// </summary>
        static int CACHECOUNT = 8;

        private Vector3 defaultPos;

        private ColosseumData.BattleListData listData;
        private CharacterIconAsset iconAsset;
        private ColosseumHistoryItem currentItem;
        private ColosseumData.HistoryData currentData;
        private BattleData.BattleDirection battleDirection;

        private ColosseumData.MyData myData;

        private List<ColosseumData.HistoryData> histories = new List<ColosseumData.HistoryData>();

        // スクロールのサイズクランプ
        private void Awake()
        {
            scrollView.restrictWithinPanel = true;
            scrollView.disableDragIfFits = true;
        }

        public override bool IsReady()
        {
            // Done on the first open only: the scroll view's starting position is kept for later
            // resets, and the icon asset is reused afterwards.
            if(iconAsset == null)
            {
                defaultPos = scrollView.transform.localPosition;
                iconAsset = new CharacterIconAsset(loader);
            }
            
            var service = new ProtocolService.DefaultService();
            service.url = "freebattle/select/history/";
            service.onRecieveResponse += OnReceiveBattleList;
            service.isLoading = false;
            ProtocolManager.Request(service);
            
            MonoSingleton<SceneManager>.instance.ShowLoading(true);
            
            // Show stops here; OnLoadAsset continues the transition.
            return false;
        }

        // 履歴リスト受信
        public void OnReceiveBattleList(ProtocolService.ProtocolServiceBase service)
        {
            listData = new ColosseumData.BattleListData(service.responseObject.param);

            loader.Clear();

            histories.Clear();
            // An entry with null data goes at each end, so 3 histories give 5 entries, indexes 0
            // to 4.
            histories.Add(new ColosseumData.HistoryData(null));
            
            foreach(var history in listData.history)
            {
                // Only sides that are present have their character icon queued.
                if(history.left != null)
                {
                    iconAsset.AddLoadMasterId(history.left.mid);
                }
                if(history.right != null)
                {
                    iconAsset.AddLoadMasterId(history.right.mid);
                }

                histories.Add(history);
            }
            
            histories.Add(new ColosseumData.HistoryData(null));

            loader.Load();
        }
        
        public override void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading();
            
            OnShowReady();
        }
        
        public override void OnActive()
        {
            gameObject.SetActive(true);
            
            // 初期化
            currentItem = null;
            battleDirection = null;

            // スクロール位置を初期化
            scrollView.transform.localPosition = defaultPos;
            UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
            content.ResetAll();
            content.onInitializeItem = OnInitializeItem;
            content.minIndex = 0;
            // After a response there are at least two entries, so this is Count minus one.
            content.maxIndex = histories.Count <= 0 ? 0 : histories.Count - 1;
            
            int count = Math.Min(histories.Count, CACHECOUNT);

            for(int i = 0; i < count; ++i)
            {
                var obj = NGUITools.AddChild(scrollView.gameObject, historyItemPrefab);
                var item = obj.GetComponent<ColosseumHistoryItem>();

                item.type = ColosseumBattleList.TYPE.MOVIE;
                item.asset = iconAsset;
                item.onClick = StartBattle;
                     
                // Each new object is filled at creation with one of the entries 0 to count minus
                // one.
                OnInitializeItem(obj, 0, i);
            }
            
            // スクロール位置を再計算
            content.SortBasedOnScrollMovement();
            scrollView.enabled = true;
            scrollView.ResetPosition();


            // スライダーの表示
            if(count > 5)
            {
                slider.gameObject.SetActive(true);
                slider.value = 0;
            }
            else
            {
                slider.gameObject.SetActive(false);
                scrollView.enabled = false;
            }
        }

        public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
        {
            // 中身をいれてくよん
            var windcom = obj.GetComponent<ColosseumHistoryItem>();
            // realIndex comes from the scroll content and must lie within histories.
            windcom.data = histories[realIndex];
        }

        // バトル長押し
        void StartBattle(ColosseumHistoryItem item)
        {
            if(item == null)
            {
                return;
            }
            
            // Replays without a request only when the same object still holds the same data and
            // its replay has arrived; objects are recycled, so the data must be compared as well.
            if(currentItem == item && currentData == item.data && battleDirection != null)
            {
                battleLoader.BattleStart(battleDirection);
            }
            else
            {
                // Cleared before asking, so a second press before the answer arrives sends another
                // request instead of playing.
                battleDirection = null;
                currentItem = item;
                currentData = item.data;

                // 選手データ読み込み
                ProtocolService.DefaultService service = new ProtocolService.DefaultService();
                service.url = "freebattle/select/history/replay/";
                service.request.param.Add("no", item.data.no.ToString());
                service.onRecieveResponse += OnReceiveBattleData;
                ProtocolManager.Request(service);
            }
        }

        public void OnReceiveBattleData(ProtocolService.ProtocolServiceBase service)
        {
            object obj;
            
            if(service.responseObject.param.TryGetValue("status", out obj))
            {
                // Only status 0 with a battle entry plays; any other response leaves the press
                // without effect.
                if(obj.ToString() == "0" && service.responseObject.param.TryGetValue("battle", out obj))
                {
                    battleDirection = new BattleData.BattleDirection(obj as IDictionary<string, object>);
                    battleLoader.BattleStart(battleDirection);
                }
            }
        }




        
        // 履歴バトル完了
        public void OnHistoryBattleFinish()
        {
            MonoSingleton<SceneManager>.instance.ShowHeader(false);
            MonoSingleton<SceneManager>.instance.ShowFooter(false);
        }
        
        public void OnPressReturn()
        {
            // Goes back to the admin panel.
            SetContent(CONTENT.ADMIN);
        }
    }
}
