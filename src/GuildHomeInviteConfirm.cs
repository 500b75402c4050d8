/*
 * Shows a confirmation panel for one guild member taken from a member list, and sends either a
 * guild invite or a bookmark add/remove request for that user to the server. InitAndShow must run
 * first: it stores the parent list, the user id and the bookmark direction that the request
 * handlers and response handlers read later. Each request shows a scene-wide connect loading
 * screen. The matching OnReceive handler hides it, reads "status" plus an outcome code, updates
 * the parent list where needed and opens the shared message dialog. The dialog's OK button either
 * returns to the list or, on a nonzero status, leaves for the guild entry scene.
 */
using UnityEngine;

/// <summary>
/// ギルドメンバーのお気に入り登録
/// </summary>
public class GuildHomeInviteConfirm : MonoBehaviour {
	[SerializeField]
	UILabel userName;

	[SerializeField]
	UILabel userTitle;

	[SerializeField]
	UILabel userRank;

	[SerializeField]
	CharacterIconBase charIcon;

	[SerializeField]
	UILabel favHp;

	[SerializeField]
	UILabel favAtk;

	[SerializeField]
	UILabel favDef;

	[SerializeField]
	UILabel favSpd;

	[SerializeField]
	UILabel labelBookmark;

	[SerializeField]
	GuildMessageDialog	msgDialog;

	/// <summary>
	/// Set from the shown member in InitAndShow. It is sent as "uid" by both requests and used as
	/// the key when the parent list is updated.
	/// </summary>
	public string userId;
	/// <summary>
	/// Bookmark action to request: above 0 adds, 0 or below removes. It is also written back to the
	/// parent list after a successful bookmark.
	/// </summary>
	public int ctrlFlag;

	/// <summary>
	/// The list this panel returns to on close or after the result dialog, and the list whose
	/// entries the response handlers remove or re-flag.
	/// </summary>
	GuildHomeMemberList	parent;

	/*
	 * public
	 */
	public void InitAndShow(GuildHomeMemberList memberList, CharacterIconAsset asset, GuildData.GuildMember data) {
		parent = memberList;
		// Handlers added by earlier responses are dropped here, so that the reused dialog's OK
		// button runs only the handler added by the next response.
		msgDialog.onOkBtn.Clear();

		// With null data nothing is filled in and the panel is not activated.
		if (data != null) {
			userId = data.uid;
			// This flips the member's current state: bookmarkFlag 0 gives ctrlFlag 1 and the label
			// offers adding, while bookmarkFlag 1 gives ctrlFlag 0 and the label offers removing.
			ctrlFlag = 1 - data.bookmarkFlag;
			if (ctrlFlag > 0) {
				labelBookmark.text = "お気に入りに追加";
			}
			else {
				labelBookmark.text = "お気に入りから外す";
			}

			charIcon.enbableCollider = false;
			charIcon.Init(data, asset, null);
			userName.text = data.name;
			userTitle.text = TitleData.GetTitle(data.title1, data.title2).name;
			userRank.text = data.rank.ToString();
			favHp.text = data.hp.ToString();
			favAtk.text = data.atk.ToString();
			favDef.text = data.def.ToString();
			favSpd.text = data.spd.ToString();

			// The panel is activated only after every label and the icon are filled.
			this.gameObject.SetActive(true);
		}
	}

	public void OnClickOk() {
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/invite/";
		service.request.param.Add("uid", userId);
		service.onRecieveResponse += OnReceiveOk;
		service.isLoading = false;  // インディケータは出さない
		
		// The request goes out first, then the connect loading screen is shown. OnReceiveOk hides
		// that screen before it does anything else.
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnClickBookmark() {
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/bookmark/";
		service.request.param.Add("uid", userId);
		// This is sent as the string "1" or "0" in the normal case, matching the label chosen in
		// InitAndShow.
		service.request.param.Add("ctrl_flg", ctrlFlag.ToString());
		service.onRecieveResponse += OnReceiveBookmark;
		service.isLoading = false;  // インディケータは出さない
		
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnClickCancel() {
		// No request is sent, and control returns to the list.
		this.gameObject.SetActive(false);
		parent.gameObject.SetActive(true);
	}

	public void OnReceiveOk(ProtocolService.ProtocolServiceBase service) {
		// ローディング解除
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);

		// A missing "status" leaves retcode at 0, and a missing "invstatus" leaves -1, which falls
		// to the generic error message. A non-numeric value makes int.Parse throw.
		var parameters = service.responseObject.param;
		
		object val;
		EventDelegate ed;
		int retcode = 0;
		if (parameters.TryGetValue("status", out val)) {
			retcode = int.Parse(val.ToString());
		}

		int invstatus = -1;
		if (parameters.TryGetValue("invstatus", out val)) {
			invstatus = int.Parse(val.ToString());
		}

		// Any nonzero status takes the removed-from-guild route.
		if (retcode != 0) {
			// ギルドより除名通知
			ed = new EventDelegate(this, "OnClickDialogOkToEntry");
			// Pressing OK on this dialog changes scene, and the list is not reactivated.
			msgDialog.onOkBtn.Add(ed);
			msgDialog.Init("メンバー勧誘", "ギルドから除名されました");
			msgDialog.gameObject.SetActive(true);
		}
		else {
			// Pressing OK here closes the dialog and reactivates the parent list.
			ed = new EventDelegate(this, "OnClickDialogOk");
			msgDialog.onOkBtn.Add(ed);
			
			// Outcomes 0, 2, 3, 4, 5 and 8 mean the user can no longer be invited from this list,
			// so the entry is removed. Outcomes 1, 6, 7 and unknown codes leave the list
			// unchanged.
			switch (invstatus) {
			case 0:		// 勧誘成功
				parent.RemoveMemberData(userId);
				msgDialog.Init("メンバー勧誘", "ギルドに勧誘しました");
				break;
				
			case 1:		// 権限がない
				msgDialog.Init("メンバー勧誘", "権限がありません");
				break;
				
			case 2:		// 既に勧誘済み
				parent.RemoveMemberData(userId);
				msgDialog.Init("メンバー勧誘", "既に勧誘済みです");
				break;
				
			case 3:		// 条件つき申請をもらっている
				parent.RemoveMemberData(userId);
				msgDialog.Init("メンバー勧誘", "対象のユーザーから\n既に加入申請を受けています");
				break;
				
			case 4:		// 所属済み
				parent.RemoveMemberData(userId);
				msgDialog.Init("メンバー勧誘", "既に所属済みです");
				break;
                
			case 5:		// 他のギルドに所属済み
				parent.RemoveMemberData(userId);
				msgDialog.Init("メンバー勧誘", "他のギルドに所属済みです");
                break;
                

            case 6:		// メンバー数上限
				msgDialog.Init("メンバー勧誘", "所属メンバーが\n上限に達しているため\n勧誘を行えません");
				break;
				
			case 7:		// 勧誘数上限
				msgDialog.Init("メンバー勧誘", "勧誘数が上限に達しているため\n勧誘を行えません");
				break;

			case 8:		// 対象ユーザーの不在
				parent.RemoveMemberData(userId);
				msgDialog.Init("メンバー勧誘", "対象のユーザーは存在しません");
				break;

			default:
				msgDialog.Init("メンバー勧誘", "エラーが発生しました");
				break;
			}
			
			// Init has already set the title and text, so the dialog is shown with the right
			// message.
			msgDialog.gameObject.SetActive(true);
		}

		// 判定ウィンドウを閉じる
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Follows the same flow as OnReceiveOk but reads "favstatus", and it changes the list's
	/// bookmark flag instead of removing entries.
	/// </summary>
	public void OnReceiveBookmark(ProtocolService.ProtocolServiceBase service) {
		// ローディング解除
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
		
		var parameters = service.responseObject.param;
		
		object val;
		EventDelegate ed;
		int retcode = 0;
		if (parameters.TryGetValue("status", out val)) {
			retcode = int.Parse(val.ToString());
		}
		
		int favstatus = -1;
		if (parameters.TryGetValue("favstatus", out val)) {
			favstatus = int.Parse(val.ToString());
		}
		
		if (retcode != 0) {
			// ギルドより除名通知
			ed = new EventDelegate(this, "OnClickDialogOkToEntry");
			msgDialog.onOkBtn.Add(ed);
			msgDialog.Init("お気に入り", "ギルドから除名されました");
			msgDialog.gameObject.SetActive(true);
		}
		else {
			ed = new EventDelegate(this, "OnClickDialogOk");
			msgDialog.onOkBtn.Add(ed);
			
			switch (favstatus) {
			case 0:		// 成功
				// The list takes the direction that was requested, so after adding (ctrlFlag 1)
				// the member shows as bookmarked.
				parent.SetMeberDataBookmark(userId, ctrlFlag);
				if (ctrlFlag > 0) {
					msgDialog.Init("お気に入り", "お気に入りに追加しました");
				}
				else {
					msgDialog.Init("お気に入り", "お気に入りから外しました");
				}
				break;
				
			case 1:		// 権限がない
				msgDialog.Init("お気に入り", "権限がありません");
				break;
				
			case 2:		// 所属済み
				msgDialog.Init("お気に入り", "既に所属済みです");
				break;
				
			case 3:		// 他のギルドに所属済み
				msgDialog.Init("お気に入り", "他のギルドに所属済みです");
				break;

			case 4:		// 既に追加済み
				// The server reports the bookmark already exists, so the flag is forced to 1
				// whatever direction was requested.
				parent.SetMeberDataBookmark(userId, 1);
				msgDialog.Init("お気に入り", "既に追加済みです");
				break;

			case 5:		// 設定上限
				msgDialog.Init("お気に入り", "お気に入りの\n登録上限に達しています");
				break;

			case 6:		// 対象ユーザーの不在
				msgDialog.Init("お気に入り", "対象のユーザーは存在しません");
				break;
				
			default:
				msgDialog.Init("お気に入り", "エラーが発生しました");
				break;
			}
			
			msgDialog.gameObject.SetActive(true);
		}
		
		// 判定ウィンドウを閉じる
		this.gameObject.SetActive(false);
	}

	// メッセージダイアログを閉じる >> 一覧画面にフォーカスを戻す
	public void OnClickDialogOk() {
		msgDialog.gameObject.SetActive(false);
		parent.gameObject.SetActive(true);
	}

	// 退会処理 >> ギルドトップに飛ぶ
	public void OnClickDialogOkToEntry() {
		// The scene change leaves this panel and the list behind entirely.
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry, null);
	}
	
	public void OnClickClose() {
		// 判定ウィンドウを閉じる
		this.gameObject.SetActive(false);
		parent.gameObject.SetActive(true);
	}

	public void OnEnable() {
		// The icon's current local scale is saved before the panel's own scale is reset to one,
		// and then written back, so each time the panel is shown the icon keeps its scale.
		var tmp = charIcon.transform.localScale;
		this.transform.localScale = Vector3.one;
		charIcon.transform.localScale = tmp;
	}
}
