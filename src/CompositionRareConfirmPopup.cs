/*
 * Shows a confirmation popup that lists the chosen material icons and, when the materials look
 * risky, an attention message the user must acknowledge before YES does anything. Each Show method
 * resets its counters, rebuilds the icon grid and computes warning flags, then calls Init only if
 * there is at least one material. Init combines the flags into attentionCheckFlg, builds the
 * message text and makes the popup and mask visible. Setting attentionCheckFlg also sets
 * userCheckFlg to the opposite value, so a warning starts unacknowledged with the YES click guard
 * active. OnPressUserOK toggles that acknowledgment, and OnPressYes invokes toEndCallback and
 * closes only when it is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// スキルブック・アビリティブック使用時の確認ポップアップ.
/// </summary>
public class CompositionRareConfirmPopup : MonoBehaviour {
	/** 閉じたときの呼び出しコールバック型. */
	public delegate void ToEndCallback();

	/** 閉じたときの呼び出しコールバック. */
	public ToEndCallback toEndCallback = null;
	/** マスク. */
	[SerializeField] private GameObject		mask;
	/** タイトル. */
	[SerializeField] private UILabel		TitleLabel = null;
	/** 注意ラベルのスクロールビュー. */
	[SerializeField] private UIScrollView	attentionScrollView = null;
	/** 注意ラベル. */
	[SerializeField] private UILabel		AttentionLabel = null;
	/** アイコングリッド. */
	[SerializeField] private UIGrid			iconGrid = null;
	/** YES ボタンのGameObject. */
	[SerializeField] private GameObject		yesBtn = null;
	/** YES 入力をブロックするためだけの、ボタンと同サイズの BoxCollider持ち GameObject. */
	[SerializeField] private GameObject		yesBtnClickGuard = null;
	/** レア注意チェックボックス. */
	[SerializeField] private GameObject		rareCheckButton = null;
	/** ユーザー注意チェックボタン. */
	[SerializeField] private GameObject		userCheckMark = null;
	/** キャラクター背景. */
	[SerializeField] private GameObject		charBase = null;
	/** アクセサリー背景. */
	[SerializeField] private GameObject		accsBase = null;
	/** アイテム背景. */
	[SerializeField] private GameObject		itemBase = null;

	/** 素材のレア度の規定値 (キャラ). */
	private const int borderRarityChar = 40;
	/** 素材のレア度の規定値 (アクセサリー). */
	private const int borderRarityAccs = 40;
	/** 素材のレア度の規定値 (スキル). */
	private const int borderRaritySkill = 40;

	/** キャラクターの状態. */
	private bool isChar = false;
	/** ブックモード. */
	private bool isBook = false;
	/** レアスキル持ちフラグ. */
	private bool rareCheckFlg = false;
	/** 覚醒モードの自己ID所持フラグ. */
	private bool awakeCheckFlg = false;
	/** ベースが持っている同系統アビリティの中でLv.5以上のものと同じアビリティのマテリアル数. */
	private int  sameGroupAbilitiesCount;
	/** ベースが持っている同系統アビリティの中でLv.5以上のものと同じアビリティのマテリアル数のうち、進化先アビリティがあるもの. */
	private int  notEvolutionCount;
	/** ベースが覚醒用ならtrue.  */
	private bool isAwakeMaterialOnly;
	/** 注意メッセージがある状態かどうか. */
	private bool _attentionCheck = false;
	private bool attentionCheckFlg {
		get {
			return _attentionCheck;
		}
		set {
			_attentionCheck = value;
			rareCheckButton.SetActive( _attentionCheck );
			AttentionLabel.gameObject.SetActive( _attentionCheck );
			// Any new warning state resets the acknowledgment: true means the user must tick the
			// check mark again, and false means YES is usable at once.
			userCheckFlg = !_attentionCheck;
		}
	}
	/** ボタンを押すてくれたか. */
	private bool _userCheck = false;
	private bool userCheckFlg {
		get {
			return _userCheck;
		}
		set {
			_userCheck = value;
			// The guard sits over the YES button, so while the check is off, its collider takes
			// the taps instead of the button.
			yesBtnClickGuard.SetActive( ! _userCheck );
			userCheckMark.SetActive( _userCheck );
		}
	}
	/** 覚醒モード状態. */
	private Composition.AWAKE awakeMode;
	
	/** 'はい' ボタンへの参照. */
	public GameObject okButtonObj {
		get {
			return yesBtn;
		}
	}

	/// <summary>
	/// 素材にキャラクターを利用した時の情報を表示.
	/// </summary>
	public void ShowMaterialCharacters( CompositionData.Char baseChar, List<CharacterIcon.Data> materials, CharacterIconAsset iconAsset, bool book, Composition.AWAKE awake, MasterData.Skill2[] materialAbilities) {
		isChar			= true;
		isBook			= book;
		awakeMode		= awake;
		// The counters are filled only inside the non-empty branch. An empty material list
		// therefore leaves them at zero, and this call does not show the popup.
		notEvolutionCount = 0;
		sameGroupAbilitiesCount = 0;

		if ( 0 < materials.Count ) {
			NGUITools.DestroyChildren( iconGrid.transform );

			foreach (CharacterIcon.Data data in materials) {
				// Each material gets a new charBase instance under the grid, which Init later lays
				// out with Reposition.
				CharacterIconBase iconBase	= NGUITools.AddChild( iconGrid.gameObject, charBase ).GetComponent<CharacterIconBase>();
				iconBase.enbableCollider	= false;	// 親がスクロールビューの場合 attachCollider は使用不可.
				// flock, select and disable are changed on the new Data object built for the icon,
				// not on the material entry in the list.
				CharacterIconBase.Data copy	= new CharacterIconBase.Data( data );
				copy.flock					= 0;
				copy.select					= 0;
				copy.disable				= false;
				iconBase.Init( copy, iconAsset );
			}

			// レア素材の確認.
			rareCheckFlg = materials.Where( s => {
												if ( isBook ) {
													// スキルブックの場合はスキルのレア度で判断.
													MasterData.Skill2 sk = DataManager.instance.GetSkill2( s.skillid );
													return sk != null && (int)sk.rare>=borderRaritySkill;
												}
												return s.rare >= borderRarityChar;
											} 
											).FirstOrDefault() != null;

			// スキルブックは覚醒素材に乗らないので覚醒素材チェックはベース 通常 キャラ 覚醒にするのみ
			awakeCheckFlg = (awakeMode == Composition.AWAKE.OFF && materials.Where( s => s.mid == baseChar.mid ).FirstOrDefault() != null );

			// Lv5以上のアビリティは素材でもアラートを出す
			foreach ( MasterData.Skill2 baseSkill in baseChar.pskills.Where( ability => ( (int)ability.level >= 5 && (int)ability.group != 0 ))) {
				foreach ( MasterData.Skill2 materialSkill in materialAbilities) {
					if ( baseSkill.group != materialSkill.group ) {
						continue;
					}

					// Looks for any master ability in the same group above the base ability's
					// level. Finding none sends the count to notEvolutionCount.
					if ( DataManager.instance.GetGroupSkill2List(baseSkill.group).Where( s => s.level > baseSkill.level).FirstOrDefault() == null ) {
						notEvolutionCount++;
					} else {
						sameGroupAbilitiesCount++;
					}
					break;
				}
			}

			// 素材がフェスか否か
			isAwakeMaterialOnly = materials.Where( m => {
													MasterData.Character origChar = DataManager.instance.GetCharacter( m.mid );
													if (origChar == null) {
														return false;
													} else {
														return ( origChar.type != MasterData.Character.TYPE.AWAKE );
													}
												}).FirstOrDefault() == null;

			Init();
		}
	}

	/// <summary>
	/// 素材にアクセサリーを利用した時の情報を表示.
	/// </summary>
	public void ShowMaterialAccessories( CompositionData.Accessory baseAccs, List<CompositionData.Accessory> materials, AccessoryIconAsset iconAsset, Composition.AWAKE awake) {
		isChar			= false;
		awakeMode		= awake;
		// Clearing the flag here also sets the user check to true. Init then recomputes both from
		// the flags.
		attentionCheckFlg =	false;
		notEvolutionCount = 0;
		sameGroupAbilitiesCount = 0;
		isAwakeMaterialOnly = false;

		if ( 0 < materials.Count ) {
			NGUITools.DestroyChildren( iconGrid.transform );

			foreach ( CompositionData.Accessory data in materials ) {
				AccessoryIconBase iconBase	= NGUITools.AddChild( iconGrid.gameObject, accsBase ).GetComponent<AccessoryIconBase>();
				iconBase.enableCollider		= false;	// 親がスクロールビューの場合 attachCollider は使用不可.
				AccessoryIconBase.Data copy	= new AccessoryIconBase.Data( data );
				copy.flock					= 0;
				copy.select					= 0;
				copy.disable				= false;
				iconBase.Init( copy, iconAsset );
			}

			// レア素材の確認.
			rareCheckFlg = materials.Where( s => s.rare >= borderRarityAccs ).FirstOrDefault() != null;

			// スキルブックは覚醒素材に乗らないので覚醒素材チェックはベース 通常 キャラ 覚醒にするのみ
			awakeCheckFlg = (awakeMode == Composition.AWAKE.OFF && materials.Where( s => s.mid == baseAccs.mid ).FirstOrDefault() != null );

			Init();
		}
	}

	/// <summary>
	/// 素材用のアイテムを利用した時の情報を表示.
	/// </summary>
	public void ShowMaterialItem( List<CompositionData.Item> items, ItemIconAsset iconAsset ) {
		isChar				= false;
		awakeMode			= Composition.AWAKE.OFF;
		attentionCheckFlg	= false;
		notEvolutionCount	= 0;
		sameGroupAbilitiesCount = 0;
		isAwakeMaterialOnly = false;

		if ( 0 < items.Count ) {
			NGUITools.DestroyChildren( iconGrid.transform );

			foreach ( CompositionData.Item param in items ) {
				// Adds one icon per selected unit. An item with select 3 adds three identical
				// icons, and select 0 adds none.
				for ( int i = 0; i < param.select; ++i ) {
					ItemIcon iconBase	= NGUITools.AddChild( iconGrid.gameObject, itemBase ).GetComponent<ItemIcon>();
					iconBase.Init( iconAsset, BonusData.ITEMCATEGORY.ITEM, 0, param.mid );
				}
			}
			// レア度指定は無し.
			rareCheckFlg = false;
			// With both flags false and the counters zeroed above, Init never raises a warning for
			// items.
			awakeCheckFlg = false;

			Init();
		}
	}

	// attentionPanelのlabelに表示するレア度表記を取得.
	private string GetRareString() {
		// Awake mode always reports UR. Otherwise book mode reports S and character or accessory
		// mode reports UR.
		if (awakeMode == Composition.AWAKE.ON) {
			return "UR";
		}
		return isBook ? "S" : "UR";
	}

	// ポップアップ表示処理本体.
	private void Init() {
		// Any one of the four conditions turns the warning on. Through the setter, this also shows
		// the checkbox and label and requires a new acknowledgment.
		attentionCheckFlg	= rareCheckFlg || awakeCheckFlg || notEvolutionCount > 0 || sameGroupAbilitiesCount > 0;
		TitleLabel.text		= Localization.Get( ( awakeMode != Composition.AWAKE.ON ) ? "CMPS_MATERIAL_VIEW" : "CMPS_MATERIAL_VIEW_AWAKE" );
		AttentionLabel.text = string.Empty;

		// When every material is an awake-type character, the message stays empty, even though
		// attentionCheckFlg and its checkbox may still be on.
		if ( !isAwakeMaterialOnly ) {
			if ( rareCheckFlg ) {
				AttentionLabel.text = Localization.Format( "CMPS_ATTENTION_RARE_FORMAT", GetRareString() );
			}
			if ( awakeCheckFlg ) {
				// A newline is added only when text already exists, so messages are joined without
				// a leading blank line.
				if ( !string.IsNullOrEmpty( AttentionLabel.text ) ) {
					AttentionLabel.text += "\n";
				}
				AttentionLabel.text += Localization.Get ( "CMPS_ATTENTION_AWAKE" );
			}
			if ( sameGroupAbilitiesCount > 0 ) {
				if ( !string.IsNullOrEmpty( AttentionLabel.text ) ) {
					AttentionLabel.text += "\n";
				}
				AttentionLabel.text += Localization.Get ( "CMPS_ATTENTION_LV5" );
			}
			if ( notEvolutionCount > 0 ) {
				if ( !string.IsNullOrEmpty( AttentionLabel.text ) ) {
					AttentionLabel.text += "\n";
				}
				AttentionLabel.text += Localization.Get ( "CMPS_ATTENTION_LV5_NO_EVO" );
			}
		}

		if ( attentionCheckFlg ) {
			// The title moves up to leave room for the attention area below it.
			TitleLabel.transform.localPosition = new Vector3( 0f, 340f, 0f );
		} else {
			TitleLabel.transform.localPosition = new Vector3( 0f, 200f, 0f );
		}

		iconGrid.Reposition();
		gameObject.SetActive( true );
		mask.gameObject.SetActive( true );
		// Resetting after the text is rebuilt makes the message start from the top of its scroll
		// view.
		attentionScrollView.ResetPosition();
	}

	/// <summary>
	/// OKにチェックを入れる・外す.
	/// </summary> 
	public void OnPressUserOK() {
		// Each press flips the acknowledgment and, through the setter, the guard and the check
		// mark together.
		userCheckFlg = ! userCheckFlg;
	}

	/// <summary>
	/// OKボタン押下.
	/// </summary>
	public void OnPressYes() {
		// ユーザーチェックしない限り押せない.
		if ( userCheckFlg ) {
			// The callback runs before the popup hides. Without the user check, pressing does
			// nothing at all.
			if ( toEndCallback != null ) {
				toEndCallback.Invoke();
			}
			gameObject.SetActive( false );
			mask.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// NOボタン押下.
	/// </summary>
	public void OnPressPopupClose( GameObject obj ) {
		// Hides the object passed in, together with the mask, and does not run toEndCallback.
		obj.SetActive( false );
		mask.gameObject.SetActive( false );
	}
}
