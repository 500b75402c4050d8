using System.Collections.Generic;

namespace CompositionData
{
	/// <summary>
	/// An owned skill book (a skill card): its mid, skill id, rarity, attribute and lock, read from the
	/// server's dictionary as a character icon's data.
	/// </summary>
	public class SkillBook : CharacterIconBase.Data
	{
		public SkillBook(IDictionary<string, object> data) : base(data)
		{
		}
	}
}
