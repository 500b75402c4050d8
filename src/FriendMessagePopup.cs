/*
 * Shows the popup, then sets its label to the given message.
 */
using UnityEngine;

public class FriendMessagePopup : FriendPopup {

	public UILabel message;

	public void Show(string msg){
		base.Show ();
		message.text = msg;
	}
}
