/*
 * Builds the awakening confirmation screen. Depending on cmpMode, Show displays either the base
 * accessory or the base character. It fills the icon grid with the materials and sets the level,
 * name, owned gran and price. The exec button is enabled only when the price fits the gran. Text
 * lines are gathered in itemData: first the level limit change, then the ability evolutions,
 * skills and abilities. A wrap scroll content shows them, with OnInitializeItem filling each row
 * by its real index. The rookie bonus changes the balloon text and the price color, and
 * OnClickExec reports completion.
 */
using System.Collections.Generic;
using UnityEngine;

public class CompositionAwakeConfirm : CompositionContents
{
	public CharacterIconBase baseCharaItem;
	public AccessoryIconBase baseAccsItem;
	public GameObject charaPrefab;
	public GameObject accsPrefab;
	public GameObject textPrefab;
	public UIGrid iconGrid;
	public UIScrollView scrollView;
	public UISlider slider;
	public UILabel basename;
	public UILabel baselevel;
	public UILabel need_gran;
	public UILabel granNum;
	public Commons.LongTap execButton;

	/// <summary>ご褒美バブルを制御するオブジェクト標準のバブル</summary>
	public UIBalloon		rookieBonusMessage;
	/// <summary>ご褒美バブル用のわかばマーク</summary>
	public UISprite			wakabaMark;

	/// <summary>
	/// Lines shown in the scroll list. Cleared on each Show and read by OnInitializeItem through
	/// realIndex.
	/// </summary>
	List<string> itemData = new List<string>();

	#region GrantLabelColor
	Color granLabelColorDefault	  = new Color(0.3137255f, 0.19607843f, 0.0f);
	Color granLabelColorRookieBonus = new Color(0.0f, 0.5882353f, 0.0f);
	#endregion GrantLabelColor

	void Awake()
	{
		// Runs once on Awake, before any Show.
		scrollView.GetComponent<UIScrollContent>().SaveCurrentPosition();
	}

	public override void Init (Composition comp)
	{
		base.Init(comp);
	}

	public override void Show (AssetBundleLoader loader, OnFinishCallback callback)
	{
		base.Show(loader, callback);
		// Show can run more than once, so the previous icons and lines are removed first.
		NGUITools.DestroyChildren(iconGrid.transform);
		itemData.Clear ();

		CompositionData.AwakeInfo awakeInfo = null;
		bool isRookieBonusAvailable = false;
		string rookieBonusMessage = null;

		if (cmpMode == Composition.MODE.ACCESSORY)
		{
			baseCharaItem.gameObject.SetActive (false);
			baseAccsItem.gameObject.SetActive (true);

			baseAccsItem.Init (accsConfirmData.baseAccs, accsAsset, null);
			foreach (var mat in accsConfirmData.accessories)
			{
				var icon = NGUITools.AddChild (iconGrid.gameObject, accsPrefab).GetComponent<AccessoryIcon>();
				icon.enableCollider = false;
				var data = new AccessoryIcon.Data(mat);
				// The material icons are shown without the lock, selection or disabled states.
				data.flock = 0; data.select = 0; data.disable = false;
				icon.Init(data, accsAsset);
				icon.label.text = string.Format("LV.{0}/{1}", mat.level, mat.maxlevel);
			}
			baselevel.text = string.Format("LV.{0}/{1}", accsConfirmData.baseAccs.level, accsConfirmData.baseAccs.maxlevel);
			awakeInfo = accsConfirmData.awakeInfo;
			MasterData.Equipment mst_eq = MonoSingleton<DataManager>.instance.GetEquipment (accsConfirmData.baseAccs.mid);
			// The name is left empty when the master lookup returns null.
			basename.text = (null != mst_eq) ? mst_eq.name : string.Empty;
			granNum.text = accsConfirmData.gran.ToString ("#,0");
			// The button is enabled only when the price is less than or equal to the owned gran.
			// For example, a price of 10,000 against 9,999 gran disables it.
			execButton.isEnabled = awakeInfo.price <= accsConfirmData.gran;

			// 上限突破による限界レベル変化をテキスト表示を追加する
			itemData.Add( Localization.Format("CMPS_LV_LIMIT_FORMAT", accsConfirmData.baseAccs.maxlevel, awakeInfo.maxlevel) );

			// ルーキーボーナス適用可能フラグ
			isRookieBonusAvailable = accsConfirmData.isRookieBonusAvailable;
			// ルーキーボーナスメッセージ
			rookieBonusMessage = accsConfirmData.rookieBonusMessage;
		}
		else
		{
			baseCharaItem.gameObject.SetActive (true);
			baseAccsItem.gameObject.SetActive (false);

			baseCharaItem.Init (confirmData.baseChara, charaAsset, null);
			foreach (var mat in confirmData.materials)
			{
				var icon = NGUITools.AddChild (iconGrid.gameObject, charaPrefab).GetComponent<CharacterIcon>();
				icon.enbableCollider = false;
				var data = new CharacterIcon.Data(mat);
				data.flock = 0; data.select = 0; data.disable = false;
				icon.Init(data, charaAsset);
				icon.label.text = string.Format("LV.{0}/{1}", mat.level, mat.maxlevel);
			}
			baselevel.text = string.Format("LV.{0}/{1}", confirmData.baseChara.level, confirmData.baseChara.maxlevel);
			awakeInfo = confirmData.awakeInfo;
			MasterData.Character mst_cc = MonoSingleton<DataManager>.instance.GetCharacter (confirmData.baseChara.mid);
			basename.text = (null != mst_cc) ? mst_cc.name : string.Empty;
			granNum.text = confirmData.gran.ToString ("#,0");
			// Same price check as the accessory branch.
			execButton.isEnabled = awakeInfo.price <= confirmData.gran;

			// 上限突破による限界レベル変化をテキスト表示を追加する
			itemData.Add( Localization.Format("CMPS_LV_LIMIT_FORMAT", confirmData.baseChara.maxlevel, awakeInfo.maxlevel) );

			// ルーキーボーナス適用可能フラグ
			isRookieBonusAvailable = confirmData.isRookieBonusAvailable;
			// ルーキーボーナスメッセージ
			rookieBonusMessage = confirmData.rookieBonusMessage;
		}
		// Formatted with thousands separators, so 12000 shows as "12,000".
		need_gran.text = awakeInfo.price.ToString ("#,0");

		// ルーキーボーナスに関する表示をセットする
		this.controlRookieBonus(isRookieBonusAvailable, rookieBonusMessage);

		foreach ( var evo in awakeInfo.evo_abilities )
		{
			// An evolution line is added only when both the before and after masters exist.
			if (null != evo.m_before && null != evo.m_after)
			itemData.Add (Localization.Format ("CMN_FROM_ARROW_TO_FORMAT", evo.m_before.name, evo.m_after.name));
		}

		foreach ( var book in awakeInfo.skill_books )
		{
			if (null != book.master)
				itemData.Add (Localization.Format ("CMPS_GET_SKILL_FORMAT", book.name));
		}

		foreach ( var ability in awakeInfo.ability_books )
		{
			if (null != ability.master)
				itemData.Add (Localization.Format ("CMPS_GET_ABILITY_FORMAT", ability.name));
		}

		iconGrid.Reposition();

		var content = scrollView.GetComponent<UIScrollContent>();
		content.ResetAll ();
		content.onInitializeItem = OnInitializeItem;
		content.minIndex = 0;
		// maxIndex is the last line index, or 0 when there are no lines.
		content.maxIndex = (itemData.Count > 0) ? itemData.Count - 1: 0;
		// At most 8 row objects are made. With 12 lines there are 8 rows, reused through
		// onInitializeItem as the list scrolls; with no lines, none are made.
		int wrapContentItemCount = System.Math.Min (itemData.Count, 8);
		for (int i=0; i<wrapContentItemCount; ++i)
		{
			var obj = NGUITools.AddChild (scrollView.gameObject, textPrefab);
			OnInitializeItem (obj, 0, i);
		}
		content.SortBasedOnScrollMovement();
		scrollView.ResetPosition();
		slider.value = 0.0f;

		UpdateCompStatus();
	}
	
	/// <summary>
	/// Copies the line at realIndex into the row. The separator is hidden only on the last line, so
	/// with 5 lines, realIndex 4 has no line.
	/// </summary>
	public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
	{
		var item = obj.GetComponent<CompositionAwakeItem>();
		item.text = itemData [realIndex];
		item.enableLine = ! (((itemData.Count - 1) == realIndex) ? true : false);
	}

	void UpdateCompStatus()
	{
		int matrexp = 0;
		CompositionData.Accessory accessorybase = null;
		foreach (CompositionData.Accessory mat in compData.accessories)
		{
			if (mat.select > 0)
			{
				matrexp += mat.matrexp;
			}
			if(baseAccsItem.data.eid == mat.eid)
			{
				accessorybase = mat;
			}
		}

	}
	
	public void OnClickExec ()
	{
		// Passes null to OnFinish to move on from the confirm step.
		OnFinish(null);
	}

	// ルーキーボーナスに関する表示をセットする
	private void controlRookieBonus(bool isRookieBonusAvailable, string strRookieBonusMessage)
	{
		// Returns early when the flag is false or the message is null or empty. Otherwise it shows
		// the message, sets the price to the bonus color and puts the mark left of the balloon.
		// For example, a label width of 200 gives x = -200 / 2 - 20 = -120, with y and z
		// unchanged.
		if (!isRookieBonusAvailable || (string.IsNullOrEmpty(strRookieBonusMessage) == true)) {

			// false / nullなら非表示にする
			this.rookieBonusMessage.text = string.Empty;

			// テキストの色を基本色に戻す
			this.need_gran.color = granLabelColorDefault;
			return ;
		}

		// true && 設定されたメッセージがあるなら、表示する
		this.rookieBonusMessage.text = strRookieBonusMessage;
		
		// テキストの色を、ルーキーボーナス中の色にする
		this.need_gran.color = granLabelColorRookieBonus;

		// わかばマーク(ルーキーボーナスの文言の吹き出しが出現させるナビゲーターキャラクター)の位置調整
		this.wakabaMark.transform.localPosition = new Vector3(
			this.rookieBonusMessage.label.width / 2.0f * -1.0f - 20.0f,
			this.wakabaMark.transform.localPosition.y,
			this.wakabaMark.transform.localPosition.z);
	}
}
