/*
 * Lists choice free-battle history and replays a chosen entry. IsReady requests the list.
 * OnReceiveBattleList pads it with an empty HistoryData at each end and queues leader icons.
 * OnActive creates at most CACHECOUNT recycled row objects directly under the scroll view, and
 * OnInitializeItem fills them by real index. A tap fetches the replay from the server and plays
 * it. A repeat tap on the same row with unchanged data plays the cached direction.
 */
using UnityEngine;
using ProtocolService;
using System;
using System.Collections.Generic;

namespace FreeBattle
{
    public class FreeBattleChoiceHistory : BattlePanel
    {
        /// <summary>
        /// Number of row objects created. Rows beyond this count reuse them through
        /// UIScrollContent.
        /// </summary>
        private static int CACHECOUNT = 8;


        [SerializeField] private AssetBundleLoader loader;
        [SerializeField] private BattleLoader battleLoader;
        [SerializeField] private UIScrollView scrollView;
        [SerializeField] private UISlider slider;
        [SerializeField] private GameObject historyItemPrefab;

        private Vector3 defaultPos;
        private ColosseumData.BattleListData listData;
        private CharacterIconAsset iconAsset;
        private List<ColosseumData.HistoryData> histories = new List<ColosseumData.HistoryData>();
        private ColosseumHistoryItem currentItem;
        private ColosseumData.HistoryData currentData;
        private BattleData.BattleDirection battleDirection;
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
                // The scroll start position is captured only once, on the first call, so OnActive
                // can restore it on later activations.
                defaultPos = scrollView.transform.localPosition;
                iconAsset = new CharacterIconAsset( loader );
            }

            DefaultService protocol = new DefaultService();
            protocol.url = "freebattle/choice/history/";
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
            // Padding entries bracket the real histories. For example, 2 histories give 4 rows
            // with indices 0 to 3.
            histories.Add( new ColosseumData.HistoryData(null ) );
            foreach( var data in listData.history )
            {
                if( data.left != null )
                {
                    // Only the sides that are present queue a leader icon.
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

            currentItem = null;
            battleDirection = null;
            scrollView.transform.localPosition = defaultPos;
            // UIScrollContent is taken from the scroll view itself, and the rows are added under
            // the same object.
            UIScrollContent scroll = scrollView.GetComponent<UIScrollContent>();
            scroll.ResetAll();
            scroll.onInitializeItem = OnInitializeItem;
            scroll.minIndex = 0;
            // The last valid row index. For example, 4 rows give 3, which bounds the realIndex
            // passed to OnInitializeItem.
            scroll.maxIndex = histories.Count <= 0 ? 0 : histories.Count - 1;

            // At most 8 objects are created. For example, 12 rows create 8 and 4 rows create 4.
            int count = Math.Min( histories.Count, CACHECOUNT );
            for( int i = 0; i < count; i++ )
            {
                var item = NGUITools.AddChild( scrollView.gameObject, historyItemPrefab );
                var com = item.GetComponent<ColosseumHistoryItem>();
                // Rows are marked as the MOVIE type.
                com.type = ColosseumBattleList.TYPE.MOVIE;
                com.asset = iconAsset;
                com.onClick = StartBattle;
                OnInitializeItem( item, 0, i );
            }

            scroll.SortBasedOnScrollMovement();
            scrollView.enabled = true;
            scrollView.ResetPosition();

            // Only more than 5 objects turns on the slider and dragging; otherwise both stay off.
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
            // realIndex indexes histories directly and must stay within the range set in OnActive.
            obj.GetComponent<ColosseumHistoryItem>().data = histories[realIndex];
        }

        private void StartBattle( ColosseumHistoryItem item )
        {
            if( item == null )
            {
                return;
            }
            // Replays without a request only when the same row object still holds the same data
            // and a direction is loaded. Recycled rows showing other data trigger a request.
            if( currentItem == item && currentData == item.data && battleDirection != null )
            {
                battleLoader.BattleStart( battleDirection, 0, 0, false, false,false );
            }
            else
            {
                // Cleared first, so a repeat tap during a pending request does not replay the
                // earlier battle.
                battleDirection = null;
                currentItem = item;
                currentData = item.data;
                DefaultService protocol = new DefaultService();
                protocol.url = "freebattle/choice/history/replay/";
                protocol.request.param.Add( "no", item.data.no.ToString() );
                protocol.onRecieveResponse += OnReceiveBattleData;
                ProtocolManager.Request( protocol );
            }
        }

        public void OnReceiveBattleData( ProtocolServiceBase service )
        {
            object o;
            // A missing status, or any status other than "0", stops here and nothing plays.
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
                // Stored for repeat taps in StartBattle.
                battleDirection = new BattleData.BattleDirection( o as IDictionary<string, object> );
                battleLoader.BattleStart(battleDirection, 0, 0, false, false,false );
            }
        }

        public void OnHistoryBattleFinish()
        {
            // Restores the header and footer after a replay ends.
            MonoSingleton<SceneManager>.instance.ShowHeader(false);
            MonoSingleton<SceneManager>.instance.ShowFooter(false);
        }



        public void OnPressReturn()
        {
            // Goes back to the free-battle home content.
            SetContent( CONTENT.HOME, null );
        }

    }
}
