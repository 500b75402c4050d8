/*
 * Base class for the screens that the FreeBattle controller swaps in and out. Init hides the panel
 * and links it to the controller, whose battleData and roomData every panel reads and replaces
 * through the protected properties. Show stores the previous panel, the open callback and the
 * parameter, and goes on to OnShowReady only when IsReady returns true; a panel returning false
 * must call OnShowReady itself later, as OnLoadAsset does. OnShowReady hides the previous panel,
 * and its close callback OnHide then deactivates that panel, activates this one, runs OnActive and
 * fires the open callback.
 */
using UnityEngine;

namespace FreeBattle
{
    // パネル
    public class BattlePanel : MonoBehaviour
    {
        // コンテンツ
        public enum CONTENT
        {
            /// <summary>
            /// FreeBattle.GetPanel matches each value against a panel's content field and takes the
            /// first match in its list; a value that no panel carries makes SetContent do nothing.
            /// </summary>
            HOME,
            ROOM,     // ばとるルーム
            FIND,     // 対戦相手探し
            PARTY,    // 編成
            GUILD,    // ギルド対抗戦
            ADMIN,    // 管理
            SUBSCRIBE, // 見学者
            CLOSED,
            BATTALION, // 大隊コロシアム

            HISTORY,
            ADMINHISTORY,
            CHOICEHISTORY,
        };
        
        // コールバック
        public delegate void Callbak(BattlePanel panel);


        //inspecter
        public CONTENT content;

        /// <summary>
        /// Only the forward flag is used here: OnFinished reads it to choose between the open and
        /// the close callback.
        /// </summary>
        [SerializeField]
        protected UIAnimation anim;

        // inspector以外
        protected FreeBattle parent;
        protected object fparam;
        /// <summary>
        /// Supplied by the controller, which lowers its input mask in it, so the mask stays up
        /// until this fires.
        /// </summary>
        protected Callbak onOpen;
        protected Callbak onClose;
        protected BattlePanel from;
        
        // 準備の完了
        public virtual bool IsReady(){ return true; }
        
        // 有効になった時
        public virtual void OnActive(){}
        
        // 対戦データを受け取った
        public virtual void OnBattleData(){}
        
        // 親のバトルデータ
        protected FreeBattleData battleData
        {
            get
            {
                // Forwards to the controller, so a panel used before Init throws because parent is
                // still null.
                return parent.battleData;
            }
            set
            {
                parent.battleData = value;
            }
        }
        
        // 親のルームデータ
        protected BattleRoomData roomData
        {
            get
            {
                return parent.roomData;
            }
            set
            {
                parent.roomData = value;
            }
        }


        public void Init(FreeBattle panel)
        {
            gameObject.SetActive(false);
            parent = panel;
        }



        public void Show(BattlePanel from, Callbak callback, object param)
        {
            fparam = param;
            this.from = from;
            this.onOpen = callback;
            
            // When false, the transition waits until something later calls OnShowReady.
            if(IsReady())
            {
                OnShowReady();
            }
        }

        public void SetContent(BattlePanel cont, object param = null)
        {
            parent.SetContent(this, cont, param);
        }

        public void SetContent(CONTENT cont, object param = null)
        {
            parent.SetContent(this, cont, param);
        }


        public void OnShowReady()
        {
            // With no previous panel, or when the panel re-shows itself, there is nothing to hide,
            // so OnHide runs directly with no panel to deactivate.
            if(from != null && from != this)
            {
                from.Hide(OnHide);
            }
            else
            {
                OnHide(null);
            }
        }

        // コンテンツアニメ完了
        private void OnHide(BattlePanel from)
        {
            if(from != null && from != this)
            {
                from.gameObject.SetActive(false);
            }
            
            // A panel that is already active only reruns OnActive and the open callback; an
            // inactive one is activated first and opens through OnFinished with forward set.
            if(gameObject.activeSelf == false)
            {
                gameObject.SetActive(true);
                anim.forward = true;
                OnActive();
                OnFinished();
            }
            else
            {
                OnActive();

                if(onOpen != null)
                {
                    onOpen(this);
                }
            }
        }

        private void Hide(Callbak callback)
        {
            // Calls back only while active; for an inactive panel nothing further happens.
            if(gameObject.activeSelf)
            {
                onClose = callback;
                anim.forward = false;
                OnFinished();
            }
        }
        
        private void OnFinished()
        {
            if(anim.forward)
            {
                if(onOpen != null)
                {
                    onOpen(this);
                }
            }
            else if(onClose != null)
            {
                onClose(this);
            }
        }

        // アセットロード完了
        public virtual void OnLoadAsset()
        {
            // Default path after asset loading: it removes the loading indicator and resumes the
            // transition.
            MonoSingleton<SceneManager>.instance.HideLoading();
            OnShowReady();
        }

        // バトル開始
        protected void ExecuteBattle(BattleData.BattleDirection direct)
        {
            // The virtual OnBattleFinished is passed, so subclasses receive the end of the battle.
            parent.PlayBattle(direct, OnBattleFinished);
        }

        // バトル完了
        public virtual void OnBattleFinished()
        {
            MonoSingleton<SceneManager>.instance.ShowHeader(false);
            MonoSingleton<SceneManager>.instance.ShowFooter(false);
        }

        // button
        public void OnPressHome()
        {
            SetContent(CONTENT.HOME);
        }

        public void OnPressHelp()
        {

        }





    }
}
