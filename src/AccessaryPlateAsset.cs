/*
 * Static helpers that map an equipment master id to a plate asset bundle and load the plate atlas
 * from that bundle. AddLoadMasterId queues the bundle on a loader, and LoadAtlas later reads the
 * prefab from it. An optional AtlasCache keyed by asset id lets several plates reuse one atlas.
 */
using System.Collections.Generic;
using UnityEngine;

public class AccessaryPlateAsset
{
    /// <summary>
    /// Keyed by asset id, meaning the master's icon value, so different mids that share an icon
    /// share one atlas. Add throws on a duplicate key and Get throws on a missing key, so LoadAtlas
    /// checks Exists first.
    /// </summary>
    public class AtlasCache
    {
        private Dictionary<int, UIAtlas> cache = new Dictionary<int, UIAtlas>();

        public void Add(int assetId, UIAtlas atlas)
        {
            this.cache.Add(assetId, atlas);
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
        if (cache != null && cache.Exists(assetId))
        {
            return cache.Get(assetId);
        }

        string name = string.Format("AccessaryPlate{0}.prefab", assetId);
        GameObject obj = loader.LoadObject(AssetName(assetId), name) as GameObject;
        if (obj == null)
        {
            return null;
        }
        atlas = obj.GetComponent<UIAtlas>();
        if (cache != null)
        {
            // The atlas is stored even when the prefab has no UIAtlas, so later calls return that
            // null from the cache.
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
        MasterData.Equipment master = MonoSingleton<DataManager>.instance.GetEquipment(mid);
        // An unknown mid falls back to asset id 1, which gives the bundle name
        // "accessory/plate/acce_plate_1".
        return master != null ? master.icon : 1;
    }

    public static string AssetName(int assetId)
    {
        return "accessory/plate/acce_plate_" + assetId;
    }
}
