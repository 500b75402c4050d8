/*
 * Renders one pending friend request as a row and sends the approve or deny call for it. Each
 * request posts the row's user uid as friendid. The matching response handler reads status,
 * treating a missing key as 0, and calls the success or error delegate set by the owning view.
 */
using UnityEngine;
using ProtocolService;

public class FriendApprovalItem : FriendItem {

	public OnFriendOperation onApproval;
	public OnFriendOperation onDeny;

	public OnFriendOperationError onApprovalError;
	public OnFriendOperationError onDenyError;

	public void OnApproval() {
		RequestApproval();
	}

	public void RequestApproval() {
		DefaultService service = new DefaultService ();
		service.url = "friend/appok/";

		service.onRecieveResponse += OnReceiveApproval;

		service.request.param.Add ("friendid",user.uid);

		ProtocolManager.Request (service);
	}

	/// <summary>
	/// Status 0 counts as success and fires onApproval. Any other value, e.g. 2, goes with the user
	/// to onApprovalError. A delegate that was never set is skipped.
	/// </summary>
	public void OnReceiveApproval(ProtocolServiceBase service){
		var param = service.responseObject.param;
		object obj;

		int status = 0;
		if (param.TryGetValue ("status", out obj)) {
			status = int.Parse (obj.ToString ());
		}

		if (status == 0) {
			if (onApproval != null) {
				onApproval (user);
			}
		} else {
			if (onApprovalError != null) {
				onApprovalError (user,status);
			}
		}

	}

	public void OnDeny() {
		RequestDeny();
	}

	public void RequestDeny() {
		DefaultService service = new DefaultService ();
		service.url = "friend/appng/";

		service.onRecieveResponse += OnReceiveDeny;

		service.request.param.Add ("friendid",user.uid);

		ProtocolManager.Request (service);
	}

	public void OnReceiveDeny(ProtocolServiceBase service){
		var param = service.responseObject.param;
		object obj;

		int status = 0;
		if (param.TryGetValue ("status", out obj)) {
			status = int.Parse (obj.ToString ());
		}

		if (status == 0) {
			if (onDeny != null) {
				onDeny (user);
			}
		} else {
			if (onDenyError != null) {
				onDenyError (user,status);
			}
		}
	}
}
