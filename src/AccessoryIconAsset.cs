/*
 * Loads accessory icon atlases for one loader. It maps a master id to an asset id through the
 * master's icon field, using 1 when the record is missing, queues the matching bundle, and keeps
 * loaded atlases by asset id until ClearCache empties the store.
 */
using System.Collections.Generic;
using UnityEngine;

public class AccessoryIconAsset
{
    public AssetBundleLoader loader;
    private Dictionary<int, UIAtlas> atlasCache = new Dictionary<int, UIAtlas>();

    public AccessoryIconAsset(AssetBundleLoader loader)
    {
        this.loader = loader;
    }

    public void AddLoadMasterId(long mid)
    {
        loader.Add(AssetName(AssetId(mid)));
    }

    public UIAtlas LoadAtlas(long mid)
    {
        UIAtlas atlas = null;

        int assetId = AssetId(mid);
        // A cache hit skips the loader, and mids that share an icon share one atlas.
        if (atlasCache.ContainsKey(assetId))
        {
            return atlasCache[assetId];
        }

        string name = string.Format("AccessoryIcon{0}.prefab", assetId);
        GameObject obj = loader.LoadObject(AssetName(assetId), name) as GameObject;
        if (obj == null)
        {
            return null;
        }
        atlas = obj.GetComponent<UIAtlas>();
        // A prefab without a UIAtlas caches a null, so later requests for that asset id return
        // null without loading again.
        atlasCache.Add(assetId, atlas);
        return atlas;
    }

    public string GetSpriteName(long mid)
    {
        // The sprite name is the mid written in decimal; for example, 1001 gives "1001".
        return mid.ToString();
    }

    public int AssetId(long mid)
    {
        MasterData.Equipment master = MonoSingleton<DataManager>.instance.GetEquipment(mid);
        return master != null ? master.icon : 1;
    }

    public string AssetName(int assetId)
    {
        return "accessory/icon/acce_icon_" + assetId;
    }

    public void ClearCache()
    {
        atlasCache.Clear();
    }
}
