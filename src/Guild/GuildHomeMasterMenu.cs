/*
 * Runs the guild leadership menu: it gates each action by the player's master or sub-master role
 * and either opens a settings popup or sends a "guild/member/" request. SetActiveMasterMenu must
 * supply loaders and home data before any click handler runs, because the handlers and response
 * callbacks use those fields. Each request handler is paired with a receive callback. A non-zero
 * status opens a dialog whose OK button leaves for the guild entry scene. A zero status stores the
 * response in homeData, reloads through the shared loader, and then initialises a member or user
 * list with a fixed mode number.
 */
using Commons;
using ProtocolService;
using System.Collections.Generic;
using UnityEngine;

namespace Guild
{
    public class GuildHomeMasterMenu : MonoBehaviour
    {
        // The "type" of a guild/member/ request that looks for players to invite: by level range, or bookmarked.
        public static class InviteUserType { public const int RANGE = 4; public const int BOOKMARK = 5; }

        [SerializeField]
        private GameObject normalMenu;

        [SerializeField]
        private GuildHomeMemberList memberList;

        [SerializeField]
        private GuildHomeUserList userList;

        [SerializeField]
        private GuildHomeSearchInviteUser searchUser;

        [SerializeField]
        private GuildHomeNameSettingPopup nameSetting;

        [SerializeField]
        private GuildHomePolicySettingPopup policySetting;

        [SerializeField]
        private GuildHomeNoticeSettingPopup noticeSetting;

        [SerializeField]
        private GuildHomeBreakup guildBreakup;

        [SerializeField]
        private UISprite subMasterBtn;

        [SerializeField]
        private UISprite inviteUserBtn;

        [SerializeField]
        private UISprite approvalBtn;

        [SerializeField]
        private UISprite nameSettingBtn;

        [SerializeField]
        private UISprite policySettingBtn;

        [SerializeField]
        private UISprite noticeSettingBtn;

        [SerializeField]
        private UISprite delegateMasterBtn;

        [SerializeField]
        private UISprite battleSettingBtn;

        [SerializeField]
        private UISprite breakUpBtn;

        [SerializeField]
        private NoticeNumPrefab menuApplyNoticeNumPrefab;

        [SerializeField]
        private GuildMessageDialog msgDialog;

        /// <summary>
        /// Keeps the last non-null loaders passed in; all four receive flows clear and reuse this
        /// one loader.
        /// </summary>
        private BonusData.Loaders loaders;

        /// <summary>
        /// Stays null until SetActiveMasterMenu receives data, and the click handlers read it
        /// without a null check, so calling them earlier throws.
        /// </summary>
        private GuildData.GuildHomeData homeData;

        /// <summary>
        /// A null argument keeps the stored value, so the menu can be shown or hidden without
        /// resetting it. LongTap components are only ever disabled here, never re-enabled, so a
        /// later call with master data does not turn those buttons back on.
        /// </summary>
        public void SetActiveMasterMenu(bool actFlag, BonusData.Loaders loaders = null, GuildData.GuildHomeData data = null)
        {
            this.gameObject.SetActive(actFlag);
            if (loaders != null)
            {
                this.loaders = loaders;
            }
            if (data != null)
            {
                homeData = data;
                // Sub master, delegate, breakup and name setting require the guild master role
                // itself.
                if (!data.isGuildMaster)
                {
                    subMasterBtn.gameObject.GetComponent<LongTap>().isEnabled = false;
                    delegateMasterBtn.gameObject.GetComponent<LongTap>().isEnabled = false;
                    breakUpBtn.gameObject.GetComponent<LongTap>().isEnabled = false;
                    nameSettingBtn.gameObject.GetComponent<LongTap>().isEnabled = false;
                }
                // These buttons also accept a sub master, so they are disabled only when the
                // player holds neither role.
                if (!data.isGuildMaster && !data.isGuildMasterSub)
                {
                    inviteUserBtn.gameObject.GetComponent<LongTap>().isEnabled = false;
                    approvalBtn.gameObject.GetComponent<LongTap>().isEnabled = false;
                    policySettingBtn.gameObject.GetComponent<LongTap>().isEnabled = false;
                    noticeSettingBtn.gameObject.GetComponent<LongTap>().isEnabled = false;
                    battleSettingBtn.gameObject.GetComponent<LongTap>().isEnabled = false;
                }
                if (data != null)
                {
                    // The badge count comes from the supplied data's pending applications.
                    menuApplyNoticeNumPrefab.Init(data.GetApplyCount());
                }
            }
        }

        /// <summary>
        /// Sends the same type 0 member request as OnClickMasterDelegateMaster; only the receive
        /// callback, and so the list mode, differs.
        /// </summary>
        public void OnClickMasterMenuSubMaster()
        {
            if (!homeData.isGuildMaster)
            {
                return;
            }
            DefaultService defaultService = new DefaultService();
            defaultService.url = "guild/member/";
            defaultService.request.param.Add("type", 0);
            defaultService.onRecieveResponse += OnReceiveMasterMenuSubMaster;
            // The service's own loading flag is off and the overlay is shown here instead; it is
            // hidden by the failure branch of the callback or by the OnLoad handler.
            defaultService.isLoading = false;
            ProtocolManager.Request(defaultService);
            MonoSingleton<SceneManager>.instance.ShowLoading(show: true, Loading.TYPE.CONNECT);
        }

        /// <summary>
        /// Hides this menu and passes itself to the search panel, which can then call
        /// OnRequestInviteUser.
        /// </summary>
        public void OnClickMasterMenuInviteUser()
        {
            if (homeData.isGuildMaster || homeData.isGuildMasterSub)
            {
                base.gameObject.SetActive(value: false);
                searchUser.Show(this);
            }
        }

        /// <summary>
        /// No role check is made here. lvmin and lvmax are always sent, so a bookmark search with
        /// the default arguments goes out as type 5, lvmin 0, lvmax 0.
        /// </summary>
        public void OnRequestInviteUser(int type, int lvMin = 0, int lvMax = 0)
        {
            DefaultService defaultService = new DefaultService();
            defaultService.url = "guild/member/";
            defaultService.request.param.Add("type", type);
            defaultService.request.param.Add("lvmin", lvMin);
            defaultService.request.param.Add("lvmax", lvMax);
            defaultService.onRecieveResponse += OnReceiveMasterMenuInviteUser;
            defaultService.isLoading = false;
            ProtocolManager.Request(defaultService);
            MonoSingleton<SceneManager>.instance.ShowLoading(show: true, Loading.TYPE.CONNECT);
        }

        public void OnClickMasterMenuApproval()
        {
            if (homeData.isGuildMaster || homeData.isGuildMasterSub)
            {
                DefaultService defaultService = new DefaultService();
                defaultService.url = "guild/member/";
                // Type 2 asks for member data for the approval list, which is then opened in mode
                // 2.
                defaultService.request.param.Add("type", 2);
                defaultService.onRecieveResponse += OnReceiveMasterMenuApproval;
                defaultService.isLoading = false;
                ProtocolManager.Request(defaultService);
                MonoSingleton<SceneManager>.instance.ShowLoading(show: true, Loading.TYPE.CONNECT);
            }
        }

        public void OnClickMasterMenuNameSetting()
        {
            if (homeData.isGuildMaster)
            {
                nameSetting.Show(homeData);
            }
        }

        public void OnClickMasterMenuPolicySetting()
        {
            if (homeData.isGuildMaster || homeData.isGuildMasterSub)
            {
                policySetting.Show(homeData);
            }
        }

        public void OnClickMasterMenuNoticeSetting()
        {
            if (homeData.isGuildMaster || homeData.isGuildMasterSub)
            {
                noticeSetting.Show(homeData);
            }
        }

        public void OnClickMasterDelegateMaster()
        {
            if (!homeData.isGuildMaster)
            {
                return;
            }
            DefaultService defaultService = new DefaultService();
            defaultService.url = "guild/member/";
            defaultService.request.param.Add("type", 0);
            defaultService.onRecieveResponse += OnReceiveMasterMenuDelegateMaster;
            defaultService.isLoading = false;
            ProtocolManager.Request(defaultService);
            MonoSingleton<SceneManager>.instance.ShowLoading(show: true, Loading.TYPE.CONNECT);
        }

        public void OnClickMasterMenuBattleSetting()
        {
            if (!homeData.isGuildMaster && !homeData.isGuildMasterSub)
            {
                return;
            }
        }

        public void OnClickMasterMenuBreakup()
        {
            if (homeData.isGuildMaster)
            {
                guildBreakup.Show();
            }
        }

        /// <summary>
        /// Brings back the normal menu and hides this one; stored loaders and homeData stay as they
        /// were.
        /// </summary>
        public void OnClickReturn()
        {
            normalMenu.SetActive(value: true);
            base.gameObject.SetActive(value: false);
        }

        /// <summary>
        /// A missing "status" key counts as 0, which is success. A present value is parsed with
        /// int.Parse, so for example "3" gives 3 and opens the dialog, while non-numeric text
        /// throws a FormatException.
        /// </summary>
        public void OnReceiveMasterMenuSubMaster(ProtocolServiceBase service)
        {
            // The dialog is shared by every flow, so earlier OK callbacks are removed before one
            // is added; otherwise repeated failures would stack handlers.
            msgDialog.onOkBtn.Clear();
            IDictionary<string, object> param = service.responseObject.param;
            int result = 0;
            if (param.TryGetValue("status", out var value))
            {
                result = int.Parse(value.ToString());
            }
            if (result != 0)
            {
                // The target method is looked up by its name string, so renaming
                // OnClickDialogOkToEntry would break this binding without a compile error.
                EventDelegate item = new EventDelegate(this, "OnClickDialogOkToEntry");
                msgDialog.onOkBtn.Add(item);
                msgDialog.Init(Localization.Get("GLD_ASSIGN_SUB_MASTER"), Localization.Get("GLD_IS_DROPPED"));
                msgDialog.gameObject.SetActive(value: true);
                // On failure the overlay is hidden here, because no load callback will run.
                MonoSingleton<SceneManager>.instance.HideLoading();
            }
            else
            {
                // The loader is cleared before this response's member info is applied with it.
                loaders.loader.Clear();
                homeData.SetGuildMemberInfo(loaders, param);
                // EventDelegate.Set replaces any earlier onLoad handlers, so a callback left by
                // another flow does not open the wrong list.
                EventDelegate.Set(loaders.loader.onLoad, OnLoadMasterMenuSubMaster);
                loaders.loader.Load();
            }
        }

        /// <summary>
        /// Runs after the loader finishes and opens the member list in mode 5. This is the only
        /// place the overlay is hidden on the success path.
        /// </summary>
        private void OnLoadMasterMenuSubMaster()
        {
            memberList.Init(loaders, homeData, 5);
            MonoSingleton<SceneManager>.instance.HideLoading();
        }

        /// <summary>
        /// Same status handling as the sub master callback, with the invite title.
        /// </summary>
        public void OnReceiveMasterMenuInviteUser(ProtocolServiceBase service)
        {
            msgDialog.onOkBtn.Clear();
            IDictionary<string, object> param = service.responseObject.param;
            int result = 0;
            if (param.TryGetValue("status", out var value))
            {
                result = int.Parse(value.ToString());
            }
            if (result != 0)
            {
                EventDelegate item = new EventDelegate(this, "OnClickDialogOkToEntry");
                msgDialog.onOkBtn.Add(item);
                msgDialog.Init(Localization.Get("GLD_INVITE"), Localization.Get("GLD_IS_DROPPED"));
                msgDialog.gameObject.SetActive(value: true);
                MonoSingleton<SceneManager>.instance.HideLoading();
            }
            else
            {
                loaders.loader.Clear();
                homeData.SetGuildMemberInfo(loaders, param);
                EventDelegate.Set(loaders.loader.onLoad, OnLoadMasterMenuInviteUser);
                loaders.loader.Load();
            }
        }

        /// <summary>
        /// Invite results go to userList in mode 4, not to memberList.
        /// </summary>
        private void OnLoadMasterMenuInviteUser()
        {
            userList.Init(loaders, homeData, 4);
            MonoSingleton<SceneManager>.instance.HideLoading();
        }

        /// <summary>
        /// Same status handling, with the approval title.
        /// </summary>
        public void OnReceiveMasterMenuApproval(ProtocolServiceBase service)
        {
            msgDialog.onOkBtn.Clear();
            IDictionary<string, object> param = service.responseObject.param;
            int result = 0;
            if (param.TryGetValue("status", out var value))
            {
                result = int.Parse(value.ToString());
            }
            if (result != 0)
            {
                EventDelegate item = new EventDelegate(this, "OnClickDialogOkToEntry");
                msgDialog.onOkBtn.Add(item);
                msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_IS_DROPPED"));
                msgDialog.gameObject.SetActive(value: true);
                MonoSingleton<SceneManager>.instance.HideLoading();
            }
            else
            {
                loaders.loader.Clear();
                homeData.SetGuildMemberInfo(loaders, param);
                EventDelegate.Set(loaders.loader.onLoad, OnLoadMasterMenuApproval);
                loaders.loader.Load();
            }
        }

        private void OnLoadMasterMenuApproval()
        {
            memberList.Init(loaders, homeData, 2);
            MonoSingleton<SceneManager>.instance.HideLoading();
        }

        /// <summary>
        /// Same status handling, with the delegate title.
        /// </summary>
        public void OnReceiveMasterMenuDelegateMaster(ProtocolServiceBase service)
        {
            msgDialog.onOkBtn.Clear();
            IDictionary<string, object> param = service.responseObject.param;
            int result = 0;
            if (param.TryGetValue("status", out var value))
            {
                result = int.Parse(value.ToString());
            }
            if (result != 0)
            {
                EventDelegate item = new EventDelegate(this, "OnClickDialogOkToEntry");
                msgDialog.onOkBtn.Add(item);
                msgDialog.Init(Localization.Get("GLD_MASTER_DELEGATE"), Localization.Get("GLD_IS_DROPPED"));
                msgDialog.gameObject.SetActive(value: true);
                MonoSingleton<SceneManager>.instance.HideLoading();
            }
            else
            {
                loaders.loader.Clear();
                homeData.SetGuildMemberInfo(loaders, param);
                EventDelegate.Set(loaders.loader.onLoad, OnLoadMasterMenuDelegateMaster);
                loaders.loader.Load();
            }
        }

        /// <summary>
        /// Shares memberList with the sub master and approval flows and differs only by mode 6.
        /// </summary>
        private void OnLoadMasterMenuDelegateMaster()
        {
            memberList.Init(loaders, homeData, 6);
            MonoSingleton<SceneManager>.instance.HideLoading();
        }

        /// <summary>
        /// Used only as the OK action of the failure dialog; it closes the dialog before changing
        /// scene.
        /// </summary>
        public void OnClickDialogOkToEntry()
        {
            msgDialog.gameObject.SetActive(value: false);
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
        }

        /// <summary>
        /// Runs each time the menu is activated. It sets every LongTap beneath this object back to
        /// scale (1,1,1), so a button scaled before the menu was hidden reappears at normal size.
        /// </summary>
        private void OnEnable()
        {
            LongTap[] componentsInChildren = GetComponentsInChildren<LongTap>();
            foreach (LongTap longTap in componentsInChildren)
            {
                longTap.transform.localScale = Vector3.one;
            }
        }
    }
}
