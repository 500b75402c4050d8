/*
 * Maps item icons to asset bundles. AssetId turns a category and id into a bundle number, and
 * AssetName turns that number into a bundle path. AddLoadMasterId queues that path on the loader,
 * and LoadAtlas later pulls the icon prefab from it and caches its atlas by bundle number. Sprite
 * names come from GetItemAssetName, and ClearCache drops every cached atlas.
 */
using UnityEngine;

using System.Collections.Generic;

public class ItemIconAsset
{
	public AssetBundleLoader loader;
	private Dictionary<int, UIAtlas> atlasCache = new Dictionary<int, UIAtlas>();

	public ItemIconAsset(AssetBundleLoader loader)
	{
		this.loader = loader;
	}

	public void AddLoadMasterId(BonusData.ITEMCATEGORY category, int type, int id)
	{
		int AssetId = this.AssetId(category, type, id);		
		loader.Add(AssetName(AssetId));
	}

	public UIAtlas LoadAtlas(BonusData.ITEMCATEGORY category, int type, int id)
	{
		int AssetId = this.AssetId(category, type, id);
		if (atlasCache.ContainsKey(AssetId)) {
			return atlasCache[AssetId];
		}

		UIAtlas res = null;
		string key = string.Format("ItemIcon{0}.prefab", AssetId);
		GameObject prefab = loader.LoadObject(AssetName(AssetId), key) as GameObject;
		// A missing prefab is not cached, so a later call tries to load it again.
		if (prefab == null) {
			return null;
		}
		res = prefab.GetComponent<UIAtlas>();
		atlasCache.Add(AssetId, res);
		return res;
	}

	public string GetSpriteName(BonusData.ITEMCATEGORY category, int type, int id)
	{
		return GetItemAssetName(category, type, id);
	}

	/// <summary>
	/// GRAN, COIN, TITLE, CHATSTAMP and MULTISKILL share bundle 1. ITEM uses the icon number from
	/// master data, e.g. an item with icon 12 maps to "item_icon/item_icon_12", and 0 when the item
	/// is unknown. Any other category is logged and falls back to 1.
	/// </summary>
	public int AssetId(BonusData.ITEMCATEGORY category, int type, int id)
	{
		MasterData.Item itemData;
		switch(category)
		{
			case BonusData.ITEMCATEGORY.GRAN:
			case BonusData.ITEMCATEGORY.COIN:
			case BonusData.ITEMCATEGORY.TITLE:
			case BonusData.ITEMCATEGORY.CHATSTAMP:
			case BonusData.ITEMCATEGORY.MULTISKILL:
			{
				return 1;
			}
			
			case BonusData.ITEMCATEGORY.ITEM:
			{
				itemData = DataManager.instance.getItemData(id);
				if (itemData != null) {
					return itemData.icon; 
				}
				Debug.LogError(string.Format("Invalid or NoAssetData ItemId:{0}", id));
				return 0;
			}
			
			default:
			{
				Debug.LogError(string.Format("Invalid Category:{0}", (int)category));
				return 1;
			}
		}
	}

	public string AssetName(int assetId)
	{
		return "item_icon/item_icon_" + assetId;
	}

	public static string GetItemAssetName(BonusData.ITEMCATEGORY category, int type, int id)
	{
		string assetName = string.Empty;

		switch(category)
		{
			case BonusData.ITEMCATEGORY.GRAN:
			{
				assetName = "gran";
			}
			break;
			
			case BonusData.ITEMCATEGORY.COIN:
			{
				// An id of 0 or less gives "coin", and an id of 2 gives "coin2".
				assetName = string.Format("coin{0}", (0 < id) ? id.ToString() : string.Empty);
			}
			break;

			case BonusData.ITEMCATEGORY.TITLE:
			{
				assetName = "title";
			}
			break;

			case BonusData.ITEMCATEGORY.CHATSTAMP:
			{
				assetName = "chatstamp";
			}
			break;

			case BonusData.ITEMCATEGORY.MULTISKILL:
			{
				assetName = "multiskill";
			}
			break;

			case BonusData.ITEMCATEGORY.ITEM:
			{
				assetName = id.ToString();
			}
			break;
		}

		// Categories without a case, such as CARD or EQUIPMENT, return an empty string.
		return assetName;
	}

	public static string GetItemIllustAssetName(BonusData.ITEMCATEGORY category, int type, int id)
	{
		string assetName = GetItemAssetName(category, type, id);
		// An empty sprite name yields null instead of a bare folder path.
		if (string.IsNullOrEmpty(assetName)) {
			return null;
		}
		return "item_illust/" + assetName;
	}

	public void ClearCache()
	{
		atlasCache.Clear();
	}
}
