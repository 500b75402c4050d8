/*
 * Drives one combatant on the battle screen. Assigning Data loads the Spine asset, syncs the awake
 * and death state and lays out the HP bar and status widgets. Battle results then change Data.hp,
 * refresh the aura and status panels, and spawn floating damage, miss and critical prefabs under
 * upperPanel. Character motions and upper effects go through SetAnim, AddAnim or PlayUpperEffect
 * into RegistEvent, which stores per-TrackEntry callbacks that OnSpineEvent and OnSpineComplete
 * look up later. Moves share the charapos tween, and color fades are started by SetColor and
 * advanced in Update.
 */
using UnityEngine;

using System.Collections.Generic;

//====================================================================================
//
// BatteCharacter 
// 
//===================================================================================
public class BattleCharacter : MonoBehaviour
{
    //------------------------------------------------------
    // Inspector
    //------------------------------------------------------
    public CharaStatus charaParams;
    public CharaStatus charaStatus;

    [SerializeField]
    public GameObject	damagePrefab;
    [SerializeField]
    public GameObject	finishDamagePrefab;
    [SerializeField]
    public GameObject	missPrefab;
    [SerializeField]
    public GameObject	criticalPrefab;
    [SerializeField]
    public GameObject	abilityPrefab;

    [SerializeField]
    public BattleHPBar	hpBar;

    [SerializeField]
    public UISprite		charaRare;	
    [SerializeField]
    public UISprite		charaAttr;
    [SerializeField]
    public TweenPosition	charapos;
    [SerializeField]
    public SpineChara	character;
    [SerializeField]
    public TweenScale	charaCont;

    [SerializeField]
    public EffectAnimation	groundEffect;
    [SerializeField]
    public EffectAnimation	auraEffect;
    [SerializeField]
    public EffectAnimation	awakeEffect;
    [SerializeField]
    public EffectAnimation	upperEffect;	
    [SerializeField]
    public EffectAnimation	deadEffect;		
    [SerializeField]
    public EffectAnimation	cursorEffect;
    [SerializeField]
    public EffectAnimation	targetEffect;

    /// <summary>
    /// Parent of every spawned ability, damage, miss and critical prefab. Clear destroys the
    /// BattleDamage and BattleMiss children found here, and SetColor sets its alpha.
    /// </summary>
    [SerializeField]
    public UIPanel		upperPanel;
    [SerializeField]
    public UIPanel		popupPanel;
    [SerializeField]
    public UISprite		shadow;

    /// <summary>
    /// Tints used by OnStart: damageColor flashes at the start of a DAMAGE motion and fades back to
    /// white, and deadColor is faded to during DEAD unless Data.noblack is set.
    /// </summary>
    static public Color	damageColor = new Color32(191,   0,   0, 255);
    static public Color	deadColor   = new Color32(102, 102, 102, 255);

    //----------------------------------------------------------------------
    // Member
    //----------------------------------------------------------------------
    [HideInInspector] 	public bool			is_player = true;
    /// <summary>
    /// Indexed by (int)ANIMTYPE in GetAnimation, so entry 0 must be the character, 1 the under
    /// effect and 2 the upper effect. A shorter list makes GetAnimation return null for the missing
    /// types.
    /// </summary>
    public List<AnimInfo> animations = new List<AnimInfo>();
    /// <summary>
    /// Each object's localScale is multiplied by Data.rate_e on every Data assignment, so the
    /// factor applies on top of the current scale rather than replacing it.
    /// </summary>
    public List<GameObject> scales = new List<GameObject>();
    /// <summary>
    /// Each object is moved to height Data.pos_t when Data is assigned.
    /// </summary>
    public List<GameObject> centers = new List<GameObject>();

    public float	skipDelay = 0.0f;
    /// <summary>
    /// Backing field for is_die; writes go through the property so the aura and awake effects
    /// follow it.
    /// </summary>
    private bool	_is_die = false;

    /// <summary>
    /// Ids of the aura and awake effects that last started successfully; the setters compare
    /// against them so the same effect is not restarted.
    /// </summary>
    private int		_aura_id = 0;
    private int		_awake_id = 0;

    /// <summary>
    /// Start and end colors of the character skeleton fade that Update interpolates between.
    /// </summary>
    private Color	startColor = Color.white;
    private Color	targetColor = Color.white;
    /// <summary>
    /// Latest return of charaParams.SetParam; is_die = false reuses it as the aura id, so it must
    /// be current before a revive.
    /// </summary>
    private int		maxparam = 0;

    /// <summary>
    /// When true, the next SetMotion first snaps charapos back to origin and turns motion blur off.
    /// SetMotion's reset argument sets it and OnCompleteEvent clears it.
    /// </summary>
    private bool    _reset_pos = false; 

    /// <summary>
    /// startTime doubles as the fade's active flag: zero means no fade is pending, and Update then
    /// does nothing.
    /// </summary>
    private float	startTime = 0.0f;
    private float	duration = 0.0f;
    private float	delay = 0.0f;

    /// <summary>
    /// Holds value * 20 from sortingOrder, leaving a block of 20 slots per character for the ORDER
    /// offsets.
    /// </summary>
    private int	baseOrder = 0;

    //------------------------------------------------------
    // クラス定義
    //------------------------------------------------------
    [HideInInspector] public bool			died = false;            //	死亡しているか
    /// <summary>
    /// Set when HP rises above zero while is_die is still true; the Set*Effect methods and
    /// AdjustStatus leave is_die itself unchanged in that case, and Clear resets this flag.
    /// </summary>
    [HideInInspector] public bool						is_revive = false;        //	生き返ったか
    [HideInInspector] public bool				effectfinish = false;       // エフェクト終了
    /// <summary>
    /// Read by IsShowText, ShowText and showMessage to decide between a critical banner, evade or
    /// miss text, or a plain number.
    /// </summary>
    [HideInInspector] public BattleData.ATTACKSTATE		critical;
    [HideInInspector] public int				endflg;             // SPEND用終了フラグ
    [HideInInspector] public bool				is_suspend = false; // アニメーション一時中断
    /// <summary>
    /// Last BattleTarget handed to a Set*Effect method; ShowText and IsShowText read its type and
    /// value.
    /// </summary>
    [HideInInspector] public BattleData.BattleTarget				param = null;       // エフェクトに影響を与えたターゲット
    [HideInInspector] public bool							is_alive;    // 生存フラグ

    [HideInInspector] public List<int>	dmg_se;			// ダメージ時のSE
    [HideInInspector] public int	dmg_se_index = 0;       // SE再生用
    [HideInInspector] public List<int>	tra_se;			// 変身時のSE
    [HideInInspector] public int	tra_se_index = 0;       // SE再生用

    [HideInInspector] public int			dmg_voice;		// ダメージ時のボイス
    [HideInInspector] public int			tra_voice;		// 変身時のボイス

    [HideInInspector] public bool			se_enable;       // SE有効フラグ
    [HideInInspector] public bool			voice_enable;    // ボイス有効フラグ

    [HideInInspector] public bool	transforming = false;   // 変身中フラグ

    /// <summary>
    /// PlayDead reads its battleType and plays sounds through it, so it must be assigned before
    /// PlayDead is called.
    /// </summary>
    [HideInInspector] public BattleAnimation	battle;                 // バトルアニメーション

    //------------------------------------------------------
    // プロパティ
    //------------------------------------------------------
    // コスト位置
    public int pos_c
    {
        // Scales Data.pos_c by the container's x scale and truncates toward zero; e.g. after
        // SetScale(0.5f), a pos_c of 201 gives 100.
        get { return (int)(charaCont.transform.localScale.x * Data.pos_c); }
    }

    // 死亡状態
    public bool is_die
    {
    	get { return _is_die; }
    	// Dying clears both effects by setting their ids to 0. Reviving restores the aura to
    	// maxparam and the awake effect to Data.awake.
    	set 
    	{
    		_is_die = value;
    		if( value )
    		{
    			auraid = 0;
    			awakeid = 0;
    		}
    		else
    		{
    			auraid  = maxparam;
    			awakeid = Data.awake;
    		}
    	}
    }

    // カーソルON/OFF
    public bool is_cursor
    {
    	get { return NGUITools.GetActive(cursorEffect); }
    	set
    	{
            if (value)
            {
                // Starts the cursor only while it is inactive, so setting true twice does not
                // restart its loop. Data.size of 1 or less uses "loop"; larger sizes use "loop2".
                if ( !cursorEffect.gameObject.activeSelf)
                {
                    cursorEffect.PlayCursor(Data.size <= 1 ? "loop" : "loop2", "1");
                }
            }
            else
            {
                // Stops the effect and hides it; the activeSelf check makes repeated false
                // assignments do nothing.
                if (cursorEffect.gameObject.activeSelf)
                {
                    cursorEffect.Stop();
                    cursorEffect.gameObject.SetActive(false);

                }
            }
        }
    }

    // ターゲットカーソルのON/OFF
    public bool is_target
    {
        get { return NGUITools.GetActive(targetEffect); }
        set
        {
            if (value)
            {
                // Same pattern as is_cursor: a play is started only from the inactive state.
                if (!targetEffect.gameObject.activeSelf)
                {
                    targetEffect.PlayTarget("1");
                }
            }
            else
            {
                if (targetEffect.gameObject.activeSelf)
                {
                    targetEffect.Stop();
                    targetEffect.gameObject.SetActive(false);

                }
            }
        }
    }

    // オーラ効果
    public int auraid
    {
        get { return _aura_id; }
        set
        {
            // A nonzero id starts the aura only when it differs from the current one. _aura_id is
            // updated only if PlayAura returns non-null, so a failed play keeps the old id and a
            // later identical request tries again.
            if (value != 0)
            {
                if (_aura_id != value)
                {
                    if (auraEffect.PlayAura("1", value.ToString()) != null)
                    {
                        _aura_id = value;
                    }
                }
            }
            else
            {
                // Zero stops and hides the aura if it is showing, and records 0 in either case.
                if (auraEffect.gameObject.activeSelf)
                {
                    auraEffect.Stop();
                    auraEffect.gameObject.SetActive(false);
                }

                _aura_id = value;
            }
        }
    }

    // 覚醒効果
    public int awakeid
    {
        get { return _awake_id; }
        set
        {
            // Only ids of 4 or more show the awake effect; e.g. Data.awake 3 takes the else branch
            // and hides it. As with auraid, the id is kept only when PlayAwake returns non-null.
            if (value >= 4)
            {
                if (_awake_id != value)
                {
                    if (awakeEffect.PlayAwake("4", value.ToString()) != null)
                    {
                        _awake_id = value;
                    }
                }
            }
            else
            {
                if (awakeEffect.gameObject.activeSelf)
                {
                    awakeEffect.Stop();
                    awakeEffect.gameObject.SetActive(false);
                }

                _awake_id = value;
            }
        }
    }

    // 反転
    public bool FlipX
    {
        set { character.FlipX = value; }
    }

    //	ミックス時間
    public float defaultMix
    {
        get { return character.defaultMix; }
        set { character.defaultMix = value; }
    }

    //	色
    public Color color
    {
        get { return character.color; }
        set { character.color = value; }
    }

    //	倒れモーション
    public bool PlayDead()
    {
        // Only monsters outside the tutorial play a defeat sound: their own defeatSeId when it is
        // nonzero, otherwise the shared ENEMY_DEFEAT.
        if (battle.battleType != BattleConstant.BattleType.TUTORIAL && Data.type == BattleData.CHARTYPE.MONSTER )
        {
            if (Data.defeatSeId != 0)
            {
                battle.PlaySE(Data.defeatSeId);
            }
            else {
                battle.PlaySE(BattleAnimation.SEID.ENEMY_DEFEAT);
            }
        }
        
        if (Data.size > 2)	// 超大型は死亡モーションなし
        {
            return false;
        }

        // Returns whatever deadEffect.PlayDead reports for the motion named by Data.deadmotion as
        // text.
        return deadEffect.PlayDead(Data.deadmotion.ToString());
    }

    //	キャラクターカラーを設定
    public void SetColor(Color charaCol, Color effectCol, float alpha, float t = 0.0f, float d = 0.0f)
    {
        // With t nonzero, the character color is not changed here: the current skeleton color and
        // charaCol are stored, and Update fades between them over t seconds after waiting d
        // seconds. With t zero, the color is applied at once and startTime is zeroed, which
        // cancels any running fade. The aura and awake tints and the panel alpha change
        // immediately in both cases.
        Spine.Skeleton skeleton = character.skeletonAnimation.skeleton;
        if (skeleton != null)
        {
            if (t != 0.0f)
            {
                startTime  = Time.time;
                duration   = t;
                delay      = d;
                // The fade starts from the skeleton's present color, so a fade interrupted midway
                // continues from wherever it had reached.
                startColor = new Color(skeleton.r, skeleton.g, skeleton.b, skeleton.a);
                targetColor = charaCol;
            }
            else
            {
                startTime = 0.0f;
                skeleton.SetColor(charaCol);
            }
        }

        skeleton = auraEffect.skeletonAnimation.skeleton;
        if (skeleton != null)
        {
            skeleton.SetColor(effectCol);
        }

        skeleton = awakeEffect.skeletonAnimation.skeleton;
        if (skeleton != null)
        {
            skeleton.SetColor(effectCol);
        }

        upperPanel.alpha = alpha;
    }

    // ステータス表示
    public void CheckStatusPanel()
    {
        // Status widgets are hidden only for monsters flagged died; players keep theirs after
        // death.
        if (died && Data.type == BattleData.CHARTYPE.MONSTER)
        {
            enableStatus = false;
        }
        else
        {
            enableStatus = true;
        }
    }
    //基礎ステータスなどの表示非表示
    public bool enableStatus
    {
        set
        {
            // Toggles only when hpBar's active state differs, so hpBar's flag stands for all four
            // widgets.
            if (hpBar.gameObject.activeSelf != value)
            {
                hpBar.gameObject.SetActive(value);
                charaParams.gameObject.SetActive(value);
                charaStatus.gameObject.SetActive(value);


                shadow.gameObject.SetActive(value);
            }
        }
    }

    //------------------------------------------------------
    // 描画
    //------------------------------------------------------
    void Update()
    {
        // A nonzero startTime means SetColor has scheduled a fade.
        if (startTime != 0.0f )
        {
            //not using cached value here, to allow end-user/inspector to change skeleton
            //image to another skeleton or set it null 
            Spine.Skeleton skeleton = character.skeletonAnimation.skeleton;
            if (skeleton != null)
            {
                if (duration > 0.0f)
                {
                    // Elapsed time past the delay. E.g. startTime 10, delay 0.4 and duration 0.6
                    // at Time.time 10.7 give diff 0.3 and nowDur 0.5, halfway between the two
                    // colors.
                    float diff = Time.time - startTime - delay;

                    if (diff > 0.0f)
                    {
                        float nowDur = diff / duration;
                        // Clamps to the end color and ends the fade on the frame it completes.
                        if (nowDur >= 1.0f)
                        {
                            nowDur = 1.0f;
                            startTime = 0.0f;
                        }

                        skeleton.r = startColor.r + (targetColor.r - startColor.r) * nowDur;
                        skeleton.g = startColor.g + (targetColor.g - startColor.g) * nowDur;
                        skeleton.b = startColor.b + (targetColor.b - startColor.b) * nowDur;
                        skeleton.a = startColor.a + (targetColor.a - startColor.a) * nowDur;
                    }
                }
                else
                {
                    // A duration of zero or less snaps straight to targetColor.
                    skeleton.SetColor(targetColor);
                    startTime = 0.0f;
                }
            }
            else
            {
                // A missing skeleton cancels the fade instead of retrying on every frame.
                startTime = 0.0f;
            }

        }
    }

    // ＨＰバーの初期化
    public void InitHPBar()
    {
        hpBar.value = 0.0f;
    }

    // ＨＰバーの更新
    public void UpdateHPBar(float duration = -1.0f, float delay = 0.0f)
    {
        // Ratio of Data.hp to Data.mhp; mhp must be nonzero for this to be meaningful.
        float   ratio = (float)(Data.hp) / (float)(Data.mhp);

        // Starts no tween when the bar already shows this ratio.
        if (hpBar.value != ratio)
        {
            if (duration < 0.0f)
            {
                // A negative duration means one derived from the size of the change. E.g. going
                // from 1.0 to 0.5 gives Lerp(0.2, 0.8, 0.5) = 0.5 seconds, and a full drain takes
                // 0.8 seconds.
                duration = Mathf.Lerp(0.2f, 0.8f, Mathf.Abs(hpBar.value - ratio));
            }

            hpBar.SetValue(ratio, duration, delay);
        }
    }

    //	ＨＰバー背景のスプライト名を取得
    private string HPBarSpriteName(int rare)
    {
        // Maps Data.rare to one of five background sprites. E.g. 55 gives sliderbg4, 35 gives
        // sliderbg2, and any unlisted value, such as 0, gives sliderbg1.
        int id = 1;

        switch (rare)
        {
            case 60:
                {
                    id = 5;
                    break;
                }
            case 90:
                {
                    id = 5;
                    break;
                }
            case 55:
                {
                    id = 4;
                    break;
                }
            case 50:
                {
                    id = 3;
                    break;
                }
            case 30:
            case 35:
            case 40:
            case 45:
                {
                    id = 2;
                    break;
                }
            default:
                {
                    id = 1;
                    break;
                }
        }

        return "sliderbg" + id;
    }

    // ソート番号
    public enum ORDER
    {
        /// <summary>
        /// Offsets inside each character's 20-wide block of sorting slots; higher values draw over
        /// lower ones.
        /// </summary>
        CHARA = 1,
        GROUND = 2,
        AURA = 3,
        AWAKE = 4,
        DEAD = 5,
        UPPER = 6,
        STATUS = 7,
        CURSOR = 8,
        TARGET = 9
    }

    public int sortingOrder
    {
        get { return baseOrder; }
        set
        {
            // E.g. setting 3 gives baseOrder 60, the character 61, the ground effect 62 and so on
            // up to the target effect at 69. The getter returns this scaled value, so reading it
            // and writing it back multiplies by 20 again.
            baseOrder = value * 20;

            character.sortingOrder = baseOrder + (int)ORDER.CHARA;
            groundEffect.sortingOrder = baseOrder + (int)ORDER.GROUND;
            auraEffect.sortingOrder = baseOrder + (int)ORDER.AURA;
            awakeEffect.sortingOrder = baseOrder + (int)ORDER.AWAKE;
            upperEffect.sortingOrder = baseOrder + (int)ORDER.UPPER;
            cursorEffect.sortingOrder = baseOrder + (int)ORDER.CURSOR;
            deadEffect.sortingOrder = baseOrder + (int)ORDER.DEAD;
            targetEffect.sortingOrder = baseOrder + (int)ORDER.TARGET;
        }
    }

    //	開始時パラメータ
    public BattleData.BattlePartyParam StartParam
    {
        get { return _startParam; }
        set { _startParam = value; }
    }
    private BattleData.BattlePartyParam _startParam;

    public void SetScale(float scale)
    {
        // pos_c multiplies by this x scale, so it follows any change made here.
        charaCont.transform.localScale = new Vector3(scale, scale, 1.0f);
    }

    //	プレイヤーデータを設定
    public BattleData.BattleParty Data
    {
        get { return _data; }
        set
        {
            // Because is_die is set after awakeid, a living character ends with awakeid equal to
            // Data.awake and auraid equal to maxparam, which stays 0 until AdjustStatus or a
            // Set*Effect call has run.
            _data = value;
            character.SetAsset("char", _data.mid, "motion");
            is_player = value.is_player;

            awakeid = _data.awake;

            is_die = (_data.hp <= 0);

            // Animates from the bar's current value, with the duration derived from the gap.
            UpdateHPBar(-1.0f);

            charaAttr.spriteName = "attr" + CommonAtlasSprite.ConvertAttr(Data.attr);
            charaRare.spriteName = HPBarSpriteName(Data.rare);

            // Players keep a positive x scale. Enemies get x -1 on upperPanel, the status widgets
            // and charaAttr, so their UI is mirrored.
            if (is_player)
            {
                upperPanel.transform.localScale = new Vector3(1.0f, 1.0f, 0.0f);
                charaStatus.transform.localScale = new Vector3(1.0f, 1.0f, 0.0f);
                charaStatus.flip = false;
				charaParams.transform.localScale = new Vector3(1.0f, 1.0f, 0.0f);
                charaParams.flip = false;
            }
            else
            {
                upperPanel.transform.localScale = new Vector3(-1.0f, 1.0f, 0.0f);
                charaStatus.transform.localScale = new Vector3(-1.0f, 1.0f, 0.0f);
                charaStatus.flip = false;
                charaParams.transform.localScale = new Vector3(-1.0f, 1.0f, 0.0f);
                charaParams.flip = false;
                charaAttr.gameObject.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
            }

            foreach (GameObject obj in scales)
            {
                obj.transform.localScale *= _data.rate_e;
            }

            foreach (GameObject obj in centers)
            {
                obj.transform.localPosition = new Vector3(0.0f, (float)_data.pos_t, 0.0f);
            }

            // The cursor sits 150 units below Data.pos_c; e.g. pos_c 300 puts it at y 150.
            cursorEffect.transform.localPosition = new Vector3(0.0f, (float)_data.pos_c - 150.0f, 0.0f);
        }
    }

    private BattleData.BattleParty	_data;

    /// <summary>
    /// Restores the starting battle state: HP goes back to Data.bhp, effects stop, the status
    /// widgets reset, both cursors turn off, the flags clear, and leftover floating labels are
    /// destroyed.
    /// </summary>
    public void Clear()
    {
        // 状態を戻す
        Data.hp = Data.bhp;
        UpdateHPBar(-1.0f);

        ResetUpperEffect();
        // 心眼用に位置を戻さない
        StopSkillEffect();

        charaParams.ResetParam();
        charaStatus.ResetStatus();

        is_target = false;
        is_cursor = false;
 
        // Setting is_die here may restore the aura to the old maxparam. maxparam and auraid are
        // zeroed just after, so the character ends with no aura whatever its HP.
        is_die = (Data.hp <= 0); 
        died = false;
        is_revive = false;
        maxparam = 0;
        auraid = 0;
        awakeid = Data.awake;

        // The true argument includes inactive children, so labels still waiting out their delay
        // are removed as well.
        BattleDamage[] dameges = upperPanel.GetComponentsInChildren<BattleDamage>(true);
        foreach (BattleDamage obj in dameges)
            GameObject.Destroy(obj.gameObject);

        BattleMiss[] misses = upperPanel.GetComponentsInChildren<BattleMiss>(true);
        foreach (BattleMiss obj in misses)
            GameObject.Destroy(obj.gameObject);
    }

    // 移動だけをリセットするために
    public void ResetPosition()
    {
        // Clearing onFinished first drops any pending MoveEnd or StepEnd. Disabling the tween
        // stops it before the position is zeroed.
        charapos.onFinished.Clear();
        
        charapos.enabled = false;
		charapos.transform.localPosition = new Vector3(0, 0, 0);

    }

    public Vector3 center
    {
        get 
        {
            // World position of the point Data.pos_t above charapos's origin, so it follows both
            // movement and parent scaling.
            return charapos.transform.TransformPoint(new Vector3(0, Data.pos_t, 0));
        }
    }

    //------------------------------------------------------
    // キャラクター移動
    //------------------------------------------------------

    // 準備
    public void Ready()
    {
		// Places the character 400 units out on its own side (negative x for players, positive for
		// enemies), which is where Enter starts its tween.
		charapos.gameObject.transform.localPosition = new Vector3((is_player ? -400 : 400), 0, 0);
    }
    
    public Vector3 position
    {
        get
        {
            return charapos.transform.position;
        }
    }
    // 入場
    public void Enter()
    {
       // Loops RUN while tweening from the Ready point to origin over one second. No onFinished
       // callback is added here.
       character.SetAnimation(CHRANIM.RUN, true);
 		charapos.from = new Vector3((is_player ? -400 : 400), 0, 0);
        charapos.to = new Vector3(0, 0, 0);
        charapos.duration = 1.0f;
        charapos.ResetToBeginning();
        charapos.PlayForward();
    }

    // 移動
    public float Move(BattleCharacter ch)
    {
        // With a target, tweens over 0.25 s to the offset (-own x, target y - own y); e.g. own
        // position (-300, 50) and a target at y -20 give (300, -70). With null, returns to origin
        // in 0.04 s. The duration is returned so callers can schedule after it.
        Vector3 pos = charapos.transform.localPosition;

        float tx, ty, t;

        if (ch != null)
        {
            tx = -transform.localPosition.x;
            ty = ch.transform.localPosition.y - transform.localPosition.y;
            t = 0.25f;
        }
        else
        {
            tx = 0;
            ty = 0;
            t = 0.04f;
        }
         charapos.from = new Vector3(pos.x, pos.y, pos.z);
         charapos.to = new Vector3(tx, ty, pos.z);
         charapos.duration = t;

        // Motion blur stays on for the move. OnMoveEnd or SetMotion's reset path turns it off.
        MonoSingleton<SceneManager>.instance.enableMotionBlur(true,2);

        // Leaves OnMoveEnd as the only registered callback, so an earlier Step's handler cannot
        // fire when this move ends.
        charapos.onFinished.Clear();
        EventDelegate.Add( charapos.onFinished, OnMoveEnd);

        charapos.ResetToBeginning();
        charapos.PlayForward();

        return t;
    }

    // ステップ
    public float Step(bool forward)
    {
        // Moves 30 units forward or back in 0.1 s, with the sign flipped for enemies; e.g. an
        // enemy at x 0 stepping forward goes to -30.
        Vector3 pos = charapos.transform.localPosition;
        float tx,t;

        if (forward)
        {
            tx = 30;
            t = 0.1f;
        }
        else
        {
            tx = -30;
            t = 0.1f;
        }

        charapos.from = new Vector3(pos.x, pos.y, pos.z);
        charapos.to = is_player ? new Vector3(pos.x + tx, pos.y, pos.z) : new Vector3(pos.x - tx, pos.y, pos.z);
        charapos.duration = t;

        charapos.onFinished.Clear();
        EventDelegate.Add(charapos.onFinished, OnStepEnd);

        charapos.ResetToBeginning();
        charapos.PlayForward();

        return t;
    }

    //	移動処理の終了
    private void OnMoveEnd()
    {
        // Clears its registration before raising MoveEnd, so a handler that starts a new Move or
        // Step keeps the callback it just added.
        MonoSingleton<SceneManager>.instance.enableMotionBlur(false, 2);
        charapos.onFinished.Clear();

        if (MoveEnd != null)
        {
            MoveEnd(this);
        }
    }

    //	ステップ移動の終了
    private void OnStepEnd()
    {
        // Same order as OnMoveEnd, so a StepEnd handler can chain another Step.
        charapos.onFinished.Clear();

        if (StepEnd != null)
        {
            StepEnd(this);
        }
    }

    /// <summary>
    /// Signature of MoveEnd and StepEnd; the argument is the character whose tween finished.
    /// </summary>
    public delegate void ActionEndDelegate(BattleCharacter chara);
    public ActionEndDelegate MoveEnd;

    public ActionEndDelegate StepEnd;

    //------------------------------------------------------
    // 演出
    //------------------------------------------------------
    //	エフェクト発動
    public void ShowAbilityEffect(BattleData.ABILITYTYPE type, BattleAbility.OnFinished callback=null, float delay = 0.0f)
    {
        // NONE spawns nothing but still invokes callback at once, so callers can rely on it being
        // called.
        if (type == BattleData.ABILITYTYPE.NONE)
        {
            if (callback != null)
            {
                callback.Invoke();
            }

            return;
        }

        // Each call spawns a new BattleAbility 40 units up under upperPanel. It is flipped for
        // enemies and runs callback when it finishes.
        GameObject obj = Instantiate(abilityPrefab) as GameObject;
        obj.transform.parent = upperPanel.transform;
        obj.transform.localPosition = new Vector3(0, 40, 0);
        obj.transform.localScale = Vector3.one;

        BattleAbility ch = obj.GetComponent<BattleAbility>();
        ch.onFinish = callback;
        ch.type = type;
        ch.delay = delay;
        ch.flip = !is_player;
        ch.gameObject.SetActive(true);
    }

    //	テキスト表示があるか
    public bool IsShowText()
    {
        // True for EVADE and MISS. CRITICAL and every other state count only when param's type is
        // DAMAGE, HEAL or DOT.
        switch (critical)
        {
            case BattleData.ATTACKSTATE.EVADE:
            case BattleData.ATTACKSTATE.MISS:
                return true;
            default:
                if (param != null)
                {
                    switch (param.type)
                    {
                        case BattleData.ATTACKTYPE.DAMAGE:
                        case BattleData.ATTACKTYPE.HEAL:
                        case BattleData.ATTACKTYPE.DOT:
                            return true;
                    }
                }

                break;
        }

        return false;
    }

    //	テキスト表示
    public void ShowText()
    {
        // CRITICAL shows its banner and delays the number by 0.2 s. EVADE and MISS show their text
        // and suppress the number. DAMAGE and DOT then show a plain number, and HEAL shows one
        // with a plus sign.
        float delay = 0.0f;
        bool showDmg = true;

        switch (critical)
        {
            case BattleData.ATTACKSTATE.CRITICAL:
                {
                    showMessage();
                    delay = 0.2f;
                    break;
                }
            case BattleData.ATTACKSTATE.EVADE:
            case BattleData.ATTACKSTATE.MISS:
                {
                    showMessage();
                    showDmg = false;
                    break;
                }
        }

        if (showDmg)
        {
            if (param != null)
            {
                switch (param.type)
                {
                    case BattleData.ATTACKTYPE.DAMAGE:
                    case BattleData.ATTACKTYPE.DOT:
                        {
                            showDamage(param, false, delay);
                            break;
                        }
                    case BattleData.ATTACKTYPE.HEAL:
                        {
                            showDamage(param, true, delay);
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Shows arbitrary text with the same miss prefab the EVADE and MISS path uses, mirrored for
    /// enemies, with the caller's size, delay and gradient.
    /// </summary>
    public void showMessage(string text, int size, float delay, Color top, Color bottom)
    {
        GameObject obj = Instantiate(missPrefab) as GameObject;
        obj.transform.parent = upperPanel.transform;
        obj.transform.localPosition = new Vector3(0, 40, 0);

        BattleMiss ch = obj.GetComponent<BattleMiss>();
        ch.delay = delay;
        ch.transform.localScale = (is_player ? (new Vector3(1.0f, 1.0f, 1.0f)) : (new Vector3(-1.0f, 1.0f, 1.0f)));
        ch.label.text = text;
        ch.label.gradientTop = top;
        ch.label.gradientBottom = bottom;
        ch.label.fontSize = size;
        ch.gameObject.SetActive(true);
    }

    //	メッセージ表示
    private bool showMessage(float delay = 0.0f)
    {
        // Returns false, spawning nothing, for any state other than CRITICAL, EVADE or MISS.
        if (critical == BattleData.ATTACKSTATE.CRITICAL)
        {
            GameObject obj = Instantiate(criticalPrefab) as GameObject;
            obj.transform.parent = upperPanel.transform;
            obj.transform.localPosition = new Vector3(0, 40, 0);
            obj.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);

            BattleCritical ch = obj.GetComponent<BattleCritical>();

            ch.delay = delay;
            ch.flip = !is_player;
            ch.gameObject.SetActive(true);

            return true;
        }
        else
        {
            string message;
            Color col_top = new Color();
            Color col_bottom = new Color();
            int size;

            switch (critical)
            {
                case BattleData.ATTACKSTATE.EVADE:
                    message = Localization.Get("BTL_EVADE");
                    col_top = new Color(1.0f, 0.5f, 0);
                    col_bottom = Color.yellow;
                    size = 40;
                    break;
                case BattleData.ATTACKSTATE.MISS:
                    message = Localization.Get("BTL_MISS");
                    col_top = new Color(0.8901961f, 0.63137256f, 1);
					col_bottom = new Color(0.6509804f, 0.4862745f, 1);
                    size = 40;
                    break;
                default:
                    return false;
            }

            GameObject obj = Instantiate(missPrefab) as GameObject;
            obj.transform.parent = upperPanel.transform;
            obj.transform.localPosition = new Vector3(0, 40, 0);
            BattleMiss ch = obj.GetComponent<BattleMiss>();
            ch.delay = delay;
            ch.transform.localScale = (is_player ? (new Vector3(1.0f, 1.0f, 1.0f)) : (new Vector3(-1.0f, 1.0f, 1.0f)));
            ch.label.text = message;
            ch.label.gradientTop = col_top;
            ch.label.gradientBottom = col_bottom;
            ch.label.fontSize = size;
            ch.gameObject.SetActive(true);
        }

        return true;
    }

    // ダメージの表示
    public void showDamage(BattleData.BattleTarget target, bool plus, float delay, bool finish = false)
    {
        // Skips a zero-value hit that is not a heal unless its state is NODMG, so NODMG shows 0
        // while an ordinary zero-damage hit shows nothing. A heal of 0 is still shown as +0.
        if (!plus && target.value == 0 && target.critical != BattleData.ATTACKSTATE.NODMG)
            return;

        // finish selects the alternate prefab. The number sits 100 units up, above the 40-unit
        // message labels.
        GameObject obj = Instantiate(!finish ? damagePrefab : finishDamagePrefab) as GameObject;
        obj.transform.parent = upperPanel.transform;
        obj.transform.localPosition = new Vector3(0, 100, 0);

        BattleDamage ch = obj.GetComponent<BattleDamage>();
        ch.delay = delay;
        ch.transform.localScale = (is_player ? (new Vector3(1.0f, 1.0f, 1.0f)) : (new Vector3(-1.0f, 1.0f, 1.0f)));

        // target.color picks the gradient and size: 1 gives white at 75, 2 orange to yellow at 75,
        // 3 green to yellow at 60, 4 green to yellow at 75, and any other value, including 0,
        // white at 60.
        switch (target.color)
        {
            default: // 効果値0
                {
                    ch.label.gradientTop = Color.white; //敵の効果値（白）
                    ch.label.gradientBottom = Color.white;
                    ch.label.fontSize = 60;
                }
                break;

            case 1:
                {
                    ch.label.gradientTop = Color.white;
                    ch.label.gradientBottom = Color.white;
                    ch.label.fontSize = 75;
                }
                break;

            case 2:
                {
                    ch.label.gradientTop = new Color(1.0f, 0.5f, 0);	//ベース（オレンジ）
                    ch.label.gradientBottom = Color.yellow;
                    ch.label.fontSize = 75;
                }
                break;

            case 3:
                {
                    ch.label.gradientTop = Color.green;
                    ch.label.gradientBottom = Color.yellow;
                    ch.label.fontSize = 60;
                }
                break;

            case 4:
                {
                    ch.label.gradientTop = Color.green;
                    ch.label.gradientBottom = Color.yellow;
                    ch.label.fontSize = 75;
                }
                break;
        }

        // Math.Abs makes the figure unsigned; e.g. a value of -120 shows as 120, or as +120 when
        // plus is set.
        if (plus)
        {
            ch.label.text = "+" + System.Math.Abs(target.value);
        }
        else
        {
            ch.label.text = "" + System.Math.Abs(target.value);
        }


        ch.gameObject.SetActive(true);
    }

    // スキルパラメータの調整
    public void AdjustStatus(BattleData.BattlePartyParam party)
    {
        // Overwrites Data.hp from party.hp and clamps it: e.g. 150 with mhp 100 stores 100, and -5
        // stores 0 and sets is_die. A positive HP while dead sets is_revive only, and an over-max
        // HP is clamped without touching is_revive.
        if (party == null)
            return;

        Data.hp = party.hp;
        if (Data.hp > Data.mhp)
        {
            Data.hp = Data.mhp;
        }
        else if (Data.hp > 0)
        {
            if (is_die)
            {
                is_revive = true;
            }
        }
        else
        {
            Data.hp = 0;
            is_die = true;
        }

        // Passes zero duration and delay instead of the gap-based duration that UpdateHPBar
        // derives for negative values.
        UpdateHPBar(0.0f, 0.0f);

        charaStatus.SetStatus(party.almt);
        maxparam = charaParams.SetParam(party.prms);
        // The aura follows the freshly set maxparam only while alive.
        auraid = (is_die ? 0 : maxparam);
    }

    // カスタムエフェクト
    // 発動中エフェクト開始
    public void StartSkillEffect( BattleData.BattleEffect effect)
    {
        // Plays the effect's _in animation once on the under layer, named from effect.color as two
        // digits (e.g. color 3 gives 03_in). Only if that starts does it queue 03_loop to loop
        // afterwards.
        EffectAnimation underEffectAa = (EffectAnimation)GetAnimation(ANIMTYPE.UNDEREFFECT).anim;
        Spine.TrackEntry re;

        re = underEffectAa.SetAria(!is_player, effect.id.ToString(), effect.color, effect.color.ToString("D2") +  "_in", false);
        if (re != null)
        {
            underEffectAa.AddAria(!is_player, effect.id.ToString(), effect.color, effect.color.ToString("D2") + "_loop", true);
        }
    }

    // 発動中エフェクト終了
    public void EndSkillEffect(BattleData.BattleEffect effect)
    {
        EffectAnimation underEffectAa = (EffectAnimation)GetAnimation(ANIMTYPE.UNDEREFFECT).anim;

        // Replaces whatever the under layer plays with the _out animation, e.g. 03_out, and
        // registers no callbacks.
        underEffectAa.SetAria(!is_player, effect.id.ToString(), effect.color, effect.color.ToString("D2") + "_out", false);
    }

    // カスタムエフェクト
    // パラメータ上昇
    public void SetStatus(Dictionary<int, int> almt)
    {
        charaStatus.SetStatus(almt);
    }

    // 変身エフェクト
    public BattleData.ATTACKTYPE SetTransEffect(BattleData.BattleTarget target, EvtDelegate evt = null, CmpDelegate cmp = null)
    {
        // Refreshes the status, params and aura from the target, then plays TRANS_IN; HP is not
        // changed. target.type is returned for the caller's branching.
        param = target;
        charaStatus.SetStatus(target.almt);
        maxparam = charaParams.SetParam(target.prms);
        auraid = maxparam;

        PlayTransEffect(target, evt, cmp);

        return target.type;
    }

    // ダメージ・回復エフェクトの設定
    public BattleData.ATTACKTYPE SetSkillDamageEffect(BattleData.BattleTarget target, EvtDelegate evt = null, CmpDelegate cmp = null)
    {
        // Stores the target in param, refreshes the status and aura, applies target.value to
        // Data.hp, and then plays the upper effect with evt and cmp.
        param = target;
        charaStatus.SetStatus(target.almt);
        maxparam = charaParams.SetParam(target.prms);
        auraid = maxparam;

        switch (target.type)
        {
            case BattleData.ATTACKTYPE.DAMAGE:
            case BattleData.ATTACKTYPE.DOT:
                {
                    // Subtracts, then clamps at 0. E.g. hp 80 and value 100 leave 0 and set
                    // is_die. A result above 0 on a dead character sets is_revive but leaves
                    // is_die as it was.
                    Data.hp -= target.value;
                    if (Data.hp > 0)
                    {
                        if (is_die)
                        {
                            is_revive = true;
                        }
                    }
                    else
                    {
                        Data.hp = 0;
                        is_die = true;
                    }
                }
                break;
            case BattleData.ATTACKTYPE.HEAL:
                {
                    // Uses the same subtraction, then clamps to Data.mhp; e.g. hp 90, mhp 100 and
                    // a value of -30 give 100.
                    Data.hp -= target.value;
                    if (Data.hp > Data.mhp)
                    {
                        Data.hp = Data.mhp;
                    }
                    if (Data.hp > 0 && is_die)
                    {
                        is_revive = true;
                    }
                }
                break;
        }

        // Runs after the HP change, so the callbacks see the new Data.hp.
        PlayUpperEffect(target, evt, cmp);

        return target.type;
    }

    // 攻撃ダメージ演出の設定
    public BattleData.ATTACKTYPE SetAttackDamageEffect(BattleData.BattleTarget target, EvtDelegate evt = null, CmpDelegate cmp = null)
    {
        // Same steps and HP rules as SetSkillDamageEffect.
        param = target;
        charaStatus.SetStatus(target.almt);
        maxparam = charaParams.SetParam(target.prms);
        auraid = maxparam;

        switch (target.type)
        {
            case BattleData.ATTACKTYPE.DAMAGE:
            case BattleData.ATTACKTYPE.DOT:
                {
                    Data.hp -= target.value;
                    if (Data.hp > 0)
                    {
                        if (is_die)
                        {
                            is_revive = true;
                        }
                    }
                    else
                    {
                        Data.hp = 0;
                        is_die = true;
                    }
                }
                break;
            case BattleData.ATTACKTYPE.HEAL:
                {
                    Data.hp -= target.value;
                    if (Data.hp > Data.mhp)
                    {
                        Data.hp = Data.mhp;
                    }
                    if (Data.hp > 0 && is_die)
                    {
                        is_revive = true;
                    }
                }
                break;
        }

        PlayUpperEffect(target, evt, cmp);

        return target.type;
    }


    // StartSkillEffectで再生したエフェクトのリセット
    public void ResetUnderEffect()
    {

        ((EffectAnimation)GetAnimation(ANIMTYPE.UNDEREFFECT).anim).Reset();
    }
    // 上層エフェクトのリセット
    public void ResetUpperEffect()
    {
        ((EffectAnimation)GetAnimation(ANIMTYPE.UPPEREFFECT).anim).Reset();
    }
    // StartSkillEffectで再生したエフェクトのストップ
    public void StopUnderEffect()
    {
        ((EffectAnimation)GetAnimation(ANIMTYPE.UNDEREFFECT).anim).Stop();
    }

    // 上層エフェクトのストップ
    public void StopUpperEffect()
    {
        ((EffectAnimation)GetAnimation(ANIMTYPE.UPPEREFFECT).anim).Stop();
    }

    /// <summary>
    /// Clear calls this after ResetUpperEffect. These effect helpers cast GetAnimation's result
    /// directly, so animations must hold the UNDEREFFECT and UPPEREFFECT entries.
    /// </summary>
    public void StopSkillEffect()
    {
        StopUnderEffect();
        StopUpperEffect();
    }


    //	変身エフェクトの再生
    public bool PlayTransEffect(BattleData.BattleTarget target, EvtDelegate evt = null, CmpDelegate cmp = null, string param = null)
    {
        // キャラクターに対してトランスエフェクトモーションを指定
        AnimInfo info = GetAnimation(ANIMTYPE.CHARACTER);
        // Drops the character layer's pending callbacks before SetMotion registers evt and cmp.
        // The method returns true in every case.
        info.Event.Clear();
        info.Complete.Clear();

        SpineChara character = (SpineChara)info.anim;

        // SetMotion goes through RegistEvent, which fires cmp at once when there is no entry.
        SetMotion(CHRANIM.TRANS_IN, false, evt, cmp);

        return true;
    }

    // 効果エフェクトの再生
    public void PlayUpperEffect(BattleData.BattleTarget target, EvtDelegate evt = null, CmpDelegate cmp = null, string param = null)
    {
        PlayUpperEffect(target.type, target.effect, evt, cmp, param);
    }

    /// <summary>
    /// Clears the upper layer's callbacks. Only the six listed types start an effect from
    /// effect.spine, color and anim. Any other type, or a failed start, calls evt with a noentry
    /// event and then cmp immediately, so callers still get completion.
    /// </summary>
    public void PlayUpperEffect(BattleData.ATTACKTYPE type, BattleData.BattleEffect effect, EvtDelegate evt = null, CmpDelegate cmp = null, string param = null)
    {
        // 上層エフェクトに対して効果エフェクトモーションを指定
        AnimInfo info = GetAnimation(ANIMTYPE.UPPEREFFECT);
        info.Event.Clear();
        info.Complete.Clear();

        EffectAnimation Effect = (EffectAnimation)info.anim;

        Spine.TrackEntry entry = null;

        switch (type)
        {
            case BattleData.ATTACKTYPE.DAMAGE:
            case BattleData.ATTACKTYPE.HEAL:
            case BattleData.ATTACKTYPE.BUFF:
            case BattleData.ATTACKTYPE.DEBUFF:
            case BattleData.ATTACKTYPE.CTRL:
            case BattleData.ATTACKTYPE.DOT:
                entry = Effect.SetEffect(is_player, effect.spine, effect.color, effect.anim, false);
                break;
        }
        if (entry != null)
        {
            RegistEvent(ANIMTYPE.UPPEREFFECT, entry, evt, cmp, param);
        }
        else
        {
            if (evt != null)
            {
                evt(this, ANIMTYPE.UPPEREFFECT, param, new Spine.Event(new Spine.EventData("noentry")));
            }

            if (cmp != null)
            {
                cmp(this, ANIMTYPE.UPPEREFFECT, param);
            }
        }
    }

    //-----------------------------------------------------
    // アニメーション
    //-----------------------------------------------------
    public enum ANIMTYPE
    {
        /// <summary>
        /// These values are also the indexes into animations.
        /// </summary>
        CHARACTER = 0,
        UNDEREFFECT,
        UPPEREFFECT
    }
    /// <summary>
    /// Cancels a position reset requested through SetMotion's reset argument.
    /// </summary>
    public void OnCompleteEvent()
    {
        _reset_pos = false; 
    }
    //	モーション再生（ループ）
    public Spine.TrackEntry SetMotion(CHRANIM anim, bool loop, EvtDelegate evt = null, CmpDelegate cmp = null, bool reset=false)
    {
        // Applies any reset requested by the previous SetMotion before the new motion starts; the
        // flag then takes this call's reset value.
        if(_reset_pos)
        {
            ResetPosition();
            _reset_pos = false;
            MonoSingleton<SceneManager>.instance.enableMotionBlur( false,2);
        }
        _reset_pos= reset;

        return SetAnim(ANIMTYPE.CHARACTER, anim, loop, evt, cmp);
    }

    //	モーション追加（ループ）
    public Spine.TrackEntry AddMotion(CHRANIM anim, bool loop, float delay = 0.0f, EvtDelegate evt = null, CmpDelegate cmp = null)
    {
        // Queues after the current motion. It keeps earlier callbacks, leaves the reset flag
        // alone, and runs OnStart when the entry's Start fires rather than immediately.
        return AddAnim(ANIMTYPE.CHARACTER, anim, loop, delay, evt, cmp);
    }

    public bool trans
    {
        get { return character.trans; }
        set { character.trans = value; }
    }

    //	モーション取得
    public CHRANIM GetMotion()
    {
        // Matches the name of track 0's current animation against each CHRANIM's ToText and
        // returns the first match. It returns NONE when nothing is playing or no name matches.
        Spine.TrackEntry	current = GetCurrent();
        if( current != null && current.animation != null )
        {
            foreach( CHRANIM anim in System.Enum.GetValues(typeof(CHRANIM)) )
            {
                if( anim.ToText() == current.animation.name )
                {
                    return anim;
                }
            }
        }
        return CHRANIM.NONE;
    }

    public Spine.TrackEntry GetCurrent( int trackIndex = 0 )
    {
        return character.state.GetCurrent(trackIndex);
    }

    //	モーション再生（一時停止）
    public Spine.TrackEntry SuspendMotion(int trackIndex = 0)
    {
        // Sets the skeleton invalid and is_suspend true. SetAnim sets both back, so SetMotion
        // resumes playback but AddMotion does not.
        character.skeletonAnimation.valid = false;
        is_suspend = true;

        return character.state.GetCurrent(trackIndex);
    }

    public void ClearEvent()
    {
        // Empties every layer's callback tables. Entries keep their Spine subscriptions, but
        // OnSpineEvent and OnSpineComplete then find nothing to call.
        foreach(var animinfo in animations)
        {
            animinfo.Event.Clear();
            animinfo.Complete.Clear();
        }
    }

    //	SPINEイベント時
    void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Finds the layer that owns the raising state and looks the callback up by the track's
        // current entry; the break stops at the first matching layer.
        for( int i=0; i<animations.Count; ++i )
        {
            AnimInfo info = animations[i];
            if( info.anim.state == state )
            {
                Spine.TrackEntry current = state.GetCurrent(trackIndex);
                EventInfo evt_info = null;

                if( info.Event.TryGetValue( current, out evt_info ) && evt_info.callback != null )
                {
                    evt_info.callback(this, evt_info.type, evt_info.param, e);
                }

                break;
            }
        }
    }

    //	SPINE完了時
    void OnSpineComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Same lookup as OnSpineEvent, using the completion table.
        for( int i=0; i<animations.Count; ++i )
        {
            AnimInfo info = animations[i];
            if( info.anim.state == state )
            {
                Spine.TrackEntry current = state.GetCurrent(trackIndex);
                CompleteInfo cmp_info = null;
                if( info.Complete.TryGetValue(current, out cmp_info) && cmp_info.callback != null )
                {
                    cmp_info.callback(this, cmp_info.type, cmp_info.param);
                }

                break;
            }
        }
    }

    //	指定のアニメーションを含んでいるか
    public bool ContainAnim(string name)
    {
        // Linear search of the loaded skeleton data for an exact name match.
        foreach( Spine.Animation anim in character.skeletonAnimation.skeleton.data.animations )
        {
            if( anim.name == name )
            {
                return true;
            }
        }

     return false;
    }

    //	アニメーション開始
    Spine.TrackEntry SetAnim(ANIMTYPE type, CHRANIM anim, bool loop, EvtDelegate evt = null, CmpDelegate cmp = null, string param = null)
    {
        // Undoes SuspendMotion, then clears the layer's old callbacks so only the new entry's
        // apply. Passing the state makes RegistEvent run OnStart at once.
        character.skeletonAnimation.valid = true;
        is_suspend = false;

        AnimInfo info = GetAnimation(type);
        if( info == null )
        {
            return null;
        }

        info.Event.Clear();
        info.Complete.Clear();

        Spine.TrackEntry entry = info.anim.SetAnimation(anim, loop);

        return RegistEvent(type, entry, evt, cmp, param,info.anim.state);
    }

    //	アニメーション追加
    Spine.TrackEntry AddAnim(ANIMTYPE type, CHRANIM anim, bool loop, float delay = 0.0f, EvtDelegate evt = null, CmpDelegate cmp = null, string param = null)
    {
        AnimInfo info = GetAnimation(type);
        if( info == null )
        {
            return null;
        }

        // Keeps the existing callbacks and passes no state, so OnStart waits for the queued
        // entry's Start event.
        Spine.TrackEntry entry = info.anim.AddAnimation(anim, loop, delay);

        return RegistEvent(type, entry, evt, cmp, param, null );
    }

    //キャラの以外全エフェクト用
    public void OnStart(Spine.AnimationState state, int trackIndex)
    {
        // Resets the tint whenever an animation starts. DEAD fades to deadColor unless
        // Data.noblack is set, DAMAGE flashes damageColor and fades back, and anything else
        // restores white.
        Spine.TrackEntry current = state.GetCurrent(trackIndex);
        string anim = current.animation.Name;

        // 倒れる
        if (CHRANIM.DEAD.IsEqual(anim) && !Data.noblack)
        {
            // The first call snaps to white and cancels any fade; the second starts a timed one.
            // E.g. an endTime of 1.0 waits 0.4 s, then darkens over 0.6 s.
            SetColor(Color.white, Color.white, 1.0f, 0.0f, 0.0f);
            SetColor(deadColor, Color.white, 1.0f, (float)current.endTime * 0.6f, (float)current.endTime * 0.4f);
        }
        // ダメージ
        else if (CHRANIM.DAMAGE.IsEqual(anim))
        {
            SetColor(damageColor, Color.white, 1.0f, 0.0f, 0.0f);
            // E.g. an endTime of 1.5 fades the red back to white over 1.4 s, starting at once.
            SetColor(Color.white, Color.white, 1.0f, (float)current.endTime * 14 / 15, 0.0f);
        }
        else
        {
            SetColor(Color.white, Color.white, 1.0f, 0.0f, 0.0f);
        }
    }

    //	イベントの登録
    Spine.TrackEntry RegistEvent(ANIMTYPE type, Spine.TrackEntry entry, EvtDelegate evt, CmpDelegate cmp, string param, Spine.AnimationState state=null )
    {
        // Callbacks are keyed by TrackEntry so OnSpineEvent and OnSpineComplete can find them;
        // registering the same entry again replaces its stored callback.
        if( entry != null )
        {
            AnimInfo info = GetAnimation(type);

            if( evt != null )
            {
                info.Event[entry] = new EventInfo(evt, type, param);
                entry.Event += OnSpineEvent;
            }

            if( cmp != null )
            {
                info.Complete[entry] = new CompleteInfo(cmp, type, param);
                entry.Complete += OnSpineComplete;
            }

            // SetAnim passes the state because its entry is already current. AddAnim passes null,
            // so OnStart waits for the entry's Start.
            if( state != null )
            {
                OnStart(state, 0);
            }
            else
            {
                entry.Start += OnStart;
            }
        }
        else
        {
            // A null entry still calls evt with a noentry event, then cmp, and both report
            // ANIMTYPE.CHARACTER.
            if( evt != null )
            {
                evt(this, ANIMTYPE.CHARACTER, param, new Spine.Event(new Spine.EventData("noentry")));
            }

            if( cmp != null )
            {
                cmp(this, ANIMTYPE.CHARACTER, param);
            }
        }

        return entry;
    }

    //	アニメーション情報取得
    AnimInfo GetAnimation(ANIMTYPE type)
    {
        // Returns null when the list is shorter than the type's index. SetAnim and AddAnim check
        // for null; the effect helpers do not.
        if( (int)type < animations.Count )
        {
            return animations[(int)type];
        }

        return null;
    }

    /// <summary>
    /// evt receives the Spine event, or one named noentry when nothing played. param is the string
    /// given at registration, and the motion paths pass null.
    /// </summary>
    public delegate void EvtDelegate(BattleCharacter character, ANIMTYPE type, string param, Spine.Event e);
    public delegate void CmpDelegate(BattleCharacter character, ANIMTYPE type, string param);
    /// <summary>
    /// What RegistEvent stores for one entry, so the callback gets back its layer type and param.
    /// </summary>
    public class EventInfo
    {
        public EvtDelegate callback;
        public ANIMTYPE type;
        public string param;

        public EventInfo(EvtDelegate _callback, ANIMTYPE _type, string _param)
        {
            callback = _callback;
            type     = _type;
            param    = _param;
        }
    }
    public class CompleteInfo
    {
        public CmpDelegate callback;
        public ANIMTYPE type;
        public string param;

        public CompleteInfo(CmpDelegate _callback, ANIMTYPE _type, string _param)
        {
            callback = _callback;
            type     = _type;
            param    = _param;
        }
    }

    /// <summary>
    /// One animation layer: its Spine wrapper plus callback tables that SetAnim and the effect
    /// players clear before registering new entries.
    /// </summary>
    [System.Serializable]
    public class AnimInfo
    {
        public SpineUtility anim;
        /// <summary>
        /// Keys are TrackEntry objects, so a lookup matches one specific playback rather than an
        /// animation name.
        /// </summary>
        public Dictionary<Spine.TrackEntry, EventInfo> Event = new Dictionary<Spine.TrackEntry, EventInfo>();
        public Dictionary<Spine.TrackEntry, CompleteInfo> Complete = new Dictionary<Spine.TrackEntry, CompleteInfo>();
    }
}
