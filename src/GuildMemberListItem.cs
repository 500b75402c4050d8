/*
 * One row of a guild member list. Init copies a member's data into the labels, friend sprite and
 * rank marks, and picks the status line from the sort type. The tap, long-tap and message-mark
 * handlers run the onSelect, onDetail and onTapMessageMark lists that the owning list fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuildMemberListItem : MonoBehaviour
{
    public string userId;

    public int userPosition;

    public CharacterIconBase charIcon;

    public UILabel userName;

    public UILabel userTitle;

    public UILabel userRank;

    public UISprite friend;

    public UILabel statusLabel;

    public GameObject masterMark;

    public GameObject subMasterMark;

    public GameObject messageBtn;

    [HideInInspector]
    public GuildData.GuildMember data;

    [HideInInspector]
    public List<EventDelegate> onSelect = new List<EventDelegate>();

    [HideInInspector]
    public List<EventDelegate> onDetail = new List<EventDelegate>();

    [HideInInspector]
    public List<EventDelegate> onTapMessageMark = new List<EventDelegate>();

    /// <summary>
    /// Awake runs when the row is instantiated, before the owner calls Init.
    /// </summary>
    private void Awake()
    {
        charIcon.enbableCollider = false;
    }

    public void Init(CharacterIconAsset asset, GuildData.GuildMember data, SortMenu.GUILD_TYPE sortType, bool msgActive = true)
    {
        this.data = data;
        userId = data.uid;
        userPosition = data.position;
        charIcon.Init(data, asset);
        userName.text = data.name;
        userTitle.text = TitleData.GetTitle(data.title1, data.title2).name;
        userRank.text = data.rank.ToString();
        // Friend value 1 or 2 picks a sprite; any other value clears it.
        switch (data.friend)
        {
            case 1:
                friend.spriteName = "user_data_friend_on_light";
                break;
            case 2:
                friend.spriteName = "user_data_friend_on";
                break;
            default:
                friend.spriteName = string.Empty;
                break;
        }
        masterMark.SetActive(data.IsMaster());
        subMasterMark.SetActive(data.IsSubMaster());
        DateTime dateTime;
        // Join date is the fallback for every sort type not listed; rank and login sorts show time
        // since last login, and power sort shows bpt.
        switch (sortType)
        {
            default:
                dateTime = UnixTime.FromUnixTime(data.joinDate);
                statusLabel.text = $"加入日 {dateTime.Year}/{dateTime.Month}/{dateTime.Day}";
                break;
            case SortMenu.GUILD_TYPE.USER_RANK:
            case SortMenu.GUILD_TYPE.LAST_LOGIN:
                {
                    dateTime = UnixTime.FromUnixTime(data.lastLoginDate);
                    // Shows only the largest unit: 26 hours gives "1日前", 90 minutes "1時間前", and 40
                    // seconds has 0 minutes, which is raised to 1 so "0分前" never appears.
                    TimeSpan timeSpan = TimeSpan.FromSeconds(DateTime.Now.Subtract(dateTime).TotalSeconds);
                    if (timeSpan.Days > 0)
                    {
                        statusLabel.text = $"最終ログイン {timeSpan.Days}日前";
                    }
                    else if (timeSpan.Hours > 0)
                    {
                        statusLabel.text = $"最終ログイン {timeSpan.Hours}時間前";
                    }
                    else
                    {
                        int minute = timeSpan.Minutes;
                        if (minute == 0)
                        {
                            minute = 1;
                        }
                        statusLabel.text = $"最終ログイン {minute}分前";
                    }
                    break;
                }
            case SortMenu.GUILD_TYPE.USER_POWER:
                statusLabel.text = $"戦闘力 {data.bpt}";
                break;
        }
        messageBtn.SetActive(msgActive);
    }

    public void OnTap()
    {
        EventDelegate.Execute(onSelect);
    }

    public void OnLongTap()
    {
        EventDelegate.Execute(onDetail);
    }

    public void OnTapMessageMark()
    {
        EventDelegate.Execute(onTapMessageMark);
    }

    public void SelectMark()
    {
        charIcon.SelectMark(0, isActive: true);
    }

    /// <summary>
    /// Each time the row is enabled its scale goes back to one; the icon's local scale is read
    /// first and written back afterwards.
    /// </summary>
    public void OnEnable()
    {
        Vector3 localScale = charIcon.transform.localScale;
        base.transform.localScale = Vector3.one;
        charIcon.transform.localScale = localScale;
    }
}
