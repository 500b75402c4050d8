using System.Collections.Generic;

namespace AnnounceData
{
	/// <summary>
	/// One announcement (topic), read from the server's dictionary: how it opens (type; a WEBVIEW topic's url is its id,
	/// opened in the browser when browser is set), its list row (title, date, image) and its read state (nid, new, read).
	/// </summary>
	public class Topic
	{
		public TYPE type;
		public string id = string.Empty;
		public bool browser;
		public string nid = string.Empty;
		public string title = string.Empty;
		public string date = string.Empty;
		public string imgUrl = string.Empty;
		public bool isNew;
		public bool isRead;

		public Topic(IDictionary<string, object> data)
		{
			if (data == null) return;
			object v;
			if (data.TryGetValue("type", out v) && v != null) type = (TYPE)System.Convert.ToInt32(v);
			if (data.TryGetValue("id", out v) && v != null) id = v.ToString();
			if (data.TryGetValue("browser", out v) && v != null) browser = System.Convert.ToInt32(v) != 0;
			if (data.TryGetValue("nid", out v) && v != null) nid = v.ToString();
			if (data.TryGetValue("title", out v) && v != null) title = v.ToString();
			if (data.TryGetValue("date", out v) && v != null) date = v.ToString();
			if (data.TryGetValue("img_url", out v) && v != null) imgUrl = v.ToString();
			if (data.TryGetValue("is_new", out v) && v != null) isNew = System.Convert.ToInt32(v) != 0;
			if (data.TryGetValue("is_read", out v) && v != null) isRead = System.Convert.ToInt32(v) != 0;
		}
	}
}
