/*
 * Popup for editing the guild notice board. OnClickRenewNotice stops NG words with an alert and
 * otherwise posts the text to guild/modifymsg/. OnReceiveRenewNotice stores the returned message
 * and update time in homeData on success, then replaces the popup with a message dialog. Status
 * and permstatus choose the outcome; permstatus 2 raises the NG-word alert instead of the dialog.
 */
using UnityEngine;
using System;
using Commons;

public class GuildHomeNoticeSettingPopup : MonoBehaviour
{
    [SerializeField]private UIInputEx input;
    [SerializeField]private GuildMessageDialog msgDialog;
    private GuildData.GuildHomeData homeData;
    /// <summary>
    /// Cleared on every reply; OnClickDialogOk reopens the popup only when it is true.
    /// </summary>
    private bool activeFlag;

    public void Show(GuildData.GuildHomeData data)
    {
        gameObject.SetActive(true);
        homeData = data;
    }

    public void OnClickRenewNotice()
    {
        if (DataManager.instance.FindNGWord(input.value))
        {
            Alert.cautionDesc = "　不適切な文言があるため、" + Environment.NewLine + "発言できません";
            SceneManager.instance.AddScene(SceneId.Alert);
            return;
        }

        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "guild/modifymsg/";
        service.request.param.Add("msg", input.value);
        service.onRecieveResponse += OnReceiveRenewNotice;
        service.isLoading = false;
        ProtocolManager.Request(service);

        SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    }

    public void OnReceiveRenewNotice(ProtocolService.ProtocolServiceBase service)
    {
        SceneManager.instance.HideLoading();

        var param = service.responseObject.param;

        activeFlag = false;

        object tmp;
        // Missing status and permstatus keys default to 0, which takes the success path.
        int status = 0;
        if (param.TryGetValue("status", out tmp))
        {
            status = int.Parse(tmp.ToString());
        }

        int permStatus = 0;
        if (param.TryGetValue("permstatus", out tmp))
        {
            permStatus = int.Parse(tmp.ToString());
        }

        // A non-zero status registers the entry handler and shows the removed-from-guild message.
        if (status != 0)
        {
            var msgOkBtn = new EventDelegate(this, "OnClickDialogOkToEntry");
            msgDialog.onOkBtn.Add(msgOkBtn);
            msgDialog.Init("連絡板更新", "ギルドより除名されました");
        }
        else
        {
            var msgOkBtn = new EventDelegate(this, "OnClickDialogOk");
            msgDialog.onOkBtn.Add(msgOkBtn);

            string text = string.Empty;
            if (param.TryGetValue("msg", out tmp))
            {
                text = tmp.ToString();
            }
            // The update time is parsed as a long and stored together with the message through
            // SetGuildMessage; it stays 0 when the key is missing.
            long updated = 0;
            if (param.TryGetValue("updated", out tmp))
            {
                updated = long.Parse(tmp.ToString());
            }

            switch (permStatus)
            {
                case 0:
                    homeData.SetGuildMessage(text, updated);
                    msgDialog.Init("連絡板更新", "更新を行いました");
                    break;
                case 1:
                    msgDialog.Init("連絡板更新", "権限がありません");
                    break;
                // This case returns before the dialog is shown or the popup closes, so the popup
                // stays open under the alert for editing.
                case 2:
                    Alert.cautionDesc = "　不適切な文言があるため、" + Environment.NewLine + "発言できません";
                    SceneManager.instance.AddScene(SceneId.Alert);
                    return;
            }
        }

        msgDialog.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    public void OnClickDialogOk()
    {
        msgDialog.gameObject.SetActive(false);
        if (activeFlag)
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Used as the OK handler after removal from the guild; it switches to the guild entry scene.
    /// </summary>
    public void OnClickDialogOkToEntry()
    {
        SceneManager.instance.ChangeScene(SceneId.GuildEntry);
    }

    public void OnClickCancel()
    {
        gameObject.SetActive(false);
    }
}
