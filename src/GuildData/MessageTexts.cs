/*
 * Holds one chat message for display: the sender's icon data, name, send time and text, plus flags
 * for whether the sender is the viewer, the guild master or a sub-master.
 */
using System;
using System.Collections.Generic;

namespace GuildData
{
	public class MessageTexts
	{
		public CharacterIconBase.Data iconData;
		public string username;
		public long sendTime;
		public string message;

		public bool isMine;
		public bool isMaster;
		public bool isSubMaster;

		public MessageTexts(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object value;

			if (data.TryGetValue("sendTime", out value))
			{
				sendTime = long.Parse(value.ToString());
			}

			// ここから先は仮です
			username = "テスト";
			sendTime = UnixTime.ToUnixTime(DateTime.Now);
			message = "本文(幅400px 高さ無制限。字数制限は調べてません)";
			
			isMine = false;
			isMaster = false;
			isSubMaster = false;
		}
	}
}
