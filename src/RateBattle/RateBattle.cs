/*
 * Controls the rate-battle scene. Awake links each panel to this controller and hides the main and
 * mask panels. OnStartScene stores the BootParam and loads the background bundle, and OnLoadAsset
 * then shows the main panel and applies the background. With a BootParam, it requests rate data
 * from the server and opens the requested panel once the response arrives; otherwise it opens HOME
 * directly. Panel switches go through SetContent, which raises a mask until the panel's show
 * animation finishes. The class also relays battle playback results and creates and destroys the
 * chat stamp UI.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtocolService;
using Commons;

namespace RateBattle {
    // ブート用パラメータ
    public class BootParam {
        // 表示パネル情報
        public BattlePanel.CONTENT content;

        // Constructor
        public BootParam(){}

        // Constructor
        public BootParam( BattlePanel.CONTENT content ){
            this.content = content;
        } 
    }

    //////////////////////////////////////////////////////////////
    // レートバトル
    //////////////////////////////////////////////////////////////
    public class RateBattle : MonoBehaviour {
        /// <summary>
        /// GetPanel searches this list by content value, so the first panel with a matching value
        /// wins.
        /// </summary>
        [SerializeField] List<BattlePanel> panels = new List<BattlePanel>();                //<! パネル[Editor設定]
        [SerializeField] List<UITexture> bgTextures = new List<UITexture>();                //<! 背景テクスチャ[Editor設定]
        [SerializeField] AssetBundleLoader loader;
        [SerializeField] GameObject mainPanel;
        [SerializeField] RateBattlePlay battlePlay;
        [SerializeField] GameObject maskPanel;
        [SerializeField] UIPanel stampChatParent;
        [SerializeField] GameObject stampChatPrefab;
        [HideInInspector] public RateBattleData battleData;                                 //<! レートバトルデータ
        [HideInInspector] public BattleStatus battleStatus;                                 //<! レートバトル状態
        [HideInInspector] public BattleResult battleResult;                                 //<! レートバトル結果
        [HideInInspector] public Texture2D closedTexture;                                   //<! フィールドが閉じているときのテクスチャ
        [HideInInspector] public bool battalionTournament;									//! 師団戦トーナメント中判定
        [HideInInspector] internal RateBattleChatStamp chat;								//! 対戦ルームにおけるチャットUI
        private EventDelegate.Callback onReload;
        /// <summary>
        /// Holds the callback from the latest PlayBattle call; a later call replaces it.
        /// </summary>
        private EventDelegate.Callback onBattleFinishe;
        private BootParam bootParam;
        
        //////////////////////////////////////////////////////////////
        // Callbacks
        //////////////////////////////////////////////////////////////
        void Awake() {
            // Every panel gets a reference to this controller before any panel is shown.
            foreach( BattlePanel panel in this.panels) panel.Init( this );
            this.mainPanel.gameObject.SetActive( false );
            this.maskPanel.gameObject.SetActive( false );
        }

        // パラメータ受け渡し
        public void OnStartScene( object param ) {
            // A param that is not a BootParam becomes null, which later selects the HOME path in
            // OnLoadAsset.
            this.bootParam = param as BootParam;

            MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton( Footer.TYPE.BATTLE );

            // The loader is cleared and given only the background bundle; OnLoadAsset reads the
            // "bg" object from that same path.
            loader.Clear();
            loader.Add( "common_bg/common_bg_23" );
            loader.Load( true );
        }

        // 画像取得完了通知
        public void OnLoadAsset() {
            this.mainPanel.gameObject.SetActive( true );
            // Every background texture receives the same loaded Texture2D.
            foreach( var texture in this.bgTextures ) texture.mainTexture = loader.LoadObject( "common_bg/common_bg_23", "bg" ) as Texture2D; 
            // With a BootParam, the panel is opened in OnRecieveRateBattle after the data arrives;
            // without one, HOME opens at once with "reload" as its param.
            if( this.bootParam != null ){
                RequestRateBattle( OnRecieveRateBattle  );
                MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0.0f );
            }else{
                this.SetContent( null, BattlePanel.CONTENT.HOME, "reload" );
            }
        }

        // Battle情報を再取得
        public void RequestRateBattle( ProtocolService.ProtocolServiceBase.OnRecieveResponse handler ){
            // A new service is built on every call, and the caller supplies the response handler.
            var service			= new ProtocolService.DefaultService();
            service.url			= "rate/";
            service.onRecieveResponse += handler;
            service.isLoading	= false;
            ProtocolManager.Request( service );
        }

        // 受け取り終了コールバック
        void OnRecieveRateBattle( ProtocolServiceBase service ){
            // Each response replaces the whole battleData. The panel is then chosen from
            // bootParam.content with no outgoing panel (curr is null).
            this.battleData	= new RateBattleData( service.responseObject.param );
            this.SetContent( null, this.bootParam.content, string.Empty );
        }

        // バトル再生
        public void PlayBattle( BattleData.BattleDirection direct, EventDelegate.Callback callback ){
            this.onBattleFinishe = callback;
            // battlePlay calls the private OnBattleFinished, which forwards to the stored
            // callback; a null callback is allowed.
            this.battlePlay.Play( direct, OnBattleFinished );
        }
        // バトル結果通知
        void OnBattleFinished() {
            if ( this.onBattleFinishe != null ) this.onBattleFinishe();
        }

        // パネル取得
        private BattlePanel GetPanel( BattlePanel.CONTENT cont ){
            foreach( var panel in this.panels ){
                if( panel.content == cont ) return panel;
            }
            // Null here makes SetContent do nothing.
            return null;
        }
        // コンテンツ切り替え
        public void SetContent( BattlePanel curr, BattlePanel.CONTENT next, object param ) {
            SetContent( curr, GetPanel(next), param );
        }
        public void SetContent( BattlePanel curr, BattlePanel next, object param ) {
            // An unknown panel shows nothing and leaves the mask unchanged.
            if( next != null ){
                // The mask is turned on before Show and turned off in OnAnimationFinished, so it
                // covers the whole transition.
                this.maskPanel.gameObject.SetActive( true );
                next.Show( curr, OnAnimationFinished, param );
            }
        }
        // コンテンツ表示終了通知
        private void OnAnimationFinished( BattlePanel panel ){
            this.maskPanel.gameObject.SetActive( false );
        }
        // 戻るボタン押下
        public void OnPressReturn() {
            MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.BattleTop, null );
            MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButtonFast( Footer.TYPE.BATTLE );
        }

        // チャットスタンプUIを生成
        internal void InstantiateChatInterface( RoomStatus roomStatus ){
        	// The prefab is instantiated as a child of stampChatParent, and that same panel is
        	// passed to Init.
        	chat = NGUITools.AddChild( this.stampChatParent.gameObject, this.stampChatPrefab ).GetComponent<RateBattleChatStamp>();
        	chat.Init( roomStatus, stampChatParent );
        }

        // チャットスタンプUIを リソース解放と同時に破棄
        internal void DestroyChatUI(){
        	// The null check lets this run when no chat exists, and clearing the reference makes
        	// repeated calls do nothing.
        	if( chat != null ){
        		Destroy( chat.gameObject );
        		chat = null;
        	}
        }
    }
}
