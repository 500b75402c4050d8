/*
 * Shows a confirmation popup for one guild action on another user (the CTRL_INVITE, CTRL_APPROVAL,
 * CTRL_DROP or CTRL_CANCEL case named by the profile data's ctrlType), then sends the matching
 * server request and reports the result in a message dialog. Show stores the guild data and user
 * ID that the click handlers later read, so it must run before any button is pressed. OK, Cancel
 * in the approval case, and Bookmark each post a request and show a loading indicator. The
 * response handlers hide that indicator, choose the dialog's OK action from the top-level status,
 * and fill the caption and message from a detail code. The shared ctrlFlag field carries the sent
 * flag into those handlers, so the success text can tell add from remove and accept from deny.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PopupGuildConfirm : UIPopup {
	[SerializeField]
	Guild.GuildMemberUserInfo userInfo;

	// お気に入り情報
	[SerializeField] UILabel favHp;
	[SerializeField] UILabel favAtk;
	[SerializeField] UILabel favDef;
	[SerializeField] UILabel favSpd;
	[SerializeField] UISprite spriteBookmark;

	// 表示メッセージ類
	[SerializeField] UILabel labelMsg;
	[SerializeField] UISprite btnOk;
	[SerializeField] UISprite btnCancel;

	// セットアップ
	[SerializeField]
	PopupMessageDialog msgDialog = null;
	
	// ユーザー欄
	CharacterProfile parent;
	UIPopup.Callback callback;
	
	/// <summary>
	/// Target user's ID, copied from the user data in Show and sent as uid in every request.
	/// </summary>
	string			userID;
	/// <summary>
	/// Guild profile data whose ctrlType picks the request, the cancel behaviour and the result
	/// dialog, and whose bookMark decides which way the bookmark toggles.
	/// </summary>
	CharacterProfileData.Guild gData;
	/// <summary>
	/// Last value sent as ctrl_flg; a click handler sets it before the request and the response
	/// handlers read it, with 1 meaning invite, approve or add and 0 meaning cancel, deny or
	/// remove.
	/// </summary>
	int ctrlFlag;

	// POPUP表示
	public void					Show(CharacterProfile _parent, UIPopup.Callback _callback, CharacterIconAsset asset, CharacterProfileData.Guild data, CharacterProfileData.User user, CharacterProfileData.Char fav, int friend) {
		gData = data;
		userID = user.userID;

		parent = _parent;
		callback = _callback;

		// Without this, a reused popup would also run OK actions left from an earlier showing when
		// the dialog is tapped.
		msgDialog.onOkBtn.Clear();

		switch((GuildProfileCtrlStatus)data.ctrlType){
		case GuildProfileCtrlStatus.CTRL_INVITE:
			labelMsg.text = Localization.Get("GLD_SOLICITATION");
			btnOk.GetComponentInChildren<UILabel>(true).text = Localization.Get("CMN_YES");
			btnCancel.GetComponentInChildren<UILabel>(true).text = Localization.Get("CMN_NO");
			break;
		case GuildProfileCtrlStatus.CTRL_APPROVAL:
			labelMsg.text = Localization.Get("GLD_RECEIVE_APPLY_SUBSCRIPTION");
			btnOk.GetComponentInChildren<UILabel>(true).text = Localization.Get("CMN_APPROVAL");
			btnCancel.GetComponentInChildren<UILabel>(true).text = Localization.Get("CMN_REJECTION");
			break;
		case GuildProfileCtrlStatus.CTRL_DROP:
			labelMsg.text = Localization.Get("GLD_DROP_CONFIRM");
			btnOk.GetComponentInChildren<UILabel>(true).text = Localization.Get("CMN_YES");
			btnCancel.GetComponentInChildren<UILabel>(true).text = Localization.Get("CMN_NO");
			break;
		case GuildProfileCtrlStatus.CTRL_CANCEL:
			labelMsg.text = Localization.Get("GLD_CANCEL_SCOUT_CONFIRM");
			btnOk.GetComponentInChildren<UILabel>(true).text = Localization.Get("CMN_YES");
			btnCancel.GetComponentInChildren<UILabel>(true).text = Localization.Get("CMN_NO");
			break;
		// An unknown ctrlType returns here, so no other label is set and base.Show is not called.
		default :
			return;
		} 

		// A bookMark of 0 means not bookmarked, so the button offers to add; any other value
		// offers to remove.
		if(data.bookMark == 0){
			spriteBookmark.GetComponentInChildren<UILabel>(true).text = Localization.Get("GLD_ADD_FAVORITE");
		}else{
			spriteBookmark.GetComponentInChildren<UILabel>(true).text = Localization.Get("GLD_REMOVE_FAVORITE");
		}

		userInfo.Init(asset, user, fav, friend);

		favHp.text	 	= data.profHP.ToString() ;
		favAtk.text	 	= data.profAtk.ToString();
		favDef.text	 	= data.profDef.ToString();
		favSpd.text	 	= data.profSpd.ToString();

		// The bookmark button is offered only in the invite case.
		if((GuildProfileCtrlStatus)data.ctrlType == GuildProfileCtrlStatus.CTRL_INVITE){
			spriteBookmark.gameObject.SetActive(true);
		}else{
			spriteBookmark.gameObject.SetActive(false);
		}

		base.Show(callback);
	}
	// OKボタンが押された場合の処理
	public void OnClickOk(){
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		// An empty url marks "no request"; a ctrlType outside the four cases keeps it empty, and
		// the guard below then sends nothing.
		service.url = string.Empty;

		switch( (GuildProfileCtrlStatus)gData.ctrlType){
		case GuildProfileCtrlStatus.CTRL_INVITE:
			ctrlFlag = 1;
			service.url = "guild/invite/";
			service.request.param.Add("uid", userID);
			service.request.param.Add("ctrl_flg", ctrlFlag.ToString());
			break;
		case GuildProfileCtrlStatus.CTRL_APPROVAL:
			ctrlFlag = 1;
			service.url = "guild/approval/";
			service.request.param.Add("uid", userID);
			service.request.param.Add("ctrl_flg", ctrlFlag.ToString());
			break;
		// Drop sends no ctrl_flg and leaves ctrlFlag as it was; SetDeleteMemberDialog does not
		// read it.
		case GuildProfileCtrlStatus.CTRL_DROP:
			service.url = "guild/deletemember/";
			service.request.param.Add("uid", userID);
			break;
		// Cancel uses the invite endpoint with flag 0; its response goes through SetInviteDialog,
		// where status 0 with flag 0 shows the cancelled text.
		case GuildProfileCtrlStatus.CTRL_CANCEL:
			ctrlFlag = 0;
			service.url = "guild/invite/";
			service.request.param.Add("uid", userID);
			service.request.param.Add("ctrl_flg", ctrlFlag.ToString());
			break;
		}
		if(!string.IsNullOrEmpty(service.url)){
			// The handler is attached before the request is sent; the loading overlay shown here
			// is hidden at the start of OnReceiveOk.
			service.onRecieveResponse += OnReceiveOk;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}
	}
	// お気に入り設定ボタンが押された場合の処理
	public void OnClickBookmark(){
		// For a bookMark of 0 or 1 this flips the value. Example: bookMark 1 gives ctrlFlag 0, and
		// a status-0 reply then shows the removed text. gData.bookMark itself is not changed here.
		ctrlFlag = 1 - gData.bookMark ;

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/bookmark/";
		service.request.param.Add("uid", userID);
		service.request.param.Add("ctrl_flg", ctrlFlag.ToString());
		service.onRecieveResponse += OnReceiveBookmark;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}
	// キャンセルボタンが押された場合の処理
	public void OnClickCancel(){
		// Only the approval case sends a request on cancel, a rejection with ctrl_flg 0; every
		// other case just closes the popup.
		if((GuildProfileCtrlStatus)gData.ctrlType != GuildProfileCtrlStatus.CTRL_APPROVAL){
			Hide(null);
		}else{
			ctrlFlag = 0;
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "guild/approval/";
			service.request.param.Add("uid", userID);
			service.request.param.Add("ctrl_flg", ctrlFlag.ToString());

			// The rejection shares OnReceiveOk, where ctrlFlag 0 makes SetApprovalDialog show the
			// deny text.
			service.onRecieveResponse += OnReceiveOk;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}
	}

	/// <summary>
	/// Handles the invite, approval, drop and cancel replies. A missing status counts as 0, meaning
	/// success; a missing detail stays -1, which each Set...Dialog method maps to its generic error
	/// text.
	/// </summary>
	public void OnReceiveOk(ProtocolService.ProtocolServiceBase service){
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

		IDictionary<string, object> param = service.responseObject.param;
		System.Object obj;
		int status = 0;
		if(param.TryGetValue("status", out obj)){
			status = int.Parse(obj.ToString());
		}
		int statusDetail = -1;
		// Only the first detail key found is used, checked in the order invstatus, appstatus,
		// permstatus.
		if(param.TryGetValue("invstatus", out obj)){
			statusDetail = int.Parse(obj.ToString());
		}else if(param.TryGetValue("appstatus", out obj)){
			statusDetail = int.Parse(obj.ToString());
		}else if(param.TryGetValue("permstatus", out obj)){
			statusDetail = int.Parse(obj.ToString());
		}
		EventDelegate ed;
		// A nonzero status wires the dialog's OK to the guild entry scene change and skips the
		// per-action message setup.
		if(status != 0){
			ed = new EventDelegate(this, "OnClickDialogOkToEntry") ;
			msgDialog.onOkBtn.Add( ed) ;
		}else{
			ed = new EventDelegate(this, "OnClickDialogOk") ;
			msgDialog.onOkBtn.Add( ed) ;

			GuildData.LockStatus lockStatus = null;
			// guildlock is optional; when it is present and locked, its message replaces the
			// per-status text in each Set...Dialog method.
			if(param.TryGetValue("guildlock", out obj)){
				lockStatus = new GuildData.LockStatus(obj as IDictionary<string, object>);
			}

			switch((GuildProfileCtrlStatus)gData.ctrlType){
			case GuildProfileCtrlStatus.CTRL_INVITE:
				SetInviteDialog(statusDetail, lockStatus);
				break;
			case GuildProfileCtrlStatus.CTRL_APPROVAL:
				SetApprovalDialog(statusDetail, lockStatus);
				break;
			case GuildProfileCtrlStatus.CTRL_DROP:
				SetDeleteMemberDialog(statusDetail, lockStatus);
				break;
			case GuildProfileCtrlStatus.CTRL_CANCEL:
				SetInviteDialog(statusDetail, lockStatus);
				break;
			}
		}

		// The dialog is shown in both branches; tapping it runs the delegate added above.
		msgDialog.gameObject.SetActive(true);
	}
	/// <summary>
	/// Uses the same status handling as OnReceiveOk, but reads favstatus and maps its codes 0 to 6
	/// here directly. Code 0 uses ctrlFlag to tell an add (1) from a remove (0), and any other code
	/// shows the generic error.
	/// </summary>
	public void OnReceiveBookmark(ProtocolService.ProtocolServiceBase service){
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

		IDictionary<string, object> param = service.responseObject.param;

		System.Object obj;
		int status = 0;
		if(param.TryGetValue("status", out obj)){
			status = int.Parse(obj.ToString());
		}
		int statusDetail = -1;
		if(param.TryGetValue("favstatus", out obj)){
			statusDetail = int.Parse(obj.ToString());
		}
		EventDelegate ed;
		if(status != 0){
			ed = new EventDelegate(this, "OnClickDialogOkToEntry") ;
			msgDialog.onOkBtn.Add( ed) ;
		}else{
			ed = new EventDelegate(this, "OnClickDialogOk") ;
			msgDialog.onOkBtn.Add( ed) ;

			switch(statusDetail){
			case 0:
				if(ctrlFlag > 0){
					msgDialog.Init(Localization.Get("GLD_FAVORITE"), Localization.Get("GLD_ADDED_FAVORITE"));
				}else{
					msgDialog.Init(Localization.Get("GLD_FAVORITE"), Localization.Get("GLD_REMOVED_FAVORITE"));
				}
				break;
			case 1:
				msgDialog.Init(Localization.Get("GLD_FAVORITE"), Localization.Get("GLD_UNAUTHORIZED"));
				break;
			case 2:
				msgDialog.Init(Localization.Get("GLD_FAVORITE"), Localization.Get("GLD_BELONG_ALREADY"));
				break;
			case 3:
				msgDialog.Init(Localization.Get("GLD_FAVORITE"), Localization.Get("GLD_BELONG_ALREADY_OTHER"));
				break;
			case 4:
				msgDialog.Init(Localization.Get("GLD_FAVORITE"), Localization.Get("GLD_ADDED_FAVORITE_ALREADY"));
				break;
			case 5:
				msgDialog.Init(Localization.Get("GLD_FAVORITE"), Localization.Get("GLD_ADD_FAVORITE_MAX"));
				break;
			case 6:
				msgDialog.Init(Localization.Get("GLD_FAVORITE"), Localization.Get("GLD_USER_NOT_FOUND"));
				break;
			default:
				msgDialog.Init(Localization.Get("GLD_FAVORITE"), Localization.Get("GLD_ERROR"));
				break;
			}
		}

		msgDialog.gameObject.SetActive(true);
	}
	// ダイアログ設定
	public void SetInviteDialog(int status, GuildData.LockStatus lockStatus){
		if(lockStatus != null && lockStatus.locked){
			msgDialog.Init(Localization.Get("GLD_INVITE"), lockStatus.message);
		}else{
			switch(status){
			case 0:
				if(ctrlFlag > 0){
					msgDialog.Init(Localization.Get("GLD_INVITE"), Localization.Get("GLD_INVITED"));
				}else{
					msgDialog.Init(Localization.Get("GLD_INVITE"), Localization.Get("GLD_CANCELED_SCOUT"));
				}
				break;
			case 1:
				msgDialog.Init(Localization.Get("GLD_INVITE"), Localization.Get("GLD_UNAUTHORIZED"));
				break;
			case 2:
				msgDialog.Init(Localization.Get("GLD_INVITE"), Localization.Get("GLD_INVITE_ALREADY"));
				break;
			case 3:
				msgDialog.Init(Localization.Get("GLD_INVITE"), Localization.Get("GLD_APPLY_ALREADY"));
				break;
			case 4:
				msgDialog.Init(Localization.Get("GLD_INVITE"), Localization.Get("GLD_BELONG_ALREADY"));
				break;
			case 5:
				msgDialog.Init(Localization.Get("GLD_INVITE"), Localization.Get("GLD_BELONG_ALREADY_OTHER"));
				break;
			case 6:
				msgDialog.Init(Localization.Get("GLD_INVITE"), Localization.Get("GLD_CANT_INVITE_MEMBER_MAX"));
				break;
			case 7:
				msgDialog.Init(Localization.Get("GLD_INVITE"), Localization.Get("GLD_CANT_INVITE_MAX"));
				break;
			case 8:
				msgDialog.Init(Localization.Get("GLD_INVITE"), Localization.Get("GLD_USER_NOT_FOUND"));
				break;
			default:
				msgDialog.Init(Localization.Get("GLD_INVITE"), Localization.Get("GLD_ERROR"));
				break;
			}
		}
	}
	/// <summary>
	/// Uses the same lock rule as SetInviteDialog. On status 0 the member's name from userInfo is
	/// put in front of the joined text when ctrlFlag is 1 (OK) or the denied text when it is 0
	/// (Cancel).
	/// </summary>
	public void SetApprovalDialog(int status, GuildData.LockStatus lockStatus){
		if(lockStatus != null && lockStatus.locked){
			msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), lockStatus.message);
		}else{
			switch(status){
			case 0:
				if(ctrlFlag > 0){
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), userInfo.Name + Localization.Get("GLD_MEMBER_JOINED"));
				}else{
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), userInfo.Name + Localization.Get("GLD_MEMBER_DENY"));
				}
				break;
			case 1:
				msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_UNAUTHORIZED"));
				break;
			case 2:
				msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_APPLY_CANCELD"));
				break;
			case 3:
				msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_BELONG_ALREADY"));
				break;
			case 4:
				msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_BELONG_ALREADY_OTHER"));
				break;
			case 5:
				msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_CANT_APPROVAL_MEMBER_MAX"));
				break;
			case 6:
				msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_USER_NOT_FOUND"));
				break;
			default:
				msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_ERROR"));
				break;
			}
		}
	}
	
	/// <summary>
	/// Drop results ignore ctrlFlag; only codes 0 to 2 have their own text.
	/// </summary>
	public void SetDeleteMemberDialog(int status, GuildData.LockStatus lockStatus){
		if(lockStatus != null && lockStatus.locked){
			msgDialog.Init(Localization.Get("GLD_MEMBER_DROP"), lockStatus.message);
		}else{
			switch(status){
			case 0:
				msgDialog.Init(Localization.Get("GLD_MEMBER_DROP"), Localization.Get("GLD_DROPPED"));
				break;
			case 1:
				msgDialog.Init(Localization.Get("GLD_MEMBER_DROP"), Localization.Get("GLD_UNAUTHORIZED"));
				break;
			case 2:
				msgDialog.Init(Localization.Get("GLD_MEMBER_DROP"), Localization.Get("GLD_NOT_GUILD_MEMBER2"));
				break;
			default:
				msgDialog.Init(Localization.Get("GLD_MEMBER_DROP"), Localization.Get("GLD_ERROR"));
				break;
			}
		}
	}

	/// <summary>
	/// Runs from the dialog's OK after a success status; it hides the dialog and then closes this
	/// popup, passing the OK button's object to Hide.
	/// </summary>
	public void OnClickDialogOk(){
		msgDialog.gameObject.SetActive(false);
		Hide(btnOk.gameObject);
	}

	/// <summary>
	/// Runs after a nonzero status; it changes to the guild entry scene without hiding this popup
	/// or the dialog first.
	/// </summary>
	public void OnClickDialogOkToEntry(){
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry, null);
	}

	public void OnClickClose() {
		Hide(null);
	}
}
