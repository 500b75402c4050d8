/*
 * Runs the confirm step for appointing or dismissing a guild sub-master. InitAndShow picks the
 * direction from the member's position and sets the confirmation text. OnClickOk posts the uid and
 * that direction to guild/submaster/, and OnReceiveOk maps the response to a message dialog,
 * writing the resulting position back into the parent member list for the codes that report one.
 * Every accepted response's dialog OK returns to the member list; only a non-zero status leads to
 * the guild entry scene. userId, ctrlFlag and parent are all set by InitAndShow, so it must run
 * before OnClickOk.
 */
using UnityEngine;
using Commons;

namespace Guild
{
    /// <summary>
    /// Master submanager.
    /// </summary>
    public class GuildHomeDesignateSubMaster : MonoBehaviour
    {
        [SerializeField] private GuildMemberUserInfo memberInfo;
        [SerializeField] private UILabel labelCaption;
        [SerializeField] private UILabel labelValue;
        [SerializeField] private UILabel labelMsg;
        [SerializeField] private GuildMessageDialog msgDialog;

        /// <summary>
        /// ユーザーID
        /// </summary>
        /// <remarks>OnClickOkしたときに呼ばれるメソッド用に格納しておく</remarks>
        public string userId;

        /// <summary>
        /// Member list that opened this panel; it receives position updates and is reactivated when
        /// this panel or its dialog closes.
        /// </summary>
        private GuildHomeMemberList parent;

        /// <summary>
        /// 0：サブマスターを解任する
        /// 1:サブマスターに任命する
        /// </summary>
        public int ctrlFlag;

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
            // Cleared on each open so that only the callback added by the next response is
            // attached to the dialog's OK.
            this.msgDialog.onOkBtn.Clear();

            // With null data the panel is not shown, and userId and ctrlFlag keep their values
            // from the previous open.
            if (data != null)
            {
                this.userId = data.uid;

                // 一般メンバーなら任命、それ以外なら解任
                this.ctrlFlag = (data.position == 0) ? 1 : 0;

                // Position 0 gives ctrlFlag 1 and the appoint prompt. Any other position, for
                // example 2, gives 0 and the dismiss prompt.
                if (ctrlFlag > 0)
                {
                    this.labelMsg.text = Localization.Get("GLD_ASSIGN_SUB_MASTER_CONFIRM");
                }
                else
                {
                    this.labelMsg.text = Localization.Get("GLD_DISMISS_SUB_MASTER_CONFIRM");
                }

                this.memberInfo.Init(asset, data);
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
            // The request's own loading display is switched off, so the connect loading is shown
            // by hand after the request is issued; OnReceiveOk hides it first.
            var service = new ProtocolService.DefaultService();
            service.url = "guild/submaster/";
            service.request.param.Add("uid", this.userId);
            // ctrlFlag is sent as decimal text, "1" to appoint or "0" to dismiss.
            service.request.param.Add("ctrl_flg", this.ctrlFlag.ToString());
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
        /// 役職変更処理が成功した際の処理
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

            // A missing status key leaves 0, so the response counts as accepted and the permstatus
            // code decides the message.
            int status = 0;
            if (response.TryGetValue("status", out resValue))
            {
                status = int.Parse(resValue.ToString());
            }

            // Read from the "permstatus" key; a missing key leaves -1, which falls to the default
            // case and shows GLD_ERROR.
            int positionStatus = -1;
            if (response.TryGetValue("permstatus", out resValue))
            {
                positionStatus = int.Parse(resValue.ToString());
            }

            // A non-zero status sets up the jump to the guild top and shows the dialog.
            if (status != 0)
            {
                eventDelegate = new EventDelegate(this, "OnClickDialogOkToEntry");
                this.msgDialog.onOkBtn.Add(eventDelegate);
                this.msgDialog.Init(Localization.Get("GLD_ASSIGN_SUB_MASTER"),
                                    Localization.Get("GLD_IS_DROPPED"));
                this.msgDialog.gameObject.SetActive(true);
            }
            else
            {
                // コールバックする関数を渡し
                eventDelegate = new EventDelegate(this, "OnClickDialogOk");
                this.msgDialog.onOkBtn.Add(eventDelegate);

                // Example: appointing a position-0 member (ctrlFlag 1) with code 0 writes position
                // 2 and shows GLD_ASSIGNED_SUB_MASTER. Codes 4 and 5 write 2 and 0 regardless of
                // ctrlFlag. Codes 1, 2, 3, 6 and unknown codes only show a message.
                switch (positionStatus)
                {
                    case 0:
                        // 任命した場合
                        if (this.ctrlFlag > 0)
                        {
                            // Appointing writes position 2 and dismissing writes 0, the same value
                            // InitAndShow reads as a general member; the write happens before the
                            // dialog text is set.
                            this.parent.SetMemberDataPosition(this.userId, 2);
                            this.msgDialog.Init(Localization.Get("GLD_ASSIGN_SUB_MASTER"),
                                                Localization.Get("GLD_ASSIGNED_SUB_MASTER"));
                        }
                        else
                        {
                            // 解任した場合
                            this.parent.SetMemberDataPosition(this.userId, 0);
                            this.msgDialog.Init(Localization.Get("GLD_ASSIGN_SUB_MASTER"),
                                                Localization.Get("GLD_DISMISSED_SUB_MASTER"));
                        }
                        break;
                    case 1:
                        this.msgDialog.Init(Localization.Get("GLD_ASSIGN_SUB_MASTER"),
                                            Localization.Get("GLD_UNAUTHORIZED"));
                        break;
                    case 2:
                        this.msgDialog.Init(Localization.Get("GLD_ASSIGN_SUB_MASTER"),
                                            Localization.Get("GLD_CANT_ASSIGN_SUB_MASTER_MAX"));
                        break;
                    case 3:
                        this.msgDialog.Init(Localization.Get("GLD_ASSIGN_SUB_MASTER"),
                                            Localization.Get("GLD_CANT_ASSIGN_SUB_MASTER"));
                        break;
                    case 4:
                        this.parent.SetMemberDataPosition(this.userId, 2);
                        this.msgDialog.Init(Localization.Get("GLD_ASSIGN_SUB_MASTER"),
                                            Localization.Get("GLD_ASSIGN_SUB_MASTER_ALREADY"));
                        break;
                    case 5:
                        this.parent.SetMemberDataPosition(this.userId, 0);
                        this.msgDialog.Init(Localization.Get("GLD_ASSIGN_SUB_MASTER"),
                                            Localization.Get("GLD_DISMISS_SUB_MASTER_ALREADY"));
                        break;
                    case 6:
                        this.msgDialog.Init(Localization.Get("GLD_ASSIGN_SUB_MASTER"),
                                            Localization.Get("GLD_NOT_GUILD_MEMBER"));
                        break;
                    default:
                        this.msgDialog.Init(Localization.Get("GLD_ASSIGN_SUB_MASTER"),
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
        /// [OK]押下→　サーバーに保存されているので、先ほどの処理項目の親に戻し、
        /// OnClickCloseの処理のみ行う。
        /// </summary>
        public void OnClickDialogOk()
        {
            // Returns to the member list whatever code was received, unlike the delegation panel,
            // which can change scene on success.
            this.msgDialog.gameObject.SetActive(false);
            this.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// [OK]押下→　サーバーに保存されてないので、問答無用でトップ遷移
        /// 全部の処理が終わった後に、実行。ギルドトップに遷移。
        /// </summary>
        public void OnClickDialogOkToEntry()
        {
            // Registered only when status is non-zero; it changes scene without hiding the dialog
            // or this panel.
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
        }

        /// <summary>
        /// [閉じるボタン]押下→　先ほどの処理項目の親に戻す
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
