/*
 * Fills one friend row from a FriendUser: name, icon, title, level, a background chosen by rating
 * stage, and a status line whose content depends on the current sort. The row keeps the user so
 * the detail button can open that user's profile.
 */
using UnityEngine;
using System;

namespace Friend
{
	public class FriendItem : MonoBehaviour
	{
		[SerializeField]
		UISprite			bgSprite		= null;

		[SerializeField]
		private CharacterIconBase	icon			= null;

		[SerializeField]
		private UILabel				userName		= null;

		[SerializeField]
		private UILabel				rank			= null;
		
		[SerializeField]
		private UILabel				showStatusLabel	= null;

		[SerializeField]
		internal Commons.UserTitlePrefab title = null;

		internal FriendData.FriendUser user 		= null;

		internal virtual void Init(FriendSortPopup.SORT_TYPE sortType, FriendData.FriendUser user, CharacterIconAsset charIconAsset)
		{
			this.user = user;

			userName.text = user.name;
			icon.Init(user, charIconAsset, null);
			title.Init(TitleData.GetTitle(user.title1, user.title2));
			rank.text = user.level.ToString();

			// Only DIAMOND, MASTER and LEGEND have their own backgrounds; every other stage uses
			// the plain one.
			switch (user.stage)
			{
				case Definition.RateBattleStage.DIAMOND:
					bgSprite.spriteName = "user_data_bg3_diamond";
					break;

				case Definition.RateBattleStage.MASTER:
					bgSprite.spriteName = "user_data_bg3_master";
					break;

				case Definition.RateBattleStage.LEGEND:
					bgSprite.spriteName = "user_data_bg3_legend";
					break;

				default:
					bgSprite.spriteName = "user_data_bg3";
					break;
			}
			
			string sortString = string.Empty;
			string sortUserStatus = string.Empty;
			switch (sortType)
			{
			case FriendSortPopup.SORT_TYPE.RECORD_DATE:
				sortString = Localization.Get("FRND_SORT_RECORD_DATE");
				DateTime convertDate = UnixTime.FromUnixTime(user.recorded);
				sortUserStatus = convertDate.ToString(Localization.Get("FRND_TIME_FORMAT"));
				break;
				
			case FriendSortPopup.SORT_TYPE.USER_RANK:
			// USER_RANK shares the last-play text with LAST_LOGIN, so sorting by rank still shows
			// the time since last play.
			case FriendSortPopup.SORT_TYPE.LAST_LOGIN:
				sortString = Localization.Get("FRND_LAST_PLAY");
				// lastPlay is bucketed at 60 and 1440 with integer division: 45 shows 45 with the
				// FRND_LASTPLAY_MINITES text, 150 shows 2 with hours, and 3000 shows 2 with days.
				if (user.lastPlay < 60)
				{
					sortUserStatus = user.lastPlay.ToString() + Localization.Get("FRND_LASTPLAY_MINITES");
				}
				else if (user.lastPlay < 1440)
				{
					sortUserStatus = (user.lastPlay / 60).ToString() + Localization.Get("FRND_LASTPLAY_HOURS");
				}
				else
				{
					sortUserStatus = (user.lastPlay / 1440).ToString() + Localization.Get("FRND_LASTPLAY_DAYS");
				}
				break;
				
			case FriendSortPopup.SORT_TYPE.USER_CREATED:
				sortString = Localization.Get("FRND_SORT_USER_CREATED");
				DateTime convertForMat = UnixTime.FromUnixTime (user.created);
				sortUserStatus = convertForMat.ToString (Localization.Get ("FRND_TIME_FORMAT"));
				break;
			}
			
			// A sort type not handled above leaves both parts empty. The brackets are NGUI inline
			// markup that colours the caption and the value differently.
			showStatusLabel.text = string.Format("[c][7B5022]{0}[-] [472B1D]{1}[-][/c]", sortString, sortUserStatus);
		}

		public void OnDetail()
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, user.uid.ToString());
		}
	}
}
