/*
 * Shows one guild member as a row in a member list. Init copies the member's fields into the
 * labels and sprites and picks the status text from the sort type. It also decides which of the
 * message and call-back buttons is visible. Taps are passed on through four callback fields, each
 * of which receives this item. The callbacks are skipped when unset. The `msgActive` flag from
 * Init is kept so that the message button can be shown again after a call-back tap.
 */
using UnityEngine;

namespace Guild
{
  public class GuildMemberListItem : MonoBehaviour
  {
    [HideInInspector]
    public System.Action<GuildMemberListItem> onSelect;
    [HideInInspector]
    public System.Action<GuildMemberListItem> onDetail;
    [HideInInspector]
    public System.Action<GuildMemberListItem> onTapMessageMark;
    [HideInInspector]
    public System.Action<GuildMemberListItem> onTapComebackCallButton;
    [SerializeField]
    internal string userId;
    [SerializeField]
    private int userPosition;
    [SerializeField]
    private UISprite bgSprite;
    [SerializeField]
    private CharacterIconBase charIcon;
    [SerializeField]
    private UILabel userName;
    [SerializeField]
    private Commons.UserTitlePrefab titlePrefab;
    [SerializeField]
    private UILabel userRank;
    [SerializeField]
    private UISprite friend;
    [SerializeField]
    private UILabel statusLabel;
    [SerializeField]
    private GameObject masterMark;
    [SerializeField]
    private GameObject subMasterMark;
    [SerializeField]
    private GameObject messageBtn;
    [SerializeField]
    private GameObject callComebackBtn;
    [HideInInspector]
    public GuildData.GuildMember data;
    /// <summary>
    /// Stored by Init so that OnTapComebackCallButton can restore the message button with the same
    /// visibility Init allowed.
    /// </summary>
    private bool msgActive;

    /// <summary>
    /// Runs before any Init, so the icon's collider setting is already in place whenever the icon
    /// is filled in.
    /// </summary>
    private void Awake()
    {
      this.charIcon.enbableCollider = false;
    }

    internal void Init(CharacterIconAsset asset, GuildData.GuildMember data, SortMenu.GUILD_TYPE sortType, bool msgActive = true)
    {
      this.data = data;
      this.msgActive = msgActive;
      this.userId = data.uid;
      this.userPosition = data.position;
      this.charIcon.Init(data, asset);
      this.userName.text = data.name;
      this.titlePrefab.Init(data.title1, data.title2);
      this.userRank.text = data.rank.ToString();
      // Any stage other than the three listed falls to the plain background sprite.
      switch (data.stage)
      {
        case Definition.RateBattleStage.DIAMOND:
          this.bgSprite.spriteName = "user_data_bg3_diamond";
          break;
        case Definition.RateBattleStage.MASTER:
          this.bgSprite.spriteName = "user_data_bg3_master";
          break;
        case Definition.RateBattleStage.LEGEND:
          this.bgSprite.spriteName = "user_data_bg3_legend";
          break;
        default:
          this.bgSprite.spriteName = "user_data_bg3";
          break;
      }
      // Friend value 1 and value 2 each get their own sprite. Any other value, such as 0, sets an
      // empty sprite name.
      switch (data.friend)
      {
        case 1:
          this.friend.spriteName = "user_data_friend_on_light";
          break;
        case 2:
          this.friend.spriteName = "user_data_friend_on";
          break;
        default:
          this.friend.spriteName = string.Empty;
          break;
      }
      this.masterMark.SetActive(data.IsMaster());
      this.subMasterMark.SetActive(data.IsSubMaster());
      // LAST_LOGIN and USER_RANK both show time since last login, and USER_POWER shows `bpt`.
      // Every other sort type reaches the default case and shows the join date as year, month and
      // day.
      switch (sortType)
      {
        case SortMenu.GUILD_TYPE.LAST_LOGIN:
        case SortMenu.GUILD_TYPE.USER_RANK:
          System.DateTime dateTime1 = UnixTime.FromUnixTime(data.lastLoginDate);
          // The elapsed time is cut to whole seconds before the largest nonzero unit is chosen.
          // For example, 1 day 5 hours shows 1 day, 2 hours 59 minutes shows 2 hours, and 40
          // seconds gives 0 minutes.
          System.TimeSpan timeSpan1 = System.TimeSpan.FromSeconds((double) (long) (System.DateTime.Now - dateTime1).TotalSeconds);
          if (timeSpan1.Days > 0)
          {
            this.statusLabel.text = Localization.Format("GLD_MEMBER_LOGIN_DAYS_FORMAT", (object) timeSpan1.Days);
            break;
          }
          if (timeSpan1.Hours > 0)
          {
            this.statusLabel.text = Localization.Format("GLD_MEMBER_LOGIN_HOURS_FORMAT", (object) timeSpan1.Hours);
            break;
          }
          int num = timeSpan1.Minutes;
          // Under a minute is shown as 1 minute rather than 0.
          if (num == 0)
            num = 1;
          this.statusLabel.text = Localization.Format("GLD_MEMBER_LOGIN_MINUTES_FORMAT", (object) num);
          break;
        default:
          System.DateTime dateTime2 = UnixTime.FromUnixTime(data.joinDate);
          this.statusLabel.text = Localization.Format("GLD_MEMBER_JOIN_DATE_FORMAT", (object) dateTime2.Year, (object) dateTime2.Month, (object) dateTime2.Day);
          break;
        case SortMenu.GUILD_TYPE.USER_POWER:
          this.statusLabel.text = Localization.Format("GLD_MEMBER_POWER_FORMAT", (object) data.bpt);
          break;
      }
      // The two buttons never show together. A member who can be called back gets only the call
      // button. Otherwise the message button shows when `msgActive` allows it.
      this.messageBtn.SetActive(!data.isEnableToCall && this.msgActive);
      this.callComebackBtn.SetActive(data.isEnableToCall);
    }

    public void OnTap()
    {
      if (this.onSelect == null)
        return;
      this.onSelect(this);
    }

    public void OnLongTap()
    {
      if (this.onDetail == null)
        return;
      this.onDetail(this);
    }

    public void OnTapMessageMark()
    {
      if (this.onTapMessageMark == null)
        return;
      this.onTapMessageMark(this);
    }

    /// <summary>
    /// The buttons swap before the callback runs, so the row changes even when no listener is set.
    /// </summary>
    public void OnTapComebackCallButton()
    {
      this.messageBtn.SetActive(this.msgActive);
      this.callComebackBtn.SetActive(false);
      if (this.onTapComebackCallButton == null)
        return;
      this.onTapComebackCallButton(this);
    }

    public void SelectMark()
    {
      this.charIcon.SelectMark(0, true, 1f);
    }

    /// <summary>
    /// Resets this item's scale to one each time it is enabled, while keeping the icon's local
    /// scale as it was before.
    /// </summary>
    private void OnEnable()
    {
      Vector3 localScale = this.charIcon.transform.localScale;
      this.transform.localScale = Vector3.one;
      this.charIcon.transform.localScale = localScale;
    }
  }
}
