/*
 * Confirmation popup for appointing or dismissing a guild sub-master. InitAndShow picks the
 * direction from the member's position and sets the prompt text. OnClickOk posts uid and ctrl_flg
 * to guild/submaster/. OnReceiveOk shows a result dialog and, where the answer settles the
 * member's role, writes the new position into the parent member list.
 */
using UnityEngine;

public class GuildHomeDesignateSubMaster : MonoBehaviour {
	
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
	private UILabel labelMsg;

	[SerializeField]
	private GuildMessageDialog msgDialog;

	public string userId;
	/// <summary>
	/// 1 means appoint and 0 means dismiss; the value is sent as ctrl_flg.
	/// </summary>
	public int ctrlFlag;

	private GuildHomeMemberList parent;

	public void InitAndShow(GuildHomeMemberList memberList, CharacterIconAsset asset, GuildData.GuildMember data, int infoType)
	{
		parent = memberList;
		msgDialog.onOkBtn.Clear();
		if (data != null)
		{
			userId = data.uid;
			// Position 0 gives 1 (appoint); any other position gives 0 (dismiss), so a member at
			// position 2 is offered dismissal.
			this.ctrlFlag = (data.position == 0) ? 1 : 0;

			if(ctrlFlag > 0)
			{
				labelMsg.text ="このメンバーをサブマスターに\n任命しますか？";
			}else
			{
				labelMsg.text ="サブマスターを解任しますか？";
			}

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
	サブマスター任命ボタン押下時
	 */
	public void OnClickOk()
	{
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "guild/submaster/";
		request.request.param.Add("uid", userId);
		request.request.param.Add("ctrl_flg", ctrlFlag.ToString());
		request.onRecieveResponse += this.OnReceiveOk;
		// The scene overlay replaces the request's own loading display and is hidden in
		// OnReceiveOk.
		request.isLoading = false;
		ProtocolManager.Request(request);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// Cancel and close both return to the member list without sending anything.
	/// </summary>
	public void OnClickCancel()
	{
		this.gameObject.SetActive(false);
		parent.gameObject.SetActive(true);
	}

	/*
	サブマスター任命ポップアップ表示
	 */
	public void OnReceiveOk(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		
		//parse
		var resParam = service.responseObject.param;
		object value;
		// A missing status counts as 0, the still-a-member path.
		int status = 0;
		if (resParam.TryGetValue("status", out value)){
			status = int.Parse(value.ToString());
		}

		// A missing permStatus stays -1, which falls to the default error message.
		int permStatus = -1;
		if (resParam.TryGetValue("permstatus", out value)){
			permStatus = int.Parse(value.ToString());
		}
		
		EventDelegate ev;
		//脱退済みであれば
		if(status != 0)
		{
			ev = new EventDelegate(this, "OnClickDialogOkToEntry");
			msgDialog.onOkBtn.Add(ev);
			msgDialog.Init("サブマスター任命", "ギルドより除名されました");
			msgDialog.gameObject.SetActive(true);
		}//脱退済みでなければ
		else{
			ev = new EventDelegate(this, "OnClickDialogOk");
			msgDialog.onOkBtn.Add(ev);

			switch (permStatus)
			{
				case 0:
					// On success the parent list is updated locally, to position 2 on appointment
					// and 0 on dismissal. Reopening this popup for the same member therefore
					// offers the opposite action.
					if(ctrlFlag > 0){
						parent.SetMemberDataPosition(userId, 2);

						msgDialog.Init("サブマスター任命", "サブマスターに任命しました");
					}else{
						parent.SetMemberDataPosition(userId, 0);

						msgDialog.Init("サブマスター任命", "サブマスターを解任しました");
					}
					break;
				case 1:
					msgDialog.Init("サブマスター任命", "権限がありません");
					break;
				case 2:
					msgDialog.Init("サブマスター任命", "サブマスターは\n3名までしか任命できません");
					break;
				case 3:
					msgDialog.Init("サブマスター任命", "サブマスターに任命できません");
					break;
				case 4:
					// Codes 4 and 5 mean the role was already in the requested state, so the local
					// position is set to match it.
					parent.SetMemberDataPosition(userId, 2);
					msgDialog.Init("サブマスター任命", "既にサブマスターに\n任命済みです");
					break;
				case 5:
					parent.SetMemberDataPosition(userId, 0);
					msgDialog.Init("サブマスター任命", "既にサブマスターを\n解任済みです");
					break;
				case 6:
					msgDialog.Init("サブマスター任命", "対象のユーザーは\nギルドメンバーではありません");
					break;
				default:
					msgDialog.Init("サブマスター任命", "エラーが発生しました");
					break;
			}
			msgDialog.gameObject.SetActive(true);
		}

		// Hidden in every branch; OnClickDialogOk reopens the parent list.
		this.gameObject.SetActive(false);
	}
	public void OnClickDialogOk()
	{
		msgDialog.gameObject.SetActive(false);
		parent.gameObject.SetActive(true);
	}
	/// <summary>
	/// Bound by name from OnReceiveOk when status is non-zero.
	/// </summary>
	public void OnClickDialogOkToEntry()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
	}
	public void OnClickClose()
	{
		this.gameObject.SetActive(false);
		parent.gameObject.SetActive(true);
	}
	
	public void OnEnable()
	{
		Vector3 scale = charIcon.transform.localScale;
		
		transform.localScale = Vector3.one;
		
		charIcon.transform.localScale = scale;
	}

}
