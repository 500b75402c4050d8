using System.Collections.Generic;

namespace CompositionData
{
	/// <summary>
	/// An owned accessory offered for fusion, read from the server's dictionary as an accessory icon's
	/// data, with the level, status values, creation time and name the sort and the screens read.
	/// </summary>
	public class Accessory : AccessoryIcon.Data
	{
		public long id;
		public int level;
		public int maxlevel;
		public int hp;
		public int offense;
		public int defense;
		public int agility;
		public int created;
		public string name = string.Empty;
		/// <summary>Its experience, the experience it gives as a material, and its skill (the master row's).</summary>
		public int exp;
		public int matrexp;
		public MasterData.Skill2 skill2;

		public Accessory(IDictionary<string, object> data) : base(data)
		{
			object v;
			if (data.TryGetValue("id", out v)) id = long.Parse(v.ToString());
			if (data.TryGetValue("level", out v)) level = int.Parse(v.ToString());
			if (data.TryGetValue("maxlevel", out v)) maxlevel = int.Parse(v.ToString());
			if (data.TryGetValue("hp", out v)) hp = int.Parse(v.ToString());
			if (data.TryGetValue("offense", out v)) offense = int.Parse(v.ToString());
			if (data.TryGetValue("defense", out v)) defense = int.Parse(v.ToString());
			if (data.TryGetValue("agility", out v)) agility = int.Parse(v.ToString());
			if (data.TryGetValue("created", out v)) created = int.Parse(v.ToString());
			if (data.TryGetValue("name", out v)) name = v.ToString();
			if (data.TryGetValue("exp", out v)) exp = int.Parse(v.ToString());
			if (data.TryGetValue("matrexp", out v)) matrexp = int.Parse(v.ToString());
			MasterData.Equipment eq = MonoSingleton<DataManager>.instance.GetEquipment(mid);
			if (eq != null) skill2 = MonoSingleton<DataManager>.instance.GetSkill2(eq.skill);
		}

		/// <summary>The list's second line for a sort: the sorted status value, else the level.</summary>
		public string getSecondName(SortMenu.TYPE sortType)
		{
			switch (sortType)
			{
				case SortMenu.TYPE.HP: return Localization.Get("CMN_HP") + " " + hp;
				case SortMenu.TYPE.OFFENSE: return Localization.Get("CMN_ATK") + " " + offense;
				case SortMenu.TYPE.DEFENSE: return Localization.Get("CMN_DEF") + " " + defense;
				case SortMenu.TYPE.AGILITY: return Localization.Get("CMN_AGI") + " " + agility;
				default: return "Lv" + level + "/" + maxlevel;
			}
		}
	}
}
