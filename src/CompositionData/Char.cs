using System.Collections.Generic;

namespace CompositionData
{
	/// <summary>An owned character offered as a fusion base or material, read as the character list's row.</summary>
	public class Char : CharacterListData.Char
	{
		/// <summary>Set when one of its abilities (pskill) or skills can evolve the base's.</summary>
		public bool pskillEvoFlag;
		public bool skillEvoFlag;

		public Char(IDictionary<string, object> data) : base(data)
		{
		}
	}
}
