/*
 * Shows a purchase notice naming the given title through a formatted localized string, then opens;
 * title data updates change nothing here.
 */
using UnityEngine;

public class PopupTitlePurchase : TitlePopup {
	// ダイアログ
	[SerializeField]
	UILabel msgLabel;

	CharacterTitle parent;
	UIPopup.Callback callback;
	
	public void Show(CharacterTitle _parent, UIPopup.Callback _callback, CharacterTitle.UserTitle _userTitle) {
		parent = _parent;
		callback = _callback;

		msgLabel.text = Localization.Format("POP_TITLE_PURCHASED_FORMAT", new object[]{_userTitle.title.name});

		base.Show(callback);
	}
	
	public override void OnTitleDataUpdate(){
	}
}
