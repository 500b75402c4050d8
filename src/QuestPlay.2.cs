/*
 * Runs the quest-play field. On scene start it posts a start or restart request, builds playData
 * and an event queue from the reply, loads the assets, places event objects and battle marks, then
 * starts the run. While running, the background's progress callback starts the head event once its
 * trigger is reached, suspending the run and handing the event to _questEvent. Its callbacks lead
 * to a tap wait, a battle zoom, the boss scene, or a break result followed by a new page of events
 * from the server. The flags isPlaying and isWaitNextClick, the queue and currentEvent gate each
 * step, autoMode answers tap waits by itself, and TutorialNavi steps the tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Commons;
using ProtocolService;
using UnityEngine;

// クエストメイン
public class QuestPlay : MonoBehaviour
{
	/// <summary>
	/// Slot views for the party. Slot i is filled from playData.party.GetChar(i), and its
	/// DragDropIcon, if any, is numbered from 1 in this list's order, which GetCids and the HP
	/// update later sort by.
	/// </summary>
	public List<QuestPlayChar> chars = new List<QuestPlayChar>();

	[SerializeField]
	int debugGroundId = 1;

	[SerializeField]
	GameObject main;

	[SerializeField]
	AssetBundleLoader loader;

    [SerializeField]
    LongTap healButton;
    [SerializeField]
    LongTap pwupButton;
    [SerializeField]
    TutorialGuide tutorialGuide;
    [SerializeField]
    QuestPlayComment playComment;
    [SerializeField]
    LongTap autoButton;
    [SerializeField]
    UILabel autoButtonLabel;
    [SerializeField]
    GameObject autoModeMask;

	// 諸コンポーネント
	public QuestCharacter				_chara;
	public QuestPlayBackGround			_backGround;

	public UISprite						_progressBar;
	public UIWidget						_eventMarkParent;
	public GameObject					_eventMarkPrefab;

	public UIWidget						_eventParent;
	public GameObject					_eventPrefab;

	public QuestPlayEvent				_questEvent;
	
	public TweenAlpha					_bossFlash;

	public TweenAlpha					_screenMask;
	public TweenAlpha					_enemyMask;

	public SpineUtility					_tapSpine;

	public QuestPlayChar				support;

	public UISprite markSprite;

    public Shader _fadeShader;

    public TweenScale                   _scale;
    public TweenPosition                _position;


	public TweenProgressText			gran;
	public TweenProgressText			coin;
	public TweenProgressText			treasureBox;
	public UILabel						turnLabel;

	public UILabel						eventPoint;
	public UILabel						eventRank;

	public QuestItemMemu				itemMenu;

    #region private
	
	/// <summary>
	/// True only between StartRun or ResumeRun and the next SuspendRun or OnFinished. OnUpdate
	/// ignores progress while it is false, so no event can start during a pause.
	/// </summary>
	bool					isPlaying = false;
    /// <summary>
    /// Set whenever the run has stopped to wait for a tap. OnClickBackGround resumes only while it
    /// is true and then clears it, so extra taps or auto-mode calls after the first do nothing.
    /// </summary>
    bool					isWaitNextClick = false;
	float					currentTime = 0f;

    QuestData.QuestPlayBootParam bootParam;
    QuestData.QuestPlayBootParamDebug bootDebug;

    // クエスト実行用データセット
    public QuestData.Play playData;
	// 各マスタやリソースのロードに使用するデータをまとめたクラス
    QuestData.Loaders loaders;

	BgmId					bgmId = BgmId.Stop;

    public GameObject party;

    public QuestMenu menu;
	
    /// <summary>
    /// Static, so the count can be read without this component. It is zeroed at scene start and
    /// when the server sends a drop bonus list, and set from questInfo.dropNum when play data
    /// arrives.
    /// </summary>
    [HideInInspector]
    public static int beforeDropNum;
    [SerializeField]
    GameObject clickMaskWhenRunning;

	public List<QuestData.DropItem> dropList;

    bool isRestart = false;

	/// <summary>
	/// Leader mid currently built into _chara. UpdateQuestInfo compares against it so the leader
	/// character is rebuilt only when the server reports a different non-zero mid.
	/// </summary>
	long						_leaderMid = 0;

    /// <summary>
    /// Events still ahead, in playData.events order, with the head being the next one OnUpdate can
    /// start. OnUpdate dequeues it only after StartQuestEvent has returned; StartRun dequeues
    /// several at once when resuming a saved quest.
    /// </summary>
    private Queue<QuestData.PlayEvent> eventQue = new Queue<QuestData.PlayEvent>();
    public GameObject totalTurn;
    public GameObject eventInfo;

    SpineUtility.SpineAsset loadingSpineAsset;
    AudioClip loadingBgmClip;

    /// <summary>
    /// Used for the event object offset of 854 / 2 + 160 = 587, so an event at trigger 0 is placed
    /// at local x 587 inside _eventParent.
    /// </summary>
    float           viewWidth = 854f;

    BattleAnimation         battleAnimation;
    AbilityAnimation        suspendAbilityAnim;
    BattleSlot              suspendSlotAnim;
    /// <summary>
    /// Set on the first slot hook and not cleared anywhere in this class, so the slot pause happens
    /// only once for the lifetime of this component.
    /// </summary>
    bool                    isHookedBattleSlot = false;
    /// <summary>
    /// Event most recently started or restarted. StartBattleFadeOut zooms on its object, and
    /// CurrentEventId derives the comment id from it.
    /// </summary>
    QuestData.PlayEvent     currentEvent;

    private bool _enableMemberChange;

    /// <summary>
    /// Setting this refreshes markSprite from the current slot order. The "on" sprite appears only
    /// when the value is true and GetCids returns at least six entries, tinted gray when the sixth
    /// entry is "0" (a slot without data). OnMove reassigns the same value just to redraw it.
    /// </summary>
    private bool enableMemberChange
    {
        get { return _enableMemberChange; }
        set
        {
            _enableMemberChange = value;

            var cids = GetCids();

            if (cids.Count > 5 && _enableMemberChange)
            {
                markSprite.spriteName = "quest_memberchange_on";
                markSprite.color = cids[5] == "0" ? Color.gray : Color.white;                
            }
            else
            {
                markSprite.spriteName = "quest_memberchange_off";
                markSprite.color = Color.white;
            }
        }
    }
    
    /// <summary>
    /// Toggled by OnTapAutoButton. While true, every tap wait is answered at once through
    /// OnWaitNextTap, and time runs at double speed whenever autoFastForward allows.
    /// </summary>
    [HideInInspector]
    public bool autoMode;
    /// <summary>
    /// Whether the current phase may be sped up. It is turned off for the battle zoom and the boss
    /// run-through, and back on when running resumes or a battle ends.
    /// </summary>
    bool autoFastForward;

    /// <summary>
    /// Queue length at the last AdvanceRequest. A request is sent only when the length differs, so
    /// the same head event is not announced twice; it is reset to 0 when a new page replaces the
    /// queue.
    /// </summary>
    int beforeCount = 0;

	#endregion
	#region 初期化

    /// <summary>
    /// Hooks every component callback to this class before any scene message arrives. Setting
    /// enableMemberChange here already calls GetCids, so party and markSprite must be assigned in
    /// the scene.
    /// </summary>
    void Awake()
    {
        clickMaskWhenRunning.SetActive(false);
		
		// クエストエリア画面はここでOBJをアクティブにして会話が始まるまで見えないようにする
		this.main.gameObject.SetActive(false);

        // メンバ変更ステートをオフに
        enableMemberChange = false;

		// マスタやリソース読込の管理クラスを初期化する
		loaders = new QuestData.Loaders( loader );
		
		_backGround.onClick = OnClickBackGround;
		_backGround.onUpdate = OnUpdate;
		_backGround.onFinished = OnFinished;

		_questEvent.onBattleReady = ReadyBattleEvent;
		_questEvent.onEndEvent = EndQuestEvent;
        _questEvent.onRetire = OnRetire;
        _questEvent.onEndBattle = OnEndBattle;

		_chara.onEndRunThrough = OnEndRunThrough;

		_enemyMask.gameObject.SetActive( false );
    }

	/// <summary>
	/// Chooses the request from the boot parameter. A wrapper is unwrapped first, and a
	/// QuestPlayBootParam starts a quest; the tutorial uses its own URL with no parameters.
	/// Anything else, null included, restarts the saved quest. The request's own loading display is
	/// off and the connect overlay is shown instead.
	/// </summary>
	void OnStartScene(object param)
	{
        // ドロップ数をクリアしておく
        beforeDropNum = 0;
        QuestData.QuestPlayBootParamWrapper wrapper;
        if (param is QuestData.QuestPlayBootParamWrapper)
        {
            wrapper = param as QuestData.QuestPlayBootParamWrapper;
            param = wrapper.bootParam;
        }
        // The as-cast yields null for any other type, which routes to the restart branch below.
        this.bootParam = param as QuestData.QuestPlayBootParam;
        if (this.bootParam != null)
            this.bootDebug = bootParam.debug;

        var request = new DefaultService();
		
        if (ProtocolManager.instance.isTutorial)
		{
            // レベルの表示位置が被るので、チュートリアルでは隠す
            this.totalTurn.SetActive(false);
        }

        if (this.bootParam != null)
		{
            if (ProtocolManager.instance.isTutorial)
			{
                SceneManager.instance.HideFooter(true);
                request.url = "tutorial/quest/play/start/";
            }
			else
			{
                request.url = "quest/play/start/";
                request.request.param.Add("qcid", bootParam.chapterId);
                request.request.param.Add("qid", bootParam.questId);
                request.request.param.Add("pgid", bootParam.partyGid);
                request.request.param.Add("pid", bootParam.partyId);
                request.request.param.Add("uid", bootParam.supportUserId);
                // Only a debug boot sends the ground id.
                if (this.bootDebug != null) request.request.param.Add("gid", this.bootDebug.groundId);
            }
            request.onRecieveResponse += OnReceiveQuestExecute;
        }
		else
		{
            request.url = "quest/play/restart/";
            request.onRecieveResponse += OnReceiveQuestRestartExecute;
        }

        request.isLoading = false;
        ProtocolManager.Request(request);

        SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
    }

    /// <summary>
    /// The restart reply is processed exactly like a start. A restart is told apart later by
    /// playData.questInfo being present, which StartRun checks.
    /// </summary>
    public void OnReceiveQuestRestartExecute(ProtocolServiceBase service)
    {
        OnReceiveQuestExecute(service);
    }

    /// <summary>
    /// Builds playData from the reply and queues the assets the quest needs: quest master, monsters
    /// of queued battles, background, all party portraits, cursor and loading spines, a sound, BGM,
    /// guide and comment assets, and a banner for non-regular quests. It ends by starting the load;
    /// OnLoadAsset later reads these assets.
    /// </summary>
    public void OnReceiveQuestExecute(ProtocolServiceBase service)
    {
        var param = service.responseObject.param;

        // Clearing first drops entries from any earlier load, so only this quest's assets are
        // loaded.
        loader.Clear();
        loader.Add("data/master/quest");

        this.playData = new QuestData.Play( loaders, param );

        // In a debug boot the queue stays empty, so OnUpdate starts no events and OnLoadAsset
        // creates no marks or objects.
        if (this.bootDebug == null)
        {
            foreach (var pe in this.playData.events)
            {
                this.eventQue.Enqueue(pe);
                if (pe.type == QuestData.EVENTTYPE.BATTLE)
                {
                    loader.Add(pe.MonsterAssetName());
                }
            }
        }

        _questEvent.AddAssets(loader);

        // The counters start at the player's current totals without a tween; later updates animate
        // from these values.
        gran.from = gran.to = DataManager.instance.playerData == null ? 0 : DataManager.instance.playerData.gran;
        coin.from = coin.to = DataManager.instance.playerData == null ? 0 : DataManager.instance.playerData.coin;

        QuestPlay.beforeDropNum = this.playData.questInfo == null ? 0 : this.playData.questInfo.dropNum;
        // tbn is 1 only when the event at evno - 2 is ITEM, so that item's drop is taken off the
        // treasure counter. For example, dropNum 3 with an ITEM there shows 2. With no questInfo,
        // both values are 0.
        int tbn = this.playData.questInfo == null || this.playData.events.Count <= this.playData.questInfo.evno - 2 || this.playData.events[this.playData.questInfo.evno - 2].type != QuestData.EVENTTYPE.ITEM ? 0 : 1;
        treasureBox.from = treasureBox.to = QuestPlay.beforeDropNum - tbn;

        _backGround.AddAsset(loader, this.playData.groundId);

        // A bgmId of 0 from the server falls back to the quest-ground track.
        if (playData.bgmId != 0)
            bgmId = (BgmId)playData.bgmId;
        else
            bgmId = BgmId.QuestGround;

		foreach (var character in playData.party.chars)
		{
			if (character.mid != 0)
				loader.Add("char/" + character.mid.ToString());
		}

        // 編成変更後のキャラ用に先読みを行う
        // キャラの画像はすべて取得しておく必要が有る
        if (this.playData.battalionData != null)
        {
            foreach (var party in this.playData.battalionData.parties)
            {
                foreach (var ch in party.chars)
                {
                    if (ch.mid != 0) loader.Add("char/" + ch.mid.ToString());
                }
            }
        }

        // Support portrait is loaded only when a support with a non-zero mid was sent.
        if (this.playData.support != null && this.playData.support.mid != 0)
            loader.Add("char/" + this.playData.support.mid.ToString());

        this.UpdateEventInfo(playData.eventInfo);

        this.itemMenu.AddAssets(loaders, playData);

        loader.Add("quest/play_cursor_1");
        loader.Add("loading/loading_spine_1");
        loader.Add("se/530");
        loader.Add(SoundManager.BgmAssetName(bgmId));

        object paramDic;
        // Tutorial quests load the guide character scenario from the "tutorial" entry; normal
        // quests let the guide parse a first-time guide from the reply instead.
        if (ProtocolManager.instance.isTutorial)
        {
            if (param.TryGetValue("tutorial", out paramDic))
            {
                this.tutorialGuide.LoadCharScenario(paramDic as IDictionary<string, object>);
            }
            this.tutorialGuide.AddAssets(loader);
        }
        else
        {
            this.tutorialGuide.ParseFirstGuide(loader, param);
        }
        this.playComment.AddAssets(loader, param);

        // The auto button is shown only when the reply carries enblauto equal to 1. While it stays
        // hidden, AutoFastForward never changes the time scale.
        if (param.TryGetValue("enblauto", out paramDic) && int.Parse(paramDic.ToString()) == 1)
        {
            this.autoButton.gameObject.SetActive(true);
        }

        // イベントクエストの場合バナーを追加する
        if (this.playData.qType != QuestData.QUESTTYPE.REGULAR)
                EventQuestBannerPrefab.AddAsset(loaders.loader, playData.chapterId, playData.areaId);

        loader.Load( true );
    }
	
	/// <summary>
	/// Finishes setup once the queued assets are loaded. It reads "chapter{chapterId}.json"
	/// (chapterId 12 gives chapter12.json) into playData, and disables the heal and power-up
	/// buttons and hides the support for special quests. It then builds the background, leader,
	/// marks, objects, slots, cursor and loading assets, and calls StartRun last so everything the
	/// run touches exists.
	/// </summary>
	public void OnLoadAsset()
    {
        string path = string.Format("chapter{0}.json", playData.chapterId);
        var chapterData = new QuestData.ChapterMaster(loader.LoadObject("data/master/quest", path) as TextAsset);

        this.playData.SetMaster(chapterData);
		
        // 特殊クエストだった時のホイールは非アクティブにしておく
        {
            var flg = !this.playData.isSpecial;
            this.pwupButton.isEnabled = this.healButton.isEnabled = flg;
        }
        this.support.gameObject.SetActive(!this.playData.isSpecial);
        if (this.playData.isSpecial)
        {
            healButton.gameObject.GetComponent<UISprite>().spriteName = "recovery_btn_off";
            pwupButton.gameObject.GetComponent<UISprite>().spriteName = "enforce_btn_off";
        }

        main.gameObject.SetActive(true); //背景が他のシーンと共通利用してるため、初期値非表示から変えておく

        if (ProtocolManager.instance.isTutorial)
        {
            this.tutorialGuide.OnLoadAssets(loader);
            this.tutorialGuide.gameObject.SetActive(true);
        }

        // The background is built before the event objects because their positions use
        // _backGround.Distance.
        _backGround.Init(loader, playData);
        _chara.Init(loader, playData.leaderMid);
        _leaderMid = playData.leaderMid;

        SoundManager.instance.RegistLoadedBGM(loader, bgmId);
        PlayBgm();

        _questEvent.LoadAssets(loader);

        if (this.bootDebug == null)
        {
            // 座標計算用　1/2 + オブジェクトの幅 ( + α )
            float offset = viewWidth / 2 + 160;

            // ゲーム進行予定のイベントを生成する
            foreach (var pe in this.eventQue)
            {
                // 戦闘アイコンの表示を作成
                if (pe.type == QuestData.EVENTTYPE.BATTLE)
                    CreateBattleEventMark(pe);

                // ボスイベント前のセリフ以外のイベントの場合、QuestPlayEventObjectを作る
                if (pe.type != QuestData.EVENTTYPE.BLANK)
                    pe.evo = CreateEventObject(pe, _backGround.Distance, offset);
            }
        }

        // パーティまわりの初期化
        {
            // Drag numbers count from 1 across the slots that have a DragDropIcon, and the support
            // takes the next number, so GetCids lists the support after the party slots.
            int index = 1;
            for (int i = 0; i < chars.Count; ++i)
            {
                chars[i].Init(this.loaders.iconAsset, playData.party.GetChar(i));

                var drag = chars[i].GetComponent<DragDropIcon>();
                if (drag != null)
                {
                    drag.param = index++;
                }
            }

            // サポートに助っ人の情報を渡しておく
            if (!playData.isSpecial)
            {
                this.support.Init(loaders.iconAsset, playData.support);
                var drag = this.support.GetComponent<DragDropIcon>();
                if (drag != null)
                {
                    drag.param = index++;
                }
            }
            else
            {
                this.support.gameObject.SetActive(false);
            }

            this.itemMenu.OnLoadAssets(this.loaders, playData);
            this.menu.OnLoadAssets(this.loaders, playData);
        }

        // 背景に手のひらのスパイン作って待機
        var asset = new SpineUtility.SpineAssetDirect("quest/play_cursor_1", "motion");
        // The cursor spine is created idle; TapSpine shows and animates it later.
        _tapSpine.Create(SpineUtility.Load(asset, loader), String.Empty, null);

        // The loading spine and sound are kept so ShowSpineLoading can run before the boss scene
        // without another load.
        this.loadingSpineAsset = SpineUtility.Load(new SpineUtility.SpineAssetDirect("loading/loading_spine_1", "motion"), this.loaders.loader);
        this.loadingBgmClip = loader.LoadObject("se/530", "530") as AudioClip;

        playComment.OnLoadAssets(loader);
        // Only a fresh start shows comment 0; a resumed quest gets its comment on the next tap,
        // through CurrentEventId.
        if (playData.questInfo == null)
            playComment.SetComment(0);

        SceneManager.instance.HideLoading();

        StartRun();
    }

    /// <summary>
    /// Restores normal time, since auto mode may have left timeScale at 2, and unregisters this
    /// scene's BGM.
    /// </summary>
    void OnRemoveScene()
    {
        Time.timeScale = 1f;
        SoundManager.instance.UnRegistBGM(bgmId);
    }
	
    /// <summary>
    /// Stop stops the BGM, None leaves the current track alone, and any other id is played.
    /// </summary>
    void PlayBgm()
    {
        if (bgmId == BgmId.Stop) SoundManager.instance.StopBGM(true, 1f);
        else if (bgmId != BgmId.None) SoundManager.instance.PlayBGM(bgmId, true, 1f);
    }

    /// <summary>
    /// Runs the step number returned by tutorialGuide.NextStep. Navigation steps pass TutorialNavi
    /// back as their continuation, so the chain moves on by itself. Steps 1, 10, 12, 15 and 17
    /// resume running through OnClickBackGround, and step 18 tells every scene the tutorial scene
    /// is finished. Any other number does nothing.
    /// </summary>
    void TutorialNavi()
    {
        switch (this.tutorialGuide.NextStep())
        {
            case 0:
                this.tutorialGuide.CharNavigate(this.tutorialGuide.GetCharScenario(0), TutorialNavi);
                break;
            case 1:
                this.tutorialGuide.HideNaviChar();
                OnClickBackGround();
                break;
            case 2:
                this.tutorialGuide.CharNavigate(this.tutorialGuide.GetCharScenario(1), TutorialNavi);
                break;
            // The hooks are installed before the zoom, so this first tutorial battle pauses at its
            // ability phase and at its slot, each pause calling back into TutorialNavi.
            case 3:
                this.tutorialGuide.HideNaviChar();

                // チュートリアル進行用に戦闘アニメーションのコールバックを指定
                _questEvent.battleLoader.abilityHook = OnHookBattleAbilityPhase;
                _questEvent.battleLoader.slotHook = OnHookBattleSlot;
                _questEvent.battleLoader.hideControl = true;

                StartBattleFadeOut();
                break;
            case 4:
                this.tutorialGuide.CharNavigate(this.tutorialGuide.GetCharScenario(2), TutorialNavi);
                break;
            // Resumes the ability animation saved by OnHookBattleAbilityPhase, so this step relies
            // on that hook having fired before it.
            case 5:
                this.tutorialGuide.HideNaviChar();
                // コールバックで止まっていた進行を再開させる
                suspendAbilityAnim.ResumeHook();
                suspendAbilityAnim = null;
                break;
            case 6:
                this.tutorialGuide.CharNavigate(this.tutorialGuide.GetCharScenario(3), TutorialNavi);
                break;
            // Releases the slot saved by OnHookBattleSlot and shows the battle controls again,
            // which hideControl kept hidden until now.
            case 7:
                this.tutorialGuide.HideNaviChar();
                this.tutorialGuide.SetMask(false);

                suspendSlotAnim.ResumeHook();
                // コールバックで止まっていた進行を再開させる
                suspendSlotAnim = null;

                // カードスロットのタイミングまできたらコントロールを再表示する
                this.battleAnimation.ShowControl();
                break;
            case 8:
                this.tutorialGuide.SetMask(true);
                this.tutorialGuide.CharNavigate(this.tutorialGuide.GetCharScenario(4), TutorialNavi);
                break;
            case 9:
                this.tutorialGuide.HideNaviChar();
                this.tutorialGuide.TapWait(TutorialNavi);
                break;
            case 10:
                OnClickBackGround();
                break;
            case 11:
                this.tutorialGuide.TapWait(TutorialNavi);
                break;
            case 12:
                OnClickBackGround();
                break;
            case 13:
                this.tutorialGuide.SetMask(false);

                // チュートリアル進行用に戦闘アニメーションのコールバックを解除
                _questEvent.battleLoader.abilityHook = null;
                _questEvent.battleLoader.slotHook = null;
                _questEvent.battleLoader.hideControl = false;

                // With the hooks removed, this second tutorial battle plays without pauses.
                StartBattleFadeOut();
                break;
            case 14:
                this.tutorialGuide.SetMask(true);
                this.tutorialGuide.TapWait(TutorialNavi);
                break;
            case 15:
                OnClickBackGround();
                break;
            case 16:
                this.tutorialGuide.CharNavigate(this.tutorialGuide.GetCharScenario(5), TutorialNavi);
                break;
            case 17:
                this.tutorialGuide.HideNaviChar();
                OnClickBackGround();
                break;
            case 18:
                SceneManager.instance.SendMessageAll("OnFinishedTutorialScene", this);
                break;
        }
    }

    /// <summary>
    /// Saves the paused ability animation for step 5 and advances the tutorial; it returns true on
    /// every call.
    /// </summary>
    bool OnHookBattleAbilityPhase(AbilityAnimation anim)
    {
        // アニメーションを停止して解説キャラを再表示する
        suspendAbilityAnim = anim;
        TutorialNavi();
        return true;
    }
    /// <summary>
    /// Only the first call saves the slot and battle animation for step 7 and advances the
    /// tutorial. Every later call returns false with no other effect.
    /// </summary>
    bool OnHookBattleSlot(BattleSlot slot, BattleAnimation anim)
    {
        // カードスロットのタイミングは1回だけ
        if (isHookedBattleSlot)
            return false;
        isHookedBattleSlot = true;

        // アニメーションを停止して解説キャラを再表示する
        suspendSlotAnim = slot;
        this.battleAnimation = anim;
        TutorialNavi();
        return true;
    }

    /// <summary>
    /// Plays the warning intro and then its loop with the cached sound, covering the wait before
    /// the boss scene.
    /// </summary>
    void ShowSpineLoading()
    {
        var seq = new List<string>() { "warning_in", "warning_loop" };

        // ローディングに差し替え
        SceneManager.instance.ShowSpineLoading(this.loadingSpineAsset, seq, this.loadingBgmClip);
    }
    /// <summary>
    /// Switches the quest to another party during the run. A null party, as when no battalion party
    /// has the requested pid, is ignored. Otherwise the leader is rebuilt and slots and drag
    /// numbers are redone as in OnLoadAsset; portraits of all battalion parties were preloaded.
    /// </summary>
    void CharacterReset(QuestData.Party party)
    {
        if (party == null) return;

        // クエスト進行用の構造体のパーティを差し替えておく
        this.playData.party = party;

        _chara.Init(loader, playData.leaderMid);
        _leaderMid = playData.leaderMid;

        int index = 1;
        for (int i = 0; i < chars.Count; ++i)
        {
            chars[i].Init(this.loaders.iconAsset, playData.party.GetChar(i));

            var drag = chars[i].GetComponent<DragDropIcon>();
            if (drag != null)
            {
                drag.param = index++;
            }
        }

        // サポートに助っ人の情報を渡しておく
        if (!playData.isSpecial)
        {
            this.support.Init(loaders.iconAsset, playData.support);
            var drag = this.support.GetComponent<DragDropIcon>();
            if (drag != null)
            {
                drag.param = index++;
            }
        }
        else
        {
            this.support.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Assigning the property to itself reruns its setter, so the member-change mark follows the
    /// new slot order after a drag.
    /// </summary>
    public void OnMove(DragDropIcon icon)
    {
        enableMemberChange = enableMemberChange;
    }

	/// <summary>
	/// Receives the background's progress. The bar width is the mark strip width times progress, so
	/// a 600-wide strip at 0.25 gives 150. Only the head event is checked, so at most one event
	/// starts per call.
	/// </summary>
	void OnUpdate(float progress)
	{
		if( isPlaying )
		{
			_progressBar.width = (int)( _eventMarkParent.width * progress );

            // 何か期待したイベントがありますよ
			if( 0 < eventQue.Count )
			{
				QuestData.PlayEvent evt = eventQue.Peek();

                if (evt == null) return;

                if (evt.trigger <= progress)
                {
                    this.StartQuestEvent(evt);
                    this.eventQue.Dequeue();
                }
			}
		}
	}

	/// <summary>
	/// Stops the run and dispatches by type. BATTLE, ITEM and BLANK go to _questEvent with the
	/// current cids, and member change is allowed only for BLANK. Other events with a field object
	/// play its hide, which leads to OnEndHideObject; events with neither go straight to a tap
	/// wait.
	/// </summary>
	void StartQuestEvent( QuestData.PlayEvent ev )
	{
		SuspendRun();
        currentEvent = ev;

		if( ev.type == QuestData.EVENTTYPE.BATTLE		// バトル
		||	ev.type == QuestData.EVENTTYPE.ITEM			// アイテム回収
		||	ev.type == QuestData.EVENTTYPE.BLANK )		// ボスイベント前のセリフ
		{
            enableMemberChange = ( ev.type == QuestData.EVENTTYPE.BLANK );

            ev.cids = GetCids();

            _questEvent.StartEvent( false, ev, 0f, 0f );
		}
		else if ( ev.evo != null )
		{
            ev.evo.Hide(false);
		}
		else
		{
            this.TapSpine(true);
			isWaitNextClick = true;
            this.OnWaitNextTap();
        }

        // In the tutorial, a BLANK event also advances the guide.
        if (ProtocolManager.instance.isTutorial && ev.type == QuestData.EVENTTYPE.BLANK) TutorialNavi();
    }

    /// <summary>
    /// Same dispatch as StartQuestEvent, for resuming a saved quest. Here _questEvent.RestartEvent
    /// gets the whole playData instead of freshly read cids, and no tutorial step is taken.
    /// </summary>
    void RestartQuestEvent(QuestData.PlayEvent ev)
    {
        SuspendRun();
        currentEvent = ev;

        if (ev.type == QuestData.EVENTTYPE.BATTLE		// バトル
        || ev.type == QuestData.EVENTTYPE.ITEM			// アイテム回収
        || ev.type == QuestData.EVENTTYPE.BLANK)		// ボスイベント前のセリフ
        {
            enableMemberChange = (ev.type == QuestData.EVENTTYPE.BLANK);

            _questEvent.RestartEvent(false, ev, this.playData);
        }
        else if (ev.evo != null)
        {
            ev.evo.Hide(false);
        }
        else
        {
            this.TapSpine(true);
            isWaitNextClick = true;
            this.OnWaitNextTap();
        }
    }

    /// <summary>
    /// Called when an event object finishes hiding. It shows the tap cursor and waits, or continues
    /// at once in auto mode.
    /// </summary>
    public void OnEndHideObject(QuestData.PlayEvent ev)
    {
        this.TapSpine(true);
        isWaitNextClick = true;
        this.OnWaitNextTap();
    }

	/// <summary>
	/// In the tutorial the guide decides when the battle starts, since steps 3 and 13 call
	/// StartBattleFadeOut; otherwise the zoom starts now.
	/// </summary>
	public void ReadyBattleEvent( QuestData.PlayEvent ev )
	{
        if (ProtocolManager.instance.isTutorial)
		{
            TutorialNavi();
        }
		else
		{
            StartBattleFadeOut();
        }
    }

    /// <summary>
    /// Turns speed-up off, then over 0.4 s zooms in to 2x while the camera fades and the enemy mask
    /// fades in; OnFadeOut runs after the camera fade. The target is the event object's point in
    /// _scale's space, negated and doubled: an object at local x 100 gives -200, which keeps it at
    /// the origin after scaling. Without an object, the zoom stays on the origin.
    /// </summary>
    void StartBattleFadeOut()
    {
        this.AutoFastForward(false);

        var time = 0.4f;
        var scale = 2f;

        SceneManager.instance.CameraFadeOut(time, new EventDelegate(this.OnFadeOut), this._fadeShader);

        _scale.from = Vector3.one;
        _scale.to = Vector3.one * scale;
        _scale.duration = time;
        _scale.delay = 0f;

        var position = currentEvent != null && currentEvent.evo != null ? -_scale.transform.InverseTransformPoint(currentEvent.evo.transform.position) : Vector3.zero;
        _position.from = Vector3.zero;
        _position.to = position * scale;
        _position.duration = time;
        _position.delay = 0f;
		
        _enemyMask.gameObject.SetActive(true);
		_enemyMask.from = 0f;
		_enemyMask.to = 1f;
		_enemyMask.duration = time;
		_enemyMask.delay = 0f;

        // The tweens are reset before playing, so every battle starts again from scale 1, position
        // 0 and alpha 0.
        _scale.ResetToBeginning();
        _position.ResetToBeginning();
        _enemyMask.ResetToBeginning();

        SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);

        _scale.PlayForward();
        _position.PlayForward();
        _enemyMask.PlayForward();

        SceneManager.instance.HideHeader(true);
    }

    /// <summary>
    /// Undoes the zoom before the battle starts, so the field is at normal scale when it shows
    /// again. The scale tween is disabled so it does not reapply its end value.
    /// </summary>
    public void OnFadeOut()
    {
        _scale.enabled = false;
        _scale.transform.localScale = Vector3.one;
        _scale.transform.localPosition = Vector3.zero;

        _questEvent.BattleStart();
    }

    /// <summary>
    /// Hides the enemy mask and restores speed-up and BGM 0.3 s later. Invoke finds the method by
    /// name, so OnInvokeEndBattle must keep that name.
    /// </summary>
    public void OnEndBattle()
    {
        _enemyMask.gameObject.SetActive(false);
        this.Invoke("OnInvokeEndBattle", 0.3f);
    }
    void OnInvokeEndBattle()
    {
        this.AutoFastForward(true);
        this.PlayBgm();

    }

    /// <summary>
    /// Returns each party slot's cid ordered by drag number, where no icon or no number counts as
    /// 0, with "0" for a slot without data. Because drag numbers follow dragging, this is the
    /// formation sent to the server and the boss scene.
    /// </summary>
    public List<string> GetCids()
    {
        var components = party.GetComponentsInChildren<QuestPlayChar>();
        return components.
            OrderBy(c =>
			{
				var drag = c.gameObject.GetComponent<DragDropIcon>();
				if (drag != null)
				{
					return drag.param ?? 0;
				}
				return 0;
			}).
            Select(c => c.icon.data == null ? "0" : c.icon.data.cid).
            ToList();
    }

    /// <summary>
    /// Switches parties when battalion data exists and the server names a different non-zero pid,
    /// then applies the info. A pid of 0, or the current pid, keeps the party.
    /// </summary>
    void UpdateQuestInfo(QuestData.QuestInfo info, int nextPid)
    {
        if (this.playData.battalionData != null && nextPid != 0 && this.playData.party.pid != nextPid)
        {
            var party = this.playData.battalionData.parties.FirstOrDefault(b => b.pid == nextPid);
            this.CharacterReset(party);
        }
        
        this.UpdateQuestInfo(info);
    }

    /// <summary>
    /// Applies quest progress from the server. gran tweens from its previous target by the gained
    /// amount, so a target of 500 with info.gran 120 tweens from 500 to 620. The leader is rebuilt
    /// only for a new non-zero mid, and either way it stops running. Zip pairs slots and HP values
    /// and stops at the shorter list.
    /// </summary>
    public void UpdateQuestInfo(QuestData.QuestInfo info)
    {
        // GRANの更新
        gran.from = gran.to;
        gran.to = gran.from + info.gran;
        gran.ResetToBeginning();
        gran.PlayForward();

        if (info.leaderMid != 0 && info.leaderMid != _leaderMid)
        {
            // リーダー変更
            _chara.Init(loader, info.leaderMid);
            _chara.RunEnd();
            _leaderMid = info.leaderMid;
        }
        else
        {
            _chara.RunEnd();
        }

        var components = party.GetComponentsInChildren<QuestPlayChar>();
        // Sorted by the same drag number as GetCids, so hpList entries line up with the cids sent
        // to the server.
        var sorted = components.OrderBy(c =>
        {
            var drag = c.gameObject.GetComponent<DragDropIcon>();
            if (drag != null)
            {
                return drag.param;
            }
            return 0;
        }).ToList();
        
        foreach (var pair in sorted.Zip(info.hpList, (ch, hp) => new { ch, hp }))
        {
            pair.ch.UpdateHp( pair.hp, 0.2f );
        }

        dropList = info.dropList;

        turnLabel.text = Localization.Format("QST_TOTAL_TURN_FORMAT", info.turn);

        this.UpdateEventInfo(info.eventInfo);
		
        menu.UpdateQuestInfo(info);

        itemMenu.UpdateQuestInfo(info);
    }

	/// <summary>
	/// Called by _questEvent after an event. Progress info is applied first, so any party switch
	/// happens before the rest. A boss event leaves the scene; other events hide their object or
	/// wait for a tap. In the tutorial, a finished battle also advances the guide.
	/// </summary>
	public void EndQuestEvent( bool boss, QuestData.PlayEvent ev )
	{
		if( ev.info != null )
		{
			UpdateQuestInfo( ev.info, ev.nextPid );
		}

		// ボス戦だったら時間をとめる
		if( boss )
		{
			EndQuestBossBattle();
		}
		else
		{
            // The hide flag is true for ITEM events or when the event changed an item;
            // OnEndHideObject then starts the tap wait.
            if (ev.evo != null) ev.evo.Hide(ev.type == QuestData.EVENTTYPE.ITEM || ev.changedItem);
            else
            {
                TapSpine(true);
                isWaitNextClick = true;
                OnWaitNextTap();
            }
        }

        if (ProtocolManager.instance.isTutorial && ev.type == QuestData.EVENTTYPE.BATTLE) TutorialNavi();
	}

    /// <summary>
    /// Reached by name from OnFinished after 2 s, or from StartRun when no saved event remains. A
    /// debug boot calls its finish callback instead, and the tutorial advances its guide. Otherwise
    /// the boss scene starts with the play data, current cids and auto flag.
    /// </summary>
    void StartQuestBossBattle()
    {
        if (this.bootDebug != null)
        {
            if (this.bootDebug.onFinished != null) this.bootDebug.onFinished();
            return;
        }
        if (ProtocolManager.instance.isTutorial)
        {
            TutorialNavi();
            return;
        }
		
        SceneManager.instance.ChangeScene(SceneId.QuestBoss, new QuestData.QuestBossBootParam(playData, GetCids(), this.autoMode));
    }
	
    /// <summary>
    /// Invoked by name from OnFinished. It stops the field and overlays the result scene, whose
    /// finish callback continues with GoNextEvents.
    /// </summary>
    void ShowBreakResult()
    {
        this._chara.RunEnd();
        this._backGround.Suspend();
        var param = new QuestData.QuestResultBootParam( this.playData );
        param.onFinished = this.GoNextEvents;
        SceneManager.instance.AddScene(SceneId.QuestResult, param);
    }
	
    /// <summary>
    /// Closes the result overlay and asks the server for the next page of events, sending the
    /// current formation as cids.
    /// </summary>
    public void GoNextEvents()
    {
        SceneManager.instance.HideFooter(true);
        SceneManager.instance.ShowHeader(false);
        SceneManager.instance.RemoveScene(SceneId.QuestResult);

        var request = new DefaultService();

        request.url = "quest/play/next/";

        List<string> cids = GetCids();
        request.request.param.Add("cids", cids);

        request.onRecieveResponse += OnReceiveNextEvents;
        request.isLoading = false;
        ProtocolManager.Request(request);

        SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
    }

    /// <summary>
    /// Replaces the finished page with the server's next one. Old battle marks are destroyed, and
    /// playData.events and the queue are rebuilt with ids equal to their index; beforeCount is
    /// zeroed so the new head gets announced. questInfo is cleared so StartRun takes the fresh-run
    /// branch, and the loader callback becomes OnLoadAssetAfterBreakResult, looked up by name.
    /// </summary>
    public void OnReceiveNextEvents(ProtocolServiceBase service)
    {
        loader.Clear();

        SceneManager.instance.HideLoading(0f, false);
        SceneManager.instance.HideSpineLoading();

        IDictionary<string, object> dic = service.responseObject.param;

        object param;

        List<BonusData.Item> dropItemList = new List<BonusData.Item>();

        // イベントアイコンを掃除しておく
        NGUITools.DestroyChildren(_eventMarkParent.transform);

        if (dic.TryGetValue("quest_info", out param))
        {
			var info = new QuestData.QuestInfo( param as IDictionary<string, object> );
            UpdateQuestInfo(info);
        }

        if (dic.TryGetValue("evrange", out param)) playData.eventRange = float.Parse(param.ToString());

        if ( dic.TryGetValue( "events", out param ) )
        {
            // イベントでページ更新しましたよ
            playData.events.Clear();
            eventQue.Clear();
            this.beforeCount = 0;
            foreach( var iv in param as object[] )
            {
                var ev = new QuestData.PlayEvent( loaders, iv as IDictionary<string, object>, playData.events.Count );
                playData.events.Add( ev );
                eventQue.Enqueue( ev );

                if (ev.type == QuestData.EVENTTYPE.BATTLE)
                {
                    loader.Add(ev.MonsterAssetName());
                }
            }
        }

		if( dic.TryGetValue( "drop_bonus_list", out param ) )
		{
			// ドロップアイテムを更新しましたよ
			dropItemList = ( from object o in param as object[] select new BonusData.Item( (BonusData.Loaders)loaders, o as IDictionary<string, object> ) ).ToList();
			// ここは回収して出すからリセット
			QuestPlay.beforeDropNum = 0;
        }

        // bossflg 1 makes the end of this page start the boss sequence in OnFinished.
        if (dic.TryGetValue("bossflg", out param)) playData.bossflg = int.Parse(param.ToString());

        treasureBox.to = treasureBox.from = 0;
        treasureBox.value = 0;

        // The cursor is shown while the page loads; OnLoadAssetAfterBreakResult hides it again.
        TapSpine(true);
		
        isWaitNextClick = true;
		
		_screenMask.gameObject.SetActive( false );

		playData.questInfo = null;

        loader.onLoad.Clear();
        loader.onLoad.Add(new EventDelegate(this, "OnLoadAssetAfterBreakResult"));
        loader.Load(true);
    }

    /// <summary>
    /// Rebuilds the field for the new page. Distance and offset are updated first because object
    /// positions depend on them, and new objects get positionOffset added so they line up with the
    /// current scroll. The bar shows the current ratio: position 300 of distance 1200 on a 600-wide
    /// strip gives 150.
    /// </summary>
    public void OnLoadAssetAfterBreakResult()
    {
        _backGround.UpdateDistantance(this.playData);
        _backGround.TuneOffsetAfterResultBreak();

        // 座標計算用　1/2 + オブジェクトの幅 ( + α )
        float offset = viewWidth / 2 + 160;

        // ゲーム進行予定のイベントを生成する
        foreach (var pe in eventQue)
        {
            // 戦闘アイコンの表示を作成
            if (pe.type == QuestData.EVENTTYPE.BATTLE)
                CreateBattleEventMark(pe);

            // ボスイベント前のセリフ以外のイベントの場合、QuestPlayEventObjectを作る
            if (pe.type != QuestData.EVENTTYPE.BLANK)
                pe.evo = CreateEventObject(pe, _backGround.Distance, offset, this._backGround.positionOffset);
        }

        _progressBar.width = (int)(_eventMarkParent.width * _backGround.CurrentPosition / _backGround.Distance);

        TapSpine(false);
        StartRun();
    }

    public void EndQuestBossBattle()
    {
        this.ReturnScene();
    }

    /// <summary>
    /// Begins running. With questInfo present (a resumed quest), it applies the saved info,
    /// switching to retryInfo.a_pid's party if given. It then opens the result scene for SP_END,
    /// restarts the saved event, or goes to the boss when no such event is queued. Otherwise it
    /// announces the head event and starts the background and leader from zero.
    /// </summary>
    void StartRun()
    {
        this.AutoFastForward(true);

		// restartで再開
		if( playData.questInfo != null )
		{
            var apid = 0;
            if (playData.retryInfo != null) apid = playData.retryInfo.a_pid;
            this.UpdateQuestInfo(this.playData.questInfo, apid);

            _progressBar.width = (int)(_eventMarkParent.width * _backGround.CurrentPosition / _backGround.Distance);
			
            if (playData.retryInfo != null && playData.retryInfo.retrystatus == QuestData.RETRYTYPE.SP_END)
            {
                SceneManager.instance.ChangeScene(SceneId.QuestResult, new QuestData.QuestResultBootParam(this.playData) { bossData = new QuestData.PlayBoss(new QuestData.QuestBossBootParam(this.playData, GetCids(), this.autoMode) { }), isRetireOnSpecial = true });
                return;
            }

            // retEvno is evno - 2 without retry info or for BEGIN_NEXT, and evno - 1 otherwise.
            // For example, evno 4 with no retry info gives 2, so three events are dequeued and the
            // third is restarted.
            var retEvno = playData.retryInfo == null || playData.retryInfo.retrystatus == QuestData.RETRYTYPE.BEGIN_NEXT ? playData.questInfo.evno - 2 : playData.questInfo.evno - 1;
            if ( retEvno < this.eventQue.Count)
            {
                // イベントを進行する
                QuestData.PlayEvent ev = new QuestData.PlayEvent();
                // The placeholder is replaced on the first pass; every dequeued event before the
                // last is dropped without running.
                for (int i = 0; i <= retEvno; ++i) ev = this.eventQue.Dequeue();
                this.RestartQuestEvent(ev);
                // Cleared so a later StartRun does not reuse the retry state.
                playData.retryInfo = null;
            }
            else
			{
				StartQuestBossBattle();
			}
		}
		else
		{
            this.AdvanceRequest();
            
            _progressBar.width = 0;
            _backGround.PlayAnimation();
            _chara.RunStart();
			
			isPlaying = true;
		}
    }

	void SuspendRun()
	{
		_backGround.Suspend();
		_chara.RunEnd();
		isPlaying = false;
	}

	/// <summary>
	/// Announces the head event to _questEvent before the background and leader resume.
	/// </summary>
	void ResumeRun()
	{
        this.AutoFastForward(true);
        this.AdvanceRequest();

        _backGround.Resume();
		_chara.RunStart();
		isPlaying = true;
	}
	
    /// <summary>
    /// Background end callback. With end true and bossflg 1, it freezes the field, flashes, runs
    /// the leader through, shows the warning loading and calls StartQuestBossBattle after 2 s.
    /// Otherwise it resets layer positions, fades the screen mask and opens the break result after
    /// 1 s, clearing the tap wait meanwhile. With end false, only the leader stops.
    /// </summary>
    public void OnFinished( bool end )
    {
        isPlaying = false;

        if ( end )
        {
            if ( playData.bossflg == 1 )
            {
                _backGround.Suspend();
                
                _bossFlash.gameObject.SetActive(true);
                
                _chara.RunThrough();
                
                ShowSpineLoading();

                _screenMask.gameObject.SetActive(true);
                _screenMask.ResetToBeginning();
                _screenMask.PlayForward();

                SceneManager.instance.HideHeader(true);

                this.Invoke("StartQuestBossBattle", 2f);
            }
            else
            {
                // 次のイベントへ進む前に前のイベント座標をリセットしておく
                // このままだと←→戦闘イベントの間に座標が突き抜けて表示時の座標がおかしくなる
                foreach (var v in this._backGround.layers) v.ResetPosition();

                _screenMask.gameObject.SetActive(true);
                _screenMask.ResetToBeginning();
                _screenMask.PlayForward();

                this.Invoke("ShowBreakResult", 1f);
                isWaitNextClick = false;
            }
        }
        else _chara.RunEnd();
    }

    /// <summary>
    /// Called when the boss flash ends; it fills the bar and hides the flash.
    /// </summary>
    public void OnEndBossFlash()
    {
        _progressBar.width = (int)_eventMarkParent.width;
        _bossFlash.gameObject.SetActive(false);
    }
	
    /// <summary>
    /// Ends speed-up once the leader's run-through finishes.
    /// </summary>
    public void OnEndRunThrough()
    {
        this.AutoFastForward(false);
    }

    /// <summary>
    /// Resumes after a tap wait by hiding the cursor, showing the comment for the next event id and
    /// restarting the run. Background taps, the tutorial and auto mode all come through here.
    /// </summary>
    public void OnClickBackGround()
    {
        if ( isWaitNextClick )
    	{
            TapSpine(false);
	        playComment.SetComment( CurrentEventId() );
		    ResumeRun();
            isWaitNextClick = false;
        }
    }

    public void OnClickHeal()
    {
        this.itemMenu.HealShow();
    }

    public void OnClickBuild()
    {
        this.itemMenu.BuildShow();
    }

    public void OnClickMenu()
    {
        this.menu.Show();
    }

	/// <summary>
	/// Instantiates an event object under _eventParent at x = objectWidth × trigger + offset +
	/// userOffset; distance 2000, trigger 0.3 and offset 587 give 1187. When playData.flip is set,
	/// the object is mirrored.
	/// </summary>
	QuestPlayEventObject CreateEventObject( QuestData.PlayEvent ev, float objectWidth, float offset, float userOffset = 0f )
	{
		var o = ( GameObject )GameObject.Instantiate( _eventPrefab );
		o.transform.parent = _eventParent.transform;

        // 進行方向が左の場合は画像を反転させる
        if ( this.playData.flip) o.transform.localScale = new Vector3(-1f, 1f, 1f);
        else o.transform.localScale = Vector3.one;

		var e = o.GetComponent<QuestPlayEventObject>();
		e.Init( loader, ev, this._questEvent.TreasureBoxAsset);
		e.onEndHide = this.OnEndHideObject;

        var px = objectWidth * ev.trigger + offset + userOffset;
		
        o.transform.localPosition = new Vector3( px, 0f, 0f );
		o.SetActive( true );

		return e;
	}

    /// <summary>
    /// Places a battle mark on the strip at width × (trigger − 0.5), measured from the strip's
    /// middle. Width 600 with trigger 0.75 gives 150, and trigger 0 gives −300.
    /// </summary>
    void CreateBattleEventMark(QuestData.PlayEvent ev)
    {
        var o = (GameObject)GameObject.Instantiate(_eventMarkPrefab);
        o.transform.parent = _eventMarkParent.transform;

        // 拡大率をつけない
        o.transform.localScale = Vector3.one;

        // イベントマーク表示
        var px = _eventMarkParent.width * (ev.trigger - 0.5f);

        o.transform.localPosition = new Vector3(px, 0f, 0f);
        o.SetActive(true);
    }

    /// <summary>
    /// Shows event points and rank only when info is present and enabled. Points get thousands
    /// separators, so 12345 becomes "12,345pt"; zero or less shows "- pt", and a rank of zero or
    /// less shows the no-rank text.
    /// </summary>
    void UpdateEventInfo(QuestData.EventInfo info)
    {
        if (info != null && info.enable)
        {
            this.eventPoint.text = info.point <= 0 ? "- pt" : string.Format("{0:#,0}pt", info.point);
            this.eventRank.text = info.ranking <= 0 ? Localization.Get("CMN_NO_RANK") : Localization.Format("CMN_RANK_COMMA_UNIT_FORMAT", info.ranking);

            this.eventInfo.SetActive(true);
        }
        else this.eventInfo.SetActive(false);
    }

    /// <summary>
    /// Leaves the quest. A debug boot calls its finish callback, event quests go to event quest
    /// select, special quests go to the result scene as a retire, and others return to the
    /// chapter's quest area.
    /// </summary>
    void ReturnScene()
    {
        if (this.bootDebug != null)
        {
            if (this.bootDebug.onFinished != null) this.bootDebug.onFinished();
            return;
        }

        switch ( this.playData.qType )
        {
            case QuestData.QUESTTYPE.EVENT:
                SceneManager.instance.ChangeScene(SceneId.EventQuestSelect, new EventQuestBootParam { isSpecialQuest = false} );
                break;
            case QuestData.QUESTTYPE.SPECIAL:
                SceneManager.instance.ChangeScene(SceneId.QuestResult, new QuestData.QuestResultBootParam(this.playData) { bossData = new QuestData.PlayBoss(new QuestData.QuestBossBootParam(this.playData, GetCids(), this.autoMode) { }), isRetireOnSpecial = true });
                break;
            default:
                SceneManager.instance.ChangeScene(SceneId.QuestArea, new QuestData.QuestAreaBootParam(playData.chapterId, 0, 0));
                break;
        }
    }

    public void OnRetire()
    {
        this.ReturnScene();
    }

    /// <summary>
    /// With show true, the cursor loops its move animation, the click mask is removed, member
    /// change is enabled and a pending first guide starts. With show false, the touch animation
    /// plays once and its Complete handler hides the cursor, the click mask returns and member
    /// change is disabled.
    /// </summary>
    void TapSpine(bool show)
    {
        if (show)
        {
            _tapSpine.gameObject.SetActive(true);
			_tapSpine.SetAnimation("quest_move", true);

            clickMaskWhenRunning.SetActive(false);

            enableMemberChange = true;

            if (this.tutorialGuide.isFirstGuide)
            {
                this.tutorialGuide.OnLoadFirstGuide(loader);
                this.tutorialGuide.StartFirstGuide();
            }
        }
        else
        {
            Spine.TrackEntry spine = _tapSpine.SetAnimation("quest_move_touch", false);
            spine.Complete += OnCompleteTapSpineEffect;

            clickMaskWhenRunning.SetActive(true);

            enableMemberChange = false;
        }
    }

    /// <summary>
    /// Comment id for the event after the current one: current id 2 gives 3. Before any event has
    /// started, it is the number of events.
    /// </summary>
    int CurrentEventId()
    {
        int id = playData.events.Count;
        if (currentEvent != null)
            id = currentEvent.id + 1;
        return id;
    }

    void OnCompleteTapSpineEffect(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        _tapSpine.gameObject.SetActive(false);
    }

    /// <summary>
    /// Tells _questEvent about the head event with the current formation, at most once per queue
    /// length.
    /// </summary>
    void AdvanceRequest()
    {
        if (0 < this.eventQue.Count && this.eventQue.Count != this.beforeCount)
        {
            this.beforeCount = this.eventQue.Count;
            // イベントを進行する
            QuestData.PlayEvent ev = this.eventQue.Peek();
            if (ev != null)
            {
                ev.cids = GetCids();
                _questEvent.AdvanceRequest(ev);
            }
        }
    }

    /// <summary>
    /// Toggles auto mode, its mask and its label. The speed changes at once only while the phase
    /// allows fast-forward, and a pending tap wait is answered immediately.
    /// </summary>
    public void OnTapAutoButton()
    {
        this.autoMode = !this.autoMode;
        this.autoModeMask.SetActive(this.autoMode);
        this.autoButtonLabel.text = this.autoMode ? "STOP" : "AUTO";

        if (this.autoFastForward) Time.timeScale = this.autoMode ? 2 : 1;

        if (this.autoMode && this.isWaitNextClick) this.OnClickBackGround();
    }

    /// <summary>
    /// Records whether the phase allows speed-up. When the auto button is hidden, the time scale is
    /// left untouched; otherwise it is 2 only while auto mode is on.
    /// </summary>
    void AutoFastForward(bool enable)
    {
        autoFastForward = enable;
        if (!this.autoButton.gameObject.activeSelf) return;
        
        if (autoMode && autoFastForward) Time.timeScale = 2f;
        else Time.timeScale = 1f;
    }

    /// <summary>
    /// Auto mode answers a tap wait at once.
    /// </summary>
    void OnWaitNextTap()
    {
        if (this.autoMode) this.OnClickBackGround();
    }

	#endregion
}
