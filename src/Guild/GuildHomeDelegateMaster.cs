/*
 * Runs the confirm step for handing guild master authority to one member. InitAndShow fills the
 * member panel and stores the uid, OnClickOk posts that uid to guild/delegateauth/, and
 * OnReceiveOk turns the response into a message dialog while hiding this panel. The dialog's OK
 * then either changes scene to the guild entry or reactivates the member list, depending on the
 * moveHome flag set from the response. InitAndShow must run before OnClickOk, because userId and
 * parent are only set there. It also clears the dialog's OK callbacks, so only the callback added
 * by the next response fires.
 */
using UnityEngine;
using Commons;
using System;

namespace Guild
{
    /// <summary>
    /// Delegate master.
    /// </summary>
    public class GuildHomeDelegateMaster : MonoBehaviour
    {
        [SerializeField] private GuildMemberUserInfo memberInfo;
        [SerializeField] private UILabel labelCaption;
        [SerializeField] private UILabel labelValue;
        [SerializeField] private GuildMessageDialog msgDialog;

        /// <summary>
        /// ユーザーID
        /// </summary>
        /// <remarks>OnClickOkしたときに呼ばれるメソッド用に格納しておく</remarks>
        public string userId;

        /// <summary>
        /// 「OKに成功した場合にギルトトップに移動するかどうか」の判定フォラグ
        /// </summary>
        private bool moveHome;

        /// <summary>
        /// Member list panel that opened this one; cancel, close and an unsuccessful delegation all
        /// reactivate it.
        /// </summary>
        private GuildHomeMemberList parent;

        /// <summary>
        /// Inits the and show.
        /// </summary>
        /// <param name="memberList">Member list.</param>
        /// <param name="asset">Asset.</param>
        /// <param name="data">Data.</param>
        /// <param name="infoType">Info type.</param>
        public void InitAndShow(GuildHomeMemberList memberList, CharacterIconAsset asset, GuildData.GuildMember data, int infoType)
        {
            this.parent = memberList;
            // Cleared on every open so that a callback added by an earlier response is not run
            // again when the dialog's OK is next pressed.
            this.msgDialog.onOkBtn.Clear();

            // With null data only parent is stored and the callbacks cleared; the panel stays
            // hidden and userId keeps its previous value.
            if (data != null)
            {
                this.memberInfo.Init(asset, data);
                this.userId = data.uid;

                // Reset on each open; only a permstatus of 0 in OnReceiveOk sets it to true again.
                this.moveHome = false;

                this.labelCaption.text = string.Empty;
                this.labelValue.text = string.Empty;

                this.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 「ユーザー情報」ダイアログの[OK]ボタンを押下した際の処理
        /// </summary>
        public void OnClickOk()
        {
            // Sends only the stored uid. The request's own loading display is switched off, so the
            // connect loading is shown by hand after the request is issued, and OnReceiveOk hides
            // it as its first step.
            var service = new ProtocolService.DefaultService();
            service.url = "guild/delegateauth/";
            service.request.param.Add("uid", userId);
            service.onRecieveResponse += OnReceiveOk;
            service.isLoading = false; // ローディングは既に表示済みなので不要
            ProtocolManager.Request(service);

            // ローディング表示
            MonoSingleton<SceneManager>.instance.ShowLoading(true,
                                                             Loading.TYPE.CONNECT,
                                                             0.0f);
        }

        /// <summary>
        /// 「ユーザー情報」ダイアログの[キャンセル]ボタンを押下した際の処理
        /// </summary>
        public void OnClickCancel()
        {
            // Cancel hides this panel and returns to the member list without sending anything.
            this.gameObject.SetActive(false);
            this.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// 委譲処理が成功した際の処理
        /// </summary>
        /// <param name="service">プロトコルサービス</param>
        public void OnReceiveOk(ProtocolService.ProtocolServiceBase service)
        {
            // ローディング非表示
            MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);

            // レスポンスを取得
            var response = service.responseObject.param;
            object resValue;
            EventDelegate eventDelegate;

            // A missing status key leaves 0, so the response counts as accepted and permstatus
            // decides the message.
            int status = 0;
            if (response.TryGetValue("status", out resValue))
            {
                status = int.Parse(resValue.ToString());
            }

            // A missing permstatus key leaves -1, which falls to the default case and shows
            // GLD_ERROR.
            int permStatus = -1;
            if (response.TryGetValue("permstatus", out resValue))
            {
                permStatus = int.Parse(resValue.ToString());
            }

            // A non-zero status leads only to the guild top; the dialog is shown and its OK
            // moves there.
            if (status != 0)
            {
                eventDelegate = new EventDelegate(this, "OnClickDialogOkToEntry");
                this.msgDialog.onOkBtn.Add(eventDelegate);
                this.msgDialog.Init(Localization.Get("GLD_MASTER_DELEGATE"),
                                    Localization.Get("GLD_IS_DROPPED"));
                this.msgDialog.gameObject.SetActive(true);
            }
            else
            {
                // コールバックする関数を渡し
                eventDelegate = new EventDelegate(this, "OnClickDialogOk");
                this.msgDialog.onOkBtn.Add(eventDelegate);

                // Only permstatus 0 sets moveHome. So 0 leads from the dialog's OK to the guild
                // entry scene, while for example 2 shows GLD_NOT_GUILD_MEMBER and OK goes back to
                // the member list.
                switch (permStatus)
                {
                    case 0:
                        this.moveHome = true;
                        this.msgDialog.Init(Localization.Get("GLD_MASTER_DELEGATE"),
                                            Localization.Get("GLD_MASTER_DELEGATED"));
                        break;
                    case 1:
                        this.msgDialog.Init(Localization.Get("GLD_MASTER_DELEGATE"),
                                            Localization.Get("GLD_UNAUTHORIZED"));
                        break;
                    case 2:
                        this.msgDialog.Init(Localization.Get("GLD_MASTER_DELEGATE"),
                                            Localization.Get("GLD_NOT_GUILD_MEMBER"));
                        break;
                    default:
                        this.msgDialog.Init(Localization.Get("GLD_MASTER_DELEGATE"),
                                            Localization.Get("GLD_ERROR"));
                        break;
                }

                // ダイアログ表示
                this.msgDialog.gameObject.SetActive(true);
            }

            // Hidden in both branches; the member list also stays hidden until one of the dialog's
            // OK handlers runs.
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// 委譲専用のダイアログのやつ
        /// </summary>
        public void OnClickDialogOk()
        {
            // The dialog is hidden first; which screen follows depends on moveHome from the last
            // response.
            this.msgDialog.gameObject.SetActive(false);

            // フラグに従って実行
            // ①委譲成功の場合、Guildトップ遷移
            if (this.moveHome)
            {
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
            }
            // ②委譲失敗の場合、メンバー一覧に戻る
            else
            {
                this.parent.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// [OK]押下→　サーバーに保存されてないので、問答無用でトップ遷移
        /// 全部の処理が終わった後に、実行。ギルドトップに遷移。
        /// </summary>
        public void OnClickDialogOkToEntry()
        {
            // Registered only when status is non-zero; it changes scene without hiding the dialog
            // or this panel first.
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
        }

        /// <summary>
        /// [閉じるボタン]押下→　メンバー一覧に戻る
        /// 閉じる
        /// </summary>
        public void OnClickClose()
        {
            // Same as OnClickCancel: hides this panel and reactivates the member list.
            this.gameObject.SetActive(false);
            this.parent.gameObject.SetActive(true);
        }
    }
}
