using System.Collections.Generic;

namespace ChangeRarityData
{
	/// <summary>
	/// An owned accessory in the rarity-change list, read as a fusion accessory; valid (can have its
	/// rarity changed) when the server's "god_up_status" is ACTIVE.
	/// </summary>
	public class Accessory : CompositionData.Accessory
	{
		public GODUPSTATUS godUpStatus;

		public Accessory(IDictionary<string, object> data) : base(data)
		{
			object v;
			if (data.TryGetValue("god_up_status", out v)) godUpStatus = (GODUPSTATUS)int.Parse(v.ToString());
		}

		public bool isValid { get { return godUpStatus == GODUPSTATUS.ACTIVE; } }
	}
}
