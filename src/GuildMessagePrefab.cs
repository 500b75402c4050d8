/*
 * Fills one guild message row with name, text and send time. The caller's own messages get a
 * separate name background and recolored labels; other messages keep the prefab's look. Send time
 * appears as a relative age in days, hours or minutes.
 */
using System;
using UnityEngine;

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
        userName.text = data.username;
        message.text = data.message;
        if (data.isMine)
        {
            nameBg.spriteName = "guild_bg_message_name_player";
            Color color = default(Color);
            // Constant colors; a color is applied only when parsing succeeds.
            if (ColorUtility.TryParseHtmlString("#000000", out color))
            {
                sendTime.color = (userName.color = color);
            }
            if (ColorUtility.TryParseHtmlString("#FFFFBE", out color))
            {
                message.color = color;
            }
        }
        // A send time of 0 leaves the time label as it was.
        if (data.sendTime != 0L)
        {
            DateTime now = DateTime.Now;
            DateTime dateTime = UnixTime.FromUnixTime(data.sendTime);
            TimeSpan timeSpan = TimeSpan.FromSeconds(now.Subtract(dateTime).TotalSeconds);
            // Only the largest unit is shown: 3 days 5 hours gives "3日前", and under a minute is
            // shown as "1分前".
            if (timeSpan.Days > 0)
            {
                sendTime.text = $"{timeSpan.Days}日前";
                return;
            }
            if (timeSpan.Hours > 0)
            {
                sendTime.text = $"{timeSpan.Hours}時間前";
                return;
            }
            int minute = timeSpan.Minutes;
            if (minute == 0)
            {
                minute = 1;
            }
            sendTime.text = $"{minute}分前";
        }
    }
}
