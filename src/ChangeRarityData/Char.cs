using System.Collections.Generic;

namespace ChangeRarityData
{
	/// <summary>
	/// An owned character in the rarity-change list, read as the character list's row; valid (can
	/// have its rarity changed) when the server's "god_up_status" is ACTIVE.
	/// </summary>
	public class Char : CharacterListData.Char
	{
		public GODUPSTATUS godUpStatus;

		public Char(IDictionary<string, object> data) : base(data)
		{
			object v;
			if (data.TryGetValue("god_up_status", out v)) godUpStatus = (GODUPSTATUS)int.Parse(v.ToString());
		}

		public bool isValid { get { return godUpStatus == GODUPSTATUS.ACTIVE; } }
	}
}
