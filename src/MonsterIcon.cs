/*
 * Shows a monster icon with an atlas and sprite looked up by master id, a frame chosen by
 * attribute, an optional mask and a defeat mark. MonsterIconAsset maps a master id to an icon
 * asset id through the data manager, queues or loads that asset bundle, and caches each atlas by
 * asset id. A tap passes the quest monster data and the icon itself to whichever callbacks are
 * set, but every Init leaves the collider disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MonsterIcon : MonoBehaviour
{
    public delegate void OnClickCallback(MonsterIcon icon);
    public Action<QuestData.Monster> onClick;

    [SerializeField] GameObject button;
    [SerializeField] UISprite image;
    [SerializeField] UISprite frame;
    [SerializeField] GameObject mask;
    [SerializeField] GameObject defeatMark;

    QuestData.Monster data;
    public OnClickCallback onClickCallback;
    bool isEnableToShowDefeatMark;

    public void Init(MonsterIconAsset asset, QuestData.Monster data)
    {
        this.data = data;
        // Only this overload turns on the defeat mark, which then shows when the monster is
        // acquired; the flag is never reset afterwards.
        this.isEnableToShowDefeatMark = true;
        Init(asset, data.mid, data.attr, data.acquired);
    }

    public void Init(MonsterIconAsset asset, long mid, int attr, bool maskon = false)
    {
        var atlas = asset.LoadAtlas(mid);
        image.atlas = atlas;
        image.spriteName = asset.GetSpriteName(mid);
        frame.spriteName = CommonAtlasSprite.MonsterIconFrameSpriteName(attr);
        mask.SetActive(maskon);
        defeatMark.SetActive(isEnableToShowDefeatMark && maskon);
        // Taps stay off until enableCollider is set to true.
        button.GetComponent<BoxCollider>().enabled = false;
    }

    public void SetMask(bool on = true)
    {
        mask.SetActive(on);
    }

    public void OnClickIcon()
    {
        // onClick needs quest data, so it never fires for icons set up only through the id-based
        // overload.
        if (onClick != null && data != null)
            onClick(data);

        if (onClickCallback != null)
            onClickCallback(this);
    }

    public bool enableCollider
    {
        set
        {
            button.GetComponent<BoxCollider>().enabled = value;
        }
    }
}


public class MonsterIconAsset
{
    public AssetBundleLoader loader;
    Dictionary<int, UIAtlas> atlasCache = new Dictionary<int, UIAtlas>();

    public MonsterIconAsset(AssetBundleLoader loader)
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

        var assetId = AssetId(mid);
        if (atlasCache.ContainsKey(assetId))
        {
            return atlasCache[assetId];
        }

        var prefabName = string.Format("MonsterIcon{0}.prefab", assetId);
        var prefab = loader.LoadObject(AssetName(assetId), prefabName) as GameObject;
        // A missing prefab is not cached, so the next call tries loading it again.
        if (prefab == null)
        {
            return null;
        }

        atlas = prefab.GetComponent<UIAtlas>();
        atlasCache.Add(assetId, atlas);

        return atlas;
    }

    public string GetSpriteName(long mid)
    {
        return mid.ToString();
    }

    public int AssetId(long mid)
    {
        var monster = MonoSingleton<DataManager>.instance.GetMonster(mid);
        // Unknown master ids fall back to asset id 1.
        if (monster == null) return 1;
        return monster.icon;
    }

    public string AssetName(int assetId)
    {
        return "monster_icon/monster_icon_" + assetId;
    }
}
