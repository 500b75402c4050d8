/*
 * Parses server dictionaries of owned accessories into Accessory records and collects them in an
 * AccessoryList. The list queues each record's master id on an AccessoryIconAsset for icon loading
 * and reorders itself for a sort menu. An Accessory comes from one of two sources. One is a server
 * dictionary, whose stats are parsed from strings and whose name and rarity come from DataManager
 * equipment master data. The other is a master Equipment entry alone, used as book data. Sorting
 * always groups by the inherited type first, then by the chosen key, and getSecondName supplies
 * the text that matches the active sort.
 */
using System.Linq;

public class AcceListData : UnityEngine.MonoBehaviour
{
	public class Accessory : AccessoryIcon.Data
	{
		public int hp;

		public int offense;

		public int defense;

		public int agility;

		public int created;

		public long id;

		public int level;

		public string name;

		public int maxlevel;

		public MasterData.Equipment.CORRECTION_TYPE hp_type;

		public MasterData.Equipment.CORRECTION_TYPE offense_type;

		public MasterData.Equipment.CORRECTION_TYPE defense_type;

		public MasterData.Equipment.CORRECTION_TYPE agility_type;

		public int sort_key_hp;

		public int sort_key_offense;

		public int sort_key_defense;

		public int sort_key_agility;

		private bool isBookData;

		/// <summary>
		/// Each key is optional, and a missing key leaves its field at the default. A value that is
		/// present but not a number makes int.Parse or long.Parse throw. The name and rarity lookup
		/// uses the already parsed mid, so it comes after the plain fields, and UpdateState runs
		/// last on the filled record.
		/// </summary>
		public Accessory(System.Collections.Generic.IDictionary<string, object> data)
		{
			object value;
			if (data.TryGetValue("eid", out value))
			{
				eid = value.ToString();
			}
			if (data.TryGetValue("mid", out value))
			{
				mid = long.Parse(value.ToString());
			}
			if (data.TryGetValue("hp", out value))
			{
				hp = int.Parse(value.ToString());
			}
			if (data.TryGetValue("offense", out value))
			{
				offense = int.Parse(value.ToString());
			}
			if (data.TryGetValue("defense", out value))
			{
				defense = int.Parse(value.ToString());
			}
			if (data.TryGetValue("agility", out value))
			{
				agility = int.Parse(value.ToString());
			}
			if (data.TryGetValue("flock", out value))
			{
				flock = int.Parse(value.ToString());
			}
			if (data.TryGetValue("party", out value))
			{
				party = int.Parse(value.ToString());
			}
			if (data.TryGetValue("price", out value))
			{
				price = int.Parse(value.ToString());
			}
			if (data.TryGetValue("created", out value))
			{
				created = int.Parse(value.ToString());
			}
			if (data.TryGetValue("id", out value))
			{
				id = long.Parse(value.ToString());
			}
			if (data.TryGetValue("awake_cnt", out value))
			{
				awake = int.Parse(value.ToString());
			}
			if (data.TryGetValue("level", out value))
			{
				level = int.Parse(value.ToString());
			}
			if (data.TryGetValue("maxlevel", out value))
			{
				maxlevel = int.Parse(value.ToString());
			}
			if (data.TryGetValue("mid", out value))
			{
				MasterData.Equipment equipment = MonoSingleton<DataManager>.instance.GetEquipment(mid);
				name = equipment.name;
				rare = equipment.rare;
			}
			UpdateState();
		}

		/// <summary>
		/// Builds a record from master data alone. Here level holds the master maxlv, and
		/// isBookData makes getSecondName show it as a maximum rather than as a current/max pair.
		/// </summary>
		public Accessory(MasterData.Equipment ma)
		{
			mid = ma.id;
			level = ma.maxlv;
			hp = ma.hp;
			offense = ma.atk;
			defense = ma.def;
			agility = ma.agi;
			isBookData = true;
		}

		private int GetSortKey(MasterData.Equipment.CORRECTION_TYPE type)
		{
			int result = 0;
			switch (type)
			{
			case MasterData.Equipment.CORRECTION_TYPE.NONE:
				result = 4;
				break;
			case MasterData.Equipment.CORRECTION_TYPE.PLUS:
				result = 1;
				break;
			case MasterData.Equipment.CORRECTION_TYPE.FIX:
				result = 3;
				break;
			case MasterData.Equipment.CORRECTION_TYPE.PERCENT:
				result = 2;
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns the text for an entry's second line to match the sort type: a stat with its
		/// localized label, the name, or by default the level. For example, level 5 with maxlevel
		/// 20 gives "Lv 5/20", and book data with level 20 gives "MaxLv 20".
		/// </summary>
		public string getSecondName(SortMenu.TYPE sortType)
		{
			string result = null;
			switch (sortType)
			{
			case SortMenu.TYPE.OFFENSE:
				result = Localization.Get("CMN_ATK") + " " + offense.ToString();
				break;
			case SortMenu.TYPE.DEFENSE:
				result = Localization.Get("CMN_DEF") + " " + defense.ToString();
				break;
			case SortMenu.TYPE.HP:
				result = Localization.Get("CMN_HP") + " " + hp.ToString();
				break;
			case SortMenu.TYPE.AGILITY:
				result = Localization.Get("CMN_AGI") + " " + agility.ToString();
				break;
			case SortMenu.TYPE.NAME:
				result = name;
				break;
			default:
				result = ((!isBookData) ? ("Lv " + level.ToString() + "/" + maxlevel.ToString()) : ("MaxLv " + level.ToString()));
				break;
			}
			return result;
		}
	}

	/// <summary>
	/// Pairs an asset bundle loader with an AccessoryIconAsset built on that same loader.
	/// </summary>
	public class Loaders
	{
		public AssetBundleLoader loader;

		public AccessoryIconAsset equipmentAsset;

		public Loaders(AssetBundleLoader loader)
		{
			this.loader = loader;
			equipmentAsset = new AccessoryIconAsset(loader);
		}
	}

	public class AccessoryList
	{
		/// <summary>
		/// Parsed from "maxequipments"; stays 0 when the key is absent.
		/// </summary>
		public int maxAccessory;

		public System.Collections.Generic.List<AcceListData.Accessory> acceList = new System.Collections.Generic.List<AcceListData.Accessory>();

		public AccessoryList()
		{
		}

		public AccessoryList(System.Collections.Generic.IDictionary<string, object> data, AccessoryIconAsset iconAsset)
		{
			object value;
			// The "equipments" value is cast to an object array and each element to a dictionary.
			// Every parsed accessory's mid is queued on the icon asset so its icon can be loaded.
			if (data.TryGetValue("equipments", out value))
			{
				object[] array = value as object[];
				foreach (object item in array)
				{
					AcceListData.Accessory accessory = new AcceListData.Accessory(item as System.Collections.Generic.IDictionary<string, object>);
					iconAsset.AddLoadMasterId(accessory.mid);
					acceList.Add(accessory);
				}
			}
			if (data.TryGetValue("maxequipments", out value))
			{
				maxAccessory = int.Parse(value.ToString());
			}
		}

		/// <summary>
		/// Queues every current mid on the given icon asset, as the parsing constructor does,
		/// without rebuilding the list.
		/// </summary>
		public void reload(AccessoryIconAsset iconAsset)
		{
			foreach (AcceListData.Accessory acce in acceList)
			{
				iconAsset.AddLoadMasterId(acce.mid);
			}
		}

		/// <summary>
		/// Both branches sort by type descending first, so orderType only flips the chosen key
		/// within each type group. For example, with ASC and key hp, entries of type 2 come before
		/// type 1, and inside each group hp runs 10, 30, 50.
		/// </summary>
		private System.Linq.IOrderedEnumerable<AcceListData.Accessory> GetList<TKey>(SortMenu.Result result, System.Func<AcceListData.Accessory, TKey> func)
		{
			if (result.orderType == SortMenu.ORDER_TYPE.ASC)
			{
				return acceList.OrderByDescending((AcceListData.Accessory c) => c.type).ThenBy(func);
			}
			return acceList.OrderByDescending((AcceListData.Accessory c) => c.type).ThenByDescending(func);
		}

		/// <summary>
		/// Each case replaces acceList with a new list from ToList, so code holding the old list
		/// reference sees no reorder. Ties on the main key fall back to mid, level and id, all
		/// descending whatever the order type. LEVEL skips the level tie-break because level is its
		/// main key. A sort type with no case leaves the list as it is.
		/// </summary>
		public void Sort(SortMenu.Result result)
		{
			switch (result.sortType)
			{
			case SortMenu.TYPE.RARE:
				acceList = GetList(result, (AcceListData.Accessory c) => c.rare).ThenByDescending((AcceListData.Accessory c) => c.mid).ThenByDescending((AcceListData.Accessory c) => c.level)
					.ThenByDescending((AcceListData.Accessory c) => c.id)
					.ToList();
				break;
			case SortMenu.TYPE.LEVEL:
				acceList = GetList(result, (AcceListData.Accessory c) => c.level).ThenByDescending((AcceListData.Accessory c) => c.mid).ThenByDescending((AcceListData.Accessory c) => c.id)
					.ToList();
				break;
			case SortMenu.TYPE.HP:
				acceList = GetList(result, (AcceListData.Accessory c) => c.hp).ThenByDescending((AcceListData.Accessory c) => c.mid).ThenByDescending((AcceListData.Accessory c) => c.level)
					.ThenByDescending((AcceListData.Accessory c) => c.id)
					.ToList();
				break;
			case SortMenu.TYPE.OFFENSE:
				acceList = GetList(result, (AcceListData.Accessory c) => c.offense).ThenByDescending((AcceListData.Accessory c) => c.mid).ThenByDescending((AcceListData.Accessory c) => c.level)
					.ThenByDescending((AcceListData.Accessory c) => c.id)
					.ToList();
				break;
			case SortMenu.TYPE.DEFENSE:
				acceList = GetList(result, (AcceListData.Accessory c) => c.defense).ThenByDescending((AcceListData.Accessory c) => c.mid).ThenByDescending((AcceListData.Accessory c) => c.level)
					.ThenByDescending((AcceListData.Accessory c) => c.id)
					.ToList();
				break;
			case SortMenu.TYPE.AGILITY:
				acceList = GetList(result, (AcceListData.Accessory c) => c.agility).ThenByDescending((AcceListData.Accessory c) => c.mid).ThenByDescending((AcceListData.Accessory c) => c.level)
					.ThenByDescending((AcceListData.Accessory c) => c.id)
					.ToList();
				break;
			case SortMenu.TYPE.AWAKE:
				acceList = GetList(result, (AcceListData.Accessory c) => c.awake).ThenByDescending((AcceListData.Accessory c) => c.mid).ThenByDescending((AcceListData.Accessory c) => c.level)
					.ThenByDescending((AcceListData.Accessory c) => c.id)
					.ToList();
				break;
			case SortMenu.TYPE.CREATED:
				acceList = GetList(result, (AcceListData.Accessory c) => c.created).ThenByDescending((AcceListData.Accessory c) => c.mid).ThenByDescending((AcceListData.Accessory c) => c.level)
					.ThenByDescending((AcceListData.Accessory c) => c.id)
					.ToList();
				break;
			case SortMenu.TYPE.NAME:
				acceList = GetList(result, (AcceListData.Accessory c) => c.name).ThenByDescending((AcceListData.Accessory c) => c.mid).ThenByDescending((AcceListData.Accessory c) => c.level)
					.ThenByDescending((AcceListData.Accessory c) => c.id)
					.ToList();
				break;
			}
		}
	}
}
