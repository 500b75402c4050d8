/*
 * Confirms ending a friendship. OnYes posts the user's uid to the remove endpoint; on any
 * response, onRemove runs if it is set and the popup closes.
 */
using UnityEngine;
using ProtocolService;

public class FriendRemovePopup : FriendPopup {

	public delegate void OnRemove();

	public OnRemove onRemove;
	
	public FriendData.FriendUser user;

	public UILabel name;

	/// <summary>
	/// user must be assigned before Show, since the label reads user.name.
	/// </summary>
	public override void Show(){
		name.text = user.name + "さんとの\nフレンド関係を解消します。";
		
		base.Show ();
	}

	public void OnYes(){
		RequestRemoveFriend ();
	}

	private void RequestRemoveFriend(){
		DefaultService service = new DefaultService ();
		service.url = "friend/remove/";
		
		service.onRecieveResponse += OnReceiveRemoveFriendData;

		service.request.param.Add ("friendid",user.uid);
		
		ProtocolManager.Request (service);
	}

	public void OnReceiveRemoveFriendData(ProtocolServiceBase service){
		if (onRemove != null) {
			onRemove ();
		}
		
		Hide ();
	}
}
