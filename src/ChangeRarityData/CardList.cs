/*
 * Builds a card list from a parsed key/value payload and reorders it on request. The constructor
 * reads character and accessory entries into chars and acces, registering each master id with the
 * given icon assets as it goes, and takes the user limits and help flag from the same payload.
 * SortCharacter and SortAccessory turn a sort menu choice into a chain of key selectors and hand
 * them to SortData, which layers them after a base ordering that puts valid entries first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ChangeRarityData;

namespace ChangeRarityData
{
	public class CardList
	{
		/// <summary>
		/// Each key is optional, and an absent key leaves its field at the default: userMaxCards
		/// and userMaxAcces stay 0 and enableHelp stays true. Numeric values go through ToString
		/// and int.Parse, so a value that is not an integer string makes the constructor throw.
		/// </summary>
		public CardList(IDictionary<string, object> data, CharacterIconAsset charaAsset, AccessoryIconAsset accsAsset)
		{
			object arg;
			if (data.TryGetValue("chars", out arg))
			{
				foreach (object obj in (arg as object[]))
				{
					ChangeRarityData.Char @char = new ChangeRarityData.Char(obj as IDictionary<string, object>);
					// The master id is passed to charaAsset through AddLoadMasterId before the
					// character is stored, so every entry added to chars has been registered with
					// the asset.
					charaAsset.AddLoadMasterId(@char.mid);
					this.chars.Add(@char);
				}
			}
			if (data.TryGetValue("equipments", out arg))
			{
				foreach (object obj2 in (arg as object[]))
				{
					Accessory accessory = new Accessory(obj2 as IDictionary<string, object>);
					accsAsset.AddLoadMasterId(accessory.mid);
					this.acces.Add(accessory);
				}
			}
			if (data.TryGetValue("maxcards", out arg))
			{
				this.userMaxCards = int.Parse(arg.ToString());
			}
			if (data.TryGetValue("maxequipments", out arg))
			{
				this.userMaxAcces = int.Parse(arg.ToString());
			}
			if (data.TryGetValue("help", out arg))
			{
				// Only the value 1 enables help; any other integer, such as 0 or 2, disables it.
				this.enableHelp = (int.Parse(arg.ToString()) == 1);
			}
		}

		/// <summary>
		/// Fixed at 999 whatever the payload says, unlike userMaxCards, which comes from maxcards.
		/// </summary>
		public int maxchars
		{
			get
			{
				return 999;
			}
		}

		public Char GetMaterial(int idx)
		{
			Char result;
			// Any exception from the indexer, such as a negative index or one at or past
			// chars.Count, yields null instead of propagating, so callers must check for null.
			try
			{
				result = this.chars[idx];
			}
			catch (Exception)
			{
				result = null;
			}
			return result;
		}

		public void SortCharacter(SortMenu.Result result)
		{
			// Key selectors are listed primary key first. Each sort type appends mid, level and id
			// as tie-breakers, except LEVEL, which leaves out level because it is already the
			// primary key.
			List<Func<Char, IComparable>> list = new List<Func<Char, IComparable>>();
			switch (result.sortType)
			{
			case SortMenu.TYPE.RARE:
				list.Add((Char c) => c.rare);
				list.Add((Char c) => c.mid);
				list.Add((Char c) => c.level);
				list.Add((Char c) => c.id);
				break;
			case SortMenu.TYPE.LEVEL:
				list.Add((Char c) => c.level);
				list.Add((Char c) => c.mid);
				list.Add((Char c) => c.id);
				break;
			case SortMenu.TYPE.HP:
				list.Add((Char c) => c.hp);
				list.Add((Char c) => c.mid);
				list.Add((Char c) => c.level);
				list.Add((Char c) => c.id);
				break;
			case SortMenu.TYPE.OFFENSE:
				list.Add((Char c) => c.offense);
				list.Add((Char c) => c.mid);
				list.Add((Char c) => c.level);
				list.Add((Char c) => c.id);
				break;
			case SortMenu.TYPE.DEFENSE:
				list.Add((Char c) => c.defense);
				list.Add((Char c) => c.mid);
				list.Add((Char c) => c.level);
				list.Add((Char c) => c.id);
				break;
			case SortMenu.TYPE.AGILITY:
				list.Add((Char c) => c.agility);
				list.Add((Char c) => c.mid);
				list.Add((Char c) => c.level);
				list.Add((Char c) => c.id);
				break;
			case SortMenu.TYPE.AWAKE:
				list.Add((Char c) => c.awake);
				list.Add((Char c) => c.mid);
				list.Add((Char c) => c.level);
				list.Add((Char c) => c.id);
				break;
			case SortMenu.TYPE.CREATED:
				list.Add((Char c) => c.created);
				list.Add((Char c) => c.mid);
				list.Add((Char c) => c.level);
				list.Add((Char c) => c.id);
				break;
			case SortMenu.TYPE.NAME:
				list.Add((Char c) => c.name);
				list.Add((Char c) => c.mid);
				list.Add((Char c) => c.level);
				list.Add((Char c) => c.id);
				break;
			default:
				// An unrecognised sort type leaves chars untouched, without even moving invalid
				// entries to the end.
				return;
			}
			// Descending on a bool puts true before false, so valid entries always come first and
			// the selected keys only order items within each validity group.
			IOrderedEnumerable<Char> sortData = from c in this.chars
			orderby c.isValid descending
			select c;
			// Example: RARE with ASC orders valid cards by rare ascending, then breaks ties by
			// mid, level and id, all descending. ToList replaces chars with a new list, so a
			// reference to the old list keeps the old order.
			this.chars = CardList.SortData<Char>(sortData, result.orderType == SortMenu.ORDER.DESC, list).ToList<Char>();
		}

		public void SortAccessory(SortMenu.Result result)
		{
			List<Func<Accessory, IComparable>> list = new List<Func<Accessory, IComparable>>();
			switch (result.sortType)
			{
			case SortMenu.TYPE.RARE:
				list.Add((Accessory c) => c.rare);
				list.Add((Accessory c) => c.mid);
				list.Add((Accessory c) => c.level);
				list.Add((Accessory c) => c.id);
				break;
			case SortMenu.TYPE.LEVEL:
				list.Add((Accessory c) => c.level);
				list.Add((Accessory c) => c.mid);
				list.Add((Accessory c) => c.id);
				break;
			case SortMenu.TYPE.HP:
				list.Add((Accessory c) => c.hp);
				list.Add((Accessory c) => c.mid);
				list.Add((Accessory c) => c.level);
				list.Add((Accessory c) => c.id);
				break;
			case SortMenu.TYPE.OFFENSE:
				list.Add((Accessory c) => c.offense);
				list.Add((Accessory c) => c.mid);
				list.Add((Accessory c) => c.level);
				list.Add((Accessory c) => c.id);
				break;
			case SortMenu.TYPE.DEFENSE:
				list.Add((Accessory c) => c.defense);
				list.Add((Accessory c) => c.mid);
				list.Add((Accessory c) => c.level);
				list.Add((Accessory c) => c.id);
				break;
			case SortMenu.TYPE.AGILITY:
				list.Add((Accessory c) => c.agility);
				list.Add((Accessory c) => c.mid);
				list.Add((Accessory c) => c.level);
				list.Add((Accessory c) => c.id);
				break;
			case SortMenu.TYPE.AWAKE:
				list.Add((Accessory c) => c.awake);
				list.Add((Accessory c) => c.mid);
				list.Add((Accessory c) => c.level);
				list.Add((Accessory c) => c.id);
				break;
			case SortMenu.TYPE.CREATED:
				list.Add((Accessory c) => c.created);
				list.Add((Accessory c) => c.mid);
				list.Add((Accessory c) => c.level);
				list.Add((Accessory c) => c.id);
				break;
			case SortMenu.TYPE.NAME:
				list.Add((Accessory c) => c.name);
				list.Add((Accessory c) => c.mid);
				list.Add((Accessory c) => c.level);
				list.Add((Accessory c) => c.id);
				break;
			default:
				return;
			}
			IOrderedEnumerable<Accessory> sortData = from c in this.acces
			orderby c.isValid descending
			select c;
			this.acces = CardList.SortData<Accessory>(sortData, result.orderType == SortMenu.ORDER.DESC, list).ToList<Accessory>();
		}

		// The first key follows the chosen direction; the tie-breakers always sort descending.
		private static IEnumerable<T> SortData<T>(IOrderedEnumerable<T> sortData, bool desc, List<Func<T, IComparable>> keys)
		{
			// Each ThenBy or ThenByDescending call adds one more key to the chain built on the
			// validity ordering. Nothing is evaluated until the caller enumerates the result.
			IOrderedEnumerable<T> ordered = sortData;
			for (int i = 0; i < keys.Count; i++)
			{
				if (i == 0 && !desc)
				{
					ordered = ordered.ThenBy(keys[i]);
				}
				else
				{
					ordered = ordered.ThenByDescending(keys[i]);
				}
			}
			return ordered;
		}

		public int userMaxCards;

		public int userMaxAcces;

		public List<Char> chars = new List<Char>();

		public List<Accessory> acces = new List<Accessory>();

		public bool enableHelp = true;
	}
}
