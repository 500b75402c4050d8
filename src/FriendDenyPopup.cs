/*
 * Shows a denial result: the user's name when status is 0, else ErrorMassage text.
 */
using UnityEngine;

public class FriendDenyPopup : FriendPopup {

	public FriendData.FriendUser user;

	public UILabel name;

	public override void Show(){
		if (status == 0) {
			name.text = user.name + "さんの\nフレンド申請を拒否しました。";
		}
		
		name.text = ErrorMassage (name.text);
		
		base.Show ();
	}

}
