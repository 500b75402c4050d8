using System.Collections.Generic;

namespace Home
{
	/// <summary>
	/// One running event as the home/ answer's "events" rows give it: its kind, the value its
	/// screen takes (event id, quest kind, ...), the scene it opens and its banner.
	/// </summary>
	public class EventSummary
	{
		public EVTYPE type;
		public int val;
		public SceneId scene = SceneId.None;
		public string banner_asset = string.Empty;
		public string banner_name = string.Empty;
		public string period = string.Empty;
		public int num;

		public EventSummary(IDictionary<string, object> data)
		{
			object obj;
			if (data == null) return;
			if (data.TryGetValue("type", out obj)) type = (EVTYPE)int.Parse(obj.ToString());
			if (data.TryGetValue("val", out obj)) val = int.Parse(obj.ToString());
			if (data.TryGetValue("scene", out obj)) scene = (SceneId)int.Parse(obj.ToString());
			if (data.TryGetValue("banner_asset", out obj)) banner_asset = obj.ToString();
			if (data.TryGetValue("banner_name", out obj)) banner_name = obj.ToString();
			if (data.TryGetValue("period", out obj)) period = obj.ToString();
			if (data.TryGetValue("num", out obj)) num = int.Parse(obj.ToString());
		}
	}
}
