///<summary>
///ガチャ詳細のキャラアイコン
///</summary>
using System.Collections.Generic;
using UnityEngine;

///<summary>
///ガチャ詳細のキャラアイコン
///</summary>
public class GachaDetailIconContainer : MonoBehaviour {

	/// <summary>
	/// Fixed icon slots, one per prize in a rarity row; a row needs at least as many slots as it
	/// has prizes.
	/// </summary>
	public List<DetailIcon> icons = new List<DetailIcon>();

	///<summary>
	///キャラアイコン、アクセアイコン
	///</summary>
	[System.Serializable]
	public class DetailIcon {
		public CharacterIconBase charIcon;
		public AccessoryIconBase acceIcon;

		//カテゴリーに合わせてACTIVEを切り替える
		public void SetType(BonusData.ITEMCATEGORY category) {
			// Equipment shows the accessory icon; every other category shows the character icon.
			if (category == BonusData.ITEMCATEGORY.EQUIPMENT) {
				charIcon.gameObject.SetActive(false);
				acceIcon.gameObject.SetActive(true);
			}
			else {
				charIcon.gameObject.SetActive(true);
				acceIcon.gameObject.SetActive(false);
			}
		}

		//外側でアクティブを切り替える用
		public void SetActive(bool active) {
			// Sets both icons to the same state, so false hides the whole slot, while true shows
			// both, unlike SetType.
			charIcon.gameObject.SetActive(active);
			acceIcon.gameObject.SetActive(active);
		}

		//選択状態解除
		public void ClearSelect() {
			// Only an active character icon is cleared; accessory icons have no selection here.
			if (charIcon.gameObject.activeSelf) {
				charIcon.ResetSelect(false);
			}
		}
	}
}
