/*
 * Runs the quest world-map screen. OnStartScene requests quest data from the server, using a
 * separate endpoint in the tutorial. OnReceiveQuest builds the world data from the response, sets
 * up the event, special and banner buttons, and queues asset bundles. OnLoadAsset reads those
 * assets, picks the starting chapter and sets up the map and chapter selector. The fields world,
 * initChapterId and newChapterId carry state across these steps, so OnLoadAsset depends on
 * OnReceiveQuest having run first. A chapter tap goes from OnClickMapChapter through the mark
 * animation and chapter title to ChangeNextScene, and worldMap.disableTouch blocks map input while
 * animations, guides or popups run.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエスト（世界図表示）画面
/// </summary>
public class Quest : PopupParentInterface
{
	[SerializeField]
	private GameObject main;

	/// <summary>
	/// アセットローダー
	/// </summary>
	[SerializeField]
	private AssetBundleLoader loader;

	/// <summary>
	/// 世界図
	/// </summary>
	[SerializeField]
	private QuestWorldMap worldMap;

	/// <summary>
	/// 章選択
	/// </summary>
	[SerializeField]
	private QuestChapterSelector chapterSelector;

	/// <summary>
	/// 章のタイトル
	/// </summary>
	[SerializeField]
	private QuestChapterTitle chapterTitle;

	[SerializeField]
	private GameObject uiPanel;

	[SerializeField]
	private TutorialGuide tutorialGuide;

	/// <summary>
	/// 更新間隔。秒
	/// </summary>
	float updateInterval;

	/// <summary>
	/// 世界データ
	/// </summary>
	QuestData.WorldData world;

	/// <summary>
	/// マスターデータ
	/// </summary>
	QuestData.WorldMaster master;

	/// <summary>
	/// 開始時の章ID
	/// </summary>
	int initChapterId;

	/// <summary>
	/// 新規クリアした章ID
	/// </summary>
	int newChapterId;

	/// <summary>
	/// 再挑戦警告ポップアップ
	/// </summary>
	[SerializeField]
	private QuestRestartConfirmPopup restartPopup;

	/// <summary>
	/// イベントクエストボタンオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject eventQuestButton;

	/// <summary>
	/// イベントクエストロックオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject eventQuestLock;

	/// <summary>
	/// イベントクエストの「イベント開催中！」オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject eventQuestEventNow;
	[SerializeField]
	private UILabel eventQuestEventNowLabel;

	/// <summary>
	/// 特殊クエストボタンオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject specialQuestButton;

	/// <summary>
	/// 特殊クエストロックオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject specialQuestLock;

	/// <summary>
	/// 特殊クエストの「イベント開催中！」オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject specialQuestEventNow;
	[SerializeField]
	private UILabel specialQuestEventNowLabel;

	/// <summary>
	/// Spine制御コンポーネント
	/// </summary>
	[SerializeField]
	private SpineUtility ingaSpine;

	private SpineUtility.SpineAsset ingaAsset;

	/// <summary>
	/// ユーザータッチを待つオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject uiMask;

	/// <summary>
	/// 画像ローダー
	/// </summary>
	[SerializeField]
	private ImageLoader imageLoader;

	/// <summary>
	/// キャンペーンバナーボタン
	/// </summary>
	[SerializeField]
	private UITexture campaignBannerButton;

	/// <summary>
	/// 入場ボイス
	/// </summary>
	AudioClip entryVoice;

	/// <summary>
	/// キャンペーンボイス
	/// </summary>
	CampaignVoice campaignVoice;

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// Kept hidden until OnLoadAsset has the assets it needs and shows it.
		main.gameObject.SetActive(false);
		// Taps on the map and on the selector both go to OnClickMapChapter, so both paths behave
		// the same; zooming or panning hides the selector until OnMoveEnd shows the nearest
		// chapter again.
		worldMap.onChangeScale = OnChangeScale;
		worldMap.onChangePosition = OnChangePosition;
		worldMap.onClickChapter = OnClickMapChapter;
		worldMap.onMoveEnd = OnMoveEnd;
		chapterSelector.onClick = OnClickMapChapter;
		eventQuestEventNow.SetActive(false);
		specialQuestEventNow.SetActive(false);
	}

	/// <summary>
	/// 開始
	/// </summary>
	/// <param name="param">Parameter.</param>
	void OnStartScene(object param)
	{
		// When param is null or of another type, initChapterId stays 0 and OnLoadAsset picks a
		// default chapter.
		QuestData.BootParam boot = param as QuestData.BootParam;
		if (boot != null)
		{
			initChapterId = boot.chapterId;
			newChapterId = boot.newChapterId;
		}

		ProtocolService.DefaultService req = new ProtocolService.DefaultService();
		if (ProtocolManager.instance.isTutorial)
		{
			SceneManager.instance.HideHeader(true);
			SceneManager.instance.HideFooter(true);
			uiPanel.SetActive(false);
			// Outside the tutorial the same request goes to the normal endpoint.
			req.url = "tutorial/quest/";
		}
		else
		{
			req.url = "quest/";
		}
		req.onRecieveResponse += OnReceiveQuest;
		// The request's own loading display is off and the connect overlay is shown here instead;
		// OnLoadAsset hides it.
		req.isLoading = false;
		ProtocolManager.Request(req);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// クエスト情報受信
	/// </summary>
	/// <param name="service">Service.</param>
	public void OnReceiveQuest(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> result = service.responseObject.param;

		// The loader is cleared so only this response's assets are queued; world must exist before
		// its texture asset name can be added.
		loader.Clear();
		loader.Add("data/master/quest");

		world = new QuestData.WorldData(result);
		loader.Add(world.textureAssetName);
		loader.Add("quest/map_atlas");

		// イベントクエストボタン状態
		eventQuestButton.SetActive(!world.isLockedEvent);
		// The button and its lock are shown as opposites of each other, so exactly one of the two
		// is visible.
		eventQuestLock.SetActive(world.isLockedEvent);
		eventQuestEventNow.SetActive(world.isNewEvent);
		eventQuestEventNowLabel.text = world.eventEventNowText;
		// Special
		specialQuestButton.SetActive(!world.isLockedSpecial);
		specialQuestLock.SetActive(world.isLockedSpecial);
		specialQuestEventNow.SetActive(world.isNewSpecial);
		specialQuestEventNowLabel.text = world.specialEventNowText;

		// キャンペーンバナー
		if (string.IsNullOrEmpty(world.bannerUrl))
		{
			campaignBannerButton.gameObject.SetActive(false);
		}
		else
		{
			campaignBannerButton.gameObject.SetActive(true);
			imageLoader.LoadTexture(campaignBannerButton, world.bannerUrl, true);
		}

		loader.Add("quest/chapter_cursor_1");
		loader.Add("quest/inga_effect1");

		if (!string.IsNullOrEmpty(world.entryVoiceId))
		{
			// The key "voice/" plus the id must match the key OnLoadAsset uses to read the clip.
			loader.Add("voice/" + world.entryVoiceId);
		}

		object data;
		if (ProtocolManager.instance.isTutorial)
		{
			// In the tutorial the "tutorial" entry feeds the guide script; outside it, the
			// optional "chapterlock" entry sets up the chapter lock.
			if (result.TryGetValue("tutorial", out data))
			{
				tutorialGuide.LoadCharScenario(data as IDictionary<string, object>);
			}
			tutorialGuide.AddAssets(loader);
		}
		else
		{
			if (result.TryGetValue("chapterlock", out data))
			{
				var dict = data as IDictionary<string, object>;

				if (dict.TryGetValue("qcid", out data))
				{
					// A nonzero qcid marks that chapter as locked, and tapping it starts the lock
					// guide in OnClickMapChapter.
					world.lockChapter = int.Parse(data.ToString());
				}

				if (dict.TryGetValue("navi", out data))
				{
					tutorialGuide.LoadCharScenario(data as IDictionary<string, object>);
				}

				if (dict.TryGetValue("tips", out data))
				{
					// Only the value 1 turns colosseum tips on; a non-numeric value makes
					// int.Parse throw.
					world.colosseumTips = int.Parse(data.ToString()) == 1;
				}

				tutorialGuide.AddNaviAsset(loader);
			}

			// プレイヤーが一度もクエストへ突入していない時、推奨装備キャンペーンボイスを再生する
			if (world.isEnableRestart == false)
			{
				if (result.TryGetValue("cpvoice", out data))
				{
					campaignVoice = new CampaignVoice(Footer.TYPE.QUEST, data as IDictionary<string, object>, loader);
				}
			}
		}

		loader.Load(true);
	}

	/// <summary>
	/// アセットを読み終えた
	/// </summary>
	public void OnLoadAsset()
	{
		// Master data comes from worldmap.json in the quest master bundle and is attached to world
		// before the map and selector are initialised from it.
		master = new QuestData.WorldMaster(loader.LoadObject(
				"data/master/quest",
				"worldmap.json") as TextAsset);
		world.SetMaster(master);

		ingaAsset = SpineUtility.Load(new SpineUtility.SpineAssetDirect("quest/inga_effect1", "motion"), loader);

		if (!string.IsNullOrEmpty(world.entryVoiceId))
		{
			entryVoice = loader.LoadObject("voice/" + world.entryVoiceId, world.entryVoiceId
				) as AudioClip;
		}

		main.gameObject.SetActive(true);

		// With no chapter given, the surprise chapter is used if there is one, otherwise the last
		// chapter; for chapters with ids 1, 2, 3 and no surprise this gives 3. The Count - 1 index
		// needs at least one chapter.
		if (initChapterId == 0)
		{
			if (world.surprise != null)
			{
				initChapterId = world.surprise.chapter.id;
			}
			else
			{
				initChapterId = world.chapters[world.chapters.Count - 1].id;
			}
		}

		worldMap.Init(loader, world, initChapterId, ProtocolManager.instance.isTutorial);
		chapterSelector.Init(world.chapters, initChapterId);

		SceneManager.instance.HideLoading(0f, false);

		if (ProtocolManager.instance.isTutorial)
		{
			// The tutorial hides the screen again and leaves each later show or hide to the steps
			// of TutorialNavi.
			main.gameObject.SetActive(false);
			worldMap.disableTouch = true;
			tutorialGuide.OnLoadAssets(loader);
			TutorialNavi();
		}
		else
		{
			// チャプターロックナビ
			if (world.lockChapter != 0)
			{
				tutorialGuide.OnLoadAssets(loader);
			}
		}

		// multiタッチの有効化
		ApplicationManager.instance.enableMultiTouch = true;

		// クリア演出の再生
		if (0 < newChapterId)
		{
			worldMap.disableTouch = true;
			uiMask.SetActive(true);
			chapterSelector.StartClearMarkAnimation(OnFinishedClearMarkAnimation);
		}

		// 再チャレンジの有効可否の反映
		restartPopup.Init(world.isEnableRestart, world.isLastNoQpt);

		// キャンペーンボイスの再生設定
		if (campaignVoice != null)
		{
			campaignVoice.OnLoadAsset(loader, true);
		}
	}

	/// <summary>
	/// 章のクリア演出が終わったイベント
	/// </summary>
	void OnFinishedClearMarkAnimation()
	{
		// Invoke finds the method by its name string one second later, so renaming StartInitMove
		// breaks this silently.
		Invoke("StartInitMove", 1);
	}

	void StartInitMove()
	{
		QuestData.ChapterSummary target = world.GetChapterData(newChapterId);
		// If the chapter is not found, the move is skipped but touch is still restored.
		if (target != null)
		{
			worldMap.MoveTo(target, 1, UITweener.Method.Linear, OnFinishedInitMove);
		}
		else
		{
			OnFinishedInitMove();
		}
	}

	/// <summary>
	/// 初期移動が完了
	/// </summary>
	void OnFinishedInitMove()
	{
		worldMap.disableTouch = false;
		uiMask.SetActive(false);
	}

	/// <summary>
	/// この画面を終える前の通知
	/// </summary>
	public void OnRemoveScene()
	{
		ApplicationManager.instance.enableMultiTouch = false;
	}

	/// <summary>
	/// チュートリアル特殊ナビゲーション
	/// </summary>
	void TutorialNavi()
	{
		// 進捗でナビを分岐させる
		StoryData.BootParam storyParam;
		// Each step ends in a callback that calls TutorialNavi again: story end, navigation end,
		// map move end, or ChangeNextScene after the chapter tap in step 4. This is how the steps
		// advance one after another.
		switch (tutorialGuide.NextStep())
		{
		case 0:
			// お話
			tutorialGuide.gameObject.SetActive(false);
			storyParam = new StoryData.BootParam();
			storyParam.scenarioName = "tutorial_quest1";
			storyParam.onFinished = OnFinishedTutorialStory;
			storyParam.isTutorial = true;
			SceneManager.instance.AddScene(SceneId.Story, storyParam);
				break;
		case 1:
			// キオキシウムがタップを促す
			main.gameObject.SetActive(true);
			tutorialGuide.gameObject.SetActive(true);
			tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario(0), TutorialNavi);
			break;
		case 2:
			// 章演出
			tutorialGuide.HideNaviChar();
			worldMap.MoveTo(world.chapters[0], 2, UITweener.Method.EaseIn, TutorialNavi);
			break;
		case 3:
			// お話
			main.gameObject.SetActive(false);
			tutorialGuide.gameObject.SetActive(false);
			storyParam = new StoryData.BootParam();
			storyParam.scenarioName = "tutorial_quest2";
			storyParam.onFinished = OnFinishedTutorialStory;
			storyParam.isTutorial = true;
			SceneManager.instance.AddScene(SceneId.Story, storyParam);
			break;
		case 4:
			// 第11章へ進む
			main.gameObject.SetActive(true);
			tutorialGuide.gameObject.SetActive(true);
			ShowIngaEffect();
			break;
		case 5:
			// チュートリアルクエスト終了
			SceneManager.instance.SendMessageAll("OnFinishedTutorialScene", this);
			break;
		}
	}
	/// <summary>
	/// チュートリアルの話終了
	/// </summary>
	void OnFinishedTutorialStory()
	{
		// The story scene is removed before moving to the next step.
		SceneManager.instance.RemoveScene(SceneId.Story);
		TutorialNavi();
	}


	/// <summary>
	/// 最新の章に移動
	/// </summary>
	public void OnClickNewest()
	{
		// The last chapter in the list is treated as the newest.
		QuestData.ChapterSummary target = world.chapters[world.chapters.Count - 1];
		worldMap.MoveTo(target, 0.3f, UITweener.Method.Linear);
	}

	/// <summary>
	/// イベントクエストボタンが押された
	/// </summary>
	public void OnClickEventQuest()
	{
		EventQuestBootParam botParam = new EventQuestBootParam();
		botParam.isSpecialQuest = false;
		SceneManager.instance.ChangeScene(SceneId.EventQuestSelect, botParam);
	}

	/// <summary>
	/// スペシャルボタンが押された
	/// </summary>
	public void OnClickSpecialQuest()
	{
		EventQuestBootParam botParam = new EventQuestBootParam();
		botParam.isSpecialQuest = true;
		SceneManager.instance.ChangeScene(SceneId.EventQuestSelect, botParam);
	}

	/// <summary>
	/// マップ上の章をクリックしたイベント
	/// </summary>
	/// <param name="chapter">Chapter.</param>
	public void OnClickMapChapter(QuestData.ChapterSummary chapter)
	{
		// 購入・Webview項目が全画面表示でブロッカーになるPopupがありシーンとして管理されない
		if (SceneManager.instance.sceneIds.IndexOf(SceneId.AnnounceWebView) != -1
			|| SceneManager.instance.sceneIds.IndexOf(SceneId.ShopChargePopup) != -1)
		{
			return;
		}
		// Further map taps stay off; in the tutorial OnCompleteIngaIn turns them back on.
		worldMap.activateTap = false;

		// 選んだ章
		if (chapterSelector.IsShow(chapter))
		{
			// ロック中
			if (!ProtocolManager.instance.isTutorial && world.lockChapter == chapter.id)
			{
				worldMap.disableTouch = true;
				tutorialGuide.StartFirstGuide(0, true, OnFinishedGuide);
			}
			else
			{
				if (entryVoice != null)
				{
					SoundManager.instance.PlayVoice(entryVoice);
				}

				worldMap.disableTouch = true;

				// While the effect from ShowIngaEffect is visible, the mark animation gets no
				// callback, so the flow continues only after inga_out completes in
				// OnCompleteIngaOut.
				if (ingaSpine.gameObject.activeSelf)
				{
					// エフェクト表示中
					worldMap.PlayChapterMarkAnimation(chapter, null);
					var track = ingaSpine.SetAnimation("inga_out", false);
					track.Complete += OnCompleteIngaOut;
				}
				else
				{
					worldMap.PlayChapterMarkAnimation(chapter, OnFinishedCursorAnimation);
				}

			}
		}
		else
		{
			worldMap.MoveTo(chapter, 0.3f, UITweener.Method.Linear);
		}
	}

	/// <summary>
	/// ガイドが終了した
	/// </summary>
	void OnFinishedGuide()
	{
		// With tips on, touch comes back only when OnTipsEvent receives CLOSE; otherwise it comes
		// back at once.
		if (world.colosseumTips)
		{
			SceneManager.instance.AddScene(SceneId.Tips,
				new Tips.BootParam(Tips.CONTENT.COLOSSEUM, OnTipsEvent, false));
		}
		else
		{
			worldMap.disableTouch = false;
		}
	}

	/// <summary>
	/// Tipsから操作イベント
	/// </summary>
	void OnTipsEvent(Tips.EVENT ev, object obj)
	{
		if (ev == Tips.EVENT.CLOSE)
		{
			worldMap.disableTouch = false;
		}
	}

	/// <summary>
	/// イガのアニメが完了した
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="trackIndex">Track index.</param>
	/// <param name="loopCount">Loop count.</param>
	void OnCompleteIngaOut(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		ingaSpine.gameObject.SetActive(false);
		OnFinishedCursorAnimation();
	}

	/// <summary>
	/// カーソルのアニメが終了した
	/// </summary>
	void OnFinishedCursorAnimation()
	{
		worldMap.disableTouch = false;
		// When the title finishes, ChangeNextScene runs; the map is hidden while the title shows.
		chapterTitle.onFinished = ChangeNextScene;
		chapterTitle.Show(chapterSelector.GetSelected());
		worldMap.gameObject.SetActive(false);
	}

	/// <summary>
	/// スクロールが止まるタイミングで一番近い
	/// </summary>
	/// <param name="chapter">Chapter.</param>
	public void OnMoveEnd(QuestData.ChapterSummary chapter)
	{
		// Called when scrolling stops, with the chapter closest to the view.
		chapterSelector.Show(chapter);
	}

	/// <summary>
	/// 間違えた章を選んだらMoveする
	/// </summary>
	public void OnSelectChapter()
	{
		QuestData.ChapterSummary selected = chapterSelector.GetSelected();
		// GetSelected can return null, and then there is nothing to move to.
		if (selected != null)
		{
			worldMap.MoveTo(selected, 0.3f, UITweener.Method.Linear);
		}
	}

	/// <summary>
	/// scaleが変わったイベント
	/// </summary>
	/// <param name="scale">Scale.</param>
	public void OnChangeScale(Vector3 scale)
	{
		chapterSelector.Hide();
	}

	/// <summary>
	/// 表示位置が変わったイベント
	/// </summary>
	/// <param name="pos">Position.</param>
	public void OnChangePosition(Vector3 pos)
	{
		chapterSelector.Hide();
	}

	/// <summary>
	/// クエストシーンに移る
	/// </summary>
	public void ChangeNextScene()
	{
		if (ProtocolManager.instance.isTutorial)
		{
			TutorialNavi();
		}
		else
		{
			QuestData.ChapterSummary selected = chapterSelector.GetSelected();
			if (selected != null)
			{
				// Enters the quest area for the selected chapter, with the other two values at 0.
				QuestData.QuestAreaBootParam param = new QuestData.QuestAreaBootParam(selected.id, 0, 0);
				SceneManager.instance.ChangeScene(SceneId.QuestArea, param);
			}
		}
	}

	/// <summary>
	/// 概要ボタン押下
	/// </summary>
	public void OnTapPreStory()
	{
		worldMap.disableTouch = true;
		// The screen passes itself as the parent, so OnClosePopup brings touch back when the popup
		// closes.
		SceneManager.instance.AddScene(SceneId.StoryBook, this);
	}

	/// <summary>
	/// 親画面となっているポップアップを閉じる指示
	/// </summary>
	public override void OnClosePopup()
	{
		worldMap.disableTouch = false;
	}

	/// <summary>
	/// 再生が終わったイベント
	/// </summary>
	void OnFinishedStory()
	{
		SceneManager.instance.RemoveScene(SceneId.Story);

		// The BGM id comes from the SceneRoot that encloses this screen.
		var root = GetComponentInParent<SceneRoot>();
		SoundManager.instance.PlayBGM(root.bgmId);

		main.gameObject.SetActive(true);
	}

	/// <summary>
	/// いがエフェクトを表示する
	/// </summary>
	void ShowIngaEffect()
	{
		worldMap.disableTouch = true;

		// inga_in plays once, then OnCompleteIngaIn switches to the looping animation and allows
		// taps again.
		ingaSpine.Create(ingaAsset);
		ingaSpine.gameObject.SetActive(true);
		var track = ingaSpine.SetAnimation("inga_in", false);
		track.Complete += OnCompleteIngaIn;
	}

	/// <summary>
	/// いがエフェクトが終了した
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="trackIndex">Track index.</param>
	/// <param name="loopCount">Loop count.</param>
	void OnCompleteIngaIn(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		ingaSpine.SetAnimation("inga_loop", true);

		// タッチ制限解除
		worldMap.activateTap = true;
	}

	/// <summary>
	/// キャンペーンバナーのタップ
	/// </summary>
	public void OnTapCampaignBanner()
	{
		// Without an announce URL the tap does nothing.
		if (string.IsNullOrEmpty(world.announceUrl)) return;

		SceneManager.instance.AddScene(SceneId.AnnounceWebView,
			new AnnounceWebView.BootParam { url = world.announceUrl });
	}

	/// <summary>
	/// バックキーが押された
	/// </summary>
	public void OnBackKey()
	{
		// The back key always returns to MyPage.
		SceneManager.instance.ChangeScene(SceneId.MyPage);
	}
}
