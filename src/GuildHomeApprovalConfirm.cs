/*
 * Shows a join applicant's profile and sends the approve or reject decision to the server.
 * InitAndShow stores the parent list and the applicant ID. OnClickOk or OnClickCancel sets
 * ctrlFlag to 1 or 0 and calls RequestApproval. OnReceiveOk turns the reply into a message dialog,
 * hides this panel and, for some outcomes, removes the applicant from the parent list. The
 * dialog's OK action is rebound on each reply: it returns to the list, or goes to guild entry when
 * the player has left the guild.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildHomeApprovalConfirm : MonoBehaviour {
	[SerializeField] UILabel userName;
	[SerializeField] UILabel userTitle;
	[SerializeField] UILabel userRank;
	[SerializeField] CharacterIconBase charIcon;
	//---- 親近度 ----
	[SerializeField] UILabel favHp;
	[SerializeField] UILabel favAtk;
	[SerializeField] UILabel favDef;
	[SerializeField] UILabel favSpd;

	[SerializeField] GuildMessageDialog msgDialog;

	public string userId;
	/// <summary>
	/// 1 approves and 0 rejects. It is sent as ctrl_flg.
	/// </summary>
	public int ctrlFlag;
	GuildHomeMemberList parent;

	public void InitAndShow(GuildHomeMemberList memberList, CharacterIconAsset asset, GuildData.GuildMember data ) {
		parent = memberList;

		// OnReceiveOk adds one OK action per reply, so leftover actions are cleared here before a
		// new request.
		msgDialog.onOkBtn.Clear();

		// A null member leaves the panel hidden and keeps the previous userId.
		if( data != null ) {
			userId = data.uid;
			ctrlFlag = 0;
			charIcon.enbableCollider = false;
			charIcon.Init(data, asset);
			userName.text = data.name;
			userTitle.text = TitleData.GetTitle(data.title1, data.title2).name;
			userRank.text = data.rank.ToString();

			favHp.text = data.hp.ToString();
			favAtk.text = data.atk.ToString();
			favDef.text = data.def.ToString();
			favSpd.text = data.spd.ToString();

			gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 承諾ボタン
	/// </summary>
	public void OnClickOk() {
		ctrlFlag = 1;
		RequestApproval ();
	}

	/// <summary>
	/// 拒否ボタン
	/// </summary>
	public void OnClickCancel() {
		ctrlFlag = 0;
		RequestApproval ();
	}

	/// <summary>
	/// 承認通信
	/// </summary>
	public void RequestApproval ()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/approval/";
		service.request.param.Add("uid", userId);
		service.request.param.Add("ctrl_flg", ctrlFlag);
		service.onRecieveResponse += OnReceiveOk;
		service.isLoading = false;
		ProtocolManager.Request(service);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// OK受信
	/// </summary>
	/// <param name="service">Service.</param>
	public void OnReceiveOk(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		
		IDictionary<string, object> results = service.responseObject.param;

		object obj;
		EventDelegate ev;

		// A missing status counts as 0, still in the guild. A missing appstatus stays -1 and
		// reaches the generic error message.
		int status = 0;
		// ステータス
		if (results.TryGetValue("status", out obj))
		{
			status = int.Parse(obj.ToString());
		}

		int appStatus = -1;
		if (results.TryGetValue ("appstatus", out obj)) {
			appStatus = int.Parse (obj.ToString ());
		}

		if (status != 0) {   // ギルド未加入または脱退
			ev = new EventDelegate(this, "OnClickDialogOkToEntry");
			msgDialog.onOkBtn.Add(ev);
			msgDialog.Init("メンバー承認", "ギルドより除名されました");
		} else {
			ev = new EventDelegate(this, "OnClickDialogOk");
			msgDialog.onOkBtn.Add(ev);
			// An active guild lock shows its own message and skips all appstatus handling.
			bool isGuildLocked = false;
			if (results.TryGetValue("guildlock", out obj)) {
				var lockStatus = new GuildData.LockStatus(obj as IDictionary<string, object>);
				if(lockStatus.locked){
					msgDialog.Init("メンバー承認", lockStatus.message);
					isGuildLocked = true;
				}
			}
			if(!isGuildLocked){
				// Codes 0, 2, 3, 4 and 6 remove the applicant from the parent list. Codes 1, 5 and
				// unknown codes keep the applicant listed. For code 0, ctrlFlag chooses between
				// the joined text and the rejected text.
				switch(appStatus){
				case 0:
					parent.RemoveMemberData (userId);
					if (ctrlFlag > 0) {
						msgDialog.Init("メンバー承認", userName.text + "さんが\n加入しました");
					} else {
						msgDialog.Init("メンバー承認", userName.text + "さんの\n申請を拒否しました");
					}
					break;
				case 1:
					msgDialog.Init("メンバー承認", "権限がありません");
					break;
				case 2:
					parent.RemoveMemberData (userId);
					msgDialog.Init("メンバー承認", "対象のユーザーからの\n加入申請は取り下げられています");
					break;
				case 3:
					parent.RemoveMemberData (userId);
					msgDialog.Init("メンバー承認", "既に所属済みです");
					break;
				case 4:
					parent.RemoveMemberData (userId);
					msgDialog.Init("メンバー承認", "他のギルドに所属済みです");
					break;
				case 5:
					msgDialog.Init("メンバー承認", "所属メンバーが\n上限に達しているため、\n承認を行えません");
					break;
				case 6:
					parent.RemoveMemberData (userId);
					msgDialog.Init("メンバー承認", "対象のユーザーは存在しません");
					break;
				default:
					msgDialog.Init("メンバー承認", "エラーが発生しました");
					break;
				}
			}
		}

		// The dialog replaces this panel whichever branch ran.
		msgDialog.gameObject.SetActive (true);

		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// 承認受信ダイアログOK
	/// </summary>
	public void OnClickDialogOk()
	{
		msgDialog.gameObject.SetActive (false);
		parent.gameObject.SetActive (true);
	}

	/// <summary>
	/// 承認受信ダイアログOK：ギルド参加へ
	/// </summary>
	public void OnClickDialogOkToEntry()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
	}

	/// <summary>
	/// キャンセルボタン
	/// </summary>
	public void OnClickClose()
	{
		this.gameObject.SetActive (false);
		parent.gameObject.SetActive (true);
	}

	public void OnEnable() {
		// キャラアイコンの大きさが親に依存してしまうので、強制的に大きさを戻す
		var size = charIcon.transform.localScale;
		// The icon's scale is saved before this line and restored after it, so only this panel's
		// own scale changes.
		transform.localScale = Vector3.one;
		charIcon.transform.localScale = size;
	}
}
