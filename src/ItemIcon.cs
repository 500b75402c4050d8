/*
 * Shows one item icon. It asks ItemIconAsset for the atlas and sprite name, and turns on an empty
 * placeholder when the atlas has no sprite by that name.
 */
using UnityEngine;


public class ItemIcon : MonoBehaviour
{
	[SerializeField]
	UISprite sprite;
	[SerializeField]
	GameObject empty;

	public bool isValid {
		get {
			return (sprite.GetAtlasSprite() != null);
		}
	}

	/// <summary>Item kinds by the server's numbers (those of BonusData.ITEMCATEGORY, then QPT).</summary>
	public enum CATEGORY { ITEM = 1, CARD, GRAN, COIN, TITLE, EQUIPMENT, SKILL, CHATSTAMP, MULTISKILL, QPT }

	/// <summary>
	/// Casts the local CATEGORY to BonusData.ITEMCATEGORY by its number value.
	/// </summary>
	public void Init(ItemIconAsset itemAsset, CATEGORY category, int type, int id)
	{
		Init(itemAsset, (BonusData.ITEMCATEGORY)category, type, id);
	}

	public virtual void Init(ItemIconAsset itemAsset, BonusData.ITEMCATEGORY category, int type, int id)
	{
		sprite.atlas = itemAsset.LoadAtlas(category, type, id);
		sprite.spriteName = itemAsset.GetSpriteName(category, type, id);
		empty.SetActive(!isValid);
		gameObject.SetActive(true);
	}
}
