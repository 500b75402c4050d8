/*
 * Before alchemy runs, shows one icon per selected copy, up to icons.Count, and one rate row per
 * colour group in collist order. If any selected book has a rare value of 40 or more, execute
 * stays disabled and a message with an OK button appears until OnPressOk is pressed.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class AlchemyConfirmPopup : UIPopup {
	private static int rareThreshold = 40;

	[SerializeField] UILabel msgLabel;
	[SerializeField] Commons.LongTap okButton;
	[SerializeField] GameObject checkMark;
	[SerializeField] Commons.LongTap execButton;

	[SerializeField] UITable table;
	[SerializeField] UIGrid iconGrid;
	[SerializeField] UIGrid rateGrid;
	[SerializeField] List<CharacterIconBase> icons = new List<CharacterIconBase>();
	[SerializeField] List<AlchemyRateItem> rates = new List<AlchemyRateItem>();

	#region implemented abstract members of UIPopup
	/// <summary>
	/// The plain overload is blocked at compile time, so callers must pass the books, asset and
	/// groups.
	/// </summary>
	[System.Obsolete("cannot use this function.", true)]
	public override void Show(UIPopup.Callback callback) { }
	#endregion

    public virtual void Show(List<AlchemyBookData> books, CharacterIconAsset asset, List<Alchemy.ColorInfo> collist, UIPopup.Callback callback) {
        int count = 0;
		bool isRare = false;
		foreach (var book in books) {
			// A book selected three times produces three identical icons.
			for (int i = 0; i < book.select; i++) {
				if (count < icons.Count) {
					var icon = icons[count];
					icon.gameObject.SetActive(true);
					var ccd = new CharacterIconBase.Data(book);
					ccd.select = 0;
					icon.Init(ccd, asset, null);
					if (book.rare >= rareThreshold) {
						isRare = true;
					}
					count++;
				}
			}
		}
		for (int i = count; i < icons.Count; i++) {
			icons[i].gameObject.SetActive(false);
		}
		// Rows beyond the number of groups get null data.
		for (int i = 0; i < rates.Count; i++) {
			if (i < collist.Count) {
				rates[i].data = collist[i];
			} else {
				rates[i].data = null;
			}
		}

        checkMark.gameObject.SetActive(false);
		if (isRare) {
			execButton.isEnabled = false;
			msgLabel.gameObject.SetActive(true);
			okButton.gameObject.SetActive(true);
		} else {
			execButton.isEnabled = true;
			msgLabel.gameObject.SetActive(false);
			okButton.gameObject.SetActive(false);
		}
		base.Show(callback);
		iconGrid.Reposition();
		rateGrid.Reposition();
		table.Reposition();
    }

    public void OnPressOk() {
		checkMark.gameObject.SetActive(true);
		execButton.isEnabled = true;
	}
}
