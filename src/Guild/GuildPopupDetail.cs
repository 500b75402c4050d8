/*
 * Shows one guild's details, opened from a search list or a scout list entry, and sends the
 * player's actions on that guild to the server: add or remove it as a candidate, apply or cancel
 * an application, and accept or deny a scout. Each action first hides this popup, in some cases
 * asks through confirmDialog, then posts a request carrying gid and ctrl_flg. The matching
 * response handler rewires msgDialog's OK callback for the result, so OK reopens this popup,
 * returns to the list or restarts the parent scene. guildData is shared state set by Show and read
 * by every handler, and success responses flip its favoriteFlag or applyFlag locally so the button
 * labels update without fetching again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Guild
{
	public class GuildPopupDetail : GuildPopup 
	{
		private GuildEntry parent;
		private GuildPopupSearchList popupSearchList;

		[SerializeField]
		private UILabel guildName;
		[SerializeField]
		private UILabel guildLevel;
		[SerializeField]
		private UILabel avgRank;
		[SerializeField]
		private UILabel policy;
		[SerializeField]
		private UILabel masterName;
		[SerializeField]
		private UILabel memberCount;
		[SerializeField]
		private UILabel avgLevel;
		[SerializeField]
		private UILabel policyParam;
		[SerializeField]
		private UILabel policyBattle;
		[SerializeField]
		private UILabel policyTension;
		[SerializeField]
		private UILabel policyChat;
		[SerializeField]
		private UILabel apply;
		[SerializeField]
		private UILabel canditate;
		[SerializeField]
		private GameObject spriteEntry;
		[SerializeField]
		private GameObject spriteJoin;
		[SerializeField]
		private GameObject spriteDeny;
		[SerializeField]
		private GuildMessageDialog msgDialog;
		[SerializeField]
		private GuildConfirmDialog confirmDialog;

		GuildData.SearchList guildData;
		BonusData.Loaders loaders;

		public CharacterIconBase charIcon;
		/// <summary>
		/// Chosen by OnJoinGuild (1) or OnDenyGuild (0) just before OnApprovalGuild sends it as
		/// ctrl_flg; OnReceiveApprovalUser reads it again to pick the success message, so it must
		/// not change while a request is in flight.
		/// </summary>
		int approvalUserCtrlFlag = 0;

		public TweenPosition TweenPosition
		{
			get
			{
				return gameObject.GetComponent<TweenPosition>();
			}
		}

		/// <summary>
		/// Show must run before any click handler, because they all read guildData, parent or
		/// popupSearchList. memberCount joins memberNum, the localized slash and memberMax, so 12
		/// and 30 give 12, the slash, 30. searchFlag true shows the entry sprite for a normal
		/// search; false shows join and deny for a scout offer.
		/// </summary>
		public void Show(GuildData.SearchList data, GuildEntry parent , GuildPopupSearchList searchList , bool searchFlag)
		{
			this.parent = parent;
			guildData = data;
			popupSearchList = searchList;
			charIcon.Init(data.guildMaster, parent.loaders.iconAsset);
			guildName.text = data.guildName;
			guildLevel.text = data.guildLevel;
			avgRank.text = data.averageLevel.ToString();
			policy.text = data.policy.GetPolicyTensText();
			masterName.text = data.guildMaster.userName;
			memberCount.text = data.memberNum.ToString() + Localization.Get("CMN_FULL_WIDTH_SLASH") + data.memberMax.ToString();
			avgLevel.text = data.averageLevel.ToString();
			policyParam.text = data.policy.GetPolicyParamText();
			policyBattle.text = data.policy.GetPolicyBattleText();
			policyTension.text = data.policy.GetPolicyTensText();
			policyChat.text = data.policy.GetPolicyChatText();
			SetCanditateBtnText();
			SetApplyBtnText();
			spriteEntry.SetActive(searchFlag);
			spriteJoin.SetActive(!searchFlag);
			spriteDeny.SetActive(!searchFlag);
			gameObject.SetActive(true);
		}

		/// <summary>
		/// favoriteFlag 0 means not a candidate, and any other value is treated as a candidate.
		/// </summary>
		public void SetCanditateBtnText()
		{
			if (guildData.favoriteFlag == 0) {
				canditate.text = Localization.Get("GLD_ADD_CANDIDATE");
			} else {
				canditate.text = Localization.Get("GLD_REMOVE_CANDIDATE");
			}
		}

		public void SetApplyBtnText()
		{
			if (guildData.applyFlag == 0) {
				apply.text = Localization.Get("GLD_APPLY");
			} else {
				apply.text = Localization.Get("GLD_CANCEL_APPLY");
			}
		}

		/// <summary>
		/// The popup is hidden before the request, and only the response handler shows it or a
		/// dialog again. ctrl_flg is 1 to add when favoriteFlag is 0, otherwise 0 to remove.
		/// </summary>
		public void OnClickCanditate()
		{
			gameObject.SetActive(false);
			var service = new ProtocolService.DefaultService();
			service.url = "guild/favorite/";
			service.request.param.Add("gid", guildData.guildId);
			if (guildData.favoriteFlag == 0)
				service.request.param.Add("ctrl_flg", 1);
			else
				service.request.param.Add("ctrl_flg", 0);
			service.onRecieveResponse += OnReceiveCanditate;
			// The service's own loading flag is off, and the connect overlay is shown directly;
			// each response handler hides it as its first step.
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		/// <summary>
		/// A missing status stays 0, and a missing favstatus stays -1, which reaches the default
		/// error message. int.Parse throws if either value is not numeric.
		/// </summary>
		public void OnReceiveCanditate(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0, false);
			var data = service.responseObject.param;
			int guildMaster = 0;
			object output;
			if (data.TryGetValue("status", out output))
			{
				guildMaster = int.Parse(output.ToString());
			}
			int favStatus = -1;
			if (data.TryGetValue("favstatus", out output))
			{
				favStatus = int.Parse(output.ToString());
			}

			// JoinedGuild only opens a dialog when the response carries gid > 0. Otherwise this
			// popup is shown again.
			if (guildMaster != 0) {
				JoinedGuild(data , Localization.Get("GLD_CANDIDATE") , "OnClickDialogOkToHome");
				return;
			}

			// Every outcome below reopens this popup on OK; the list is cleared first because
			// msgDialog is shared by all handlers.
			EventDelegate onOk = new EventDelegate(this, "OnClickDialogOk");
			msgDialog.onOkBtn.Clear();
			msgDialog.onOkBtn.Add(onOk);

			switch (favStatus) {
			case 0:
				// Status 0 is success, and 1 minus the flag toggles it: 0 becomes 1 and shows the
				// added message, 1 becomes 0 and shows the removed message.
				guildData.favoriteFlag = 1 - guildData.favoriteFlag;
				SetCanditateBtnText();
				SetApplyBtnText();
				if(guildData.favoriteFlag > 0)
					msgDialog.Init( Localization.Get("GLD_CANDIDATE"), Localization.Get("GLD_ADDED_CANDIDATE"));
				else
					msgDialog.Init( Localization.Get("GLD_CANDIDATE"), Localization.Get("GLD_REMOVED_CANDIDATE"));
				break;
			// Codes 1 and 2 both show the target-not-exists message and leave the flags unchanged.
			case 1:
				msgDialog.Init( Localization.Get("GLD_CANDIDATE"), Localization.Get("GLD_TARGET_NOT_EXISTS"));
				break;
			case 2:
				msgDialog.Init( Localization.Get("GLD_CANDIDATE"), Localization.Get("GLD_TARGET_NOT_EXISTS"));
				break;
			case 3:
				// Code 3 forces favoriteFlag to 1, so the button now offers removal to match the
				// server state.
				guildData.favoriteFlag = 1;
				SetCanditateBtnText();
				SetApplyBtnText();
				msgDialog.Init( Localization.Get("GLD_CANDIDATE"), Localization.Get("GLD_CANDIDATE_REGISTER_ALREADY"));
				break;
			case 4:
				msgDialog.Init( Localization.Get("GLD_CANDIDATE"), Localization.Get("GLD_CANDIDATE_REGISTER_MAX"));
				break;
			default:
				msgDialog.Init( Localization.Get("GLD_CANDIDATE"), Localization.Get("GLD_ERROR"));
				break;
			}
			msgDialog.gameObject.SetActive(true);
		}

		/// <summary>
		/// Both button lists are cleared first because confirmDialog is shared with the join and
		/// deny prompts, and callbacks would otherwise pile up. Yes goes to OnApplyGuild and No
		/// reopens this popup; the prompt depends on whether an application is already active.
		/// </summary>
		public void OnClickEntry()
		{
			gameObject.SetActive(false);
			confirmDialog.onYesBtn.Clear();
			confirmDialog.onNoBtn.Clear();
			EventDelegate onYes = new EventDelegate(this, "OnApplyGuild");
			confirmDialog.onYesBtn.Add(onYes);
			onYes = new EventDelegate(this, "OnClickConfirmCancel");
			confirmDialog.onNoBtn.Add(onYes);
			if(guildData.applyFlag == 0)
				confirmDialog.Init(Localization.Get("GLD_APPLICATION"), Localization.Get("GLD_APPLY_CONFIRM"));
			else
				confirmDialog.Init(Localization.Get("GLD_APPLICATION"), Localization.Get("GLD_CANCEL_APPLY_CONFIRM"));
			confirmDialog.gameObject.SetActive(true);
		}

		/// <summary>
		/// Same request pattern as the candidate call: ctrl_flg 1 applies when applyFlag is 0,
		/// otherwise 0 cancels.
		/// </summary>
		public void OnApplyGuild()
		{
			confirmDialog.gameObject.SetActive(false);
			var service = new ProtocolService.DefaultService();
			service.url = "guild/apply/";
			service.request.param.Add("gid", guildData.guildId);
			if (guildData.applyFlag == 0)
				service.request.param.Add("ctrl_flg", 1);
			else
				service.request.param.Add("ctrl_flg", 0);
			service.onRecieveResponse += OnReceiveEntry;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		/// <summary>
		/// Reads the status and applystatus keys with the same defaults as OnReceiveCanditate (0
		/// and -1), and every non-joined outcome reopens this popup on OK.
		/// </summary>
		public void OnReceiveEntry(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0, false);

			var data = service.responseObject.param;
			int guildMaster = 0;
			object output;
			if(data.TryGetValue("status", out output))
			{
				guildMaster = int.Parse(output.ToString());
			}
			int applyStatus = -1;
			if (data.TryGetValue("applystatus", out output))
			{
				applyStatus = int.Parse(output.ToString());
			}

			if (guildMaster != 0) {
				JoinedGuild(data , Localization.Get("GLD_APPLICATION") , "OnClickDialogOkToHome");
				return;
			}

			EventDelegate onOk = new EventDelegate(this, "OnClickDialogOk");
			msgDialog.onOkBtn.Clear();
			msgDialog.onOkBtn.Add(onOk);

			switch (applyStatus) {
			case 0:
				// On success applyFlag toggles. When the application becomes active, favoriteFlag
				// is set to 1 too, so the guild also shows as a candidate. Cancelling leaves
				// favoriteFlag as it was.
				guildData.applyFlag = 1 - guildData.applyFlag;
				if(guildData.applyFlag > 0)
					guildData.favoriteFlag = guildData.applyFlag;
				SetCanditateBtnText();
				SetApplyBtnText();
				if(guildData.applyFlag > 0)
					msgDialog.Init( Localization.Get("GLD_APPLICATION"), Localization.Get("GLD_APPLIED"));
				else
					msgDialog.Init( Localization.Get("GLD_APPLICATION"), Localization.Get("GLD_CANCELED_APPLY"));
				break;
			// Codes 1 and 2 share the target-not-exists message; codes 3 to 6 each map to their
			// own localized message, and neither flag changes.
			case 1:
				msgDialog.Init( Localization.Get("GLD_APPLICATION"), Localization.Get("GLD_TARGET_NOT_EXISTS"));
				break;
			case 2:
				msgDialog.Init( Localization.Get("GLD_APPLICATION"), Localization.Get("GLD_TARGET_NOT_EXISTS"));
				break;
			case 3:
				msgDialog.Init( Localization.Get("GLD_APPLICATION"), Localization.Get("GLD_APPLIED_ALREADY"));
				break;
			case 4:
				msgDialog.Init( Localization.Get("GLD_APPLICATION"), Localization.Get("GLD_CANT_APPLY_MAX"));
				break;
			case 5:
				msgDialog.Init( Localization.Get("GLD_APPLICATION"), Localization.Get("GLD_CANT_APPLY_MEMBER_MAX"));
				break;
			case 6:
				msgDialog.Init( Localization.Get("GLD_APPLICATION"), Localization.Get("GLD_IS_INVITE_ALREADY"));
				break;
			default:
				msgDialog.Init( Localization.Get("GLD_APPLICATION"), Localization.Get("GLD_ERROR"));
				break;
			}
			msgDialog.gameObject.SetActive(true);
		}

		/// <summary>
		/// Scout acceptance prompt: Yes runs OnJoinGuild and No reopens this popup, after the
		/// shared confirm callbacks are cleared.
		/// </summary>
		public void onClickJoinBtn()
		{
			gameObject.SetActive(false);
			confirmDialog.onYesBtn.Clear();
			confirmDialog.onNoBtn.Clear();
			EventDelegate onYes = new EventDelegate(this, "OnJoinGuild");
			confirmDialog.onYesBtn.Add(onYes);
			onYes = new EventDelegate(this, "OnClickConfirmCancel");
			confirmDialog.onNoBtn.Add(onYes);
			confirmDialog.Init(Localization.Get("GLD_SCOUT"), Localization.Get("GLD_JOIN_CONFIRM"));
			confirmDialog.gameObject.SetActive(true);
		}

		/// <summary>
		/// Setting the flag before the request matters, because OnApprovalGuild sends it and the
		/// response handler reads it back.
		/// </summary>
		public void OnJoinGuild()
		{
			approvalUserCtrlFlag = 1;
			OnApprovalGuild();
		}

		/// <summary>
		/// Scout refusal prompt, wired the same way as the join prompt but with OnDenyGuild on Yes.
		/// </summary>
		public void onClickDenyBtn()
		{
			gameObject.SetActive(false);
			confirmDialog.onYesBtn.Clear();
			confirmDialog.onNoBtn.Clear();
			EventDelegate onYes = new EventDelegate(this, "OnDenyGuild");
			confirmDialog.onYesBtn.Add(onYes);
			onYes = new EventDelegate(this, "OnClickConfirmCancel");
			confirmDialog.onNoBtn.Add(onYes);
			confirmDialog.Init(Localization.Get("GLD_SCOUT"), Localization.Get("GLD_DENY_SCOUT_CONFIRM"));
			confirmDialog.gameObject.SetActive(true);
		}

		public void OnDenyGuild()
		{
			approvalUserCtrlFlag = 0;
			OnApprovalGuild();
		}

		/// <summary>
		/// ctrl_flg is sent here as the string form of approvalUserCtrlFlag, while the candidate
		/// and apply requests send an int.
		/// </summary>
		public void OnApprovalGuild()
		{
			confirmDialog.gameObject.SetActive(false);
			var service = new ProtocolService.DefaultService();
			service.url = "guild/approvaluser/";
			service.request.param.Add("gid", guildData.guildId);
			service.request.param.Add("ctrl_flg", approvalUserCtrlFlag.ToString());
			service.onRecieveResponse += OnReceiveApprovalUser;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		/// <summary>
		/// The result code is read from applystatus, as in OnReceiveEntry. Checks run in order:
		/// already joined, then guild lock, then the status switch.
		/// </summary>
		public void OnReceiveApprovalUser(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0, false);

			var data = service.responseObject.param;
			int guildMaster = 0;
			object output;
			if (data.TryGetValue("status", out output))
			{
				guildMaster = int.Parse(output.ToString());
			}
			int approvalStatus = -1;
			if (data.TryGetValue("applystatus", out output))
			{
				approvalStatus = int.Parse(output.ToString());
			}

			if (guildMaster != 0) {
				JoinedGuild(data , Localization.Get("GLD_SCOUT") , "OnClickDialogOkToHome");
				return;
			}

			// Every path below assigns onOk before it is added to msgDialog: either the lock
			// branch or one of the switch cases.
			EventDelegate onOk = null;
			bool popupFlag = false;
			if (data.TryGetValue("guildlock", out output)) {
				// When the lock reports locked, its own message is shown with OK reopening this
				// popup, and the status switch is skipped. An unlocked lock falls through to the
				// switch.
				GuildData.LockStatus guildLock = new GuildData.LockStatus(output as IDictionary<string, object>);
				if (guildLock.locked) {
					onOk = new EventDelegate(this, "OnClickDialogOk");
					msgDialog.Init(Localization.Get("GLD_SCOUT"), guildLock.message);
					popupFlag = true;
				}
			}
			if (!popupFlag) {
				switch (approvalStatus) {
				case 0:
					// On success, joining sends OK home so the scene restarts. Denying removes the
					// guild from the list data and rebuilds the list's rows right away, and OK
					// then returns to the list through OnClickCancel.
					if (approvalUserCtrlFlag > 0) {
						onOk = new EventDelegate (this, "OnClickDialogOkToHome");
						msgDialog.Init (Localization.Get("GLD_SCOUT"), Localization.Get("CMN_GUILD_S") + guildData.guildName + Localization.Get("GLD_JOINED"));
					} else {
						onOk = new EventDelegate(this, "OnClickCancel");
						msgDialog.Init(Localization.Get("GLD_SCOUT"), Localization.Get("GLD_DENIED_SCOUT"));
						popupSearchList.RemoveGuildData(guildData.guildId);
						popupSearchList.OnLoadAsset();
					}
					break;
				case 1:
					onOk = new EventDelegate(this, "OnClickDialogOk");
					msgDialog.Init(Localization.Get("GLD_SCOUT"), Localization.Get("GLD_IS_CANCELED_SCOUT"));
					break;
				case 2:
					onOk = new EventDelegate(this, "OnClickDialogOk");
					msgDialog.Init(Localization.Get("GLD_SCOUT"), Localization.Get("GLD_CANT_JOIN_MEMBER_MAX"));
					break;
				case 3:
					onOk = new EventDelegate(this, "OnClickDialogOk");
					msgDialog.Init(Localization.Get("GLD_SCOUT"), Localization.Get("GLD_TARGET_NOT_EXISTS"));
					break;
				default:
					onOk = new EventDelegate(this, "OnClickDialogOk");
					msgDialog.Init(Localization.Get("GLD_SCOUT"), Localization.Get("GLD_ERROR"));
					break;
				}
			}
			msgDialog.onOkBtn.Clear();
			msgDialog.onOkBtn.Add(onOk);
			msgDialog.gameObject.SetActive(true);
		}

		/// <summary>
		/// Hides this popup and both dialogs, then returns to the list that opened it. If
		/// popupSearchList is null or destroyed (Unity's object test is false), it closes through
		/// parent instead.
		/// </summary>
		public void OnClickCancel()
		{
			msgDialog.gameObject.SetActive(false);
			confirmDialog.gameObject.SetActive(false);
			gameObject.SetActive(false);
			if (popupSearchList) {
				popupSearchList.gameObject.SetActive(true);
			} else {
				parent.ClosePopup();
			}
		}

		/// <summary>
		/// Shows the "already in club X" message with funcName as the OK handler. When gid is
		/// missing or not above 0, this popup, hidden by the click handler, is shown again.
		/// </summary>
		public void JoinedGuild (IDictionary<string, object> data , string caption , string funcName)
		{
			object output;
			long gid = 0;
			string gname = string.Empty;
			if (data.TryGetValue("gid", out output)) {
				gid = long.Parse (output.ToString ());
			}

			if (data.TryGetValue("gname", out output)) {
				gname = output.ToString ();
			}

			// gid defaults to 0 and gname to empty when the keys are missing. funcName is a method
			// on this component bound by name, such as OnClickDialogOkToHome.
			if (gid > 0) {
				EventDelegate onOk = new EventDelegate (this, funcName);
				msgDialog.onOkBtn.Clear ();
				msgDialog.onOkBtn.Add (onOk);
				msgDialog.Init (caption, Localization.Get ("CMN_GUILD_S") + gname + Localization.Get ("GLD_JOINED"));
				msgDialog.gameObject.SetActive (true);
			} else {
				gameObject.SetActive (true);
			}
		}

		/// <summary>
		/// Returns from a result message to this popup, which shows any flag changes through labels
		/// already refreshed by the handler.
		/// </summary>
		public void OnClickDialogOk()
		{
			msgDialog.gameObject.SetActive(false);
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Closes the guild popup and restarts the parent scene with null, so the screen reloads
		/// for the player's new guild state.
		/// </summary>
		public void OnClickDialogOkToHome()
		{
			msgDialog.gameObject.SetActive(false);
			parent.ClosePopup();
			parent.OnStartScene (null);
		}

		/// <summary>
		/// Cancels a confirm prompt and shows this popup again without sending anything.
		/// </summary>
		public void OnClickConfirmCancel()
		{
			confirmDialog.gameObject.SetActive(false);
			gameObject.SetActive(true);
		}
	}
}
