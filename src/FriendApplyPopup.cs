/*
 * Confirms a sent request; user must be set before Show reads its name.
 */
using UnityEngine;

public class FriendApplyPopup : FriendPopup
{
	public FriendData.FriendUser user;
	public UILabel name;

	public override void Show()
	{
		name.text = user.name + "さんに\nフレンド申請を送りました。";

		base.Show();
	}
}
