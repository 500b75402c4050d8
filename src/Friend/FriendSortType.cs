/*
 * One option in the sort popup: it checks its toggle when its type is the active sort, and it
 * hides itself when it is RECORD_DATE and the view lists non-friends.
 */
using UnityEngine;

namespace Friend
{
	internal class FriendSortType : MonoBehaviour
	{
		[SerializeField]
		internal FriendSortPopup.SORT_TYPE type;
		[SerializeField]
		private UIToggle toggle;
		
		internal void Set(FriendSortPopup.SORT_TYPE type, bool isNotYetFriend)
		{
			if(toggle)
			{
				toggle.Set(type == this.type, true);
			}
			gameObject.SetActive(!(this.type == FriendSortPopup.SORT_TYPE.RECORD_DATE && isNotYetFriend));
		}
	}
}
