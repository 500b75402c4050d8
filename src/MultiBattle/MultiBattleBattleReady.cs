/*
 * Runs the lobby of a multi-battle room: it joins or reloads the room, loads member icons and an
 * entry sound, then shows the members, the heading, chat and the ready button. Entry, status,
 * ready, matching and party-change replies all go to OnReceiveStatus, which stores roomStatus and
 * returnCode and, on success, calls Reload to queue the assets again. OnLoadAsset then leads to
 * OnActive, which redraws the lobby and sets checkTime so that Update polls the room status. Each
 * request clears checkTime first, so polling pauses while a reply is pending. Leaving goes to mode
 * select or room search, depending on ownership.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MultiBattle;

namespace MultiBattle
{
	public class MultiBattleBattleReady : MultiBattlePanel
	{
		/// <summary>
		/// This is a lower bound in seconds: IsReady raises any smaller battleData.interval to it,
		/// so an interval of 3 becomes 5.
		/// </summary>
		static float CHECKTIMEPERIOD = 5f;	// ステータス照会間隔

		/// <summary>
		/// Used both as the bundle path suffix after se/ and as the object name inside that bundle,
		/// so the two must refer to the same id.
		/// </summary>
		static int ENTERSEID = 102;

		[SerializeField] List<MultiBattleMember>	members 		= new List<MultiBattleMember>();	//メンバーデータ
		[SerializeField] AssetBundleLoader			loader;
		[SerializeField] UILabel areaNameLabel = null;
		[SerializeField] UISprite areaLevelSprite = null;
		[SerializeField] UILabel roomCommentLabel = null;
		[SerializeField] Commons.LongTap readyButton = null;
		[SerializeField] UIPopup confirmPopup = null;

		float checkInterval = CHECKTIMEPERIOD;	// ステータス照会間隔
		/// <summary>
		/// Absolute Time.time at which the next poll fires. Zero pauses polling, so every request
		/// clears it, and OnActive or the invite response re-arms it.
		/// </summary>
		float checkTime;	
		CharacterIconAsset iconAsset;
		/// <summary>
		/// Result code of the last server reply; OnCloseAlert and OnActive branch on it after the
		/// alert closes or the load finishes.
		/// </summary>
		RCODE returnCode;
		/// <summary>
		/// Set when IsReady received a room id through fparam. OnActive clears it on its first run,
		/// and OnCloseAlert uses it to stay on this screen instead of leaving.
		/// </summary>
		bool isInvited;
		AudioClip enterSE;

		public override bool IsFooter() { return false; }
		/// <summary>
		/// Always returns false; the panel is shown later through OnLoadAsset rather than right
		/// away.
		/// </summary>
		public override bool IsReady()
		{
			enterSE = null;
			checkTime = 0f;
			checkInterval = battleData.interval;
			if(checkInterval < CHECKTIMEPERIOD) {
				checkInterval = CHECKTIMEPERIOD;
			}

			foreach(MultiBattleMember member in members) {
				member.disableSkills = battleData.disableSkills;
				member.Clear();
			}

			isInvited = false;
			//招待中か
			string invitedRoomId = fparam as string;
			if (!string.IsNullOrEmpty(invitedRoomId))
			{
				isInvited = true;
				roomType = ROOMTYPE.PRIVATE;
				roomOwner = OWNERSHIP.MEMBER;
				ProtocolService.DefaultService service = new ProtocolService.DefaultService();
				service.url = "multibattle/room/entry/";
				service.onRecieveResponse += OnReceiveStatus;
				service.request.param.Add("roomid", invitedRoomId);
				service.isLoading = false;
				ProtocolManager.Request(service);
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			}
			else
			{
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
				// Without an invite, the existing roomStatus is used directly to load assets.
				Reload();
			}
			return false;
		}

		void RequestStatus()
		{
			// Clearing checkTime means Update sends only one status request until OnActive sets
			// the timer again.
			checkTime = 0f;	
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "multibattle/room/status/";
			service.onRecieveResponse += OnReceiveStatus;
			service.request.param.Add("roomid", roomStatus.roomid.ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);
		}

		void RequestReady()
		{
			checkTime = 0f;
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "multibattle/ready/";
			service.onRecieveResponse += OnReceiveStatus;
			service.request.param.Add("roomid", roomStatus.roomid.ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
		void RequestMatching()
		{
			//出撃チケットをコスト分持っているか確認
			if(battleLevel != null)
			{
				checkTime = 0f;	
				// FindTicket picks the matching ticket from battleData.tickets; a missing ticket
				// is shown as a count of zero against the cost battleLevel.ticket.
				TicketData ticket = battleLevel.FindTicket(battleData.tickets);
				MultiBattlePopup.ShowConfirm(ticket, ticket == null ? 0 : ticket.num, battleLevel.ticket, 1f, OnCloseConfirm);		
			}
		}
		/// <summary>
		/// Sends the matching request after the ticket confirmation closes; polling stays paused
		/// from RequestMatching until the reply is handled.
		/// </summary>
		void OnCloseConfirm(object obj)
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "multibattle/matching/";
			service.onRecieveResponse += OnReceiveStatus;
			service.request.param.Add("roomid", roomStatus.roomid.ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		

		//===================================================================================

		void Update()
		{
			// A checkTime of zero means polling is paused; otherwise this fires once the absolute
			// time passes it, and RequestStatus zeroes it so the request is not repeated every
			// frame.
			if(checkTime > 0f && Time.time > checkTime)
			{
				RequestStatus();
			}
		}
		
		public void OnReceiveStatus(ProtocolService.ProtocolServiceBase service)
		{
			RoomInfo info = new RoomInfo(service.responseObject.param);
			returnCode = info.rcode;
			// roomStatus is replaced even when the code is an error.
			roomStatus = info.status;
			if(returnCode == RCODE.SUCCESS)
			{
				Reload();
			}
			else
			{
				MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
				MultiBattlePopup.ShowAlert(info.err_info, OnCloseAlert);
			}
		}
		/// <summary>
		/// After an error alert, REJECT reloads the returned status. An invited join redraws
		/// instead of leaving, and OnActive then sends the player home for that code. Every other
		/// case leaves the room.
		/// </summary>
		void OnCloseAlert(object o)
		{
			if (returnCode == RCODE.REJECT)
			{
				Reload();
			}
			else if (isInvited) { 
				//招待画面から開始された場合は部屋検索に遷移しない
				OnLoadAsset();
			}
			else
			{
				LeaveRequest();
			}
		}

		void Reload()
		{
			// Clearing the loader means each reload queues only the current members' icons; the
			// icon helper is kept across reloads until OnInActive drops it.
			loader.Clear();
			if (iconAsset == null) 
			{
				iconAsset = new CharacterIconAsset(loader);
			}
			foreach(MemberData member in roomStatus.members)
			{
				if(member == null) {
					continue;
				}
				// Null member slots and zero master ids are skipped, so nothing is queued for
				// them.
				if(member.favorite.mid != 0) {
					iconAsset.AddLoadMasterId(member.favorite.mid);
				}
				foreach(CharaData c in member.chars) {
					if(c.mid != 0) {
						iconAsset.AddLoadMasterId(c.mid);
					}
				}
			}

			loader.Add("se/" + ENTERSEID);
			loader.Load();
		}
		public override void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			// If the panel is already visible, this is a refresh after a reply, so OnActive
			// redraws it directly; otherwise control passes to OnShowReady for the first display.
			if (this.gameObject.activeSelf)
			{
				OnActive();
			}
			else { 
				OnShowReady();
			}
		}
		public override void OnActive()
		{
			if(isInvited)
			{
				isInvited = false;
				// For an invited join, any result other than SUCCESS or REJECT ends here with a
				// return to the home content.
				if(returnCode != RCODE.SUCCESS && returnCode != RCODE.REJECT) {
					SetContent(CONTENT.HOME);
					return;
				}
			}

			if(enterSE == null) {
				enterSE = loader.LoadObject("se/" + ENTERSEID, ENTERSEID.ToString()) as AudioClip;
			}

			//戦場情報見出し
			this.areaNameLabel.text = roomStatus.areaName;
			// Level 3 gives multi_imgtxt_03; the sprite is resized only when its name changes.
			string levelSprite = string.Format("multi_imgtxt_{0:00}", roomStatus.level);
			if (this.areaLevelSprite.spriteName != levelSprite) 
			{
				this.areaLevelSprite.spriteName = levelSprite;
				this.areaLevelSprite.MakePixelPerfect();
			}
			//コメント
			this.roomCommentLabel.text = roomStatus.name;

			//オーナーの場合はロビー待機中の状態で戻してから
			if(roomStatus.roomsts == WAITSTATUS.START) {
				// START is turned back into STARTWAIT so that the check below shows the
				// battle-wait content.
				roomStatus.roomsts = WAITSTATUS.STARTWAIT;
			}
			//戦闘中の場合はそちらを表示
			if(roomStatus.roomsts == WAITSTATUS.STARTWAIT) {
				// Returns before checkTime is set, so polling stays stopped while the screen waits
				// for battle.
				base.SetContent(CONTENT.BATTLEWAIT);
				return;
			}
			

			//以降ロビー待機中のみ
			//ステータスチェック再開
			checkTime = Time.time+checkInterval;

			//メンバー数を数える
			int count = 0;
			// Only non-null members with isEnable are counted. Play is allowed with two or more,
			// for example two entries out of four slots.
			foreach(MemberData member in roomStatus.members) 
			{
				if(member != null && member.isEnable) {
					count ++;
				}
			}

			//メンバー表示
			bool isEnablePlay = count >= 2;
			for(int i = 0 ; i < members.Count ; i ++)
			{
				MultiBattleMember member = members[i];
				member.asset = iconAsset;
				member.isEnablePlay = isEnablePlay;
				member.isOwner = roomOwner == OWNERSHIP.OWNER;
				member.roomType = roomType;
				member.myUID = DataManager.instance.playerData.uid;
				member.onChangeState = OnChangeState;
				member.onClickChangeButton = OnClickChange;
				member.onClickInviteButton = OnClickInviteFriend;

				// Slot i shows roomStatus.members[i]; slots past the end of that list get null
				// data.
				if(i < roomStatus.members.Count) {
					member.data = roomStatus.members[i];
				} else {
					member.data = null;
				}
			}
			
			//チャットUI
			if (chatUI != null) {
				// An existing chat UI only receives the new status; otherwise the parent builds
				// one from this status.
				chatUI.UpdateRoomStatus(roomStatus);
			}else
			{
				parent.InstantiateChatInterface(roomStatus);
			}
			SetChatUIActive(true);

			UpdateButtons();
		}
		void OnChangeState(MultiBattleMember member)
		{
			UpdateButtons();
		}
		void OnClickChange(MultiBattleMember member)
		{
			MultiBattlePopup.ShowParty(OnCloseSelectParty);
		}
		void OnClickInviteFriend(MultiBattleMember member)
		{
			MultiBattlePopup.ShowFriend(OnCloseInviteFriend);
		}
		void OnCloseInviteFriend(object o)
		{
			// An empty result means no friend was picked, and polling keeps running because
			// checkTime was not cleared.
			string friendId = o.ToString();
			if (!string.IsNullOrEmpty(friendId))
			{
				checkTime = 0f;
				ProtocolService.DefaultService service = new ProtocolService.DefaultService();
				service.url = "multibattle/invite/execute/";
				service.onRecieveResponse += OnReceiveInviteResponse;
				service.request.param.Add("target", friendId);
				service.isLoading = false;
				ProtocolManager.Request(service);
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			}
		}
		/// <summary>
		/// Handles only the invite result and does not reload the room. Success resumes polling at
		/// once; failure resumes it when the alert closes.
		/// </summary>
		public void OnReceiveInviteResponse(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			RoomInfo info = new RoomInfo(service.responseObject.param);
			returnCode = info.rcode;

			if(returnCode != RCODE.SUCCESS) { 
				MultiBattlePopup.ShowAlert(info.err_info, OnCloseInviteAlert);
			} else {
				checkTime = Time.time + checkInterval;
			}
		}
		void OnCloseInviteAlert(object o)
		{
			checkTime = Time.time + checkInterval;
		}
		void OnCloseSelectParty(object o)
		{
			// The popup returns a party number. Zero or less counts as a cancel and leaves polling
			// untouched.
			int pno = int.Parse(o.ToString());
			if(pno > 0)
			{
				checkTime = 0f;
				ProtocolService.DefaultService service = new ProtocolService.DefaultService();
				service.url = "multibattle/party/change/";
				service.onRecieveResponse += OnReceiveStatus;
				service.request.param.Add("pid", pno.ToString());
				service.isLoading = false;
				ProtocolManager.Request(service);
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			}
		}
		/// <summary>
		/// For the owner, ready is enabled only if every slot is ready or belongs to the player.
		/// For a member, the ready button and the slot buttons stay enabled until the player's own
		/// entry reports ready, and they also stay enabled if the player's uid is not found.
		/// </summary>
		void UpdateButtons()
		{
			//ボタン連動
			if(roomOwner == OWNERSHIP.OWNER)
			{
				//準備完了ボタン有効条件
				bool isEnable = true;
				foreach(MultiBattleMember member in members)
				{
					if(!member.isReady && !member.isMyData) {
						isEnable = false;
						break;
					}
				}
				readyButton.isEnabled = isEnable;
			}
			else {
				bool isMaster = true;
				string uid = DataManager.instance.playerData.uid;
				foreach(MemberData member in roomStatus.members) {
					if(member != null) {
						if(member.uid == uid) {
							isMaster = !member.ready;
						}
					}
				}
				
				readyButton.isEnabled = isMaster;
				foreach(MultiBattleMember member in members)
				{
					member.enableButtons = isMaster;
				}
			}
		}
		/// <summary>
		/// Dispatches on the pressed object's name. For the owner, ready starts matching after a
		/// ticket check and return asks for confirmation first; a member readies or leaves at once.
		/// </summary>
		public void OnPressButton(GameObject go)
		{
			switch(go.name)
			{
				case "ready":
					if(roomOwner == OWNERSHIP.OWNER) {
						RequestMatching();
					} else {
						RequestReady();
					}
					break;
				case "return":
					if(roomOwner == OWNERSHIP.OWNER) {
						confirmPopup.Show(OnCloseConfirmPopup);
					} else {
						LeaveRequest();
					}
					break;
			}
		}
		void OnCloseConfirmPopup(object obj)
		{
			// Only a yes answer leaves; any other answer keeps the room open.
			if(obj.ToString() == "yes") {
				LeaveRequest();
			}
		}
		void LeaveRequest()
		{
			checkTime = 0f;
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "multibattle/room/leave/";
			service.onRecieveResponse += OnReceiveLeave;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
		public void OnReceiveLeave(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			// The reply content is not inspected: owners go back to mode select and members go to
			// room search.
			if(roomOwner == OWNERSHIP.OWNER) {
				SetContent(CONTENT.MODESELECT);
			} else {
				SetContent(CONTENT.ROOMFIND);
			}
		}

		/// <summary>
		/// Dropping iconAsset makes the next Reload build a new helper for the cleared loader.
		/// </summary>
		public override void OnInActive()
		{
			enterSE = null;
			iconAsset = null;
		}
	}
}
