/*
 * Shows one item in a gacha detail list: it binds a GachaItemData, mirrors the item's isSelected
 * flag on a highlight sprite, and shows a mark sprite for New or Limited items.
 */
namespace Gacha {
using UnityEngine;

class GachaDetailIcon : MonoBehaviour
{
	[SerializeField]
	internal MultiTypeIcon	icon;

	[SerializeField]
	internal UISprite selectSprite;

	[SerializeField]
	internal UISprite markSprite;

	internal GachaData.GachaItemData	data;

	/// <summary>
	/// Writes go into the data object, so the selection survives when the cell is rebound; with no
	/// data it reads false and ignores writes.
	/// </summary>
	internal bool isSelected
	{
		get
		{
			return data != null && data.isSelected;
		}
		set
		{
			if(data == null)
				return;
			data.isSelected = value;
			selectSprite.gameObject.SetActive(value);
		}
	}

	public void Init(BonusData.Loaders loaders, GachaData.GachaItemData data)
	{
		this.data = data;
		icon.Init(loaders, data, true);
		this.isSelected = data.isSelected;
		switch(data.mark)
		{
			case GachaData.IconMark.New:
				markSprite.gameObject.SetActive(true);
				markSprite.spriteName = "select_new";
				break;
			case GachaData.IconMark.Limited:
				markSprite.gameObject.SetActive(true);
				markSprite.spriteName = "select_limit";
				break;
			default:
				markSprite.gameObject.SetActive(false);
				break;
		}
		// SetActive(true) only shows the icon and leaves both sprites as set above; false also
		// hides them.
		this.SetActive(true);
	}

	internal void SetActive(bool active)
	{
		icon.gameObject.SetActive(active);
		if(!active){
			markSprite.gameObject.SetActive(false);
			selectSprite.gameObject.SetActive(false);
		}
	}
}

}
