/*
 * Runs the quest area screen for one chapter. On scene start it asks the server for area data,
 * using the tutorial endpoint or the chapter endpoint, and builds the chapter model from the
 * reply. It then queues the map, navi, popup and tutorial assets and loads them in one pass.
 * OnLoadAsset reads the chapter master JSON and either plays the chapter's first story or calls
 * ActivateContent, which sets up the map, the navi, the side panel and the support popup, then
 * starts any guide. Tapping an area opens a chain of popups linked by next and prev; currentPopup
 * is the shared state that blocks area taps and the detail drag while one is open. In tutorial
 * mode TutorialNavi is a step machine that each finished step calls again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestArea : MonoBehaviour
{
	/// <summary>メイン部分</summary>
	[SerializeField]
	private GameObject main;

	/// <summary>アセットローダー</summary>
	[SerializeField]
	AssetBundleLoader loader;

	/// <summary>画像ローダー</summary>
	[SerializeField]
	ImageLoader imageLoader;

	/// <summary>エリアマップクラス</summary>
	public QuestAreaMap areaMap;

	/// <summary>エリアナビクラス</summary>
	public QuestAreaNavi areaNavi;

	/// <summary>エリアナビ位置調整オブジェクト</summary>
	public GameObject areaNaviOffseter;

	/// <summary>エリア詳細ポップアップクラス</summary>
	public QuestPopup startPopup;

	/// <summary>ポップアップレイヤー</summary>
	public GameObject popupLayer;

	/// <summary>チャプターの詳細情報クラス</summary>
	public QuestAreaDetailInfo detailInfo;
	/// <summary>チャプターの詳細情報のアニメーション</summary>
	public UIPlayAnimation detailAnim;
	/// <summary>チャプターの詳細情報を開いた時のマスク</summary>
	public GameObject detailMask;

	/// <summary>詳細情報を開けるドラッグスイッチクラス</summary>
	public QuestAreaDetailSwitch detailSwitch;

	/// <summary>ポップアップのルート</summary>
	[SerializeField]
	GameObject popup;

	/// <summary>貼っているポップアップクラス</summary>
	private QuestPopup currentPopup;

	/// <summary>クエスト進行状況ポップアップクラス</summary>
	[SerializeField]
	QuestPopupQuestSelect questPopup;

	/// <summary>支援選択ポップアップクラス</summary>
	[SerializeField]
	QuestPopupSupportSelect supportPopup;

	[SerializeField]
	QuestPopupConfirm decidePartyPopup;

	[SerializeField]
	QuestRestartConfirmPopup restartPopup;

	public GameObject returnBtn;

	/// <summary>ローダー</summary>
	private QuestData.Loaders loaders;
	/// <summary>エリア情報</summary>
	private QuestData.Chapter chapterData;
	/// <summary>現在指定中のエリアデータ</summary>
	private QuestData.Area currentAreaData;
	/// <summary>マスターデータ</summary>
	private QuestData.ChapterMaster master;
	/// <summary>開始時のパラメータ</summary>
	private QuestData.QuestAreaBootParam bootParam;

	[SerializeField]
	TutorialGuide tutorialGuide;

	[SerializeField]
	SpineUtility ingaSpine;

#pragma warning disable 414
	/// <summary>チャプターがロックされているか</summary>
	private bool chapterLocked = false;
	/// <summary>クエスト再挑戦が可能か</summary>
	private bool isEnableRestart = false;
#pragma warning restore 414
	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake () {
		// 表示しない
		main.gameObject.SetActive( false );
		// Both roots stay hidden until ActivateContent, so nothing shows before the assets and the
		// master data are ready.
		popup.gameObject.SetActive( false );

		// Map mark taps come here, and OnClickArea opens the start popup for that area.
		areaMap.onClickArea = OnClickArea;

		// The loaders wrap the same AssetBundleLoader that every AddAssets and LoadObject call
		// here uses. They are handed to QuestData.Chapter and returned by GetLoaders.
		loaders = new QuestData.Loaders( loader );
	}

	/// <summary>
	/// シーンが開始した後の初期化
	/// </summary>
	void OnStartScene(object param) {
		// パラメータがnullかそうでないか
		bootParam = param as QuestData.QuestAreaBootParam;
		// Without a boot parameter a default one is built. Later code reads chapterId, areaId and
		// questId from it, and a questId of 0 skips the quest preselection in OnLoadAsset.
		if ( bootParam == null ){
			bootParam = new QuestData.QuestAreaBootParam( 1, 1, 0 );
		}

		// フッター
		MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton( Footer.TYPE.QUEST );

		// プロトコルを準備
		ProtocolService.DefaultService protocol = new ProtocolService.DefaultService();
		// The tutorial endpoint gets no chapter id, and the footer stays hidden for the tutorial
		// flow.
		if (MonoSingleton<ProtocolManager>.instance.isTutorial)
		{
			MonoSingleton<SceneManager>.instance.HideFooter(true);
			protocol.url = "tutorial/quest/area/";
		}
		else
		{
			protocol.url = "quest/area/";
			protocol.request.param.Add( "id", bootParam.chapterId );
		}
		protocol.onRecieveResponse += OnReceiveQuestArea;
		// The connect loading screen opened below is closed only in ActivateContent, after every
		// asset has loaded.
		protocol.isLoading = false;
		// プロトコルを投げる
		ProtocolManager.Request( protocol );

		// 通信用ローディング
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}

	/// <summary>
	/// 初期化通信リザルト
	/// </summary>
	public void OnReceiveQuestArea( ProtocolService.ProtocolServiceBase service ) {
		// The reply holds the chapter fields plus the optional "tutorial", "isenable_restart" and
		// "chapterlock" entries read below.
		IDictionary<string, object> dict = service.responseObject.param;

		// アセット読み込みクリア
		loader.Clear();

		// チャプター情報を作成して、これを元にローダーに入れる
		loader.Add( "data/master/quest" );

		// The chapter model built here supplies the areas, asset ids, offsets and story names that
		// the rest of the screen uses.
		chapterData = new QuestData.Chapter( loaders, dict, bootParam.areaId );
		foreach( var area in chapterData.areas){
			// Only areas whose campaign has a banner URL queue an image. The image loader runs
			// apart from the asset bundle load.
			if( area.campaignData != null && ! string.IsNullOrEmpty( area.campaignData.bannerUrl ) ){
				imageLoader.Add( area.campaignData.bannerUrl );
			}
		}
		imageLoader.Load();

		// マップのナビのアセットを読み込む
		areaNavi.AddAssets( loader, chapterData.naviAssetId );

		// Only the y of the navi offset root is set from the chapter; x and z keep their scene
		// values.
		Vector3 pos = this.areaNaviOffseter.transform.localPosition;
		pos.y = chapterData.naviOffset;
		this.areaNaviOffseter.transform.localPosition = pos;

		// エリアのマップのアセットを読み込む
		areaMap.AddAssets( loader, chapterData.mapAssetId, chapterData );

		// クエスト部隊確定ポップアップ
		decidePartyPopup.AddAssets( loader );

		if( MonoSingleton<ProtocolManager>.instance.isTutorial ){
			// チュートリアル情報のセットと、
			// ナビ以外で必要なアセット
			System.Object tutorialResult;
			// A missing "tutorial" entry loads no scenario, but the tutorial assets are still
			// queued.
			if( dict.TryGetValue( "tutorial", out tutorialResult ) ){
				tutorialGuide.LoadCharScenario( tutorialResult as IDictionary<string, object> );
			}
			tutorialGuide.AddAssets( loader );
		}
		else {
			{
				System.Object retry;
				// Only a value whose text parses to 1 enables restart. If the key is absent, the
				// flag stays false.
				if( dict.TryGetValue( "isenable_restart", out retry ) ){
					isEnableRestart = ( int.Parse( retry.ToString() ) == 1 );
				}
			}
		

			System.Object lockedResult;
			// Any "chapterlock" entry marks the chapter locked. Its navi scenario and assets load
			// now because ActivateContent starts the locked guide at once.
			if( dict.TryGetValue( "chapterlock", out lockedResult ) ){
				IDictionary<string, object> lockedDict = lockedResult as IDictionary<string, object>;
				// 解放されていない時は
				// やっぱナビを先に読み込んでおく
				System.Object navi;
				if( lockedDict.TryGetValue( "navi", out navi ) ){
					tutorialGuide.LoadCharScenario( navi as IDictionary<string, object> );
				}
				tutorialGuide.AddNaviAsset( loader );

				// ロック状態にしておく
				chapterLocked = true;
			}
			else {
				// For an unlocked chapter the first-guide data is parsed here, and
				// tutorialGuide.isFirstGuide decides in ActivateContent whether it runs.
				tutorialGuide.ParseFirstGuide( loader, dict );
			}
		}
		
		// Everything queued above loads together. OnLoadAsset and ActivateContent then read these
		// assets through LoadObject.
		loader.Load( true );
	}

	/// <summary>
	/// アセット読み込み完了
	/// </summary>
	public void OnLoadAsset() {
		// マスターデータロード
		string fname = string.Format( "chapter{0}.json", chapterData.id ); 
		// The file name comes from the chapter id. For example, chapter 3 reads "chapter3.json"
		// from the quest master bundle queued in OnReceiveQuestArea.
		master = new QuestData.ChapterMaster( loader.LoadObject( "data/master/quest", fname ) as TextAsset );
		chapterData.SetMaster( master );

		// A locked chapter never plays its first story. Otherwise a non-empty firstStory adds the
		// Story scene and leaves ActivateContent to OnFinishedStory.
		if( ! chapterLocked && ! string.IsNullOrEmpty( chapterData.firstStory ) ){
			// このチャプターに入ったら見れる話がある時は
			// 相殺ストーリーに移行してからアクティブに
			StoryData.BootParam param = new StoryData.BootParam();
			param.scenarioName = chapterData.firstStory;
			param.chapterCName = chapterData.cname;
			param.chapterCaption = chapterData.caption;
			param.chapterTitle = chapterData.title;
			param.onFinished = OnFinishedStory;
			MonoSingleton<SceneManager>.instance.AddScene( SceneId.Story, param );
		}
		else {
			ActivateContent();
		}

		// リスタートのポップアップ
		restartPopup.Init( isEnableRestart, false );

		// クエストID指定してたら
		if( bootParam.questId != 0 ){
			// For example, chapter 2, area 5 and quest 12 look for area 5 of chapter 2 and then
			// quest 12 inside it. Any miss quietly skips the preselection.
			var area = chapterData.areas.FirstOrDefault( a =>
				a.chapterId == bootParam.chapterId && a.id == bootParam.areaId
			);
			if( area != null ){
				var quest = area.quests.FirstOrDefault( q =>
					q.questId == bootParam.questId
				);

				if( quest != null ){
					// OnClickArea opens the start popup only when no popup is current. The quest
					// popup is then told which quest to select.
					OnClickArea( area );
					questPopup.SelectQuest( quest );
				}
			}
		}
	}

	/// <summary>
	/// 相殺ストーリーの終了
	/// </summary>
	private void OnFinishedStory() {
		// 削除
		MonoSingleton<SceneManager>.instance.RemoveScene( SceneId.Story );

		// アクティブにする
		ActivateContent( true );
	}

	/// <summary>
	/// 画面アクティブ化
	/// </summary>
	private void ActivateContent( bool fromStory = false ){
		main.gameObject.SetActive( true );
		popup.gameObject.SetActive( true );

		// Both Init calls load objects queued by the matching AddAssets calls with the same asset
		// ids, so they must run after that load.
		areaNavi.Init( loader, chapterData.naviAssetId );
		areaMap.Init( loader, chapterData.mapAssetId, chapterData );

		// サイドのやつ
		detailInfo.Init( chapterData );

		// 支援選択の初期化
		supportPopup.transform.localPosition = new Vector3( 10000, 0 );
		// The support popup is parked far off screen at x 10000 and made active, so that Init and
		// Ready run before ChangePopup ever shows it.
		supportPopup.gameObject.SetActive( true );
		supportPopup.Init();
		supportPopup.Ready();

		// ロード等の完了
		MonoSingleton<SceneManager>.instance.HideLoading();

		// 最初のチュートリアルをしないといけない時
		// 恐らくチュートリアルガチャをしていて
		// チャプター1を解放する最終チュートリアルまでを
		// 終わらせていない時から来るイベント
		if( MonoSingleton<ProtocolManager>.instance.isTutorial ){
			// ナビ読み込んで
			tutorialGuide.OnLoadAssets( loader );
			// チュートリアルの盤面要素を表示して
			tutorialGuide.gameObject.SetActive( true );
			// チュートリアルを開始する
			TutorialNavi();
		}
		else {
			// エリア開始の直前のチュートリアル
			// 恐らくエリアの解放後のチュートリアルが終わってない時から来るイベント
			if( chapterLocked ){
				// For a locked chapter the guide ends in OnFinishedLockedGuide, which changes
				// scene. The early return skips the BGM start.
				tutorialGuide.OnLoadAssets( loader );
				tutorialGuide.StartFirstGuide( 0, true, OnFinishedLockedGuide );
				return;
			}
			else if( tutorialGuide.isFirstGuide ){
				tutorialGuide.OnLoadFirstGuide( loader, false );
				tutorialGuide.StartFirstGuide( 0, false );
			}
		}

		// BGM starts here for the tutorial, first-guide and plain paths.
		OnFinishedIngaEffect();
	}

	/// <summary>
	/// エリア解放直前ガイドの終了
	/// </summary>
	private void OnFinishedLockedGuide() {
		// とりま再入場しとく
		var param = new QuestData.BootParam();
		// The quest scene is re-entered with only the chapter id set.
		param.chapterId = chapterData.id;
		MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.Quest, param ); 
	}

	/// <summary>
	/// インガスタンプがタップされた時の処理
	/// </summary>
	public void OnTapIngaEffect() {
	}

	/// <summary>
	/// インガスタンプの演出の終了
	/// </summary>
	private void OnFinishedIngaEffect() {
		// BGMを再生
		SceneRoot root = GetComponentInParent<SceneRoot>();
		// A SceneRoot must sit on a parent, since the BGM id comes from it.
		MonoSingleton<SoundManager>.instance.PlayBGM( root.bgmId, true );
	}

	/// <summary>
	/// チュートリアルナビ
	/// </summary>
	private void TutorialNavi() {
		// Each call advances the guide by one step and passes TutorialNavi as the step's callback,
		// so the steps chain. A step value outside 0–7 does nothing and ends the chain.
		int step = tutorialGuide.NextStep();
		switch( step ){
		// インガスタンプ
		case 0:
			tutorialGuide.TapWait( TutorialNavi );
			break;

		// インガスタンプの会話
		case 1:
			tutorialGuide.CharNavigate(
				tutorialGuide.GetCharScenario( 0 ),
				TutorialNavi
			);
			break;

		// エリア指差しナビ
		case 2:
			// If area 0 has no mark, the step is skipped by moving straight to the next one.
			QuestAreaMark mark = areaMap.GetAreaMark( 0 );
			if( mark == null ){
				TutorialNavi();
				break;
			}

			List<TutorialGuide.UIParts> parts = new List<TutorialGuide.UIParts>();
			parts.Add( new TutorialGuide.UIParts( mark.gameObject ) );

			tutorialGuide.UINavigate(
				parts,
				TutorialNavi
			);
			break;

		// クエスト詳細の演出
		case 3:
			// Waits for the first quest item's slide-in tween before the next step. This needs the
			// quest popup to hold item 0.
			StartCoroutine( CoWaitQuestUIAnimation( questPopup.GetQuestItem( 0 ) ) );
			break;

		// クエスト指差しナビ
		case 4:
			QuestSelectItem quest = questPopup.GetQuestItem( 0 );
			if( quest == null ){
				TutorialNavi();
				break;
			}

			// Only the whole item takes the guided tap; its inner controls are turned off.
			quest.DisableInnerUI();

			List<TutorialGuide.UIParts> parts1 = new List<TutorialGuide.UIParts>();
			parts1.Add( new TutorialGuide.UIParts( quest.gameObject ) );

			tutorialGuide.UINavigate(
				parts1,
				TutorialNavi
			);
			break;

		// 出撃決定
		case 5:
			Commons.LongTap lt = decidePartyPopup.GetDoneButton();
			if( lt == null ){
				TutorialNavi();
				break;
			}

			// Set replaces the button's existing tap handlers, so during the tutorial the long tap
			// only finishes the guided step.
			EventDelegate.Set( lt.onTap, tutorialGuide.FinishedStep );

			List<TutorialGuide.UIParts> parts2 = new List<TutorialGuide.UIParts>();
			parts2.Add( new TutorialGuide.UIParts( lt.gameObject ) );
			
			tutorialGuide.UINavigate(
				parts2,
				TutorialNavi
			);
			break;


		// 開始演出
		// CAUTION 開始演出の終わりはシーンが終わるので
		// ここで終了を叩かない
		case 6:
			// オープニングストーリーの指定がある時は
			// オープニングストーリーを再生
			if( ! string.IsNullOrEmpty( currentAreaData.selectedQuest.openingStory ) ){
				// チュートリアルは終わっている扱いに
				tutorialGuide.gameObject.SetActive( false );
				// currentAreaData and its selectedQuest come from the area tap in step 2 and the
				// popup flow after it. The whole screen is hidden before the story scene opens.
				main.gameObject.SetActive( false );
				popup.gameObject.SetActive( false );

				StoryData.BootParam param = new StoryData.BootParam();
				param.scenarioName = currentAreaData.selectedQuest.openingStory;
				param.chapterCName = chapterData.cname;
				param.chapterCaption = chapterData.caption;
				param.chapterTitle = chapterData.title;
				param.areaCaption = currentAreaData.caption;
				param.areaName = currentAreaData.name;
				
				// When the story ends, OnFinishedTutorialStory calls TutorialNavi again, which
				// reaches step 7.
				param.onFinished = OnFinishedTutorialStory;
				MonoSingleton<SceneManager>.instance.AddScene( SceneId.Story, param );
			}
			// オープニングストーリーの指定がない時は
			// 開始演出に移行
			else {
				// Without an opening story the finish message goes out now, and step 7 is never
				// reached.
				MonoSingleton<SceneManager>.instance.SendMessageAll( "OnFinishedTutorialScene", this );
			}

			break;

		// CAUTION オープニングストーリーが終わった時に
		// 終了通知を投げる
		case 7:
			MonoSingleton<SceneManager>.instance.SendMessageAll( "OnFinishedTutorialScene", this );
			break;
		}
	}

	/// <summary>
	/// チュートリアルのストーリー終了
	/// </summary>
	private void OnFinishedTutorialStory() {
		// 削除して
		MonoSingleton<SceneManager>.instance.RemoveScene( SceneId.Story );

		// チュートリアルナビ再開
		TutorialNavi();
	}

	/// <summary>
	/// クエスト選択のポップアップ
	/// </summary>
	private IEnumerator CoWaitQuestUIAnimation( QuestSelectItem quest ){
		// Polls every frame until the tween turns itself off at its end, then resumes the
		// tutorial.
		TweenPosition tp = quest.gameObject.GetComponent<TweenPosition>();
		while( tp.enabled ){
			yield return null;
		}
		TutorialNavi();
	}

	/// <summary>
	/// ポップアップが切り替わった時の通知
	/// </summary>
	private void OnChangePopup() {
		// Runs after each show tween ends; in the tutorial, each popup switch completes the
		// current guided step.
		if( MonoSingleton<ProtocolManager>.instance.isTutorial ){
			tutorialGuide.FinishedStep();
		}
	}

	/// <summary>
	/// 次のポップアップへ
	/// </summary>
	public void NextPopup( QuestPopup popup ) {
		// チュートリアル中は支援選択を打ち飛ばして出撃画面へ
		if( MonoSingleton<ProtocolManager>.instance.isTutorial
			&& popup.next is QuestPopupSupportSelect ){
			tutorialGuide.ResetUI();
			// マスターをハードコーディング
			currentAreaData.selectedUser    = chapterData.users[0];
			// The tutorial skips the support popup. The chapter's first user is chosen and the
			// flow goes straight to the popup after it.
			ChangePopup( popup, popup.next.next, true );
			return;
		}

		// 通常動作
		ChangePopup( popup, popup.next, true );
	}
	
	/// <summary>
	/// ポップアップの切り替えを行う
	/// </summary>
	/// <param name="hide">隠れる側</param>
	/// <param name="show">表示される側</param>
	/// <param name="next">次へ進むか</param>
	private void ChangePopup( QuestPopup hide, QuestPopup show, bool next ) {
		// エリア詳細ポップアップ用のアニメーションコンポーネント取得
		float hideX, showX;
		if( next ){
			hideX = 0f;
			showX = 0f;
		}
		else {
			hideX = 0f;
			showX = 0f;
		}

		TweenPosition t = null;
		if( show != null ){
			t = show.gameObject.GetComponent<TweenPosition>();
			t.from = new Vector3( showX, 0, 0 );
			t.to = Vector3.zero;
			t.duration = 0.01f;
			// The shown popup starts at the tween's from position and becomes active. With a 0.01
			// second duration the tween ends almost at once and calls OnChangePopup.
			show.gameObject.transform.localPosition = t.from;
			show.gameObject.SetActive( true );
			show.Ready();
		}

		if( hide != null ){
			// エリア詳細ポップアップ
			TweenPosition t2 = hide.gameObject.GetComponent<TweenPosition>();
			t2.from = Vector3.zero;
			t2.to = new Vector3( hideX, 0, 0 );
			t2.duration = 0.01f;
			EventDelegate e = new EventDelegate();
			e.target = this;
			e.methodName = "OnHideFinished";
			// The hidden popup is handed to OnHideFinished, which deactivates it once its tween
			// ends; one-shot, as the same tween shows that popup again later.
			e.parameters[0].obj = hide;
			EventDelegate.Add( t2.onFinished, e, true );
			t2.ResetToBeginning();
			t2.PlayForward();
		}

		if( t != null ){
			// Adds to the show tween, which NGUI keeps (added once); OnChangePopup advances the
			// tutorial step.
			EventDelegate.Add( t.onFinished, OnChangePopup );
			t.ResetToBeginning();
			t.PlayForward();
		}

		// show is null when going back from the first popup. That clears currentPopup and turns
		// the detail drag collider back on.
		currentPopup = show;

		// 開いてなかったら詳細を開けるのでドラッグを可能に
		if( currentPopup == null ){
			( detailSwitch.gameObject.GetComponent<BoxCollider>() ).enabled = true;
		}
	}
	
	/// <summary>
	/// ポップアップが見えなくなった時の処理
	/// </summary>
	/// <param name="hide">非表示にしたポップアップ</param>
	public void OnHideFinished( QuestPopup hide ) {
		hide.gameObject.SetActive( false );
		// The popup layer closes only when no popup is current, so a forward switch keeps it open.
		if( currentPopup == null ) {
			popupLayer.SetActive( false );
		}
	}

	/// <summary>
	/// クエストのアクティベイト
	/// </summary>
	/// <param name="area">アクティベイトされたチャプタのデータ</param>
	public void OnClickArea( QuestData.Area area ) {
		// チュートリアルではリセットしておく
		if( MonoSingleton<ProtocolManager>.instance.isTutorial ){
			// The guide UI is reset even when a popup is open and the tap is ignored.
			tutorialGuide.ResetUI();
		}

		// どっかポップアップが開かれていたら処理しない
		if( currentPopup != null ){
			return;
		}

		// NextPopup and tutorial step 6 read this area.
		currentAreaData = area;

		popupLayer.SetActive( true );
		ChangePopup( null, startPopup, true );

		// ドラッグ不能に
		( detailSwitch.gameObject.GetComponent<BoxCollider>() ).enabled = false;
	}

	/// <summary>
	/// 戻るボタンクリック時の処理
	/// </summary>
	public void OnClickReturn() {
		// ポップアップが表示中ならば戻る
		if( currentPopup != null ){
			// Steps back through prev. A null prev clears currentPopup, and the layer closes once
			// the hide tween ends.
			ChangePopup( currentPopup, currentPopup.prev, false );
		}
		else {
			// 入場時のIDにするのは
			// 別のチャプターの可能性があるので
			var param = new QuestData.BootParam();
			// The current chapter id is used, not the one from the boot parameter.
			param.chapterId = chapterData.id;
			MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.Quest, param ); 
		}
	}

	/// <summary>
	/// 詳細情報をスライスして表示非表示
	/// </summary>
	public void OnClickDetailSwitch( QuestAreaDetailSwitch sw ) {
		// ポップアップが表示されていたら処理しない
		if( currentPopup != null ){
			return;
		}

		// The switch has already flipped isOpen in its own OnClick. On close, the navi animation
		// plays first, and the panel reverses 0.2 seconds later in DelayCloseDetail.
		if( sw.isOpen ){
			detailMask.SetActive( true );
			detailAnim.PlayForward();
		} else {
			areaNavi.PopupAnimation();
			Invoke("DelayCloseDetail", 0.2f);
		}
	}

	/// <summary>
	/// 詳細情報を閉じる（中身をアニメーション用変数の容量にしているので、少し遅延させます）
	/// </summary>
	public void DelayCloseDetail(){
		detailAnim.PlayReverse();
		detailMask.SetActive( false );
	}

	/// <summary>
	/// 詳細情報スライスし終わった時の処理
	/// </summary>
	public void OnFinishDetailAnimation() {
		// An active mask means the panel has just opened, so the navi animation plays. Unlock lets
		// the switch take its next click.
		if( detailMask.activeSelf ){
			areaNavi.PopupAnimation();
		}
		detailSwitch.Unlock();
	}
	
	/// <summary>
	/// 枠外クリックした時の処理
	/// </summary>
	public void OnClickCancel() {
		// Closes the current popup at once, with no tween, and allows the detail drag again.
		popupLayer.SetActive( false );
		if( currentPopup != null ) {
			currentPopup.gameObject.SetActive( false );
			currentPopup = null;
			( detailSwitch.gameObject.GetComponent<BoxCollider>() ).enabled = true;
		}
	}

	/// <summary>
	/// チャプターデータ取得
	/// </summary>
	public QuestData.Chapter GetChapterData(){
		return chapterData;
	}

	/// <summary>
	/// エリアデータ取得
	/// </summary>
	public QuestData.Area GetAreaData(){
		return currentAreaData;
	}

	/// <summary>
	/// ローダー取得
	/// </summary>
	public QuestData.Loaders GetLoaders(){
		return loaders;
	}
}
