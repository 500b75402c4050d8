/*
 * Drives the my-page sub menu popup. Show resets the panels so only the main menu is visible,
 * fills the two notice badges from a NoticeNumData and then activates the popup. Buttons reach
 * OnPressSubMenu and OnPressBookMenu, which switch on the pressed GameObject's name and either
 * swap panels in place (hand-over, book, debug) or ask SceneManager to add or change a scene.
 * Server calls are built as DefaultService objects and sent through ProtocolManager, and their
 * response callbacks hide loading, fill fields, open URLs or change scenes. The stored
 * NoticeNumData is shared with callbacks handed to the Friend and MessageList scenes, which update
 * badge counts and raise callbackChangeNoticeNum.
 */
using UnityEngine;
using Friend;
using ProtocolService;

public class MypageSubMenu : PopupParentInterface
{
	/// <summary>
	/// Holds the two badge counts. The instance passed to Show is kept and changed in place by
	/// scene callbacks, so the caller's object sees the new values too.
	/// </summary>
	public class NoticeNumData
	{
		public int friendNoticeNum;
		public int messageUnreadNum;

		public NoticeNumData( int friendNoticeNum, int messageUnreadNum)
		{
			this.friendNoticeNum = friendNoticeNum;
			this.messageUnreadNum = messageUnreadNum;
		}

		/// <summary>
		/// Plain sum of both counts, e.g. 3 friend notices and 2 unread messages give 5.
		/// </summary>
		public int GetTotalNum()
		{
			return friendNoticeNum + messageUnreadNum;
		}
	}

	/// <summary>
	/// Raised after either badge count changes through a scene callback, so the owner can refresh
	/// its own display. It may stay unset, since every call site uses ?.Invoke.
	/// </summary>
	public delegate void CallBackChangeNoticeNum();
	public CallBackChangeNoticeNum callbackChangeNoticeNum;

	public GameObject mainMenu;
	public GameObject handOver;
	public GameObject bookMenu;
	public GameObject debugMenu;
	[SerializeField]
	private UITable		subMenuButtonTable;
	[SerializeField]
	private GameObject  invitationButton;
	[SerializeField]
	private GameObject	cacheUpdateButton;
	[SerializeField]
	private UIPopup		cacheUpdatePopup;

	public UIInputEx	userId;
	public UIInputEx	passwd;
	public TweenScale	okMark;
	public GameObject	debugMenuBtn;
	[SerializeField]
	private NoticeNumPrefab friendApprovalNum;
	[SerializeField]
	private NoticeNumPrefab messageNoticeNum;
	[SerializeField]
	private UIScrollView debugMenuScrollView;
	[SerializeField]
	private UITable debugMenuTable;
	[SerializeField]
	private GameObject debugMenuItemPrefab;
	

	/// <summary>
	/// Set by Show. The Friend and Message callbacks read and write it, so Show must run before
	/// those buttons are pressed.
	/// </summary>
	NoticeNumData data;
	
	public void Show( NoticeNumData data, bool isActivateInvitation )
	{
		//※紹介機能無効化対応 ボックスコライダーの無効化
		userId.gameObject.GetComponent<BoxCollider>().enabled = false;
		passwd.gameObject.GetComponent<BoxCollider>().enabled = false;

		// Every Show returns to the main menu, so a sub panel left open last time is not shown
		// again.
		handOver.SetActive( false );
		bookMenu.SetActive( false);
		debugMenu.SetActive( false );
		mainMenu.SetActive( true );
		invitationButton.SetActive( isActivateInvitation );

		cacheUpdateButton.SetActive( false );

		// Re-lays out the button table after the invitation and cache buttons changed their active
		// state.
		subMenuButtonTable.Reposition();
		debugMenuBtn.SetActive( MonoSingleton<ProtocolManager>.instance.debugMode );
		this.data = data;
		friendApprovalNum.Init( data.friendNoticeNum );
		messageNoticeNum.Init( data.messageUnreadNum );
		base.gameObject.SetActive( true );
	}

	public void Hide()
	{
		gameObject.SetActive( false );
	}

	public void OnClickCancel()
	{
		Hide();
	}

	/// <summary>
	/// Shared back handler for sub panels. The button passes in the panel to close, and the main
	/// menu is restored.
	/// </summary>
	public void OnClickReturn( GameObject obj )
	{
		obj.SetActive( false );
		mainMenu.SetActive( true );
	}

	/// <summary>
	/// Matches on the GameObject name, so a button renamed in the scene silently stops matching.
	/// Unmatched names and "Help" do nothing.
	/// </summary>
	public void OnPressSubMenu( GameObject go )
	{
		switch( go.name )
		{
		case "HandOver":		ShowHandOver();												break;
		case "Book":			ShowBookMenu();												break;
		case "UserProfile":		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0 ); MonoSingleton<SceneManager>.instance.AddScene( SceneId.CharacterProfile, null );	break;
		case "ItemList":		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0 ); MonoSingleton<SceneManager>.instance.AddScene( SceneId.ItemList, null );			break;
		// The Friend scene reports a new friend notice count through del. The count replaces the
		// stored one, the badge is re-initialised and the owner is notified.
		case "Friend":          MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0 ); MonoSingleton<SceneManager>.instance.AddScene( SceneId.Friend, new Friend.Friend.BootParam { del = ( int num ) => { data.friendNoticeNum = num; friendApprovalNum.Init( num ); callbackChangeNoticeNum?.Invoke(); } } );	break;
		case "FriendInvitation":MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0 ); MonoSingleton<SceneManager>.instance.AddScene( SceneId.FriendInvitation, null );		break;
		case "Config":			MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0 ); MonoSingleton<SceneManager>.instance.AddScene( SceneId.ConfigMenu, null );		break;
		// Each call of the MessageList scene's del lowers the unread count by one, e.g. 3 becomes
		// 2, then refreshes the badge and notifies the owner.
		case "Message":         MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0 ); MonoSingleton<SceneManager>.instance.AddScene( SceneId.MessageList, new MessageList.BootParam { del = () => { data.messageUnreadNum -= 1; messageNoticeNum.Init( data.messageUnreadNum ); callbackChangeNoticeNum?.Invoke(); } } ); break;
		// Two chained requests. announce/url/ with type 100 and zero ids returns a base url, then
		// home/handover/ returns an hoid. If either response lacks its key, the chain stops and
		// nothing opens.
		case "Inquiry":
			DefaultService service = new DefaultService();
			service.url = "announce/url/";
			service.request.param.Add( "type", 100 );
			service.request.param.Add( "urlid", 0 );
			service.request.param.Add( "subid", 0 );
			service.onRecieveResponse += delegate(ProtocolServiceBase response )
				{
					object obj;	
					var param = response.responseObject.param;
					if ( param.TryGetValue( "url", out obj ) )
					{
						var url = obj.ToString();
						// The outer service variable is reused for the second request.
						service = new DefaultService();
						service.url = "home/handover/";
						service.onRecieveResponse += delegate(ProtocolServiceBase response2 )
							{
								MonoSingleton<SceneManager>.instance.HideLoading(0);
								var param2 = response2.responseObject.param;
								if ( param2.TryGetValue( "hoid", out obj ) )
								{
									// The hoid is appended as the ho query parameter, e.g. base
									// url A and hoid 42 open A?ho=42 in the external browser.
									Application.OpenURL( string.Format( "{0}?ho={1}", url, obj.ToString() ) );
								}
							};
						service.isLoading = false;
						ProtocolManager.Request( service );
					}
				};
			service.isLoading = false;
			ProtocolManager.Request( service );
			MonoSingleton<SceneManager>.instance.ShowLoading( false, Loading.TYPE.CONNECT, 0 );
			break;
		case "Help":			break;
		// Fetches the terms url from tutorial/toc/ through RawRequest and shows it in the
		// CommonWebView scene, titled with the TITLE_TERMS localization key. Nothing opens if the
		// response lacks "url".
		case "UserPolicy":
			service = new DefaultService();
			service.url = "tutorial/toc/";
			service.onRecieveResponse += delegate( ProtocolServiceBase response )
				{
					MonoSingleton<SceneManager>.instance.HideLoading();
					var param = service.responseObject.param;
					object obj;
					if ( param.TryGetValue( "url", out obj ) )
					{
						var url = obj.ToString();

						var bootParam = new CommonWebView.BootParam( CommonWebView.TYPE.NONE );
						bootParam.title = Localization.Get( "TITLE_TERMS" );
						bootParam.directUrl = url;
						MonoSingleton<SceneManager>.instance.AddScene(SceneId.CommonWebView,bootParam);
					}
				};
				service.isLoading = false;
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
			ProtocolManager.RawRequest( service );
			break;
		// 公式サイトへ 
		case "OfficialSite":
			service = new DefaultService();
			service.url = "tutorial/official/";
			service.onRecieveResponse += delegate( ProtocolServiceBase response )
				{
					MonoSingleton<SceneManager>.instance.HideLoading();
					var param = service.responseObject.param;
					object obj;
					if ( param.TryGetValue( "url", out obj ) )
					{
						var url = obj.ToString();
						Application.OpenURL( url );
					}
				};
				service.isLoading = false;
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
			ProtocolManager.RawRequest( service );
			break;
		case "GotoTitle":
			MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.Title, null );
			break;
		// The popup callback gets the chosen answer. Only the string "yes" returns to the Title
		// scene, and any other answer leaves the menu open.
		case "CacheUpdate":
			cacheUpdatePopup.Show(
				( object o ) => {
					if ( o.ToString() == "yes" ) 
					{
						MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Title, null);
					}
				} );
  			break;
		case "SearchGameData":
			MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0 );
			MonoSingleton<SceneManager>.instance.AddScene( SceneId.SearchGameData, null );
  			break;
		}
	
	}
	
	/// <summary>
	/// QuestReset, QuestAreaOpen and UnlockMikoAll are debug calls that share OnReceiveQuesetReset.
	/// That handler plays the OK mark and hides the loading overlay.
	/// </summary>
	public void QuestReset()
	{
		DefaultService service = new DefaultService();
		service.url = "debug/reset/quest/";
		service.onRecieveResponse += OnReceiveQuesetReset;
		ProtocolManager.Request( service );
		
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0 );
		
	}
	
	public void QuestAreaOpen()
	{
		DefaultService service = new DefaultService();
		service.url = "debug/open/quest/area/";
		service.onRecieveResponse += OnReceiveQuesetReset;
		ProtocolManager.Request( service );
		
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0 );
	}

	public void UnlockMikoAll()
	{
		DefaultService service = new DefaultService();
		service.url = "debug/unlock/miko/";
		service.onRecieveResponse += OnReceiveQuesetReset;
		ProtocolManager.Request( service );
		
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0 );
	}
	
	public void OnReceiveQuesetReset( ProtocolServiceBase service )
	{
		ShowOKMark();
		MonoSingleton<SceneManager>.instance.HideLoading();
		
	}
	
	/// <summary>
	/// Unlike the three calls above, UnlockAll and DeleteAllUnusedCard change to the Title scene on
	/// response instead of showing the OK mark.
	/// </summary>
	void UnlockAll()
	{
		DefaultService service = new DefaultService();
		service.url = "debug/unlock/";
		service.onRecieveResponse += delegate( ProtocolServiceBase response )
			{
				MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.Title, null );
			};
		ProtocolManager.Request( service );
		
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0 );
	}
	
	void DeleteAllUnusedCard()
	{
		DefaultService service = new DefaultService();
		service.url = "debug/delete_unused_cards/";
		service.onRecieveResponse += delegate( ProtocolServiceBase response )
			{
				MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.Title, null );
			};
		ProtocolManager.Request( service );
		
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0 );
	}
	
	/// <summary>
	/// Grows the mark from scale (0,0,1) to one with its TweenScale and replays the TweenPosition
	/// on the same object. Both tweens are reset first, so repeated calls restart from the
	/// beginning. The mark object must carry a TweenPosition component.
	/// </summary>
	public void ShowOKMark()
	{
		okMark.gameObject.transform.localScale = new Vector3( 0, 0, 1 );
		okMark.gameObject.SetActive( true );
		
		// from is read after the scale is zeroed, so the scale tween always starts collapsed.
		okMark.from = okMark.gameObject.transform.localScale;
		okMark.to = Vector3.one;
		okMark.enabled = true;
		okMark.ResetToBeginning();
		okMark.PlayForward();
		
		TweenPosition moveToFront = okMark.gameObject.GetComponent<TweenPosition>();
		moveToFront.enabled = true;
		moveToFront.ResetToBeginning();
		moveToFront.PlayForward();
	}
	
	public void OnEndTween()
	{
		// Hides the mark one second after the tween ends. Invoke finds EndOKMark by its name
		// string, so renaming that method breaks this call.
		base.Invoke( "EndOKMark", 1.0f );
	}
	
	public void EndOKMark()
	{
		okMark.gameObject.SetActive(false );
	}

	/// <summary>
	/// Only sends the request. The panel switch and field filling happen in OnReceiveHandOver.
	/// </summary>
	public void ShowHandOver()
	{
		DefaultService service = new DefaultService();
		service.url = "home/handover/";
		service.onRecieveResponse += OnReceiveHandOver;
		ProtocolManager.Request( service );
		
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0 );

	}

	public void OnReceiveHandOver( ProtocolServiceBase service )
	{
		handOver.SetActive( true );
		mainMenu.SetActive( false );
		var param = service.responseObject.param;
		object obj;
		// A missing hoid or pass key falls back to an empty string, so the fields never keep
		// values from an earlier response.
		if ( param.TryGetValue( "hoid", out obj ) )
		{
			userId.value = obj.ToString();
		}
		else
		{
			userId.value = string.Empty;
		}
		if ( param.TryGetValue( "pass", out obj ) )
		{
			passwd.value = obj.ToString();
		}
		else
		{
			passwd.value = string.Empty;
		}
		// Caps each input at the length it received, e.g. an 8-character pass allows at most 8
		// characters.
		userId.characterLimit = userId.value.Length;
		passwd.characterLimit = passwd.value.Length;
		MonoSingleton<SceneManager>.instance.HideLoading();
	}
	
	public void OnClickCopy()
	{
		// Copies both values as two lines, "ID:" and then "Pass:", separated by the platform
		// newline.
		ClipBoard.value = string.Format( "ID:{0}{1}Pass:{2}", userId.value, System.Environment.NewLine, passwd.value );
	}
	
	public void ShowDebugMenu()
	{
		// Guards direct calls as well, since Show only hides the debug button when debug mode is
		// off.
		if ( !MonoSingleton<ProtocolManager>.instance.debugMode )
		{
			return;
		}

		debugMenu.SetActive( true );
		mainMenu.SetActive( false );

		// Rows are destroyed and re-added in a fixed order on every open, so they never duplicate.
		// The table is then re-laid out and the scroll view reset to its start.
		NGUITools.DestroyChildren( debugMenuTable.transform );
		NGUITools.AddChild( debugMenuTable.gameObject, debugMenuItemPrefab ).GetComponent<DebugMenuScrollItemPrefab>().Init( Localization.Get( "MYPG_DEBUG_CHARA" ), () => { MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.DebugChara, null ); } );
		NGUITools.AddChild( debugMenuTable.gameObject, debugMenuItemPrefab ).GetComponent<DebugMenuScrollItemPrefab>().Init( Localization.Get( "MYPG_DEBUG_ADV" ),  () => { MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.StoryDebug, null ); } );
		NGUITools.AddChild( debugMenuTable.gameObject, debugMenuItemPrefab ).GetComponent<DebugMenuScrollItemPrefab>().Init( Localization.Get( "MYPG_DEBUG_SPINE" ), () => { MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.DebugSpine, null ); } );
		NGUITools.AddChild( debugMenuTable.gameObject, debugMenuItemPrefab ).GetComponent<DebugMenuScrollItemPrefab>().Init( Localization.Get( "MYPG_DEBUG_BG" ),    () => { MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.DebugScene, null ); } );
		NGUITools.AddChild( debugMenuTable.gameObject, debugMenuItemPrefab ).GetComponent<DebugMenuScrollItemPrefab>().Init( Localization.Get( "MYPG_SUDDEN_BATTLE" ),    () => { MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.BattleMock, null ); } );
		NGUITools.AddChild( debugMenuTable.gameObject, debugMenuItemPrefab ).GetComponent<DebugMenuScrollItemPrefab>().Init( Localization.Get( "MYPG_DEBUG_EFFECT" ), () => { MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.DebugEffect, null ); } );
		NGUITools.AddChild( debugMenuTable.gameObject, debugMenuItemPrefab ).GetComponent<DebugMenuScrollItemPrefab>().Init( Localization.Get( "MYPG_RESET_QUEST" ),     QuestReset );
		NGUITools.AddChild( debugMenuTable.gameObject, debugMenuItemPrefab ).GetComponent<DebugMenuScrollItemPrefab>().Init( Localization.Get( "MYPG_UNLOCK_ALL_QAREA" ),   QuestAreaOpen );
		NGUITools.AddChild( debugMenuTable.gameObject, debugMenuItemPrefab ).GetComponent<DebugMenuScrollItemPrefab>().Init( Localization.Get( "MYPG_UNLOCK_ALL_FUNC" ),     UnlockAll );
		NGUITools.AddChild( debugMenuTable.gameObject, debugMenuItemPrefab ).GetComponent<DebugMenuScrollItemPrefab>().Init( Localization.Get( "MYPG_UNLOCK_ALL_NAVI" ),      UnlockMikoAll );
		NGUITools.AddChild( debugMenuTable.gameObject, debugMenuItemPrefab ).GetComponent<DebugMenuScrollItemPrefab>().Init( Localization.Get( "MYPG_SIMU_DECK" ), OnOpenSimulatorWindow );
		NGUITools.AddChild( debugMenuTable.gameObject, debugMenuItemPrefab ).GetComponent<DebugMenuScrollItemPrefab>().Init( Localization.Get( "MYPG_DELETE_ALL_UNUSED_CARD" ), DeleteAllUnusedCard );
		// Unlike the other scene rows, this one adds a scene instead of changing it.
		NGUITools.AddChild( debugMenuTable.gameObject, debugMenuItemPrefab ).GetComponent<DebugMenuScrollItemPrefab>().Init( "CroPro遷移", () => { MonoSingleton<SceneManager>.instance.AddScene( SceneId.CroProCampaign, null ); } );

		debugMenuTable.Reposition();
		debugMenuScrollView.ResetPosition();
	}

	public void HideDebugMenu()
	{
		debugMenu.SetActive( false );
		mainMenu.SetActive( true );
	}

	public void ShowBookMenu()
	{
		bookMenu.SetActive( true );
		mainMenu.SetActive( false );
	}

	/// <summary>
	/// Matches on button name. CharacterBook, StoryBook and AcceBook get this menu as their boot
	/// parameter. SkillBook and AbilityBook share SceneId.SkillBook, are told apart by
	/// SkillBook.TYPE and carry this menu as parent.
	/// </summary>
	public void OnPressBookMenu(GameObject go)
	{
		switch( go.name )
		{
		case "CharacterBook":	MonoSingleton<SceneManager>.instance.AddScene( SceneId.CharacterBook, this );	break;
		case "SkillBook":
			var bootParam = new SkillBook.BootParam();
			bootParam.type = SkillBook.TYPE.SKILL;
			bootParam.parent = this;
			MonoSingleton<SceneManager>.instance.AddScene( SceneId.SkillBook, bootParam );
			break;
		case "AbilityBook":
			bootParam = new SkillBook.BootParam();
			bootParam.type = SkillBook.TYPE.ABILITY;
			bootParam.parent = this;
			MonoSingleton<SceneManager>.instance.AddScene( SceneId.SkillBook, bootParam );
			break;
		case "StoryBook":	MonoSingleton<SceneManager>.instance.AddScene( SceneId.StoryBook, this );		break;
		case "AcceBook":	MonoSingleton<SceneManager>.instance.AddScene( SceneId.AcceBook, this );			break;
		}
	
	}

	/// <summary>
	/// Open and close hooks do nothing. Cancel hides the menu, like OnClickCancel.
	/// </summary>
	public override void OnOpenPopup() {}
	public override void OnClosePopup(){}
	public override void OnCancelPopup()
	{
		Hide();
	}

	public void OnOpenSimulatorWindow()
	{
		var domainUrl = MonoSingleton<ProtocolManager>.instance.GetDomain();
		var sessionId = MonoSingleton<ProtocolManager>.instance.GetSessionId();

		// Builds domain + "debug/runtime/?session=<id>&url=<path>". The inner path is escaped so
		// its slashes stay part of the url parameter, and the result opens in the external
		// browser.
		var url = domainUrl + "debug/runtime/?session=" + sessionId + "&url=" + WWW.EscapeURL("debug/runtime/simulator/");
		Application.OpenURL( url );
	}
}
