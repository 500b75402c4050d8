/*
 * Shows one guild's details and runs three server actions on it: toggling the guild in the
 * candidate list, sending or withdrawing a join application, and accepting or refusing a scout.
 * Show fills the labels and uses searchFlag to choose the visible buttons. Each click handler
 * hides this view and either opens the shared confirmation dialog or sends a request. Each
 * response handler updates the flags on guildData and reports the outcome in the message dialog.
 * Dialog buttons are wired by method name through EventDelegate, and their handlers reopen this
 * view, return to the list, or restart the scene through GuildEntry.
 */
using UnityEngine;
using System.Collections;

public class GuildPopupDetail : GuildPopup
{
	[SerializeField] private UILabel guildName;
	[SerializeField] private UILabel guildLevel;
	[SerializeField] private UILabel avgRank;
	[SerializeField] private UILabel policy;
	[SerializeField] private UILabel masterName;
	[SerializeField] private UILabel memberCount;
	[SerializeField] private UILabel avgLevel;
	[SerializeField] private UILabel policyParam;
	[SerializeField] private UILabel policyBattle;
	[SerializeField] private UILabel policyTension;
	[SerializeField] private UILabel policyChat;
	[SerializeField] private UILabel apply;
	[SerializeField] private UILabel canditate;
	[SerializeField] private GameObject spriteEntry;
	[SerializeField] private GameObject spriteJoin;
	[SerializeField] private GameObject spriteDeny;
	[SerializeField] private GuildMessageDialog msgDialog;
	[SerializeField] private GuildConfirmDialog confirmDialog;
	private GuildEntry parent;
	/// <summary>
	/// The list that opened this view. OnClickCancel returns to it when it is set, and a refused
	/// scout is removed from it and the list is rebuilt.
	/// </summary>
	private GuildPopupSearchList popupSearchList;
	/// <summary>
	/// The entry being shown. The response handlers change its favoriteFlag and applyFlag, and
	/// those flags decide the button captions and the next request's ctrl_flg.
	/// </summary>
	private GuildData.SearchList guildData;

	private BonusData.Loaders loaders;

	public CharacterIconBase charIcon;

	public TweenPosition TweenPosition
	{
		get { return gameObject.GetComponent<TweenPosition>();}
	}

	/// <summary>
	/// 1 to accept a scout, 0 to refuse. OnJoinGuild or OnDenyGuild sets it before the request, and
	/// OnReceiveApprovalUser reads it again to choose the result message, so it must not change
	/// while a request is pending.
	/// </summary>
	private int approvalUserCtrlFlag;

	/// <summary>
	/// When searchFlag is true, only the entry sprite shows, as for search results. When it is
	/// false, the join and deny sprites show, as used by the scout list.
	/// </summary>
	public void Show( GuildData.SearchList data, GuildEntry parent, GuildPopupSearchList searchList, bool searchFlag )
	{
		this.parent = parent;
		guildData = data;
		popupSearchList = searchList;

		charIcon.Init( data.guildMaster, parent.loaders.iconAsset );

		guildName.text = data.guildName;
		guildLevel.text = data.guildLevel;
		avgRank.text = data.averageLevel.ToString();
		policy.text = data.policy.GetPolicyTensText();
		masterName.text = data.guildMaster.userName;
		memberCount.text = data.memberNum.ToString() + "／" + data.memberMax.ToString();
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

		gameObject.SetActive( true );
	}

	public void SetCanditateBtnText()
	{
		// Only 0 counts as not registered; any other value gets the remove caption.
		if (guildData.favoriteFlag == 0)
		{
			// 未登録
			canditate.text = "候補リストに追加";
		}
		else
		{
			// 登録済
			canditate.text = "候補リストから外す";
		}

	}

	public void SetApplyBtnText()
	{
		if (guildData.applyFlag == 0)
		{
			// 未申請
			apply.text = "加入申請する";
		}
		else
		{
			// 申請中
			apply.text = "申請を取り下げる";
		}

	}

	public void OnClickCanditate()
	{
		gameObject.SetActive( false );

		// ctrl_flg asks for the opposite of the current state: 1 adds the guild when favoriteFlag
		// is 0, and 0 removes it otherwise.
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/favorite/";
		service.request.param.Add("gid", guildData.guildId);
		if (guildData.favoriteFlag == 0)
		{
			// 未登録
			service.request.param.Add("ctrl_flg", 1);
		}
		else
		{
			// 登録済
			service.request.param.Add("ctrl_flg", 0);
		}
		service.onRecieveResponse += OnReceiveCanditate;
		service.isLoading = false;

		ProtocolManager.Request( service );
		// The connecting indicator stays up until the response handler calls HideLoading.
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
		return;
	}

	public void OnReceiveCanditate( ProtocolService.ProtocolServiceBase service )
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		System.Collections.Generic.IDictionary<string, object> param = service.responseObject.param;
		object temp;

		// Missing keys keep their defaults: status 0 takes the normal path, and favstatus -1 falls
		// to the default error message.
		int statusValue = 0;
		if( param.TryGetValue( "status", out temp ) )
		{
			statusValue = int.Parse( temp.ToString() );
		}
		
		int favStatusValue = -1;
		if( param.TryGetValue( "favstatus", out temp ) )
		{
			favStatusValue = int.Parse( temp.ToString() );
		}

		// A nonzero status skips the favorite result and goes to JoinedGuild, whose OK button is
		// wired to OnClickDialogOkToHome.
		if( statusValue != 0 )
		{
			// ロック
			JoinedGuild(param, "候補リスト", "OnClickDialogOkToHome");
		}
		else
		{
			EventDelegate okEvent = new EventDelegate( this, "OnClickDialogOk");
			msgDialog.onOkBtn.Clear();
			msgDialog.onOkBtn.Add( okEvent );

			string caption = "候補リスト";
			string text = "";

			switch( favStatusValue )
			{
			case 0:	// 正常完了
				// Flips between 0 and 1: a flag of 0 becomes 1 after adding, and 1 becomes 0 after
				// removing. Both captions are then refreshed to match.
				guildData.favoriteFlag = 1 - guildData.favoriteFlag;
				SetCanditateBtnText();
				SetApplyBtnText();

				if ( guildData.favoriteFlag > 0)
					text = "候補リストに登録しました";
				else
					text = "候補リストから削除しました";
				break;
			case 1:	// 対象ギルド存在せず
				text = "対象のギルドは既に存在しません";
				break;
			case 2:	// 対象ギルド非公開
				text = "対象のギルドは既に存在しません";
				break;
			case 3:	// 既に登録済み
				// The server reports the guild as already registered, so the local flag is set to
				// 1 instead of toggled.
				guildData.favoriteFlag = 1;
				SetCanditateBtnText();
				SetApplyBtnText();

				text = "既に候補リストに登録済みです";
				break;
			case 4:	// 登録オーバー
				text = "候補リストの\n登録上限に達しています";
				break;
			default:
				text = "エラーが発生しました";
				break;
			}
			msgDialog.Init( caption, text );
			msgDialog.gameObject.SetActive( true );
		}
	}

	public void OnClickEntry()
	{
		gameObject.SetActive( false );

		// The confirm dialog is shared with the join and deny handlers, so both button lists are
		// cleared before this action's delegates are added.
		confirmDialog.onYesBtn.Clear();
		confirmDialog.onNoBtn.Clear();

		EventDelegate yesEvent = new EventDelegate( this, "OnApplyGuild");
		EventDelegate noEvent = new EventDelegate( this, "OnClickConfirmCancel");
		confirmDialog.onYesBtn.Add( yesEvent );
		confirmDialog.onNoBtn.Add( noEvent );

		if ( guildData.applyFlag == 0)
			confirmDialog.Init("加入申請", "加入申請を行いますか？");
		else
			confirmDialog.Init("加入申請", "加入申請を取り下げますか？");

		confirmDialog.gameObject.SetActive( true );
	}

	public void OnApplyGuild()
	{
		confirmDialog.gameObject.SetActive( false );

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/apply/";
		service.request.param.Add("gid", guildData.guildId);
		if (guildData.applyFlag == 0)
		{
			// 未申請
			service.request.param.Add("ctrl_flg", 1);
		}
		else
		{
			// 申請中
			service.request.param.Add("ctrl_flg", 0);
		}
		service.onRecieveResponse += OnReceiveEntry;
		service.isLoading = false;

		ProtocolManager.Request( service );
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
		return;
	}

	public void OnReceiveEntry( ProtocolService.ProtocolServiceBase service )
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		System.Collections.Generic.IDictionary<string, object> param = service.responseObject.param;
		object temp;

		int statusValue = 0;
		if( param.TryGetValue( "status", out temp ) )
		{
			statusValue = int.Parse( temp.ToString() );
		}

		int applyStatusValue = -1;
		if( param.TryGetValue( "applystatus", out temp ) )
		{
			applyStatusValue = int.Parse( temp.ToString() );
		}

		if( statusValue != 0 )
		{
			// ロック
			JoinedGuild(param, "加入申請", "OnClickDialogOkToHome");
		}
		else
		{
			EventDelegate okEvent = new EventDelegate( this, "OnClickDialogOk");
			msgDialog.onOkBtn.Clear();
			msgDialog.onOkBtn.Add( okEvent );

			string caption = "加入申請";
			string text = "";

			switch( applyStatusValue )
			{
			case 0:	// 正常完了
				// Success toggles applyFlag. Going from 0 to 1 also sets favoriteFlag to 1, while
				// withdrawing (1 to 0) leaves favoriteFlag as it was.
				guildData.applyFlag = 1 - guildData.applyFlag;
				if ( guildData.applyFlag > 0)
					guildData.favoriteFlag = guildData.applyFlag;
				SetCanditateBtnText();
				SetApplyBtnText();

				if ( guildData.applyFlag > 0)
					text = "加入申請を行いました";
				else
					text = "加入申請を取り下げました";
				break;
			case 1:	// 対象ギルド存在せず
				text = "対象のギルドは既に存在しません";
				break;
			case 2:	// 対象ギルド非公開
				text = "対象のギルドは既に存在しません";
				break;
			case 3:	// 既に加入済み
				text = "加入申請済みです";
				break;
			case 4:	// 申請オーバー
				text = "10件以上のギルド申請は\n行えません";
				break;
			case 5:	// 加入できない状態
				text = "所属メンバーが\n上限に達しているため\nギルド申請を行えません";
				break;
			case 6:	// スカウト済み
				text = "対象のギルドからは\n既に勧誘されています";
				break;
			default:
				text = "エラーが発生しました";
				break;
			}
			msgDialog.Init( caption, text );
			msgDialog.gameObject.SetActive( true );
		}
	}


	public void onClickJoinBtn()
	{
		gameObject.SetActive( false );

		confirmDialog.onYesBtn.Clear();
		confirmDialog.onNoBtn.Clear();

		EventDelegate yesEvent = new EventDelegate( this, "OnJoinGuild");
		EventDelegate noEvent = new EventDelegate( this, "OnClickConfirmCancel");
		confirmDialog.onYesBtn.Add( yesEvent );
		confirmDialog.onNoBtn.Add( noEvent );

		confirmDialog.Init("スカウト", "このギルドに加入をしますか？");

		confirmDialog.gameObject.SetActive( true );
	}

	/// <summary>
	/// Accepting and refusing share OnApprovalGuild and differ only in the value stored here.
	/// </summary>
	public void OnJoinGuild()
	{
		approvalUserCtrlFlag = 1;
		OnApprovalGuild();
	}

	public void onClickDenyBtn()
	{
		gameObject.SetActive( false );

		confirmDialog.onYesBtn.Clear();
		confirmDialog.onNoBtn.Clear();

		EventDelegate yesEvent = new EventDelegate( this, "OnDenyGuild");
		EventDelegate noEvent = new EventDelegate( this, "OnClickConfirmCancel");
		confirmDialog.onYesBtn.Add( yesEvent );
		confirmDialog.onNoBtn.Add( noEvent );

		confirmDialog.Init("スカウト", "このギルドの勧誘を拒否しますか？");

		confirmDialog.gameObject.SetActive( true );
	}

	public void OnDenyGuild()
	{
		approvalUserCtrlFlag = 0;
		OnApprovalGuild();
	}

	public void OnApprovalGuild()
	{
		confirmDialog.gameObject.SetActive( false );

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/approvaluser/";
		service.request.param.Add("gid", guildData.guildId);
		service.request.param.Add("ctrl_flg", approvalUserCtrlFlag.ToString());
		service.onRecieveResponse += OnReceiveApprovalUser;
		service.isLoading = false;

		ProtocolManager.Request( service );
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
		return;
	}

	public void OnReceiveApprovalUser( ProtocolService.ProtocolServiceBase service )
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		System.Collections.Generic.IDictionary<string, object> param = service.responseObject.param;
		object temp;

		int statusValue = 0;
		if( param.TryGetValue( "status", out temp ) )
		{
			statusValue = int.Parse( temp.ToString() );
		}

		int applyStatusValue = -1;
		if( param.TryGetValue( "applystatus", out temp ) )
		{
			applyStatusValue = int.Parse( temp.ToString() );
		}

		if( statusValue != 0 )
		{
			// ロック
			JoinedGuild(param, "スカウト", "OnClickDialogOkToHome");
		}
		else
		{
			// Every path below assigns okEvent, so the OK button gets exactly one handler after
			// the clear.
			EventDelegate okEvent = null;
			bool lockFlg = false;

			// A guildlock entry with locked set shows the server's message and skips the
			// applystatus result entirely.
			if( param.TryGetValue( "guildlock", out temp ) )
			{
				GuildData.LockStatus data = new GuildData.LockStatus(temp as System.Collections.Generic.IDictionary<string, object>);

				if (data.locked)
				{
					okEvent = new EventDelegate( this, "OnClickDialogOk" );
					msgDialog.Init("スカウト", data.message);
					lockFlg = true;
				}
			}

			if (!lockFlg)
			{
				switch( applyStatusValue )
				{
				case 0:	// 正常完了
					// On success, accepting sends the player back through a scene restart.
					// Refusing removes the guild from the list and rebuilds it, so the refused
					// guild is gone when OK returns there.
					if ( approvalUserCtrlFlag > 0)
					{
						okEvent = new EventDelegate( this, "OnClickDialogOkToHome" );
						msgDialog.Init("スカウト", "ギルド" + guildData.guildName + "に\n加入しました");
					}
					else
					{
						okEvent = new EventDelegate( this, "OnClickCancel" );
						msgDialog.Init("スカウト", "勧誘を拒否しました");
						// 断ったらリストから排除
						popupSearchList.RemoveGuildData(guildData.guildId);
						// OnLoadAsset is virtual, so a scout list rebuilds itself with its own
						// empty-state labels instead of the not-found dialog.
						popupSearchList.OnLoadAsset();
					}
					break;
				case 1:	// 対象ギルド存在せず
					okEvent = new EventDelegate( this, "OnClickDialogOk" );
					msgDialog.Init("スカウト", "このギルドからのスカウトは\n取り下げられています");
					break;
				case 2:	// 加入できない状態
					okEvent = new EventDelegate( this, "OnClickDialogOk" );
					msgDialog.Init("スカウト", "所属メンバーが\n上限に達しているため\n加入できませんでした");
					break;
				case 3:	// 勧誘データが存在せず
					okEvent = new EventDelegate( this, "OnClickDialogOk" );
					msgDialog.Init("スカウト", "対象のギルドは既に存在しません");
					break;
				default:
					okEvent = new EventDelegate( this, "OnClickDialogOk" );
					msgDialog.Init("スカウト", "エラーが発生しました");
					break;
				}
			}

			msgDialog.onOkBtn.Clear();
			msgDialog.onOkBtn.Add( okEvent );

			msgDialog.gameObject.SetActive( true );
		}

	}

	/// <summary>
	/// Hides both dialogs and this view, then reopens the list that opened it, or closes through
	/// GuildEntry when there is no list.
	/// </summary>
	public void OnClickCancel()
	{
		msgDialog.gameObject.SetActive( false );
		confirmDialog.gameObject.SetActive(false);
		gameObject.SetActive( false );

		if (popupSearchList)
		{
			popupSearchList.gameObject.SetActive( true );
		}
		else
		{
			parent.ClosePopup();
		}

		return;
	}

	/// <summary>
	/// Shows the joined message only when the response holds a positive gid. Otherwise no dialog
	/// opens, and this view, already hidden by the click handler, is shown again.
	/// </summary>
	public void JoinedGuild(System.Collections.Generic.IDictionary<string, object>data, string caption, string funcName)
	{
		object temp;
		long gid = 0;
		string guildName = string.Empty;

		if( data.TryGetValue( "gid", out temp ) )
		{
			// The gid and gname come from the same response whose status was nonzero.
			gid = long.Parse(temp.ToString());
		}
		if( data.TryGetValue( "gname", out temp ) )
		{
			guildName = temp.ToString();
		}

		if (gid > 0)
		{
			EventDelegate okEvent = new EventDelegate( this, funcName );
			msgDialog.onOkBtn.Clear();
			msgDialog.onOkBtn.Add( okEvent );

			msgDialog.Init( caption, "ギルド" + guildName + "に\n加入しました" );
			msgDialog.gameObject.SetActive( true );
		}
		else
		{
			gameObject.SetActive( true );
		}
	}

	/// <summary>
	/// Returns to this view after a message, keeping the current guild and its updated flags.
	/// </summary>
	public void OnClickDialogOk()
	{
		msgDialog.gameObject.SetActive( false );
		gameObject.SetActive( true );
	}

	/// <summary>
	/// Closes the popup through GuildEntry and then restarts its scene with a null argument.
	/// </summary>
	public void OnClickDialogOkToHome()
	{
		msgDialog.gameObject.SetActive( false );
		parent.ClosePopup();
		parent.OnStartScene( null );
	}

	/// <summary>
	/// Declining a confirmation reopens this view without sending anything.
	/// </summary>
	public void OnClickConfirmCancel()
	{
		confirmDialog.gameObject.SetActive(false);
		gameObject.SetActive( true );

	}
}
