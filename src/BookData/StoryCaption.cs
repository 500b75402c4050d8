using System.Collections.Generic;

namespace BookData
{
	/// <summary>An event story of the story book: its id and name, the chapter/area it belongs to and its picture (url or bundle).</summary>
	class StoryCaption
	{
		internal string id = string.Empty;
		internal string name = string.Empty;
		internal int qcid;
		internal int qaid;
		internal string imgUrl = string.Empty;
		/// <summary>The bundle holding the picture (object "qcid_qaid"), e.g. qcid 12 gives "quest/event/banner_12".</summary>
		internal string assetName = string.Empty;

		internal StoryCaption(IDictionary<string, object> data)
		{
			object v;
			if (data.TryGetValue("idname", out v)) id = v.ToString();
			if (data.TryGetValue("name", out v)) name = v.ToString();
			if (data.TryGetValue("qcid", out v)) qcid = int.Parse(v.ToString());
			if (data.TryGetValue("qaid", out v)) qaid = int.Parse(v.ToString());
			if (data.TryGetValue("imgurl", out v)) imgUrl = v.ToString();
			assetName = data.TryGetValue("asset", out v) ? v.ToString() : (qcid != 0 ? "quest/event/banner_" + qcid : string.Empty);
		}
	}
}
