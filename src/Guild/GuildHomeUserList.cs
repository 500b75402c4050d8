/*
 * Shows a scrolling list of guild members for several list types. Init sets the caption by type,
 * sorts the given members by lastLoginDate in descending order and sets up the scroll view. The
 * scroll view then calls OnInitializeItem to bind each reused row to the member at its real index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Guild 
{
	//======================================================================
	//		ギルド設定画面（ユーザーリスト）
	//======================================================================
	public class GuildHomeUserList : MonoBehaviour
	{
		public enum MemberListType
		{
			JOIN_MEMBER,	// 加入メンバーリスト
			INVITE_MEMBER,	// 勧誘リスト
			APPLY_MEMBER,	// 参加申請者リスト
			BOOKMARK_USER,	// お気に入りユーザー

			RANDOM_USER,	// ランダムユーザーリスト

			SUBMASTER,		// サブマスター
			MASTER,			// ギルドマスター
		}
		//----------------------------------------
		//	PROPERTY
		//----------------------------------------
		[SerializeField]
		private UILabel memberCaption;

		[SerializeField]
		private UIScrollView scrollView;

		[SerializeField]
		private GameObject guildMemberListItem;

		private BonusData.Loaders loaders;
		
		/// <summary>
		/// Taken from the int passed to Init by a plain cast, so that int must follow the
		/// MemberListType order.
		/// </summary>
		private MemberListType listType;	//リスト表示用設定
		
		// 内部で保持しているリスト
		private List<GuildData.GuildMember> originals = new List<GuildData.GuildMember>();
		// 表示用のリスト
		private List<GuildData.GuildMember> sortedDatas = new List<GuildData.GuildMember>();
		
		public void Init( BonusData.Loaders loaders, GuildData.GuildHomeData data, int type )
		{
			this.loaders = loaders;

			originals = data.guildMembers;
			this.listType = (MemberListType)type;
			switch( listType )
			{
			case MemberListType.APPLY_MEMBER:
				memberCaption.text = Localization.Get("GLD_JOIN_APPLY_USER");		// 「加入申請者一覧」
				break;

			case MemberListType.RANDOM_USER:
				memberCaption.text = Localization.Get("GLD_FIND_RESULT");	// 「検索結果」
				break;

			default:
				memberCaption.text = Localization.Get("CMN_USER_LIST");		// 「ユーザー一覧」
				break;
			}

			gameObject.SetActive( true );

			// Rows are bound from this sorted copy, so row 0 holds the largest lastLoginDate.
			sortedDatas = originals.OrderByDescending(m => m.lastLoginDate).ToList();

			Commons.ScrollViewUtility.SetScrollView<GuildData.GuildMember>(
				scrollView,
				guildMemberListItem,
				originals,
				OnInitializeItem,
				9
			);
		}
		
		private void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
		{
			var memberItem = obj.GetComponent<GuildMemberListItem>();
	        // realIndex is the position in the whole list; wrapIndex belongs to the reused row and
	        // is not needed here.
	        memberItem.Init(loaders.iconAsset, sortedDatas[realIndex], SortMenu.GUILD_TYPE.LAST_LOGIN);

			// Only applicant, bookmark and random-search rows get a handler that opens the user's
			// profile; other types leave onSelect untouched.
			switch( listType )
			{
			case MemberListType.APPLY_MEMBER:
			case MemberListType.BOOKMARK_USER:
			case MemberListType.RANDOM_USER:
				memberItem.onSelect = CharacterProfile;
				break;
			}
		}

		public void CharacterProfile(GuildMemberListItem data)
		{
			// A null row or a row without a user ID opens nothing.
			if (data != null && !string.IsNullOrEmpty(data.userId)) {
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, data.userId);
			}
		}

		public void OnClickCancel()
		{
			gameObject.SetActive( false );
		}
	}
}
