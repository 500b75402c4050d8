/*
 * Sends a friend request for the row's user and reports the server's status code to one of two
 * optional callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Friend
{
	public class FriendApplyItem : MonoBehaviour
	{
		[SerializeField]
		private FriendItem	item 		= null;

		internal Action<FriendData.FriendUser>		onApply			= null;
		internal Action<FriendData.FriendUser, int> onApplyError	= null;

		internal void Init(FriendSortPopup.SORT_TYPE sort, FriendData.FriendUser friendUser, CharacterIconAsset charIconAsset)
		{
			item.Init(sort, friendUser, charIconAsset);
		}

		public void OnApply()
		{ 
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "friend/appreq/";
			service.request.param.Add("friendid", item.user.uid);
			service.request.param.Add("friendtype", 1);
			service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
			{
				IDictionary<string, object> responseParam = response.responseObject.param;
				object status_ = null;
				int status = 0;
				// A response without a status key counts as 0 and is treated as success; any other
				// value, for example 2, goes to onApplyError with that code. A status that is not
				// numeric makes int.Parse throw.
				if (true == responseParam.TryGetValue("status", out status_))
				{
					status = int.Parse (status_.ToString ());
				}

				if (status == 0)
				{
					if (onApply != null)
					{
						onApply(item.user);
					}
				}
				else
				{
					if (onApplyError != null)
					{
						onApplyError(item.user, status);
					}
				}
			};
			ProtocolManager.Request(service);
		}
	}
}
