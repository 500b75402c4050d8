/*
 * Wraps a FriendItem row for a sent friend request and hands its user to whoever set onCancel;
 * with no handler set, the tap does nothing.
 */
using UnityEngine;
using System;

namespace Friend
{
	class FriendAppItem : MonoBehaviour
	{
		[SerializeField]
		private FriendItem	item = null;

		internal Action<FriendData.FriendUser> onCancel = null;
		
		internal void Init(FriendSortPopup.SORT_TYPE sort, FriendData.FriendUser friendUser, CharacterIconAsset charIconAsset)
		{
			item.Init(sort, friendUser, charIconAsset);
		}
		
		internal void OnCancel()
		{
			if (onCancel != null)
			{
				onCancel(item.user);
			}
		}
	}
}
