using UnityEngine;

/// <summary>
/// 合成画面 アクセサリ強化完了画面制御
/// </summary>
public class CompositionAccsResult : CompositionContents
{
	/// <summary> アクセサリー画像 </summary>
	[SerializeField]
	private UITexture accsTexture;
	/// <summary> タイトル名のラベル </summary>
	[SerializeField]
	private UILabel titleName;
	/// <summary> アクセサリ名のラベル </summary>
	[SerializeField]
	private UILabel accsName;
	/// <summary> ベースアクセアイコン </summary>
	[SerializeField]
	private AccessoryIconBase accsIcon;

	/// <summary> アクセサリのHPのラベル </summary>
	[SerializeField]
	private UILabel hp;
	/// <summary> アクセサリのHPPlusのラベル </summary>
	[SerializeField]
	private UILabel hpPlus;
	/// <summary> アクセサリのATKのラベル </summary>
	[SerializeField]
	private UILabel atk;
	/// <summary> アクセサリのATKPlusのラベル </summary>
	[SerializeField]
	private UILabel atkPlus;
	/// <summary> アクセサリのDEFのラベル </summary>
	[SerializeField]
	private UILabel def;
	/// <summary> アクセサリのDEFPlusのラベル </summary>
	[SerializeField]
	private UILabel defPlus;
	/// <summary> アクセサリのAGIのラベル </summary>
	[SerializeField]
	private UILabel agi;
	/// <summary> アクセサリのAGIPlusのラベル </summary>
	[SerializeField]
	private UILabel agiPlus;
	/// <summary> アクセサリのLvのラベル </summary>
	[SerializeField]
	private UILabel lv;
	/// <summary> アクセサリのMaxLvのラベル </summary>
	[SerializeField]
	private UILabel maxLv;
	/// <summary> 覚醒回数スプライト </summary>
	[SerializeField]
	private UISprite awakeSprite;

	/// <summary> アクセサリのスキルのプレート </summary>
	[SerializeField]
	private UISprite plateSprite;
	/// <summary> アクセサリのスキルのレア度 </summary>
	[SerializeField]
	private UISprite rareSprite;
	/// <summary> アクセサリのスキルのラベル </summary>
	[SerializeField]
	private UILabel skillNameLabel;
	/// <summary> アクセサリのスキルの詳細 </summary>
	[SerializeField]
	private UILabel skillInfoLabel;

	/// <summary> 「次へ」のラベル </summary>
	[SerializeField]
	private UILabel nextLabel;

	/// <summary> 図鑑などで使用しているマイナス用の色.	</summary>
	private Color minusColor = new Color32(0xBC, 0xF1, 0xFF, 0xFF);

	/// <summary> アクセサリー画像のファイルパス </summary>
	private string accsTextureAssetName;
	/// <summary> スクロールビュー </summary>
	[SerializeField]
	private UIScrollView scrollView;
	/// <summary> スクロールバー </summary>
	[SerializeField]
	private UIScrollBar scrollBar;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="comp">Comp.</param>
	public override void Init(Composition comp)
	{
		base.Init(comp);
	}

	/// <summary>
	/// AssetBundle追加
	/// </summary>
	/// <param name="loader">Loader.</param>
	public override void AddAsset(AssetBundleLoader loader)
	{
		// ベース画像を追加
		accsTextureAssetName = "accs_illust/" + accExeData.baseAccs.mid;
		// The base accessory id is queued on the icon asset as well, so the icon built in Show can
		// load its image.
		accsAsset.AddLoadMasterId(accExeData.baseAccs.mid);
		loader.Add(accsTextureAssetName);
	}

	/// <summary>
	/// 画面表示
	/// </summary>
	/// <param name="loader">Loader.</param>
	/// <param name="callback">Callback.</param>
	public override void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		base.Show(loader, callback);
		// The large image comes from the bundle whose name AddAsset stored in
		// accsTextureAssetName.
		accsTexture.mainTexture = loader.LoadObject(accsTextureAssetName,"N.png") as Texture2D;
		nextLabel.text = Localization.Get(awakeMode == Composition.AWAKE.ON ? "CMPS_CONTINUE_AWAKE" : "CMPS_CONTINUE_ENHANCE");

		// エクセスのセグ情報をベースにアイコンを生成
		AccessoryIconBase.Data accsData = new AccessoryIconBase.Data(accExeData.baseAccs);
		accsIcon.Init(accsData, accsAsset);

		MasterData.Equipment masterData = DataManager.instance.GetEquipment(accExeData.baseAccs.mid);
		if(masterData !=null)
		{
			titleName.text = string.Empty;
			accsName.text = masterData.name;
		}
		else
		{
			titleName.text = string.Empty;
			accsName.text = "--";
		}
		//------------------------------
		// スキル表示
		//------------------------------
		MasterData.Skill2 skill2 = accExeData.baseAccs.skill2;
		if(skill2 != null)
		{
			plateSprite.gameObject.SetActive(true);
			skillInfoLabel.gameObject.SetActive(true);

			// 属性による色合指定
			plateSprite.spriteName = CommonAtlasSprite.SkillPlateName(skill2.attr, true);
			// レアリティ文字サイズ・色調補正	
			rareSprite.spriteName  = CommonAtlasSprite.SkillRareSpriteName(skill2.rare, true);

			// スキル名
			skillNameLabel.text = skill2.name;
			// スキル詳細
			string skillInfo = string.Empty;
			// Skill info entries are 1-based in GetSkillInfo, so the loop passes i+1 for indices 0
			// to Count-1.
			for(int i = 0; i < skill2.info.Count; i++)
			{
				skillInfo += skill2.GetSkillInfo(i+1) + System.Environment.NewLine;
			}
			skillInfoLabel.text = skillInfo;

			// This runs after the text is set, so the collider and scroll view are sized to the
			// new line count.
			standbyShowingSkillDescriptions();
		}
		
		else
		{
			plateSprite.gameObject.SetActive(false);
			skillInfoLabel.gameObject.SetActive(false);
		}

		//-------------------
		// アクセサリ情報
		//-------------------
		hp.text = accExeData.baseAccs.hp.ToString();
		atk.text = accExeData.baseAccs.offense.ToString();
		def.text = accExeData.baseAccs.defense.ToString();
		agi.text = accExeData.baseAccs.agility.ToString();
		lv.text = string.Format("Lv{0}/", accExeData.baseAccs.level);
		maxLv.text = accExeData.baseAccs.maxlevel.ToString();

		// 覚醒回数
		awakeSprite.spriteName = "revo_" + accExeData.baseAccs.awake;


		//-------------------------------
		// 強化で増えた分の表示
		//-------------------------------
		if(accExeData.up_info != null)
		{
			hpPlus.text = GetParamString(accExeData.up_info.up_hp);
			atkPlus.text = GetParamString(accExeData.up_info.up_atk);
			defPlus.text = GetParamString(accExeData.up_info.up_def);
			agiPlus.text = GetParamString(accExeData.up_info.up_agi);

			// Only negative gains are recoloured; positive values get their colour from markup in
			// GetParamString.
			if(accExeData.up_info.up_hp < 0) {
				hpPlus.color = minusColor;
			}
			if(accExeData.up_info.up_atk < 0) {
				atkPlus.color = minusColor;
			}
			if(accExeData.up_info.up_def < 0) {
				defPlus.color = minusColor;
			}
			if(accExeData.up_info.up_agi < 0) {
				agiPlus.color = minusColor;
			}
		}
		else
		{
			// With no upgrade info, the gain labels are blanked.
			hpPlus.text = string.Empty;
			atkPlus.text = string.Empty;
			defPlus.text = string.Empty;
			agiPlus.text = string.Empty;
		}
	}

	/// <summary>
	/// 「続ける」押下
	/// </summary>
	public void OnClickNext()
	{
		// The base accessory's eid is passed on, so the next step can continue with the same
		// accessory.
		OnFinish(accsConfirmData.baseAccs.eid);
	}

	/// <summary>
	/// 「もどる」押下
	/// </summary>
	public void OnClickTop()
	{
		OnFinish();
	}

	/// <summary>
	/// パラメータ文字列を取得
	/// </summary>
	/// <returns>The parameter string.</returns>
	/// <param name="param">Parameter.</param>
	private string GetParamString(int param)
	{
		// A zero gain shows nothing, a positive one shows in red with a "+", and a negative one
		// keeps its own minus sign in the minusColor tone.
		if(param == 0)
		{
			return string.Empty;
		}

		if(param > 0)
		{
			return string.Format("[FF0000]{0}{1}[-]", "+", param);
		}
		return string.Format("[BCF1FFFF]{0}[-]", param);
	}	

	/// <summary>
	/// 下部スキル表示の機能の調整.
    /// コライダーやスクロールビュー・スクロールバーの挙動を設定する.
    /// 特に行数が増えた場合にスクロールやコライダー指定がされないので設定するのが目的.
	/// </summary>
	private void standbyShowingSkillDescriptions() {
	
		// コライダー 
		skillInfoLabel.ResizeCollider();
		// スクロールビュー
		scrollView.ResetPosition ();
		// スクロールバー.
		scrollBar.value = 0f;
	}
}
