using System.Collections.Generic;

namespace CompositionData
{
	/// <summary>An owned character offered as a fusion base or material, read as the character list's row.</summary>
	public class Char : CharacterListData.Char
	{
		public Char(IDictionary<string, object> data) : base(data)
		{
		}
	}
}
