/*
 * Chat entry for the guild home top: after the base setup it replaces the text with a one-line
 * preview, with "[rn]" turned into spaces and escaped quotes and backslashes restored.
 */
using UnityEngine;

public class GuildHomeTopMessage : MessageItem
{
    public override void Init(CharacterIconBase.Data user, string userName, CharacterIconAsset iconAsset, MessageRoomData.MessageData data, bool isSelf, bool isMaster = false, bool isSubmaster = false)
    {
        base.Init(user, userName, iconAsset, data, isSelf, isMaster, isSubmaster);
        string message = data.msg.Replace("[rn]", " ").Replace("\\\"", "\"").Replace("\\\\", "\\");
        // Texts longer than 20 characters keep their first 20 followed by "…"; a 25-character
        // message shows 20 plus the ellipsis.
        msg.text = ((message.Length <= 20) ? message : (message.Substring(0, 20) + "…"));
    }
}
