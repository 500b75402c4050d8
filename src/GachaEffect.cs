/*
 * Runs a staged gacha reveal: a setup movie with a monolith, a charge movie, a seed scene that
 * opens each seed into a card and icon, an optional revival, and a closing summon movie. Start
 * turns the draw results into chosen prefabs and then starts EmitGachaEffect. Each stage waits on
 * a flag that ReceiveEvent sets when the static GachaEffectEvent event reports a finished movie,
 * an appeared seed or an opened card, so animations drive the pacing. Sound requests go to
 * onPlayBGM and onPlaySE, and onFinished is called after the last stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ガチャ演出用クラス
/// とりまのエントリーポイント
/// </summary>
public class GachaEffect : MonoBehaviour {

	/// <summary>
	/// ガチャタイプ
	/// ガチャレート計算から渡されます
	/// </summary>
	public List<GachaType> _gachaTypeList;
	/// <summary>
	/// Together with the rarity at the same index, picks which frame prefab list a draw uses in
	/// Start.
	/// </summary>
	public enum GachaType {
		Character,
		Accessary
	}

	/// <summary>
	/// ガチャレアリティ
	/// ガチャレート計算から渡されます
	/// </summary>
	public List<GachaRarity> _gachaRarityList;
	/// <summary>
	/// N through GOD map to indices 0 to 4 of _charaPrefabList and _accessaryPrefabList, so both
	/// lists need five entries.
	/// </summary>
	public enum GachaRarity {
		N,
		HN,
		R,
		UR,
		GOD
	}

	/// <summary>
	/// ガチャタイプ
	/// ガチャレート計算から渡されます
	/// </summary>
	public bool _isMonolithVoice;

	/// <summary>
	/// ガチャタイプ
	/// ガチャレート計算から渡されます
	/// </summary>
	public bool _isMonolithCutIn;

	/// <summary>
	/// ガチャタイプ
	/// ガチャレート計算から渡されます
	/// </summary>
	public bool _isSeedVoice;

	/// <summary>
	/// ガチャタイプ
	/// ガチャレート計算から渡されます
	/// </summary>
	public bool _isAuge;

	/// <summary>
	/// アウゲ復活予告の種番号
	/// 0オリジン
	/// </summary>
	public int _augeSeedNum;

	/// <summary>
	/// プレイタイプの抽選結果
	/// </summary>
	/// <summary>
	/// エクシードガチャプレイタイプ採用時にエディタから設定する方法
	/// </summary>
	public PlayType _playType;
    /// <summary>
    /// Blue, Red and Rainbow select monolith prefabs 0, 1 and 2 in Start.
    /// </summary>
    [System.Serializable]
    public enum PlayType {
        Blue,
        Red,
        Rainbow
    }

	/// <summary>
	/// チャージタイプの抽選結果
	/// </summary>
	public ChargeType _chargeType;
	/// <summary>
	/// Low through Rainbow select charge prefabs 0 to 4, which Start writes into movie slot 2.
	/// </summary>
	public enum ChargeType {
		Low,
		Blue,
		Yellow,
		Red,
		Rainbow
	}

	/// <summary>
	/// 復活キャラタイプの抽選結果
	/// </summary>
	public RevivalType _revivalType;
	/// <summary>
	/// Auge and Miku select revival prefabs 0 and 1 for movie slot 4; Miku also adds a voice and
	/// extra waits in that stage.
	/// </summary>
	public enum RevivalType {
		Auge,
		Miku
	}
	
	/// <summary>
	/// 種のタイプ
	/// </summary>
	public List<SeedType> _seedTypeList;
	/// <summary>
	/// Default, Silver, Gold and Rainbow select _seedList entries 0 to 3 for each seed.
	/// </summary>
	public enum SeedType {
		Default,
		Silver,
		Gold,
		Rainbow
	}

	/// <summary>
	/// カードのフレーム
	/// </summary>
	public List<FrameType> _frameTypeList;
	/// <summary>
	/// Rainbow swaps in _frameRainbowPrefab for a card's icon frame; Default uses
	/// _frameDefaultPrefab.
	/// </summary>
	public enum FrameType {
		Default,
		Rainbow
	}

	/// <summary>
	/// 枚数
	/// </summary>
	public int _count = 10;

	/// <summary>
	/// 種演出用エフェクト
	/// </summary>
	public List<GameObject> _seedList;

	/// <summary>
	/// 演出シーケンスで出現するキャラクターのプレハブ
	/// 10枚の固定作成用
	/// </summary>
	public List<GameObject> _charaPrefabList;

	/// <summary>
	/// 演出シーケンスで出現するアクセサリのフレーム
	/// 10枚の固定作成用
	/// </summary>
	public List<GameObject> _accessaryPrefabList;

	/// <summary>
	/// キャラクターアイコンのプレハブ
	/// </summary>
	public GameObject _charaIconPrefab;

	/// <summary>
	/// フレームのプレハブ
	/// </summary>
	public GameObject _frameDefaultPrefab;
	public GameObject _frameRainbowPrefab;

	/// <summary>
	/// アウゲ復活予告の種
	/// </summary>
	public GameObject _augeSeedPrefab;

	/// <summary>
	/// ミク切り抜きのキャラクター
	/// </summary>
	public GameObject _cutinPrefab;

	/// <summary>
	/// 種が飛んでいくオブジェクト
	/// </summary>
	public GameObject _destinationObject;

    /// <summary>
    /// 前面表示用パネル
    /// </summary>
    public Transform _frontPanel;

    /// <summary>
    /// 前面表示用パネル
    /// </summary>
    public Transform _basePanel;

    /// <summary>
    /// 背面呼び出し用パネル
    /// </summary>
    public Transform _backPanel;

    /// <summary>
    /// 0:量産型
    /// </summary>
    public GameObject _movie0Prefab;
    /// <summary>
    /// 3:抽出作成演出（銀金虹どれか？）ミク枠が割れるだけ
    /// </summary>
    public GameObject _movie03ForOnlyOneGachaPrefab;
    /// <summary>
    /// 5:ミク降臨ステージ
    /// </summary>
    public GameObject _movie05ForOnlyOneGachaPrefab;

    /// <summary>
    /// シーン再生用プレハブ
    /// </summary>
    public List<GameObject> _moviePrefabList;

    /// <summary>
    /// チャージ演出再生用プレハブ
    /// 添え字に差し込む
    /// </summary>
    public List<GameObject> _chargePrefabList;

    /// <summary>
    /// 復活演出用プレハブ
    /// 添え字に差し込む
    /// </summary>
    public List<GameObject> _revivalPrefabList;

    /// <summary>
    /// モノリス再生用プレハブ
    /// </summary>
    public List<GameObject> _movieMonolithPrefabList;

    /// <summary>
    /// アウゲ用モノリス
    /// </summary>
    public GameObject _augeMonolithPrefab;

    /// <summary>
    /// Chosen in Start from _playType and shown alongside the first movie stage.
    /// </summary>
    private GameObject _movieMonolithPrefab;

    /// <summary>
    /// Seed objects in the order they were emitted; the Auge branch may swap one slot for its own
    /// seed, and EmitOpenCards opens the slots in this order.
    /// </summary>
    private List<GameObject> _cardList;

    /// <summary>
    /// Gate flags: ReceiveEvent sets them on finish, seed and card events, and the coroutines clear
    /// them before or after each wait.
    /// </summary>
    private bool _movieNext = false;

    private bool _seedNext = false;

    private bool _cardNext = false;

    /// <summary>
    /// ムービー以外の演出を再生するイベント
    /// </summary>
    public delegate void OnFinishedCallback();

    /// <summary>
    /// Called once at the end of EmitGachaEffect; if a stage waits for an event that never arrives,
    /// it is never called.
    /// </summary>
    public OnFinishedCallback onFinished = null;

    public delegate void OnPlayBGMCallback (int soundID);

    public OnPlayBGMCallback onPlayBGM = null;

    public delegate void OnPlaySECallback (int soundID);

    /// <summary>
    /// Receives every PlaySE ID, both those from GachaEffectEvent and the voices and effects this
    /// class triggers itself.
    /// </summary>
    public OnPlaySECallback onPlaySE = null;

    /// <summary>
    /// 種が中心に向けて飛んでいくときのSEID
    /// </summary>
    public int _seedToCenterSEID = 607;

    /// <summary>
    /// カードが発光して指定位置に移動するときのSEID
    /// </summary>
    public int _cardToBasePositionSEID = 518;
    
    /// <summary>
    /// 召喚時のSEID
    /// </summary>
    public int _appearSummonTextSEID = 610;

    /// <summary>
    /// モノリス時のボイスID
    /// </summary>
    public int _miku1SEID = 30013;

    /// <summary>
    /// シーズ時のボイスID
    /// </summary>
    public int _miku2SEID = 30014;

    /// <summary>
    /// 復活時のボイスID
    /// </summary>
    public int _miku3SEID = 30015;

    public AudioSource _bgmTest;
    /// <summary>
    /// キャラ立ち絵
    /// </summary>
    [HideInInspector]
    public List<Texture2D> characterIllust = new List<Texture2D>();
    
    /// <summary>
    /// キャラアイコン
    /// </summary>
    [HideInInspector]
    public List<GameObject> characterIcon = new List<GameObject>();

    // Use this for initialization
    void Start () {
        // The event is static, so every live GachaEffect receives events from any
        // GachaEffectEvent; OnDestroy removes this subscription.
        GachaEffectEvent.__sendEventDelegate += ReceiveEvent;
        _cardList = new List<GameObject> ();
        _cardFramePrefabList = new List<GameObject>();

        //復活用モノリスを抽選結果から選択
        switch( _playType ) {
            // _movieMonolithPrefabList needs at least three entries for these picks.
            case PlayType.Blue : _movieMonolithPrefab = _movieMonolithPrefabList[0] ;break;
            case PlayType.Red : _movieMonolithPrefab = _movieMonolithPrefabList[1] ;break;
            case PlayType.Rainbow : _movieMonolithPrefab = _movieMonolithPrefabList[2] ;break;
            default : _movieMonolithPrefab = _movieMonolithPrefabList[0] ;break;
        }

        //チャージ演出を抽選結果から選択
        switch( _chargeType ) {
            // These picks overwrite slot 2 of this component's own _moviePrefabList, so whatever
            // was assigned there beforehand is replaced; the list needs at least six slots because
            // slot 5 is read later.
            case ChargeType.Low : _moviePrefabList[2] = _chargePrefabList[0] ;break;
            case ChargeType.Blue : _moviePrefabList[2] = _chargePrefabList[1] ;break;
            case ChargeType.Yellow : _moviePrefabList[2] = _chargePrefabList[2] ;break;
            case ChargeType.Red : _moviePrefabList[2] = _chargePrefabList[3] ;break;
            case ChargeType.Rainbow : _moviePrefabList[2] = _chargePrefabList[4] ;break;
            default : _moviePrefabList[2] = _chargePrefabList[0] ;break;
        }
        //アウゲ復活演出を復活キャラ選択から選択
        switch( _revivalType ) {
			// Both RevivalType values are covered, so slot 4 is always replaced by a revival
			// prefab.
			case RevivalType.Auge: _moviePrefabList[4] = _revivalPrefabList[0] ;break;
			case RevivalType.Miku: _moviePrefabList[4] = _revivalPrefabList[1] ;break;
        }

        // Builds one frame prefab per draw, index aligned with the seeds; _gachaTypeList and
        // _gachaRarityList need at least _count entries. For example, draw 3 as Accessary with
        // rarity UR adds _accessaryPrefabList[3].
        for( int i = 0; i < _count; i++ ) {
            GachaType type = _gachaTypeList[i];
            if( type == GachaType.Character ) {
                //キャラの場合はレアリティから枠の演出を選択
                switch( _gachaRarityList[i] ) {
                    case GachaRarity.N : _cardFramePrefabList.Add( _charaPrefabList[0] ) ;break;
                    case GachaRarity.HN : _cardFramePrefabList.Add( _charaPrefabList[1] ) ;break;
                    case GachaRarity.R : _cardFramePrefabList.Add( _charaPrefabList[2] ) ;break;
                    case GachaRarity.UR : _cardFramePrefabList.Add( _charaPrefabList[3] ) ;break;
                    case GachaRarity.GOD : _cardFramePrefabList.Add( _charaPrefabList[4] ) ;break;
                    default : _cardFramePrefabList.Add( _charaPrefabList[0] ) ;break;
                }
            }else if( type == GachaType.Accessary ) {
                //アクセサリの場合はレアリティから演出を選択
                switch( _gachaRarityList[i] ) {
                    case GachaRarity.N : _cardFramePrefabList.Add( _accessaryPrefabList[0] ) ;break;
                    case GachaRarity.HN : _cardFramePrefabList.Add( _accessaryPrefabList[1] ) ;break;
                    case GachaRarity.R : _cardFramePrefabList.Add( _accessaryPrefabList[2] ) ;break;
                    case GachaRarity.UR : _cardFramePrefabList.Add( _accessaryPrefabList[3] ) ;break;
                    case GachaRarity.GOD : _cardFramePrefabList.Add( _accessaryPrefabList[4] ) ;break;
                    default : _cardFramePrefabList.Add( _accessaryPrefabList[0] ) ;break;
                }
            }
        }

        //一回の場合は健在穴抽出演出へ書き換え
        if( _count == 1 ) {
            // For a single draw, slots 3 and 5 are swapped only when the alternate prefabs are
            // set; otherwise the regular movies play.
            if( _movie03ForOnlyOneGachaPrefab != null ){
                _moviePrefabList[3] = _movie03ForOnlyOneGachaPrefab;
            }
            if( _movie05ForOnlyOneGachaPrefab != null ) {
               _moviePrefabList[5] = _movie05ForOnlyOneGachaPrefab; 
            }
        }
        
        StartCoroutine (EmitGachaEffect ());
    }

    private List<GameObject> _cardFramePrefabList;

    /// <summary>
    /// Stages run in slot order 1, 2, 3 (with seeds, optional revival and card opening), then 5; a
    /// null slot skips its whole stage, including the seeds and cards tied to slot 3.
    /// </summary>
    IEnumerator EmitGachaEffect () {
        if (_moviePrefabList[1] != null) {
            // With a time of 0, EmitEffectPrefab schedules no destruction, so the movie and
            // monolith stay until destroyed explicitly or with their parent.
            GameObject obj = EmitEffectPrefab (_moviePrefabList[1], 0f, 0f);
            obj.transform.parent = _backPanel;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3 (0f, 0f, 1f);
            
            // Monolith.
			GameObject monolithObj = EmitEffectPrefab(_movieMonolithPrefab, 0f, 0f);
			monolithObj.transform.parent = _backPanel;
			monolithObj.transform.localScale = Vector3.one;
			monolithObj.transform.localPosition = new Vector3(0f, 0f, 1f);	// あくまでも背面の背面

            // Clearing the flag here discards any finish event that arrived before this point, so
            // only a report from this stage releases the wait.
            _movieNext = false;
            while (!_movieNext) {
                yield return null;
            }
            
            if (_isMonolithVoice) {
				// The voice goes out through the same path as animation-driven sounds, and the
				// 0.43 s pause delays the cut-in or teardown after it.
				ReceiveEvent(EventType.PlaySE, _miku1SEID);
                yield return new WaitForSeconds(0.43f);
            }

			if (_isMonolithCutIn) {
		        // The cut-in destroys itself after 2 s, while the stage moves on after 1.5 s.
		        GameObject monolithCutinObj = EmitEffectPrefab(_cutinPrefab, 2f, 0f);
		        monolithCutinObj.transform.parent = _frontPanel;
		        monolithCutinObj.transform.localScale = Vector3.one;
		        monolithCutinObj.transform.localPosition = new Vector3(0f, 0f, 1f);
		        yield return new WaitForSeconds(1.5f);
        	}
			// Only the setup movie is removed; the monolith stays on the back panel.
			Destroy(obj, 0.1f);

			_movieNext = false;
        }

        if (_moviePrefabList[2] != null) {
            GameObject obj = EmitEffectPrefab (_moviePrefabList[2], 0f, 0f);
            obj.transform.parent = _backPanel;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3 (0f, 0f, 2f);
            
            _movieNext = false;
            while (!_movieNext) {
                yield return null;
            }
            // After the charge movie reports completion, it stays on screen for another 1 s plus
            // 0.05 s before it is destroyed.
            yield return new WaitForSeconds (1f);
            Destroy (obj, 0.05f);
            _movieNext = false;
        }

        if (_moviePrefabList[3] != null) {
            GameObject obj = EmitEffectPrefab (_moviePrefabList[3], 0f, 0f);
            obj.transform.parent = _backPanel;
            obj.transform.localScale = Vector3.one;

            EffectController controller = obj.GetComponent<EffectController> ();
            // The seed scene's EffectController reads _frontPanel only when its delayed effects
            // fire, so assigning it right after instantiation is enough for front effects to land
            // on this panel.
            controller._frontPanel = _frontPanel;
            
            if (_isSeedVoice) {
				ReceiveEvent(EventType.PlaySE, _miku2SEID);
            }
            
            // The depth of 3 is applied one frame after instantiation rather than at once.
            yield return null;
            obj.transform.localPosition = new Vector3 (0f, 0f, 3f);

            // The card opening below relies on this coroutine having filled _cardList with one
            // seed per draw.
            yield return StartCoroutine (EmitSeeds (_count));
            
            // The revival stage needs both the Auge flag and a slot 4 prefab; otherwise the code
            // waits one frame and goes straight to opening cards.
            if (_isAuge && _moviePrefabList[4] != null) {
                yield return new WaitForSeconds (1f);
                GameObject backObj = EmitEffectPrefab (_moviePrefabList[4], 0f, 0f);
                backObj.transform.parent = _backPanel;
                backObj.transform.localScale = Vector3.one;
                EffectController controller2 = backObj.GetComponent<EffectController> ();
                controller2._frontPanel = _frontPanel;
                
                // Monolith.
				GameObject monolithObj = EmitEffectPrefab(_augeMonolithPrefab, 0f, 0f);
				monolithObj.transform.parent = _backPanel;
				monolithObj.transform.localScale = Vector3.one;
				monolithObj.transform.localPosition = new Vector3(0f, 0f, 1f);	// あくまでも背面の背面
                
				// The Miku revival plays its voice after 0.5 s and holds 1.5 s more before waiting
				// for the movie's finish event.
				if (_revivalType == RevivalType.Miku) {
					// ミク降臨時だけ特殊演出。
					yield return new WaitForSeconds(0.5f);
					ReceiveEvent(EventType.PlaySE, _miku3SEID);
					yield return new WaitForSeconds(1.5f);
				}

                _movieNext = false;
                while (!_movieNext) {
                    yield return null;
                }
                
                _movieNext = false;

                GameObject augeSeed = EmitEffectPrefab (_augeSeedPrefab, 0f, 0f);
                augeSeed.transform.parent = _basePanel.transform;
                augeSeed.transform.localScale = Vector3.one;
                // A seed number at or beyond the card count falls back to the first seed; with 10
                // cards, a value of 10 becomes 0.
                int targetSeedNum = _augeSeedNum;
                if (_cardList.Count <= _augeSeedNum) {
                    targetSeedNum = 0;
                }
                // The Auge seed takes over the old seed's position and list slot, so EmitOpenCards
                // opens the replacement instead of the destroyed seed.
                augeSeed.transform.localPosition = _cardList[targetSeedNum].transform.localPosition;
                
                Destroy (_cardList[targetSeedNum]);
                _cardList[targetSeedNum] = augeSeed;
                yield return new WaitForSeconds(0.42f);
            } else {
                yield return null;
            }
            yield return StartCoroutine (EmitOpenCards ());
        }

        // 一回だけ、わずかにタイマーを終了させているので、その空白を埋めるもの。
        if (_moviePrefabList[5] != null) {
            yield return new WaitForSeconds( 1.5f );	// “召喚祭”を省略
            // The summon sound is triggered just before the closing movie is created, 1.5 s after
            // the previous stage ends.
            ReceiveEvent(EventType.PlaySE, _appearSummonTextSEID);
            GameObject obj = EmitEffectPrefab (_moviePrefabList[5], 0f, 0f);
            obj.transform.parent = _backPanel;
            obj.transform.localScale = Vector3.one;
            EffectController controller5 = obj.GetComponent<EffectController> ();
            controller5._frontPanel = _frontPanel;
            _movieNext = false;
            while (!_movieNext) {
                yield return null;
            }
            _movieNext = false;
        }

        if (onFinished != null) {
            onFinished ();
        }
    }

	/// <summary>
	/// The flag starts true so the first seed appears at once; each later seed needs an
	/// AppearedSeed event, which may arrive while the previous seed's 0.39 s wait is still running.
	/// </summary>
	IEnumerator EmitSeeds (int count) {
        _seedNext = true;
		for (int i = 0; i < count; i++) {
			while (!_seedNext) {
				yield return null;
			}
			
			_seedNext = false;
			yield return StartCoroutine (EmitSeed (count, i));
		}
	}

    IEnumerator EmitSeed (int count, int i) {
        float r = 210;
        float offsety = 0;
        GameObject prefab = _seedList[0];
        
        // _seedTypeList needs an entry for every draw index.
        switch (_seedTypeList[i]) {
			case SeedType.Silver: prefab = _seedList[1];break;
			case SeedType.Gold: prefab = _seedList[2];break;
			case SeedType.Rainbow: prefab = _seedList[3];break;
			default: prefab = _seedList[0];break;
		}
		
		GameObject cardObj = (GameObject)Instantiate (prefab);
		cardObj.transform.parent = _basePanel.transform;
		cardObj.transform.localScale = Vector3.one;

		// The seed is positioned one frame after it is instantiated, starting from whatever local
		// position it has by then.
		yield return null;

		_cardList.Add (cardObj);

		Vector3 p = cardObj.transform.localPosition;
		// A single seed keeps that position; otherwise seeds go on a circle of radius 210, spaced
		// 2π/count apart and starting 0.1π left of the top. With 10 seeds, i = 0 gives rad ≈
		// −0.314 and an offset of (−64.9, 199.7), and i = 1 gives rad ≈ −0.942 and (−169.9,
		// 123.5), so the seeds run counter-clockwise.
		if (count == 1) {
			
		} else {
			float rad = (2f * -Mathf.PI * (1f / count)) * i - (0.1f * Mathf.PI );
			cardObj.transform.localPosition = new Vector3 (p.x + r * Mathf.Sin(rad), p.y + r * Mathf.Cos(rad) + offsety, p.z);
		}

		yield return new WaitForSeconds (0.39f);
    }

    /// <summary>
    /// The loop uses the same handshake as EmitSeeds: the first card opens at once, and each later
    /// one waits for an OpenedCard event.
    /// </summary>
    IEnumerator EmitOpenCards () {
        _cardNext = true;
        for (int i = 0; i < _cardList.Count; i++) {
            GameObject cardObj = _cardList[i];

            while (!_cardNext) {
                yield return null;
            }
            _cardNext = false;
            yield return StartCoroutine (EmitOpenCard (i, cardObj));
        }
    }

    IEnumerator EmitOpenCard (int i, GameObject cardObj) {
        // Without a destination, seeds fly to this object's own position.
        if (_destinationObject == null) {
            _destinationObject = gameObject;
        }

        //移動
        float time = 0.3f;
        yield return new WaitForSeconds (time);
        Vector3 p = _destinationObject.transform.position;
        // The seed's starting world position is kept so the icon can return to the same spot at
        // the end.
        Vector3 basePoint = cardObj.transform.position;
        iTween.MoveTo (cardObj, new Vector3 (p.x, p.y, cardObj.transform.localPosition.z), time);

		ReceiveEvent(EventType.PlaySE, _seedToCenterSEID);

        //呼び出し
        yield return new WaitForSeconds (time);
        yield return new WaitForSeconds (time);
        // _cardFramePrefabList[i] is the frame prefab chosen in Start for the same draw index as
        // this seed; the frame appears 0.6 s after the seed starts moving.
        GameObject charaObj = (GameObject)Instantiate (_cardFramePrefabList[i]);
        charaObj.transform.parent = _frontPanel.transform;
        charaObj.transform.localScale = Vector3.one;
        
        //テクスチャ入れ替え
        if( i < characterIllust.Count ) {
			CharacterEffect ce = charaObj.GetComponent<CharacterEffect>();
			if( ce != null ) {
				ce._characterSpriteObject.SetActive(false);
				ce._characterTextureObject.SetActive(true);
				UITexture ut = ce._characterTextureObject.GetComponent<UITexture>();
				if( ut != null ) {
					ut.mainTexture = characterIllust[i];
                    ut .width= characterIllust[i].width;
                    ut .height= characterIllust[i].height;

                    // Wide illustrations are shrunk: a 600-pixel-wide texture gets a scale of 0.7
                    // on x and y, while one 499 pixels wide keeps the prefab's scale.
                    if( 500 <= ut .width){
                        Vector3 s = ut.gameObject.transform.localScale;
                        s .x= 0.7f;
                        s .y= 0.7f;
                         ut.gameObject.transform.localScale = s;
                    }
				}
			}
        }
        iTween.ScaleTo(charaObj, Vector3.one,0.5f);
        // The frame is destroyed after 1.6 s, the same time the coroutine waits before building
        // the icon.
        Destroy (charaObj, 1.6f);

        yield return new WaitForSeconds (1.6f);

        GameObject charaIconObj = (GameObject)Instantiate (_charaIconPrefab);
        charaIconObj.transform.parent = _basePanel.transform;
        charaIconObj.transform.localScale = Vector3.one;
        charaIconObj.transform.localPosition = new Vector3 (0f, 0f, 1f);

        GameObject prefab = _frameDefaultPrefab;

        // _frameTypeList needs an entry for each opened card.
        if (_frameTypeList[i] == FrameType.Rainbow) {
            prefab = _frameRainbowPrefab;
        }

        GameObject frameObj = (GameObject)Instantiate (prefab);
        frameObj.transform.parent = charaIconObj.transform;
        frameObj.transform.localScale = Vector3.one;

        GameObject dummy = charaIconObj.transform.Find("1card").gameObject;	// 本来のアプリと同様に、"1card"で呼び出し。
        dummy.SetActive (false);
        
        // アイコンの差し替え
        if(i < characterIcon.Count ) {
            characterIcon[i].SetActive(true);
			characterIcon[i].transform.parent = charaIconObj.transform;
			characterIcon[i].transform.localScale = Vector3.one;
			characterIcon[i].transform.localPosition = Vector3.zero;
        }

        // The seed is removed, and the icon moves from the destination over 0.5 s back to where
        // the seed started.
        Destroy (cardObj);
        iTween.MoveTo (charaIconObj, new Vector3 (basePoint.x, basePoint.y, charaIconObj.transform.localPosition.z), 0.5f);

        yield return new WaitForSeconds (0f);
    }

    /// <summary>
    /// Returns null for a null prefab; a positive time schedules destruction after that many
    /// seconds, while zero or less leaves the object alive.
    /// </summary>
    GameObject EmitEffectPrefab (GameObject prefab, float time = 1f, float offsety = 0f) {
        GameObject obj = null;

        if (prefab != null) {
            obj = (GameObject) Instantiate (prefab);
            if (0f < time) {
                Destroy (obj, time);
            }
        }
        return obj;
    }

    public enum EventType {
        FinishedMovie01 = 0,
        FinishedMovie02,
        FinishedMovie03,
        FinishedMovie04,
        FinishedMovie05,
        AppearedSeed,
        OpenedCard,
        PlayBGM,
        PlaySE
    }

    /// <summary>
    /// All five FinishedMovie values set the same flag, so any finish event releases whichever
    /// movie stage is waiting; index carries the sound ID for PlayBGM and PlaySE and is ignored
    /// otherwise.
    /// </summary>
    void ReceiveEvent (GachaEffect.EventType e, int index = 0) {
        switch (e) {
            case GachaEffect.EventType.FinishedMovie01 :
                _movieNext = true;
                break;
            case GachaEffect.EventType.FinishedMovie02 :
                _movieNext = true;
                break;
            case GachaEffect.EventType.FinishedMovie03 :
                _movieNext = true;
                break;
            case GachaEffect.EventType.FinishedMovie04 :
                _movieNext = true;
                break;
            case GachaEffect.EventType.FinishedMovie05 :
                _movieNext = true;
                break;
            case GachaEffect.EventType.AppearedSeed :
                _seedNext = true;
                break;
            case GachaEffect.EventType.OpenedCard :
                _cardNext = true;
                break;
            case GachaEffect.EventType.PlayBGM :
                Debug.LogWarning ("bgmID : " + index);
                if (onPlayBGM != null) {
                    onPlayBGM(index);
                }
                break;
            case GachaEffect.EventType.PlaySE :
                Debug.LogWarning ("soundID : " + index);
                if (onPlaySE != null) {
                    onPlaySE(index);
                }
                break;
        }
    }
    private void OnDestroy()
    {
		GachaEffectEvent.__sendEventDelegate -= ReceiveEvent;
    }
}
