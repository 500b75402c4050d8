/*
 * Shows a scrollable guild member or user list and lets the player filter it by attribute and sort
 * it. Init fills the header labels, loads the saved sort, and builds the rows through
 * UpdateMemberList. Every later change rebuilds all rows from the members list: a toggle change, a
 * sort menu result, or a position change or removal. Tapping a row either opens a profile or hides
 * this list and opens a confirm dialog, based on the list type. The message mark on every row
 * opens a message room. Sort choices are stored in PlayerPrefs under keys tied to the enclosing
 * scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GuildHomeMemberList : MonoBehaviour
{
    /// <summary>
    /// Init receives the list type as a plain int, and every switch in this class compares it
    /// against these values cast to int.
    /// </summary>
    public enum MemberListType
    {
        JOIN_MEMBER,
        INVITE_MEMBER,
        APPLY_MEMBER,
        BOOKMARK_USER,
        RANDOM_USER,
        SUBMASTER,
        MASTER,
    }

    /// <summary>
    /// Not referenced in this class's shown code.
    /// </summary>
    [SerializeField] private GuildHomeMessageRoom messageRoom = null;

    [SerializeField] private UILabel memberCaption;
    [SerializeField] private UILabel guildName;
    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private UIGrid grid;
    [SerializeField] private GameObject guildMemberListItem;
    [SerializeField] private UILabel memberNumLabel;
    [SerializeField] private UILabel memberNum;
    [SerializeField] private UILabel labelSortBtn;
    [SerializeField] private GuildHomeDesignateSubMaster designateSubMasterConfirm = null;
    [SerializeField] private GuildHomeInviteConfirm inviteConfirm = null;
    [SerializeField] private GuildHomeApprovalConfirm approvalConfirm = null;
    [SerializeField] private GuildHomeDelegateMaster delegateMasterConfirm = null;
    /// <summary>
    /// These three badges are set to the remaining applicant count when an apply-member list is
    /// closed.
    /// </summary>
    [SerializeField] private NoticeNumPrefab topApplyNoticeNumPrefab;
    [SerializeField] private NoticeNumPrefab menuApplyNoticeNumPrefab;
    [SerializeField] private NoticeNumPrefab mmenuApplyNoticeNumPrefab;

    /// <summary>
    /// Holds the attribute filter flags and the sort key and direction used by UpdateMemberList. It
    /// is reset by init on each Init.
    /// </summary>
    class SortOrderStatus
    {
        public bool Fire;
        public bool Water;
        public bool Tree;
        public bool Light;
        public bool Dark;
        public bool God;
        public bool isAsc;
        public GuildData.GuildMemberSortType SortType;
        public void init()
        {
            Fire = Water = Tree = Light = Dark = God = false;
            isAsc = true;
            SortType = GuildData.GuildMemberSortType.NONE;
        }
        /// <summary>
        /// When this returns false, UpdateMemberList applies no attribute filter and keeps every
        /// member.
        /// </summary>
        public bool isSelectedAnyAttr()
        {
            return (Fire || Water || Tree || Light || Dark || God) ? true : false;
        }
    }

    SortOrderStatus sortOrderStatus = new SortOrderStatus();

    /// <summary>
    /// Supplies the icon asset that is handed to every row and confirm dialog, and the loaders
    /// passed back to homeData on refresh.
    /// </summary>
    private BonusData.Loaders loaders = null;

    private GuildData.GuildHomeData homeData;

    /// <summary>
    /// The rows are built from this list, and GetMemberData, SetMemberDataPosition,
    /// RemoveMemberData and SetMeberDataBookmark all look up entries in it by uid.
    /// </summary>
    private List<GuildData.GuildMember> members = new List<GuildData.GuildMember>();

    private int listType;

    /// <summary>
    /// The sort chosen in SortMenu, stored in its own form. ApplySortStatus converts it into
    /// sortOrderStatus. Each row also receives its guildType, so the row can show the matching
    /// value.
    /// </summary>
    private SortMenu.Result sortStatus;

    string sortKey
    {
        // The key is prefixed with the parent SceneRoot's sceneId, so each scene stores its own
        // sort choice.
        get { return this.GetComponentInParent<global::SceneRoot>().sceneId.ToString() + ":MemberSort"; }
    }

    string orderKey
    {
        get { return this.GetComponentInParent<global::SceneRoot>().sceneId.ToString() + ":MemberOrder"; }
    }

    string myuserID
    {
        // Falls back to an empty string when no player data is loaded. In that case no member uid
        // matches it, and every row is treated as another user.
        get { return MonoSingleton<DataManager>.instance.playerData != null ? MonoSingleton<DataManager>.instance.playerData.uid : string.Empty; }
    }

    public void Init(BonusData.Loaders loaders, GuildData.GuildHomeData data, int type)
    {
        // Loads the saved sort before the switch below, so the list-type cases can override its
        // guildType.
        InitSortParam();
        // Resets the attribute filter and direction on every open; the sort type and direction are
        // then taken from sortStatus after the switch below, so a saved sort is applied to the rows.
        this.sortOrderStatus.init();
        this.listType = type;

        switch (listType)
        {
            case (int)MemberListType.JOIN_MEMBER:
                memberCaption.text = "ギルドメンバー";
                memberNumLabel.text = "メンバー";
                // Shows current members against the guild limit, for example 12 members of a 30
                // cap reads "12/30".
                memberNum.text = string.Format("{0}/{1}", data.guildMembers.Count(), data.GetMemberMax());
                labelSortBtn.text = "加入日/昇順";
                break;

            case (int)MemberListType.INVITE_MEMBER:
                memberCaption.text = "ユーザー一覧";
                memberNumLabel.text = "勧誘数";
                memberNum.text = data.guildMembers.Count().ToString();
                // Invite and apply lists force last-login order here. OnClickSortMenu refuses to
                // open for these two types, so they keep this order.
                sortStatus.guildType = SortMenu.GUILD_TYPE.LAST_LOGIN;
                labelSortBtn.text = "ログイン/昇順";
                this.sortOrderStatus.SortType = GuildData.GuildMemberSortType.LAST_LOGIN;
                break;

            case (int)MemberListType.APPLY_MEMBER:
                memberCaption.text = "加入申請ユーザー";
                memberNumLabel.text = "申請数";
                memberNum.text = data.guildMembers.Count().ToString();
                sortStatus.guildType = SortMenu.GUILD_TYPE.LAST_LOGIN;
                labelSortBtn.text = "ログイン/昇順";
                this.sortOrderStatus.SortType = GuildData.GuildMemberSortType.LAST_LOGIN;
                // Records how many applicants were received, taken from the list that was just
                // passed in.
                data.SetApplyCount(data.guildMembers.Count());
                break;

            case (int)MemberListType.BOOKMARK_USER:
                memberCaption.text = "ユーザー一覧";
                memberNumLabel.text = string.Empty;
                memberNum.text = string.Empty;
                break;

            case (int)MemberListType.RANDOM_USER:
                memberCaption.text = "検索結果";
                memberNumLabel.text = string.Empty;
                memberNum.text = string.Empty;
                break;

            case (int)MemberListType.SUBMASTER:
                memberCaption.text = "ギルドメンバー";
                memberNumLabel.text = "メンバー";
                memberNum.text = string.Format("{0}/{1}", data.guildMembers.Count(), data.GetMemberMax());
                labelSortBtn.text = "加入日/昇順";
                break;

            case (int)MemberListType.MASTER:
                memberCaption.text = "ギルドメンバー";
                memberNumLabel.text = "メンバー";
                memberNum.text = string.Format("{0}/{1}", data.guildMembers.Count(), data.GetMemberMax());
                labelSortBtn.text = "加入日/昇順";
                break;

            default:
                memberCaption.text = "ギルドメンバー";
                memberNumLabel.text = "メンバー";
                memberNum.text = string.Format("{0}/{1}", data.guildMembers.Count(), data.GetMemberMax());
                labelSortBtn.text = "加入日/昇順";
                break;
        }

        // Replaces any label set in the switch with text built from sortStatus, so the button
        // always describes the sort actually in use.
        labelSortBtn.text = SortMenu.Utility.getSortString(this.sortStatus);
        ApplySortStatus(this.sortStatus);
        this.loaders = loaders;
        // Must be set before UpdateMemberList below, because the rows are built from members.
        members = data.guildMembers;
        homeData = data;
        var toggles = this.GetComponentsInChildren<UIToggle>();
        // Clears the attribute toggles on screen so they agree with the flags that init just
        // cleared.
        foreach (var toggle in toggles)
        {
            toggle.value = false;
        }

        this.gameObject.SetActive(true);
        this.UpdateMemberList();

        this.guildName.text = data.guildName;
    }

    public void InitSortParam()
    {
        // Created only once. Later calls reuse the same instance and only overwrite its two fields
        // from PlayerPrefs.
        if (this.sortStatus == null)
        {
            this.sortStatus = new SortMenu.Result(SortMenu.MODE.GUILD);
        }

        // When nothing has been saved yet, both the sort type and the order read as 1.
        this.sortStatus.guildType = (SortMenu.GUILD_TYPE)PlayerPrefs.GetInt(this.sortKey, 1);
        this.sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(this.orderKey, 1);
    }

    private void ApplySortStatus(SortMenu.Result result)
    {
        // Translates the sort menu's type into this list's sort type. Any menu type not listed
        // here leaves the rows in their stored order.
        switch (result.guildType)
        {
            case SortMenu.GUILD_TYPE.JOIN_DATE:
                this.sortOrderStatus.SortType = GuildData.GuildMemberSortType.JOINED_DATE;
                break;
            case SortMenu.GUILD_TYPE.LAST_LOGIN:
                this.sortOrderStatus.SortType = GuildData.GuildMemberSortType.LAST_LOGIN;
                break;
            case SortMenu.GUILD_TYPE.USER_RANK:
                this.sortOrderStatus.SortType = GuildData.GuildMemberSortType.USER_RANK;
                break;
            case SortMenu.GUILD_TYPE.USER_POWER:
                this.sortOrderStatus.SortType = GuildData.GuildMemberSortType.USER_POWER;
                break;
            default:
                this.sortOrderStatus.SortType = GuildData.GuildMemberSortType.NONE;
                break;
        }
        // Every order other than DESC counts as ascending.
        this.sortOrderStatus.isAsc = result.orderType != SortMenu.ORDER_TYPE.DESC;
    }

    public void SaveSortParam()
    {
        // Does nothing before InitSortParam has created sortStatus.
        if (this.sortStatus != null)
        {
            PlayerPrefs.SetInt(this.sortKey, (int)this.sortStatus.guildType);
            PlayerPrefs.SetInt(this.orderKey, (int)this.sortStatus.orderType);
        }
    }

    public void OnValueChangeToggleStatus(UIToggle toggle)
    {
        // The toggle's GameObject must carry an AttrFilterSwitchItem. The attribute it reports
        // decides which filter flag follows the toggle's value.
        switch (toggle.gameObject.GetComponent<AttrFilterSwitchItem>().Attr)
        {
            case AttrFilterSwitchItem.ATTR.FIRE:
                this.sortOrderStatus.Fire = toggle.value;
                break;
            case AttrFilterSwitchItem.ATTR.WATER:
                this.sortOrderStatus.Water = toggle.value;
                break;
            case AttrFilterSwitchItem.ATTR.TREE:
                this.sortOrderStatus.Tree = toggle.value;
                break;
            case AttrFilterSwitchItem.ATTR.LIGHT:
                this.sortOrderStatus.Light = toggle.value;
                break;
            case AttrFilterSwitchItem.ATTR.DARK:
                this.sortOrderStatus.Dark = toggle.value;
                break;
            case AttrFilterSwitchItem.ATTR.GOD:
                this.sortOrderStatus.God = toggle.value;
                break;
            default:
                break;
        }
        // Rebuilds right away, so every toggle change shows at once.
        this.UpdateMemberList();
    }

    public void UpdateMemberList()
    {
        // Removes the old rows first, so that each rebuild does not add a second copy of the list.
        NGUITools.DestroyChildren(this.grid.transform);

        List<GuildData.GuildMember> filteredList = new List<GuildData.GuildMember>();
        foreach(var m in members)
        {
            // Selected attributes combine as OR: a member is kept if its attr matches any toggled
            // flag. When any toggle is on, members whose attr matches none of the checks below are
            // dropped.
            if (sortOrderStatus.isSelectedAnyAttr())
            {
                if (sortOrderStatus.Fire && m.attr == 1)
                {
                    filteredList.Add(m);
                    // An attr holds one value, so after a match the remaining checks are skipped
                    // and each member is added at most once.
                    continue;
                }
                if (sortOrderStatus.Water && m.attr == 2)
                {
                    filteredList.Add(m);
                    continue;
                }
                if (sortOrderStatus.Tree && m.attr == 3)
                {
                    filteredList.Add(m);
                    continue;
                }
                if (sortOrderStatus.Light && m.attr == 4)
                {
                    filteredList.Add(m);
                    continue;
                }
                if (sortOrderStatus.Dark && m.attr == 5)
                {
                    filteredList.Add(m);
                    continue;
                }
                if (sortOrderStatus.God && m.attr == 6)
                {
                    filteredList.Add(m);
                    continue;
                }
            }
            else
            {
                filteredList.Add(m);
            }
        }


        // The LINQ OrderBy and OrderByDescending calls are stable, so members with equal keys keep
        // their order from members. With the NONE type the list stays in the order it arrived.
        switch (sortOrderStatus.SortType)
        {
            case GuildData.GuildMemberSortType.USER_RANK:
                filteredList = (sortOrderStatus.isAsc ? filteredList.OrderBy(m => m.rank) : filteredList.OrderByDescending(m => m.rank)).ToList();
                break;
            case GuildData.GuildMemberSortType.JOINED_DATE:
                filteredList = (sortOrderStatus.isAsc ? filteredList.OrderBy(m => m.joinDate) : filteredList.OrderByDescending(m => m.joinDate)).ToList();
                break;
            case GuildData.GuildMemberSortType.LAST_LOGIN:
                filteredList = (sortOrderStatus.isAsc ? filteredList.OrderBy(m => m.lastLoginDate) : filteredList.OrderByDescending(m => m.lastLoginDate)).ToList();
                break;
            case GuildData.GuildMemberSortType.GVG_WIN_COUNT:
                filteredList = (sortOrderStatus.isAsc ? filteredList.OrderBy(m => m.gvgWinCount) : filteredList.OrderByDescending(m => m.gvgWinCount)).ToList();
                break;
            case GuildData.GuildMemberSortType.GVG_SCORE:
                filteredList = (sortOrderStatus.isAsc ? filteredList.OrderBy(m => m.gvgScore) : filteredList.OrderByDescending(m => m.gvgScore)).ToList();
                break;
            case GuildData.GuildMemberSortType.GRAN_DONATIONS:
                filteredList = (sortOrderStatus.isAsc ? filteredList.OrderBy(m => m.gran) : filteredList.OrderByDescending(m => m.gran)).ToList();
                break;
            case GuildData.GuildMemberSortType.USER_POWER:
                filteredList = (sortOrderStatus.isAsc ? filteredList.OrderBy(m => m.bpt) : filteredList.OrderByDescending(m => m.bpt)).ToList();
                break;
            default:
                break;
        }

        foreach (var data in filteredList)
        {
            // In the sub-master and master lists the guild master gets no row, so the master can't
            // be chosen in either dialog.
            if (data.IsMaster() && listType == (int)MemberListType.SUBMASTER)
                continue;

            if (data.IsMaster() && listType == (int)MemberListType.MASTER)
                continue;

            var tmpMemberObj = NGUITools.AddChild(this.grid.gameObject, this.guildMemberListItem);
            var item = tmpMemberObj.GetComponent<GuildMemberListItem>();

            // The last argument is true for every row except the current player's own row.
            item.Init(loaders.iconAsset, data, sortStatus.guildType, data.uid != myuserID);

            switch (listType)
            {
                case (int)MemberListType.JOIN_MEMBER:
                    {
                        // NGUI's EventDelegate looks the handler up by method name, so renaming
                        // CharacterProfile, DesignateSubMaster or DelegateMaster breaks these
                        // bindings without a compile error. Setting parameter 0 to the item passes
                        // the tapped row to the handler.
                        var eventdelegate = new EventDelegate(this, "CharacterProfile");
                        eventdelegate.parameters[0].obj = item;
                        item.onSelect.Add(eventdelegate);
                    }
                    break;

                case (int)MemberListType.APPLY_MEMBER:
                    {
                        var eventdelegate = new EventDelegate(this, "CharacterProfile");
                        eventdelegate.parameters[0].obj = item;
                        item.onSelect.Add(eventdelegate);
                    }
                    break;

                case (int)MemberListType.RANDOM_USER:
                    {
                        var eventdelegate = new EventDelegate(this, "CharacterProfile");
                        eventdelegate.parameters[0].obj = item;
                        item.onSelect.Add(eventdelegate);
                    }
                    break;

                // Invite and bookmark lists match no case here, so tapping their rows does
                // nothing. Only the message mark below is wired for them.
                case (int)MemberListType.SUBMASTER:
                    {
                        var eventdelegate = new EventDelegate(this, "DesignateSubMaster");
                        eventdelegate.parameters[0].obj = item;
                        item.onSelect.Add(eventdelegate);
                    }
                    break;

                case (int)MemberListType.MASTER:
                    {
                        var eventdelegate = new EventDelegate(this, "DelegateMaster");
                        eventdelegate.parameters[0].obj = item;
                        item.onSelect.Add(eventdelegate);
                    }
                    break;
            }

            { 
                var eventdelegate = new EventDelegate(this, "ShowMessageRoom");
                eventdelegate.parameters[0].obj = item;
                item.onTapMessageMark.Add(eventdelegate);
            }
        }

        // Lays out the new children and scrolls back to the start, so a rebuilt list does not keep
        // a stale scroll offset.
        grid.Reposition();
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Linear search that returns the first member with this uid, or null when there is none. The
    /// confirm dialogs receive that null unchanged.
    /// </summary>
    public GuildData.GuildMember GetMemberData(string userId)
    {
        GuildData.GuildMember data = null;

        foreach (var tmpData in members)
        {
            if (userId == tmpData.uid)
            {
                data = tmpData;
                break;
            }
        }

        return data;
    }

    public void SetMemberDataPosition(string userId, int pos)
    {
        foreach (var tmpData in members)
        {
            if (userId == tmpData.uid)
            {
                tmpData.position = pos;
                break;
            }
        }

        // Rebuilds even when no uid matched.
        UpdateMemberList();
    }

    public void RemoveMemberData(string userId)
    {
        int removeIndex = -1;

        for (int i = 0; i < members.Count; i++)
        {
            if (userId == members[i].uid)
            {
                removeIndex = i;
                break;
            }
        }

        // Rebuilds only when a member was actually removed. An unknown uid leaves the list and the
        // rows untouched.
        if (removeIndex >= 0)
        {
            members.Remove(members[removeIndex]);
            UpdateMemberList();
        }
    }

    /// <summary>
    /// Changes the data only. Visible rows are not rebuilt, so they show the new flag after the
    /// next UpdateMemberList.
    /// </summary>
    public void SetMeberDataBookmark(string userId, int flag)
    {
        foreach (var tmpData in members)
        {
            if (userId == tmpData.uid)
            {
                tmpData.bookmarkFlag = flag;
                break;
            }
        }
    }

    public void DesignateSubMaster(GuildMemberListItem data)
    {
        // The list is hidden while the dialog is open. The dialog receives this instance so it can
        // call back, for example SetMemberDataPosition or RemoveMemberData. The sort type is
        // passed as an int.
        this.gameObject.SetActive(false);
        designateSubMasterConfirm.InitAndShow(this, loaders.iconAsset, GetMemberData(data.userId), (int)sortOrderStatus.SortType);
    }

    public void InviteUser(GuildMemberListItem data)
    {
        this.gameObject.SetActive(false);
        inviteConfirm.InitAndShow(this, loaders.iconAsset, GetMemberData(data.userId));
    }

    public void ApprovalConfirm(GuildMemberListItem data)
    {
        this.gameObject.SetActive(false);
        approvalConfirm.InitAndShow(this, loaders.iconAsset, GetMemberData(data.userId));
    }

    public void DelegateMaster(GuildMemberListItem data)
    {
        this.gameObject.SetActive(false);
        delegateMasterConfirm.InitAndShow(this, loaders.iconAsset, GetMemberData(data.userId), (int)sortOrderStatus.SortType);
    }

    public void CharacterProfile(GuildMemberListItem data)
    {
        // Ignores rows with no user id, so no profile scene opens for an empty id.
        if (data != null && !string.IsNullOrEmpty(data.userId))
        {
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, data.userId);
        }
    }

    public void ShowMessageRoom(GuildMemberListItem item)
    {
        this.gameObject.SetActive(false);
        MessageRoomData.MessageRoomBootParam bootParam = new MessageRoomData.MessageRoomBootParam();
        // The uid string is parsed as a long. A non-numeric uid makes long.Parse throw a
        // FormatException before the scene opens, while this list is already hidden.
        bootParam.uid = long.Parse(item.data.uid);
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.MessageRoom, bootParam);
    }

    public void OnReceiveDesignateSubMaster(ProtocolService.ProtocolServiceBase service)
    {
        var param = service.responseObject.param;

        object tmpObj;
        var status = 0;
        if (param.TryGetValue("status", out tmpObj))
        {
            // int.Parse throws if the status value is not numeric, and in that case HideLoading
            // below is skipped.
            status = int.Parse(tmpObj.ToString());
        }

        // Clears the loading screen that was raised for the request.
        MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
    }

    public void OnReceiveInviteUser(ProtocolService.ProtocolServiceBase service)
    {
        var param = service.responseObject.param;

        object tmpObj;
        var status = 0;
        if (param.TryGetValue("status", out tmpObj))
        {
            status = int.Parse(tmpObj.ToString());
        }

        MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
    }

    public void OnReceiveDelegateMaster(ProtocolService.ProtocolServiceBase service)
    {
        var param = service.responseObject.param;

        object tmpObj;
        var status = 0;
        if (param.TryGetValue("status", out tmpObj))
        {
            status = int.Parse(tmpObj.ToString());
        }

        MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
    }

    public void OnClickSortMenu()
    {
        // Invite and apply lists keep the last-login order set in Init, so the menu does not open
        // for them.
        if (this.listType == (int)MemberListType.APPLY_MEMBER || this.listType == (int)MemberListType.INVITE_MEMBER)
        {
            return;
        }
        SortMenu.BootParam bootParam = new SortMenu.BootParam();
        // The chosen result comes back through OnSelectedSort. That method also closes the
        // SortMenu scene.
        bootParam.onSelected = OnSelectedSort;
        bootParam.initStatus = this.sortStatus;
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, bootParam);
    }
    public void OnSelectedSort(SortMenu.Result result)
    {
        // A null result means no choice was made. Only the menu scene is closed, and the current
        // sort stays.
        if (result != null)
        {
            // Order matters here. sortStatus must hold the new result before SaveSortParam, which
            // stores this.sortStatus, and before the rebuild, which passes its guildType to each
            // row.
            ApplySortStatus(result);
            this.sortStatus = result;
            this.SaveSortParam();
            this.UpdateMemberList();
            this.labelSortBtn.text = SortMenu.Utility.getSortString(result);
        }
        MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
    }

    public void OnClickCancel()
    {
        // Closing an apply list updates the applicant badges and reloads guild data. Applicants
        // handled in this screen have already been removed from members, so the remaining count is
        // what the badges show.
        if (this.listType == (int)MemberListType.APPLY_MEMBER)
        {
            topApplyNoticeNumPrefab.Init(members.Count);
            menuApplyNoticeNumPrefab.Init(members.Count);
            mmenuApplyNoticeNumPrefab.Init(members.Count);

            var service = new ProtocolService.DefaultService();
            service.url = "guild/member/";

            // Requests the member data with a type of 0. The response is handed to
            // homeData.SetGuildMemberInfo together with the loaders.
            service.request.param.Add("type", 0);

            service.onRecieveResponse += (response) =>
            {
                // Hides the loading screen that is shown after the request is sent below.
                MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

                var param = response.responseObject.param;
                homeData.SetGuildMemberInfo(loaders, param);
            };

            service.isLoading = false;

            ProtocolManager.Request(service);
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        }

        // The list is hidden for every list type, whether or not a refresh was requested.
        this.gameObject.SetActive(false);
    }
}
