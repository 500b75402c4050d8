/*
 * Shows one required material as an item icon with a count label and passes itself to a tap
 * handler. Setting onTap also toggles the BoxCollider, so the material only reacts to taps while a
 * handler is assigned.
 */
using UnityEngine;
using ChangeRarityData;

public class ChangeRarityMaterial : MonoBehaviour {
	public delegate void OnTapCallback(ChangeRarityMaterial material);
	private OnTapCallback onTapCallback;
	public OnTapCallback onTap {
		set {
			this.onTapCallback = value;
			// The setter needs a BoxCollider on this GameObject.
			var col = this.gameObject.GetComponent<BoxCollider>();
			if (value == null) {
				col.enabled = false;
			} else {
				col.enabled = true;
			}
		}
	}

	[SerializeField] private ItemIcon itemIcon;
	[SerializeField] private UILabel numLabel;

	private ChangeRarityData.Material _data;
	public ChangeRarityData.Material data {
		get { return this._data; }
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(ItemIconAsset itemAsset, ChangeRarityData.Material data) {

		_data = data;

		BonusData.ITEMCATEGORY category = (BonusData.ITEMCATEGORY)data.category;
		this.itemIcon.Init(itemAsset, category, data.type, data.mid);
		// 検体のグランの数量は単独で計算するので分母はなし
		if (category == BonusData.ITEMCATEGORY.GRAN) {
			this.numLabel.text = data.need.ToString();
		} else {
			this.numLabel.text = string.Format("{0}/{1}", data.num, data.need);
		}
		// Red marks a shortfall; for example, need 5 with num 3 shows "3/5" in red.
		this.numLabel.color = (data.need > data.num) ? Color.red : Color.white;
	}
	/// <summary>
	/// アイテムアイコンタップ
	/// </summary>
	public void OnTapItem() {
		if (this.onTapCallback != null) {
			this.onTapCallback(this);
		}
	}
}
