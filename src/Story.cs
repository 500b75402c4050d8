/*
 * Plays a story scenario fetched from the server. OnStartScene requests the scenario,
 * OnReceiveStory queues its backgrounds, characters, spines, images, voices, BGMs and SEs for
 * loading, and OnLoadAsset builds the stage objects and caches audio before starting playback.
 * PlayNextCommand runs commands in a loop until one returns false, which means playback must wait
 * for a trigger: a background tap, the end of a timed wait or of typed text, a story button click,
 * a finished foreground animation, or an external event. playStatus, enableBackgroundClick and
 * enableButton are shared by the command handlers and OnClickBackground to decide what a tap does.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using System.Text.RegularExpressions;

public class Story : MonoBehaviour
{
	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private GameObject main;
	[SerializeField] private StoryStageCamera stageCamera;
	[SerializeField] private GameObject charStage;
	[SerializeField] private GameObject imageStage;
	[SerializeField] private GameObject charPrefab;
	[SerializeField] private GameObject imagePrefab;
	[SerializeField] private StoryBackground backGround;
	[SerializeField] private StoryStageEffect stageEffect;
	[SerializeField] private UITexture bgTexture;
	[SerializeField] private UILabel monoText;
	[SerializeField] private StoryButton storyButton;
	[SerializeField] private GameObject activeBoard;
	[SerializeField] private StoryActiveBoard boards;
	[SerializeField] private StoryLogBoard logBoard;
	[SerializeField] private UILabel logButtonLabel;
	[SerializeField] private GameObject headerObject;
	[SerializeField] private GameObject topUIObject;
	[SerializeField] private SpineUtility spineFilter;
	[SerializeField] private SpineUtility spineBackground;
	[SerializeField] private SpineUtility spineForeground;
	[SerializeField] private UIPanel tutorialButtons;
	[SerializeField] private GameObject skipConfirm;


	/// <summary>
	/// Set by OnStartScene; when the scene starts without one, a default instance with a fixed
	/// scenario name is used.
	/// </summary>
	private StoryData.BootParam bootParam = null;
	private StoryData.Scenario scenario = null;
	/// <summary>
	/// Stage frames created in OnLoadAsset, one per scenario character or image; each frame
	/// receives its list index in Init.
	/// </summary>
	private List< StoryChar > chars = new List< StoryChar >();
	private List< StoryImage > images = new List< StoryImage >();
	/// <summary>
	/// Character speaking the text being typed; set by ShowText and cleared by FinishedShowText
	/// once its follow-up animation is chosen.
	/// </summary>
	private StoryChar currentChar = null;
	/// <summary>
	/// Set by ShowMonoText so that FinishedShowMonoText only ends a wait that a mono text actually
	/// started.
	/// </summary>
	bool waitTextFinished = false;
	/// <summary>
	/// Set by a hide command on the board target, so PlayNextCommand stops turning activeBoard back
	/// on.
	/// </summary>
	private bool hideActiveBoard = false;
	[System.Serializable]
	public class HeaderUI {
		public UILabel chapterCName;
		public UILabel chapterCaption;
		public UILabel chapterTitle;

		public UILabel areaCaption;
		public UILabel areaName;
		public UITable table;
	}
	/// <summary>
	/// Sorting orders inside the Stage sorting layer, where higher values draw in front;
	/// SetBackground uses BACKGROUND (1) and SetFilter uses FRONTFILTER (120), so the filter covers
	/// everything else on the stage.
	/// </summary>
	public enum STAGEORDER
	{
		BACKGROUND = 1,
		CHARBASE = 10,
		CHARSTEPFORWARD = 50,
		CHAREFFECT = 100,
		STAGEEFFECT = 110,
		FRONTFILTER = 120,
	}

	[SerializeField] private HeaderUI headerUI = new HeaderUI();
	/// <summary>
	/// Mono text defaults, used when the command has no cps or size argument.
	/// </summary>
	int defaultCharsParSecond = 20;
	int defaultFontSize = 26;
	/// <summary>
	/// Clips read from the bundles, keyed by the names in scenario.voice and scenario.ses; SEs the
	/// SoundManager already holds are left out of seResources.
	/// </summary>
	Dictionary<string, AudioClip> voiceResources = new Dictionary<string, AudioClip>();
	Dictionary<string, AudioClip> seResources = new Dictionary<string, AudioClip>();

	/// <summary>
	/// What a background tap currently interrupts: INVOKE a skippable wait, TEXT a typing text
	/// board, MONOTEXT the mono text; with NONE a tap may advance.
	/// </summary>
	enum PLAYSTATUS
	{
		NONE,
		INVOKE,
		TEXT,
		MONOTEXT
	}
	private PLAYSTATUS playStatus = PLAYSTATUS.NONE;
	
	/// <summary>
	/// enableBackgroundClick lets a tap advance, enableForegroundClick lets a tap dismiss a looping
	/// foreground animation, enableButton blocks taps while a story button is shown, and
	/// disableSkip blocks every background tap.
	/// </summary>
	private bool enableBackgroundClick = false;
	private bool enableForegroundClick = false;
	private bool enableButton = false;
	private bool disableSkip = false;
	/// <summary>
	/// Animation named by the foreground command's tapnext argument, looped after the foreground
	/// sequence completes.
	/// </summary>
	string foregroundTapNextAnim = "";

	void Awake()
	{
		// The story UI stays hidden until OnLoadAsset has built the stage.
		main.gameObject.SetActive( false );
		backGround.onClickCallback = this.OnClickBackground;
		storyButton.onClickCallback = this.OnClickStoryButton;
		logBoard.onFinished = this.OnFinishedLogSwitch;
	}

	private void OnStartScene( object param )
	{
		bootParam = param as StoryData.BootParam;
		if( bootParam == null ) {
			bootParam = new StoryData.BootParam();
			bootParam.scenarioName = "A10105002";
			bootParam.isTutorial = false;
		}

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		// The ProtocolManager tutorial flag picks the endpoint; SendSkipScenarioNo makes the same
		// choice.
		service.url = ( MonoSingleton< ProtocolManager >.instance.isTutorial )? "tutorial/story/" : "story/";
		service.onRecieveResponse += this.OnReceiveStory;
		service.request.param.Add( "name", bootParam.scenarioName );

		service.isLoading = false;
		ProtocolManager.Request( service );

		// The loading indicator stays up until OnLoadAsset hides it.
		MonoSingleton< SceneManager >.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}
	public void OnReceiveStory( ProtocolService.ProtocolServiceBase service ) {
		scenario = new StoryData.Scenario( service.responseObject.param );

		// Paths queued here must match those OnLoadAsset reads back with LoadObject, e.g. voice
		// "v1" is queued as "voice/v1" and read from that same path.
		loader.Clear();
		// A nonzero debugBg replaces every scenario background with a single one; SetBackground
		// applies the same override when showing it.
		if (bootParam.debugBg != 0)
		{
			loader.Add("story/bg/story_bg_" + bootParam.debugBg);
		}
		else
		{
			foreach (var bg in scenario.bgs)
			{
				loader.Add("story/bg/story_bg_" + bg);
			}
		}
		
		foreach( var chara in scenario.chars.Values ) {
			loader.Add( chara.assetName );
		}
		foreach (var spine in scenario.spines.Values)
		{
			loader.Add(spine.assetName);
		}
		foreach (var image in scenario.images.Values)
		{
			loader.Add(image.assetName);
		}
		foreach (var voice in scenario.voice) {
			loader.Add("voice/" + voice );
		}
		foreach( string bgm in scenario.bgms ) {
			loader.Add( SoundManager.BgmAssetName( bgm ) );
		}
		foreach (string se in scenario.ses)
		{
			// SEs the SoundManager already holds are not loaded; PlaySE plays them by name
			// instead.
			if (!MonoSingleton<SoundManager>.instance.ExistSE(se))
			{
				loader.Add("se/" + se);
			}
		}
		loader.Load( true );
	}

	public void OnLoadAsset() {
		// With checkLoadData set, a bundle load error aborts by throwing before the UI is shown.
		if (bootParam.checkLoadData && MonoSingleton<AssetBundleManager>.instance.isLoadError)
		{
			throw new System.Exception("AssetBundleロードエラー");
		}

		main.gameObject.SetActive( true );
		SetHeader();
		// Skip buttons appear only in tutorial runs that do not disable skipping.
		tutorialButtons.gameObject.SetActive(bootParam.isTutorial && !bootParam.disableSkip);
		stageEffect.Init(scenario);
		foreach( StoryData.Char data in scenario.chars.Values ) {
			StoryChar storyChar = CreateStoryCharFrame();
			// chars.Count before the Add gives each character its zero-based index: 0, 1, 2 and so
			// on.
			storyChar.Init( loader, scenario, data, chars.Count );

			// Storing the frame on the data lets command handlers reach it through
			// scenario.GetChar(...).frame.
			data.frame = storyChar;
			chars.Add( storyChar );
		}
		foreach (StoryData.Spine data in scenario.spines.Values)
		{
			data.LoadAsset(loader);
		}
		foreach (StoryData.Image data in scenario.images.Values)
		{
			StoryImage storyImage = CreateStoryImageFrame();
			storyImage.Init(loader, data, images.Count);

			data.frame = storyImage;
			images.Add(storyImage);
		}

		foreach( string voice in scenario.voice ) {
			AudioClip clip = loader.LoadObject( "voice/" + voice, voice ) as AudioClip;
			// Dictionary.Add throws if scenario.voice names the same voice twice.
			voiceResources.Add( voice, clip );
		}


		SceneRoot scene = GetComponent< SceneRoot >();
		foreach( string bgm in scenario.bgms ) {
			scene.RegistSceneBgm( loader, bgm );
		}
		foreach( string se in scenario.ses ) {
			// Same filter as in OnReceiveStory, so only SEs queued there are read back here.
			if( !MonoSingleton< SoundManager >.instance.ExistSE( se ) ) {
				AudioClip clip = loader.LoadObject( "se/" + se, se ) as AudioClip;
				seResources.Add( se, clip );
			}
		}

		if( bootParam.onStart != null ) {
			bootParam.onStart();
		}

		MonoSingleton< SceneManager >.instance.HideLoading();

		// The first batch of commands runs as soon as the stage is ready.
		PlayNextCommand();
	}

	public void OnRemoveScene()
	{
		MonoSingleton<SoundManager>.instance.StopBGM(true, 1f);
	}

	private StoryChar CreateStoryCharFrame() {
		GameObject obj = NGUITools.AddChild( charStage, charPrefab );
		StoryChar storyChar = obj.GetComponent< StoryChar >();
		return storyChar;
	}

	private StoryImage CreateStoryImageFrame()
	{
		GameObject obj = NGUITools.AddChild(imageStage, imagePrefab );
		StoryImage storyImage = obj.GetComponent< StoryImage>();
		return storyImage;
	}
	private void SetHeader() {
		headerUI.chapterCName.text  = bootParam.chapterCName;
		headerUI.chapterCaption.text  = bootParam.chapterCaption;
		headerUI.chapterTitle.text  = bootParam.chapterTitle;
		headerUI.areaCaption.gameObject.SetActive(!string.IsNullOrEmpty(bootParam.areaCaption));
		headerUI.areaName.gameObject.SetActive(!string.IsNullOrEmpty(bootParam.areaName));
		// The caption gets a trailing space only when an area name follows, e.g. caption "Area"
		// and name "North" show as "Area North"; Reposition re-lays the table after labels are
		// shown or hidden.
		headerUI.areaCaption.text  = bootParam.areaCaption + (string.IsNullOrEmpty(bootParam.areaName) ? string.Empty : " ");
		headerUI.areaName.text  = bootParam.areaName;
		headerUI.table.Reposition ();
	}

	/// <summary>
	/// Exit priority: a configured next scene, then the onFinished callback, otherwise this scene
	/// removes itself.
	/// </summary>
	public void OnEndScenario() {
		if( bootParam.nextSceneId != SceneId.None ) {
			MonoSingleton< SceneManager >.instance.ChangeScene( bootParam.nextSceneId, bootParam.nextSceneParam );
		}
		else if (bootParam.onFinished != null) {
			bootParam.onFinished();
		} else {
			SceneId sceneId = GetComponent< SceneRoot >().sceneId;
			MonoSingleton< SceneManager >.instance.RemoveScene( sceneId );
		}
	}
	
	/// <summary>
	/// Taps are ignored while skipping is disabled, the log is open, a story button is up, or any
	/// stage effect, camera or character is still in progress; otherwise a tap first cuts short the
	/// current wait or text, and only a tap with enableBackgroundClick set stops the voice and
	/// advances.
	/// </summary>
	public void OnClickBackground() {
		if( disableSkip || logBoard.isShow() || enableButton ) {
			return;
		}

		if( stageEffect.IsProgress() || stageCamera.IsProgress() ) {
			return;
		}

		foreach( var chara in chars ) {
			if( chara.IsProgress() ) {
				return;
			}
		}

		// Cancelling a skippable wait does not advance by itself; it arms enableBackgroundClick so
		// the next tap does.
		if( playStatus == PLAYSTATUS.INVOKE ) {
			CancelInvoke( "EndWait" );
			playStatus = PLAYSTATUS.NONE;
			enableBackgroundClick = true;
		}
		else if( playStatus == PLAYSTATUS.TEXT ) {
			// Finish completes the typing at once; advancing still needs enableBackgroundClick,
			// which FinishedShowText sets as the board's onFinishedTypewrite callback.
			StoryTextBoard board = boards.GetCurrentBoard();
			if( board != null ) {
				board.Finish();
			}
		}
		else if( playStatus == PLAYSTATUS.MONOTEXT ) {
			TypewriterEffectEx ex = monoText.gameObject.GetComponent< TypewriterEffectEx >();
			ex.Finish();
		}
		else if( enableBackgroundClick ) {
			MonoSingleton< SoundManager >.instance.StopVoice();
			PlayNextCommand();
		}

	}

	public void OnClickLogSwitch()
	{
		// When Toggle returns true the log opens and the active text board is hidden; on closing,
		// OnFinishedLogSwitch restores the board.
		if( logBoard.Toggle())
		{
			activeBoard.SetActive( false );
			logBoard.Open();
		}
		else
		{
			logBoard.Close();	
		}
	}

	/// <summary>
	/// Called when the log board's open or close finishes; the active board returns only after
	/// closing.
	/// </summary>
	public void OnFinishedLogSwitch( bool show )
	{
		if( show ) {
			logButtonLabel.text = Localization.Get( "CLOSE" );
		}
		else {
			activeBoard.SetActive( true );
			logButtonLabel.text = "LOG";
		}
	}


	/// <summary>
	/// Stops any voice and leaves the scenario at once, sending the skip notice first only when
	/// isNoNeedToCheckSkip is set.
	/// </summary>
	public void OnSkip() {
		MonoSingleton< SoundManager >.instance.StopVoice();
		if( bootParam.isNoNeedToCheckSkip ) {
			SendSkipScenarioNo();
		}
		OnEndScenario();
	}

	/// <summary>
	/// Sends the scenario name to the checkskip endpoint; no response handler is attached.
	/// </summary>
	private void SendSkipScenarioNo() {

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = ( MonoSingleton< ProtocolManager >.instance.isTutorial )? "tutorial/story/checkskip/" : "story/checkskip/";
		service.request.param.Add( "name", bootParam.scenarioName );
		service.isLoading = false;
		ProtocolManager.Request( service );

	}

	/// <summary>
	/// Clears the tap flag and mono text before running commands; PlayCommand returns true to keep
	/// going and false to stop until something calls PlayNextCommand again.
	/// </summary>
	private void PlayNextCommand() {
		enableBackgroundClick = false;
		if( !hideActiveBoard ) {
			activeBoard.SetActive( true );
		}
		monoText.gameObject.SetActive( false );

		while( PlayCommand() );
	}

	/// <summary>
	/// Names with a colon route by prefix, e.g. "char:move" goes to HandleCharacterCommand with
	/// "move", and an unknown prefix returns false, halting the loop; names without a colon go to
	/// HandleDefaultCommand, and a null command ends the scenario.
	/// </summary>
	private bool PlayCommand() {
		StoryData.Command cmd = scenario.NextCommand();
		if (cmd == null) {
			OnEndScenario();
			return false;
		}

		var cmdSplitList = cmd.name.Split ( ':' );
		if (1 < cmdSplitList.Length)
		{
			switch (cmdSplitList[0])
			{
				case "char":
					return HandleCharacterCommand(cmdSplitList[1], cmd);
				case "image":
					return HandleImageCommand(cmdSplitList[1], cmd);
				case "camera":
					return stageCamera.HandleCommand(cmdSplitList[1], cmd);
				// Playback continues after an event; eventwait is the command that stops the loop,
				// and OnFinishedStoryExternalEvent resumes it.
				case "event":
					if (bootParam.onEvent != null)
					{
						bootParam.onEvent(cmdSplitList[1], cmd, scenario.serverInfo);
					}
					return true;
				default:
					break;
			}
			return false;
		}
		else
		{
			return HandleDefaultCommand(cmd);
		}
	}

	/// <summary>
	/// For char:effect the character is the second targetList entry, so fewer than two targets
	/// fail; other char commands use cmd.target. An unknown character returns false and halts
	/// playback; otherwise the frame's own return value decides whether the loop continues.
	/// </summary>
	private bool HandleCharacterCommand( string name, StoryData.Command cmd ) {
		StoryData.Char data = null;
		switch( name )
		{
		case "effect":
			if( cmd.targetList.Count < 2 ) {
				return false;
			}
			data = scenario.GetChar( cmd.targetList[ 1 ] );
			break;
		default:
			data = scenario.GetChar( cmd.target );
			break;
		}

		if( data == null ) {
			return false;
		}

		return data.frame.HandleCommand( name, cmd );
	}

	/// <summary>
	/// Images are found by cmd.target; an unknown image halts the loop, otherwise the frame's
	/// return value decides.
	/// </summary>
	private bool HandleImageCommand(string name, StoryData.Command cmd) {
		StoryData.Image data = null;
		switch( name )
		{
		default:
			data = scenario.GetImage( cmd.target );
			break;
		}

		if( data == null ) {
			return false;
		}

		return data.frame.HandleCommand( name, cmd );
	}

	/// <summary>
	/// Returning true keeps the loop going; wait-type commands return false and resume through
	/// EndWait, a background tap, a text finish callback, a foreground animation end or an external
	/// event. Unknown names also return false.
	/// </summary>
	private bool HandleDefaultCommand( StoryData.Command cmd ) {
		switch( cmd.name ) {
		case "bg":
			SetBackground( cmd );
			return true;
		case "bgm":
			MonoSingleton< SoundManager >.instance.PlayBGM( cmd.target );
			return true;
		case "se":
			PlaySE( cmd.target );
			return true;
		case "wait":
			// With noskip=1 playStatus stays unchanged and tap advancing is off, so only EndWait
			// resumes; otherwise status INVOKE lets a tap cancel the wait. Invoke takes cmd.time
			// in seconds.
			if (cmd.args.ContainsKey("noskip") && cmd.args["noskip"] == "1")
			{
				enableBackgroundClick = false;
			}
			else
			{
				playStatus = PLAYSTATUS.INVOKE;
			}
			Invoke( "EndWait", cmd.time );
			return false;
		case "tapwait":
			// Only arms tapping; the next background tap advances.
			enableBackgroundClick = true;
			return false;
		case "textwait":
			ShowText( cmd );
			return false;
		case "monowait":
			ShowMonoText( cmd );
			return false;
		case "eventwait":
			return false;
		case "filter":
			SetFilter( cmd );
			return true;
		case "flash":
			stageEffect.Flash( cmd );
			return true;
		case "shake":
			stageEffect.Shake( cmd );
			return true;
		case "effect":
			if (cmd.targetType == "spine")
			{
				stageEffect.SpineEffect( cmd );
			}
			else
			{
				Effect( cmd );
			}
			return true;
		case "button":
			// Returns true, so later commands keep running while the button shows; background taps
			// stay ignored until OnClickStoryButton clears enableButton and continues.
			storyButton.Show( int.Parse( cmd.target ), cmd );
			enableButton = true;
			return true;
		case "foreground":
			// Returns false: playback resumes when the foreground animation ends or, with tapnext,
			// when it is tapped.
			ForegoundEffect( cmd );
			return false;
		case "hide":
			ShowObject(cmd, false);
			return true;
		case "show":
			ShowObject(cmd, true);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only header, board and topui targets are handled; others are ignored.
	/// </summary>
	private void ShowObject(StoryData.Command cmd, bool show)
	{
		switch (cmd.target)
		{
			case "header":
				headerObject.SetActive(show);
				break;
			case "board":
				boards.gameObject.SetActive(show);
				hideActiveBoard = !show;
				break;
			case "topui":
				topUIObject.SetActive(show);
				break;
		}
	}

	/// <summary>
	/// bg targets show a bundle texture at its own pixel size; spine targets show a spine
	/// background in the Stage layer at cmd.pos; any other type changes nothing.
	/// </summary>
	private void SetBackground( StoryData.Command cmd ) {

		if (cmd.targetType == "bg")
		{
			spineBackground.gameObject.SetActive(false);
			bgTexture.gameObject.SetActive(true);
				
			string textureName = cmd.target;
			if (bootParam.debugBg != 0)
			{
				textureName = bootParam.debugBg.ToString();
			}
			// Reads bg.png from the bundle queued in OnReceiveStory under the same name.
			Texture2D texture = loader.LoadObject("story/bg/story_bg_" + textureName, "bg.png") as Texture2D;
			bgTexture.mainTexture = texture;
			bgTexture.width = texture.width;
			bgTexture.height = texture.height;
		}
		else if (cmd.targetType == "spine")
		{
			var spine = scenario.GetSpine(cmd.target);
			if (spine == null)
			{
				return;
			}
			spineBackground.Create(spine.spineAsset);
			spineBackground.FlipX = cmd.args.ContainsKey("flip") && cmd.args["flip"] == "1";
			spineBackground.renderer.sortingLayerName = "Stage";
			spineBackground.sortingOrder = (int)STAGEORDER.BACKGROUND;
			spineBackground.gameObject.transform.localPosition = new Vector3(cmd.pos.x, cmd.pos.y, 0);

			bgTexture.gameObject.SetActive(false);
			spineBackground.gameObject.SetActive(true);


			// One animation loops; with more, the first plays once, middle ones are queued once
			// and the last loops, e.g. [open, idle] plays open once then loops idle.
			if (cmd.anims.Count == 1)
			{
				spineBackground.SetAnimation(cmd.anims[0], true);
			}
			else
			{
				for (int i = 0; i < cmd.anims.Count; ++i)
				{
					string anim = cmd.anims[ i ];
					if( i == 0 ) {
						spineBackground.SetAnimation( anim, false );
					}
					else if( i + 1 < cmd.anims.Count ) {
						spineBackground.AddAnimation( anim, false );
					}
					else {
						spineBackground.AddAnimation( anim , true );
					}
				}
			}
		}
	}

	/// <summary>
	/// Timed wait ended: clear the INVOKE status and continue.
	/// </summary>
	private void EndWait() {
		playStatus = PLAYSTATUS.NONE;
		PlayNextCommand();
	}

	private void ShowText( StoryData.Command cmd ) {
		// Status stays TEXT until FinishedShowText resets it.
		playStatus = PLAYSTATUS.TEXT;
		// テキストオプション
		StoryData.BOXTYPE boxType = cmd.boxType;
		string name = string.Empty;

		// ふきだし状態
		StoryData.Char character = scenario.GetChar( cmd.target );
		if( character == null ) {
			currentChar = null;
			name = cmd.cname;
		}
		else {
			currentChar = character.frame;

			// anims[0] plays while the text types; FinishedShowText handles the rest.
			if( 0 < cmd.anims.Count ) {
				currentChar.SetAnimation( cmd.anims[ 0 ] );
			}
			// cname overrides the character's own name, and a BOARD box type is replaced by the
			// character's box type.
			name = string.IsNullOrEmpty( cmd.cname )? character.name : cmd.cname;
			if( boxType == StoryData.BOXTYPE.BOARD ) {
				boxType = currentChar.GetBoxType();
			}
		}


		// キャラクターのステータス
		foreach( var chara in chars ) {
			// The speaker steps forward and every other character steps back; with no speaker all
			// step back.
			if( currentChar == chara ) {
				chara.StepForward();
			}
			else {
				chara.StepBack();
			}
		}

		// The {%NAME%} placeholder becomes the player's name with markup removed.
		string text = ConvertTextData(cmd.text);
		// キャラクターのテキストボード
		StoryTextBoard mainBoard = boards.GetEmptyBoard();
		// The callback is set again on each board, since GetEmptyBoard cycles a fixed set of
		// boards.
		mainBoard.onFinishedTypewrite = this.FinishedShowText;
		mainBoard.Typewrite( name, text, cmd, boxType );

		// ログを追加する
		logBoard.AddLog( name, text, cmd.voice, boxType );
		PlayVoice( cmd );

	}

	private string ConvertTextData(string src)
	{
		return src.Replace("{%NAME%}",removeBBCodeFromName(MonoSingleton<DataManager>.instance.GetUserName()) );
	}

	/// <summary>
	/// Removes each listed start tag with its end tag, then any run of six hexadecimal characters
	/// and any leftover "[]". Example: "[b][ff0000]Bob[/b]" becomes "[ff0000]Bob", then "[]Bob",
	/// then "Bob".
	/// </summary>
	private string removeBBCodeFromName(string bbcText)
	{
		string ret = bbcText;

		List<string> startBBCode= new List<string>()
		{
			"[b]",
			"[i]",
			"[u]",
			"[s]",
			"[sub]",
			"[sup]"
		};

		List<string> endBBCode = new List<string>()
		{
			"[/b]",
			"[/i]",
			"[/u]",
			"[/s]",
			"[/sub]",
			"[/sup]"
		};

		for (int nI =0; nI < startBBCode.Count; ++nI)
		{
			if (ret.Contains(startBBCode[nI]))
			{
				ret = ret.Replace(startBBCode[nI], string.Empty);
				ret = ret.Replace(endBBCode[nI], string.Empty);
				// nI = -1 becomes 0 after ++nI, so the scan restarts at the first tag and ends
				// once no start tag remains.
				nI = -1;
			}
		}

		string unityColorCodePattern = "[0-9a-fA-F]{6}";
		Regex regex = new Regex(unityColorCodePattern);
		ret = regex.Replace(ret, string.Empty);
		ret = ret.Replace("[]", string.Empty);
		return ret;
	}

	/// <summary>
	/// Hides the text boards, types cmd.text in the mono label and sets status MONOTEXT until
	/// FinishedShowMonoText.
	/// </summary>
	private void ShowMonoText( StoryData.Command cmd ) {
		playStatus = PLAYSTATUS.MONOTEXT;
		activeBoard.SetActive( false );
		monoText.gameObject.SetActive( false );

		monoText.text = cmd.text;
		// テキストスクロールの設定
		TypewriterEffectEx ex = monoText.gameObject.GetComponent< TypewriterEffectEx >();
		monoText.gameObject.SetActive( true );

		// cps and size arguments override the defaults; int.Parse throws on a non-numeric value.
		ex.charsPerSecond = ( !cmd.args.ContainsKey( "cps" ) )? defaultCharsParSecond : int.Parse( cmd.args[ "cps" ] );
		monoText.fontSize = ( !cmd.args.ContainsKey( "size" ) )? defaultFontSize :  int.Parse( cmd.args[ "size" ] );
		monoText.alignment = cmd.GetTextAlignOption( NGUIText.Alignment.Left );

		// Restarts typing from the first character of the new text.
		ex.ResetToBeginning();
		PlayVoice( cmd );
		waitTextFinished = true;
	}

	private void PlayVoice( StoryData.Command cmd ) {
		if( !string.IsNullOrEmpty( cmd.voice ) ) {
			PlayVoice( cmd.voice );
		}
	}
	
	private void PlayVoice(string voice)
	{
		// Voices not loaded for this scenario are silently ignored.
		if( voiceResources.ContainsKey( voice ) ) {
			MonoSingleton< SoundManager >.instance.PlayVoice( voiceResources[ voice ] );
		}
	}

	private void PlaySE( string se ) {
		// Clips loaded for this scenario play directly; any other name goes to SoundManager, which
		// covers SEs it already held at load time.
		if( seResources.ContainsKey( se ) ) {
			MonoSingleton< SoundManager >.instance.PlaySE( seResources[ se ] );

		}
		else {
			MonoSingleton< SoundManager >.instance.PlaySE( se );
		}
	}

	/// <summary>
	/// An empty type or target turns the filter off; non-spine types and unknown spines leave it as
	/// it was. Animations follow the same sequencing as the spine background.
	/// </summary>
	private void SetFilter( StoryData.Command cmd ) {
		if( string.IsNullOrEmpty( cmd.targetType ) || string.IsNullOrEmpty( cmd.target ) ) {
			spineFilter.gameObject.SetActive( false );
			return;
		}

		if( cmd.targetType != "spine" ) {
			return;
		}

		StoryData.Spine spine = scenario.GetSpine( cmd.target );
		if( spine == null ) {
			return;
		}

		spineFilter.Create( spine.spineAsset );
		spineFilter.FlipX = ( cmd.args.ContainsKey( "flip" ) && cmd.args[ "flip" ] == "1" );
		spineFilter.renderer.sortingLayerName = "Stage";
		spineFilter.sortingOrder = (int) STAGEORDER.FRONTFILTER;
		spineFilter.gameObject.transform.localPosition = new Vector3( cmd.pos.x, cmd.pos.y, 0 );
		spineFilter.gameObject.SetActive( true );

		if( cmd.anims.Count == 1 ) {
			spineFilter.SetAnimation( cmd.anims[ 0 ], true );
		}
		else {
			for(int i = 0; i < cmd.anims.Count; ++i)
			{
				string anim = cmd.anims[ i ];
				if( i == 0 ) {
					spineFilter.SetAnimation( anim, false );
				}
				else if( i + 1 < cmd.anims.Count ) {
					spineFilter.AddAnimation( anim, false );
				}
				else {
					spineFilter.AddAnimation( anim , true );
				}
			}
		}
	}

	/// <summary>
	/// Plays each listed animation once, in order, in the UI layer; every entry relays voice_ and
	/// se_ events, and completion of the last entry continues playback.
	/// </summary>
	private void ForegoundEffect( StoryData.Command cmd ) {
		if( cmd.targetType != "spine" ) {
			return;
		}

		StoryData.Spine spine = scenario.GetSpine( cmd.target );
		if( spine == null ) {
			return;
		}

		spineForeground.Create( spine.spineAsset );
		spineForeground.FlipX = ( cmd.args.ContainsKey( "flip" ) && cmd.args[ "flip" ] == "1" );
		spineForeground.renderer.sortingLayerName = "UI";
		spineForeground.sortingOrder = 1;
		spineForeground.gameObject.transform.localPosition = new Vector3( cmd.pos.x, cmd.pos.y, 0 );
		spineForeground.gameObject.SetActive( true );
		// A scale of 0 counts as unset and becomes 1.
		float scale = ( cmd.scale == 0 )? 1 : cmd.scale;
		spineForeground.gameObject.transform.localScale = new Vector3( scale, scale, 1);
		foregroundTapNextAnim = ( !cmd.args.ContainsKey( "tapnext" ) )? string.Empty : cmd.args[ "tapnext" ];

		TrackEntry track = null;
		for( int i = 0; i < cmd.anims.Count; ++i ) {
			string anim = cmd.anims[ i ];
			if( i == 0 ) {
				track = spineForeground.SetAnimation( anim, false );
			}
			else {
				track = spineForeground.AddAnimation( anim , false );
			}

			if( track != null ) {
				track.Event += OnEventSpineEvent;
			}
		}

		// Only the last queued entry gets the Complete handler, so playback continues after the
		// whole sequence; with no animations it finishes at once.
		if (track != null)
		{
			track.Complete += OnFinishedSpineForeground;
		}
		else
		{
			OnFinishedSpineForeground(null, 0, 0);
		}
		

	}

	public void OnTapSpineForeground() {
		// Taps count only while the tapnext loop plays; the flag is cleared first so one tap
		// cannot advance twice.
		if (enableForegroundClick)
		{
			enableForegroundClick = false;
			spineForeground.gameObject.SetActive( false );
			PlayNextCommand();
		}
	}

	void OnFinishedSpineForeground( Spine.AnimationState state, int trackIndex, int loopCount ) {
		// With a tapnext animation, loop it and wait for a tap, clearing the name so this happens
		// once; otherwise hide the foreground and continue.
		if( !string.IsNullOrEmpty( foregroundTapNextAnim ) ) {
			spineForeground.SetAnimation( foregroundTapNextAnim, true );
			enableForegroundClick = true;
			foregroundTapNextAnim = string.Empty;
		}
		else {
			spineForeground.gameObject.SetActive( false );
			PlayNextCommand();
		}

	}

	/// <summary>
	/// Events named voice_&lt;name&gt; or se_&lt;name&gt; play that clip, e.g. "se_door" plays SE
	/// "door"; other events are ignored.
	/// </summary>
	void OnEventSpineEvent( Spine.AnimationState state, int trackIndex, Spine.Event e ) {
		string eventString = e.ToString();
		if( eventString.StartsWith( "voice_" ) ) {
			string voice = eventString.Substring( 6 );
			PlayVoice( voice );
		}
		else if( eventString.StartsWith( "se_" ) ) {
			string se = eventString.Substring( 3 );
			PlaySE( se );
		}
	}


	/// <summary>
	/// Dispatches fill, wipe and fade targets to the stage effect; other targets do nothing.
	/// </summary>
	private void Effect( StoryData.Command cmd ) {
		float time = cmd.time == 0? 1 : cmd.time;

		switch( cmd.target ) {
		case "fill":
			stageEffect.Fill( cmd );
			break;
		case "wipe_out":
			stageEffect.WipeOut( cmd );
			break;
		case "wipe_in":
			stageEffect.WipeIn( cmd );
			break;
		case "fade_out":
			stageEffect.FadeOut( cmd );
			break;
		case "fade_in":
			stageEffect.FadeIn( cmd );
			break;
		}
	}

	/// <summary>
	/// Text board typing finished: passes the speaker's remaining animations, or sets its default,
	/// then arms the next tap. Example: anims [talk, smile, nod] play talk while typing, then
	/// [smile, nod].
	/// </summary>
	public void FinishedShowText() {
		if( currentChar != null ) {
			StoryData.Command cmd = scenario.CurrentCommand();
			if( cmd != null && 1 < cmd.anims.Count) {
				currentChar.SetAnimation( cmd.anims.GetRange( 1, cmd.anims.Count - 1 ) );
			}
			else {
				currentChar.SetDefaultAnimation();
			}
			currentChar = null;
		}
		enableBackgroundClick = true;
		playStatus = PLAYSTATUS.NONE;
	}

	public void FinishedShowMonoText() {
		// Ignores calls unless a mono text is waiting.
		if( waitTextFinished ) {
			enableBackgroundClick = true;
			playStatus = PLAYSTATUS.NONE;
			waitTextFinished = false;
		}
	}
	
	/// <summary>
	/// Hides the button, lifts the tap block and continues playback.
	/// </summary>
	public void OnClickStoryButton() {
		enableButton = false;
		storyButton.Hide();
		PlayNextCommand();
	}

	/// <summary>
	/// Resumes playback after an eventwait.
	/// </summary>
	public void OnFinishedStoryExternalEvent(object obj)
	{
		PlayNextCommand();
	}

	/// <summary>
	/// Shows the skip confirmation; OK ends the scenario through OnSkip, Cancel only hides it.
	/// </summary>
	public void OnTapSkip()
	{
		skipConfirm.SetActive( true );
	}

	public void OnTapSkipOK()
	{
		OnSkip();
	}

	public void OnTapSkipCancel()
	{
		skipConfirm.SetActive( false );
	}
}
