/*
 * ProtectEventData turns a reply dictionary into typed fields, and ProtectEventPanel is the base
 * for the event's sub-screens. Show stores the caller's param and open callback, then goes
 * straight on through OnShowReady if IsReady returns true; otherwise the subclass calls
 * OnShowReady once its data arrives. OnShowReady hides the previous panel and, through that
 * panel's close callback, activates this one, runs OnActive and finally the open callback.
 * anim.forward decides whether OnFinished fires the open or the close callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ProtectEvent
{
    public class ProtectEventData
    {
        public ProtectEventData(IDictionary<string, object> data, BonusData.Loaders loaders = null)
        {
            // A null dictionary keeps every default: empty URLs, numbering 1, zero ids and remain,
            // null topics.
            if (data == null) { return; }
            object value;
            if (data.TryGetValue("tips_imgurl", out value))
            {
                this.tipsImgUrl = value.ToString();
            }
            if (data.TryGetValue("banner_imgurl", out value))
            {
                this.bannerImgUrl = value.ToString();
            }
            // Values are parsed from their string form, so boxed numbers and numeric strings both
            // work; text that is not an integer throws FormatException.
            if (data.TryGetValue("numbering", out value))
            {
                this.numbering = int.Parse(value.ToString());
            }
            if (data.TryGetValue("collaboid", out value))
            {
                this.collaboid = int.Parse(value.ToString());
            }
            if (data.TryGetValue("evid", out value))
            {
                this.evid = int.Parse(value.ToString());
            }
            if (data.TryGetValue("remain", out value))
            {
                this.remain = int.Parse(value.ToString());
            }
            // Topics stay null when the key is absent, which OnPressTarget and OnPressDetail check
            // for.
            if (data.TryGetValue("announce_target", out value))
            {
                this.announceTarget = new AnnounceData.Topic(value as IDictionary<string, object>);
            }
            if (data.TryGetValue("announce_detail", out value))
            {
                this.announceDetail = new AnnounceData.Topic(value as IDictionary<string, object>);
            }
        }

        public string tipsImgUrl = string.Empty;
        public string bannerImgUrl = string.Empty;
        public int numbering = 1;
        public int collaboid, evid;
        public int remain; // sec
        public AnnounceData.Topic announceTarget, announceDetail;
    }

    public class ProtectEventPanel : MonoBehaviour
    {
        /// <summary>
        /// ProtectEvent looks panels up by this value.
        /// </summary>
        public enum CONTENT
        {
            TOP,
        }

        public CONTENT content;

        public virtual string title { get { return string.Empty; } }

        /// <summary>
        /// Reads the owner's data, so Init must have run first.
        /// </summary>
        public ProtectEventData eventData { get { return parent.eventData; } }

        [SerializeField]
        protected UIAnimation anim;
        [SerializeField]
        protected AssetBundleLoader loader;
        [SerializeField]
        protected UIScrollView scrollView;
        [SerializeField]
        protected UISlider scrollBar;

        protected ProtectEvent parent;
        /// <summary>
        /// Param of the last Show; IsReload compares it with "reload".
        /// </summary>
        protected object fparam;
        public delegate void Callbak(ProtectEventPanel panel);
        protected Callbak onOpen;
        protected Callbak onClose;

        protected ProtectEventPanel from;

        /// <summary>
        /// Becomes true after the first activation, so IsReload is true until then.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// 表示の準備ができたか
        /// 		true:準備ok、OnActive()が呼ばれます
        /// 		false:準備できていない、OnActive()後で呼び出されます、Show()後RequestWebAPI()の処理は多、後OnReady()で表示できるようになる
        /// </summary>
        /// <returns></returns>
        public virtual bool IsReady() { return true; }

        public virtual void OnActive() { }
        public virtual void OnHide() { }

        public virtual void OnBattleData() { }

        /// <summary>
        /// イベント主要画面を初期化
        /// </summary>
        public void Init(ProtectEvent panel)
        {
            gameObject.SetActive(false);
            parent = panel;
        }

        /// <summary>
        /// When IsReady returns false the subclass must call OnShowReady itself later, or the panel
        /// is never activated.
        /// </summary>
        public void Show(ProtectEventPanel from, Callbak callback, object param)
        {
            fparam = param;
            this.from = from;
            this.onOpen = callback;
            if (IsReady()) { OnShowReady(); }
        }

        public void SetContent(ProtectEventPanel cont, object param = null)
        {
            parent.SetContent(this, cont, param);
        }
        public void SetContent(CONTENT cont, object param = null)
        {
            parent.SetContent(this, cont, param);
        }

        public void OnShowReady()
        {
            // With a different previous panel, that panel is hidden first and calls OnHide back;
            // otherwise (first show, or reshowing itself) OnHide runs directly with null.
            if (from != null && from != this)
            {
                from.Hide(OnHide);
            }
            else
            {
                OnHide(null);
            }
        }

        /// <summary>
        /// E.g. after the first show, Show with "reload" gives true and Show with null gives false.
        /// </summary>
        public bool IsReload()
        {
            //  一度も初期化されていない　または　”reload”コンテンツの指定が来た場合にリロードする
            return !initialized || (fparam as string == "reload");
        }

        /// <summary>
        /// Deactivates the outgoing panel and calls its virtual OnHide. An inactive panel is
        /// activated, set to forward and runs OnActive before initialized is set, so OnActive still
        /// sees IsReload true on the first show; an already active panel just reruns OnActive and
        /// the open callback.
        /// </summary>
        private void OnHide(ProtectEventPanel from)
        {
            if (from != null && from != this)
            {
                from.gameObject.SetActive(false);
                from.OnHide();
            }
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                anim.forward = true;
                OnActive();
                initialized = true;
                OnFinished();
            }
            else
            {
                OnActive();
                if (onOpen != null) { onOpen(this); }
            }
        }

        /// <summary>
        /// Nothing runs, callback included, when this panel is already inactive.
        /// </summary>
        private void Hide(Callbak callback)
        {
            if (gameObject.activeSelf)
            {
                onClose = callback;
                anim.forward = false;
                OnFinished();
            }
        }

        private void OnFinished()
        {
            // forward means opening, so the open callback fires; otherwise the stored close
            // callback does.
            if (anim.forward)
            {
                if (onOpen != null) { onOpen(this); }
            }
            else
            {
                if (onClose != null) { onClose(this); }
            }
        }

        /// <summary>
        /// For subclasses that load assets: hides the overlay, then continues the show.
        /// </summary>
        public virtual void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading();
            OnShowReady();
        }

        public void OnPressHelp()
        {
        }
    }
}
