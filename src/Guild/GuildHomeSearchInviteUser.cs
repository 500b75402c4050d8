/*
 * Asks the master menu for invite candidates, either by a rank range typed into two fields or from
 * bookmarked users, and returns to that menu on cancel.
 */
using UnityEngine;

namespace Guild 
{
	public class GuildHomeSearchInviteUser : MonoBehaviour
	{
		//----------------------------------------
		//	PROPERTY
		//----------------------------------------
		[SerializeField]
		private UIInputEx rankMin;

		[SerializeField]
		private UIInputEx rankMax;

		private GuildHomeMasterMenu parent;

		public void Show( GuildHomeMasterMenu masterMenu )
		{
			parent = masterMenu;

			gameObject.SetActive( true );

			// Each Show resets the range to 1 through 200.
			rankMin.value = "1";
			rankMax.value = "200";
		}

		//----------------------------------------
		//	PUBLIC
		//----------------------------------------
		public void OnClickSearch()
		{
			int min = 0;
			int max = 0;

			bool ret;
			ret = int.TryParse(rankMin.value, out min);
			// A non-numeric field ends the search without any message.
			if (!ret) return;

			ret = int.TryParse(rankMax.value, out max);
			if (!ret) return;

			// Reversed bounds are swapped, so entering 150 and 20 searches 20 to 150.
			if (min > max) {
				int temp = min;
				min = max;
				max = temp;
			}

			parent.OnRequestInviteUser(GuildHomeMasterMenu.InviteUserType.RANGE, min, max);
		}

		// ユーザー画面（お気に入り呼び出し）
		public void OnClickBookmark()
		{
			parent.OnRequestInviteUser(GuildHomeMasterMenu.InviteUserType.BOOKMARK);
		}

		public void OnClickCancel()
		{
			gameObject.SetActive( false );
			parent.gameObject.SetActive( true );
		}
	}
}
