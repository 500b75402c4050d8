/*
 * Drives the guild home menu panel. ShowAndInit fills in the guild name and rank, keeps the
 * loaders and home data for the other buttons, and shows the management button only to a master or
 * sub-master. The Info and management buttons hide this menu and show the matching sibling panel;
 * the pattern button opens the pattern panel on top. Leaving the guild runs a confirm dialog, a
 * guild/deletemember/ request and a message dialog whose OK handler depends on the reply. The
 * history button requests guild/tournamenthistory/ until the reward popup reports itself
 * initialized, and from then on shows the popup directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Commons;

public class GuildHomeMenu : MonoBehaviour
{
    [SerializeField] private GuildHomeTop guildHome;
    [SerializeField] private GuildHomeInfomation guildInfo;
    [SerializeField] private GuildHomePatternStrSetting patternSetting;
    [SerializeField] private GuildHomeMasterMenu masterMenu;

    [SerializeField] private LongTap masterMenuBtn;
    [SerializeField] private NoticeNumPrefab menuApplyNoticeNumPrefab;

    [SerializeField] private UILabel guildName;
    [SerializeField] private UILabel guildRank;
    [SerializeField] private GuildConfirmDialog confirmDialog;
    [SerializeField] private GuildMessageDialog msgDialog;

    [SerializeField] private AssetBundleLoader historyLoader;
    [SerializeField] private GuildTournamentRewardsPopup tournamentRewardPopup;

    /// <summary>
    /// Rebuilt from historyLoader on each history reply and handed to the reward popup together
    /// with the bonus list.
    /// </summary>
    private BonusData.Loaders historyLoaders;
    /// <summary>
    /// Stored by ShowAndInit and used only when the master menu is opened.
    /// </summary>
    private BonusData.Loaders loaders;
    /// <summary>
    /// Set by ShowAndInit; the info, management and leave-guild handling read it, so ShowAndInit
    /// has to run before those buttons are used.
    /// </summary>
    private GuildData.GuildHomeData homeData = null;

    //------------------------------------
    //               public
    //------------------------------------
    public void ShowAndInit(BonusData.Loaders loaders, GuildData.GuildHomeData data)
    {
        this.loaders = loaders;

        homeData = data;
        guildName.text = data.guildName;
        guildRank.text = data.guildRank.ToString();
        gameObject.SetActive(true);
        // The same master or sub-master test is repeated in OnClickGuildMasterMenu, so hiding the
        // button is not the only guard.
        masterMenuBtn.gameObject.SetActive(data.isGuildMaster || data.isGuildMasterSub);
        if (data != null)
        {
            // The notice badge shows the count returned by GetApplyCount on the home data.
            menuApplyNoticeNumPrefab.Init(data.GetApplyCount());
        }
        // The top view and the info and master panels are hidden, so this menu is the only guild
        // panel left showing.
        guildHome.gameObject.SetActive(false);
        guildInfo.SetActiveGuildInfo(false);
        masterMenu.SetActiveMasterMenu(false);
    }

    // [ギルド情報]ボタン
    public void OnClickGuildInformationBtn()
    {
        // The menu hides itself, then the info panel is filled from the stored home data before it
        // is shown.
        gameObject.SetActive(false);
        guildInfo.Init(homeData);
        guildInfo.SetActiveGuildInfo(true);
    }

    // [統率率]ボタン
    public void OnClickPatternStrSetting()
    {
        patternSetting.Show();
    }

    // [訓練所]ボタン
    public void OnClickSparringBtn()
    {
        // Opens the free battle scene with its content set to the guild mode.
        FreeBattle.BootParam param = new FreeBattle.BootParam();
        param.content = FreeBattle.BattlePanel.CONTENT.GUILD;
        SceneManager.instance.ChangeScene(SceneId.FreeBattle, param);
    }

    // [ギルド脱退]ボタン
    public void OnClickLeaveGuildBtn()
    {
        // Both handler lists are emptied first, because Add appends to them; without this,
        // repeated presses would stack handlers and a single Yes would send the leave request more
        // than once.
        confirmDialog.onYesBtn.Clear();
        confirmDialog.onNoBtn.Clear();

        // EventDelegate binds by method name, so these strings must match the handler names
        // exactly.
        var yesBtn = new EventDelegate(this, "OnRequestLeaveGuild");
        confirmDialog.onYesBtn.Add(yesBtn);

        var noBtn = new EventDelegate(this, "OnClickConfirmCancel");
        confirmDialog.onNoBtn.Add(noBtn);

        confirmDialog.Init("ギルド脱退", "脱退します。よろしいですか？");
        confirmDialog.gameObject.SetActive(true);
    }

    // [ギルド管理]ボタン
    public void OnClickGuildMasterMenu()
    {
        // If the player is neither master nor sub-master, the press does nothing and the menu
        // stays open.
        if ((!homeData.isGuildMaster) && (!homeData.isGuildMasterSub))
            return;
        gameObject.SetActive(false);
        masterMenu.SetActiveMasterMenu(true, loaders, homeData);
    }

    //------------------------------------
    //        ギルド脱退関連処理
    //------------------------------------
    public void OnRequestLeaveGuild()
    {
        // The confirm dialog closes and the request is sent; the connecting overlay stays up until
        // OnReceiveLeaveGuild hides it.
        confirmDialog.gameObject.SetActive(false);
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "guild/deletemember/";
        service.request.param.Add("uid", 0);
        service.onRecieveResponse += OnReceiveLeaveGuild;
        service.isLoading = false;
        ProtocolManager.Request(service);

        SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        return;
    }

    public void OnReceiveLeaveGuild(ProtocolService.ProtocolServiceBase service)
    {
        SceneManager.instance.HideLoading();
        // Clearing the OK handlers keeps exactly one handler for the result message, whichever
        // branch runs below.
        msgDialog.onOkBtn.Clear();

        var param = service.responseObject.param;
        // Missing keys leave status at 0 and permStatus at -1. That case falls to the else branch
        // and shows the generic error, unless a guild lock applies.
        int status = 0;
        int permStatus = -1;
        object tmp;
        if (param.TryGetValue("status", out tmp))
        {
            status = int.Parse(tmp.ToString());
        }
        if (param.TryGetValue("permstatus", out tmp))
        {
            permStatus = int.Parse(tmp.ToString());
        }

        // A non-zero status or a permstatus of 0 is treated as having left, and OK moves to the
        // guild entry scene. Example: status 0 with permstatus 3 takes the else branch and shows
        // the message that the master must hand over the role first.
        if (status != 0 || permStatus == 0)
        {
            //脱退成功or管理者権限がないのでギルドメンバー権限がないと判断
            var okBtn = new EventDelegate(this, "OnClickDialogOkToEntry");
            msgDialog.onOkBtn.Add(okBtn);

            msgDialog.Init("ギルド脱退", "ギルドを脱退しました");
        }
        else
        {
            var okBtn = new EventDelegate(this, "OnClickDialogOk");
            msgDialog.onOkBtn.Add(okBtn);

            bool isGuildLock = false;
            if (param.TryGetValue("guildlock", out tmp))
            {
                // When the reply has a guildlock entry marked locked, the server's own message
                // replaces the permission-based text.
                GuildData.LockStatus data = new GuildData.LockStatus(tmp as IDictionary<string, object>);
                if (data.locked)
                {
                    msgDialog.Init("ギルド脱退", data.message);
                    isGuildLock = true;
                }
            }
            if (!isGuildLock)
            {
                switch (permStatus)
                {
                    case 3:
                        msgDialog.Init("ギルド脱退", "マスターは脱退できません。\nマスター権を他のメンバーへ\n委譲してください");
                        break;
                    default:
                        msgDialog.Init("ギルド脱退", "エラーが発生しました");
                        break;
                }
            }
        }

        // Whichever branch ran, the message dialog is shown only after its text and OK handler are
        // set.
        msgDialog.gameObject.SetActive(true);
    }

    //------------------------------------
    //             キャンセル
    //------------------------------------
    public void OnClickConfirmCancel()
    {
        confirmDialog.gameObject.SetActive(false);
    }

    public void OnClickDialogOk()
    {
        msgDialog.gameObject.SetActive(false);
    }

    /// <summary>
    /// OK on the leave-success message closes the dialog and switches to the guild entry scene.
    /// </summary>
    public void OnClickDialogOkToEntry()
    {
        msgDialog.gameObject.SetActive(false);
        SceneManager.instance.ChangeScene(SceneId.GuildEntry);
    }

    public void OnClickReturn()
    {
        // The top view is refreshed before it becomes visible again and this menu hides.
        guildHome.UpdateInfo();
        guildHome.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // Each active LongTap under this menu is set back to unit scale whenever the menu is
        // enabled.
        var btn = GetComponentsInChildren<LongTap>();
        foreach (LongTap btns in btn)
        {
            btns.transform.localScale = Vector3.one;
        }
    }

    public void OnClickHistoryBtn()
    {
        // The first press fetches the reward data. Once the popup reports itself initialized,
        // later presses skip the request and show it at once.
        if (!tournamentRewardPopup.isInitialized)
        {
            // ギルド大戦報酬情報を取得
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.onRecieveResponse += OnReceiveHistory;
            service.url = "guild/tournamenthistory/";
            service.isLoading = false;
            ProtocolManager.Request(service);

            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }
        else
        {
            OnLoadAssetHistory();
        }
    }

    /// <summary>
    /// When the reply has bonus_list, the loader is cleared, wrapped in new Loaders, handed to the
    /// popup with the list and started; OnLoadAssetHistory then hides the overlay and shows the
    /// popup. Without that key, only the overlay is hidden.
    /// </summary>
    void OnReceiveHistory(ProtocolService.ProtocolServiceBase service)
    {
        object list;
        if (service.responseObject.param.TryGetValue("bonus_list", out list))
        {
            // AssetBundleロード
            historyLoader.Clear();
            historyLoaders = new BonusData.Loaders(historyLoader);
            tournamentRewardPopup.Init(historyLoaders, list);
            // EventDelegate.Set replaces any earlier onLoad handlers, so repeated requests do not
            // stack completion callbacks.
            EventDelegate.Set(historyLoader.onLoad, OnLoadAssetHistory);
            historyLoader.Load();
        }
        else
        {
            SceneManager.instance.HideLoading();
        }
    }

    void OnLoadAssetHistory()
    {
        SceneManager.instance.HideLoading();
        tournamentRewardPopup.Show();
    }
}
