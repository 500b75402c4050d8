/*
 * Confirms and performs deleting the player's guild. Show resets delFlag and the dialog's OK
 * handlers, OnClickOk sends the delete request, and OnReceiveOk picks a result message and an OK
 * action from the response. Only a delstatus of 0 sets delFlag, which makes the dialog's OK move
 * to the guild entry scene; other results just close the dialog.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Guild
{
    /// <summary>
    /// ギルド解散確認ポップアップ
    /// </summary>
    public class GuildHomeBreakup : MonoBehaviour
    {
        [SerializeField]
        private GuildMessageDialog msgDialog;

        /// <summary>
        /// True only after the server reports the guild deleted; OnClickDialogOk reads it.
        /// </summary>
        private bool delFlag;

        /// <summary>
        /// 表示
        /// </summary>
        public void Show()
        {
            delFlag = false;

            // Cleared so OK handlers added by an earlier response don't run again.
            msgDialog.onOkBtn.Clear();
            gameObject.SetActive(true);
        }

        /// <summary>
        /// ギルド解散ボタンクリック
        /// </summary>
        public void OnClickOk()
        {
            // ギルド解散 API
            ProtocolService.DefaultService request = new ProtocolService.DefaultService();
            request.url = "guild/delete/";
            request.onRecieveResponse += this.OnReceiveOk;
            request.isLoading = false;
            ProtocolManager.Request(request);

            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        /// <summary>
        /// ギルド削除のレスポンス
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

            // Stays -1 when the key is missing, giving the generic error message.
            int delstatus = -1;
            if (dicParam.TryGetValue("delstatus", out object delstatus_param))
            {
                delstatus = int.Parse(delstatus_param.ToString());
            }

            if (status != 0) // ステータスコードが「0」以外だったら、ギルド所属エントリー画面に遷移する。
            {
                // A non-zero status shows the broken-up message and leads straight to the entry
                // scene without touching delFlag.
                EventDelegate ev = new EventDelegate(this, "OnClickDialogOkToEntry");
                msgDialog.onOkBtn.Add(ev);
                msgDialog.Init(Localization.Get("GLD_BREAKUP"), Localization.Get("GLD_BROKE_UP"));
            }
            else
            {
                EventDelegate ev_ok = new EventDelegate(this, "OnClickDialogOk");
                msgDialog.onOkBtn.Add(ev_ok);
                bool isLockMsgSet = false;

                // A locked guild shows the lock message instead of the delstatus result.
                if (dicParam.TryGetValue("guildlock", out object lockParam))
                {
                    GuildData.LockStatus lockStatus = new GuildData.LockStatus(lockParam as IDictionary<string, object>);
                    if (lockStatus.locked == true)
                    {
                        msgDialog.Init(Localization.Get("GLD_BREAKUP"), lockStatus.message);
                        isLockMsgSet = true;
                    }
                }

                if (!isLockMsgSet)
                {
                    switch (delstatus)
                    {
                        case 0: // 0: 解散できた
                            delFlag = true;
                            msgDialog.Init(Localization.Get("GLD_BREAKUP"), Localization.Get("GLD_BROKE_UP"));
                            break;
                        case 1: // 1: 機能が開放されていない
                            msgDialog.Init(Localization.Get("GLD_BREAKUP"), Localization.Get("GLD_UNAUTHORIZED"));
                            break;
                        case 2: // 2: ギルドメンバーが自分だけではない
                            msgDialog.Init(Localization.Get("GLD_BREAKUP"), Localization.Get("GLD_CANT_BREAKUP_REST_MEMBER"));
                            break;
                        default:
                            msgDialog.Init(Localization.Get("GLD_BREAKUP"), Localization.Get("GLD_ERROR"));
                            break;
                    }
                }
            }

            msgDialog.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Leaves the scene only when the delete succeeded; otherwise the player stays on the guild
        /// home with both popups closed.
        /// </summary>
        public void OnClickDialogOk()
        {
            msgDialog.gameObject.SetActive(false);
            if (delFlag)
            {
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
            }
        }

        public void OnClickDialogOkToEntry()
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
        }

        /// <summary>
        /// Closes without sending any request.
        /// </summary>
        public void OnClickCancel()
        {
            gameObject.SetActive(false);
        }
    }
}
