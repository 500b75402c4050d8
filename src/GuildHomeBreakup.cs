/*
 * Confirms and performs guild disbanding. Show resets the result flag and the dialog actions, and
 * OnClickOk sends the delete request. OnReceiveOk maps status, guild lock and delstatus to a
 * dialog message, then hides this panel. After a successful delete, closing the dialog moves to
 * guild entry, while other outcomes just close it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildHomeBreakup : MonoBehaviour {
	
	[SerializeField] GuildMessageDialog msgDialog;

	/// <summary>
	/// True only after delstatus 0. OnClickDialogOk reads it to decide whether to leave the scene.
	/// </summary>
	bool delFlag;

	public void Show() {
		// Reset on every Show so an earlier outcome does not carry over.
		delFlag = false;
		msgDialog.onOkBtn.Clear();

		gameObject.SetActive(true);
	}

	/// <summary>
	/// OKボタン
	/// </summary>
	public void OnClickOk() {
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/delete/";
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

		int status = 0;
		// ステータス
		if (results.TryGetValue("status", out obj))
		{
			status = int.Parse(obj.ToString());
		}

		int delStatus = -1;
		if (results.TryGetValue ("delstatus", out obj)) {
			delStatus = int.Parse (obj.ToString ());
		}

		// A nonzero status means the player is already out of the guild, so OK goes straight to
		// guild entry.
		if (status != 0) {   // ギルド未加入または脱退
			ev = new EventDelegate(this, "OnClickDialogOkToEntry");
			msgDialog.onOkBtn.Add(ev);
			msgDialog.Init("ギルド解散", "ギルドを解散しました");
		} else {
			ev = new EventDelegate(this, "OnClickDialogOk");
			msgDialog.onOkBtn.Add(ev);
			bool isGuildLocked = false;
			if (results.TryGetValue("guildlock", out obj)) {
				var lockStatus = new GuildData.LockStatus(obj as IDictionary<string, object>);
				if(lockStatus.locked){
					msgDialog.Init("ギルド解散", lockStatus.message);
					isGuildLocked = true;
				}
			}
			if(!isGuildLocked){
				// 0 is the only success code. A missing code stays -1 and shows the generic error.
				switch(delStatus){
				case 0:
					delFlag = true;
					msgDialog.Init("ギルド解散", "ギルドを解散しました");
					break;
				case 1:
					msgDialog.Init("ギルド解散", "権限がありません");
					break;
				case 2:
					msgDialog.Init("ギルド解散", "メンバーが残った状態で\n解散はできません");
					break;
				default:
					msgDialog.Init("ギルド解散", "エラーが発生しました");
					break;
				}
			}
		}

		msgDialog.gameObject.SetActive (true);

		this.gameObject.SetActive (false);
	}

	public void OnClickDialogOk()
	{
		msgDialog.gameObject.SetActive (false);
		if (delFlag) {
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
		}
	}

	public void OnClickDialogOkToEntry()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
	}


	/// <summary>
	/// キャンセルボタン
	/// </summary>
	public void OnClickCancel() {
		gameObject.SetActive(false);
	}
}
