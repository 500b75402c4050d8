/*
 * Confirmation popup for handing guild master rights to one member. InitAndShow fills the member's
 * icon, name, title and rank and remembers the parent member list. OnClickOk posts the uid to
 * guild/delegateauth/, and OnReceiveOk turns the response into a message dialog. That dialog's OK
 * handler either moves to the guild entry scene or reopens the member list.
 */
using UnityEngine;

public class GuildHomeDelegateMaster : MonoBehaviour {
	
	[SerializeField]
	private UILabel userName;
	[SerializeField]
	private UILabel userTitle;
	[SerializeField]
	private UILabel userRank;
	[SerializeField]
	private CharacterIconBase charIcon;
	[SerializeField]
	private UILabel labelCaption;
	[SerializeField]
	private UILabel labelValue;
	[SerializeField]
	private GuildMessageDialog msgDialog;

	public string userId;
	/// <summary>
	/// Set only when permstatus is 0. It makes OnClickDialogOk leave for the guild entry scene
	/// instead of returning to the member list.
	/// </summary>
	private bool moveHome = false;

	private GuildHomeMemberList parent;
	
	public void InitAndShow(GuildHomeMemberList memberList, CharacterIconAsset asset, GuildData.GuildMember data, int infoType)
	{
		parent = memberList;
		// Cleared on each open so handlers added by earlier responses do not fire again.
		msgDialog.onOkBtn.Clear();
		// With null data nothing is filled and the popup stays hidden.
		if (data != null)
		{
			userId = data.uid;
			moveHome = false;
			
			charIcon.enbableCollider = false;
			charIcon.Init(data, asset);
			userName.text  = data.name;
			userTitle.text = TitleData.GetTitle(data.title1, data.title2).name;
			userRank.text  = data.rank.ToString();
			
			labelCaption.text = string.Empty;
			labelValue.text = string.Empty;
			this.gameObject.SetActive(true);
		}
	}


	/*
	マスター権委譲ボタン押下時
	*/
	public void OnClickOk()
	{
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "guild/delegateauth/";
		request.request.param.Add("uid", userId);
		request.onRecieveResponse += this.OnReceiveOk;
		// The request's own loading display is off and the scene-wide connect overlay is shown
		// instead; OnReceiveOk hides it.
		request.isLoading = false;
		ProtocolManager.Request(request);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnClickCancel()
	{
		this.gameObject.SetActive(false);
		parent.gameObject.SetActive(true);
	}

	/*
	マスター権委譲ポップアップ表示
	*/
	public void OnReceiveOk(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

		var resParam = service.responseObject.param;

		object value;
		// A missing status counts as 0, which takes the still-a-member path.
		int status = 0;
		if (resParam.TryGetValue("status", out value)){
			status = int.Parse(value.ToString());
		}

		// A missing permstatus stays -1 and ends in the default error message.
		int permstatus = -1;
		if (resParam.TryGetValue("permstatus", out value)){
			permstatus = int.Parse(value.ToString());
		}

		EventDelegate ev;
		//脱退済みであれば
		if(status != 0)
		{
			// Bound by method name. After removal from the guild, the dialog's only exit is the
			// entry scene.
			ev = new EventDelegate(this, "OnClickDialogOkToEntry");
			msgDialog.onOkBtn.Add(ev);
			msgDialog.Init("マスター権委譲", "ギルドより除名されました");
			msgDialog.gameObject.SetActive(true);
		}//脱退済みでなければ
		else{
			ev = new EventDelegate(this, "OnClickDialogOk");
			msgDialog.onOkBtn.Add(ev);

			switch (permstatus)
			{
				case 0:
					moveHome = true;
					msgDialog.Init("マスター権委譲", "マスター権を委譲しました");
					break;
				case 1:
					msgDialog.Init("マスター権委譲", "権限がありません");
					break;
				case 2:
					msgDialog.Init("マスター権委譲", "対象のユーザーは\nギルドメンバーではありません");
					break;
				default:
					msgDialog.Init("マスター権委譲", "エラーが発生しました");
					break;
			}
			msgDialog.gameObject.SetActive(true);
		}
		// The popup hides itself in every branch, leaving the dialog on screen.
		this.gameObject.SetActive(false);
	}

	public void OnClickDialogOk()
	{
		msgDialog.gameObject.SetActive(false);
		if (moveHome)
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
		}
		else
		{
			parent.gameObject.SetActive(true);
		}
	}
	public void OnClickDialogOkToEntry()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
	}

	public void OnClickClose()
	{
		this.gameObject.SetActive(false);
		parent.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Resets the popup scale to one and writes the icon's earlier local scale back onto it.
	/// </summary>
	public void OnEnable()
	{
		Vector3 scale = charIcon.transform.localScale;
		
		transform.localScale = Vector3.one;
		
		charIcon.transform.localScale = scale;
	}

}
