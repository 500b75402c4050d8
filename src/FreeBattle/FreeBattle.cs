/*
 * Scene controller for the free battle screens. Awake links every listed panel and hides the main
 * and mask objects; OnStartScene keeps the BootParam and starts loading the background bundle.
 * OnLoadAsset applies that background and opens the first panel: after a freebattle request when a
 * BootParam was given, or at once on HOME otherwise. SetContent looks a panel up by content and
 * shows it with the mask raised until the panel's open callback lowers it. battleData and roomData
 * are the state the panels share, and PlayBattle relays a battle's end to the panel that asked for
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtocolService;


namespace FreeBattle
{
    // スタートシーン用パラメータ
    public class BootParam
    {
        /// <summary>
        /// The panel opened once the freebattle response arrives; whether a BootParam is present
        /// decides if that request is made at all.
        /// </summary>
        public BattlePanel.CONTENT content;

        public BootParam()
        {
        }

        public BootParam(BattlePanel.CONTENT content)
        {
            this.content = content;
        }
    }


    public class FreeBattle : MonoBehaviour
    {
        [SerializeField]
        private AssetBundleLoader loader;
        [SerializeField]
        private GameObject mainPanel;
        [SerializeField]
        private FreeBattlePlay battlePlay;
        [SerializeField]
        private GameObject maskPanel;
        [SerializeField]
        private List<BattlePanel> panels = new List<BattlePanel>();
        [SerializeField]
        private List<UITexture> bgTextures = new List<UITexture>();
            
        private EventDelegate.Callback onReload;
        private EventDelegate.Callback onBattleFinishe;

        [HideInInspector]
        public FreeBattleData battleData;

        [HideInInspector]
        public BattleRoomData roomData;

        [HideInInspector]
        public Texture2D closedTexture;

        [HideInInspector]
        public bool battalionTournament;

        private BootParam bootParam;



        private void Awake()
        {
            // パネルの初期化
            foreach(var panel in panels)
            {
                // Init deactivates each panel and gives it this controller; a panel missing from
                // this list has no parent.
                panel.Init(this);
            }
            
            mainPanel.gameObject.SetActive(false);
            maskPanel.gameObject.SetActive(false);
        }
        

        //----------------------------------------------------------------------
        // ロードと起動
        //----------------------------------------------------------------------
        public void OnStartScene(object param)
        {
            // ブート情報を格納して
            bootParam = param as BootParam;
            
            // Footerのアクティブボタンを切り替えて
            MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton(Footer.TYPE.BATTLE);
            
            // アセットのロード開始
            loader.Clear();
            // OnLoadAsset reads this same bundle path back, so the two strings must match.
            loader.Add("common_bg/common_bg_7");
            loader.Load();
        }

        // アセットロード完了
        public void OnLoadAsset()
        {
            mainPanel.gameObject.SetActive(true);
            
            // 背景設定
            foreach(var bg in bgTextures)
            {
                bg.mainTexture = loader.LoadObject("common_bg/common_bg_7", "bg") as Texture2D;
            }

            // リクエスト＆オープン開始
            if(bootParam != null)
            {
                // Data is requested first only when a BootParam exists; its content is opened from
                // the response.
                RequestFreeBattle(OnRecieveFreeBattle);
                MonoSingleton<SceneManager>.instance.ShowLoading(true);
            }
            else
            {
                // No previous panel is passed, so nothing is hidden, and HOME receives the string
                // reload as its parameter.
                SetContent(null, BattlePanel.CONTENT.HOME, "reload");
            }
        }




        //----------------------------------------------------------------------
        // 自由対戦リクエスト
        //----------------------------------------------------------------------
        public void RequestFreeBattle(ProtocolServiceBase.OnRecieveResponse handler)
        {
            var service = new DefaultService();
            service.url = "freebattle/";
            service.onRecieveResponse += handler;
            service.isLoading = false;
            ProtocolManager.Request(service);
        }
        
        // 受信
        private void OnRecieveFreeBattle(ProtocolServiceBase service)
        {
            // data解析
            battleData = new FreeBattleData(service.responseObject.param);
            // Replaces the shared battleData before the target panel opens, so that panel sees the
            // new data.
            SetContent(null, bootParam.content, string.Empty);
        }




        //----------------------------------------------------------------------
        // バトル開始
        //----------------------------------------------------------------------
        public void PlayBattle(BattleData.BattleDirection direct, EventDelegate.Callback callback)
        {
            // Only one callback is held; a second PlayBattle before the first one ends replaces
            // it.
            onBattleFinishe = callback;
            battlePlay.Play(direct, OnBattleFinished);
        }

        // バトル完了
        private void OnBattleFinished()
        {
            if(onBattleFinishe != null)
            {
                onBattleFinishe();
            }
        }



        //----------------------------------------------------------------------// 
        // コンテンツ変更

        // パネルからコンテンツを取得
        private BattlePanel GetPanel(BattlePanel.CONTENT cont)
        {
            // Linear search that returns the first panel with this content, or null.
            foreach(var panel in panels)
            {
                if(panel.content == cont)
                {
                    return panel;
                }
            }
            
            return null;
        }
        
        // コンテンツ変更
        public void SetContent(BattlePanel curr, BattlePanel.CONTENT next, object param)
        {
            SetContent(curr, GetPanel(next), param);
        }

        public void SetContent(BattlePanel curr, BattlePanel next, object param)
        {
            // A null target, such as a content with no panel, is ignored and the mask stays down.
            if(next != null)
            {
                maskPanel.gameObject.SetActive(true);
                // OnAnimationFinished serves as the panel's open callback, so the mask lifts when
                // the panel opens.
                next.Show(curr, OnAnimationFinished, param);
            }
        }

        // アニメ終了
        private void OnAnimationFinished(BattlePanel panel)
        {
            maskPanel.gameObject.SetActive(false);
        }



        // 戻る
        public void OnPressReturn()
        {
            // Leaves this scene for the battle top scene.
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleTop);
            MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButtonFast(Footer.TYPE.BATTLE);
        }
    }
}
