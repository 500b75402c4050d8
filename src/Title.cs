/*
 * Runs the title screen, from the first tap through login and the hand-off to the next scene. For
 * any language other than Japanese, a server language check must pass before the screen is shown.
 * A tap opens the first-time view with the terms and handover when there is no account, or starts
 * login when there is one. Login is a coroutine that resets the protocol and asset-bundle
 * managers, logs in, waits for the login to finish, then goes to the tutorial, the nickname step
 * or MyPage. The flags started, startLogin and skipTutorial are shared by these paths and stop the
 * tap and login from running twice.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using ProtocolService;
using Commons;

public class Title : MonoBehaviour
{
	[SerializeField] GameObject main;
	[SerializeField] GameObject caution;
	[SerializeField] GameObject cautionTexts;
	[SerializeField] GameObject menu;
	[SerializeField] GameObject initView;
	[SerializeField] GameObject handoverView;
	[SerializeField] UIInputEx handoverId;
	[SerializeField] UIInputEx handoverPass;
	[SerializeField] UILabel messageLabel;
	[SerializeField] GameObject messageView;
	[SerializeField] GameObject topMask;
	[SerializeField] GameObject cacheClearConfirmView;
	[SerializeField] GameObject debugGroup;
	[SerializeField] GameObject undebugGroup;
	[SerializeField]  LongTap agreeButton;
	[SerializeField]  GameObject agreeMessage;
	[SerializeField]  GameObject tutorialSkipConfirm;
	[SerializeField]  GameObject skipConfirmDialog;
	[SerializeField] UILabel versionLabel;
	[SerializeField] GameObject langError;

	[SerializeField] UIToggle soundToggle;

	/// <summary>
	/// Lets OnTap act only once. It is cleared only by CloseInitView, so the first-time view can be
	/// tapped open again.
	/// </summary>
	bool started = false;
	/// <summary>
	/// Stops Login from starting twice. It is cleared only when a handover login fails, so the user
	/// can try again.
	/// </summary>
	bool startLogin = false;
	/// <summary>
	/// Set by the long-press confirm, the menu option or the skip dialog; OnPressStart and Login
	/// read it to pick the tutorial path.
	/// </summary>
	bool skipTutorial = false;

	/// <summary>
	/// Tracks a press held with no account; Update turns a hold of more than 5 seconds, measured
	/// from lastTime, into OnLongTap.
	/// </summary>
	bool isPressed = false;
	float lastTime = 0;


	bool endCaution = false;

	/// <summary>
	/// Hides the main view so nothing shows until StartScene runs or the language error appears.
	/// </summary>
	void Awake()
	{
		main.gameObject.SetActive(false);
	}

	void OnStartScene(object param)
	{
		if (ApplicationManager.language != "Japanese") {
			DefaultService f = new DefaultService();
			f.url = "auth/lang/";
			f.onRecieveResponse += OnRecieveLangCheck;
			f.isLoading = false;
			ProtocolManager.Request(f);
			MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT, 0.0f);
		} else {
			StartScene ();
		}
		return;
	}
	void OnRecieveLangCheck(ProtocolServiceBase service)
	{
		var param = service.responseObject.param;
		// Starts as true, so a response with no "error" key counts as an error. Only a value that
		// parses to 1 is an error; 0 lets the scene start.
		bool error = true;
		object p;
		if (param.TryGetValue ("error", out p)) {
			error = int.Parse (p.ToString ()) == 1;
		}
		MonoSingleton<SceneManager>.instance.HideLoading ();
		if (error) {
			main.gameObject.SetActive (true);
			langError.SetActive (true);
		} else {
			StartScene ();
		}
		return;
	}

	void StartScene()
	{
		main.gameObject.SetActive (true);
		OnFinishedCautionText ();
		versionLabel.text = string.Format ("Ver.{0}", MonoSingleton<SystemSetting>.instance.bundleVersion);
		soundToggle.value = SoundManager.enableSound;
	}

	public void OnFinishedCautionText(){
		endCaution = true;
	}
	public void OnPressCaution(){
		if (endCaution) {
			caution.SetActive (false);
		}
	}

	public void OnPressSound()
	{
		SoundManager.enableSound = soundToggle.value;
		ConfigMenu.SaveMasterSoundSetting (SoundManager.enableSound);
		MonoSingleton<SoundManager>.instance.ResetSoundManager ();

		// サウンドON/OFF設定切替
		if (SoundManager.enableSound) {
			// サウンドがONならタイトルのBGMを開始する
			var scene = this.GetComponent<SceneRoot>();
			var bgmId = scene.bgmId;
			if (bgmId != default(BgmId)) {
				MonoSingleton<SoundManager>.instance.PlayBGM (bgmId, false, 1.0f);
			}
		}

	}

	/// <summary>
	/// With an account, press-down taps at once. Without one, the tap waits for release, so a long
	/// hold can open the skip confirm instead. OnLongTap clears isPressed first, so that release
	/// then does nothing.
	/// </summary>
	void OnPress(bool isDown)
	{
		if (isDown) {
			if (!string.IsNullOrEmpty (MonoSingleton<DataManager>.instance.acc)) {
				OnTap ();
			} else {
				lastTime = Time.time;
				isPressed = true;
			}
		} else {
			if (isPressed) {
				OnTap ();
			}
			isPressed = false;
		}
		return;
	}

	void OnTap()
	{
		if (!started) {
			started = true;
			MonoSingleton<SoundManager>.instance.PlaySE ("79");
			if (string.IsNullOrEmpty (MonoSingleton<DataManager>.instance.acc)) {
				OpenInitView ();
			} else {
				OnPressStart ();
			}
		}
		return;
	}
	void OnLongTap()
	{
		tutorialSkipConfirm.SetActive (true);
		return;
	}
	void Update(){
		// Example: pressed at 10.0 s, the first frame after 15.0 s fires the long tap once,
		// because isPressed is cleared here.
		if (isPressed && 5.0f < Time.time - lastTime) {
			isPressed = false;
			OnLongTap ();
		}
	}

	/// <summary>
	/// Debug mode turns on when the response has a "debug" key, whatever its value, and
	/// undebugGroup shows the opposite state. Requests are re-enabled before the raw request is
	/// sent.
	/// </summary>
	public void OnClickMenu()
	{
		var s = new DefaultService ();
		s.url = "tutorial/util/";
		s.onRecieveResponse += (ProtocolServiceBase responce) => {
			MonoSingleton<SceneManager>.instance.HideLoading ();
			var param = s.responseObject.param;
			object p;
			MonoSingleton<ProtocolManager>.instance.debugMode = param.TryGetValue ("debug", out p);
			debugGroup.SetActive(MonoSingleton<ProtocolManager>.instance.debugMode);
			undebugGroup.SetActive(!debugGroup.activeSelf);
			OpenMenu ();
		};
		s.isLoading = false;
		MonoSingleton<ProtocolManager>.instance.EnableAllRequest ();
		ProtocolManager.RawRequest (s);
		MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT, 0.0f);
	}


	public void OnPressStart(){
		// A new player who has not chosen to skip is asked first. Otherwise login starts at once.
		if (string.IsNullOrEmpty (MonoSingleton<DataManager>.instance.acc) && !skipTutorial) {
			skipConfirmDialog.SetActive (true);
		} else {
			StartLogin ();
		}
	}

	public void OnSkipConfirm(GameObject obj)
	{
		skipConfirmDialog.SetActive (false);
		// Any button other than the one named "OKBtn" leaves skipTutorial false, so that player
		// goes through the full tutorial.
		skipTutorial = obj.name == "OKBtn";
		StartLogin ();
	}

	public void StartLogin()
	{
		if (!startLogin) {
			startLogin = true;
			topMask.SetActive (true);
			StartCoroutine (Login ());
		}
	}

	public void OnPressTOS()
	{
		var s = new DefaultService ();
		s.url = "tutorial/toc/";
		s.onRecieveResponse += OnReceiveTOC;
		s.isLoading = false;
		ProtocolManager.RawRequest (s);
		MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT, 0.0f);
	}
	/// <summary>
	/// Opens the terms page only when the response has a "url" key. The agree button is turned on
	/// by the onOpen callback once the page opens.
	/// </summary>
	void OnReceiveTOC(ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		var param = service.responseObject.param;
		object p;
		if (param.TryGetValue ("url", out p)) {
			var url = p.ToString ();
			var boot = new CommonWebView.BootParam (CommonWebView.TYPE.NONE, 0, 0, null, null);
			boot.title = Localization.Get ("TITLE_TERMS");
			boot.directUrl = url;
			boot.onOpen = OnOpenTOC;
			MonoSingleton<SceneManager>.instance.AddScene (SceneId.CommonWebView, boot);
		}
	}
	void OnOpenTOC()
	{
		AgreeButtonStatus (true);
	}

	/// <summary>
	/// ハンドオーバーボタンを押した
	/// </summary>
	public void OnPressHandover()
	{
		initView.SetActive (false);
		handoverView.SetActive (true);
	}

	/// <summary>
	/// ハンドオーバー画面から戻る
	/// </summary>
	public void OnPressHandoverReturn()
	{
		initView.SetActive (true);
		handoverView.SetActive (false);
	}

	/// <summary>
	/// 引き継ぎ実行
	/// </summary>
	public void OnPressHandoverExecute()
	{
		// Starts Login directly and sets startLogin, so repeated presses start only one login.
		if (!startLogin && !string.IsNullOrEmpty (handoverId.value) &&
			!string.IsNullOrEmpty (handoverPass.value)) {

			// ログイン処理開始
			startLogin = true;
			StartCoroutine (Login (handoverId.value, handoverPass.value));
		}
	}

	/// <summary>
	/// hoId and hoPass are null for a normal login and set for a handover login. Both managers are
	/// reset first, and login waits for the asset-bundle reset to finish. isLoggedIn is then
	/// checked every frame.
	/// </summary>
	IEnumerator Login(string hoId = null, string hoPass = null)
	{
		MonoSingleton<ProtocolManager>.instance.Reset();
		AsyncOperation responce = MonoSingleton<AssetBundleManager>.instance.Reset();
		if (!responce.isDone) {
			yield return responce;
		}
		
		MonoSingleton<ProtocolManager>.instance.Login(hoId, hoPass);
		while(!MonoSingleton<ProtocolManager>.instance.isLoggedIn){
			yield return 0;

		}
		// No account after login means the handover failed when credentials were given. A message
		// is shown and startLogin is cleared so the user can retry. Otherwise the coroutine
		// throws.
		if (string.IsNullOrEmpty (MonoSingleton<DataManager>.instance.acc)) {
			// アカウント取れない時は引き継ぎに失敗してる
			if (!string.IsNullOrEmpty (hoId) &&
				!string.IsNullOrEmpty (hoPass)) {

				ShowMessage (Localization.Get ("TITLE_HANDOVER_INVALID"));
				MonoSingleton<SceneManager>.instance.HideLoading ();
				startLogin = false;
				yield break;
			} else {
				// それ以外はネットワークエラー
				throw(new Exception ("failed auth"));
			}
		}
		
		// With the tutorial not done, skipping adds the nickname scene on top, with TutorialDone
		// as its callback; otherwise the tutorial scene replaces this one. A finished tutorial
		// goes to MyPage with isFirstAccess false.
		if (MonoSingleton<ProtocolManager>.instance.tutorial != Tutorial.PHASE.DONE) {
			if (skipTutorial) {
				TutorialNickname.BootParam bootParam = new TutorialNickname.BootParam ();
				bootParam.onDone = TutorialDone;
				MonoSingleton<SceneManager>.instance.AddScene (SceneId.TutorialNickname, bootParam);
			} else {
				MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.Tutorial, null);
			}
		} else {
			MypageData.bootFromTitleParam boot = new MypageData.bootFromTitleParam ();
			boot.isFirstAccess = false;
			MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.MyPage, boot);
		}
	}


	/// <summary>
	/// Closes the nickname scene and reports completion to the server. The reply handler then marks
	/// the tutorial done locally and opens MyPage with isFirstAccess true.
	/// </summary>
	public void TutorialDone()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene (SceneId.TutorialNickname);
		var s = new DefaultService ();
		s.url = "tutorial/done/";
		s.onRecieveResponse += OnRecieveTutorialDone;
		s.isLoading = false;
		ProtocolManager.Request (s);
		MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT, 0.0f);
	}
	public void OnRecieveTutorialDone(ProtocolServiceBase service)
	{
		MonoSingleton<ProtocolManager>.instance.tutorial = Tutorial.PHASE.DONE;
		MonoSingleton<SceneManager>.instance.HideLoading ();
		MypageData.bootFromTitleParam boot = new MypageData.bootFromTitleParam ();
		boot.isFirstAccess = true;
		MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.MyPage, boot);
	}

	// キャッシュを破棄する
	public void OnPressClear()
	{
		// オープニングのキャッシュを消す
		var cachedMoviePath = string.Empty;
		// A failed movie deletion is ignored so the asset-bundle cache is still cleared.
		try {
			cachedMoviePath = Application.temporaryCachePath + "/" + Tutorial.openingMovieFileName;
			File.Delete (cachedMoviePath);

		} catch (Exception) {
		}
		// AssetBundleのキャッシュを消す
		MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT, 0.0f);
		StartCoroutine (CacheClear());
	}
	/// <summary>
	/// Uses the same reset order as Login. CleanCache runs only after the asset-bundle reset has
	/// finished.
	/// </summary>
	IEnumerator CacheClear(){
		MonoSingleton<ProtocolManager>.instance.Reset();
		AsyncOperation responce = MonoSingleton<AssetBundleManager>.instance.Reset();
		if (!responce.isDone) {
			yield return responce;
		}
		MonoSingleton<AssetBundleManager>.instance.CleanCache();

		CloseMenu();
		CloseCacheClearView();
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	public void OnPressInit()
	{
		MonoSingleton<DataManager>.instance.InitAccount();
		CloseMenu();
	}

	public void OnPressTutorialSkip()
	{
		skipTutorial = true;
	}

	public void OpenMenu()
	{
		menu.SetActive(true);
	}
	public void CloseMenu()
	{
		menu.SetActive(false);
	}
	public void OpenInitView()
	{
		AgreeButtonStatus (false);
		initView.SetActive(true);
	}
	public void CloseInitView()
	{
		// Clears started so the next tap opens the first-time view again.
		started = false;
		initView.SetActive(false);
	}
	/// <summary>
	/// Turned off each time the first-time view opens and on only after the terms page opens, so
	/// the terms must be viewed before agreeing.
	/// </summary>
	void AgreeButtonStatus(bool on)
	{
		if (on) {
			agreeButton.isEnabled = true;
			agreeButton.gameObject.GetComponent<UISprite>().spriteName = "common_btn_type01_red";
			agreeMessage.gameObject.SetActive (false);
		} else {
			agreeButton.isEnabled = false;
			agreeButton.gameObject.GetComponent<UISprite>().spriteName = "common_btn_type01_gray";
			agreeMessage.gameObject.SetActive (true);
		}
	}
	public void OpenCacheClearView()
	{
		CloseMenu();
		cacheClearConfirmView.SetActive(true);
	}
	public void CloseCacheClearView()
	{
		cacheClearConfirmView.SetActive(false);
	}
	void ShowMessage(string msg)
	{
		messageLabel.text = msg;
		messageView.SetActive(true);
	}
	public void HideMessage()
	{
		messageView.SetActive(false);
	}

	/// <summary>
	/// After a long tap, OnTap has not run yet and started is still false, so this tap proceeds.
	/// With no account, it opens the first-time view.
	/// </summary>
	public void TutorialSkipOK()
	{
		tutorialSkipConfirm.SetActive (false);
		skipTutorial = true;
		OnTap ();
	}
	public void TutorialSkipCancel()
	{
		tutorialSkipConfirm.SetActive (false);
		OnTap ();
	}

	public void OnTapLangError()
	{
	}
	/// <summary>
	/// Opens the returned "url" in the external browser when present. Loading is hidden either way.
	/// </summary>
	public void OnTapReport()
	{
		var s = new DefaultService ();
		s.url = "tutorial/report/";
		s.onRecieveResponse += (ProtocolServiceBase response) => {
			var param = s.responseObject.param;
			object p;
			if (param.TryGetValue ("url", out p)) {
				Application.OpenURL(p.ToString());
			}
			MonoSingleton<SceneManager>.instance.HideLoading ();
		};
		s.isLoading = false;
		ProtocolManager.Request (s);
		MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT, 0.0f);
	}
}
