/*
 * Builds party and character-list models from parsed key/value data and sorts character lists.
 * Parties.Init turns a "parties" array into Party objects, each of which creates its Char entries
 * and, when an icon asset is given, queues every nonzero master id for loading. It then pads the
 * list with placeholder parties up to a minimum count. The main and defense flags live on each
 * Party and are reset across all parties together. PackParty reads comma-separated id lists and
 * text fields, and AddAsset queues their icon and plate assets. CharList holds ListChar entries
 * and reorders them by a chosen key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PartyData
{
	public class CharList
	{
		public List<ListChar> charList = new List<ListChar>();

		public CharList()
		{
		}

		public void ClearAll()
		{
			charList.Clear();
		}

		public void Add(ListChar data)
		{
			charList.Add(data);
		}

		/// <summary>
		/// Assigns a new sorted list to the field, so any other reference to the old list keeps the
		/// old order.
		/// </summary>
		public void Sort(SortMenu.Result result)
		{
			charList = Sort(result, charList);
		}

		/// <summary>
		/// Whatever the primary direction, ties fall back to mid descending, then level descending,
		/// then id descending. LEVEL skips the level tie-break because level is already its primary
		/// key. An unlisted sortType returns the input list unchanged. Example: ascending RARE with
		/// rare values 3, 1 and 1, where the two rare-1 entries have mid 5 and 7, gives mid 7, then
		/// mid 5, then the rare-3 entry.
		/// </summary>
		public static List<ListChar> Sort(SortMenu.Result result, List<ListChar> charList)
		{
			switch (result.sortType)
			{
			case SortMenu.TYPE.RARE:
				charList =
					(result.orderType == SortMenu.ORDER.ASCENDING
						? charList.OrderBy(c => c.rare).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)
						: charList.OrderByDescending(c => c.rare).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)).ToList();
				break;
			case SortMenu.TYPE.LEVEL:
				charList =
					(result.orderType == SortMenu.ORDER.ASCENDING
						? charList.OrderBy(c => c.level).ThenByDescending(c => c.mid).ThenByDescending(c => c.id)
						: charList.OrderByDescending(c => c.level).ThenByDescending(c => c.mid).ThenByDescending(c => c.id))
						.ToList();
				break;
			case SortMenu.TYPE.HP:
				charList =
					(result.orderType == SortMenu.ORDER.ASCENDING
						? charList.OrderBy(c => c.hp).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)
						: charList.OrderByDescending(c => c.hp).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)).ToList();
				break;
			case SortMenu.TYPE.OFFENSE:
				charList =
					(result.orderType == SortMenu.ORDER.ASCENDING
						? charList.OrderBy(c => c.offense).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)
						: charList.OrderByDescending(c => c.offense).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)).ToList();
				break;
			case SortMenu.TYPE.DEFENSE:
				charList =
					(result.orderType == SortMenu.ORDER.ASCENDING
						? charList.OrderBy(c => c.defense).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)
						: charList.OrderByDescending(c => c.defense).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)).ToList();
				break;
			case SortMenu.TYPE.AGILITY:
				charList =
					(result.orderType == SortMenu.ORDER.ASCENDING
						? charList.OrderBy(c => c.agility).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)
						: charList.OrderByDescending(c => c.agility).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)).ToList();
				break;
			case SortMenu.TYPE.AWAKE:
				charList =
					(result.orderType == SortMenu.ORDER.ASCENDING
						? charList.OrderBy(c => c.awake).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)
						: charList.OrderByDescending(c => c.awake).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)).ToList();
				break;
			case SortMenu.TYPE.CREATED:
				charList =
					(result.orderType == SortMenu.ORDER.ASCENDING
						? charList.OrderBy(c => c.created).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)
						: charList.OrderByDescending(c => c.created).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)).ToList();
				break;
			case SortMenu.TYPE.NAME:
				charList =
					(result.orderType == SortMenu.ORDER.ASCENDING
						? charList.OrderBy(c => c.name).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)
						: charList.OrderByDescending(c => c.name).ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
							.ThenByDescending(c => c.id)).ToList();
				break;
			}
			return charList;
		}

		/// <summary>
		/// Compares normally when both values are nonzero, but puts zero after any nonzero value.
		/// Example: comparing 0 with 2 gives -1 from CompareTo, which is negated to 1, so the zero
		/// sorts later.
		/// </summary>
		private int SortComparePartyTop(int a_select, int b_select)
		{
			int num = a_select.CompareTo(b_select);
			if (num != 0)
			{
				if (a_select != 0 && b_select != 0)
				{
					return num;
				}
				return -num;
			}
			return 0;
		}
	}

	public class Party
	{
		public int pid;

		public string name;

		public int bpt;

		public bool is_main;

		public bool is_empty;

		public bool is_changed;

		public bool is_defense;

		public List<Char> chars = new List<Char>();

		/// <summary>
		/// Builds a placeholder slot with no data. is_empty is set only here, so parties built from
		/// data keep false. The empty name makes GetName use the localized fallback.
		/// </summary>
		public Party(int id)
		{
			pid = id;
			name = string.Empty;
			bpt = 0;
			is_empty = true;
		}

		/// <summary>
		/// Every key is optional, and a missing key leaves its default. Numbers are parsed from
		/// their text, so non-integer text throws FormatException. "main" and "defense" are true
		/// for any nonzero value.
		/// </summary>
		public Party(AssetBundleLoader loader, IDictionary<string, object> data,
			CharacterIconAsset asset = null)
		{
			object value;
			if (data.TryGetValue("pid", out value))
			{
				pid = int.Parse(value.ToString());
			}
			if (data.TryGetValue("name", out value))
			{
				name = value.ToString();
			}
			if (data.TryGetValue("bpt", out value))
			{
				bpt = int.Parse(value.ToString());
			}
			if (data.TryGetValue("main", out value))
			{
				is_main = int.Parse(value.ToString()) != 0;
			}
			if (data.TryGetValue("defense", out value))
			{
				is_defense = int.Parse(value.ToString()) != 0;
			}
			if (!data.TryGetValue("chars", out value))
			{
				return;
			}
			// Char positions are numbered from 1, in array order.
			int num = 1;
			// If "chars" is not an object array, the cast gives null and the loop throws.
			foreach (object item in value as object[])
			{
				Char @char = new Char(this, loader, item as IDictionary<string, object>, num++);
				chars.Add(@char);
				// Master ids of zero are not queued.
				if ((asset != null) && (@char.mid != 0L))
				{
					asset.AddLoadMasterId(@char.mid);
				}
			}
		}

		/// <summary>
		/// True when no member has a cid other than null, empty or "0". A party with no chars also
		/// counts as empty.
		/// </summary>
		public bool is_charaEmpty
		{
			get
			{
				foreach (Char current in chars)
				{
					if (!string.IsNullOrEmpty(current.cid) && current.cid != "0")
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// An out-of-range index is caught, and the method returns null instead of throwing.
		/// </summary>
		public Char GetChar(int idx)
		{
			try
			{
				return chars[idx];
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Example: pid 3 with an empty name gives the localized "NONAMEPARTY" text followed by
		/// "3".
		/// </summary>
		public string GetName()
		{
			string text = name;
			if (string.IsNullOrEmpty(text))
			{
				text = Localization.Get("NONAMEPARTY") + pid.ToString();
			}
			return text;
		}

		/// <summary>
		/// Keyed by cid, skipping empty and "0" cids. If two members share a cid, Dictionary.Add
		/// throws ArgumentException.
		/// </summary>
		public Dictionary<string, Char> GetCharMap()
		{
			Dictionary<string, Char> dictionary = new Dictionary<string, Char>();
			foreach (Char current in chars)
			{
				if (!string.IsNullOrEmpty(current.cid) && current.cid != "0")
				{
					dictionary.Add(current.cid, current);
				}
			}
			return dictionary;
		}
	}

	public class Parties
	{
		public List<Party> parties;

		public bool isEnableExpandParty;

		/// <summary>
		/// Shared placeholder that Get returns for a bad index. It is static, so a change made to
		/// it is seen by every caller.
		/// </summary>
		private static Party empty = new Party(0);

		public Parties()
		{
		}

		/// <summary>
		/// Must run before Add, Get, Set and the Update methods, because it creates the list.
		/// </summary>
		public void Init(AssetBundleLoader loader, IDictionary<string, object> data, int minimum,
			CharacterIconAsset asset = null)
		{
			parties = new List<Party>();
			object value;
			if (data.TryGetValue("parties", out value))
			{
				foreach (object item in value as object[])
				{
					parties.Add(new Party(loader, item as IDictionary<string, object>, asset));
				}
			}
			// Example: minimum 5 with 3 parsed parties adds two placeholders with pids 4 and 5,
			// taken from list position. If the count already meets the minimum, num is zero or
			// negative and nothing is added.
			int num = minimum - parties.Count;
			for (int i = 0; i < num; i++)
			{
				parties.Add(new Party(parties.Count + 1));
			}
			if (data.TryGetValue("is_enable_expand_party", out value))
			{
				// Only exactly 1 enables expansion; any other number leaves the flag false.
				isEnableExpandParty = (int.Parse(value.ToString()) == 1);
			}
		}

		public void Add(AssetBundleLoader loader, IDictionary<string, object> data,
			CharacterIconAsset asset = null)
		{
			parties.Add(new Party(loader, data, asset));
		}

		/// <summary>
		/// An out-of-range index returns the shared empty party rather than null.
		/// </summary>
		public Party Get(int idx)
		{
			try
			{
				return parties[idx];
			}
			catch
			{
				return empty;
			}
		}

		public void Set(int idx, Party data)
		{
			// Unlike Get, an out-of-range index throws here.
			parties[idx] = data;
		}

		/// <summary>
		/// Sets is_main true for each party with the given pid and false for every other party, so
		/// an unknown pid clears all the flags.
		/// </summary>
		public void UpdateMainParty(int pid)
		{
			foreach (Party current in parties)
			{
				current.is_main = (current.pid == pid);
			}
		}

		public void UpdateDefenseParty(int pid)
		{
			foreach (Party current in parties)
			{
				current.is_defense = (current.pid == pid);
			}
		}

		/// <summary>
		/// Goes through GetCharMap, so it skips the same cids and throws on the same duplicate
		/// cids.
		/// </summary>
		public void RecreateCharaIconAsset(CharacterIconAsset asset)
		{
			foreach (Party current in parties)
			{
				foreach (KeyValuePair<string, Char> pair in current.GetCharMap())
				{
					if (pair.Value.mid != 0L)
					{
						asset.AddLoadMasterId(pair.Value.mid);
					}
				}
			}
		}
	}

	public class PackParty
	{
		private List<string> c_mids = new List<string>();

		private List<string> e_mids = new List<string>();

		public List<string> cids = new List<string>();

		public List<string> eids = new List<string>();

		public string desc
		{
			get;
			protected set;
		}

		public string manual_desc
		{
			get;
			protected set;
		}

		public string caution_title
		{
			get;
			protected set;
		}

		public string caution_desc
		{
			get;
			protected set;
		}

		/// <summary>
		/// Three texts start from localized defaults and are overridden when their keys are
		/// present; manual_desc stays null if its key is absent. The splits drop empty entries
		/// without trimming, so "1,,2" yields two ids.
		/// </summary>
		public PackParty(IDictionary<string, object> data)
		{
			desc = Localization.Get("PARTY_MAKED_UP");
			caution_title = Localization.Get("PARTY_AUTO_MAKE_TITLE");
			caution_desc = Localization.Get("PARTY_AUTO_MAKE_CAUTION");
			object value;
			if (data.TryGetValue("c_mids", out value))
			{
				c_mids = new List<string>(value.ToString().Split(new string[]
				{
					","
				}, StringSplitOptions.RemoveEmptyEntries));
			}
			if (data.TryGetValue("e_mids", out value))
			{
				e_mids = new List<string>(value.ToString().Split(new string[]
				{
					","
				}, StringSplitOptions.RemoveEmptyEntries));
			}
			if (data.TryGetValue("cids", out value))
			{
				cids = new List<string>(value.ToString().Split(new string[]
				{
					","
				}, StringSplitOptions.RemoveEmptyEntries));
			}
			if (data.TryGetValue("eids", out value))
			{
				eids = new List<string>(value.ToString().Split(new string[]
				{
					","
				}, StringSplitOptions.RemoveEmptyEntries));
			}
			if (data.TryGetValue("desc", out value))
			{
				desc = value.ToString();
			}
			if (data.TryGetValue("manual_desc", out value))
			{
				manual_desc = value.ToString();
			}
			if (data.TryGetValue("caution_title", out value))
			{
				caution_title = value.ToString();
			}
			if (data.TryGetValue("caution_desc", out value))
			{
				caution_desc = value.ToString();
			}
		}

		/// <summary>
		/// Each c_mids id queues a character icon, a "char/" bundle and a character plate, and each
		/// e_mids id queues an accessory plate. Non-numeric ids make the parse calls throw.
		/// </summary>
		public void AddAsset(AssetBundleLoader loader)
		{
			CharacterIconAsset characterIconAsset = new CharacterIconAsset(loader);
			foreach (string current in this.c_mids)
			{
				characterIconAsset.AddLoadMasterId(long.Parse(current));
				loader.Add(new List<string>
				{
					"char/" + current
				});
				CharacterPlateAsset.AddLoadMasterId(loader, int.Parse(current));
			}
			foreach (string current2 in this.e_mids)
			{
				AccessaryPlateAsset.AddLoadMasterId(loader, int.Parse(current2));
			}
		}
	}
}
