/*
 * Fills one reward row inside a box: the icon, which opens a detail view on tap, and a localized
 * label built from the item's name and num.
 */
using UnityEngine;

/// <summary>ミステリーバッグアイテム</summary>
public class MysteryBagItem : MonoBehaviour
{
	/// <summary>アイコン</summary> 
	[SerializeField] private MultiTypeIcon itemIcon;
	/// <summary>ラベル</summary> 
	[SerializeField] private UILabel itemLabel;

	/// <summary>初期化</summary>
	public void Init(BonusData.Loaders loaders, MysteryBag.BagItem item)
	{
		itemIcon.Init(loaders, item, false);
		itemIcon.AddOnTapToShowDetail(false);
		itemLabel.text = Localization.Format("CMN_ITEMS_UNIT_FORMAT", item.name, item.num);
	}
}
