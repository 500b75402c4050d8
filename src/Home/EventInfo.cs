using System.Collections.Generic;

namespace Home
{
	/// <summary>
	/// One event of the event popup ("home/event/" rows): the summary's fields plus its title,
	/// text, jump button and the player's and guild's rankings.
	/// </summary>
	public class EventInfo : EventSummary
	{
		public string title = string.Empty;
		public string info = string.Empty;
		public string bt_sprite = string.Empty;
		public string bt_label = string.Empty;
		public EventRanking ranking;
		public EventRanking guild_ranking;

		public EventInfo(IDictionary<string, object> data) : base(data)
		{
			object obj;
			if (data == null) return;
			if (data.TryGetValue("title", out obj)) title = obj.ToString();
			if (data.TryGetValue("info", out obj)) info = obj.ToString();
			if (data.TryGetValue("bt_sprite", out obj)) bt_sprite = obj.ToString();
			if (data.TryGetValue("bt_label", out obj)) bt_label = obj.ToString();
			if (data.TryGetValue("ranking", out obj)) ranking = new EventRanking(obj as IDictionary<string, object>);
			if (data.TryGetValue("guild_ranking", out obj)) guild_ranking = new EventRanking(obj as IDictionary<string, object>);
		}
	}

	/// <summary>A rank and points of one event ranking, and the ranking screen's category/type/subtype that shows it.</summary>
	public class EventRanking
	{
		public int rank;
		public long point;
		public int category;
		public int type;
		public string subtype = string.Empty;

		public EventRanking(IDictionary<string, object> data)
		{
			object obj;
			if (data == null) return;
			if (data.TryGetValue("rank", out obj)) rank = int.Parse(obj.ToString());
			if (data.TryGetValue("point", out obj)) point = long.Parse(obj.ToString());
			if (data.TryGetValue("category", out obj)) category = int.Parse(obj.ToString());
			if (data.TryGetValue("type", out obj)) type = int.Parse(obj.ToString());
			if (data.TryGetValue("subtype", out obj)) subtype = obj.ToString();
		}
	}

	/// <summary>The answer of an arena event entry ("colosseum/event/entry/" "shinou_info"): its status.</summary>
	public class ShinouInfo
	{
		public enum Status
		{
			ENABLE,
			ALREADY,
			NO_BATTALION,
			ENTRY,
			NO_JOIN
		}

		public Status status;

		public ShinouInfo(IDictionary<string, object> data)
		{
			object obj;
			if (data != null && data.TryGetValue("status", out obj)) status = (Status)int.Parse(obj.ToString());
		}
	}
}
