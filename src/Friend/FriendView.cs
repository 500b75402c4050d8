/*
 * Base for the friend tab views. OnValueChange shows or hides the view from a tab toggle.
 * OnClickSortButton opens the parent's sort popup with the current order and sort, and the popup's
 * callback stores the choice and calls SortExecute. Subclasses override SortExecute to sort and
 * redisplay. SortFriends refills the shared sortedList and updates the sort button label.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Friend.FriendData;
using Commons;

namespace Friend
{
	public class FriendView : MonoBehaviour
	{
		[SerializeField]
		internal Friend                  parent;
		[SerializeField]
		private UILabel sortButtonLabel;
		internal FriendSortPopup.SORT_TYPE sort = FriendSortPopup.SORT_TYPE.LAST_LOGIN;
		internal SortOrderButton.ORDER     order;
		/// <summary>
		/// This readonly list is cleared and refilled in place by SortFriends, so holders of the
		/// reference see the new order.
		/// </summary>
		internal readonly List<FriendUser> sortedList = new List<FriendUser>();
		/// <summary>
		/// Set by subclasses in Show and passed to the sort popup so the RECORD_DATE option can be
		/// hidden.
		/// </summary>
		protected bool isNotYetFriend = false;
		
		
		internal virtual void Show()
		{
			NGUITools.SetActive(gameObject, true);
		}
		
		internal virtual void Hide()
		{
			NGUITools.SetActive(gameObject, false);
		}
		
		internal void OnValueChange(UIToggle toggle)
		{
			if(toggle.value)
			{
				Show();
			}
			else
			{
				Hide();
			}
		}
		
		protected void SortFriends(IEnumerable<FriendUser> data)
		{
			// The label suffix follows order: ACC picks the ascending text, and any other value
			// picks the descending text.
			string descOrder = Localization.Get(order == SortOrderButton.ORDER.ACC ? "FRND_SORT_ASC_ORDER" : "FRND_SORT_DESC_ORDER");
			sortedList.Clear();
			
			switch(sort)
			{
				case FriendSortPopup.SORT_TYPE.RECORD_DATE:
				if(order == SortOrderButton.ORDER.ACC)
				{
					// In every branch, ties on the key are broken by uid ascending, so equal keys
					// keep a stable order across sorts.
					sortedList.AddRange(data.OrderBy(u => u.recorded).ThenBy(u => u.uid));
				}
				else
				{
					sortedList.AddRange(data.OrderByDescending(u => u.recorded).ThenBy(u => u.uid));
				}
				if (sortButtonLabel != null)
                {
                    sortButtonLabel.text = Localization.Get("FRND_SORT_RECORD_DATE") + descOrder;
                }
				break;
				
				case FriendSortPopup.SORT_TYPE.USER_RANK:
				if(order == SortOrderButton.ORDER.ACC)
				{
					sortedList.AddRange(data.OrderBy(u => u.level).ThenBy(u => u.uid));
				}
				else
				{
					sortedList.AddRange(data.OrderByDescending(u => u.level).ThenBy(u => u.uid));
				}
				if (sortButtonLabel != null)
                {
                    sortButtonLabel.text = Localization.Get("FRND_SORT_RANK") + descOrder;
                }
				break;
				
				case FriendSortPopup.SORT_TYPE.LAST_LOGIN:
				if(order == SortOrderButton.ORDER.ACC)
				{
					// Unlike the other cases, ACC orders lastPlay descending here, and any other
					// order sorts it ascending.
					sortedList.AddRange(data.OrderByDescending(u => u.lastPlay).ThenBy(u => u.uid));
				}
				else
				{
					sortedList.AddRange(data.OrderBy(u => u.lastPlay).ThenBy(u => u.uid));
				}
				if (sortButtonLabel != null)
                {
                    sortButtonLabel.text = Localization.Get("FRND_SORT_LAST_LOGIN") + descOrder;
                }
				break;
				
				case FriendSortPopup.SORT_TYPE.USER_CREATED:
				if(order == SortOrderButton.ORDER.ACC)
				{
					sortedList.AddRange(data.OrderBy(u => u.created).ThenBy(u => u.uid));
				}
				else
				{
					sortedList.AddRange(data.OrderByDescending(u => u.created).ThenBy(u => u.uid));
				}
				if (sortButtonLabel != null)
                {
                    sortButtonLabel.text = Localization.Get("FRND_SORT_USER_CREATED") + descOrder;
                }
				break;
			}
 		}
		
		public void OnClickSortButton()
		{
			parent.sortPopup.Init(order, sort, isNotYetFriend, (newOrder, newSort) =>
			{
				// The new values are stored before SortExecute so the subclass sorts with them.
				order = newOrder;
				sort = newSort;
				SortExecute();
			});
		}
		
		protected virtual void SortExecute()
		{
		}
	}
}
