/*
 * Lists battalion battle history and replays a chosen entry. IsReady requests the list.
 * OnReceiveBattleList pads it with an empty HistoryData at each end and queues leader icons.
 * OnActive builds at most CACHECOUNT recycled row objects, which OnInitializeItem fills by real
 * index. Tapping a row requests that battle's replay and plays it. A repeat tap on the same row
 * with the same data plays the cached direction without a new request.
 */
using UnityEngine;
using ProtocolService;
using System;
using System.Collections.Generic;

namespace FreeBattle
{
    public class FreeBattleBattalionHistory : BattlePanel
    {
        /// <summary>
        /// Number of row objects created. UIScrollContent recycles them for rows beyond this count.
        /// </summary>
        private static int CACHECOUNT = 8;

        [Serializable]
        public class ButtonInfo
        {
            public Commons.LongTap button;
            public UISprite mask;
        }

        public enum REPLAYMODE
        {
            NONE = 0,
            NORMAL = 2,
        }
        [SerializeField] private AssetBundleLoader loader;
        [SerializeField] private BattleLoader battleLoader;
        [SerializeField] private UIScrollView scrollView;
        [SerializeField] private UIGrid grid;
        [SerializeField] private UISlider slider;
        [SerializeField] private GameObject historyItemPrefab;
        [SerializeField] private GameObject listPanel;

        private Vector3 defaultPos;
        private ColosseumData.BattleListData listData;
        private CharacterIconAsset iconAsset;
        private List<ColosseumData.HistoryData> histories = new List<ColosseumData.HistoryData>();
        private ColosseumHistoryItem currentItem;
        private ColosseumData.HistoryData currentData;
        private BattleData.BattleDirection battleDirection;
        REPLAYMODE replayMode;
        ColosseumData.MyData myData;


        private void Awake()
        {
            scrollView.restrictWithinPanel = true;
            scrollView.disableDragIfFits = true;
        }

        public override bool IsReady()
        {
            if( iconAsset == null )
            {
                // The scroll start position is captured only on the first call, before any
                // scrolling, so OnActive can restore it on every activation.
                defaultPos = scrollView.transform.localPosition;
                iconAsset = new CharacterIconAsset( loader );
            }
            listPanel.gameObject.SetActive(true);

            DefaultService protocol = new DefaultService();
            protocol.url = "freebattle/battalion/history/";
            protocol.onRecieveResponse += new ProtocolServiceBase.OnRecieveResponse( OnReceiveBattleList );
            protocol.isLoading = false;

            ProtocolManager.Request( protocol );

            MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0f );
            return false;
        }

        public void OnReceiveBattleList( ProtocolServiceBase service )
        {
            listData = new ColosseumData.BattleListData( service.responseObject.param );
            loader.Clear();
            histories.Clear();
            // One empty entry is added before and one after the real histories. For example, 3
            // histories give 5 rows with indices 0 to 4.
            histories.Add( new ColosseumData.HistoryData(null ) );
            foreach( var data in listData.history )
            {
                if( data.left != null )
                {
                    // Either side may be missing; only the sides that are present queue a leader
                    // icon.
                    iconAsset.AddLoadMasterId( data.left.mid );
                }
                if( data.right != null )
                {
                    iconAsset.AddLoadMasterId( data.right.mid );
                }
                histories.Add( data );
            }
            histories.Add( new ColosseumData.HistoryData(null ) );
            loader.Load( true );
        }

        public override void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading(0, false );

            OnShowReady();
        }


        public override void OnActive()
        {
            gameObject.SetActive(true);

            replayMode = REPLAYMODE.NORMAL;
            currentItem = null;
            battleDirection = null;
            // Restores the captured position and clears the replay cache, so no previous selection
            // survives reactivation.
            scrollView.transform.localPosition = defaultPos;

            UIScrollContent scroll = grid.GetComponent<UIScrollContent>();
            scroll.ResetAll();
            scroll.onInitializeItem = OnInitializeItem;

            scroll.minIndex = 0;
            // maxIndex is the last valid row. For example, 5 rows give 4, which keeps
            // OnInitializeItem inside the list.
            scroll.maxIndex = histories.Count <= 0 ? 0 : histories.Count - 1;
            // At most 8 objects are created. For example, 20 rows create 8 objects and 4 rows
            // create 4.
            int count = System.Math.Min( histories.Count, CACHECOUNT );
            for( int i = 0; i < count; i++ )
            {
                var item = NGUITools.AddChild( grid.gameObject, historyItemPrefab );
                var com = item.GetComponent<ColosseumHistoryItem>();
                com.type = ColosseumBattleList.TYPE.HISTORY;
                com.asset = iconAsset;
                com.onClick = StartBattle;
                // wrapIndex is ignored by OnInitializeItem. realIndex i fills the first visible
                // rows directly.
                OnInitializeItem( item, 0, i );
            }

            scroll.SortBasedOnScrollMovement();
            scrollView.enabled = true;
            scrollView.ResetPosition();

            // Scrolling and the slider are enabled only with more than 5 objects. Because of the
            // two padding rows, that means at least 4 real histories.
            if( count > 5 )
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
        public void OnInitializeItem( GameObject obj, int wrapIndex, int realIndex )
        {
            // realIndex indexes histories directly, so it must stay within the minIndex..maxIndex
            // range set in OnActive.
            obj.GetComponent<ColosseumHistoryItem>().data = histories[realIndex];
        }

        private void StartBattle( ColosseumHistoryItem item )
        {
            if( item == null )
            {
                return;
            }
            // Replays locally only if the same row object still shows the same data and a
            // direction has already arrived. A recycled row showing other data triggers a new
            // request.
            if( currentItem == item && currentData == item.data && battleDirection != null )
            {
                battleLoader.BattleStart( battleDirection, 0, 0, false, false,false );
            }
            else
            {
                // Cleared before the request, so a repeat tap while the response is pending cannot
                // replay the previous battle.
                battleDirection = null;
                currentItem = item;
                currentData = item.data;
                DefaultService protocol = new DefaultService();
                protocol.url = "freebattle/battalion/history/replay/";
                protocol.request.param.Add( "no", item.data.no.ToString() );
                protocol.onRecieveResponse += OnReceiveBattleData;
                ProtocolManager.Request( protocol );
            }
        }

        public void OnReceiveBattleData( ProtocolServiceBase service )
        {
            object o;
            // A missing status, or any status other than "0", ends here and nothing plays.
            if( !service.responseObject.param.TryGetValue( "status", out o ) )
            {
                return;
            }
            if( o.ToString() != "0" )
            {
                return;
            }

            if( service.responseObject.param.TryGetValue( "battle", out o ) )
            {
                // Cached so that StartBattle can replay this battle without another request.
                battleDirection = new BattleData.BattleDirection( o as IDictionary<string, object> );
                battleLoader.BattleStart(battleDirection, 0, 0, false, false,false );
            }
        }

        public void OnHistoryBattleFinish()
        {
            // Brings the header and footer back after a replay.
            MonoSingleton<SceneManager>.instance.ShowHeader(false);
            MonoSingleton<SceneManager>.instance.ShowFooter(false);
        }



        public void OnPressReturn()
        {
            // Returns to the battalion panel.
            SetContent( CONTENT.BATTALION, null );
        }
    }
}
