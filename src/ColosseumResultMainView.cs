/*
 * Drives a colosseum battle result screen. AddAssets queues every bundle the screen needs on an
 * AssetBundleLoader, OnLoadAssets fills labels, sliders, icons and panels from a
 * ColosseumResult.BootParam, and a 0.2 s Invoke then starts the staged sequence. That sequence is
 * a chain of callbacks: the class-up reel (with an optional bonus popup), then the event class-up,
 * then the Animator, whose public handlers pause it (speed 0) for the gold/rank tween, the
 * per-character exp tweens and tap waits, and resume it when each stage ends. A tap either skips
 * the running gold/rank or exp stage to its final values or releases a tap wait, and the buttons
 * stay disabled until OnAnimationFinished. The mode is always read from the static
 * Colosseum.bootParam, not from the parameter passed in.
 */
using System.Collections.Generic;
using UnityEngine;
using BattleData;
using Commons;

using NaviAction = ColosseumData.NaviAction;
using CharResultInfo = ColosseumData.CharResultInfo;

public class ColosseumResultMainView : MonoBehaviour
{
    /// <summary>
    /// Parameterless callback type shared by the three hooks below; each hook is null-checked
    /// before use, so leaving one unset just skips it.
    /// </summary>
    public delegate void OnDoneCallback();
    public OnDoneCallback onDone;
    public OnDoneCallback onContinue;
    /// <summary>
    /// When set, OnAnimationFinished calls only this hook and leaves the buttons disabled and the
    /// UI mask as it is, so the owner takes over the end of the sequence.
    /// </summary>
    public OnDoneCallback onFinishedHook;

    [SerializeField]
    Animator animator;

    [SerializeField]
    ColosseumNavi naviChar;

    [SerializeField]
    BattleLoader battleLoader;

    [SerializeField]
    UITexture bgTexture;

    [SerializeField]
    UISprite tapNext;

    // 経験値、リアルタイムバトル側でキャラ数が変更された場合はここも追加して順番を気をつけよう！
    [SerializeField]
    List<ColosseumExpItem> expItems = new List<ColosseumExpItem>();

    /// <summary>
    /// Cloned by CreatePopupLabel for each "Lv UP!!" popup, so it must carry a PopupLabel
    /// component.
    /// </summary>
    [SerializeField]
    GameObject itemPrefab;

    [SerializeField]
    ColosseumBonusPopup bonusPopup;

    // 相手パーティー情報(リーダー、フレンド、名前、ランク)
    [SerializeField]
    ColosseumEntryVSUser enemyInfo;

    [SerializeField]
    UnderInfo underInfo;

    [SerializeField]
    RewardInfo rewardInfo;

    [SerializeField]
    ShinouInfo shinouUIInfo;

    [SerializeField]
    BonusPopInfo bonusPopupInfo;

    // 勝敗演出
    [SerializeField]
    SpineUtility spineEffect;

    [SerializeField]
    ColosseumResultClassup classupEffect;

    [SerializeField]
    ColosseumShinouClassup shinouClassupEffect;

    /// <summary>
    /// Tap-catching overlay: OnUIMask shows it, SkipGranProgress and OnAnimationFinished hide it,
    /// and OnTapUIMask forwards its taps to OnClick.
    /// </summary>
    [SerializeField]
    GameObject uiMask;

    [SerializeField]
    UserRankup rankupEffect;

    [SerializeField]
    GameObject guildScoreObj;

    [SerializeField]
    UILabel guildScore;

    [SerializeField]
    GameObject headerObj;

    [SerializeField]
    GameObject enemyInfoObj;

    [SerializeField]
    GameObject underInfoObj;

    [SerializeField]
    GameObject winInfoPanel;

    [SerializeField]
    UILabel winInfoLabel;

    [SerializeField]
    UILabel continueLabel;

    [SerializeField]
    Hint hintInfo;

    /// <summary>
    /// The four LongTap buttons are disabled at the end of OnLoadAssets and enabled again only by
    /// OnAnimationFinished when no onFinishedHook is set.
    /// </summary>
    [SerializeField]
    LongTap doneButton;

    [SerializeField]
    LongTap continueButton;

    [SerializeField]
    LongTap replayButton;

    [SerializeField]
    LongTap hintButton;

    [SerializeField]
    ColosseumShinouStart shinouStart;

    [SerializeField]
    GameObject nomalPanel;

    [SerializeField]
    GameObject shinouPanel;

    [SerializeField]
    GameObject charaPanel;

    [SerializeField]
    UIGrid buttonGrid;

    /// <summary>
    /// Battles replayed by StartBattle; Init takes the header enemy from the first entry, so a
    /// non-null BootParam needs at least one direction.
    /// </summary>
    List<BattleDirection> directions;
    UserInfo enemyData;
    ColosseumData.Party partyData;

    /// <summary>
    /// Hint kinds for a loss. OnLoadAssets draws from START up to but excluding END, which gives
    /// 1..3. GACHA shares value 1 with START, so the START cases in ShowHints and OnPressHintButton
    /// also cover it.
    /// </summary>
    public enum HINTTYPE
    {
        NONE   = 0,
        START  = 1,    GACHA = 1,
        COMP   = 2,
        AWAKE  = 3,

        END,
    }

    /// <summary>
    /// When true, the next OnTapWait is consumed without pausing; OnLoadAssets clears it.
    /// </summary>
    bool skipWait;

    /// <summary>
    /// Chosen in AddAssets and reused by OnLoadAssets to rebuild the same bundle path, so both must
    /// run on the same instance in that order.
    /// </summary>
    int backgroundID = Colosseum.defaultBackgroundID;

    /// <summary>
    /// Number of exp items with no bar segment left; the exp stage ends when it reaches
    /// expItems.Count.
    /// </summary>
    int finCount;

    // キャラクター画像
    CharacterIconAsset charAsset;

    ItemIconAsset itemAsset;

    /// <summary>
    /// Stage flags read by OnClick: while either is set, a tap skips that stage instead of
    /// releasing a tap wait.
    /// </summary>
    bool granAnimation;
    bool expAnimation;

    /// <summary>
    /// Spine animation base name picked in OnLoadAssets, for example "win05" or "lose01"; "_loop"
    /// is appended when it is played.
    /// </summary>
    string effectAnimName;
    bool effectComplete;

    /// <summary>
    /// Footer widgets: towerInfo is used in normal mode and eventInfo in SHINOU mode, and
    /// SetUnderInfo shows exactly one of the two.
    /// </summary>
    [System.Serializable]
    class UnderInfo
    {
        public UILabel groupClassName;
        public UISprite towerNamePlate;
        public UISprite classNamePlate;
        public UISprite towerSprite;
        public List<UISprite> towerFloor;
        public UILabel currentPoint;
        public UILabel nextPoint;

        public GameObject towerInfo;
        public GameObject eventInfo;

        public UILabel eventResult;
        public UITexture eventClassName;
    }

    /// <summary>
    /// Gold and user-rank widgets plus the stepping state for StartRankExpProgress: cur_level walks
    /// from prev_level to next_level one step per call, popup marks that a level was crossed, and
    /// fin marks that the last segment has started.
    /// </summary>
    [System.Serializable]
    class RewardInfo
    {
        public UILabel rank;
        public UILabel nextexp;
        public TweenProgressText money;
        public TweenProgressValue slider;
        public UILabel rankexp;
        public GameObject container;
        public UILabel treasureDrawNumLabel;
        /// <summary>
        /// Backs treasureDrawText; an empty value makes OnFinishedGranTweenAlpha skip the treasure
        /// fade.
        /// </summary>
        string _treasureDrawText = string.Empty;

        public TweenAlpha granTween;
        public TweenAlpha treasureDropTween;

        [HideInInspector]
        public int getMoney;
        [HideInInspector]
        public int cur_level;
        [HideInInspector]
        public int prev_level;
        [HideInInspector]
        public long prev_exp;
        [HideInInspector]
        public long prev_exp_max;
        [HideInInspector]
        public int next_level;
        [HideInInspector]
        public long next_exp;
        [HideInInspector]
        public long next_exp_max;
        [HideInInspector]
        public bool fin;
        [HideInInspector]
        public bool popup;

        [HideInInspector]
        public string treasureDrawText
        {
            get { return _treasureDrawText; }
            // Writes the label and the backing field together, so the label always mirrors the
            // stored text.
            set
            {
                treasureDrawNumLabel.text = value;
                _treasureDrawText = value;
            }
        }
    }

    [System.Serializable]
    class BonusPopInfo
    {
        public ItemIcon icon;
        public UILabel name;
        public UILabel num;
        [HideInInspector]
        public bool bonus;

    }

    [System.Serializable]
    class RankPopInfo
    {
        public UILabel prevLevel;
        public UILabel nextLevel;
        public UILabel prevQuestP;
        public UILabel nextQuestP;
        public UILabel prevFriendNum;
        public UILabel nextFriendNum;
        public UILabel prevCharaNum;
        public UILabel nextCharaNum;
        public UILabel nextExp;
        [HideInInspector]
        public bool rankup;
    }

    /// <summary>
    /// Plain copy of one CharResultInfo, built in OnLoadAssets and then copied field by field into
    /// the matching ColosseumExpItem.
    /// </summary>
    public class CharExp
    {
        public int max_level;
        public int prev_level;
        public int get_exp;
        public int prev_exp;
        public int prev_exp_max;
        public int next_level;
        public int next_exp;
        public int next_exp_max;
    }

    /// <summary>
    /// Set in OnLoadAssets only for a win whose class_id changed; StartAnimation then plays the
    /// class-up reel instead of skipping it.
    /// </summary>
    bool isClassup;

    // ランクアップ演出データ
    UserRankup.Data rankupData;

    [System.Serializable]
    class ShinouInfo
    {
        public UILabel getpoint;
        public UILabel totalpoint;
        public UILabel rank;
    }

    /// <summary>
    /// Returns the BootParam the rest of the screen uses and caches directions, enemyData and
    /// partyData from it. With a null param it builds one locally: a win with 12 straight wins,
    /// navi 11, a COLO5_CLEAR result, a class change from F1 to E5 with a 1000 gran bonus, a user
    /// rank rise from 10 to a random 11..19, five characters with random exp, and one navi action
    /// chosen by win. On that path directions stays empty and partyData null, so replay and the
    /// party icons do nothing.
    /// </summary>
    public ColosseumResult.BootParam Init(ColosseumResult.BootParam param)
    {
        ColosseumResult.BootParam bootParam = null;
        if( param != null )
        {
            bootParam = param;
            directions = bootParam.directions;
            // Requires at least one direction, because the header enemy is taken from the first
            // battle.
            enemyData = directions[0].enemyInfo;
            partyData = bootParam.party;
        }
        else
        {
            directions = new List<BattleDirection>();
            partyData = null;

            /*
             * ダミーの場合は全クリアの場合とする。
             */
            bootParam = new ColosseumResult.BootParam();
            // Empty dictionary handed to every data constructor below; each field is then set by
            // hand.
            Dictionary<string, object> dict = new Dictionary<string, object>();

            //コロ戦結果情報
            bootParam.win = true;
            bootParam.swins = 12;
            bootParam.navi_id = 11;
            bootParam.resultType = (int)ColosseumResult.ResultType.COLO5_CLEAR;


            //相手の情報
            enemyData = new UserInfo(null);
            enemyData.name = "コロコロころすけ";
            enemyData.rank = "999";
            enemyData.title1 = 100003;
            enemyData.title2 = 0;
            enemyData.guildName = string.Empty;
            enemyData.bpt = "20160523";
            enemyData.leader_data = null;
            enemyData.uid = "1001";
            enemyData.friend = 0;
            enemyData.leader_data = new CharacterIconBase.Data()
            {
                mid = 211000010L,
                rare = (int)CharacterRarity.RRANKS.ID.Ros4,
                attr = (int)CharacterAttribute.ATTRIBUTE.Fire,
                awake = 1
            };

            //タワー進捗
            bootParam.classResultInfo = new ColosseumData.ClassResultInfo(null, dict);
            bootParam.classResultInfo.point_get = 50;
            bootParam.classResultInfo.point_current = 100000;
            bootParam.classResultInfo.point_max = 100;
            bootParam.classResultInfo.info_before = new ColosseumData.ClassInfo(dict);
            bootParam.classResultInfo.info_before.group_id = 101;
            bootParam.classResultInfo.info_before.group_name = "F";
            bootParam.classResultInfo.info_before.class_id = 1015;
            bootParam.classResultInfo.info_before.class_name = "F1";
            bootParam.classResultInfo.info_after = new ColosseumData.ClassInfo(dict);
            bootParam.classResultInfo.info_after.group_id = 102;
            bootParam.classResultInfo.info_after.group_name = "E";
            bootParam.classResultInfo.info_after.class_id = 1021;
            bootParam.classResultInfo.info_after.class_name = "E5";
            bootParam.classResultInfo.info_after.tower_name = "俺様の塔";
            // グラン
            bootParam.classResultInfo.classup_bonus = new BonusData.Item(null, dict);
            bootParam.classResultInfo.classup_bonus.category = BonusData.ITEMCATEGORY.GRAN;
            bootParam.classResultInfo.classup_bonus.type = 0;
            bootParam.classResultInfo.classup_bonus.mid = 0;
            bootParam.classResultInfo.classup_bonus.num = 1000;
            bootParam.classResultInfo.classup_bonus.name = "グラン";

            //ユーザーランク
            bootParam.userResultInfo = new ColosseumData.UserResultInfo(dict);
            bootParam.userResultInfo.money = 12345;
            bootParam.userResultInfo.prev_level = 10;
            // The int overload of Random.Range excludes its upper bound, so prev_exp is 0..999 and
            // next_level is 11..19.
            bootParam.userResultInfo.prev_exp = (int)UnityEngine.Random.Range(0, 1000);
            bootParam.userResultInfo.prev_exp_max = 1000;
            bootParam.userResultInfo.next_level = (int)UnityEngine.Random.Range(11, 20);
            bootParam.userResultInfo.next_exp = (int)UnityEngine.Random.Range(0, 1000);
            bootParam.userResultInfo.next_exp_max = 1000;
            bootParam.userResultInfo.before_qptmax = 100;
            bootParam.userResultInfo.after_qptmax = 200;
            bootParam.userResultInfo.before_friendmax = 300;
            bootParam.userResultInfo.after_friendmax = 400;
            bootParam.userResultInfo.before_charamax = 50;
            bootParam.userResultInfo.after_charamax = 60;

            //コロ戦の人間
            for (int i = 0; i < 5; i++)
            {
                //キャラ経験値
                CharResultInfo info = new CharResultInfo(dict);
                // One entry per exp slot. Levels go from 1 to a random 2..9 against a cap of 10,
                // so every slot shows at least one level-up.
                info.max_level = 10;
                info.prev_level = 1;
                info.prev_exp_max = 1000;
                info.prev_exp = UnityEngine.Random.Range(0, 1000);
                info.next_level = UnityEngine.Random.Range(2, 10);
                info.next_exp_max = 1000;
                info.next_exp = UnityEngine.Random.Range(0, 1000);
                bootParam.charResultList.Add(info);
            }

            // ナビアクション
            bootParam.naviActions = new List<NaviAction>();
            // One action whose voice and animation keys depend on bootParam.win; win is fixed to
            // true above, so only the first branch runs.
            NaviAction action = new NaviAction();
            if (bootParam.win)
            {
                action.voice = "1_702";
                action.anims.Add("002_2");
                action.anims.Add("002");
            }
            else
            {
                action.voice = "1_704";
                action.anims.Add("003_2");
                action.anims.Add("003");
            }
            bootParam.naviActions.Add(action);
        }


        return bootParam;
    }


    /// <summary>
    /// Queues on loader every bundle that OnLoadAssets will read, and keeps loader for later
    /// lookups in SetUnderInfo, OnLoadAssets and StartBattle. Requires bootParam.classResultInfo
    /// with info_before and info_after, and userResultInfo, to be non-null, and requires
    /// enemyData.leader_data whenever enemyData is set. The icon asset helpers are created once and
    /// reused on later calls.
    /// </summary>
    public void AddAssets(AssetBundleLoader loader, ColosseumResult.BootParam bootParam)
    {
        this.loader = loader;

        if (charAsset == null)
        {
            charAsset = new CharacterIconAsset(loader);
        }

        if (itemAsset == null)
        {
            itemAsset = new ItemIconAsset(loader);
        }

        if (bootParam.classResultInfo.classup_bonus != null)
        {
            bonusPopup.AddAssets(loader, bootParam.classResultInfo.classup_bonus);
        }

        // Same key as winOrLose in OnLoadAssets, where the Spine skeleton is loaded from it.
        loader.Add(bootParam.win ? "battle/result/win_2" : "battle/result/lose_2");

        // Class-up reel assets are queued on any class change, win or lose; OnLoadAssets plays the
        // reel only on a win.
        if (bootParam.classResultInfo.info_before.class_id != bootParam.classResultInfo.info_after.class_id)
        {
            classupEffect.AddAssets(loader, bootParam);
        }

        // Rank-up popup data is built only when the level changed. nextExp is what remains to the
        // next rank, e.g. next_exp 400 of next_exp_max 1000 gives 600.
        if (bootParam.userResultInfo.prev_level != bootParam.userResultInfo.next_level)
        {
            // ランクアップデータ
            rankupData = new UserRankup.Data();
            rankupData.prev.level       = bootParam.userResultInfo.prev_level;
            rankupData.prev.questPt     = bootParam.userResultInfo.before_qptmax;
            rankupData.prev.friendMax   = bootParam.userResultInfo.before_friendmax;
            rankupData.prev.charMax     = bootParam.userResultInfo.before_charamax;
            rankupData.aftr.level       = bootParam.userResultInfo.next_level;
            rankupData.aftr.questPt     = bootParam.userResultInfo.after_qptmax;
            rankupData.aftr.friendMax   = bootParam.userResultInfo.after_friendmax;
            rankupData.aftr.charMax     = bootParam.userResultInfo.after_charamax;
            rankupData.nextExp          = bootParam.userResultInfo.next_exp_max - bootParam.userResultInfo.next_exp;

            // ランクアップ
            rankupEffect.AddAssets(loader, rankupData);
        }
        // パーティのキャラクター
        if (partyData != null)
        {
            for (int i = 0; i < partyData.chars.Count; i++)
            {
                ColosseumData.Char temp = partyData.chars[i];

                // Slots with mid 0 load no icon.
                if (temp.mid != 0)
                {
                    // マスターIDでロード
                    charAsset.AddLoadMasterId(temp.mid);
                }
            }
        }

        // 敵キャラ
        if (enemyData != null && enemyData.leader_data.mid != 0)
        {
            charAsset.AddLoadMasterId(enemyData.leader_data.mid);
        }

        // ナビキャラ
        naviChar.AddAssets(loader, bootParam.navi_id, bootParam.naviActions);

        // Cleared first, so a non-SHINOU run, or a SHINOU run without groupAction, carries no
        // event class-up over from an earlier call.
        groupAction = null;
        backgroundID = Colosseum.defaultBackgroundID;
        if (Colosseum.bootParam.mode == ColosseumData.MODE.SHINOU)
        {
            loader.Add(shinouStart.spineName);
            backgroundID = Colosseum.shinouBackgroundID;
            loader.Add("colosseum/shinou/rank");
            groupAction = bootParam.groupAction;
            if (groupAction != null)
            {
                groupAction.evgname = bootParam.evgname;
                shinouClassupEffect.AddAssets(loader, groupAction);
            }
        }
        // A positive backgroundId overrides both the default and the SHINOU background; with
        // backgroundId 0 in SHINOU mode, Colosseum.shinouBackgroundID is kept.
        if (bootParam.backgroundId > 0)
        {
            backgroundID = bootParam.backgroundId;
        }
        loader.Add("common_bg/common_bg_" + backgroundID);
    }

    /// <summary>
    /// Runs after the loader has fetched what AddAssets queued. It fills every widget from
    /// bootParam, picks the win or lose navi pose, hint and Spine effect, resets the gold, rank and
    /// character bars to their start values, disables the four buttons and schedules StartAnimation
    /// 0.2 s later.
    /// </summary>
    public void OnLoadAssets(AssetBundleLoader loader, ColosseumResult.BootParam bootParam)
    {
        bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_" + backgroundID, "bg.png") as Texture2D;
        continueLabel.text = Localization.Get("CLSM_RANDOM_MATCH");

        noTrainingTips = bootParam.noTrainingTips;

        skipWait = false;

        // One CharExp per charResultList entry in list order; entry i is later matched to
        // expItems[i].
        List<CharExp> expList = new List<CharExp>();

        // 相手情報設定
        SetEnemyInfo();

        //各表示項目を設定
        SetUnderInfo(bootParam);

        foreach (ColosseumData.CharResultInfo info in bootParam.charResultList)
        {
            CharExp exp = new CharExp();
            exp.max_level = info.max_level;
            exp.prev_level = info.prev_level;
            exp.get_exp = info.get_exp;
            exp.prev_exp = info.prev_exp;
            exp.prev_exp_max = info.prev_exp_max;
            exp.next_level = info.next_level;
            exp.next_exp = info.next_exp;
            exp.next_exp_max = info.next_exp_max;
            // Overrides the get_exp copied above, so every character shows the same
            // bootParam.cardGetExp.
            exp.get_exp = bootParam.cardGetExp;

            expList.Add(exp);
        }

        // パーティのIcon
        if (partyData != null)
        {
            // Pairs expItems[i] with partyData.chars[i]; slots past the party size keep whatever
            // icon they already had.
            for (int i = 0; i < expItems.Count; i++)
            {
                if (i < partyData.chars.Count)
                {
                    ColosseumExpItem info = expItems[i];
                    info.icon.Init(partyData.chars[i], charAsset, null);
                    // Only characters with a cid get a tap-to-detail icon. Its collider stays off
                    // until OnAnimationFinished turns it on for icons that have a charaID.
                    if (!string.IsNullOrEmpty(partyData.chars[i].cid)) // スキンじゃなかったら
                    {
                        info.icon.detail = CharacterIconBase.DETAIL.TAP;
                        info.icon.userID = "0";
                        info.icon.charaID = partyData.chars[i].cid;
                        info.icon.enbableCollider = false;
                    }
                }
            }
        }

        animator.SetBool("shinou", false);
        shinouMode = (Colosseum.bootParam.mode == ColosseumData.MODE.SHINOU);
        if (shinouMode)
        {
            nomalPanel.SetActive(false);
            shinouPanel.SetActive(true);
            // The SHINOU layout places the character panel at y -110, against -215 in normal mode.
            charaPanel.transform.localPosition = new Vector3(0, -110, 0);
            // "#,0" adds group separators, so 12345 gives "12,345EP"; a rank of 0 or less shows
            // "--".
            shinouUIInfo.getpoint.text = bootParam.evpoint.ToString("#,0") + "EP";
            shinouUIInfo.totalpoint.text = bootParam.evtotalpoint.ToString("#,0");
            shinouUIInfo.rank.text = bootParam.evrank <= 0 ? "--" : bootParam.evrank.ToString();
            doneButton.gameObject.SetActive(true);
            // In SHINOU mode Continue is hidden for ENTRYTYPE.SELECT entries; normal mode always
            // shows both buttons.
            continueButton.gameObject.SetActive(bootParam.type != ColosseumData.ENTRYTYPE.SELECT );
        }
        else
        {
            nomalPanel.SetActive(true);
            shinouPanel.SetActive(false);
            charaPanel.transform.localPosition = new Vector3(0, -215, 0);

            doneButton.gameObject.SetActive(true);
            continueButton.gameObject.SetActive(true);
        }
        // Lays the grid out again after buttons were shown or hidden, so the visible ones close
        // up.
        buttonGrid.Reposition();
        // ヒントなし
        hintInfo.type = HINTTYPE.NONE;

        string winOrLose;
        if (bootParam.win)
        {
            naviChar.LoadAssets(loader, "001");
            animator.SetBool("result", true);
            winOrLose = "battle/result/win_2";
            // {0:00} pads resultType to two digits, e.g. 5 gives "win05".
            effectAnimName = string.Format("win{0:00}",bootParam.resultType);
        }
        else
        {
            naviChar.LoadAssets(loader, "003");
            animator.SetBool("result", false);
            winOrLose = "battle/result/lose_2";
            effectAnimName = "lose01";
            if ((Colosseum.bootParam.mode != ColosseumData.MODE.SHINOU) && bootParam.help_flg )
            {
                // A hint is drawn only on a normal-mode loss with help_flg. The int Range excludes
                // END, so START, COMP and AWAKE each come up with equal odds.
                hintInfo.type = (HINTTYPE)Random.Range((int)HINTTYPE.START, (int)HINTTYPE.END);
            }
        }

        // 初期化
        animator.SetBool("class", false);

        // 勝った時にだけクラスチェック && クラス違うかどうか
        if (bootParam.win && bootParam.classResultInfo.info_before.class_id != bootParam.classResultInfo.info_after.class_id)
        {
            classupEffect.OnLoadAssets(loader, bootParam);
            isClassup = true;
        }

        if (rankupData != null)
        {
            rankupEffect.OnLoadAssets(loader, rankupData);
        }

        // クラスアップボーナス
        if (bootParam.classResultInfo.classup_bonus != null)
        {
            bonusPopup.OnLoadAssets(loader, bootParam.classResultInfo.classup_bonus);
        }

        // ゴールドとランク
        {
            // Copies the user result into rewardInfo as the starting point for
            // StartRankExpProgress; the rank label starts at prev_level and is moved on by the
            // stepping.
            int getMoney = bootParam.userResultInfo.money;

            // ランクの設定
            int prev_level = bootParam.userResultInfo.prev_level;
            // 経験値の設定
            long prev_exp = bootParam.userResultInfo.prev_exp;
            // 経験値最大値の設定
            long prev_exp_max = bootParam.userResultInfo.prev_exp_max;


            // ランクアップ時演出ようデータ
            int next_level = bootParam.userResultInfo.next_level;
            long next_exp = bootParam.userResultInfo.next_exp;
            long next_exp_max = bootParam.userResultInfo.next_exp_max;

            // QP最大値
            int beforePt = bootParam.userResultInfo.before_qptmax;
            int afterPt = bootParam.userResultInfo.after_qptmax;

            // フレンド最大値
            int friend_max = bootParam.userResultInfo.before_friendmax;
            int after_friendmax = bootParam.userResultInfo.after_friendmax;

            // 所持出来るキャラの数
            int chara_max = bootParam.userResultInfo.before_charamax;
            int after_charamax = bootParam.userResultInfo.after_charamax;

            // データの格納
            rewardInfo.rank.text = prev_level.ToString();
            rewardInfo.getMoney = getMoney;

            rewardInfo.treasureDrawText = bootParam.treasureDrawText;

            rewardInfo.cur_level = prev_level;
            rewardInfo.prev_level = prev_level;
            rewardInfo.prev_exp = prev_exp;
            rewardInfo.prev_exp_max = prev_exp_max;
            rewardInfo.next_level = next_level;
            rewardInfo.next_exp = next_exp;
            rewardInfo.next_exp_max = next_exp_max;

            // リセット
            rewardInfo.money.value = 0;
            // Starting fill, e.g. prev_exp 250 of 1000 gives 0.25.
            rewardInfo.slider.value = Mathf.Clamp01((float)prev_exp / (float)prev_exp_max);
            rewardInfo.fin = false;
            rewardInfo.popup = false;
        }

        // 隠す
        rewardInfo.rankexp.gameObject.SetActive(false);

        animator.SetBool("glan", true);

        {

            bool b = false;
            // In SHINOU mode every exp item's information block is hidden. In normal mode item i
            // takes expList[i], and slots beyond expList are left as they were.
            for (int i = 0; i < expItems.Count; i++)
            {
                ColosseumExpItem info = expItems[i];
                if (shinouMode)
                {
                    info.infomation.SetActive(false);
                }
                else if (i < expList.Count)
                {
                    CharExp bottleInfo = expList[i];

                    info.level_max = bottleInfo.max_level;
                    info.cur_level = bottleInfo.prev_level;
                    info.prev_level = bottleInfo.prev_level;
                    info.get_exp = bottleInfo.get_exp;
                    info.prev_exp = bottleInfo.prev_exp;
                    info.prev_exp_max = bottleInfo.prev_exp_max;
                    info.next_level = bottleInfo.next_level;
                    info.next_exp = bottleInfo.next_exp;
                    info.next_exp_max = bottleInfo.next_exp_max;
                    info.fin = false;
                    info.popup = false;
                    info.expLabel.gameObject.SetActive(false);

                    // A zero prev_exp_max gives an empty bar instead of dividing by zero.
                    info.slider.value = bottleInfo.prev_exp_max == 0 ? 0 : Mathf.Clamp01((float)bottleInfo.prev_exp / (float)bottleInfo.prev_exp_max);

                    info.levelLabel.text = GetLevelString(info.cur_level, info.level_max);
                    info.getExpLabel.text = string.Empty;
                    // Records whether the level or exp moved at all; CheckFinished and
                    // SkipExpProgress write the "+N" gain label only when this is set.
                    info.chgexp = bottleInfo.prev_level != bottleInfo.next_level || bottleInfo.prev_exp != bottleInfo.next_exp;
                    if (!b)
                    {
                        b = info.chgexp;
                    }
                }
            }
        }
        // The guild score line shows only for a positive score, e.g. 30 gives "+30".
        if (bootParam.guild_score > 0)
        {
            guildScore.text = "+" + bootParam.guild_score.ToString();
            guildScoreObj.SetActive(true);
        }
        else
        {
            guildScoreObj.SetActive(false);
        }
        // The streak panel needs at least two straight wins.
        if (bootParam.swins > 1)
        {
            winInfoPanel.gameObject.SetActive(true);
            winInfoLabel.text = Localization.Format("BTL_HOT_STRAIGH_FORMAT", bootParam.swins);
        }
        else
        {
            winInfoPanel.gameObject.SetActive(false);
        }

        // 無効
        hintInfo.tween.gameObject.SetActive(false);

        // 経験値へ
        animator.SetBool("exp", true);

        // エフェクトを設定( 色々計算してたら遅延起こるのでここでやってます。 )
        {
            // The skeleton comes from the same win_2 or lose_2 bundle queued in AddAssets, and its
            // looping animation starts right away.
            SpineUtility.SpineAssetDirect skeleton = new SpineUtility.SpineAssetDirect(winOrLose, "skeleton");
            var skeletonData = SpineUtility.Load(skeleton, loader);
            spineEffect.Create(skeletonData);
            spineEffect.SetAnimation(effectAnimName + "_loop", true);
            if (groupAction != null)
            {
                shinouClassupEffect.OnLoadAssets(loader, groupAction);
            }
        }

        doneButton.isEnabled = false;
        continueButton.isEnabled = false;
        replayButton.isEnabled = false;
        hintButton.isEnabled = false;

        // Invoke looks the method up by name, so StartAnimation must keep this exact name.
        Invoke("StartAnimation", 0.2f);
    }
    /// <summary>
    /// First link of the chain: with isClassup it plays the class-up reel with idle and finish
    /// callbacks, otherwise it goes straight to OnFinishedClassup so the rest runs the same way.
    /// </summary>
    private void StartAnimation()
    {
        // リール回転演出開始
        if (isClassup)
        {
            classupEffect.onFinished = OnFinishedClassup;
            classupEffect.onIdle = OnIdleClassup;
            classupEffect.Play();
        }
        else
        {
            OnFinishedClassup();
        }

    }
    /// <summary>
    /// Fills the opponent header from enemyData through the shared character icon asset, which is
    /// why AddAssets queues the enemy leader's icon.
    /// </summary>
    void SetEnemyInfo()
    {
        enemyInfo.Init(charAsset, enemyData);
    }

    /// <summary>
    /// Maps a ResultType value to its localized heading. WIN, COLO1 and COLO5 have their own keys;
    /// any other value, including other clear types, gets the lose text.
    /// </summary>
    string GetResultString(int result)
    {
        switch (result)
        {
            case (int)ColosseumResult.ResultType.WIN:   return Localization.Get("CLSM_RESULT_WIN");
            case (int)ColosseumResult.ResultType.COLO1: return Localization.Get("CLSM_RESULT_DEFAULT_WIN1");
            case (int)ColosseumResult.ResultType.COLO5: return Localization.Get("CLSM_RESULT_DEFAULT_WIN2");
            default:                                    return Localization.Get("CLSM_RESULT_LOSE");
        }
    }

    /// <summary>
    /// Fills the footer for the current mode. In SHINOU mode it shows the event text and, when
    /// evgname is set, the class image read from the rank bundle queued in AddAssets, sized
    /// pixel-perfect and then scaled to 40 percent; a missing texture leaves the image untouched.
    /// Otherwise it shows the tower for info_after: the group sprites, one floor sprite and the
    /// point labels.
    /// </summary>
    void SetUnderInfo(ColosseumResult.BootParam bootParam)
    {
        if (Colosseum.bootParam.mode == ColosseumData.MODE.SHINOU)
        {
            underInfo.towerInfo.SetActive(false);
            underInfo.eventInfo.SetActive(true);
            underInfo.eventResult.spacingY = 20;
            underInfo.eventResult.fontSize = bootParam.detailFontSize;
            underInfo.eventResult.text = bootParam.evpointDetail;
            if (!string.IsNullOrEmpty(bootParam.evgname))
            {
                underInfo.eventClassName.mainTexture = loader.LoadObject("colosseum/shinou/rank", bootParam.evgname + ".png") as Texture2D;
                if (underInfo.eventClassName.mainTexture != null)
                {
                    underInfo.eventClassName.MakePixelPerfect();
                    underInfo.eventClassName.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
                }
            }

        }
        else
        {
            underInfo.towerInfo.SetActive(true);
            underInfo.eventInfo.SetActive(false);
            string groupName = bootParam.classResultInfo.info_after.group_name;

            underInfo.groupClassName.text = string.Format("{0} {1}", Localization.Format("CMN_GROUP_NO_FORMAT", groupName), bootParam.classResultInfo.info_after.class_name);

            underInfo.towerNamePlate.spriteName = ColosseumData.TowerNamePlate.SpriteName(groupName);
            underInfo.classNamePlate.spriteName = string.Format("rank_{0}",groupName);
            underInfo.towerSprite.spriteName    = string.Format("colosseum_{0}_00",groupName);

            // Class ids cycle over five floors. class_id 1021 gives 1020 % 5 = 0, so index 0 with
            // sprite "E_01"; class_id 1015 gives 4, so "F_05".
            int floor = (bootParam.classResultInfo.info_after.class_id - 1) % 5;

            // Only the floor at that index is shown and renamed; every other floor sprite is
            // hidden.
            for (int i = 0; i < underInfo.towerFloor.Count; ++i)
            {
                if (i == floor)
                {
                    underInfo.towerFloor[i].spriteName = string.Format("{0}_{1:00}", groupName, floor + 1);
                    underInfo.towerFloor[i].gameObject.SetActive(true);
                }
                else
                {
                    underInfo.towerFloor[i].gameObject.SetActive(false);
                }
            }

            // For example, 100000 gives "100,000pt".
            underInfo.currentPoint.text         = string.Format("{0:#,0}pt", bootParam.classResultInfo.point_current);
            underInfo.nextPoint.text            = string.Format("{0}", bootParam.classResultInfo.point_max);
        }
    }

    /// <summary>
    /// Called by the class-up reel when it pauses. If the bonus popup is ready, it is shown and
    /// resumes the reel through OnBonusPopupFinished; otherwise the reel continues at once.
    /// </summary>
    void OnIdleClassup()
    {
        if (bonusPopup.isReady)
        {
            bonusPopup.onFinished = OnBonusPopupFinished;
            bonusPopup.Show();
        }
        else
        {
            classupEffect.Continue();
        }
    }

    public void OnBonusPopupFinished()
    {
        classupEffect.Continue();
    }

    /// <summary>
    /// Hides the class-up reel, also on the path where it never played. Then it runs the SHINOU
    /// class-up when AddAssets stored a groupAction; both routes end in OnFinishedShinouClassup.
    /// </summary>
    void OnFinishedClassup()
    {
        classupEffect.Hide();
        if (groupAction != null)
        {
            shinouClassupEffect.onFinished = OnFinishedShinouClassup;
            shinouClassupEffect.Play( groupAction );
        }
        else
        {
            OnFinishedShinouClassup();
        }
    }
    /// <summary>
    /// Last effect step: marks effectComplete and turns the Animator on, so the timeline and its
    /// handlers below can run.
    /// </summary>
    void OnFinishedShinouClassup()
    {
        shinouClassupEffect.Hide();

        effectComplete = true;
        animator.enabled = true;

    }

    /// <summary>
    /// Starts the navi popup and at the same time re-enables taps and shows the tap prompt, without
    /// waiting for the popup to end.
    /// </summary>
    public void OnCharaPopup()
    {
        naviChar.PlayPopup(OnFinishedPopup);
        OnFinishedAction();
    }


    /// <summary>
    /// When the popup ends while the tap prompt is still up, the navi goes on to its action; if the
    /// player has already tapped, nothing more plays.
    /// </summary>
    void OnFinishedPopup()
    {
        if (tapNext.gameObject.activeSelf)
        {
            naviChar.PlayAction(null);
        }
    }

    /// <summary>
    /// While set, OnClick returns at once and OnTapWait does not show the prompt; OnFinishedAction
    /// clears it.
    /// </summary>
    bool disableTap;

    void OnFinishedAction()
    {
        disableTap = false;

        tapNext.gameObject.SetActive(true);
    }

    /// <summary>
    /// Pause point: unless skipWait is set, stops the Animator and shows the tap prompt. A pending
    /// skipWait is consumed by this one call instead.
    /// </summary>
    public void OnTapWait()
    {
        if (skipWait)
        {
            skipWait = false;
        }
        else
        {
            animator.speed = 0;

            if (!disableTap)
            {
                tapNext.gameObject.SetActive(true);
            }

        }
    }

    /// <summary>
    /// One tap does one thing, in this order: finish the gold/rank stage, else finish the exp
    /// stage, else, if the tap prompt is visible, stop the voice, resume the Animator and hide the
    /// prompt. A tap while no stage runs and no prompt shows is ignored.
    /// </summary>
    void OnClick()
    {
        if (disableTap)
        {
            return;
        }

        if (granAnimation) // ランク、フレンド、所持出来るキャラ枠数
        {
            SkipGranProgress();
            granAnimation = false;
        }
        else if (expAnimation) // キャラクター経験値
        {
            SkipExpProgress();
            expAnimation = false;
        }
        else if (tapNext.gameObject.activeSelf)
        {
            MonoSingleton<SoundManager>.instance.StopVoice();
            animator.speed = 1;
            tapNext.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A tap on the UI mask is handled like any other tap.
    /// </summary>
    public void OnTapUIMask()
    {
        OnClick();
    }

    /// <summary>
    /// Spawns a "Lv UP!!" label under parent at its local origin and unit scale, with no delay; the
    /// size is 24 for the rank bar and 20 for character bars.
    /// </summary>
    void CreatePopupLabel(Transform parent, int size = 24)
    {
        GameObject obj = Instantiate(itemPrefab) as GameObject;
        obj.transform.parent = parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        PopupLabel popup = obj.GetComponent<PopupLabel>();
        popup.delay = 0;
        popup.label.text = "Lv UP!!";
        popup.label.fontSize = size;
        popup.gameObject.SetActive(true);
    }

    /// <summary>
    /// Starts the gold/rank stage: pauses the Animator and sets granAnimation so a tap can skip it.
    /// Gold counts from 0 to getMoney over 1 s; with no gold the code moves straight on through
    /// OnMoneyProgressFinished to the rank bar.
    /// </summary>
    public void OnGlanProgressStart()
    {
        animator.speed = 0;

        granAnimation = true;

        // ゴールド演出
        if (0 < rewardInfo.getMoney)
        {
            float dulation = 1.0f;
            rewardInfo.money.from = 0;
            rewardInfo.money.to = rewardInfo.getMoney;
            rewardInfo.money.duration = dulation;
            rewardInfo.money.ResetToBeginning();
            rewardInfo.money.PlayForward();
        }
        else
        {
            OnMoneyProgressFinished();
        }
    }

    /// <summary>
    /// Moves the rank bar on by one segment per call and returns true while a tween was started,
    /// false once nothing is left. For a rise from 10 to 12 with 250/1000 before and 400/1000
    /// after, successive calls play 0.25 to 1 in 0.8 s (cur 11), then a popup and 0 to 1 in 1 s
    /// (cur 12), then a popup and 0 to 0.4 in 0.52 s with fin set, and then return false. Durations
    /// are 0.2 + 0.8 × distance.
    /// </summary>
    bool StartRankExpProgress()
    {
        if (rewardInfo.fin)
        {
            return false;
        }
        // The popup for the level crossed by the previous segment is spawned now, after that
        // segment has ended.
        if (rewardInfo.popup)
        {
            CreatePopupLabel(rewardInfo.container.transform, 24);
            rewardInfo.popup = false;
        }
        // Starting from equal values means any branch that sets nothing ends the progress through
        // the from == to check below.
        rewardInfo.slider.from = 0f;
        rewardInfo.slider.to = 0f;
        // 次のランクに行く
        if (rewardInfo.prev_level < rewardInfo.next_level)
        {
            // 現在のランク
            if (rewardInfo.cur_level == rewardInfo.prev_level)
            {
                // ランクの表示を更新
                rewardInfo.cur_level++;
                rewardInfo.popup = true;
                rewardInfo.slider.from = Mathf.Clamp01((float)rewardInfo.prev_exp / (float)rewardInfo.prev_exp_max);
                rewardInfo.slider.to = 1f;
                rewardInfo.slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(rewardInfo.slider.to - rewardInfo.slider.from));
            }
            else if (rewardInfo.cur_level < rewardInfo.next_level)
            {
                rewardInfo.cur_level++;
                rewardInfo.popup = true;
                rewardInfo.slider.from = 0;
                rewardInfo.slider.to = 1f;
                rewardInfo.slider.duration = 1f;
            }
            // 次のレベルで終わる
            else
            {
                // If next_exp_max is 0 or next_exp is already at the cap, no last segment plays
                // and fin stays false; the call still returns false because from equals to.
                if (rewardInfo.next_exp_max > 0 && rewardInfo.next_exp < rewardInfo.next_exp_max)
                {
                    rewardInfo.fin = true;
                    rewardInfo.slider.from = 0;
                    rewardInfo.slider.to = Mathf.Clamp01((float)rewardInfo.next_exp / (float)rewardInfo.next_exp_max);
                    rewardInfo.slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(rewardInfo.slider.to - rewardInfo.slider.from));
                }
            }
        }
        // 同じランク
        else
        {
            // Same rank: one segment from the old fill to the new, e.g. 100/1000 to 300/1000 gives
            // 0.1 to 0.3 in 0.36 s.
            if (rewardInfo.next_exp_max > 0 && rewardInfo.next_exp < rewardInfo.next_exp_max)
            {
                rewardInfo.fin = true;
                rewardInfo.slider.from = Mathf.Clamp01((float)rewardInfo.prev_exp / (float)rewardInfo.prev_exp_max);
                rewardInfo.slider.to = Mathf.Clamp01((float)rewardInfo.next_exp / (float)rewardInfo.next_exp_max);
                rewardInfo.slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(rewardInfo.slider.to - rewardInfo.slider.from));
            }
        }

        if (rewardInfo.slider.from != rewardInfo.slider.to)
        {
            rewardInfo.slider.ResetToBeginning();
            rewardInfo.slider.PlayForward();
            return true;
        }
        else
        {
            // No movement: the bar is snapped and the call reports that nothing is playing.
            rewardInfo.slider.value = rewardInfo.slider.from;
        }
        return false;
    }

    /// <summary>
    /// Continues from the gold count straight to the rank bar step.
    /// </summary>
    public void OnMoneyProgressFinished()
    {
        OnRnakExpProgressFinished();
    }

    /// <summary>
    /// Tap skip for the gold/rank stage. It jumps both tweens to their end values and stops them,
    /// shows the final rank and the remaining exp, goes on to the rank-up popup at once instead of
    /// after the 0.5 s delay, and hides the UI mask.
    /// </summary>
    void SkipGranProgress()
    {
        //
        // ゴールド情報
        //
        // 獲得枚数
        rewardInfo.money.value = rewardInfo.getMoney;
        // プログレスバー終了
        rewardInfo.money.enabled = false;

        //
        // ランク情報
        //
        // 経験値():表示
        rewardInfo.slider.value = Mathf.Clamp01((float)rewardInfo.next_exp / (float)rewardInfo.next_exp_max);
        // プログレスバー終了
        rewardInfo.slider.enabled = false;

        // 遷移後のランク
        rewardInfo.rank.text = rewardInfo.next_level.ToString();
        // 再度行く経験値表示
        rewardInfo.rankexp.gameObject.SetActive(true);
        // Exp still needed for the next rank, clamped at 0: a max of 1000 with 400 held gives
        // "600".
        rewardInfo.rankexp.text = ((long)Mathf.Clamp((float)(rewardInfo.next_exp_max - rewardInfo.next_exp), 0, int.MaxValue)).ToString();

        // 次のプログレスインターバル
        OnGlanProgressEnd();
        uiMask.SetActive(false);
    }

    // リアルタイムバトル対応
    public void OnRnakExpProgressFinished()
    {
        // Runs after the gold count and after each rank bar segment. SHINOU mode skips the rank
        // bar; otherwise the code shows cur_level and starts the next segment, and only when none
        // is left does it show the remaining exp, clear granAnimation and schedule
        // OnGlanProgressEnd 0.5 s later.
        if (shinouMode)
        {
            granAnimation = false;
            Invoke("OnGlanProgressEnd", 0.5f);
        }
        else
        {
            rewardInfo.rank.text = rewardInfo.cur_level.ToString();
            // まだ回していかなければならなければ実行
            if (!StartRankExpProgress())
            {
                // 覚醒、最大値表示終了
                rewardInfo.rankexp.gameObject.SetActive(true);
                rewardInfo.rankexp.text = ((long)Mathf.Clamp((float)(rewardInfo.next_exp_max - rewardInfo.next_exp), 0, int.MaxValue)).ToString();

                //親に知らせる
                granAnimation = false;
                // 次のプログレスインターバル
                Invoke("OnGlanProgressEnd", 0.5f);

            }
        }
    }

    /// <summary>
    /// Plays the rank-up popup only when the level rose, otherwise goes straight on; either way
    /// OnRankupPopupFinished resumes the Animator. Invoke also reaches this method by name, so the
    /// name must stay as it is.
    /// </summary>
    void OnGlanProgressEnd()
    {
        // ランクアップの時.
        if (rewardInfo.next_level > rewardInfo.prev_level)
        {
            rankupEffect.onFinished = OnRankupPopupFinished;
            rankupEffect.Play();
        }
        else
        {
            OnRankupPopupFinished();
        }
    }

    /// <summary>
    /// Resumes the Animator after the gold/rank stage and starts the treasure fade when there is
    /// treasure text.
    /// </summary>
    public void OnRankupPopupFinished()
    {
        animator.speed = 1;
        OnFinishedGranTweenAlpha();
    }

    /// <summary>
    /// Same segment stepping as StartRankExpProgress, applied to one character item with a smaller
    /// popup label: each call plays the next segment and returns true, or returns false once fin is
    /// set or nothing moves.
    /// </summary>
    bool StartCharaExpProgress(ColosseumExpItem item)
    {
        if (item.fin)
        {
            return false;
        }

        if (item.popup)
        {
            CreatePopupLabel(item.container.transform, 20);
            item.popup = false;
        }



        item.slider.from = 0f;
        item.slider.to = 0f;
        // 次のランクに行く
        if (item.prev_level < item.next_level)
        {
            // 現在のランク
            if (item.cur_level == item.prev_level)
            {
                // ランクの表示を更新
                item.cur_level++;
                item.popup = true;
                item.slider.from = Mathf.Clamp01((float)item.prev_exp / (float)item.prev_exp_max);
                item.slider.to = 1f;
                item.slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(item.slider.to - item.slider.from));

            }
            else if (item.cur_level < item.next_level)
            {
                item.cur_level++;
                item.popup = true;
                item.slider.from = 0;
                item.slider.to = 1;
                item.slider.duration = 1;
            }
            else
            {
                // 次のレベルで終わる
                if (item.next_exp_max > 0 && item.next_exp < item.next_exp_max)
                {
                    item.fin = true;
                    item.slider.from = 0;
                    item.slider.to = Mathf.Clamp01((float)item.next_exp / (float)item.next_exp_max);
                    item.slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(item.slider.to - item.slider.from));
                }
            }
        }
        // 同じランク
        else
        {
            if (item.next_exp_max > 0 && item.next_exp < item.next_exp_max)
            {
                item.fin = true;
                item.slider.from = Mathf.Clamp01((float)item.prev_exp / (float)item.prev_exp_max);
                item.slider.to = Mathf.Clamp01((float)item.next_exp / (float)item.next_exp_max);
                item.slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(item.slider.to - item.slider.from));
            }
        }

        if (item.slider.from != item.slider.to)
        {
            item.slider.ResetToBeginning();
            item.slider.PlayForward();
            return true;
        }
        else
        {
            item.slider.value = item.slider.from;
        }
        return false;
    }

    /// <summary>
    /// Formats the level label as "Lv." followed by cur, e.g. 7 gives "Lv.7".
    /// </summary>
    string GetLevelString(int cur, int max)
    {
        return string.Format("Lv.{0}", cur);
    }

    /// <summary>
    /// Refreshes the level label and tries the item's next segment. When none is left, it shows the
    /// "+N" gain (only if chgexp is set and N is positive), shows the exp still needed unless
    /// next_level has reached level_max, and counts the item in finCount.
    /// </summary>
    void CheckFinished(ColosseumExpItem item)
    {
        item.levelLabel.text = GetLevelString(item.cur_level, item.level_max);
        if (!StartCharaExpProgress(item))
        {
            if (item.chgexp)
            {
                item.getExpLabel.text = item.get_exp <= 0 ? string.Empty : string.Format("+{0}", item.get_exp);

            }
            if (item.next_level < item.level_max)
            {
                item.expLabel.gameObject.SetActive(true);
                item.expLabel.text = Mathf.Clamp((float)(item.next_exp_max - item.next_exp), 0, int.MaxValue).ToString();
            }
            ++finCount;
        }
    }

    /// <summary>
    /// Tap skip for the exp stage. It puts every item at next_level with its final fill and labels,
    /// stops the bar tweens, shows hints and resumes the Animator; finCount is left as it is.
    /// </summary>
    void SkipExpProgress()
    {
        for (int i = 0; i < expItems.Count; i++)
        {
            ColosseumExpItem info = expItems[i];

            /** レベルの表示 */
            info.levelLabel.text = GetLevelString(info.next_level, info.level_max);

            /** Exp */
            if (info.chgexp)
            {
                info.getExpLabel.text = info.get_exp <= 0 ? string.Empty : string.Format("+{0}", info.get_exp);
            }
            /** 経験値():表示 */
            info.slider.value = info.next_exp_max == 0 ? 0 : Mathf.Clamp01((float)info.next_exp / (float)info.next_exp_max);
            /** プログレスバー終了 */
            info.slider.enabled = false;
            if (info.next_level < info.level_max)
            {
                info.expLabel.gameObject.SetActive(true);
                info.expLabel.text = Mathf.Clamp((float)(info.next_exp_max - info.next_exp), 0, int.MaxValue).ToString();
            }
        }

        // ヒントの表示
        ShowHints();

        // つぎへ行くようのタップを有効に
        animator.speed = 1;
    }

    /// <summary>
    /// Starts the exp stage: pauses the Animator, resets finCount and starts each item's first
    /// segment. SHINOU mode counts every item as done at once, and if all items are already done
    /// the stage ends here without waiting for tween callbacks.
    /// </summary>
    public void OnExpProgressStart()
    {
        animator.speed = 0;
        expAnimation = true;

        finCount = 0;
        if (shinouMode)
        {
            finCount = expItems.Count;
        }
        else
        {
            foreach (ColosseumExpItem item in expItems)
            {
                CheckFinished(item);
            }
        }
        if (finCount >= expItems.Count)
        {
            // ヒントの表示
            ShowHints();

            // つぎへ行くようのタップを有効に
            expAnimation = false;
            animator.speed = 1;
        }
    }



    // リアルタイムバトル対応
    public void OnExpProgressFinished(ColosseumExpItem item)
    {
        // Continues one item after its bar segment ends; when the last item finishes, hints show
        // and the Animator resumes.
        CheckFinished(item);
        if (finCount >= expItems.Count)
        {
            // ヒントの表示
            ShowHints();

            // つぎへ行くようのタップを有効に
            expAnimation = false;
            animator.speed = 1;
        }
    }

    //
    // ヒント系
    //
    [System.Serializable]
    public class Hint
    {
        /// <summary>
        /// Hint strip: the tween fades it in, the two labels hold the localized hint and button
        /// text, and type is set in OnLoadAssets.
        /// </summary>
        public TweenAlpha tween;
        public UILabel hintText;
        public UILabel btnText;

        [HideInInspector]
        public HINTTYPE type;
    }

    //
    // ヒント系
    //
    void ShowHints()
    {
        // Does nothing for NONE. Otherwise it fills the texts for START, COMP or AWAKE and fades
        // the strip in; if bootParam.noTrainingTips was false, the first call also opens the
        // training Tips scene on top.
        if (hintInfo.type != HINTTYPE.NONE)
        {
            hintInfo.tween.gameObject.SetActive(true);

            // ヒントボタン設定
            switch (hintInfo.type)
            {
                case HINTTYPE.START:
                    hintInfo.hintText.text = Localization.Get("CLSM_RESULT_HINT_GACHA");
                    hintInfo.btnText.text = Localization.Get("CLSM_RESULT_HINT_GACHA_BUTTON");
                    break;
                case HINTTYPE.COMP:
                    hintInfo.hintText.text = Localization.Get("CLSM_RESULT_HINT_COMP");
                    hintInfo.btnText.text = Localization.Get("CLSM_RESULT_HINT_COMP_BUTTON");
                    break;
                case HINTTYPE.AWAKE:
                    hintInfo.hintText.text = Localization.Get("CLSM_RESULT_HINT_AWAKE");
                    hintInfo.btnText.text = Localization.Get("CLSM_RESULT_HINT_AWAKE_BUTTON");
                    break;
                default:
                    break;
            }
            hintInfo.tween.ResetToBeginning();
            hintInfo.tween.PlayForward();
            if (!noTrainingTips)
            {
                noTrainingTips = true;
                OpenTrainingTips();
            }
        }

    }
    /// <summary>
    /// Copied from bootParam and set to true once the Tips scene has opened, so the scene opens at
    /// most once per screen.
    /// </summary>
    bool noTrainingTips;
    public void OpenTrainingTips()
    {
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.TRAINING));
    }

    /// <summary>
    /// Routes the hint button: START goes to the Gacha scene, and COMP and AWAKE go to the Party
    /// scene in character composition with awakening off or on; NONE does nothing.
    /// </summary>
    public void OnPressHintButton()
    {
        switch (hintInfo.type)
        {
            case HINTTYPE.START:
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Gacha);
                break;
            case HINTTYPE.COMP:
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Party, new Party.StartupInfo(
                    new Composition.Param(string.Empty, Composition.MODE.CHARACTER, Composition.AWAKE.OFF)));
                break;
            case HINTTYPE.AWAKE:
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Party,new Party.StartupInfo(
                    new Composition.Param(string.Empty, Composition.MODE.CHARACTER, Composition.AWAKE.ON)));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows the tap mask; SkipGranProgress and OnAnimationFinished hide it.
    /// </summary>
    public void OnUIMask()
    {
        uiMask.SetActive(true);
    }

    /// <summary>
    /// End of the timeline. It hands over to onFinishedHook when that is set; otherwise it enables
    /// the four buttons, hides the mask and makes the character icons that have a charaID tappable.
    /// </summary>
    public void OnAnimationFinished()
    {
        if (onFinishedHook != null)
        {
            onFinishedHook();
        }
        else
        {
            doneButton.isEnabled = true;
            continueButton.isEnabled = true;
            replayButton.isEnabled = true;
            hintButton.isEnabled = true;
            uiMask.SetActive(false);
            for (int i = 0; i < expItems.Count; i++)
            {
                ColosseumExpItem info = expItems[i];
                if( !string.IsNullOrEmpty( info.icon.charaID ) )
                {
                    info.icon.enbableCollider = true;
                }
            }
        }
    }

    public void HideNavi()
    {
        naviChar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stored by AddAssets; SetUnderInfo, OnLoadAssets and the SHINOU start banner load from it.
    /// </summary>
    AssetBundleLoader loader;

    #region Shinou
    /// <summary>
    /// Set in OnLoadAssets from the static mode; it switches the exp and rank stages to their
    /// skipped forms.
    /// </summary>
    bool shinouMode;
    int battleCount;
    ColosseumResult.Action groupAction;

    /// <summary>
    /// Replays from the first stored battle.
    /// </summary>
    public void OnClickReplay()
    {
        battleCount = 0;
        StartBattle();

    }
    /// <summary>
    /// Does nothing when there are no directions. SHINOU mode shows a numbered start banner
    /// (battleCount + 1, so the first battle is 1) and starts the battle from its callback; other
    /// modes start at once.
    /// </summary>
    void StartBattle()
    {
        if (directions.Count <= 0)
        {
            return;
        }
        if (Colosseum.bootParam.mode == ColosseumData.MODE.SHINOU)
        {
            shinouStart.Show(battleCount + 1, loader, OnBattleStart);
        }
        else
        {
            OnBattleStart();
        }
    }
    void OnBattleStart()
    {
        // A count past the end of the list starts nothing.
        if (battleCount < directions.Count)
        {
            battleLoader.BattleStart(directions[battleCount], 0, 0, false,false,false);
        }
    }
    /// <summary>
    /// Resets the Animator to the start of its Idle state. In SHINOU mode it moves on to the next
    /// battle until every direction has played; other modes stop after one battle.
    /// </summary>
    public void OnBattleFinished()
    {
        animator.Play("Idle", -1, 0);
        if (Colosseum.bootParam.mode == ColosseumData.MODE.SHINOU)
        {
            ++battleCount;
            if (battleCount < directions.Count)
            {
                StartBattle();
            }
        }
    }
    #endregion

    #region Button Handlers
    /// <summary>
    /// Forwards to the owner's callback; an unset callback makes the button do nothing.
    /// </summary>
    public void OnClickDone()
    {
        if (onDone != null)
        {
            onDone();
        }
    }

    public void OnClickContinue()
    {
        if (onContinue != null)
        {
            onContinue();
        }
    }
    #endregion

    /// <summary>
    /// Runs only when there is treasure text. The first time, the treasure tween's object is
    /// activated at alpha 0 so it fades in from invisible; then both fades restart together from
    /// their beginnings.
    /// </summary>
    public void OnFinishedGranTweenAlpha()
    {
        if( string.IsNullOrEmpty( rewardInfo.treasureDrawText ) )
        {
            return;
        }

        if (!rewardInfo.treasureDropTween.gameObject.activeSelf)
        {
            rewardInfo.treasureDropTween.value = 0;
            rewardInfo.treasureDropTween.gameObject.SetActive(true);
        }
        

        rewardInfo.granTween.ResetToBeginning();
        rewardInfo.treasureDropTween.ResetToBeginning();

        rewardInfo.granTween.PlayForward();
        rewardInfo.treasureDropTween.PlayForward();
    }
}
