using System.Collections.Generic;

namespace CompositionData
{
	/// <summary>
	/// An owned material item for fusion: its master id ("mid"), how many are owned ("num") and
	/// how many are chosen (select, kept by the screens); master is its master-data row.
	/// </summary>
	public class Item
	{
		public int mid;
		public int num;
		public int select;
		public int matrexp;

		public Item(IDictionary<string, object> data)
		{
			object v;
			if (data.TryGetValue("mid", out v)) mid = int.Parse(v.ToString());
			if (data.TryGetValue("num", out v)) num = int.Parse(v.ToString());
			if (data.TryGetValue("matrexp", out v)) matrexp = int.Parse(v.ToString());
		}

		public MasterData.Item master { get { return MonoSingleton<DataManager>.instance.getItemData(mid); } }
	}
}
