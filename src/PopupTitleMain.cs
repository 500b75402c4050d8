/*
 * A title menu popup that stores its parent and callback and then opens.
 */
using UnityEngine;

public class PopupTitleMain : TitlePopup {
	CharacterTitle parent;
	UIPopup.Callback callback;
	
	public void Show(CharacterTitle _parent, UIPopup.Callback _callback) {
		parent = _parent;
		callback = _callback;

		base.Show(callback);
	}
}
