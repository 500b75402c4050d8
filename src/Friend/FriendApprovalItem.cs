/*
 * Gives a received-request row two actions, approve and deny, each sending the row user's uid to
 * its own server endpoint. The reply is routed by status code: 0, or no status at all, calls the
 * success callback, and anything else calls the matching error callback with the code. The
 * callbacks are optional and skipped when null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Friend
{
	public class FriendApprovalItem : MonoBehaviour
	{
		[SerializeField]
		private FriendItem item = null;

		internal Action<FriendData.FriendUser>			onApproval = null;
		internal Action<FriendData.FriendUser>			onDeny = null;

		internal Action<FriendData.FriendUser, int>		onApprovalError = null;
		internal Action<FriendData.FriendUser, int>		onDenyError = null;

		internal void Init(FriendSortPopup.SORT_TYPE sort, FriendData.FriendUser friendUser, CharacterIconAsset charIconAsset)
		{
			item.Init(sort, friendUser, charIconAsset);
		}
		
		/// <summary>
		/// Posts to friend/appok/; FriendApprovalView uses onApproval to raise the friend count and
		/// reload the list.
		/// </summary>
		public void OnApproval()
		{ 
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "friend/appok/";
			service.request.param.Add("friendid", item.user.uid);
			service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
			{
				IDictionary<string, object> responseParam = response.responseObject.param;
				object status_ = null;
				int status = 0;
				if (true == responseParam.TryGetValue("status", out status_))
				{
					status = int.Parse (status_.ToString ());
				}
				
				if (status == 0)
				{
					if (onApproval != null)
					{
						onApproval(item.user);
					}
				}
				else
				{
					if (onApprovalError != null)
					{
						onApprovalError(item.user, status);
					}
				}
			};
			ProtocolManager.Request(service);
		}
		
		/// <summary>
		/// Follows the same flow as OnApproval against friend/appng/, so a denial that fails
		/// reports its status through onDenyError, not onDeny.
		/// </summary>
		public void OnDeny()
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "friend/appng/";
			service.request.param.Add("friendid", item.user.uid);
			service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
			{
				IDictionary<string, object> responseParam = response.responseObject.param;
				object status_ = null;
				int status = 0;
				if (true == responseParam.TryGetValue("status", out status_))
				{
					status = int.Parse (status_.ToString ());
				}
				
				if (status == 0)
				{
					if (onDeny != null)
					{
						onDeny(item.user);
					}
				}
				else
				{
					if (onDenyError != null)
					{
						onDenyError(item.user, status);
					}
				}
			};
			ProtocolManager.Request(service);
		}
	}
}
