/*
 * Shows a scrollable, sortable list of guild members or other users in one of seven list modes,
 * and sends row taps on to the profile, message-room, comeback-call or role-confirmation screens.
 * Init sets the caption and count for the mode and loads the remembered sort from PlayerPrefs. It
 * then maps that sort into sortOrderStatus and builds the rows through UpdateMemberList.
 * originalList holds the same list object as the caller's GuildHomeData, and the position, removal
 * and bookmark setters edit it in place. sortedList is rebuilt from it on every refresh and feeds
 * OnInitializeItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GuildData;
using Commons;

namespace Guild
{
	public class GuildHomeMemberList : MonoBehaviour
	{
		/// <summary>
		/// Modes are kept in listType as ints and compared against casts of these members, so the
		/// numbering matters: JOIN_MEMBER is 0 and each later member counts up by one.
		/// </summary>
		public enum MemberListType
		{
			JOIN_MEMBER = 0,
			INVITE_MEMBER,
			APPLY_MEMBER,
			BOOKMARK_USER,		// ブックマークユーザー
			RANDOM_USER,
			SUBMASTER,
			MASTER,
		}

		/// <summary>
		/// Internal sort state read by UpdateMemberList: which key to order by and whether
		/// ascending; init restores NONE and ascending, under which rows keep originalList order.
		/// </summary>
		private class SortOrderStatus
		{
			public bool isAsc;	// 昇順かどうか
			public GuildData.GuildMemberSortType SortType;

			public void init()
			{
				isAsc = true;
				SortType = GuildData.GuildMemberSortType.NONE;
			}
		}


		[SerializeField] private UILabel memberCaption;		// ギルドメンバー or ユーザーリスト
		[SerializeField] private UILabel guildName;
		[SerializeField] private UIScrollView scrollView;
		[SerializeField] private GameObject guildMemberListItem;
		[SerializeField] private UILabel memberNumLabel;		// メンバー or 招待人数
		[SerializeField] private UILabel memberNum;			// メンバー数
		[SerializeField] private UILabel labelSortBtn;			// ソートボタンに表示しているソート名
		[SerializeField] private GuildHomeDesignateSubMaster designateSubMasterConfirm;	// 副ギルドマスター任命確認ダイアログ
		[SerializeField] private GuildHomeInviteConfirm inviteConfirm;			// ギルドに招待確認ダイアログ
		[SerializeField] private GuildHomeApprovalConfirm approvalConfirm;		// ギルドに参加申請承認確認ダイアログ
		[SerializeField] private GuildHomeDelegateMaster delegateMasterConfirm;	// ギルドマスター委譲確認ダイアログ
		[SerializeField] private NoticeNumPrefab topApplyNoticeNumPrefab = null;	// 「申請ユーザーを見る」の通知数更新用
		[SerializeField] private NoticeNumPrefab menuApplyNoticeNumPrefab = null;	// 「ギルドメニューを見る」の通知数更新用
		[SerializeField] private NoticeNumPrefab mmenuApplyNoticeNumPrefab = null;	// 「ギルドマスターメニューを見る」の通知数更新用

		/// <summary>
		/// Set by Init; OnInitializeItem and the dialog openers read iconAsset from it, so Init
		/// must run before any row or dialog is built.
		/// </summary>
		private BonusData.Loaders loaders = null;

		/// <summary>
		/// After Init this is the same list object as GuildHomeData.guildMembers, so edits made
		/// here show up in that data and the other way round.
		/// </summary>
		private List<GuildMember> originalList = new List<GuildMember>();
		private GuildHomeData homeData = null;
		private List<GuildMember> sortedList = new List<GuildMember>();
		private int listType = (int)MemberListType.JOIN_MEMBER;
		/// <summary>
		/// Sort choice in SortMenu terms: created by InitSortParam, shown on the sort button,
		/// passed to every row and handed to the sort menu as its starting state.
		/// </summary>
		private SortMenu.Result sortStatus = null;
		private SortOrderStatus sortOrderStatus = new SortOrderStatus();


		/// <summary>
		/// PlayerPrefs keys are scoped by the enclosing SceneRoot's scene id, so each scene hosting
		/// this list remembers its own sort; the lookup runs on every access and needs a SceneRoot
		/// above this object.
		/// </summary>
		private string sortKey { get { return this.GetComponentInParent<SceneRoot>().sceneId.ToString() + ":MemberSort"; } }
		private string orderKey { get { return this.GetComponentInParent<SceneRoot>().sceneId.ToString() + ":MemberOrder"; } }
		/// <summary>
		/// Empty when no player data is loaded; OnInitializeItem compares each row's uid with this
		/// to tell the player's own row apart.
		/// </summary>
		private string myuserID { get { return MonoSingleton<DataManager>.instance.playerData == null ? string.Empty : MonoSingleton<DataManager>.instance.playerData.uid; } }


		// もちまわり実装の都合で一番最初は各ボタンでのInitを使ってください
		public void Init(BonusData.Loaders loaders, GuildData.GuildHomeData data, int type)
		{
			// Must run first so sortStatus exists before the INVITE and APPLY cases below
			// overwrite its guildType.
			InitSortParam();
			// Resets to NONE; the remembered sort is applied after the switch below, so the rows
			// follow the label.
			sortOrderStatus.init();
			listType = type;

			// タイトルやメンバー人数表示更新
			switch ((MemberListType)listType)
			{
			case MemberListType.JOIN_MEMBER:
				memberCaption.text = Localization.Get("CMN_GUILD_MEMBER");
				memberNumLabel.text = Localization.Get("CMN_MEMBER");
				memberNum.text = string.Format("{0}/{1}", data.guildMembers.Count(), data.GetMemberMax());
				labelSortBtn.text = Localization.Get("GLD_JOIN_DATE_ASCENDING");
				break;
			case MemberListType.INVITE_MEMBER:
				memberCaption.text = Localization.Get("CMN_USER_LIST");
				memberNumLabel.text = Localization.Get("GLD_INVITE_COUNT");
				memberNum.text = data.guildMembers.Count().ToString();
				sortStatus.guildType = SortMenu.GUILD_TYPE.LAST_LOGIN;
				sortOrderStatus.SortType = global::GuildData.GuildMemberSortType.LAST_LOGIN;
				labelSortBtn.text = Localization.Get("GLD_LOGIN_DATE_ASCENDING");
				break;
			case MemberListType.APPLY_MEMBER:
				memberCaption.text = Localization.Get("GLD_JOIN_APPLY_USER");
				memberNumLabel.text = Localization.Get("GLD_APPLY_COUNT");
				memberNum.text = data.guildMembers.Count().ToString();
				sortStatus.guildType = SortMenu.GUILD_TYPE.LAST_LOGIN;
				sortOrderStatus.SortType = global::GuildData.GuildMemberSortType.LAST_LOGIN;
				labelSortBtn.text = Localization.Get("GLD_LOGIN_DATE_ASCENDING");
				// Stores the loaded applicant count in the guild data, where GuildHomeMenu reads
				// it back through GetApplyCount for its badge.
				data.SetApplyCount(data.guildMembers.Count());
				break;
			case MemberListType.BOOKMARK_USER:
				memberCaption.text = Localization.Get("CMN_USER_LIST");
				memberNumLabel.text = string.Empty;
				memberNum.text = string.Empty;
				break;
			case MemberListType.RANDOM_USER:
				memberCaption.text = Localization.Get("GLD_FIND_RESULT");
				memberNumLabel.text = string.Empty;
				memberNum.text = string.Empty;
				break;
			case MemberListType.SUBMASTER:
				memberCaption.text = Localization.Get("CMN_GUILD_MEMBER");
				memberNumLabel.text = Localization.Get("CMN_MEMBER");
				memberNum.text = string.Format("{0}/{1}", data.guildMembers.Count(), data.GetMemberMax());
				labelSortBtn.text = Localization.Get("GLD_JOIN_DATE_ASCENDING");
				break;
			case MemberListType.MASTER:
				memberCaption.text = Localization.Get("CMN_GUILD_MEMBER");
				memberNumLabel.text = Localization.Get("CMN_MEMBER");
				memberNum.text = string.Format("{0}/{1}", data.guildMembers.Count(), data.GetMemberMax());
				labelSortBtn.text = Localization.Get("GLD_JOIN_DATE_ASCENDING");
				break;
			default:
				memberCaption.text = Localization.Get("CMN_GUILD_MEMBER");
				memberNumLabel.text = Localization.Get("CMN_MEMBER");
				memberNum.text = string.Format("{0}/{1}", data.guildMembers.Count(), data.GetMemberMax());
				labelSortBtn.text = Localization.Get("GLD_JOIN_DATE_ASCENDING");
				break;
			}

			// 現在のソート状況を表示する
			labelSortBtn.text = SortMenu.Utility.getSortString(sortStatus);
			// Maps the possibly overridden sortStatus into sortOrderStatus; for INVITE and APPLY
			// this always yields LAST_LOGIN, while the saved order direction still applies.
			ApplySortStatus(sortStatus);

			this.loaders = loaders;
			// The reference is kept, not copied, so later edits here change data.guildMembers too.
			this.originalList = data.guildMembers;

			homeData = data;
			this.gameObject.SetActive(true);
			UpdateMemberList();

			this.guildName.text = data.guildName;
		}

		/// <summary>
		/// Creates sortStatus on first use and reloads both fields from PlayerPrefs on every call,
		/// with 1 when nothing was saved; stored ints are cast straight to the SortMenu enums, and
		/// ApplySortStatus turns an unknown guildType into NONE.
		/// </summary>
		public void InitSortParam()
		{
			if (sortStatus == null)
				sortStatus = new SortMenu.Result(SortMenu.MODE.GUILD);

			// ソートの初期設定はプレイヤー保存値から取る
			sortStatus.guildType = (SortMenu.GUILD_TYPE)PlayerPrefs.GetInt(sortKey, 1);
			sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderKey, 1);
		}

		/// <summary>
		/// Maps SortMenu's four guild sort types onto GuildMemberSortType, and anything else
		/// becomes NONE; only DESC gives descending, so every other orderType sorts ascending.
		/// </summary>
		private void ApplySortStatus(SortMenu.Result result)
		{
			switch (result.guildType)
			{
			case SortMenu.GUILD_TYPE.JOIN_DATE:
				sortOrderStatus.SortType = GuildMemberSortType.JOINED_DATE;
				break;
			case SortMenu.GUILD_TYPE.LAST_LOGIN:
				sortOrderStatus.SortType = GuildMemberSortType.LAST_LOGIN;
				break;
			case SortMenu.GUILD_TYPE.USER_RANK:
				sortOrderStatus.SortType = GuildMemberSortType.USER_RANK;
				break;
			case SortMenu.GUILD_TYPE.USER_POWER:
				sortOrderStatus.SortType = GuildMemberSortType.USER_POWER;
				break;
			default:
				sortOrderStatus.SortType = GuildMemberSortType.NONE;
				break;
			}
			sortOrderStatus.isAsc = result.orderType != SortMenu.ORDER_TYPE.DESC;
		}

		/// <summary>
		/// Writes both values as ints under the same scene-scoped keys InitSortParam reads; does
		/// nothing before sortStatus exists.
		/// </summary>
		public void SaveSortParam()
		{
			if (sortStatus != null)
			{
				PlayerPrefs.SetInt(sortKey, (int)sortStatus.guildType);
				PlayerPrefs.SetInt(orderKey, (int)sortStatus.orderType);
			}
		}

		// 単純更新(今まで入れてきたリストにユーザーが残っていれば更新されてるはず）
		public void UpdateMemberList()
		{
			// Builds a lazy query over originalList; nothing is enumerated until ToList below, so
			// the filter and sort see the list as it is at that moment.
			IEnumerable<GuildMember> list = originalList.Select(member => member);
			switch ((MemberListType)listType)
			{
			case MemberListType.MASTER:
			case MemberListType.SUBMASTER:
				// Role-assignment lists leave out members whose IsMaster returns true.
				list = list.Where(member => member.IsMaster() == false);
				break;
			}

			// OrderBy and OrderByDescending are stable, so equal keys keep originalList order, and
			// NONE or an unlisted type skips sorting; example: ranks 5, 3, 5 become 3, 5, 5
			// ascending or 5, 5, 3 descending, with the two 5s in their original order.
			switch (sortOrderStatus.SortType)
			{
			case global::GuildData.GuildMemberSortType.USER_RANK:
				list = sortOrderStatus.isAsc ? list.OrderBy(m => m.rank) : list.OrderByDescending(m => m.rank);
				break;
			case global::GuildData.GuildMemberSortType.JOINED_DATE:
				list = sortOrderStatus.isAsc ? list.OrderBy(m => m.joinDate) : list.OrderByDescending(m => m.joinDate);
				break;
			case global::GuildData.GuildMemberSortType.LAST_LOGIN:
				list = sortOrderStatus.isAsc ? list.OrderBy(m => m.lastLoginDate) : list.OrderByDescending(m => m.lastLoginDate);
				break;
			case global::GuildData.GuildMemberSortType.GVG_WIN_COUNT:
				list = sortOrderStatus.isAsc ? list.OrderBy(m => m.gvgWinCount) : list.OrderByDescending(m => m.gvgWinCount);
				break;
			case global::GuildData.GuildMemberSortType.GVG_SCORE:
				list = sortOrderStatus.isAsc ? list.OrderBy(m => m.gvgScore) : list.OrderByDescending(m => m.gvgScore);
				break;
			case global::GuildData.GuildMemberSortType.GRAN_DONATIONS:
				list = sortOrderStatus.isAsc ? list.OrderBy(m => m.gran) : list.OrderByDescending(m => m.gran);
				break;
			case global::GuildData.GuildMemberSortType.USER_POWER:
				list = sortOrderStatus.isAsc ? list.OrderBy(m => m.bpt) : list.OrderByDescending(m => m.bpt);
				break;
			}

			this.gameObject.SetActive(true);
			// Materialized so OnInitializeItem can index rows by realIndex; these indices hold
			// only until the next refresh rebuilds the list.
			sortedList = list.ToList();

			ScrollViewUtility.SetScrollView(scrollView, guildMemberListItem, sortedList, OnInitializeItem, 8);
		}

		/// <summary>
		/// Called by the scroll helper for each row object, with realIndex indexing sortedList; the
		/// last Init argument is false only on the player's own row. onSelect depends on the mode
		/// and is not assigned here for INVITE_MEMBER or BOOKMARK_USER, while the message-mark and
		/// comeback handlers are set in every mode.
		/// </summary>
		private void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
		{
			var item = obj.GetComponent<GuildMemberListItem>();

			item.Init(loaders.iconAsset, sortedList[realIndex], sortStatus.guildType, sortedList[realIndex].uid != myuserID);
			switch ((MemberListType)listType)
			{
			case MemberListType.JOIN_MEMBER:
			case MemberListType.APPLY_MEMBER:
			case MemberListType.RANDOM_USER:
				item.onSelect = this.CharacterProfile;
				break;
			case MemberListType.SUBMASTER:
				item.onSelect = DesignateSubMaster;
				break;
			case MemberListType.MASTER:
				item.onSelect = this.DelegateMaster;
				break;
			}
			item.onTapMessageMark = this.ShowMessageRoom;
			item.onTapComebackCallButton = this.OnCallComeback;
		}

		/// <summary>
		/// Linear search for the first member with that uid; returns null when none matches, and
		/// the dialog openers pass that null straight on.
		/// </summary>
		public GuildMember GetMemberData(string userId)
		{
			GuildMember tmp = null;
			foreach (var mem in originalList)
			{
				if (userId == mem.uid)
				{
					tmp = mem;
					break;
				}
			}
			return tmp;
		}

		/// <summary>
		/// Changes the first matching member's position, then re-filters, re-sorts and redraws even
		/// when no uid matched.
		/// </summary>
		public void SetMemberDataPosition(string userId, int pos)
		{
			foreach (var mem in originalList)
			{
				if (userId == mem.uid)
				{
					mem.position = pos;
					break;
				}
			}

			UpdateMemberList();
		}

		// ギルド除名用
		public void RemoveMemberData(string userId)
		{
			// Removes only the first matching member and redraws only when one was found.
			int tmp = -1;
			for (int i = 0; i < originalList.Count; i++)
			{
				if (userId == originalList[i].uid)
				{
					tmp = i;
					break;
				}
			}
			if (tmp >= 0)
			{
				originalList.Remove(originalList[tmp]);

				UpdateMemberList();
			}
		}

		// ブックマーク編集用
		public void SetMeberDataBookmark(string userId, int flag)
		{
			// Changes the flag in place without calling UpdateMemberList, so rows already drawn
			// keep their old bookmark state until the next refresh.
			foreach (var mem in originalList)
			{
				if (userId == mem.uid)
				{
					mem.bookmarkFlag = flag;
					break;
				}
			}
		}

		public void DesignateSubMaster(GuildMemberListItem data)
		{
			// Hides the list before showing the dialog, which receives this list and the current
			// SortType as an int.
			this.gameObject.SetActive(false);
			designateSubMasterConfirm.InitAndShow(this, loaders.iconAsset, GetMemberData(data.userId), (int)sortOrderStatus.SortType);
		}

		public void InviteUser(GuildMemberListItem data)
		{
			this.gameObject.SetActive(false);
			inviteConfirm.InitAndShow(this, loaders.iconAsset, GetMemberData(data.userId));
		}

		public void ApprovalConfirm(GuildMemberListItem data)
		{
			this.gameObject.SetActive(false);
			approvalConfirm.InitAndShow(this, loaders.iconAsset, GetMemberData(data.userId));
		}

		public void DelegateMaster(GuildMemberListItem data)
		{
			this.gameObject.SetActive(false);
			delegateMasterConfirm.InitAndShow(this, loaders.iconAsset, GetMemberData(data.userId), (int)sortOrderStatus.SortType);
		}

		public void CharacterProfile(GuildMemberListItem data)
		{
			// Taps without a user id are ignored.
			if (data != null && !string.IsNullOrEmpty(data.userId))
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, data.userId);
		}

		public void ShowMessageRoom(GuildMemberListItem item)
		{
			this.gameObject.SetActive(false);
			MessageRoomData.MessageRoomBootParam param = new MessageRoomData.MessageRoomBootParam();
			// The uid must be a decimal number that fits in a long, or long.Parse throws after the
			// list is already hidden.
			param.uid = long.Parse(item.data.uid);
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.MessageRoom, param);
		}

		public void OnCallComeback(GuildMemberListItem item)
		{
			// Sends the tapped user's id as target; if the response carries result, its text is
			// shown in an Alert scene, otherwise nothing is shown.
			var service = new ProtocolService.DefaultService();
			service.url = "friend/callcomeback/";
			service.request.param.Add("target", item.userId);
			service.onRecieveResponse += (response) =>
			{
				object value = null;
				if (response.responseObject.param.TryGetValue("result", out value))
				{
					Alert.cautionDesc = value.ToString();
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
				}
			};
			ProtocolManager.Request(service);
		}

		public void OnClickSortMenu()
		{
			// 招待,申請は何もしない
			if (listType == (int)MemberListType.APPLY_MEMBER || listType == (int)MemberListType.INVITE_MEMBER)
				return;

			// The menu opens on the current sortStatus and reports back through OnSelectedSort.
			var bootParam = new SortMenu.BootParam();
			bootParam.onSelected = OnSelectedSort;
			bootParam.initStatus = sortStatus;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, bootParam);
		}

		public void OnSelectedSort(SortMenu.Result result)
		{
			// A null result leaves the sort unchanged; the sort menu scene is closed either way.
			if (result != null)
			{
				// Order matters: sortOrderStatus must change before UpdateMemberList and
				// sortStatus before SaveSortParam, or the old choice would be drawn or saved.
				ApplySortStatus(result);

				// 前画面で使えるように
				this.sortStatus = result;

				SaveSortParam();

				UpdateMemberList();

				// 現在のソート状況を表示する
				labelSortBtn.text = SortMenu.Utility.getSortString(result);
			}

			// ソートメニュー画面終了
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
		}

		public void OnClickCancel()
		{
			// Only the applicant list refreshes badges and re-fetches members on close; every mode
			// hides the panel.
			if (listType == (int)MemberListType.APPLY_MEMBER)
			{
				// All three badges take the applicant count still in originalList, which shrinks
				// as RemoveMemberData runs.
				topApplyNoticeNumPrefab.Init(originalList.Count);
				menuApplyNoticeNumPrefab.Init(originalList.Count);
				mmenuApplyNoticeNumPrefab.Init(originalList.Count);

				ProtocolService.DefaultService service = new ProtocolService.DefaultService();
				service.url = "guild/member/";
				// The response is loaded back into homeData through SetGuildMemberInfo, so the
				// guild data holds fresh members after closing.
				service.request.param.Add("type", 0);
				service.onRecieveResponse += (response) =>
				{
					MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
					IDictionary<string, object> dic = response.responseObject.param;
					homeData.SetGuildMemberInfo(loaders, dic);
				};
				// With isLoading off, the overlay is shown by hand after queuing the request and
				// hidden in the response handler.
				service.isLoading = false;
				ProtocolManager.Request(service);
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			}

			this.gameObject.SetActive(false);
		}
	}
}
