/*
 * Builds the owned characters and skill books, with their holding limits, from a string-keyed
 * dictionary, and queues each nonzero master id on the icon asset as it goes. SortCharacter and
 * SortBook later swap charList or bookList for newly ordered lists chosen by a SortMenu.Result.
 */
using System.Collections.Generic;
using System.Linq;

namespace CharacterListData
{
	/// <summary>
	/// キャラ・スキル用固有データ積み置き場
	/// </summary>
	public class CharList
	{
		public List<Char> charList = new List<Char>(); //保有してるキャラのリスト
		public int maxChar; //キャラデータの最大保有制限
		public List<CompositionData.SkillBook> bookList = new List<CompositionData.SkillBook>(); //保有してるスキルブックのリスト
		public int maxBook; //スキルブックの最大保有制限

		public CharList() { }

		/// <summary>
		/// Each key is optional: if it is absent, that list stays empty and that limit stays 0.
		/// </summary>
		public CharList(IDictionary<string, object> data, CharacterIconAsset iconAsset)
		{
			object value;
			if(data.TryGetValue("chars", out value))
			{
				// The value must be an object array whose items are dictionaries, and each item
				// becomes one Char in the order it arrives.
				foreach(object u in value as object[])
				{
					Char character = new Char(u as IDictionary<string, object>);
					// A mid of 0 is not queued on iconAsset, but the character is still added to
					// the list.
					if(character.mid != 0) iconAsset.AddLoadMasterId(character.mid);
					charList.Add(character);
				}
			}
			if (data.TryGetValue("maxcards", out value))
			{
				// The value is read through its text, so it may arrive as a number or as a string;
				// int.Parse throws if the text is not an integer.
				maxChar = int.Parse(value.ToString());
			}
			if (data.TryGetValue("skillbooks", out value))
			{
				foreach(object u in value as object[])
				{
					CompositionData.SkillBook book = new CompositionData.SkillBook(u as IDictionary<string, object>);
					if(book.mid != 0) iconAsset.AddLoadMasterId(book.mid);
					bookList.Add(book);
				}
			}
			if(data.TryGetValue("maxskills", out value))
			{
				maxBook = int.Parse(value.ToString());
			}
		}

		/// <summary>
		/// キャラのソートを行う
		/// </summary>
		public void SortCharacter(SortMenu.Result result)
		{
			// A sortType not matched by any case leaves charList in its current order.
			switch(result.sortType)
			{
				case SortMenu.TYPE.RARE:
					// An orderType of 0 sorts ascending and any other value sorts descending,
					// while ties always fall back to descending mid, then level, then id. For
					// example, with rare/mid pairs 3/10, 5/20 and 3/30 sorted ascending, the
					// result is 3/30, 3/10, 5/20.
					charList = (result.orderType == 0 ? charList.OrderBy(c => c.rare) : charList.OrderByDescending(c => c.rare)).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
					break;
				case SortMenu.TYPE.LEVEL:
					// Level is the primary key here, so the tie-breakers skip it and use only mid
					// and id.
					charList = (result.orderType == 0 ? charList.OrderBy(c => c.level) : charList.OrderByDescending(c => c.level)).ThenByDescending(c => c.mid).ThenByDescending(c => c.id).ToList();
					break;
				case SortMenu.TYPE.HP:
					charList = (result.orderType == 0 ? charList.OrderBy(c => c.hp) : charList.OrderByDescending(c => c.hp)).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
					break;
				case SortMenu.TYPE.OFFENSE:
					charList = (result.orderType == 0 ? charList.OrderBy(c => c.offense) : charList.OrderByDescending(c => c.offense)).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
					break;
				case SortMenu.TYPE.DEFENSE:
					charList = (result.orderType == 0 ? charList.OrderBy(c => c.defense) : charList.OrderByDescending(c => c.defense)).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
					break;
				case SortMenu.TYPE.AGILITY:
					charList = (result.orderType == 0 ? charList.OrderBy(c => c.agility) : charList.OrderByDescending(c => c.agility)).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
					break;
				case SortMenu.TYPE.AWAKE:
					charList = (result.orderType == 0 ? charList.OrderBy(c => c.awake) : charList.OrderByDescending(c => c.awake)).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
					break;
				case SortMenu.TYPE.CREATED:
					charList = (result.orderType == 0 ? charList.OrderBy(c => c.created) : charList.OrderByDescending(c => c.created)).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
					break;
				case SortMenu.TYPE.NAME:
					charList = (result.orderType == 0 ? charList.OrderBy(c => c.name) : charList.OrderByDescending(c => c.name)).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
					break;
			}
		}

		/// <summary>
		/// スキルブックのソートを行う
		/// </summary>
		public void SortBook(SortMenu.Result result)
		{
			// ToList builds a new list, so any other reference to the old bookList keeps the old
			// order.
			switch(result.bookType)
			{
				case SortMenu.BOO_KTYPE.RARE:
				// Any unknown book type sorts by rarity.
				default:
					bookList = (result.orderType == 0 ? bookList.OrderBy(b => b.rare) : bookList.OrderByDescending(b => b.rare)).ThenByDescending(b => b.mid).ToList();
					break;
				case SortMenu.BOO_KTYPE.SKILL:
					bookList = (result.orderType == 0 ? bookList.OrderBy(b => b.skillid) : bookList.OrderByDescending(b => b.skillid)).ThenByDescending(b => b.mid).ToList();
					break;
			}
		}
	}
}
