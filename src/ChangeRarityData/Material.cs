/*
 * Parses key/value payloads into plain data objects. GodUpInfo reads a flag, a rarity, a level cap
 * and a material list, building one Material per entry, and each Material pairs a needed count
 * with a held count. Skill only forwards to its base class constructors.
 */
using System.Collections.Generic;

namespace ChangeRarityData
{
	public class Skill : CharacterDetailData.Skill
	{
		public Skill(int skid) : base(skid)
		{
		}

		public Skill(IDictionary<string, object> data) : base(data)
		{
		}
	}

	public class Material
	{
		/// <summary>
		/// A key missing from the payload leaves its field at 0. need comes from need_num and num
		/// comes from have_num.
		/// </summary>
		public Material(IDictionary<string, object> data)
		{
			object arg;
			if (data.TryGetValue("category", out arg))
			{
				this.category = int.Parse(arg.ToString());
			}
			if (data.TryGetValue("type", out arg))
			{
				this.type = int.Parse(arg.ToString());
			}
			if (data.TryGetValue("mid", out arg))
			{
				this.mid = int.Parse(arg.ToString());
			}
			if (data.TryGetValue("need_num", out arg))
			{
				this.need = int.Parse(arg.ToString());
			}
			if (data.TryGetValue("have_num", out arg))
			{
				this.num = int.Parse(arg.ToString());
			}
		}

		public int category;

		public int type;

		public int mid;

		public int need;

		public int num;
	}

	public class GodUpInfo
	{
		public GodUpInfo(IDictionary<string, object> data)
		{
			object arg;
			// available is true only when flg is 1.
			if (data.TryGetValue("flg", out arg))
			{
				this.available = (int.Parse(arg.ToString()) == 1);
			}
			if (data.TryGetValue("rare", out arg))
			{
				this.rarity = int.Parse(arg.ToString());
			}
			if (data.TryGetValue("maxlevel", out arg))
			{
				this.maxlevel = int.Parse(arg.ToString());
			}
			if (data.TryGetValue("material_list", out arg))
			{
				foreach (object obj in (arg as object[]))
				{
					this.materials.Add(new Material(obj as IDictionary<string, object>));
				}
			}
		}

		public bool available;

		public int rarity;

		public int maxlevel;

		public List<Material> materials = new List<Material>();
	}
}
