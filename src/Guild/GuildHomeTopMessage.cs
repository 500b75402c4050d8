/*
 * Shows a chat message on the home top. A stamp becomes the localized stamp-sent text, while plain
 * text has [rn] turned into spaces and escaped quotes and backslashes restored.
 */
using UnityEngine;

namespace Guild 
{
	public class GuildHomeTopMessage : MessageItem
	{
		internal override void Init(CharacterIconBase.Data user, string userName, CharacterIconAsset iconAsset, MessageRoomData.MessageData data, bool isSelf = false, bool isMaster = false, bool isSubmaster = false, Commons.ChatStampUtility chatStamp = null)
		{
			base.Init(user, userName, iconAsset, data, isSelf, isMaster, isSubmaster);

			string _msg = Commons.ChatStampUtility.GetValidStampMid(data.msg) != 0
				? Localization.Get("CMN_SENDED_STAMP")
				: data.msg.Replace("[rn]", " ").Replace("\\\"", "\"").Replace("\\\\", "\\");
			msg.text = _msg;
		}
	}
}
