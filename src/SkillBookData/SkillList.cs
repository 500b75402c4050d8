using System.Collections.Generic;
using System.Linq;

namespace SkillBookData
{
	/// <summary>The skill book's list: the master skills shown, sorted by the sort menu's choice.</summary>
	public class SkillList
	{
		private readonly List<MasterData.Skill2> skills = new List<MasterData.Skill2>();

		public int NumAllSkills { get { return skills.Count; } }

		public void Add(MasterData.Skill2 skill)
		{
			skills.Add(skill);
		}

		/// <summary>The skills ordered by the sort key (rarity, attribute, name, else id), ascending or descending, id breaking ties.</summary>
		public List<MasterData.Skill2> Sort(SortMenu.Result result)
		{
			System.Func<MasterData.Skill2, object> key;
			switch (result.sortType)
			{
				case SortMenu.TYPE.RARE: key = s => s.rare; break;
				case SortMenu.TYPE.ATTRIBUTE: key = s => s.attr; break;
				case SortMenu.TYPE.LEVEL: key = s => s.level; break;
				case SortMenu.TYPE.NAME: key = s => s.sortstr ?? s.name; break;
				default: key = s => s.id; break;
			}
			var sorted = result.orderType == SortMenu.ORDER_TYPE.ASC ? skills.OrderBy(key).ThenBy(s => s.id) : skills.OrderByDescending(key).ThenByDescending(s => s.id);
			return sorted.ToList();
		}
	}
}
