/*
 * Shows a scrolling list of guild members. Init sets the caption from the list type, stores the
 * loader and the member list, resets every child toggle, builds the list and shows the panel.
 * UpdateMemberList rebuilds the grid with one item per member, newest login first. For the apply,
 * bookmark and random list types, tapping an item goes to CharacterProfile, which opens that
 * user's profile.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GuildHomeUserList : MonoBehaviour
{
    /// <summary>
    /// Init takes a plain int and casts it to this enum, so the order of these values decides what
    /// each number means.
    /// </summary>
    public enum MemberListType
    {
        JOIN_MEMBER,
        INVITE_MEMBER,
        APPLY_MEMBER,
        BOOKMARK_USER,
        RANDOM_USER,
        SUBMASTER,
        MASTER
    }

    [SerializeField]
    private UILabel memberCaption;

    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private GameObject guildMemberListItem;

    private List<GuildData.GuildMember> members = new List<GuildData.GuildMember>();

    private BonusData.Loaders loaders;

    private int listType;

    public void Init(BonusData.Loaders loaders, GuildData.GuildHomeData data, int type)
    {
        listType = type;
        // JOIN_MEMBER, SUBMASTER, MASTER and numbers outside the enum get the default caption.
        switch ((MemberListType)listType)
        {
            case MemberListType.INVITE_MEMBER:
                memberCaption.text = "ユーザー一覧";
                break;
            case MemberListType.APPLY_MEMBER:
                memberCaption.text = "加入申請ユーザー";
                break;
            case MemberListType.BOOKMARK_USER:
                memberCaption.text = "ユーザー一覧";
                break;
            case MemberListType.RANDOM_USER:
                memberCaption.text = "検索結果";
                break;
            default:
                memberCaption.text = "ユーザー一覧";
                break;
        }
        this.loaders = loaders;
        // This is the same list object as data.guildMembers; UpdateMemberList sorts a copy, so the
        // shared list keeps its order.
        members = data.guildMembers;
        UIToggle[] componentsInChildren = GetComponentsInChildren<UIToggle>();
        foreach (UIToggle uIToggle in componentsInChildren)
        {
            uIToggle.value = false;
        }
        UpdateMemberList();
        base.gameObject.SetActive(value: true);
    }

    public void UpdateMemberList()
    {
        // Old items are destroyed first so repeated calls do not stack duplicates.
        NGUITools.DestroyChildren(grid.transform);
        List<GuildData.GuildMember> list = new List<GuildData.GuildMember>();
        foreach (GuildData.GuildMember member in members)
        {
            list.Add(member);
        }
        // Latest login first; members with equal dates keep their original order, since
        // OrderByDescending is stable.
        list = list.OrderByDescending((GuildData.GuildMember m) => m.lastLoginDate).ToList();
        foreach (GuildData.GuildMember item in list)
        {
            GameObject obj = NGUITools.AddChild(grid.gameObject, guildMemberListItem);
            GuildMemberListItem listItem = obj.GetComponent<GuildMemberListItem>();
            listItem.Init(loaders.iconAsset, item, SortMenu.GUILD_TYPE.LAST_LOGIN);
            // List types without a case here get items that do nothing on tap.
            switch ((MemberListType)listType)
            {
                case MemberListType.APPLY_MEMBER:
                    {
                        // NGUI finds the target method by the string "CharacterProfile" and passes
                        // the item as its first parameter, so renaming that method breaks the tap.
                        EventDelegate profileDelegate = new EventDelegate(this, "CharacterProfile");
                        profileDelegate.parameters[0].obj = listItem;
                        listItem.onSelect.Add(profileDelegate);
                        break;
                    }
                case MemberListType.BOOKMARK_USER:
                    {
                        EventDelegate profileDelegate = new EventDelegate(this, "CharacterProfile");
                        profileDelegate.parameters[0].obj = listItem;
                        listItem.onSelect.Add(profileDelegate);
                        break;
                    }
                case MemberListType.RANDOM_USER:
                    {
                        EventDelegate profileDelegate = new EventDelegate(this, "CharacterProfile");
                        profileDelegate.parameters[0].obj = listItem;
                        listItem.onSelect.Add(profileDelegate);
                        break;
                    }
            }
        }
        // The grid is laid out after all items exist, then the scroll view goes back to its start.
        grid.Reposition();
        scrollView.ResetPosition();
    }

    public void CharacterProfile(GuildMemberListItem data)
    {
        if (!(data == null) && !string.IsNullOrEmpty(data.userId))
        {
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, data.userId);
        }
    }

    public void OnClickCancel()
    {
        base.gameObject.SetActive(value: false);
    }
}
