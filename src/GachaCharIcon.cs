///<summary>
/// ガチャアイコン
///</summary>

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaCharIcon : MonoBehaviour {

	[SerializeField]
	private CharacterIconBase charIcon = null;
	[SerializeField]
	private AccessoryIconBase acceIcon = null;
	[SerializeField]
	private UILabel newMark = null;

	///<summary>
	///データクラス
	///</summary>
	public class Data : CharacterIconBase.Data {

		public bool newMark = false;
		public int seed = 0;
		public int seedChg = 0;
		public int frame = 0;
		public BonusData.ITEMCATEGORY category = BonusData.ITEMCATEGORY.CARD;

		/// <summary>
		/// Builds icon data from a server dictionary in which every key is optional. Integer fields
		/// use int.Parse. mid is read before the master lookup below, which depends on it.
		/// </summary>
		public Data(IDictionary<string, object> data) {
			object value;
			if (data.TryGetValue("category", out value)) {
				category = (BonusData.ITEMCATEGORY)int.Parse(value.ToString());
			}
			if (data.TryGetValue("mid", out value)) {
				mid = long.Parse(value.ToString());
			}
			if (data.TryGetValue("cid", out value)) {
				cid = value.ToString();
			}
			if (data.TryGetValue("fnew", out value)) {
				// Only 0 means not new; any other number, such as 2, turns the new mark on.
				newMark = int.Parse(value.ToString()) == 0 ? false : true;
			}
			if (data.TryGetValue("seed", out value)) {
				seed = int.Parse(value.ToString());
			}
			if (data.TryGetValue("seedchg", out value)) {
				seedChg = int.Parse(value.ToString());
			}
			if (data.TryGetValue("frame", out value)) {
				frame = int.Parse(value.ToString());
			}
			//rareをマスターから取ってくる
			if (category == BonusData.ITEMCATEGORY.EQUIPMENT) {
				var eq = MonoSingleton<DataManager>.instance.GetEquipment(mid);
				if (eq != null) {
					rare = eq.rare;
				}
			}
			else {
				var cha = MonoSingleton<DataManager>.instance.GetCharacter(mid);
				if (cha != null) {
					attr = cha.attr;
					rare = cha.rare;
				}
			}
		}
	}

	/// <summary>
	/// Shows the icon for the category and hides the other one. Equipment copies mid and rare into
	/// accessory data with awake 0. Other categories pass data directly, since Data derives from
	/// CharacterIconBase.Data. The new mark follows data.newMark.
	/// </summary>
	public void Init(Data data, BonusData.Loaders loaders) {
		if (data.category == BonusData.ITEMCATEGORY.EQUIPMENT) {
			acceIcon.gameObject.SetActive(true);
			charIcon.gameObject.SetActive(false);

			AccessoryIconBase.Data d = new AccessoryIconBase.Data();
			d.mid = data.mid;
			d.rare = data.rare;
			d.awake = 0;
			acceIcon.Init(d, loaders.accsAsset, null);
			acceIcon.onClickCallback = OnClickAccessory;
		}
		else {
			charIcon.gameObject.SetActive(true);
			acceIcon.gameObject.SetActive(false);

			charIcon.Init(data, loaders.iconAsset, null);
			charIcon.onClickCallback = OnClickCharacter;
		}

		//new mark
		newMark.gameObject.SetActive(data.newMark);
	}
	

	/// <summary>
	/// Opens the character detail scene in master mode for the icon's mid; OnClickAccessory does
	/// the same for accessories.
	/// </summary>
	public void OnClickCharacter(CharacterIconBase icon) {
		var param = new CharacterDetailData.BootParam();
		param.mid = icon.data.mid;
		param.isMaster = true;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
	}

	public void OnClickAccessory(AccessoryIconBase icon) {
		var param = new AcceDetail.BootParam();
		param.mid = icon.data.mid;
		param.isMaster = true;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
	}

}
