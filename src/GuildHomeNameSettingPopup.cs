/*
 * Popup for renaming the guild. OnClickModifyName checks the input locally: an empty name starts a
 * fading warning, and NG words or names over 8 characters raise an alert. It sends
 * guild/modifyname/ only when the name differs from the stored one. OnReceiveModifyName turns
 * status and permstatus into a message dialog, writes the new name into homeData on success, and
 * closes the popup. While the warning is up, isWarn blocks further attempts.
 */
using UnityEngine;
using System;
using Commons;

public class GuildHomeNameSettingPopup : MonoBehaviour
{
    [SerializeField] UIInputEx guildName;
    [SerializeField] GuildMessageDialog msgDialog;
    [SerializeField] TweenAlpha warning;
    [SerializeField] UILabel warnLabel;

    private GuildData.GuildHomeData homeData;
    /// <summary>
    /// Set when the empty-name warning starts and cleared in OnHideWarn; while it is true,
    /// OnClickModifyName does nothing.
    /// </summary>
    private bool isWarn;

    public void Show(GuildData.GuildHomeData data)
    {
        gameObject.SetActive(true);
        homeData = data;
        guildName.value = data.guildName;
    }

    public void OnClickModifyName()
    {
        if (!isWarn)
        {
            if (!string.IsNullOrEmpty(guildName.value))
            {
                // A name equal to the stored one sends no request and shows no message.
                if (homeData.guildName != guildName.value)
                {
                    if (DataManager.instance.FindNGWord(guildName.value))
                    {
                        Alert.cautionDesc = "　不適切な文言があるため、" + Environment.NewLine + "設定できません";
                        SceneManager.instance.AddScene(SceneId.Alert);
                        return;
                    }

                    // Length counts UTF-16 characters, so eight Japanese characters pass and nine
                    // are rejected.
                    if (guildName.value.Length > 8)
                    {
                        Alert.cautionDesc = "8文字以内に修正してください。";
                        SceneManager.instance.AddScene(SceneId.Alert);
                        return;
                    }

                    ProtocolService.DefaultService service = new ProtocolService.DefaultService();
                    service.url = "guild/modifyname/";
                    service.request.param.Add("name", guildName.value);
                    service.onRecieveResponse += OnReceiveModifyName;
                    service.isLoading = false;
                    ProtocolManager.Request(service);

                    SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
                    return;
                }
            }
            else
            {
                // The flag is raised before the tween plays, so OnFinishTween sees it and
                // schedules the fade-out.
                isWarn = true;
                warnLabel.text = "名前が入力されていません";
                warning.gameObject.SetActive(true);
                warning.ResetToBeginning();
                warning.PlayForward();
            }
        }
    }

    public void OnReceiveModifyName(ProtocolService.ProtocolServiceBase service)
    {
        SceneManager.instance.HideLoading();

        var param = service.responseObject.param;
        // Missing keys default to 0, so a reply without status or permstatus counts as a success
        // and stores the gname value, or an empty string if gname is absent.
        int status = 0;
        object tmp;
        if (param.TryGetValue("status", out tmp))
        {
            status = int.Parse(tmp.ToString());
        }

        int permStatus = 0;
        if (param.TryGetValue("permstatus", out tmp))
        {
            permStatus = int.Parse(tmp.ToString());
        }

        // A non-zero status is shown as removal from the guild, and OK goes to the guild entry
        // scene.
        if (status != 0)
        {
            //エラーとエントリーされていない場合と一緒にする（ギルドメンバーじゃないので）
            var msgOkBtn = new EventDelegate(this, "OnClickDialogOkToEntry");
            msgDialog.onOkBtn.Add(msgOkBtn);

            msgDialog.Init("ギルド名変更", "ギルドより除名されました");
        }
        else
        {
            var msgOkBtn = new EventDelegate(this, "OnClickDialogOk");
            msgDialog.onOkBtn.Add(msgOkBtn);

            string text = string.Empty;
            if (param.TryGetValue("gname", out tmp))
            {
                text = tmp.ToString();
            }

            switch (permStatus)
            {
                // Only permstatus 0 writes the returned gname into homeData. A value of 1 means no
                // permission, 2 means the name is taken, and any other value shows the generic
                // error.
                case 0:
                    homeData.guildName = text;
                    msgDialog.Init("ギルド名変更", "変更しました");
                    break;
                case 1:
                    msgDialog.Init("ギルド名変更", "権限がありません");
                    break;
                case 2:
                    //名前が既に使われている
                    msgDialog.Init("ギルド名変更", "そのギルド名は\n既に使用されています");
                    break;
                default:
                    //エラーなので再度お試し下さい
                    msgDialog.Init("ギルド名変更", "エラーが発生しました");
                    break;
            }
        }

        msgDialog.gameObject.SetActive(true);
        // The popup closes whatever message is shown.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// If isWarn is set, OnHideWarn is scheduled 0.5 seconds later to reverse the tween and clear
    /// the flag. A call made with the flag clear hides the warning object.
    /// </summary>
    public void OnFinishTween()
    {
        if (isWarn)
        {
            Invoke("OnHideWarn", 0.5f);
        }
        else
        {
            warning.gameObject.SetActive(false);
        }
    }

    public void OnHideWarn()
    {
        warning.PlayReverse();
        isWarn = false;
    }

    public void OnClickDialogOk()
    {
        msgDialog.gameObject.SetActive(false);
    }

    public void OnClickDialogOkToEntry()
    {
        SceneManager.instance.ChangeScene(SceneId.GuildEntry);
    }

    public void OnClickCancel()
    {
        gameObject.SetActive(false);
    }
}
