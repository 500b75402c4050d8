/*
 * Runs the confirm panel for one listed user, with two separate actions. OnClickOk posts the uid
 * to guild/invite/, and OnClickBookmark posts the uid with ctrlFlag to guild/bookmark/ to add or
 * remove a favorite. Each response has its own handler that hides this panel, opens the shared
 * message dialog and, for some result codes, updates the parent list: invites remove the user,
 * bookmarks change the user's bookmark flag. A non-zero status makes the dialog's OK change to the
 * guild entry scene; otherwise OK returns to the member list. InitAndShow must run first to set
 * userId, ctrlFlag and parent.
 */
using UnityEngine;
using Commons;

namespace Guild
{
    /// <summary>
    /// 招待一覧 confirm.
    /// </summary>
    public class GuildHomeInviteConfirm : MonoBehaviour
    {
        [SerializeField] private GuildMemberUserInfo memberInfo;
        [SerializeField] private UILabel favHp;
        [SerializeField] private UILabel favAtk;
        [SerializeField] private UILabel favDef;
        [SerializeField] private UILabel favSpd;
        [SerializeField] private UILabel labelBookmark;
        [SerializeField] private GuildMessageDialog msgDialog;

        /// <summary>
        /// ユーザーID
        /// </summary>
        /// <remarks>OnClickOkしたときに呼ばれるメソッド用に格納しておく</remarks>
        public string userId;

        /// <summary>
        /// フォロー状態⇔未フォロー状態変更フラグ
        /// </summary>
        public int ctrlFlag;

        /// <summary>
        /// List that opened this panel; invite results remove entries from it, bookmark results
        /// change flags on it, and it is reactivated when this panel or the dialog closes.
        /// </summary>
        private GuildHomeMemberList parent;

        /// <summary>
        /// Inits the and show.
        /// </summary>
        /// <param name="memberList">Member list.</param>
        /// <param name="asset">Asset.</param>
        /// <param name="data">Data.</param>
        public void InitAndShow(GuildHomeMemberList memberList, CharacterIconAsset asset, GuildData.GuildMember data)
        {
            this.parent = memberList;
            // Cleared on each open so that only the callback added by the next response is
            // attached to the dialog's OK.
            this.msgDialog.onOkBtn.Clear();

            // With null data the panel is not shown, and userId and ctrlFlag keep their values
            // from the previous open.
            if (data != null)
            {
                this.userId = data.uid;

                // フォロー状態なら、未フォロー状態にする
                this.ctrlFlag = 1 - data.bookmarkFlag;

                // Example: bookmarkFlag 0 gives ctrlFlag 1, shows the add label and later sends
                // "1"; bookmarkFlag 1 gives 0, shows the remove label and sends "0".
                if (ctrlFlag > 0)
                {
                    this.labelBookmark.text = Localization.Get("GLD_ADD_FAVORITE");
                }
                else
                {
                    this.labelBookmark.text = Localization.Get("GLD_REMOVE_FAVORITE");
                }

                this.memberInfo.Init(asset, data);
                this.favHp.text = data.hp.ToString();
                this.favAtk.text = data.atk.ToString();
                this.favDef.text = data.def.ToString();
                this.favSpd.text = data.spd.ToString();
                this.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 「ユーザー情報」ダイアログの[OK]ボタンを押下した際の処理
        /// </summary>
        public void OnClickOk()
        {
            // The invite sends only the uid; ctrlFlag is not used. The loading overlay is shown by
            // hand after the request, since isLoading is switched off.
            var service = new ProtocolService.DefaultService();
            service.url = "guild/invite/";
            service.request.param.Add("uid", this.userId);
            service.onRecieveResponse += OnReceiveOk;
            service.isLoading = false; // ローディングは既に表示済みなので不要
            ProtocolManager.Request(service);

            // ローディング表示
            MonoSingleton<SceneManager>.instance.ShowLoading(true,
                                                             Loading.TYPE.CONNECT,
                                                             0.0f);
        }

        /// <summary>
        /// 「ユーザー情報」ダイアログの[お気に入り]ボタンを押下した際の処理
        /// </summary>
        public void OnClickBookmark()
        {
            // Sends ctrlFlag as decimal text next to the uid; OnReceiveBookmark hides the loading
            // shown below.
            var service = new ProtocolService.DefaultService();
            service.url = "guild/bookmark/";
            service.request.param.Add("uid", this.userId);
            service.request.param.Add("ctrl_flg", this.ctrlFlag.ToString());
            service.onRecieveResponse += OnReceiveBookmark;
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
        /// 招待処理が成功した際の処理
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

            // A missing status key leaves 0, so the response counts as accepted and invstatus
            // decides the message.
            int status = 0;
            if (response.TryGetValue("status", out resValue))
            {
                status = int.Parse(resValue.ToString());
            }

            // A missing invstatus key leaves -1, which falls to the default case and shows
            // GLD_ERROR.
            int invStatus = -1;
            if (response.TryGetValue("invstatus", out resValue))
            {
                invStatus = int.Parse(resValue.ToString());
            }

            // A non-zero status shows an error dialog whose OK button jumps to the guild top.
            if (status != 0)
            {
                eventDelegate = new EventDelegate(this, "OnClickDialogOkToEntry");
                this.msgDialog.onOkBtn.Add(eventDelegate);
                this.msgDialog.Init(Localization.Get("GLD_INVITE"),
                                    Localization.Get("GLD_IS_DROPPED"));
                this.msgDialog.gameObject.SetActive(true);
            }
            else
            {
                // コールバックする関数を渡し
                eventDelegate = new EventDelegate(this, "OnClickDialogOk");
                this.msgDialog.onOkBtn.Add(eventDelegate);

                // Codes 0, 2, 3, 4, 5 and 8 remove the user from the parent list; for example, 0
                // removes them and shows GLD_INVITED. Codes 1, 6, 7 and unknown codes leave the
                // list as it was and only show a message.
                switch (invStatus)
                {
                    case 0:
                        this.parent.RemoveMemberData(this.userId);
                        this.msgDialog.Init(Localization.Get("GLD_INVITE"),
                                            Localization.Get("GLD_INVITED"));
                        break;
                    case 1:
                        this.msgDialog.Init(Localization.Get("GLD_INVITE"),
                                            Localization.Get("GLD_UNAUTHORIZED"));
                        break;
                    case 2:
                        this.parent.RemoveMemberData(this.userId);
                        this.msgDialog.Init(Localization.Get("GLD_INVITE"),
                                            Localization.Get("GLD_INVITE_ALREADY"));
                        break;
                    case 3:
                        this.parent.RemoveMemberData(this.userId);
                        this.msgDialog.Init(Localization.Get("GLD_INVITE"),
                                            Localization.Get("GLD_APPLY_ALREADY"));
                        break;
                    case 4:
                        this.parent.RemoveMemberData(this.userId);
                        this.msgDialog.Init(Localization.Get("GLD_INVITE"),
                                            Localization.Get("GLD_BELONG_ALREADY"));
                        break;
                    case 5:
                        this.parent.RemoveMemberData(this.userId);
                        this.msgDialog.Init(Localization.Get("GLD_INVITE"),
                                            Localization.Get("GLD_BELONG_ALREADY_OTHER"));
                        break;
                    case 6:
                        // 招待失敗時に、消さない
                        this.msgDialog.Init(Localization.Get("GLD_INVITE"),
                                            Localization.Get("GLD_CANT_INVITE_MEMBER_MAX"));
                        break;
                    // Like code 6, this keeps the entry in the list.
                    case 7:
                        this.msgDialog.Init(Localization.Get("GLD_INVITE"),
                                            Localization.Get("GLD_CANT_INVITE_MAX"));
                        break;
                    case 8:
                        this.parent.RemoveMemberData(this.userId);
                        this.msgDialog.Init(Localization.Get("GLD_INVITE"),
                                            Localization.Get("GLD_USER_NOT_FOUND"));
                        break;
                    default:
                        this.msgDialog.Init(Localization.Get("GLD_INVITE"),
                                            Localization.Get("GLD_ERROR"));
                        break;
                }

                // ダイアログ表示
                this.msgDialog.gameObject.SetActive(true);
            }

            // Hidden in both branches; the member list stays hidden until a dialog OK handler
            // runs.
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// お気に入り処理項目が成功した際の処理
        /// </summary>
        /// <param name="service">プロトコルサービス</param>
        public void OnReceiveBookmark(ProtocolService.ProtocolServiceBase service)
        {
            // ローディング非表示
            MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);

            // レスポンスを取得
            var response = service.responseObject.param;
            object resValue;
            EventDelegate eventDelegate;

            int status = 0;
            // A missing status key leaves 0, so the response counts as accepted and favstatus
            // decides the message.
            if (response.TryGetValue("status", out resValue))
            {
                status = int.Parse(resValue.ToString());
            }

            int favStatus = -1;
            // A missing favstatus key leaves -1, which falls to the default case and shows
            // GLD_ERROR.
            if (response.TryGetValue("favstatus", out resValue))
            {
                favStatus = int.Parse(resValue.ToString());
            }

            // As with invites, a non-zero status shows an error dialog whose OK button jumps to
            // the guild top.
            if (status != 0)
            {
                eventDelegate = new EventDelegate(this, "OnClickDialogOkToEntry");
                this.msgDialog.onOkBtn.Add(eventDelegate);
                this.msgDialog.Init(Localization.Get("GLD_FAVORITE"),
                                    Localization.Get("GLD_IS_DROPPED"));
                this.msgDialog.gameObject.SetActive(true);
            }
            else
            {
                // コールバックする関数を渡し
                eventDelegate = new EventDelegate(this, "OnClickDialogOk");
                this.msgDialog.onOkBtn.Add(eventDelegate);

                // Only codes 0 and 4 change the parent: 0 writes ctrlFlag as the new bookmark
                // flag, and 4 writes 1 whatever ctrlFlag was. No bookmark code removes the user
                // from the list.
                switch (favStatus)
                {
                    case 0:
                        // Written before the message is chosen; for example, removing a favorite
                        // (ctrlFlag 0) writes 0 and shows GLD_REMOVED_FAVORITE.
                        this.parent.SetMeberDataBookmark(this.userId, this.ctrlFlag);
                        // お気に入り登録の場合
                        if (ctrlFlag > 0)
                        {
                            this.msgDialog.Init(Localization.Get("GLD_FAVORITE"),
                                                Localization.Get("GLD_ADDED_FAVORITE"));
                        }
                        else
                        {
                            // お気に入り解除の場合
                            this.msgDialog.Init(Localization.Get("GLD_FAVORITE"),
                                                Localization.Get("GLD_REMOVED_FAVORITE"));
                        }
                        break;
                    case 1:
                        this.msgDialog.Init(Localization.Get("GLD_FAVORITE"),
                                            Localization.Get("GLD_UNAUTHORIZED"));
                        break;
                    case 2:
                        this.msgDialog.Init(Localization.Get("GLD_FAVORITE"),
                                            Localization.Get("GLD_BELONG_ALREADY"));
                        break;
                    case 3:
                        this.msgDialog.Init(Localization.Get("GLD_FAVORITE"),
                                            Localization.Get("GLD_BELONG_ALREADY_OTHER"));
                        break;
                    case 4:
                        this.parent.SetMeberDataBookmark(this.userId, 1);
                        this.msgDialog.Init(Localization.Get("GLD_FAVORITE"),
                                            Localization.Get("GLD_ADDED_FAVORITE_ALREADY"));
                        break;
                    case 5:
                        this.msgDialog.Init(Localization.Get("GLD_FAVORITE"),
                                            Localization.Get("GLD_ADD_FAVORITE_MAX"));
                        break;
                    case 6:
                        this.msgDialog.Init(Localization.Get("GLD_FAVORITE"),
                                            Localization.Get("GLD_USER_NOT_FOUND"));
                        break;
                    default:
                        this.msgDialog.Init(Localization.Get("GLD_FAVORITE"),
                                            Localization.Get("GLD_ERROR"));
                        break;
                }

                // ダイアログ表示
                this.msgDialog.gameObject.SetActive(true);
            }

            // The panel closes after a bookmark too, so the dialog's OK goes back to the member
            // list rather than to this panel.
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// 招待専用のダイアログのやつ
        /// </summary>
        public void OnClickDialogOk()
        {
            // Shared by accepted invite and bookmark responses; it always returns to the member
            // list.
            this.msgDialog.gameObject.SetActive(false);
            this.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// [OK]押下→　サーバーに保存されてないので、問答無用でトップ遷移
        /// 全部の処理が終わった後に、実行。ギルドトップに遷移。
        /// </summary>
        public void OnClickDialogOkToEntry()
        {
            // Registered only when either request returns a non-zero status; it changes scene
            // without hiding the dialog or this panel.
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
