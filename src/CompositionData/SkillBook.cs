using System.Collections.Generic;

namespace CompositionData
{
	/// <summary>
	/// An owned skill book (a skill card): its mid, skill id, rarity, attribute and lock, read from the
	/// server's dictionary as a character icon's data; num is how many copies are owned ("num"),
	/// type whether it teaches an action skill or an ability ("type", else the skill's own type),
	/// skill the master skill of its skill id. The evo flags mark books that evolve a base skill.
	/// </summary>
	public class SkillBook : CharacterIcon.Data
	{
		public int num = 1;
		public BOOKTYPE type;
		public bool skillEvoFlag;
		public bool pskillEvoFlag;

		public SkillBook(IDictionary<string, object> data) : base(data)
		{
			object value;
			if (data.TryGetValue("num", out value)) num = int.Parse(value.ToString());
			if (data.TryGetValue("type", out value)) type = (BOOKTYPE)int.Parse(value.ToString());
			else if (skill != null) type = skill.type == (int)BOOKTYPE.ABILITY ? BOOKTYPE.ABILITY : BOOKTYPE.ACTION;
		}

		public MasterData.Skill2 skill { get { return MonoSingleton<DataManager>.instance.GetSkill2(skillid); } }

		/// <summary>The list's second line for a sort: the skill's level when sorted by level, else the copies owned.</summary>
		public string getSecondName(SortMenu.TYPE sortType)
		{
			if (sortType == SortMenu.TYPE.LEVEL && skill != null) return "Lv" + skill.level;
			return "x" + num;
		}
	}
}
