/*
 * Builds a character and skill-book collection from a parsed key/value payload, then reorders it
 * on demand for display. The constructor reads the favourite id, the character entries, the
 * skill-book entries and the two capacity limits. As it reads each character and book, it
 * registers that entry's master id with the icon asset. SortCharacter and SortBook each replace
 * their list with a newly ordered copy chosen from a SortMenu.Result, so any reference to the old
 * list does not see the new order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CompositionData
{
	public class CharList
	{
		/// <summary>
		/// Capacity limits read from "maxcards" and "maxskills"; each stays 0 when its key is
		/// absent.
		/// </summary>
		public int maxChar;

		public int maxBook;

		public List<Char> charList = new List<Char>();

		public List<SkillBook> books = new List<SkillBook>();

		public CharList(IDictionary<string, object> data, CharacterIconAsset iconAsset)
		{
			object obj;
			// Defaults to "0", so without a "favcid" key only a character whose cid is "0" is
			// marked favourite.
			string cid = "0";
			if (data.TryGetValue("favcid", out obj))
			{
				cid = obj.ToString();
			}
			if (data.TryGetValue("chars", out obj))
			{
				// The value must be an object array of dictionaries; any other shape throws an
				// InvalidCastException.
				foreach (object charEntry in (object[])obj)
				{
					IDictionary<string, object> charData = (IDictionary<string, object>)charEntry;
					Char character = new Char(charData);
					character.fav = character.cid == cid;
					object priceValue;
					// Price is optional; when present it is parsed with int.Parse, which throws on
					// non-numeric text.
					if (charData.TryGetValue("price", out priceValue))
					{
						character.price = int.Parse(priceValue.ToString());
					}
					iconAsset.AddLoadMasterId(character.mid);
					charList.Add(character);
				}
			}
			if (data.TryGetValue("skillbooks", out obj))
			{
				object[] array = (object[])obj;
				foreach (object book in array)
				{
					SkillBook item = new SkillBook((IDictionary<string, object>)book);
					iconAsset.AddLoadMasterId(item.mid);
					books.Add(item);
				}
			}
			if (data.TryGetValue("maxcards", out obj))
			{
				maxChar = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("maxskills", out obj))
			{
				maxBook = int.Parse(obj.ToString());
			}
		}

		/// <summary>
		/// Empties only the character list; skill books and the capacity limits are kept.
		/// </summary>
		public void ClearAll()
		{
			charList.Clear();
		}

		public void Add(Char data)
		{
			charList.Add(data);
		}

		/// <summary>
		/// An orderType of 0 sorts the chosen key ascending, and any other value sorts it
		/// descending. Ties always fall back to mid, then level, then id, all descending; LEVEL
		/// skips the level tie-break. A sortType with no case leaves the list untouched. Example:
		/// ascending RARE with two rare-3 characters of mid 5 and 9 puts mid 9 first.
		/// </summary>
		public void SortCharacter(SortMenu.Result result)
		{
			switch (result.sortType)
			{
			case SortMenu.TYPE.RARE:
				charList = ((result.orderType != 0) ? charList.OrderByDescending((Char c) => c.rare) : charList.OrderBy((Char c) => c.rare)).ThenByDescending((Char c) => c.mid).ThenByDescending((Char c) => c.level).ThenByDescending((Char c) => c.id).ToList();
				break;
			case SortMenu.TYPE.LEVEL:
				charList = ((result.orderType != 0) ? charList.OrderByDescending((Char c) => c.level) : charList.OrderBy((Char c) => c.level)).ThenByDescending((Char c) => c.mid).ThenByDescending((Char c) => c.id).ToList();
				break;
			case SortMenu.TYPE.HP:
				charList = ((result.orderType != 0) ? charList.OrderByDescending((Char c) => c.hp) : charList.OrderBy((Char c) => c.hp)).ThenByDescending((Char c) => c.mid).ThenByDescending((Char c) => c.level).ThenByDescending((Char c) => c.id).ToList();
				break;
			case SortMenu.TYPE.OFFENSE:
				charList = ((result.orderType != 0) ? charList.OrderByDescending((Char c) => c.offense) : charList.OrderBy((Char c) => c.offense)).ThenByDescending((Char c) => c.mid).ThenByDescending((Char c) => c.level).ThenByDescending((Char c) => c.id).ToList();
				break;
			case SortMenu.TYPE.DEFENSE:
				charList = ((result.orderType != 0) ? charList.OrderByDescending((Char c) => c.defense) : charList.OrderBy((Char c) => c.defense)).ThenByDescending((Char c) => c.mid).ThenByDescending((Char c) => c.level).ThenByDescending((Char c) => c.id).ToList();
				break;
			case SortMenu.TYPE.AGILITY:
				charList = ((result.orderType != 0) ? charList.OrderByDescending((Char c) => c.agility) : charList.OrderBy((Char c) => c.agility)).ThenByDescending((Char c) => c.mid).ThenByDescending((Char c) => c.level).ThenByDescending((Char c) => c.id).ToList();
				break;
			case SortMenu.TYPE.AWAKE:
				charList = ((result.orderType != 0) ? charList.OrderByDescending((Char c) => c.awake) : charList.OrderBy((Char c) => c.awake)).ThenByDescending((Char c) => c.mid).ThenByDescending((Char c) => c.level).ThenByDescending((Char c) => c.id).ToList();
				break;
			case SortMenu.TYPE.CREATED:
				charList = ((result.orderType != 0) ? charList.OrderByDescending((Char c) => c.created) : charList.OrderBy((Char c) => c.created)).ThenByDescending((Char c) => c.mid).ThenByDescending((Char c) => c.level).ThenByDescending((Char c) => c.id).ToList();
				break;
			case SortMenu.TYPE.NAME:
				charList = ((result.orderType != 0) ? charList.OrderByDescending((Char c) => c.name) : charList.OrderBy((Char c) => c.name)).ThenByDescending((Char c) => c.mid).ThenByDescending((Char c) => c.level).ThenByDescending((Char c) => c.id).ToList();
				break;
			}
		}

		/// <summary>
		/// SKILL orders by skillid and every other bookType orders by rare, in the direction set by
		/// orderType, with ties broken by mid descending.
		/// </summary>
		public void SortBook(SortMenu.Result result)
		{
			switch (result.bookType)
			{
			case SortMenu.BOO_KTYPE.SKILL:
				books = ((result.orderType != 0) ? books.OrderByDescending((SkillBook b) => b.skillid).ThenByDescending((SkillBook b) => b.mid) : books.OrderBy((SkillBook b) => b.skillid).ThenByDescending((SkillBook b) => b.mid)).ToList();
				break;
			default:
				books = ((result.orderType != 0) ? books.OrderByDescending((SkillBook b) => b.rare).ThenByDescending((SkillBook b) => b.mid) : books.OrderBy((SkillBook b) => b.rare).ThenByDescending((SkillBook b) => b.mid)).ToList();
				break;
			}
		}
	}
}
