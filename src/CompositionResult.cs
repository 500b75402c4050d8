/*
 * Shows the result of a composition for the base character in exeData: the illustration and
 * optional background animation, stats with their gains, medals, and the ability and skill slots.
 * After filling these in, Show either opens the continue confirmation or calls OnContinueConfirm
 * directly. That handler rebuilds the selection state and, outside awake mode, drives
 * ShowSkillSelect, which asks for skills first, then abilities, then a final confirmation.
 * OnSelectConfirm looks for obtained entries left unselected and may route through a warning popup
 * before OnSetSkills sends the chosen ids to the server. The response replaces exeData's
 * abilities, skills and books, refreshes the slots, and either opens the skill-book confirmation
 * or releases the mask.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 合成結果.
/// </summary>
public class CompositionResult : CompositionContents {
	/// <summary>
	/// Pairs an obtained entry with whether it is a skill or an ability. The type defaults to
	/// SKILL.
	/// </summary>
	internal class SkillItem {
		public CompositionData.CompositionExecute.Skill_and_New		data;
		public Composition.TYPE type = Composition.TYPE.SKILL;

		public SkillItem( Composition.TYPE type, CompositionData.CompositionExecute.Skill_and_New data )
		{
			this.type = type;
			this.data = data;
		}
	}

	/** 背景テクスチャ. */
	[SerializeField] private UITexture						backTexture;
	/** キャラテクスチャ. */
	[SerializeField] private UITexture						charTexture;
	/** CHARA's NAME. */
	[SerializeField] private UILabel						titleName;
	/** CHARACTER'S SECONDE NAME. */
	[SerializeField] private UILabel						charName;
	/** キャラアイコン.  */
	[SerializeField] private CharacterIconBase				charIcon;
	/** HP表示. */
	[SerializeField] private UILabel						hp;
	/** HP表示. */
	[SerializeField] private UILabel						hpPlus;
	/** ATK表示. */
	[SerializeField] private UILabel						atk;
	/** ATK表示. */
	[SerializeField] private UILabel						atkPlus;
	/** DEFN表示. */
	[SerializeField] private UILabel						def;
	/** DEFN表示. */
	[SerializeField] private UILabel						defPlus;
	/** AGIL表示. */
	[SerializeField] private UILabel						agi;
	/** AGIL表示. */
	[SerializeField] private UILabel						agiPlus;
	/** レベル表示. */
	[SerializeField] private UILabel						lv;
	/** 最大レベル表示. */
	[SerializeField] private UILabel						maxLv;
	/** 上がったレベルの表示. */
	[SerializeField] private UILabel						upLv;
	/** 入手メダル数. */
	[SerializeField] private UILabel						medalLabel;
	/** メダル表示パネル. */
	[SerializeField] private GameObject						medalPanel;
	/** 取得したアビリティ表示. */
	[SerializeField] List<CompositionResultItem>			abilities;
	/** 取得したスキル表示. */
	[SerializeField] List<CompositionResultItem>			skills;
	/** 画面暗転用マスク. */
	[SerializeField] private GameObject						popupMask;
	/** アビリティ上書き選択ポップアップ. */
	[SerializeField] private CompositionAbilitySelect		skillSelectPopup;
	/** スキル入れ替え確認ポップアップ. */
	[SerializeField] private CompositionSkillSelectConfirm	skillSelectConfirmPopup;
	/** スキルブック選択確認ポップアップ. */
	[SerializeField] private CompositionSkillBookConfirm	skillBooktConfirmPopup;
	/** 警告最終確認ポップアップ. */
	[SerializeField] private CompositionSkillBookWarning	skillWarningPopup;
	/** 空き枠の警告最終確認ポップアップ. */
	[SerializeField] private CompositionSkillBookWarningVer2	skillWarningPopup2;
	/** キャラマスク. */
	[SerializeField] private UI2DSprite						maskSprite;
	/** スパインアニメーション. */
	[SerializeField] private SpineUtility					spine;
	/** 次へボタンラベル. */
	[SerializeField] private UILabel						nextLabel;
	/** スキル入れ替え確認ポップアップを出した時のOKボタン. */
	[SerializeField] private GameObject						confirmOKButton;
	/** 素材が5枚使用時のポップアップ. */
	[SerializeField] private CompositionContinueConfirm		continueConfirm;
	/** メダル獲得確率上昇ラベル.	 */
	[SerializeField] private UILabel						bonusLabel;

	/** ロード対象のキャラ背景テクスチャ. */
	string charTextureAssetName;

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Init( Composition comp ) {
		base.Init( comp );
		// Both popups report back into this class: a finished selection re-enters ShowSkillSelect
		// through OnSelectedSkill, and the confirmation goes to OnSelectConfirm.
		skillSelectPopup.onSelected			= OnSelectedSkill;
		skillSelectConfirmPopup.onConfirm	= OnSelectConfirm;
	}

	/// <summary>
	/// 必要アセット登録.
	/// </summary>
	public override void AddAsset( AssetBundleLoader loader ) {
		// The illustration bundle name comes from the base character's master id, for example mid
		// 1234 gives char_illust/1234. Show later reads N.png from that name on the same loader,
		// and the background effect bundle added below must also be registered here.
		charTextureAssetName = "char_illust/" + exeData.baseChara.mid;
		charaAsset.AddLoadMasterId( exeData.baseChara.mid );
		loader.Add( charTextureAssetName );
		loader.Add("common/char_bg_effect_1");
	}

	/// <summary>
	/// Returns a name only for characters whose master record is of NORMAL type, in the form
	/// detail_&lt;attr&gt;_&lt;rarity&gt;. Any other type, or a missing record, gives null, and
	/// Show then hides both the animation and the mask sprite.
	/// </summary>
	string BackEffectAnimationName() {
		MasterData.Character baseChar = DataManager.instance.GetCharacter( exeData.baseChara.mid );

		if (baseChar != null && (int)baseChar.type == (int)MasterData.Character.TYPE.NORMAL)
		{
			string attrname = CommonAtlasSprite.AttrName(exeData.baseChara.attr);
			string rarityname = CommonAtlasSprite.CharRarityName(exeData.baseChara.rare, false);
			return string.Format("detail_{0}_{1}", attrname, rarityname);
		}
		
		return null;
	}

	/// <summary>
	/// 表示.
	/// </summary>
	public override void Show( AssetBundleLoader loader, OnFinishCallback callback ) {
		base.Show( loader, callback );

		nextLabel.text = Localization.Get( awakeMode != Composition.AWAKE.ON ? "CMPS_CONTINUE_ENHANCE" : "CMPS_CONTINUE_AWAKE" );

		// Achievements are skipped in the tutorial. The composite count is added only for a
		// non-awake character composition.
		if ( !MonoSingleton<ProtocolManager>.instance.isTutorial ) {
			// レベル進化完了実績判定.
			GPGSAchievement.CountPlus(GPGSAchievement.AchieveType.CARD_LV_MAX);
			// 通常の合成成功に対する実績判定.
			if ( awakeMode == Composition.AWAKE.OFF && cmpMode == Composition.MODE.CHARACTER ) {
				// 3回焼却実績判定.
				GPGSAchievement.CountPlus(GPGSAchievement.AchieveType.COMPOSITE_CARD_3_TIMES);
			}
		}

		// キャラクター背景.
		string animationName = BackEffectAnimationName();

		if (!string.IsNullOrEmpty(animationName))
		{
			spine.gameObject.SetActive(true);
			// Loads the char_bg_effect_1 bundle registered in AddAsset, so AddAsset must have run
			// on this loader before Show.
			spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("common/char_bg_effect_1", "motion"), loader), string.Empty, SpineUtility.spineShaderame, 1);
			spine.sortingOrder = 3;
			spine.SetAnimation(animationName, true);

			maskSprite.gameObject.SetActive(true);
			// Each Show assigns a new material with the sprite-mask shader. stencilNumber 1 is set
			// only when the shader exposes that property.
			maskSprite.material					= new Material( Shader.Find( SpineUtility.spriteMaskShaderame ) );
			if (maskSprite.material.HasProperty("stencilNumber")) {
				maskSprite.material.SetInt("stencilNumber", 1);
			}
		}
		else
		{
			spine.gameObject.SetActive(false);
			maskSprite.gameObject.SetActive(false);
		}

		// キャラクターテクスチャ.
		charTexture.mainTexture	= loader.LoadObject( charTextureAssetName, "N.png" ) as Texture2D;
		// キャラアイコン.
		CharacterIconBase.Data copyData	= new CharacterIconBase.Data( exeData.baseChara );
		charIcon.Init( copyData, charaAsset );

		// メダル取得数.
		if ( exeData.medal != 0 ) {
			// The panel appears only for a nonzero medal count. The bonus label appears when
			// medal_hit_flg is nonzero.
			medalPanel.gameObject.SetActive( true );
			medalLabel.text = string.Format( "+{0}", exeData.medal );
			bonusLabel.gameObject.SetActive(exeData.medal_hit_flg != 0);
		} else {
			medalPanel.gameObject.SetActive( false );
		}

		// 名前関連は master から.
		MasterData.Character chara	= DataManager.instance.GetCharacter( exeData.baseChara.mid );
		// A missing master record shows -- for both names instead of leaving old text.
		if (chara != null) {
			titleName.text = chara.byword;
			charName.text = chara.name;
		}else{
			titleName.text = "--";
			charName.text = "--";
		}

		// ステータス情報.
		hp.text		= exeData.baseChara.hp.ToString();
		atk.text	= exeData.baseChara.offense.ToString();
		def.text	= exeData.baseChara.defense.ToString();
		agi.text	= exeData.baseChara.agility.ToString();
		lv.text		= string.Format( "Lv.{0}/", exeData.baseChara.level );
		maxLv.text	= exeData.baseChara.maxlevel.ToString();
		// Each gain shows as (+n) only when it is positive; a zero or negative gain, or missing
		// up_info, leaves the label empty. Example: up_lv 3 gives (+3), and up_lv 0 gives an empty
		// string.
		if ( exeData.up_info != null ) {
			upLv.text	= exeData.up_info.up_lv <= 0 ? string.Empty : string.Format( "(+{0})", exeData.up_info.up_lv );
			hpPlus.text	= exeData.up_info.up_hp <= 0 ? string.Empty : string.Format( "(+{0})", exeData.up_info.up_hp );
			atkPlus.text= exeData.up_info.up_atk <= 0 ? string.Empty : string.Format( "(+{0})", exeData.up_info.up_atk );
			defPlus.text= exeData.up_info.up_def <= 0 ? string.Empty : string.Format( "(+{0})", exeData.up_info.up_def );
			agiPlus.text= exeData.up_info.up_agi <= 0 ? string.Empty : string.Format( "(+{0})", exeData.up_info.up_agi );
		} else {
			upLv.text	= string.Empty;
			hpPlus.text	= string.Empty;
			atkPlus.text= string.Empty;
			defPlus.text= string.Empty;
			agiPlus.text= string.Empty;
		}

		// Ability rows past the obtained count are hidden, whereas the skill rows below stay
		// active and only get null data.
		for ( int i = 0; i < abilities.Count; i++ ) {
			if ( i < exeData.abilities.Count ) {
				abilities[ i ].gameObject.SetActive( true );
				abilities[ i ].data = exeData.abilities[i];
			} else {
				abilities[ i ].gameObject.SetActive( false );
			}
		}
		for ( int i = 0; i < skills.Count; i++ ) {
			if ( i < exeData.skills.Count ) {
				skills[ i ].data = exeData.skills[i];
			} else {
				skills[ i ].data = null;
			}
		}
		// The mask stays up through the whole selection flow. It is released by
		// OnSkillBookConfirmFinished, by the awake path without books, or by the set-skill
		// response when no books came back.
		popupMask.SetActive( true );

		// スキルセット継続の場合は継続や破棄について確認ダイアログが出る
		if (skillSetContinue)
		{
			// The flag is cleared before showing, so a later Show calls OnContinueConfirm directly
			// unless the flag is set again.
			skillSetContinue = false;
			continueConfirm.Show(exeData.baseChara, charaAsset, OnContinueConfirm);
		}
		else
		{
			// 直接合成の場合はイベントハンドラを呼ぶ
			OnContinueConfirm();
		}
	}

	/// <summary>
	/// スキルセットの確認ポップアップでOKかRestartのボタンが押されたときのイベントハンドラ
	/// </summary>
	private void OnContinueConfirm()
	{
		// The selection on exeData is rebuilt first, so that InitSelectStatus judges the done
		// steps against fresh data.
		exeData.initSelect = false;
		exeData.CreateInitialSelect();
		// 表示ステータスを初期化.
		InitSelectStatus();

		// In awake mode no skill selection runs. Only books trigger the book confirmation;
		// otherwise the mask is simply lifted.
		if (awakeMode == Composition.AWAKE.ON)
		{
			if (exeData.ability_books.Count > 0 || exeData.skill_books.Count > 0)
			{
				skillBooktConfirmPopup.Show(this, OnSkillBookConfirmFinished);
			}
			else
			{
				popupMask.SetActive(false);
			}
		}
		else
		{
			ShowSkillSelect();
		}
	}

	// スキルブック種類の選択確認が完了した.
	void OnSkillBookConfirmFinished() {
		skillBooktConfirmPopup.Hide();
		popupMask.SetActive( false );
	}

	/// <summary>
	/// スキルの表示ステータスを初期化.
	/// </summary>
	void InitSelectStatus() {
		skillSelectPopup.Hide();
		skillSelectConfirmPopup.Hide();

		// A step counts as done when nothing was obtained or the server marked it skipped, and
		// ShowSkillSelect then passes over it.
		if ( exeData.abilities.Count == 0 || exeData.ability_skip != 0 ) {
			// スキルが入荷されていないorスキップしている場合はそこだけ先に完了している.
			exeData.abilitySelected	= true;
		} else {
			exeData.abilitySelected	= false;
		}
		if ( exeData.skills.Count == 0 || exeData.skill_skip != 0 ) {
			// スキルが入荷されていないorスキップしている場合はそこだけ先に完了している.
			exeData.skillSelected	= true;
		} else {
			exeData.skillSelected	= false;
		}
	}

	/// <summary>
	/// スキル一覧を表示.
	/// </summary>
	private void ShowSkillSelect() {
		// Each call shows the first unfinished step. The popup reports back through
		// OnSelectedSkill, which calls this again, so the steps chain: skills, then abilities,
		// then an automatic OK when both were skipped, or the confirmation popup otherwise.
		if ( ! exeData.skillSelected ) {
			// スキルが入荷されたら.
			skillSelectPopup.Hide();
			skillSelectPopup.Show( Composition.TYPE.SKILL, exeData );
		} else if ( ! exeData.abilitySelected ) {
			// スキルが入荷していないか確認したら.
			skillSelectPopup.Hide();
			skillSelectPopup.Show( Composition.TYPE.ABILITY, exeData );
		} else if ( exeData.ability_skip != 0 && exeData.skill_skip != 0 ) {
			// スキル全てスキップしたら.
			OnSelectConfirm(true);
		} else {
			// スキルが入荷された場合は状況の確認のため表示.
			skillSelectConfirmPopup.Show();
		}
	}

	/// <summary>
	/// スキル/アビリティ選択後の授受.
	/// </summary>
	public void OnSelectedSkill() {
		ShowSkillSelect();
		// In the tutorial the item callback fires after the flow has advanced to the next step.
		if ( MonoSingleton<ProtocolManager>.instance.isTutorial && skillSelectPopup.onSelectItem != null ) {
			// チュートリアルの場合は終了時に通知.
			skillSelectPopup.onSelectItem();
		}
	}

	/// <summary>
	/// スキルの選択が確定.
	/// </summary>
	public void OnSelectConfirm( bool ok ) {
		if ( ok ) {
			// Collects obtained entries that have master data but are not among the selected ones,
			// meaning they would be left out.
			List<CompositionData.CompositionExecute.Skill_and_New> blankAbilities = new List<CompositionData.CompositionExecute.Skill_and_New>();
			List<CompositionData.CompositionExecute.Skill_and_New> blankSkills = new List<CompositionData.CompositionExecute.Skill_and_New>();

			foreach (CompositionData.CompositionExecute.Skill_and_New	skill in exeData.abilities)
			{
				if (!exeData.selectedAbilities.Contains(skill) && skill.master != null)
				{
					blankAbilities.Add(skill);
				}
			}
			foreach (CompositionData.CompositionExecute.Skill_and_New skill in exeData.skills)
			{
				if (!exeData.selectedSkills.Contains(skill) && skill.master != null)
				{
					blankSkills.Add(skill);
				}
			}
			
			if (blankAbilities.Count > 0 || blankSkills.Count > 0)
			{
				skillSelectConfirmPopup.Hide();

				// isBlankDisposal chooses which warning popup appears. Both report the user's
				// answer through OnSetSkills.
				if (exeData.isBlankDisposal)
				{
					skillWarningPopup2.Show(exeData, blankAbilities, blankSkills, OnSetSkills);
				}
				else
				{
					skillWarningPopup.Show(exeData, blankAbilities, blankSkills, OnSetSkills);
				}

				return;
			}
		}

		// Reached when ok is false or when nothing was left unselected. No blank ids are passed in
		// either case.
		OnSetSkills(ok, null);
	}

	private void OnSetSkills(bool ok, int[] salvageIds)
	{
		if (ok)
		{
			// Both warning popups are hidden, whichever one was used.
			skillWarningPopup.Hide();
			skillWarningPopup2.Hide();

			// スキル反映.
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.request.param.Add( "cid", exeData.baseChara.cid );				// ベースとなるキャラクターのユーザー固有ID.
			// 先にアビリティ、後にスキルの順.
			List<string> setAbilityList	= new List<string>();
			List<string> setSkillList	= new List<string>();
			// Entries without master data are skipped, so each list holds only master ids as
			// strings.
			foreach ( CompositionData.CompositionExecute.Skill_and_New ability in exeData.selectedAbilities ) {
				if ( ability.master != null ) {
					setAbilityList.Add( ability.master.id.ToString() );
				}
			}
			foreach ( CompositionData.CompositionExecute.Skill_and_New skill in exeData.selectedSkills ) {
				if ( skill.master != null ) {
					setSkillList.Add( skill.master.id.ToString() );
				}
			}
			service.request.param.Add( "abilities", setAbilityList );						// アビリティにしたいアビリティマスターの .id の配列.
			service.request.param.Add( "skills", setSkillList );							// スキルにしたいスキルマスターの .id の配列.

			// 空き枠分解用に必要なスキルのIDを送る
			if (salvageIds != null)
			{
				// blanks is sent only when a warning popup supplied ids.
				service.request.param.Add( "blanks", salvageIds );						// 分解したいスキルブックパーツIDの配列
			}
			
			// チュートリアル時は別のプロトコルを呼ぶ.
			if ( MonoSingleton<ProtocolManager>.instance.isTutorial ) {
				// Tutorial and normal play use different endpoints with the same parameters.
				service.url = "tutorial/composition/setskill/";
			} else {
				service.url = "composition/setskill/";
			}
			service.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response) {
				object obj;
				Dictionary<string, object> dic = response.responseObject.param;
				// アビリティ.
				exeData.abilities.Clear();
				if ( dic.TryGetValue( "abilities", out obj ) == true ) {
					foreach ( object skill in obj as object[] ) {
						exeData.abilities.Add( new CompositionData.CompositionExecute.Skill_and_New( skill as IDictionary<string,object> ) );
					}
				}
				exeData.skills.Clear();
				if ( dic.TryGetValue( "skills", out obj ) == true ) {
					foreach ( object skill in obj as object[] ) {
						exeData.skills.Add( new CompositionData.CompositionExecute.Skill_and_New( skill as IDictionary<string,object> ) );
					}
				}

				// Books are replaced only when the response contains the key. Otherwise the
				// previous skill_books and ability_books stay.
				if (dic.TryGetValue("books", out obj))
				{
					exeData.skill_books.Clear();
					exeData.ability_books.Clear();

					foreach (int bookId in from o in obj as object[] select int.Parse(o.ToString()))
					{
						MasterData.Skill2 masterData = DataManager.instance.GetSkill2(bookId);

						// Master type 1 goes to skill books, and every other type goes to ability
						// books.
						if (masterData.type == 1)
						{
							exeData.skill_books.Add(new CompositionData.SkillBookInfo(masterData));
						}
						else
						{
							exeData.ability_books.Add(new CompositionData.SkillBookInfo(masterData));
						}
					}
				}

				for ( int i = 0; i < abilities.Count; i++ ) {
					if ( i < exeData.abilities.Count ) {
						abilities[ i ].gameObject.SetActive( true );
						abilities[ i ].data = exeData.abilities[i];
					} else {
						abilities[ i ].gameObject.SetActive( false );
					}
				}
				for ( int i = 0; i < skills.Count; i++ ) {
					if ( i < exeData.skills.Count ) {
						skills[ i ].data = exeData.skills[i];
					} else {
						skills[ i ].data = null;
					}
				}
				// ローディング解除.
				MonoSingleton<SceneManager>.instance.HideLoading( 0f, false );
				// Both selection popups are closed because the server's lists are now final.
				skillSelectPopup.Hide();
				skillSelectConfirmPopup.Hide();

				// Any book returned opens the book confirmation, and that popup's finish handler
				// releases the mask.
				if (exeData.skill_books.Count > 0 || exeData.ability_books.Count > 0)
				{
					skillBooktConfirmPopup.Show(this, OnSkillBookConfirmFinished);
				}
				else
				{
					popupMask.SetActive( false );
				}

				if ( MonoSingleton<ProtocolManager>.instance.isTutorial && skillSelectPopup.onSelectItem != null ) {
					// チュートリアルの場合は終了時に通知.
					skillSelectPopup.onSelectItem();
				}
			};
			// エラー時には再送しない.
			service.isLoading = false;
			// The request is sent, then the loading indicator is shown. The response handler hides
			// it again.
			ProtocolManager.Request( service );
			// 読み込み.
			MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0f );

		} else {
			// 未選択あり.
			InitSelectStatus();
			// With ok false, the selection state is reset and the flow restarts at the first
			// unfinished step.
			ShowSkillSelect();
		}
	}

	/// <summary>
	/// 続ける.
	/// </summary>
	public void OnClickRestart() {
		// 合成開始へ戻す.
		OnFinish( exeData.baseChara.cid );
	}

	/// <summary>
	/// TOP に戻る.
	/// </summary>
	public void OnClickTop() {
		// Passes null where OnClickRestart passes the base character's cid.
		OnFinish( null );
	}

	/// <summary>
	/// スキル一覧で1つスキルを選択された時のコールバックを登録.
	/// </summary>
	public void SetOnSelectCallback( CompositionAbilitySelect.OnSelectItem callback ) {
		// The stored callback is fired in the tutorial by OnSelectedSkill and by the set-skill
		// response.
		skillSelectPopup.onSelectItem = callback;
	}
	/// <summary>
	/// 選択されたスキル以外を移動して非表示にする.
	/// </summary>
	public void MoveSkillList( CompositionAbilitySelect.OnFinishedMove callback ) {
		skillSelectPopup.MoveSkillList( callback );
	}
	/// <summary>
	/// スキル選択で選択された要素を返す.
	/// </summary>
	public GameObject GetSelectSkill() {
		return skillSelectPopup.GetSelectSkill();
	}
	/// <summary>
	/// スキル一覧の確定ボタンのGameObjectを返す.
	/// </summary>
	public GameObject SkillSetOKButton() {
		return skillSelectPopup.GetOKButton();
	}
	/// <summary>
	/// スキル入れ替え確認ポップアップのOKボタンのGameObjectを返す.
	/// </summary>
	public GameObject ConfirmOKButton() {
		// Returns the serialized reference held here rather than asking the confirmation popup.
		return confirmOKButton;
	}
}
