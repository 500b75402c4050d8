/*
 * Fills one gift row: the icon is initialised from the loaders and the item, and the labels show
 * the item's name and count.
 */
using UnityEngine;

public class GuildGiftListItem : MonoBehaviour {

	[SerializeField]
	MultiTypeIcon giftIcon;
	[SerializeField]
	UILabel giftName;
	[SerializeField]
	UILabel giftNum;

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="loaders">Loaders.</param>
	/// <param name="data">Data.</param>
	public void Init(BonusData.Loaders loaders, BonusData.Item data) {
		giftIcon.Init(loaders, data);
		giftName.text = data.name;
		giftNum.text = data.num.ToString();
	}
		
}
