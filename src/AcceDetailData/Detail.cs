/*
 * Builds the accessory detail record that the views display, either from master data alone or from
 * a server response dictionary. The master-only constructor sets isMaster, and the param view uses
 * that flag to choose which panel and which stat source to show. The dictionary constructor reads
 * each field only when its key is present, so absent keys leave the defaults (0, false, empty
 * text, cost 1). It then looks up the skill and equipment masters from DataManager using the
 * parsed ids.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AcceDetailData
{
	/// <summary>
	/// mid, eid, rare, flock, awake and master are assigned here but declared on the base Data
	/// type.
	/// </summary>
	public class Detail : AccessoryIconBase.Data
	{
		public List<long> evo_materials = new List<long>();
		public List<HowtoGetInfo> howtoInfos = new List<HowtoGetInfo>();
		public int level;
		public int maxlevel;
		public int offense;
		public int defense;
		public int hp;
		public int agility;
		public int nextexp;
		public int nextexprate;
		public bool isOwned;
		public int skillId;
		public MasterData.Skill2 skill2Master;
		public bool isMaster;
		public int max_hp;
		public int max_offense;
		public int max_defense;
		public int max_agility;
		public bool isEnableComposition;
		public bool isEnableAwake;
		public int resetLevelItemMid;
		public string resetLevelItemName = string.Empty;
		public int resetLevelItemType;
		public int userResetLevelItemNum;
		/// <summary>
		/// Defaults to 1, so a reset_level_info without reset_item_cost still requires one item;
		/// the confirm popup compares the owned count against this value.
		/// </summary>
		public int resetLevelItemCost = 1;
		public string resetLevelExplanation = string.Empty;
		public string resetLevelComment = string.Empty;
		public string gotoAccelistExplanation = string.Empty;

		/// <summary>
		/// Master-only record: level and all current and max stats stay 0. master.skill is read
		/// right away, so GetEquipment must return an entry for this mid.
		/// </summary>
		public Detail(long mid)
		{
			this.mid = mid;
			this.master = MonoSingleton<DataManager>.instance.GetEquipment(mid);
			this.skill2Master = MonoSingleton<DataManager>.instance.GetSkill2(master.skill);
			this.isMaster = true;
		}

		/// <summary>
		/// Numbers are read through ToString and then int.Parse or long.Parse, so each value must
		/// be integral text; a non-numeric value throws FormatException.
		/// </summary>
		public Detail(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("equipment", out obj))
			{
				// The "equipment" entry is expected to be a nested dictionary that holds the
				// per-item fields.
				IDictionary<string, object> dictionary = obj as IDictionary<string, object>;
				if (dictionary.TryGetValue("eid", out obj) == true)
				{
					this.eid = obj.ToString();
				}
				if (dictionary.TryGetValue("mid", out obj) == true)
				{
					this.mid = long.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("rarity", out obj) == true)
				{
					this.rare = int.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("level", out obj) == true)
				{
					this.level = int.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("hp", out obj) == true)
				{
					this.hp = int.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("offense", out obj) == true)
				{
					this.offense = int.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("defense", out obj) == true)
				{
					this.defense = int.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("agility", out obj) == true)
				{
					this.agility = int.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("flock", out obj) == true)
				{
					this.flock = int.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("awake", out obj) == true)
				{
					this.awake = int.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("nextexp", out obj) == true)
				{
					this.nextexp = int.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("nextexprate", out obj) == true)
				{
					this.nextexprate = int.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("skillid", out obj) == true)
				{
					this.skillId = int.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("maxlevel", out obj) == true)
				{
					this.maxlevel = int.Parse(obj.ToString());
				}

				// Runs after skillid is parsed; if that key is absent, the lookup is made with
				// skillId 0.
				this.skill2Master = MonoSingleton<DataManager>.instance.GetSkill2(this.skillId);

				// True only when the value parses to exactly 1; for example "2" or "0" both give
				// false.
				if (dictionary.TryGetValue("isowned", out obj) == true)
				{
					this.isOwned = int.Parse(obj.ToString()) == 1;
				}
				if (dictionary.TryGetValue("max_hp", out obj) == true)
				{
					this.max_hp = int.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("max_offense", out obj) == true)
				{
					this.max_offense = int.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("max_defense", out obj) == true)
				{
					this.max_defense = int.Parse(obj.ToString());
				}
				if (dictionary.TryGetValue("max_agility", out obj) == true)
				{
					this.max_agility = int.Parse(obj.ToString());
				}
				// flg_composite and flg_awake are read from the top-level data, not from the
				// equipment dictionary.
				if (data.TryGetValue("flg_composite", out obj) == true)
				{
					this.isEnableComposition = int.Parse(obj.ToString()) == 1;
				}
				if (data.TryGetValue("flg_awake", out obj) == true)
				{
					this.isEnableAwake = int.Parse(obj.ToString()) == 1;
				}
				if (dictionary.TryGetValue("evo_materials", out obj) == true)
				{
					// Expects an object array, and each element is parsed as a long material id.
					foreach (var x in obj as object[])
					{
						this.evo_materials.Add(long.Parse(x.ToString()));
					}
				}
			}

			// This lookup runs even when "equipment" was absent, in which case mid is still 0.
			this.master = MonoSingleton<DataManager>.instance.GetEquipment(this.mid);
			// Falls back to the master's maxlv only when the response omitted maxlevel or sent 0;
			// for example, a missing maxlevel with master maxlv 50 gives 50.
			if (this.maxlevel == 0 && this.master != null)
			{
				this.maxlevel = this.master.maxlv;
			}

			// This is optional top-level data. When it is missing, resetLevelItemMid stays 0,
			// which AcceDetailViewParam treats as "no reset button".
			if (data.TryGetValue("reset_level_info", out obj))
			{
				IDictionary<string, object> tempDictionary = obj as IDictionary<string, object>;
				if (tempDictionary.TryGetValue("mid", out obj) == true)
				{
					this.resetLevelItemMid = int.Parse(obj.ToString());
				}
				if (tempDictionary.TryGetValue("item_name", out obj) == true)
				{
					this.resetLevelItemName = obj.ToString();
				}
				if (tempDictionary.TryGetValue("item_type", out obj) == true)
				{
					this.resetLevelItemType = int.Parse(obj.ToString());
				}
				if (tempDictionary.TryGetValue("user_item_num", out obj) == true)
				{
					this.userResetLevelItemNum = int.Parse(obj.ToString());
				}
				if (tempDictionary.TryGetValue("reset_item_cost", out obj) == true)
				{
					this.resetLevelItemCost = int.Parse(obj.ToString());
				}
				if (tempDictionary.TryGetValue("reset_level_explanation", out obj) == true)
				{
					this.resetLevelExplanation = obj.ToString();
				}
				if (tempDictionary.TryGetValue("reset_level_comment", out obj) == true)
				{
					this.resetLevelComment = obj.ToString();
				}
				if (tempDictionary.TryGetValue("goto_accelist_explanation", out obj) == true)
				{
					this.gotoAccelistExplanation = obj.ToString();
				}
			}
		}
	}
}
