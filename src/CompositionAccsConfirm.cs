/*
 * Fills the accessory enhancement confirmation screen from compData and accsConfirmData, which
 * come from the CompositionContents base class. Show places the base accessory icon, rebuilds the
 * grid of chosen materials, and writes the name, level, price and held gran labels. It then calls
 * controlRookieBonus to style the price and UpdateCompStatus to preview the gained EXP and the
 * level reached. OnClickExec only calls OnFinish; it is the exec button's enabled state that ties
 * the action to the price check.
 */
using UnityEngine;

/// <summary>
/// 合成画面 アクセサリ強化確認画面制御
/// </summary>
public class CompositionAccsConfirm : CompositionContents
{
	/// <summary> ベースアクセアイコン </summary>
	public AccessoryIconBase baseAccsItem;
	/// <summary> アクセサリパーツのプレハブ </summary>
	public GameObject iconPrefab;
	/// <summary> アイテムパーツのプレハブ </summary>
	public GameObject itemPrefab;
	/// <summary> メイングリッド </summary>
	public UIGrid iconGrid;
	/// <summary> ベースのアクセス名 </summary>
	public UILabel basename;
	/// <summary> ベースのアクセス強化Lebel </summary>
	public UILabel baselevel;
	/// <summary> 金額 </summary>
	public UILabel need_gran;
	/// <summary> 所持金額 </summary>
	public UILabel granNum;
	/// <summary> 獲得経験値 </summary>
	public UILabel nextExp;
	/// <summary> 獲得経験値,変化前 </summary>
	public UILabel getExp1;
	/// <summary> 現在レベル,変化前 </summary>
	public UILabel currLv1;
	/// <summary> Nextレベル,変化前 </summary>
	public UILabel nextLv1;
	/// <summary> 獲得経験値,変化後 </summary>
	public UILabel getExp2;
	/// <summary> 現在レベル,変化後 </summary>
	public UILabel currLv2;
	/// <summary> Nextレベル,変化後 </summary>
	public UILabel nextLv2;
	/// <summary> 実行ボタン </summary>
	public Commons.LongTap execButton;
	/// <summary> 強化倍率矢印 </summary>
	public CompositionArrowPrefab expArrow;
	/// <summary> 初心者ボーナスメッセージ </summary>
	public UIBalloon rookieBonusMessage;
	/// <summary> 初心者マーク </summary>
	public UISprite wakabaMark;

	/// <summary> 金額ラベルの通常色 </summary>
	private Color granLabelColorDefault = new Color(80f / 255f, 50f / 255f, 0f);
	/// <summary> 金額ラベルの初心者ボーナス時の色 </summary>
	private Color granLabelColorRookieBonus = new Color(0f, 150f / 255f, 0f);

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="comp">Comp.</param>
	public override void Init(Composition comp)
	{
		base.Init(comp);
	}

	/// <summary>
	/// 画面表示
	/// </summary>
	/// <param name="loader">Loader.</param>
	/// <param name="callback">Callback.</param>
	public override void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		base.Show(loader, callback);
		baseAccsItem.Init(compData.baseAccsData, accsAsset);
		// Old grid children are removed first so that icons from an earlier Show do not stay
		// beside the new ones.
		NGUITools.DestroyChildren(iconGrid.transform);
		if(matType == Composition.MATTYPE.ITEM)
		{
			foreach(CompositionData.Item item in compData.items)
			{
				// Item materials get one icon per selected unit, so an item with select 3 shows
				// three identical icons. Accessories below get at most one icon each.
				for(int i = 0; i < item.select; i++)
				{
					var itemIcon = NGUITools.AddChild(iconGrid.gameObject, itemPrefab).GetComponent<ItemIcon>();
					itemIcon.transform.localScale = Vector3.one;
					itemIcon.Init(itemAsset, BonusData.ITEMCATEGORY.ITEM, 0, item.mid);
				}
			}
		}
		else
		{
			foreach(CompositionData.Accessory accs in compData.accessories)
			{
				if(accs.select > 0)
				{
					AccessoryIconBase accsObj = NGUITools.AddChild(iconGrid.gameObject, iconPrefab).GetComponent<AccessoryIconBase>();
					accsObj.transform.localScale = Vector3.one;
					accsObj.enableCollider = false;
					// flock, select and disable are reset on a new Data built from accs, not on
					// accs itself, so the grid icon is drawn without the list's state.
					AccessoryIcon.Data accsData = new AccessoryIcon.Data(accs);
					accsData.flock = 0;
					accsData.select = 0;
					accsData.disable = false;
					accsObj.Init(accsData, accsAsset);
				}
			}
		}
		iconGrid.Reposition();
		granNum.text = DataManager.instance.playerData.gran.ToString("#,0");
		MasterData.Equipment masterData = DataManager.instance.GetEquipment(compData.baseAccsData.mid);
		basename.text = masterData ==null?string.Empty:masterData.name;
		// The level label comes from the compData entry whose eid matches the base icon. If no
		// entry matches, baselevel keeps its earlier text.
		foreach(CompositionData.Accessory accs in compData.accessories)
		{
			if(accs.eid == baseAccsItem.data.eid)
			{
				baselevel.text = string.Format("LV.{0}/{1}",accs.level, accs.maxlevel);
				break;
			}	
		}
		need_gran.text = accsConfirmData.price.ToString("#,0");
		// Equal price and gran still count as affordable.
		execButton.isEnabled = accsConfirmData.price <= accsConfirmData.gran;
		controlRookieBonus();
		UpdateCompStatus();
	}

	/// <summary>
	/// 変化情報表示
	/// </summary>
	private void UpdateCompStatus()
	{
		// The base accessory is found by eid; if several entries match, the last one wins.
		CompositionData.Accessory tagetAccs = null;
		foreach(CompositionData.Accessory accs in compData.accessories)
		{
			if(baseAccsItem.data.eid == accs.eid)
			{
				tagetAccs = accs;
			}
		}
		int afterExp = 0;
		if(matType == Composition.MATTYPE.ITEM)
		{
			foreach(CompositionData.Item item in compData.items)
			{
				if(item.select > 0)
				{
					// Item EXP is matrexp times the count, so matrexp 100 with select 3 adds 300.
					// Accessories below add matrexp once per selected entry.
					afterExp += item.matrexp * item.select;
				}
			}
		}
		else
		{
			foreach(CompositionData.Accessory accs in compData.accessories)
			{
				if(accs.select > 0)
				{
					afterExp += accs.matrexp;
				}
				if(baseAccsItem.data.eid == accs.eid)
				{
					tagetAccs = accs;
				}
			}
		}
		if(tagetAccs != null)
		{
			// The level and the EXP left to the next level are computed from the base's current
			// exp plus the gained EXP. A negative remainder is shown as 0.
			int el = Composition.GetAfterLevel(tagetAccs.exp + afterExp, tagetAccs.maxlevel);
			long ne = Composition.GetAfterNextExp(tagetAccs.exp + afterExp, el, tagetAccs.maxlevel);
			if(ne < 0)
			{
				ne = 0;
			}
			// Values under 9 digits are padded to 9 with colored leading zeros, reddish in awake
			// mode and cyan otherwise. For example ne = 1234 has 4 digits and gets 5 zeros, giving
			// 000001234 EXP.
			int digit = ne.ToString().Length;
			if(digit < 9)
			{
				if(awakeMode == Composition.AWAKE.ON)
				{
					nextExp.text = string.Format("[D08080]{0}[-]{1} EXP", new string('0', 9 - digit), ne);
				}
				else
				{
					nextExp.text = string.Format("[76D0DB]{0}[-]{1} EXP", new string('0', 9 - digit), ne);
				}
			}
			else
			{
				nextExp.text = string.Format("{0} EXP", ne);
			}
			getExp1.text = afterExp.ToString();
			currLv1.text = Localization.Format("CMPS_LV_FROM_FORMAT",tagetAccs.level);
			nextLv1.text = string.Format("Lv.{0}",el);
		}
		else
		{
			// With no matching base, placeholder text is shown instead of a preview.
			nextExp.text = "-- EXP";
			getExp1.text = "0";
			currLv1.text = string.Empty;
			nextLv1.text = string.Empty;
		}
		// The second set of labels mirrors the first.
		getExp2.text = getExp1.text;
		currLv2.text = currLv1.text;
		nextLv2.text = nextLv1.text;
		// The multiplier arrow appears only when rate is above 1.
		if(accsConfirmData.rate > 1) {
			expArrow.gameObject.SetActive(true);
			expArrow.rateText = Localization.Format("CMPS_SCALE_FORMAT", accsConfirmData.rate);
		} else {
			expArrow.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 実行ボタン押下
	/// </summary>
	public void OnClickExec()
	{
		OnFinish();
	}

	/// <summary>
	/// 初心者ボーナス表示制御
	/// </summary>
	private void controlRookieBonus()
	{
		// The green price and the message appear only when the bonus is available and the message
		// is non-empty.
		if(!accsConfirmData.isRookieBonusAvailable || string.IsNullOrEmpty(accsConfirmData.rookieBonusMessage))
		{
			rookieBonusMessage.text = string.Empty;
			need_gran.color = granLabelColorDefault;
		}
		else
		{
			rookieBonusMessage.text = accsConfirmData.rookieBonusMessage;
			need_gran.color = granLabelColorRookieBonus;
			Vector3 markPos = wakabaMark.transform.localPosition;
			// The mark is placed half the message label's width plus 20 to the left of center,
			// keeping its y and z.
			wakabaMark.transform.localPosition = new Vector3(-(rookieBonusMessage.label.width / 2f) - 20f, markPos.y, markPos.z);
		}
	}
}
