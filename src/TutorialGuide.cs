/*
 * Runs tutorial overlays in two modes: highlighting chosen UI objects by moving them under a
 * tutorial container with looping cursor marks, and a character conversation that steps through
 * scenario lines on taps. Scenario data is parsed into CharScenario lists keyed by step.
 * CharNavigate starts a list, NextScenario shows each line, OnFinishedTypewrite arms the next tap,
 * and OnTapMask either finishes the typing or advances. One TweenAlpha, shared by every mode,
 * fades the dark mask between 0.004 and 0.6. The first-guide path parses its data, queues the navi
 * asset, plays a conversation and then shows an OK button that can report completion to the
 * server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialGuide : MonoBehaviour
{
	public delegate void OnEndNavigateCallback();
	public delegate void SubSceneEventHandler( string name );

	/// <summary>
	/// Post-increment: returns the step before advancing, so the first call returns 0 and leaves
	/// currentStep at 1.
	/// </summary>
	public int NextStep()
	{
		return this.currentStep++;
	}

	/// <summary>
	/// Groups the widgets of one message window; position and visibility go through the sprite's
	/// GameObject, so sprite must be assigned.
	/// </summary>
	[System.Serializable]
	public class MessageBox
	{
		public UISprite				sprite			= null;
		public TypewriterEffectEx	typewriter		= null;
		public UILabel				textLabel		= null;
		public GameObject			nextArrow		= null;
		public UILabel				pageLabel		= null;

		public Vector3 localPosition
		{
			get
			{
				return sprite.gameObject.transform.localPosition;
			}

			set
			{
				sprite.gameObject.transform.localPosition = value;
			}
		}

		public void SetActive( bool active )
		{
			sprite.gameObject.SetActive( active );
		}
	}

	/// <summary>
	/// Snapshot of an object's parent and layer, taken by ActivateUI before reparenting, plus the
	/// cursor mark made for it, so RestoreUI can undo both.
	/// </summary>
	private class UIRestoreInfo
	{
		public GameObject obj;
		public Transform parent;
		public int layer;
		public SpineUtility mark;

		public UIRestoreInfo( UIParts ui )
		{
			obj = ui.obj;
			parent = ui.obj.transform.parent;
			layer = ui.obj.layer;
		}
	}

	public class UIParts
	{
		public GameObject obj;
		public GameObject drag;
		public GameObject target;

		public UIParts( GameObject obj, GameObject drag = null, GameObject target = null )
		{
			this.obj = obj;
			this.drag = drag;
			this.target = target;
		}
	}

	/// <summary>
	/// One line of a conversation; unset fields keep the defaults below, e.g. a character at (200,
	/// -750) at half scale.
	/// </summary>
	public class CharScenario
	{
		public string text;
		public string talkAnim;
		public string endAnim;
		public int msgFrame;
		public float naviScale = 0.5f;
		public Vector2 naviPos = new Vector2( 200.0f, -750.0f );
		public Vector2 msgPos = new Vector2( -90.0f, -200.0f );
		public Vector2 maskSize = Vector2.zero;
		public Vector2 maskPos = Vector2.zero;

		public CharScenario( string text, string talkAnim, string endAnim )
		{
			this.text = text;
			this.talkAnim = talkAnim;
			this.endAnim = endAnim;
		}

		/// <summary>
		/// Every key is optional and a missing key keeps the field default; values go through
		/// ToString and int.Parse or float.Parse, so non-numeric text throws FormatException.
		/// </summary>
		public CharScenario( IDictionary<string, object> data )
		{
			int tmpX, tmpY;

			object obj;
			if( data.TryGetValue( "animv", out obj ) ) talkAnim = obj.ToString();
			if( data.TryGetValue( "anime", out obj ) ) endAnim = obj.ToString();
			if( data.TryGetValue( "text", out obj ) ) text = obj.ToString();
			if( data.TryGetValue( "scale", out obj ) ) naviScale = float.Parse( obj.ToString() );	// float

			// A coordinate pair is applied only when both keys exist; "posx" without "posy" leaves
			// naviPos at its default.
			if( data.TryGetValue( "posx", out obj ) ) {
				tmpX = int.Parse( obj.ToString() );
				if( data.TryGetValue( "posy", out obj ) ) {
					tmpY = int.Parse( obj.ToString() );
					naviPos = new Vector2( (float)tmpX, (float)tmpY );
				}
			}

			if( data.TryGetValue( "msgx", out obj ) ) {
				tmpX = int.Parse( obj.ToString() );
				if( data.TryGetValue( "msgy", out obj ) ) {
					tmpY = int.Parse( obj.ToString() );
					msgPos = new Vector2( (float)tmpX, (float)tmpY );
				}
			}

			if( data.TryGetValue( "msgframe", out obj ) ) msgFrame = int.Parse( obj.ToString() );

			if( data.TryGetValue( "maskw", out obj ) ) {
				tmpX = int.Parse( obj.ToString() );
				if( data.TryGetValue( "maskh", out obj ) ) {
					tmpY = int.Parse( obj.ToString() );
					maskSize = new Vector2( (float)tmpX, (float)tmpY );
				}
			}
			// Mask position is read only for a positive mask size; otherwise maskPos stays zero
			// and NextScenario shows no mask window.
			if( 0 < maskSize.x && 0 < maskSize.y ) {
				if( data.TryGetValue( "maskx", out obj ) ) {
					tmpX = int.Parse( obj.ToString() );
					if( data.TryGetValue( "masky", out obj ) ) {
						tmpY = int.Parse( obj.ToString() );
						maskPos = new Vector2( (float)tmpX, (float)tmpY );
					}
				}
			}
		}
	}

	[SerializeField] UISprite			maskSprite		= null;
	[SerializeField] TweenAlpha			maskTween		= null;
	[SerializeField] GameObject			UIContainer		= null;
	[SerializeField] GameObject			UIMarkContainer	= null;
	[SerializeField] GameObject			UIMarkObject	= null;
	[SerializeField] GameObject			naviObject		= null;
	[SerializeField] GameObject			naviChar		= null;
	[SerializeField] SpineUtility		naviSpine		= null;
	[SerializeField] MessageBox			naviMsgBox		= null;
	[SerializeField] MessageBox			sysMsgBox		= null;
	[SerializeField] UITexture			maskScraper		= null;
	[SerializeField] UISprite			maskWindow		= null;
	[SerializeField] GameObject			okButton		= null;

	private SpineUtility.SpineAsset		markAsset;
	private SpineUtility.SpineAsset		dragMarkAsset;
	
	private List<UIRestoreInfo>			uiRestoreList	= new List<UIRestoreInfo>();

	private List<CharScenario>			scenarioList	= null;
	private int							scenarioIndex	= 0;
	private CharScenario				currentScenario = null;
	/// <summary>
	/// waitTextFinished is true while the typewriter is still typing; enableNextTap becomes true
	/// once typing ends and is cleared by the tap that advances.
	/// </summary>
	private bool						waitTextFinished = false;
	private bool						enableNextTap	= false;

	private int							currentStep = 0;

	public delegate void NavigationCallback();
	[HideInInspector] public NavigationCallback mainNaviHandler = null;

	private OnEndNavigateCallback		tapWaitCallback	= null;
	private bool						enableTapWait	= false;

	[HideInInspector] public SubSceneEventHandler subSceneEventHandler = null;

	public OnEndNavigateCallback	onEndNavigate	= null;
	public OnEndNavigateCallback	onFinished		= null;

	/// <summary>
	/// Scenario lists keyed by the integer form of the data's keys.
	/// </summary>
	private Dictionary< int, List<CharScenario> > charScenario = new Dictionary< int, List<CharScenario> >();
	/// <summary>
	/// When true, OnTapOKButton skips the completion request.
	/// </summary>
	private bool						notSendClear	= false;
	private MessageBox					_msgBox			= null;
	/// <summary>
	/// Falls back to naviMsgBox until NextScenario assigns the box for the current line.
	/// </summary>
	private MessageBox					msgBox
	{
		get
		{
			return ( _msgBox == null ) ? naviMsgBox : _msgBox;
		}

		set
		{
			_msgBox = value;
		}
	}
	//================================================================================
	// 会話進行データ
	//================================================================================
	public void LoadCharScenario( IDictionary<string, object> data )
	{
		// Replaces all stored scenarios; each value is read as an object[] of dictionaries, and
		// two keys parsing to the same number (such as "1" and "01") make Add throw.
		charScenario.Clear();

		foreach( KeyValuePair<string, object> kv in data ) {
			List<CharScenario> scenarioList = new List<CharScenario>();
			foreach( object line in (kv.Value as object[]) ) {
				scenarioList.Add( new CharScenario( line as IDictionary<string, object> ) );
			}
			charScenario.Add( int.Parse(kv.Key), scenarioList );
		}
	}

	/// <summary>
	/// Returns null for an unknown step; CharNavigate treats null by calling its callback at once.
	/// </summary>
	public List<CharScenario> GetCharScenario( int step )
	{
		List<CharScenario>	list	= null;

		if( charScenario.ContainsKey( step ) ) list = charScenario[ step ];

		return list;
	}

	//================================================================================
	// リソース読み込み
	//================================================================================
	public void AddAssets( AssetBundleLoader loader )
	{
		loader.Add( "quest/navi/navi_char_11" );
		loader.Add( "common/tutorial_cursor" );
		loader.Add( "common/tutorial_drag_cursor" );
	}

	public void OnLoadAssets( AssetBundleLoader loader )
	{
		markAsset = SpineUtility.Load( new SpineUtility.SpineAssetDirect( "common/tutorial_cursor", "motion" ), loader );
		dragMarkAsset = SpineUtility.Load( new SpineUtility.SpineAssetDirect( "common/tutorial_drag_cursor", "motion" ), loader );
		naviSpine.Create( SpineUtility.Load( new SpineUtility.SpineAssetDirect( "quest/navi/navi_char_11", "motion" ), loader ), string.Empty, null );
		naviSpine.renderer.sortingLayerName = "Stage";
	}

	//================================================================================
	// お外キャラ会話シーン
	//================================================================================
	public void HideNaviChar()
	{
		naviObject.SetActive( false );
		SetMaskColor( false, true );
	}

	public void ClearMaskColor()
	{
		SetMaskColor( false, true );
	}

	//================================================================================
	// アプデガイド等
	//================================================================================
	public void UINavigate( List<UIParts> uiList, OnEndNavigateCallback callback = null )
	{
		ResetUI();
		naviObject.SetActive( false );
		SetMaskColor( false );

		onEndNavigate = callback;

		foreach( UIParts ui in uiList ) ActivateUI( ui );			
	}

	/// <summary>
	/// Objects are restored before the callback runs, so it sees the original hierarchy.
	/// </summary>
	public void FinishedStep()
	{
		ResetUI();

		if( onEndNavigate != null ) onEndNavigate();
	}

	/// <summary>
	/// Waits one frame before finishing; it must be run through StartCoroutine.
	/// </summary>
	public IEnumerator CoNextFrameFinishedStep()
	{
		yield return null;
		FinishedStep();
	}

	/// <summary>
	/// A running tween is stopped at the faded-out value and its handlers cleared, which drops a
	/// pending OnFinishedTween; then every object is returned in the order it was activated.
	/// </summary>
	public void ResetUI()
	{
		if( maskTween.enabled ) {
			maskTween.enabled = false;
			maskTween.value = 0.004f;
			maskTween.onFinished.Clear();
		}

		foreach( UIRestoreInfo info in uiRestoreList ) RestoreUI( info );
		uiRestoreList.Clear();
	}

	/// <summary>
	/// Recurses through all descendants; a null object is ignored.
	/// </summary>
	public static void SetObjectLayer( GameObject obj, int layer )
	{
		if( null == obj ) return;

		obj.layer = layer;
		foreach( Transform child in obj.transform ) SetObjectLayer( child.gameObject, layer );
	}

	/// <summary>
	/// The snapshot is taken before the parent changes, so RestoreUI gets the original parent and
	/// layer.
	/// </summary>
	private void ActivateUI( UIParts ui )
	{
		UIRestoreInfo info = new UIRestoreInfo( ui );

		ui.obj.SetActive( false );
		ui.obj.transform.parent = UIContainer.transform;
		SetObjectLayer( ui.obj, LayerMask.NameToLayer( "Tutorial" ) );
		ui.obj.SetActive( true );

		// Setting transform.parent keeps world position, so the localPosition copied below is
		// relative to UIContainer; a drag part gets the drag cursor, any other the tap cursor.
		SpineUtility mark = null;

		if( null != ui.drag ) {
			mark = NGUITools.AddChild( UIMarkContainer, UIMarkObject ).GetComponent<SpineUtility>();
			mark.Create( dragMarkAsset, "", null );
			mark.renderer.sortingLayerName = "UI";
			mark.gameObject.transform.localPosition = ui.obj.transform.localPosition;
			mark.gameObject.SetActive( true );
			mark.SetAnimation( "drag_loop", true );
		} else {
			mark = NGUITools.AddChild( UIMarkContainer, UIMarkObject ).GetComponent<SpineUtility>();
			mark.Create( markAsset, "", null );
			mark.renderer.sortingLayerName = "UI";
			mark.gameObject.transform.localPosition = ui.obj.transform.localPosition;
			mark.gameObject.SetActive( true );
			mark.SetAnimation( "cursor_loop", true );
		}
		info.mark = mark;

		uiRestoreList.Add( info );
	}

	private void RestoreUI( UIRestoreInfo info )
	{
		GameObject obj = info.obj;

		obj.SetActive( false );
		obj.transform.parent = info.parent;
		SetObjectLayer( obj, info.layer );
		obj.SetActive( true );

		// GameObject.Destroy()だと３Ｄオブジェクトの場合Destoroyが呼ばれるタイミングが遅れる。そのころにはもう戻ってきてるのでずれて表示されてしまう。
		if( null != info.mark ) GameObject.DestroyImmediate( info.mark.gameObject );
	}

	//================================================================================
	// お外会話
	//================================================================================
	public void CharNavigate( List<CharScenario> scenario, OnEndNavigateCallback callback )
	{
		if( scenario == null ) {
			callback();
			return;
		}

		naviObject.SetActive( true );
		SetMaskColor( true );

		onEndNavigate = callback;
		scenarioList = scenario;
		scenarioIndex = 0;
		if( msgBox.pageLabel != null ) msgBox.pageLabel.gameObject.SetActive( false );
		maskScraper.gameObject.SetActive( false );
		maskWindow.gameObject.SetActive( false );
		okButton.SetActive( false );
		NextScenario();
	}

	/// <summary>
	/// The index is advanced before display, so scenarioIndex doubles as the 1-based page number
	/// shown in the page label.
	/// </summary>
	private void NextScenario()
	{
		if( scenarioIndex < scenarioList.Count ) {
			currentScenario = scenarioList[ scenarioIndex ];
			scenarioIndex++;

			// ちょっと強引に拡大率設定
			var scale = naviSpine.gameObject.transform.localScale;
			scale.x = currentScenario.naviScale;
			scale.y = currentScenario.naviScale;
			naviSpine.gameObject.transform.localScale = scale;

			// ナビキャラ座標設定
			scale = naviChar.transform.localPosition;
			scale.x = currentScenario.naviPos.x;
			scale.y = currentScenario.naviPos.y;
			naviChar.transform.localPosition = scale;

			// msgFrame 11 uses the system box; for the navi box, 0 picks "fukidashi1" and any
			// other value "fukidashi2".
			if( currentScenario.msgFrame == 11 ) {
				sysMsgBox.SetActive( true );
				naviMsgBox.SetActive( false );
				msgBox = sysMsgBox;
			} else {	
				naviMsgBox.SetActive( true );
				sysMsgBox.SetActive( false );
				msgBox = naviMsgBox;
				naviMsgBox.sprite.spriteName = ( currentScenario.msgFrame == 0 ) ? "fukidashi1" : "fukidashi2";
			}

			var msgRoot = msgBox;

			// メッセージ表示座標
			scale = msgRoot.localPosition;
			scale.x = currentScenario.msgPos.x;
			scale.y = currentScenario.msgPos.y;
			msgRoot.localPosition = scale;

			msgRoot.textLabel.gameObject.SetActive( false );
			msgRoot.textLabel.text = currentScenario.text;
			msgRoot.textLabel.gameObject.SetActive( true );

			// For example, the third line of a guide with 4 counted comments shows "(3/4)".
			if( isFirstGuide && ( 2 <= firstGuideNumComment ) && ( msgRoot.pageLabel != null ) ) {
				msgRoot.pageLabel.text = string.Format( "({0}/{1})", scenarioIndex, firstGuideNumComment );
				msgRoot.pageLabel.gameObject.SetActive( true );
			}

			// The window frame is 30 pixels larger than the cutout, e.g. a 200x100 mask gives a
			// 230x130 window, both placed at maskPos.
			if( 0 < currentScenario.maskSize.x && 0 < currentScenario.maskSize.y ) {
				maskScraper.width = (int)currentScenario.maskSize.x;
				maskScraper.height = (int)currentScenario.maskSize.y;
				maskWindow.width = maskScraper.width + 30;
				maskWindow.height = maskScraper.height + 30;
				scale = maskScraper.gameObject.transform.localPosition;
				scale.x = currentScenario.maskPos.x;
				scale.y = currentScenario.maskPos.y;
				maskScraper.gameObject.transform.localPosition = scale;
				scale = maskWindow.gameObject.transform.localPosition;
				scale.x = currentScenario.maskPos.x;
				scale.y = currentScenario.maskPos.y;
				maskWindow.gameObject.transform.localPosition = scale;
				maskWindow.gameObject.SetActive( true );
				maskScraper.gameObject.SetActive( true );
			}

			msgRoot.nextArrow.SetActive( false );
			// Set replaces earlier handlers, so only this line's finish arms the next tap.
			EventDelegate.Set( msgRoot.typewriter.onFinished, OnFinishedTypewrite );
			msgRoot.typewriter.ResetToBeginning();
			waitTextFinished = true;

			if( !string.IsNullOrEmpty( currentScenario.talkAnim ) ) naviSpine.SetAnimation( currentScenario.talkAnim, true );
		} else {
			// Past the last line the end callback runs; enableNextTap stays false, so further taps
			// do nothing here.
			if( onEndNavigate != null ) onEndNavigate();
		}
	}

	/// <summary>
	/// The waitTextFinished guard makes only the first finish per line count.
	/// </summary>
	private void OnFinishedTypewrite()
	{
		if( waitTextFinished ) {
			waitTextFinished = false;
			enableNextTap  = true;
			msgBox.nextArrow.SetActive( true );

			if( currentScenario != null && !string.IsNullOrEmpty( currentScenario.endAnim ) ) naviSpine.SetAnimation( currentScenario.endAnim, true );
		}
	}

	/// <summary>
	/// Turning the mask on snaps it to the faded-out alpha without a tween.
	/// </summary>
	public void SetMask( bool on )
	{
		maskSprite.gameObject.SetActive( on );
		if( on ) maskTween.value = 0.004f;
	}

	/// <summary>
	/// Tweens over 0.3 seconds from the current alpha toward 0.6 (dark) or 0.004 (nearly clear),
	/// and does nothing if already at the target; a fade-out without noFollow chains
	/// OnFinishedTween, or calls it directly when already clear.
	/// </summary>
	private void SetMaskColor( bool on, bool noFollow = false )
	{
		if( on ) {
			if( maskTween.value != 0.6f ) {
				maskTween.enabled = true;
				maskTween.from = maskTween.value;
				maskTween.to = 0.6f;
				maskTween.delay = 0.0f;
				maskTween.duration = 0.3f;
				maskTween.onFinished.Clear();
				maskTween.ResetToBeginning();
				maskTween.PlayForward();
			}
		} else {
			if( maskTween.value != 0.004f ) {
				maskTween.enabled = true;
				maskTween.from = maskTween.value;
				maskTween.to = 0.004f;
				maskTween.delay = 0.0f;
				maskTween.duration = 0.3f;
				maskTween.onFinished.Clear();
				if( !noFollow ) EventDelegate.Add( maskTween.onFinished, OnFinishedTween, true );
				maskTween.ResetToBeginning();
				maskTween.PlayForward();
			} else if( !noFollow ) {
				OnFinishedTween();
			}
		}
	}

	/// <summary>
	/// After three seconds the mask darkens back to 0.6 over one second; clearing onFinished stops
	/// the chain from repeating.
	/// </summary>
	private void OnFinishedTween()
	{
		maskTween.from = maskTween.value;
		maskTween.to = 0.6f;
		maskTween.delay = 3.0f;
		maskTween.duration = 1.0f;
		maskTween.onFinished.Clear();
		maskTween.ResetToBeginning();
		maskTween.PlayForward();
	}


	//================================================================================
	// タップ待機（スキップ禁止用）
	//================================================================================
	public void TapWait( OnEndNavigateCallback callback, float startDelay = 0.0f )
	{
		tapWaitCallback = callback;
		if( 0 < startDelay ) {
			Invoke( "StartTapWait", startDelay );
		} else {
			StartTapWait();
		}
	}

	private void StartTapWait()
	{
		enableTapWait = true;
	}


	//================================================================================
	// お外画面タップ処理
	//================================================================================
	public void OnTapMask()
	{
		if( waitTextFinished ) {
			msgBox.typewriter.Finish();
		} else if( enableNextTap ) {
			enableNextTap = false;
			NextScenario();
		}

		if( enableTapWait && tapWaitCallback != null ) {
			enableTapWait = false;
			tapWaitCallback();
		}
	}

	public void SubSceneEvent( string name )
	{
		if( subSceneEventHandler != null ) subSceneEventHandler( name );
	}

	//Nextが終了した時にコールバック飛ばす
	public void FinishedSubSceneEvent()
	{
		if( mainNaviHandler != null ) mainNaviHandler();
	}

	//================================================================================
	// 初回ガイド
	//================================================================================
	public bool isFirstGuide
	{
		get
		{
			return ( ( 0 < charScenario.Count ) && ( firstGuideId != 0 ) );
		}
	}

	/// <summary>
	/// data is replaced by the nested "firstguide" dictionary; the navi asset is queued only when
	/// both scenarios and a nonzero id are present.
	/// </summary>
	public void ParseFirstGuide( AssetBundleLoader loader, IDictionary<string, object> data )
	{
		object obj;

		if( data.TryGetValue( "firstguide", out obj ) ) {
			data = obj as IDictionary<string, object>;

			//シナリオ
			if( data.TryGetValue( "scenario", out obj ) ) LoadCharScenario( obj as IDictionary<string, object> );
			//ID
			if( data.TryGetValue( "fgid", out obj ) ) firstGuideId = int.Parse( obj.ToString() );
		}

		if( isFirstGuide ) AddNaviAsset( loader );
	}

	public void AddNaviAsset( AssetBundleLoader loader )
	{
		loader.Add( "quest/navi/navi_char_11" );
	}

	/// <summary>
	/// force loads the navi character even when no first guide is set.
	/// </summary>
	public void OnLoadFirstGuide( AssetBundleLoader loader, bool force = false )
	{
		if( isFirstGuide || force ) {
			naviSpine.Create( SpineUtility.Load( new SpineUtility.SpineAssetDirect( "quest/navi/navi_char_11", "motion" ), loader ), string.Empty, null );
			naviSpine.renderer.sortingLayerName = "Stage";
		}
	}

	/// <summary>
	/// An unknown id returns without calling the callback; lines with msgFrame below 10 count as
	/// comments, e.g. frames 0, 1 and 11 give 2.
	/// </summary>
	public void StartFirstGuide( int id, bool notOnce = false, OnEndNavigateCallback callback = null )
	{
		if( !charScenario.ContainsKey( id ) ) return;

		int numComment = 0;
		foreach( var line in charScenario[id] ) {
			if( line.msgFrame < 10 ) numComment += 1;
		}
		notSendClear = notOnce;
		onFinished = callback;
		this.gameObject.SetActive( true );
		naviMsgBox.textLabel.fontSize = 23;
		firstGuideNumComment = numComment;
		CharNavigate( charScenario[id], OnFinishedFirstGuide );
	}

	private int		firstGuideId			= 0;
	private int		firstGuideNumComment	= 0;

	/// <summary>
	/// The conversation end shows the OK button rather than closing, leaving closing to
	/// OnTapOKButton.
	/// </summary>
	private void OnFinishedFirstGuide()
	{
		okButton.SetActive( true );			
	}

	/// <summary>
	/// The id is sent before being zeroed; onFinished is cleared after it runs, so it fires once.
	/// </summary>
	public void OnTapOKButton()
	{
		if( !notSendClear ) {
			var service = new ProtocolService.DefaultService();
			service.url = "tutorial/firstguide/done/";
			service.request.param.Add( "fgid", firstGuideId );
			ProtocolManager.Request( service );
		}

		firstGuideId = 0;
		this.gameObject.SetActive( false );
		if( onFinished != null ) {
			onFinished();
			onFinished = null;
		}
	}
}
