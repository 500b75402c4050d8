/*
 * Confirms and withdraws a friend request the player sent. Show writes the user's name into the
 * label, and OnYes posts the user's uid to the withdraw endpoint. The response invokes onCancel if
 * it is set and closes the popup, whatever status comes back.
 */
using UnityEngine;
using ProtocolService;

public class FriendCancelPopup : FriendPopup {

	public delegate void OnCancel();


	public OnCancel onCancel;

	public FriendData.FriendUser user;

	public UILabel name;

	public override void Show(){
		name.text = user.name + "さんへの\nフレンド申請を取り下げます。";

		base.Show ();
	}

	public void OnYes(){
		RequestCancel ();
	}


	public void RequestCancel(){
		DefaultService service = new DefaultService ();
		service.url = "friend/appreqremove/";

		service.onRecieveResponse += OnReceiveCancel;

		service.request.param.Add ("friendid",user.uid);

		ProtocolManager.Request (service);
	}

	public void OnReceiveCancel(ProtocolServiceBase service){
		var param = service.responseObject.param;
		object obj;

		int status = 0;
		if (param.TryGetValue ("status", out obj)) {
			status = int.Parse (obj.ToString ());
		}

		if (onCancel != null) {
			onCancel ();
		}

		Hide ();
	}

}
