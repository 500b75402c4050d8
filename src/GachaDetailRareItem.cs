///<summary>
///ガチャ詳細 レア項目
///</summary>
using UnityEngine;

///<summary>
///ガチャ詳細 レア項目
///</summary>
public class GachaDetailRareItem : MonoBehaviour {
	
	public delegate void OnTapCharacterCallback(CharacterIconBase charIcon);

	[SerializeField]
	private UISprite rareSprite;

	public GachaDetailIconContainer container;

	public OnTapCharacterCallback onTapCharacter;
	public OnTapCharacterCallback onLongTapCharacter;
	// Gacha.GachaDetail (select mode): tap / long tap of a prize, given the prize of the row.
	internal System.Action<GachaData.GachaItemData> onTapCallback;
	internal System.Action<GachaData.GachaItemData> onLongTapCallback;
	/// <summary>
	/// Kept from Init for Prize and ResetAllSelect.
	/// </summary>
	private GachaData.GachaDetailRare rowData;

	///<summary>
	///レア項目の初期化
	///</summary>
	public void Init(BonusData.Loaders loaders, GachaData.GachaDetailRare data) {
		rowData = data;
		
		//空っぽの結果ならrareスプライトだけで行を表示する
		if (data.chars.Count == 0) {
			NGUITools.SetActive(rareSprite.gameObject, true);
			NGUITools.SetActive(container.gameObject, false);
			
			rareSprite.spriteName = "chara_icon110_rarity_" + data.rare;
			rareSprite.MakePixelPerfect();
		}
		else {
			//キャラがいるならrareスプライトは非表示
			NGUITools.SetActive(rareSprite.gameObject, false);
			NGUITools.SetActive(container.gameObject, true);
			
			// Prize i goes into slot i, which ResetAllSelect relies on when it pairs slots with
			// prizes by index.
			for (int i = 0; i < data.chars.Count; i ++) {
				container.icons[i].SetType(data.chars[i].category);

				if (data.chars[i].category == BonusData.ITEMCATEGORY.CARD) {
					var charIcon = container.icons[i].charIcon;
					
					charIcon.gameObject.SetActive(true);
					charIcon.disableSelectNumber = true;
					
					charIcon.Init(new CharacterIconBase.Data { mid = data.chars[i].mid, rare = data.chars[i].rarity }, loaders.iconAsset);
					charIcon.onClickCallback = showCharacterDetail;
					// Long tap is wired only if a handler was set before Init; otherwise long tap
					// is turned off on the icon.
					if (onLongTapCharacter != null || onLongTapCallback != null) {
						charIcon.onLongClickCallback = OnLongTapCharacter;
					}
					else {
						charIcon.DisableLongTap(true);
					}
				}
				else if (data.chars[i].category == BonusData.ITEMCATEGORY.EQUIPMENT) {
					var acceIcon = container.icons[i].acceIcon;
					// Accessories always open the accessory detail, and long tap is turned off for
					// them.
					acceIcon.onClickCallback = OnTapAccessory;
					acceIcon.DisableLongTap(true);

					acceIcon.gameObject.SetActive(true);
					acceIcon.Init(new AccessoryIconBase.Data() { mid = data.chars[i].mid, rare = data.chars[i].rarity }, loaders.accsAsset);
				}
			}
			//残りは非表示
			for (int i = data.chars.Count; i < container.icons.Count; i ++) {
				container.icons[i].SetActive(false);
			}
		}
	}
	
	///<summary>
	///アクセ詳細
	///</summary>
	private void OnTapAccessory(AccessoryIconBase icon) {
		var param = new AcceDetail.BootParam();
		param.mid = icon.data.mid;
		param.isMaster = true;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
	}
	
	///<summary>
	///キャラ詳細を開く
	///</summary>
	public void showCharacterDetail(CharacterIconBase charIcon) {
		if (onTapCallback != null) {
			onTapCallback(Prize(charIcon));
			return;
		}
		//onTapCharacterが設定されていれば外部処理優先
		if (onTapCharacter != null) {
			onTapCharacter(charIcon);
			return;
		}
		
		//マスターデータ表示モードのキャラ詳細を表示
		var param = new CharacterDetailData.BootParam();
		param.mid = charIcon.data.mid;
		param.isMaster = true;
		
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
	}
	
	///<summary>
	///選択状態全解除
	///</summary>
	public void ClearAllSelect() {
		foreach (var icon in container.icons) {
			icon.ClearSelect();
		}
	}

	/// <summary>
	/// 長押し時に onLongTapCharacter を呼ぶ
	/// </summary>
	/// <param name="charIcon">対象CharacterIcon</param>
	public void OnLongTapCharacter(CharacterIconBase charIcon){
		if (onLongTapCallback != null) {
			onLongTapCallback(Prize(charIcon));
		}
		if (onLongTapCharacter != null) {
			onLongTapCharacter(charIcon);
		}
	}

	/// <summary>The row's prize that a character icon shows.</summary>
	private GachaData.GachaItemData Prize(CharacterIconBase charIcon) {
		// Returns the first CARD prize with the icon's mid, or null if the row has none.
		return rowData.chars.Find(c => c.category == BonusData.ITEMCATEGORY.CARD && c.mid == charIcon.data.mid);
	}

	/// <summary>Marks the icon of the selected prize (the prizes' isSelected) and clears the others.</summary>
	internal void ResetAllSelect(GachaData.GachaItemData selected) {
		// Stops at the shorter of the prizes and the slots, and does nothing before Init has set
		// rowData. Only CARD prizes are touched, and each mark follows that prize's isSelected.
		for (int i = 0; rowData != null && i < rowData.chars.Count && i < container.icons.Count; i++) {
			var charIcon = container.icons[i].charIcon;
			if (rowData.chars[i].category != BonusData.ITEMCATEGORY.CARD) continue;
			if (rowData.chars[i].isSelected) charIcon.SelectMark(1); else charIcon.ResetSelect(false);
		}
	}
}
