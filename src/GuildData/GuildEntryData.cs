using System.Collections.Generic;

namespace GuildData
{
	/// <summary>
	/// The guild entry screen's answer for a player in no guild: the guide character, its lines and
	/// the number of scouts (invitations) waiting.
	/// </summary>
	public class GuildEntryData
	{
		public int naviId;
		public List<NaviAction> naviActions = new List<NaviAction>();
		public int scoutCount;

		public GuildEntryData(IDictionary<string, object> data)
		{
			object value;
			if (data.TryGetValue("navi_id", out value))
			{
				naviId = int.Parse(value.ToString());
			}
			if (data.TryGetValue("naviact", out value))
			{
				foreach (object action in value as object[])
				{
					naviActions.Add(new NaviAction(action as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue("scout_cnt", out value))
			{
				scoutCount = int.Parse(value.ToString());
			}
		}
	}
}
