using System.Collections.Generic;
using System.Linq;

namespace AnnounceData
{
	/// <summary>
	/// One page of the "announce/" answer: its topics, the page shown and the page count, and
	/// the prefix of the topics' image urls. A page holding one topic alone names it firstTopic,
	/// which the news screen opens at once instead of listing it.
	/// </summary>
	public class TopicList
	{
		public List<Topic> topics = new List<Topic>();
		public int page = 1;
		public int pageMax = 1;
		public string imgUrlPrefix = string.Empty;

		public Topic firstTopic { get { return (pageMax <= 1 && topics.Count == 1) ? topics[0] : null; } }

		public TopicList(IDictionary<string, object> param)
		{
			object value;
			if (param.TryGetValue("topics", out value) && value is IEnumerable<object>)
			{
				topics = (value as IEnumerable<object>).OfType<IDictionary<string, object>>().Select(d => new Topic(d)).ToList();
			}
			if (param.TryGetValue("page", out value)) { page = int.Parse(value.ToString()); }
			if (param.TryGetValue("page_max", out value)) { pageMax = int.Parse(value.ToString()); }
			if (param.TryGetValue("img_url_prefix", out value) && value != null) { imgUrlPrefix = value.ToString(); }
		}
	}

	/// <summary>
	/// A large event page shown before the news list: its image url, queued on the loader at
	/// once so all load together, and the seconds before a tap may close it.
	/// </summary>
	public class EventBigBanner
	{
		public string url = string.Empty;
		public float close_waittime;

		public EventBigBanner(ImageLoader loader, IDictionary<string, object> data)
		{
			object value;
			if (data.TryGetValue("url", out value) && value != null) { url = value.ToString(); }
			if (data.TryGetValue("close_waittime", out value)) { close_waittime = float.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture); }
			if (!string.IsNullOrEmpty(url)) { loader.Add(url); }
		}
	}
}
