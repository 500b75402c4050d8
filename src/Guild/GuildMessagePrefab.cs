/*
 * Renders one guild chat message with sender name, text and a relative send time. Messages marked
 * as the player's own get a different name background and fixed text colours.
 */
using UnityEngine;

namespace Guild
{
  public class GuildMessagePrefab : MonoBehaviour
  {
    [SerializeField]
    private CharacterIconBase charIcon;
    [SerializeField]
    private UILabel userName;
    [SerializeField]
    private UILabel sendTime;
    [SerializeField]
    private UILabel message;
    [SerializeField]
    private UISprite nameBg;

    public void Init(BonusData.Loaders loaders, GuildData.MessageTexts data)
    {
      this.userName.text = data.username;
      this.message.text = data.message;
      // Only own messages change sprite and colours. Name and time are set to black, and the
      // message text to #FFFFBE.
      if (data.isMine)
      {
        this.nameBg.spriteName = "guild_bg_message_name_player";
        Color color;
        if (ColorUtility.TryParseHtmlString("#000000", out color))
        {
          UILabel userName = this.userName;
          Color c = color;
          this.sendTime.color = c;
          Color c1 = c;
          userName.color = c1;
        }
        if (ColorUtility.TryParseHtmlString("#FFFFBE", out color))
          this.message.color = color;
      }
      // A send time of 0 leaves the time label unchanged.
      if (data.sendTime == 0L)
        return;
      // Whole seconds since sending pick one unit. For example, 3 days shows days, 4 hours shows
      // hours, and 20 seconds is rounded up to 1 minute.
      System.TimeSpan timeSpan = System.TimeSpan.FromSeconds((double) (long) (System.DateTime.Now - UnixTime.FromUnixTime(data.sendTime)).TotalSeconds);
      if (timeSpan.Days > 0)
        this.sendTime.text = Localization.Format("GLD_SEND_DAYS_FORMAT", (object) timeSpan.Days);
      else if (timeSpan.Hours > 0)
      {
        this.sendTime.text = Localization.Format("GLD_SEND_HOURS_FORMAT", (object) timeSpan.Hours);
      }
      else
      {
        int num = timeSpan.Minutes;
        if (num == 0)
          num = 1;
        this.sendTime.text = Localization.Format("GLD_SEND_MINITES_FORMAT", (object) num);
      }
    }
  }
}
