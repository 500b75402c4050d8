/*
 * Parses server dictionaries into plain data objects for the character detail screen: acquisition
 * routes, god-up requirements and results, and recommended skills. Every constructor reads keys
 * with TryGetValue, so a missing key leaves the field at its initial value. Present values go
 * through int.Parse and must be numeric text.
 */
using System.Collections.Generic;

namespace CharacterDetailData
{
	public class HowtoGetInfo
	{
		public HOWTOGETTYPE type;

		public string text;

		public int get_id1;

		public int get_id2;

		public HOWTOGETSTATUS status;

		/// <summary>
		/// Type and status are checked against their enums. An undefined type becomes NONE, and an
		/// undefined status becomes STS_ERROR.
		/// </summary>
		public HowtoGetInfo(IDictionary<string, object> data)
		{
			object value;
			int value2;
			if (data.TryGetValue("type", out value))
			{
				value2 = int.Parse(value.ToString());
				if (System.Enum.IsDefined(typeof(HOWTOGETTYPE), value2))
				{
					type = (HOWTOGETTYPE)value2;
				}
				else
				{
					type = HOWTOGETTYPE.NONE;
				}
			}
			if (data.TryGetValue("name", out value))
			{
				text = value.ToString();
			}
			if (data.TryGetValue("get_id1", out value))
			{
				get_id1 = int.Parse(value.ToString());
			}
			if (data.TryGetValue("get_id2", out value))
			{
				get_id2 = int.Parse(value.ToString());
			}
			if (data.TryGetValue("get_status", out value))
			{
				value2 = int.Parse(value.ToString());
				if (System.Enum.IsDefined(typeof(HOWTOGETSTATUS), value2))
				{
					status = (HOWTOGETSTATUS)value2;
				}
				else
				{
					status = HOWTOGETSTATUS.STS_ERROR;
				}
			}
		}
	}

	public class GodUpInfo
	{
		public bool available;

		public int rarity;

		public int maxlevel;

		public List<GodUpMaterial> materials = new List<GodUpMaterial>();

		public GodUpInfo(IDictionary<string, object> data)
		{
			object value;
			// Availability is true only for the value 1. Any other number, such as 0 or 2, means
			// unavailable.
			if (data.TryGetValue("flg", out value))
			{
				available = (int.Parse(value.ToString()) == 1);
			}
			if (data.TryGetValue("rare", out value))
			{
				rarity = int.Parse(value.ToString());
			}
			if (data.TryGetValue("maxlevel", out value))
			{
				maxlevel = int.Parse(value.ToString());
			}
			// "material_list" is expected as an object array, and each element is read as a
			// dictionary for one GodUpMaterial, in server order.
			if (data.TryGetValue("material_list", out value))
			{
				object[] array = value as object[];
				foreach (object obj in array)
				{
					materials.Add(new GodUpMaterial(obj as IDictionary<string, object>));
				}
			}
		}
	}

	public class GodUpResult
	{
		public int status;

		public int rarity;

		public int maxlevel;

		public int nextexp;

		public int nextexprate;

		public int pskslot;

		public int max_hp;

		public int max_offense;

		public int max_defense;

		public int max_agility;

		public GodUpResult(IDictionary<string, object> data)
		{
			object value;
			if (data.TryGetValue("status", out value))
			{
				status = int.Parse(value.ToString());
			}
			// Every stat except status lives in the nested "card" dictionary, so without that key
			// they all stay 0.
			if (data.TryGetValue("card", out value))
			{
				IDictionary<string, object> dictionary = value as IDictionary<string, object>;
				if (dictionary.TryGetValue("rare", out value))
				{
					rarity = int.Parse(value.ToString());
				}
				if (dictionary.TryGetValue("maxlevel", out value))
				{
					maxlevel = int.Parse(value.ToString());
				}
				if (dictionary.TryGetValue("nextexp", out value))
				{
					nextexp = int.Parse(value.ToString());
				}
				if (dictionary.TryGetValue("nextexprate", out value))
				{
					nextexprate = int.Parse(value.ToString());
				}
				if (dictionary.TryGetValue("pskslot", out value))
				{
					pskslot = int.Parse(value.ToString());
				}
				if (dictionary.TryGetValue("max_hp", out value))
				{
					max_hp = int.Parse(value.ToString());
				}
				if (dictionary.TryGetValue("max_offense", out value))
				{
					max_offense = int.Parse(value.ToString());
				}
				if (dictionary.TryGetValue("max_defense", out value))
				{
					max_defense = int.Parse(value.ToString());
				}
				if (dictionary.TryGetValue("max_agility", out value))
				{
					max_agility = int.Parse(value.ToString());
				}
			}
		}
	}

	public class SkillGetInfo
	{
		public GETTYPE type = GETTYPE.QUEST;

		public int id1;

		public int id2;

		public string name = string.Empty;

		public HOWTOGETSTATUS status;

		/// <summary>
		/// A null dictionary leaves the defaults: QUEST type, zero ids and an empty name.
		/// </summary>
		public SkillGetInfo(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}
			object value;
			if (data.TryGetValue("type", out value))
			{
				// Unlike HowtoGetInfo, the numbers are cast to the enums without an IsDefined
				// check, so an unlisted value is kept as is.
				type = (GETTYPE)int.Parse(value.ToString());
			}
			if (data.TryGetValue("get_id1", out value))
			{
				id1 = int.Parse(value.ToString());
			}
			if (data.TryGetValue("get_id2", out value))
			{
				id2 = int.Parse(value.ToString());
			}
			if (data.TryGetValue("name", out value))
			{
				name = value.ToString();
			}
			if (data.TryGetValue("get_status", out value))
			{
				status = (HOWTOGETSTATUS)int.Parse(value.ToString());
			}
		}
	}

	public class RecommendSkill : CharacterIconBase.Data
	{
		public SkillGetInfo info;

		public MasterData.Skill2 master;

		/// <summary>
		/// On null data the constructor returns before the master lookup, so master stays null.
		/// </summary>
		public RecommendSkill(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}
			object value;
			if (data.TryGetValue("mid", out value))
			{
				mid = long.Parse(value.ToString());
			}
			if (data.TryGetValue("skillid", out value))
			{
				skillid = int.Parse(value.ToString());
			}
			if (data.TryGetValue("get_info", out value))
			{
				info = new SkillGetInfo(value as IDictionary<string, object>);
			}
			// The skill master is looked up by skillid, which is 0 when the key is absent. Rarity
			// and attribute for the icon are copied only when a master is found.
			master = MonoSingleton<DataManager>.instance.GetSkill2(skillid);
			if (master != null)
			{
				rare = master.rare;
				attr = master.attr;
			}
		}
	}
}
