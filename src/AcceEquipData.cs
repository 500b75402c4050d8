/*
 * Turns server-response dictionaries for an accessory equip screen into accessory and character
 * records, queues the assets their icons need, and orders the accessory list for display.
 * AccessoryList's constructor drives the flow: it reads the equipped eid and its character from
 * "equipinfo", then builds one Accessory per "equipments" entry, disables every one but the
 * equipped accessory, and registers each master id with the icon and plate assets. A Loaders
 * instance must exist first, because its single AssetBundleLoader feeds both icon assets and the
 * plate asset. Accessories live in a list, reordered by Sort, and in a map keyed by eid, used by
 * Get.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AcceEquipData : MonoBehaviour
{
	/// <summary>
	/// One owned accessory parsed from a dictionary; eid, mid, flock, awake, rare, disable and
	/// master are not declared here and come from the base class.
	/// </summary>
	public class Accessory : AccessoryIcon.Data
	{
		/// <summary>
		/// Starts empty so that an accessory without master data still has a non-null name for the
		/// NAME sort and label.
		/// </summary>
		public string name = string.Empty;
		public int hp;
		public int offense;
		public int defense;
		public int agility;
		public int created;
		
		public long id;
		public int level;
		public int maxlevel;
		public int sortpt;
		public MasterData.Skill2 skillMaster;

		public int sort_key_hp;
		public int sort_key_offense;
		public int sort_key_defense;
		public int sort_key_agility;
		
		/// <summary>
		/// Every key is optional and a missing key leaves the field at its default, but a present
		/// value that is not numeric makes int.Parse or long.Parse throw FormatException and aborts
		/// construction.
		/// </summary>
		public Accessory(IDictionary<string, object> data)
		{
			object obj;
			//eid
			if (data.TryGetValue("eid", out obj))
			{
				eid = obj.ToString();
			}
			//mid
			if (data.TryGetValue("mid", out obj))
			{
				mid = long.Parse(obj.ToString());
			}
			//hp
			if (data.TryGetValue("hp", out obj))
			{
				hp = int.Parse(obj.ToString());
			}
			//offense
			if (data.TryGetValue("offense", out obj))
			{
				offense = int.Parse(obj.ToString());
			}
			//defense
			if (data.TryGetValue("defense", out obj))
			{
				defense = int.Parse(obj.ToString());
			}
			//agility
			if (data.TryGetValue("agility", out obj))
			{
				agility = int.Parse(obj.ToString());
			}
			//flock
			if (data.TryGetValue("flock", out obj))
			{
				flock = int.Parse(obj.ToString());
			}
			//created
			if (data.TryGetValue("created", out obj))
			{
				created = int.Parse(obj.ToString());
			}
			//awake
			if (data.TryGetValue("awake_cnt", out obj))
			{
				// The awake count arrives under "awake_cnt" here, while Character reads "awake".
				awake = int.Parse(obj.ToString());
			}
			//level
			if (data.TryGetValue("level", out obj))
			{
				level = int.Parse(obj.ToString());
			}
			//maxlevel
			if (data.TryGetValue("maxlevel", out obj))
			{
				maxlevel = int.Parse(obj.ToString());
			}
			//rare
			if (data.TryGetValue("rare", out obj))
			{
				rare = int.Parse(obj.ToString());
			}
			//sortpt
			if (data.TryGetValue("sortpt", out obj))
			{
				this.sortpt = int.Parse(obj.ToString());
			}

			// Runs after the dictionary loop so the parsed mid is the one looked up; if no
			// equipment master matches, name stays empty.
			this.master = DataManager.instance.GetEquipment(mid);
			if(this.master != null)
			{
				this.name = this.master.name;
			}

			//skillid
			if (data.TryGetValue("skillid", out obj))
			{
				int skillId = int.Parse(obj.ToString());
				this.skillMaster = DataManager.instance.GetSkill2(skillId);
			}
		}

		/// <summary>
		/// Maps a correction type to a rank: PLUS 1, PERCENT 2, FIX 3, NONE 4, and any other value
		/// 0, so an ascending order by this key puts PLUS first and NONE last.
		/// </summary>
		private int GetSortKey(MasterData.Equipment.CORRECTION_TYPE type)
		{
			int key = 0;
			switch (type)
			{
				case MasterData.Equipment.CORRECTION_TYPE.NONE: {
						key = 4;
					}
					break;
				case MasterData.Equipment.CORRECTION_TYPE.PLUS: {
						key = 1;
					}
					break;
				case MasterData.Equipment.CORRECTION_TYPE.FIX: {
						key = 3;
					}
					break;
				case MasterData.Equipment.CORRECTION_TYPE.PERCENT: {
						key = 2;
					}
					break;
			}

			return key;
		}

		/// <summary>
		/// Builds the secondary label for the chosen sort, a localized stat caption plus the value;
		/// for example OFFENSE with offense 120 gives the CMN_ATK text, a space and "120".
		/// </summary>
		public string getSecondName(SortMenu.TYPE sortType)
		{
			string mainText = null;
			switch (sortType)
			{
				case SortMenu.TYPE.OFFENSE: {
						mainText = Localization.Get("CMN_ATK") + " " + this.offense.ToString();
					}
					break;
				case SortMenu.TYPE.DEFENSE: {
						mainText = Localization.Get("CMN_DEF") + " " + this.defense.ToString();
					}
					break;
				case SortMenu.TYPE.HP: {
						mainText = Localization.Get("CMN_HP") + " " + this.hp.ToString();
					}
					break;
				case SortMenu.TYPE.AGILITY: {
						mainText = Localization.Get("CMN_AGI") + " " + this.agility.ToString();
					}
					break;
				case SortMenu.TYPE.NAME: {
						mainText = this.name;
					}
					break;
				// Every sort type not listed, such as RARE or LEVEL, shows level over max level,
				// for example "5/10" after the CMN_LV caption.
				default:{
						mainText = Localization.Get("CMN_LV") + " " + this.level.ToString() + "/" + this.maxlevel.ToString();
					}
					break;
			}

			return mainText;
		}
	}

	/// <summary>
	/// The character the equipped accessory belongs to; its keys differ from Accessory's ("rarity",
	/// "lv", "lvmax", "atk" and so on), and parsing follows the same optional-key,
	/// throw-on-bad-number rule.
	/// </summary>
	public class Character : CharacterIconBase.Data
	{
		
		public int hp;
		public int atk;
		public int def;
		public int agi;
		public int level;
		public int levelmax;
		public int nextexp;
		public MasterData.Character master;
		public Character(IDictionary<string, object> data)
		{
			object obj;
			//cid
			if (data.TryGetValue("cid", out obj))
			{
				cid = obj.ToString();
			}
			//mid
			if (data.TryGetValue("mid", out obj))
			{
				mid = long.Parse(obj.ToString());
			}
			
			//attr
			if (data.TryGetValue("attr", out obj))
			{
				attr = int.Parse(obj.ToString());
			}
			//rarity
			if (data.TryGetValue("rarity", out obj))
			{
				rare = int.Parse(obj.ToString());
			}
			//awake
			if (data.TryGetValue("awake", out obj))
			{
				awake = int.Parse(obj.ToString());
			}
			//flock
			if (data.TryGetValue("flock", out obj))
			{
				flock = int.Parse(obj.ToString());
			}
			//hp
			if (data.TryGetValue("hp", out obj))
			{
				hp = int.Parse(obj.ToString());
			}
			//atk
			if (data.TryGetValue("atk", out obj))
			{
				atk = int.Parse(obj.ToString());
			}
			//def
			if (data.TryGetValue("def", out obj))
			{
				def = int.Parse(obj.ToString());
			}
			//agi
			if (data.TryGetValue("agi", out obj))
			{
				agi = int.Parse(obj.ToString());
			}
			//level
			if (data.TryGetValue("lv", out obj))
			{
				level = int.Parse(obj.ToString());
			}
			//levelmax
			if (data.TryGetValue("lvmax", out obj))
			{
				levelmax = int.Parse(obj.ToString());
			}
			//nextexp
			if (data.TryGetValue("nextexp", out obj))
			{
				nextexp = int.Parse(obj.ToString());
			}
			// Looked up only after mid is parsed; master can be null if no character master
			// matches.
			this.master = DataManager.instance.GetCharacter(mid);
		}
	}

	/// <summary>
	/// Bundles one AssetBundleLoader with the character and accessory icon assets built on it, so
	/// every load request from one screen goes through the same loader.
	/// </summary>
	public class Loaders
	{
		public AssetBundleLoader loader;
		public CharacterIconAsset charAsset;
		public AccessoryIconAsset acceAsset;

		public Loaders(AssetBundleLoader loader)
		{
			this.loader = loader;
			charAsset = new CharacterIconAsset(loader);
			acceAsset = new AccessoryIconAsset(loader);
		}
	}

	/// <summary>
	/// Holds the accessory list for one character, the equipped eid and the limit read from
	/// "maxequipments".
	/// </summary>
	public class AccessoryList
	{
		public List<AcceEquipData.Accessory> acceList = new List<AcceEquipData.Accessory>();
		public Dictionary<string, AcceEquipData.Accessory> acceMap = new Dictionary<string, AcceEquipData.Accessory>();
		public int maxAccessory;
		public string equipedId;
		public AcceEquipData.Character character;
		
		/// <summary>
		/// The accessory whose eid matches equipedId; stays null when none matches, for example
		/// when "equipinfo" is absent.
		/// </summary>
		public AcceEquipData.Accessory defaultAcce;

		/// <summary>
		/// Parses "equipinfo" before "equipments" because the equipped eid must be known to decide
		/// which accessories to disable.
		/// </summary>
		public AccessoryList(IDictionary<string, object> data, AcceEquipData.Loaders loaders)
		{
			object obj;
			if (data.TryGetValue("equipinfo", out obj))
			{
				IDictionary<string, object> res1 = obj as IDictionary<string, object>;

				//eid(equip_id)
				if (res1.TryGetValue("eid", out obj))
				{
					equipedId = obj.ToString();
				}

				//char(character)
				if (res1.TryGetValue("char", out obj))
				{
					character = new Character(obj as IDictionary<string, object>);
					// A character whose mid stays 0 is not queued for an icon load.
					if (character.mid != 0)
					{
						loaders.charAsset.AddLoadMasterId(character.mid);
					}

				}
			}

			if (data.TryGetValue("equipments", out obj))
			{
				// Expects "equipments" to hold an object array of dictionaries, one per accessory.
				foreach (object dat in (obj as object[]))
				{
					AcceEquipData.Accessory acce = new Accessory(dat as IDictionary<string, object>);

					//装備しているアクセサリー以外は無効にする	
					if (acce.eid != equipedId) {
						acce.disable = true;
					} 

					//デフォルトのアクセサリー
					if (acce.eid == equipedId)
					{
						defaultAcce = acce;
					}

					// Queues the icon and the plate for the same master id; mid is queued even
					// when it is 0.
					loaders.acceAsset.AddLoadMasterId(acce.mid);
					AccessaryPlateAsset.AddLoadMasterId(loaders.loader, (int)acce.mid);
					acceList.Add(acce);
					// Dictionary.Add throws ArgumentException on a duplicate eid, which stops the
					// loop with the earlier accessories already added.
					acceMap.Add(acce.eid, acce);
				}
			}

			//maxequipments
			if (data.TryGetValue("maxequipments", out obj))
			{
				maxAccessory = int.Parse(obj.ToString());
			}
		}

		/// <summary>
		/// Returns null rather than throwing when the eid is unknown.
		/// </summary>
		public AcceEquipData.Accessory Get(string eid)
		{
			if (acceMap.ContainsKey(eid)) {
				return acceMap[eid];
			}
			return null;
		}

		/// <summary>
		/// Re-queues the icon master id of every accessory in list order into the given asset;
		/// plates and the character icon are not re-queued.
		/// </summary>
		public void reload(AccessoryIconAsset iconAsset)
		{
			foreach (AcceEquipData.Accessory ac in acceList)
			{
				iconAsset.AddLoadMasterId(ac.mid);
			}
		}
		
		/// <summary>
		/// Replaces acceList with a new sorted list; acceMap keeps the same objects, so Get still
		/// finds them.
		/// </summary>
		public void Sort(SortMenu.Result result)
		{			
			this.acceList = Sort(result, this.acceList);
		}
		
		/// <summary>
		/// Orders by the chosen field, descending only for DESC and ascending for any other order
		/// type; ties always fall back to mid, level and id, each descending.
		/// </summary>
		public static List<AcceEquipData.Accessory> Sort(SortMenu.Result result, List<AcceEquipData.Accessory> acceList){
			switch (result.sortType)
			{
				case SortMenu.TYPE.RARE: {
						// For example two rare-3 accessories with mids 10 and 20 come out with mid
						// 20 first in both directions, since only the primary key follows the
						// order type.
						if (result.orderType == ListParam.OrderType.DESC) {
							acceList = acceList
								.OrderByDescending((AcceEquipData.Accessory c) => c.rare)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.level)
									.ThenByDescending(c => c.id)
									.ToList();
						} else {
							acceList = acceList
								.OrderBy((AcceEquipData.Accessory c) => c.rare)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.level)
									.ThenByDescending(c => c.id)
									.ToList();
						}
					}
					break;
				// Level is already the primary key here, so the tie-break goes straight from mid
				// to id.
				case SortMenu.TYPE.LEVEL: {
						if (result.orderType == ListParam.OrderType.DESC) {
							acceList = acceList
								.OrderByDescending((AcceEquipData.Accessory c) => c.level)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.id)
									.ToList();
						} else {
							acceList = acceList
								.OrderBy((AcceEquipData.Accessory c) => c.level)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.id)
									.ToList();
						}
					}
					break;
				case SortMenu.TYPE.HP: {
						if (result.orderType == ListParam.OrderType.DESC) {
							acceList = acceList
								.OrderByDescending((AcceEquipData.Accessory c) => c.hp)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.level)
									.ThenByDescending(c => c.id)
									.ToList();
						} else {
							acceList = acceList
								.OrderBy((AcceEquipData.Accessory c) => c.hp)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.level)
									.ThenByDescending(c => c.id)
									.ToList();
						}
					}
					break;
				case SortMenu.TYPE.OFFENSE: {
						if (result.orderType == ListParam.OrderType.DESC) {
							acceList = acceList
								.OrderByDescending((AcceEquipData.Accessory c) => c.offense)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.level)
									.ThenByDescending(c => c.id)
									.ToList();
						} else {
							acceList = acceList
								.OrderBy((AcceEquipData.Accessory c) => c.offense)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.level)
									.ThenByDescending(c => c.id)
									.ToList();
						}
					}
					break;
				case SortMenu.TYPE.DEFENSE: {
						if (result.orderType == ListParam.OrderType.DESC) {
							acceList = acceList
								.OrderByDescending((AcceEquipData.Accessory c) => c.defense)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.level)
									.ThenByDescending(c => c.id)
									.ToList();
						} else {
							acceList = acceList
								.OrderBy((AcceEquipData.Accessory c) => c.defense)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.level)
									.ThenByDescending(c => c.id)
									.ToList();
						}
					}
					break;
				case SortMenu.TYPE.AGILITY: {
						if (result.orderType == ListParam.OrderType.DESC) {
							acceList = acceList
								.OrderByDescending((AcceEquipData.Accessory c) => c.agility)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.level)
									.ThenByDescending(c => c.id)
									.ToList();
						} else {
							acceList = acceList
								.OrderBy((AcceEquipData.Accessory c) => c.agility)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.level)
									.ThenByDescending(c => c.id)
									.ToList();
						}
					}
					break;
				case SortMenu.TYPE.AWAKE: {
						if (result.orderType == ListParam.OrderType.DESC) {
							acceList = acceList
								.OrderByDescending((AcceEquipData.Accessory c) => c.awake)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.level)
									.ThenByDescending(c => c.id)
									.ToList();
						} else {
							acceList = acceList
								.OrderBy((AcceEquipData.Accessory c) => c.awake)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.level)
									.ThenByDescending(c => c.id)
									.ToList();
						}
					}
					break;
				case SortMenu.TYPE.CREATED: {
						if (result.orderType == ListParam.OrderType.DESC) {
							acceList = acceList
								.OrderByDescending((AcceEquipData.Accessory c) => c.created)
									.ThenByDescending(c => c.mid)
									.ThenByDescending(c => c.level)
									.ThenByDescending(c => c.id)
									.ToList();
						} else {
							acceList = acceList
								.OrderBy((AcceEquipData.Accessory c) => c.created)
								.ThenByDescending(c => c.mid)
								.ThenByDescending(c => c.level)
								.ThenByDescending(c => c.id)
									.ToList();
						}
					}
					break;
				// Names are compared with the default string comparer.
				case SortMenu.TYPE.NAME: {
					if (result.orderType == ListParam.OrderType.DESC) {
						acceList = acceList
							.OrderByDescending((AcceEquipData.Accessory c) => c.name)
								.ThenByDescending(c => c.mid)
								.ThenByDescending(c => c.level)
								.ThenByDescending(c => c.id)
								.ToList();
					} else {
						acceList = acceList
							.OrderBy((AcceEquipData.Accessory c) => c.name)
								.ThenByDescending(c => c.mid)
								.ThenByDescending(c => c.level)
								.ThenByDescending(c => c.id)
								.ToList();
					}
				}
					break;
			}

			// A sort type with no case returns the same list instance unchanged.
			return acceList;
		}
	}
}
