/*
 * Shows an applicant's profile and stats and sends the leader's approve or deny decision to the
 * server. InitAndShow must run first to set parent, userId and the stats; OnClickOk and
 * OnClickCancel set ctrlFlag to 1 or 0 and call RequestApproval, whose response OnReceiveOk
 * handles. The response picks a message for msgDialog and wires its OK button either back to the
 * parent member list or to the guild entry scene. For outcomes where the application no longer
 * stands, it also removes the applicant from the parent's list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Guild
{
    /// <summary>
    /// 入隊承認確認ポップアップ
    /// </summary>
    public class GuildHomeApprovalConfirm : MonoBehaviour
    {
        [SerializeField]
        private GuildMemberUserInfo memberInfo;
        [SerializeField]
        private UILabel favHp;
        [SerializeField]
        private UILabel favAtk;
        [SerializeField]
        private UILabel favDef;
        [SerializeField]
        private UILabel favSpd;
        [SerializeField]
        private GuildMessageDialog msgDialog;

        /// <summary>
        /// Set from the member data in InitAndShow and sent as "uid" in the approval request.
        /// </summary>
        public string userId;
        /// <summary>
        /// 1 approves and 0 denies; sent as "ctrl_flg" and read again in OnReceiveOk to choose the
        /// joined or denied message.
        /// </summary>
        public int ctrlFlag;
        /// <summary>
        /// Member list that opened this popup; it is reactivated when the popup or its result
        /// dialog closes, and it receives RemoveMemberData for settled applications.
        /// </summary>
        private GuildHomeMemberList parent;

        /// <summary>
        /// 初期化と表示
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="asset"></param>
        /// <param name="data"></param>
        public void InitAndShow(GuildHomeMemberList parent, CharacterIconAsset asset, GuildData.GuildMember data)
        {
            this.parent = parent;

            // The dialog's OK handlers are cleared on each open so a handler added by an earlier
            // response does not fire again.
            msgDialog.onOkBtn.Clear();

            // With null data the popup stays hidden, and userId and ctrlFlag keep their earlier
            // values.
            if (data != null)
            {
                memberInfo.Init(asset, data);
                userId = data.uid;
                ctrlFlag = 0;

                this.favHp.text = data.hp.ToString();
                this.favAtk.text = data.atk.ToString();
                this.favDef.text = data.def.ToString();
                this.favSpd.text = data.spd.ToString();
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 入隊許可ボタンクリック
        /// </summary>
        public void OnClickOk()
        {
            ctrlFlag = 1;
            RequestApproval();
        }

        /// <summary>
        /// 入隊拒否ボタンクリック
        /// </summary>
        public void OnClickCancel()
        {
            ctrlFlag = 0;
            RequestApproval();
        }

        /// <summary>
        /// API入隊の承認要求
        /// </summary>
        public void RequestApproval()
        {
            // ギルド入隊の承認リクエスト API
            ProtocolService.DefaultService request = new ProtocolService.DefaultService();
            request.url = "guild/approval/";
            request.request.param.Add("uid", userId);
            request.request.param.Add("ctrl_flg", ctrlFlag);
            request.onRecieveResponse += this.OnReceiveOk;
            request.isLoading = false;
            ProtocolManager.Request(request);

            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        /// <summary>
        /// 入隊承認のレスポンス
        /// </summary>
        public void OnReceiveOk(ProtocolService.ProtocolServiceBase service)
        {
            MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

            IDictionary<string, object> dicParam = service.responseObject.param;

            int status = 0;
            if (dicParam.TryGetValue("status", out object status_param))
            {
                status = int.Parse(status_param.ToString());
            }

            // Stays -1 when the key is missing, which falls to the default error message.
            int appstatus = -1;
            if (dicParam.TryGetValue("appstatus", out object appstatus_param))
            {
                appstatus = int.Parse(appstatus_param.ToString());
            }

            if (status != 0) // ステータスコードが「0」以外だったら、ギルド所属エントリー画面に遷移する。
            {
                // Any non-zero status shows the dropped message, and OK leads to the entry scene
                // rather than back to the member list.
                EventDelegate ev = new EventDelegate(this, "OnClickDialogOkToEntry");
                msgDialog.onOkBtn.Add(ev);
                msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_IS_DROPPED"));
            }
            else
            {
                EventDelegate ev_ok = new EventDelegate(this, "OnClickDialogOk");
                msgDialog.onOkBtn.Add(ev_ok);
                bool isLockMsgSet = false;

                // A locked guild's message takes priority over the appstatus result, and the
                // applicant stays in the list.
                if (dicParam.TryGetValue("guildlock", out object lockParam))
                {
                    GuildData.LockStatus lockStatus = new GuildData.LockStatus(lockParam as IDictionary<string, object>);
                    if (lockStatus.locked == true)
                    {
                        msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), lockStatus.message);
                        isLockMsgSet = true;
                    }
                }

                if (!isLockMsgSet)
                {
                    // Cases 0, 2, 3, 4 and 6 settle the application, so the applicant is removed
                    // from the parent list; cases 1 and 5 and unknown codes keep the applicant for
                    // another try.
                    switch (appstatus)
                    {
                        case 0: // 0: 入隊が許可された
                            parent.RemoveMemberData(userId);
                            if (ctrlFlag > 0)
                            {
                                msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), this.memberInfo.Name + Localization.Get("GLD_MEMBER_JOINED"));
                            }
                            else
                            {
                                msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), this.memberInfo.Name + Localization.Get("GLD_MEMBER_DENY"));
                            }
                            break;
                        case 1: // 1: 機能が開放されていない
                            msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_UNAUTHORIZED"));
                            break;
                        case 2: // 2: 申請がキャンセルされている
                            parent.RemoveMemberData(userId);
                            msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_APPLY_CANCELD"));
                            break;
                        case 3: // 3: 申請ユーザーは既にギルドに所属している
                            parent.RemoveMemberData(userId);
                            msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_BELONG_ALREADY"));
                            break;
                        case 4: // 4: 申請ユーザーは別のギルドに所属している
                            parent.RemoveMemberData(userId);
                            msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_BELONG_ALREADY_OTHER"));
                            break;
                        case 5: // 5: 所属人数が最大なので入隊許可できない
                            msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_CANT_APPROVAL_MEMBER_MAX"));
                            break;
                        case 6: // 6: ユーザーが存在しない
                            parent.RemoveMemberData(userId);
                            msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_USER_NOT_FOUND"));
                            break;
                        default:
                            msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_ERROR"));
                            break;
                    }
                }
            }

            // The result dialog replaces this popup; OnClickDialogOk later reactivates the parent
            // list.
            msgDialog.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }

        public void OnClickDialogOk()
        {
            msgDialog.gameObject.SetActive(false);
            parent.gameObject.SetActive(true);
        }

        public void OnClickDialogOkToEntry()
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
        }

        /// <summary>
        /// Closing without a decision sends no request and returns to the member list.
        /// </summary>
        public void OnClickClose()
        {
            gameObject.SetActive(false);
            parent.gameObject.SetActive(true);
        }

    }
}
