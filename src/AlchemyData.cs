/*
 * Parses the alchemy response into a book list and a maximum, and sorts the list.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class AlchemyData {
	public List<AlchemyBookData> bookList = new List<AlchemyBookData>();
	public int maxBook;

	public AlchemyData(IDictionary<string, object> data, CharacterIconAsset iconAsset = null) {
		if (data == null) {
			return;
		}

		object obj;

		// Each entry of "skillbooks" becomes a book, and its icon is queued when mid is nonzero.
		if (data.TryGetValue("skillbooks", out obj)) {
			var cards = obj as object[];
			foreach (var book in cards) {
				AlchemyBookData aBook = new AlchemyBookData(book as IDictionary<string, object>);
				if (aBook.mid != 0 && iconAsset != null) {
					iconAsset.AddLoadMasterId (aBook.mid);
				}
				bookList.Add(aBook);
			}
		}

		if (data.TryGetValue("maxskills", out obj)) {
			maxBook = int.Parse(obj.ToString());
		}
	}
		
	/// <summary>
	/// SKILL sorts by skillid; every other type, including RARE, sorts by rare. Ties always fall to
	/// mid descending, whatever the chosen order. The sorted list replaces bookList.
	/// </summary>
	public void SortBook(SortMenu.Result result) {
		switch (result.bookType) {
		case SortMenu.BOO_KTYPE.SKILL:
			if (result.orderType == SortMenu.ORDER_TYPE.ASC) {
				bookList = bookList
					.OrderBy (b => b.skillid)
					.ThenByDescending (b => b.mid)
					.ToList ();
			} else {
				bookList = bookList
					.OrderByDescending (b => b.skillid)
					.ThenByDescending (b => b.mid)
					.ToList ();
			}
			break;
		default:
			if (result.orderType == SortMenu.ORDER_TYPE.ASC) {
				bookList = bookList
					.OrderBy (b => b.rare)
					.ThenByDescending (b => b.mid)
					.ToList ();
			} else {
				bookList = bookList
					.OrderByDescending (b => b.rare)
					.ThenByDescending (b => b.mid)
					.ToList ();
			}
			break;
		}
	}
}
