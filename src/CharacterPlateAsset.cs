/*
 * Maps a character master id to its plate atlas asset and loads it through an AssetBundleLoader.
 * The asset id comes from master data, and the bundle name and prefab name are built from it. An
 * optional AtlasCache keyed by asset id lets repeated loads skip the loader.
 */
using UnityEngine;

using System.Collections.Generic;

///--------------------------------------------------------------------
/// ブレスコア情報を返すクラス
///--------------------------------------------------------------------
public class CharacterPlateAsset
{
	public class AtlasCache
	{
		private Dictionary<int, UIAtlas> cache = new Dictionary<int, UIAtlas>();

		public void Add(int assetId, UIAtlas atlas)
		{
			this.cache.Add(assetId, atlas);
			return;
		}
		public UIAtlas Get(int assetId)
		{
			return this.cache[assetId];
		}
		public bool Exists(int assetId)
		{
			return this.cache.ContainsKey(assetId);
		}
	}

	public static void AddLoadMasterId(AssetBundleLoader loader, int mid)
	{
		loader.Add(AssetName(AssetId(mid)));
	}
	
	public static UIAtlas LoadAtlas(AssetBundleLoader loader, int mid, AtlasCache cache = null)
	{
		UIAtlas atlas = null;
		int assetId = AssetId(mid);
		
		if (cache != null)
		{
			// Checking Exists before loading keeps the later Dictionary Add from meeting a
			// duplicate key.
			if (cache.Exists(assetId))
			{
				return cache.Get(assetId);
			}
		}	
		
		// For asset id 3 this reads prefab CharPlate3.prefab from bundle char_plate/char_plate_3.
		string prefabName = string.Format("CharPlate{0}.prefab", assetId);
		GameObject asset = loader.LoadObject(AssetName(assetId), prefabName) as GameObject;
		if(asset == null)
		{
			return null;
		}
		atlas = asset.GetComponent<UIAtlas>();
		if (cache != null)
		{
			cache.Add(assetId, atlas);
		}
		
		return atlas;
	}
	
	public static string GetSpriteName(int mid)
	{
		return mid.ToString();
	}
	
	public static int AssetId(int mid)
	{
		// スキルアクションモードの場合はブレスコアプレート使わないのでデフォルトを返す
		MasterData.Character masterCharacter = MonoSingleton<DataManager>.instance.GetCharacter(mid);
		// Characters with no master record and skill-type characters both fall back to asset id 1.
		if (masterCharacter == null)
		{
			return 1;
		}
		
		if (masterCharacter.type == MasterData.Character.TYPE.SKILL)
		{
			return 1;
		}
		
		return masterCharacter.plate;
	}
	
	public static string AssetName(int assetId)
	{
		return "char_plate/char_plate_" + assetId;
	}
}
