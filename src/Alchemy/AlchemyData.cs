/*
 * Parses a server reply into a list of books and a maximum count, and reorders that list for
 * display. The constructor reads "skillbooks" into AlchemyBookData entries and "maxskills" into
 * maxBook, and SortBook later swaps bookList for a sorted, grouped copy.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alchemy
{
	public class AlchemyData
	{
		public List<AlchemyBookData> bookList = new List<AlchemyBookData>();
		
		public int maxBook;

		public AlchemyData(IDictionary<string, object> data, CharacterIconAsset iconAsset = null)
		{
			if (data == null) return;
			
			object result;
			if (data.TryGetValue("skillbooks", out result))
			{
				foreach (var dic in result as object[])
				{
					var obj = new AlchemyBookData(dic as IDictionary<string, object>);

					// A mid of 0 is not registered, and no mid is registered when no icon asset is
					// given.
					if (obj.mid != 0 && iconAsset != null)
						iconAsset.AddLoadMasterId(obj.mid);

					bookList.Add(obj);
				}
			}

			if (data.TryGetValue("maxskills", out result))
			{
				maxBook = int.Parse(result.ToString());
			}
		}

		public void SortBook(SortMenu.Result result)
		{
			var temp = bookList.Select(b => b);
			switch (result.bookType)
			{
				case SortMenu.BOO_KTYPE.SKILL:
					// Ties always fall back to mid descending, whichever direction the main key
					// uses.
					temp = (result.orderType == SortMenu.ORDER_TYPE.DESC)
						? bookList.OrderByDescending(b => b.skillid).ThenByDescending(b => b.mid)
						: temp.OrderBy(b => b.skillid).ThenByDescending(b => b.mid);
					break;
				case SortMenu.BOO_KTYPE.NUM:
					temp = (result.orderType == SortMenu.ORDER_TYPE.DESC)
						? bookList.OrderByDescending(b => b.num).ThenByDescending(b => b.mid)
						: temp.OrderBy(b => b.num).ThenByDescending(b => b.mid);
					break;
				default:
					temp = (result.orderType == SortMenu.ORDER_TYPE.DESC)
						? bookList.OrderByDescending(b => b.rare).ThenByDescending(b => b.mid)
						: temp.OrderBy(b => b.rare).ThenByDescending(b => b.mid);
					break;
			}

			// Selected books (select above 0) come first, then unselected ones with
			// beforeSelectedCount above 0, then the rest, and each group keeps the sort order.
			var newList = new List<AlchemyBookData>();
			newList.AddRange(temp.Where(b => b.select > 0));
			newList.AddRange(temp.Where(b => b.select < 1 && b.beforeSelectedCount > 0));
			newList.AddRange(temp.Where(b => b.select < 1 && b.beforeSelectedCount < 1));
			bookList = newList;
		}
	}
}
