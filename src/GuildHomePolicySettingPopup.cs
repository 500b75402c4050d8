/*
 * Popup for a guild's four policy settings, each picked from a scrollable list. Awake fills each
 * list from its GuildPolicyData text array and selects the first entry. Show then selects the
 * texts for homeData's current policy. OnClickModifyPolicy converts each selected text back to a
 * value through homeData.policy and posts all four to guild/modifyinfo/. OnReceiveModifyPolicy
 * writes the returned ids into homeData only when permstatus is 0, then swaps the popup for a
 * message dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using Commons;

public class GuildHomePolicySettingPopup : MonoBehaviour
{
    [SerializeField] private UIScrollablePopupList popupListPolicyParam;        // ポリシー設定　パラメータ
    [SerializeField] private UIScrollablePopupList popupListPolicyBattle;       // ポリシー設定　生放送対戦
    [SerializeField] private UIScrollablePopupList popupListPolicyTens;         // ポリシー設定　振り分け
    [SerializeField] private UIScrollablePopupList popupListPolicyChat;         // ポリシー設定　チャット
    [SerializeField] private GuildMessageDialog msgDialog;

    private GuildData.GuildHomeData homeData;

    void Awake()
    {
        // Each text array is copied into a new list and its first entry selected, so every array
        // needs at least one entry or the [0] index throws.
        List<string> list01 = new List<string>();
        foreach (string text in GuildData.GuildPolicyData.policyParamText)
        {
            list01.Add(text);
        }
        popupListPolicyParam.items = list01;
        popupListPolicyParam.value = list01[0];

        List<string> list02 = new List<string>();
        foreach (string text in GuildData.GuildPolicyData.policyBattleText)
        {
            list02.Add(text);
        }
        popupListPolicyBattle.items = list02;
        popupListPolicyBattle.value = list02[0];

        List<string> list03 = new List<string>();
        foreach (string text in GuildData.GuildPolicyData.policyTensText)
        {
            list03.Add(text);
        }
        popupListPolicyTens.items = list03;
        popupListPolicyTens.value = list03[0];

        List<string> list04 = new List<string>();
        foreach (string text in GuildData.GuildPolicyData.policyChatText)
        {
            list04.Add(text);
        }
        popupListPolicyChat.items = list04;
        popupListPolicyChat.value = list04[0];
    }

    public void Show(GuildData.GuildHomeData data)
    {
        gameObject.SetActive(true);
        homeData = data;
        // The displayed values come from the guild's current policy, overriding the first-entry
        // defaults set in Awake.
        popupListPolicyParam.value = data.policy.GetPolicyParamText();
        popupListPolicyBattle.value = data.policy.GetPolicyBattleText();
        popupListPolicyTens.value = data.policy.GetPolicyTensText();
        popupListPolicyChat.value = data.policy.GetPolicyChatText();
    }

    public void OnClickModifyPolicy()
    {
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "guild/modifyinfo/";
        // Each selected text is turned back into its value by homeData.policy, so the list texts
        // must match what these lookup methods accept.
        service.request.param.Add("policyparam", homeData.policy.GetPolicyParamValue(popupListPolicyParam.value));
        service.request.param.Add("policybtl", homeData.policy.GetPolicyBattleValue(popupListPolicyBattle.value)); 
        service.request.param.Add("policytens", homeData.policy.GetPolicyTensValue(popupListPolicyTens.value));
        service.request.param.Add("policychat", homeData.policy.GetPolicyChatValue(popupListPolicyChat.value));
        service.onRecieveResponse += OnReceiveModifyPolicy;
        service.isLoading = false;
        ProtocolManager.Request(service);

        SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    }

    public void OnReceiveModifyPolicy(ProtocolService.ProtocolServiceBase service)
    {
        SceneManager.instance.HideLoading();

        var param = service.responseObject.param;
        // When the status and permstatus keys are missing, both stay 0 and the reply counts as a
        // success; if the policy keys are also missing, SetPolicyData receives 0, 0, 0, 0.
        int status = 0;

        object tmp;
        if (param.TryGetValue("status", out tmp))
        {
            status = int.Parse(tmp.ToString());
        }

        // 権限を調べる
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

            msgDialog.Init("ギルド情報更新", "ギルドより除名されました");
        }
        else
        {
            // OKボタンイベント登録
            var msgOkBtn = new EventDelegate(this, "OnClickDialogOk");
            msgDialog.onOkBtn.Add(msgOkBtn);

            // Each id defaults to 0 when its key is missing; the parameter id is read from the
            // policyprm key.
            int policyIdParam = 0;
            if (param.TryGetValue("policyprm", out tmp))
            {
                policyIdParam = int.Parse(tmp.ToString());
            }
            int policyIdBtl = 0;
            if (param.TryGetValue("policybtl", out tmp))
            {
                policyIdBtl = int.Parse(tmp.ToString());
            }
            int policyIdTens = 0;
            if (param.TryGetValue("policytens", out tmp))
            {
                policyIdTens = int.Parse(tmp.ToString());
            }
            int policyIdChat = 0;
            if (param.TryGetValue("policychat", out tmp))
            {
                policyIdChat = int.Parse(tmp.ToString());
            }

            // Only permstatus 0 stores the ids. A value of 1 shows the no-permission message, and
            // any other value shows the generic error.
            switch (permStatus)
            {
                case 0:
                    homeData.SetPolicyData(policyIdParam, policyIdBtl, policyIdTens, policyIdChat);
                    msgDialog.Init("ギルド情報更新", "更新を行いました");
                    break;
                case 1:
                    msgDialog.Init("ギルド情報更新", "権限がありません");
                    break;
                default:
                    //エラーなので再度お試し下さい
                    msgDialog.Init("ギルド情報更新", "エラーが発生しました");
                    break;
            }
        }
        // The dialog replaces the popup in every non-removal and removal case alike.
        msgDialog.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    public void OnClickDialogOk()
    {
        msgDialog.gameObject.SetActive(false);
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
