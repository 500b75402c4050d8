/*
 * Shows an approval result: the user's name when status is 0, else ErrorMassage text.
 */
using UnityEngine;

public class FriendApprovalPopup : FriendPopup {

	public FriendData.FriendUser user;

	public UILabel name;

	public override void Show(){
		if (status == 0) {
			name.text = user.name + "さんの\nフレンド申請を承認しました。";
		}

		name.text = ErrorMassage (name.text);
		
		base.Show ();
	}

}
