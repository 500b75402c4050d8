/*
 * Binds one list row to an Item, showing its name, count, info text and icon. The row keeps the
 * Item so that taps and mid comparisons refer to it.
 */
using UnityEngine;

namespace ItemList {
	//アイテムリスト用プレハブ
	internal class ItemListPrefab : MonoBehaviour {
		internal delegate void OnClickCallback(ItemListData.Item data);
		internal ItemListPrefab.OnClickCallback onClick;

		[SerializeField] private UILabel    _name;
		[SerializeField] private UILabel    _num;
		[SerializeField] private UILabel    _desc;
		[SerializeField] private ItemIcon   itemIcon;

		private ItemListData.Item _data;

		internal void Init(BonusData.Loaders loaders, ItemListData.Item data) {
			_data   = data;
			_name.text = data.name;
			_num.text  = data.num.ToString();
			_desc.text = data.info;
			// Coin entries use the COIN category with id 0, matching what the Item coin
			// constructor registered.
			if(data.is_coin) {
				itemIcon.Init(loaders.itemAsset, BonusData.ITEMCATEGORY.COIN, 0, 0);

			} else {
				itemIcon.Init(loaders.itemAsset, BonusData.ITEMCATEGORY.ITEM, 0, (int)data.mid);
			}
		}

		//引数のギフトIDと同じIDかどうかチェック
		internal bool EqualMid(long mid) {
			// Valid only after Init has stored _data.
			return _data.mid == mid;
		}

		//詳細タップ
		public void OnTap() {
			if(onClick != null) {
				// Passes the bound Item, which ItemList routes to a gift, announcement or detail
				// view.
				onClick(_data);
			}
		}
	}
}
