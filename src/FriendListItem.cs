/*
 * Row for an existing friend. It shows the best-friend icon when friendType is BEST, and passes
 * the row's user to the remove or message callback if that callback is set.
 */
using UnityEngine;


public class FriendListItem : FriendItem {

	public GameObject BestIcon;

	public OnFriendOperation onRemoveRequest;
	
	public OnFriendOperation onMessage;

	public override void Init (FriendData.FriendUser user, CharacterIconAsset charIconAsset){
		base.Init (user, charIconAsset);

		BestIcon.SetActive (user.friendType == FriendData.FriendType.BEST);
	}

	public void OnRemove(){
		if (onRemoveRequest != null) {
			onRemoveRequest (user);
		}
	}
	
	public void OnMessage(){
		if (onMessage != null) {
			onMessage (user);
		}
	}

}
