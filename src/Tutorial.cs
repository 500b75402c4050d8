/*
 * Runs the first-run tutorial as a linear state machine keyed on the phase value held by
 * ProtocolManager. StartTutorialPhase reads that value and opens the matching story or scene. When
 * a story, scene or the movie coroutine finishes, it calls back through OnFinishedStory,
 * OnFinishedTutorialScene or CoStartMovie, and these lead into NextPhase. NextPhase increments the
 * phase, reports it to the server unless the phase is excluded, and starts the next phase.
 * ENDPHASE sends the done request and then moves to MyPage, while the opening story's preload
 * event downloads the movie in the background for the later movie phase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// Declaration order matters because NextPhase advances by incrementing, so each value's
	/// successor is the next phase. The integer sent to the server is the declaration position:
	/// DONE is 0 and COMPOSITION_STORY is 10.
	/// </summary>
	public enum PHASE
	{
		/// <summary>チュートリアル終了（ホームに移るところ）</summary>
		DONE,
		/// <summary>オープニングストーリー / ＰＶ後半</summary>
		OPENINGSTORY,
		/// <summary>動画１</summary>
		MOVIE,
		/// <summary>チュートリアルストーリー（１）</summary>
		TUTORIALSTORY1,
		/// <summary>パーティー編成画面</summary>
		PARTYEDIT,		
		/// <summary>クエスト画面（世界）</summary>
		QUESTWORLD,
		/// <summary>クエスト画面（エリア）</summary>
		QUESTAREA1,
		/// <summary>クエストバトル（エリア１−１）</summary>
		QUESTPLAY1,
		/// <summary>クエストボスバトル</summary>
		QUESTBOSS1,
		/// <summary>クエストリザルト（チュートリアル用）</summary>
		QUESTRESULT1,
		/// <summary>神化チュートリアルストーリー</summary>
		COMPOSITION_STORY,
		/// <summary>神化画面</summary>
		COMPOSITION,
		/// <summary>ニックネーム入力</summary>
		NICKNAME,
		/// <summary>チュートリアルラストストーリー</summary>
		TUTORIALLASTSTORY,
		/// <summary>終了フェーズ</summary>
		ENDPHASE,
	}

	/// <summary>
	/// Phases entered without a server update. For example, after QUESTPLAY1 finishes, QUESTBOSS1
	/// (8) and QUESTRESULT1 (9) are entered locally only, and the next request sent carries
	/// COMPOSITION_STORY (10).
	/// </summary>
	private static List<PHASE> noSavePhase = new List<PHASE>() { PHASE.QUESTBOSS1, PHASE.QUESTRESULT1 };

	[SerializeField]
	private AssetBundleLoader loader = null;
	[SerializeField]
	private GameObject main;

	// Movie
	public static readonly string openingMovieFileName = "opening.mp4";
	/// <summary>
	/// CoLoadMovie sets this before its first yield. It stays empty when no preload event arrives,
	/// which makes the movie phase skip playback.
	/// </summary>
	private string movieFilePath;
	/// <summary>
	/// Becomes true when the preload finishes, whether or not the download succeeded.
	/// </summary>
	private bool movieAvailable;

	// QuestResult
	private QuestData.QuestResultBootParam  questResultBootParam = null;


	// SceneId
	private SceneId currentSceneId = SceneId.None;

	/// <summary>
	/// The main object stays hidden until a tutorial scene finishes and CoFinishedScene shows it.
	/// </summary>
	void Awake()
	{
		main.gameObject.SetActive(false);
	}

	void OnStartScene(object param)
	{
		MonoSingleton<ApplicationManager>.instance.SendAppsFlyerConvesionData();
        MonoSingleton<ApplicationManager>.instance.SendAdvertisementID();

        StartTutorialPhase();
	}

	/// <summary>
	/// Phases that open a scene record it in currentSceneId so CoFinishedScene can remove it. Story
	/// phases leave it unchanged and are removed in OnFinishedStory instead. DONE has no case, so
	/// nothing starts for it.
	/// </summary>
	void StartTutorialPhase()
	{
		switch(MonoSingleton<ProtocolManager>.instance.tutorial)
		{
		case PHASE.OPENINGSTORY:
		{
			// Start StoryClient
			var bootParam = new StoryData.BootParam();
			bootParam.scenarioName = "tutorial1";
			bootParam.onFinished = OnFinishedStory;
			// Only this story listens for the preload event that starts the movie download.
			bootParam.onEvent = OnEventFromTutorial1;
            bootParam.isTutorial = true;

			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, bootParam);
			break;
		}
		case PHASE.MOVIE: StartMoviePhase(); break;
		case PHASE.TUTORIALSTORY1:
		{
			// Start StoryClient
			var bootParam = new StoryData.BootParam();
			bootParam.scenarioName = "tutorial2";
			bootParam.onFinished = OnFinishedStory;
            bootParam.isTutorial = true;
			
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, bootParam);
			break;
		}
		case PHASE.PARTYEDIT:
		{
			main.SetActive(false);
			currentSceneId = SceneId.PartyEdit;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.PartyEdit, null);
			break;
		}
		case PHASE.QUESTWORLD:
		{
			main.SetActive(false);
			currentSceneId = SceneId.Quest;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Quest, null);
			break;
		}
		case PHASE.QUESTAREA1:
		{
			main.SetActive(false);
			currentSceneId = SceneId.QuestArea;
			var bootParam = new QuestData.QuestAreaBootParam(1,1,0);
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.QuestArea, bootParam);
			break;
		}
		case PHASE.QUESTPLAY1:
		{
			main.SetActive(false);
			currentSceneId = SceneId.QuestPlay;
			var bootWrapperParam = new QuestData.QuestPlayBootParamWrapper ();
			bootWrapperParam.bootParam = new QuestData.QuestPlayBootParam ();
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.QuestPlay, bootWrapperParam);
			break;
		}
		case PHASE.QUESTBOSS1:
			currentSceneId = SceneId.QuestBoss;
			var bootBossParam = new QuestData.QuestBossBootParam();
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.QuestBoss, bootBossParam);
			break;
		// Passes the parameters that OnFinishedTutorialScene took from the boss scene.
		case PHASE.QUESTRESULT1:
			currentSceneId = SceneId.QuestResult;
			MonoSingleton<SceneManager> .instance.AddScene (SceneId.QuestResult, questResultBootParam);
			break;
		case PHASE.NICKNAME:
		{
			var bootParam = new StoryData.BootParam();
			bootParam.scenarioName = "tutorial_nickname";
			bootParam.onFinished = OnFinishedStory;
			// This story opens the nickname entry scene when its script raises the "nickname"
			// event.
			bootParam.onEvent = OnEventFromTutorialNickname;
			bootParam.isTutorial = true;
            bootParam.disableSkip = true;

			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, bootParam);
			break;
		}
		case PHASE.COMPOSITION_STORY:
		{
			var bootParam = new StoryData.BootParam();
			bootParam.scenarioName = "tutorial_composition";
			bootParam.onFinished = OnFinishedStory;
            bootParam.isTutorial = true;

			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, bootParam);
			break;
		}
		case PHASE.COMPOSITION:
			currentSceneId = SceneId.Composition;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Composition, null);
			break;
		case PHASE.TUTORIALLASTSTORY:
		{
			// Start StoryClient
			var bootParam = new StoryData.BootParam();
			bootParam.scenarioName = "tutorial_last";
			bootParam.onFinished = OnFinishedStory;
            bootParam.isTutorial = true;
			
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, bootParam);
			break;
		}
		case PHASE.ENDPHASE:
			// End tutorial
			TutorialDone();
			break;
		}
	}

	void OnEventFromTutorialNickname(string name, StoryData.Command cmd, StoryData.ServerInfo info)
	{
		if(name == "nickname")
		{
			StartNicknamePhase();
		}
	}

	/// <summary>
	/// Only the "preload" event is handled. The movie comes from the server-supplied movie URL when
	/// one is given, or else from the protocol domain under tutorial/movie/, with the command
	/// target appended in both cases.
	/// </summary>
	void OnEventFromTutorial1(string name, StoryData.Command cmd, StoryData.ServerInfo info)
	{
        if (name == "preload")
        {
			string url;
			if(info != null && !string.IsNullOrEmpty(info.movieUrl)) url = info.movieUrl + cmd.target;
			else url = MonoSingleton<ProtocolManager>.instance.GetDomain() + "tutorial/movie/" + cmd.target;
			StartCoroutine(CoLoadMovie(url));
		}
	}

	void OnFinishedStory()
	{
		MonoSingleton<SceneManager> .instance.RemoveScene(SceneId.Story);
		NextPhase();
	}

	/// <summary>
	/// Called by tutorial scenes when they end. A finishing boss scene hands over its result
	/// parameters for the result phase, and the result scene clears them once they have been used.
	/// </summary>
	public void OnFinishedTutorialScene (object obj)
	{
		if (obj is QuestBoss) {
			QuestBoss questBossScene = obj as QuestBoss;
			questResultBootParam =  questBossScene.ResultBootParam ();
		} else if (obj is QuestResult) {
			questResultBootParam = null;
		}
		StartCoroutine(CoFinishedScene());
	}

	IEnumerator CoFinishedScene()
	{
		// Waiting one frame defers the scene removal until after the calling scene's callback has
		// returned.
		yield return null;

		if(currentSceneId != SceneId.None)
		{
			MonoSingleton<SceneManager>.instance.RemoveScene(currentSceneId);
			currentSceneId = SceneId.None;
		}
		main.SetActive(true);		

		NextPhase();
	}

	void NextPhase()
	{
		var pm = MonoSingleton<ProtocolManager>.instance;
		// Increments the enum stored on ProtocolManager, which StartTutorialPhase then reads back
		// to choose the next phase.
		pm.tutorial++;
		if(!noSavePhase.Contains(MonoSingleton<ProtocolManager>.instance.tutorial))
		{
			var s = new ProtocolService.DefaultService();
			s.url = "tutorial/phase/";
			s.request.param.Add("tutorial", (int)MonoSingleton<ProtocolManager>.instance.tutorial);
			ProtocolManager.Request(s);
		}
		StartTutorialPhase();
	}

	IEnumerator CoLoadMovie(string url)
	{
		movieFilePath = Application.temporaryCachePath + "/" + openingMovieFileName;
		// A file already in the temporary cache is reused without downloading.
		if(System.IO.File.Exists(movieFilePath))
		{
			movieAvailable = true;
			yield break;
		}

        url = CommonURL.Filter(url);

		var www = new WWW(url);
		yield return www;

		// On a download error nothing is written, yet movieAvailable is still set. CoStartMovie
		// then finds no file and moves on without playback.
		if(www.error == null)
		{
			System.IO.File.WriteAllBytes(movieFilePath, www.bytes);
		}

		movieAvailable = true;
	}

	void StartMoviePhase()
	{
		StartCoroutine(CoStartMovie());
	}

	IEnumerator CoStartMovie()
	{
		// A preload still in progress is waited for before the file is checked.
		while(!string.IsNullOrEmpty(movieFilePath) && !movieAvailable) yield return null;

		// If no preload ever ran, or the download failed, playback is skipped and the tutorial
		// advances straight away.
		if(!string.IsNullOrEmpty(movieFilePath) && System.IO.File.Exists(movieFilePath))
		{
			var path = movieFilePath;
			Handheld.PlayFullScreenMovie(path, Color.black);
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
		}

		NextPhase();
	}

	void StartNicknamePhase()
	{
		var bootParam = new TutorialNickname.BootParam();
		bootParam.onDone = OnFinishedNicknamePhase;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.TutorialNickname, bootParam);
	}

	/// <summary>
	/// Removes the nickname scene and broadcasts OnFinishedStoryExternalEvent to all scenes. The
	/// phase itself advances only when the story later calls OnFinishedStory.
	/// </summary>
	void OnFinishedNicknamePhase()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.TutorialNickname);
		MonoSingleton<SceneManager>.instance.SendMessageAll("OnFinishedStoryExternalEvent", this);
	}

	/// <summary>
	/// The request's own loading indicator is turned off and the connect indicator is shown
	/// instead. OnRecieveTutorialDone hides it again.
	/// </summary>
	void TutorialDone()
	{
		var s = new ProtocolService.DefaultService();
		s.url = "tutorial/done/";
		s.onRecieveResponse += OnRecieveTutorialDone;
		s.isLoading = false;
		ProtocolManager.Request(s);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// Only after the server answers is the local phase reset to DONE and the player sent to
	/// MyPage, flagged as a first access.
	/// </summary>
	void OnRecieveTutorialDone(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
		MonoSingleton<ProtocolManager>.instance.tutorial = PHASE.DONE;
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, new MypageData.bootFromTitleParam() { isFirstAccess = true });
	}
}
