/*
 * One row of the friend list: it hands a FriendUser to the embedded FriendItem, shows either the
 * message or the comeback button based on isEnableToCall, and forwards button presses to callbacks
 * set by the owning list view.
 */
using UnityEngine;
using System;
using Friend.FriendData;

namespace Friend
{
	public class FriendListItem : MonoBehaviour
	{
		[SerializeField]
		private FriendItem item;
		[SerializeField]
		private GameObject messageButton;
		[SerializeField]
		private GameObject comebackButton;

		internal Action<FriendUser> onRemoveRequest;
		internal Action<FriendUser> onMessage;
		internal Action<FriendUser> onCallComeback;
		
		internal void Init(FriendSortPopup.SORT_TYPE sortType, FriendUser user, CharacterIconAsset charIconAsset)
		{
			item.Init(sortType, user, charIconAsset);
			messageButton.SetActive(!user.isEnableToCall);
			comebackButton.SetActive(user.isEnableToCall);
		}

		public void OnRemove()
		{
			if(onRemoveRequest != null)
			{
				onRemoveRequest(item.user);
			}
		}
		
		public void OnMessage()
		{
			if(onMessage != null)
			{
				onMessage(item.user);
			}
		}
		
		/// <summary>
		/// Swaps the buttons and clears isEnableToCall on the shared user before invoking the
		/// callback, so the row changes locally whatever the request's outcome.
		/// </summary>
		public void OnCallComeback()
		{
			messageButton.SetActive(true);
			comebackButton.SetActive(false);
			item.user.isEnableToCall = false;
			if(onCallComeback != null)
			{
				onCallComeback(item.user);
			}
		}
	}
}
