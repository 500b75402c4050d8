/*
 * Displays one accessory plate: the item image from its atlas, a rarity frame, an awake-level
 * sprite and, for some rarities, a flash effect, and reports taps with the ids it holds. Init
 * stores the ids and calls Setup, which loads the atlas through AccessaryPlateAsset, optionally
 * reusing an AtlasCache the caller shares across plates. When Setup returns false the plate shows
 * the empty-slot frame instead. SetPositionInfo stores the extra pid and pos values that OnTap
 * passes to onTap along with mid and eid.
 */
using UnityEngine;

public class AccessaryPlate : MonoBehaviour
{
    public delegate void OnTapCallback(int mid, string eid, int pid, int pos);
    public OnTapCallback onTap;

    [SerializeField]
    private UISprite imageSprite;
    [SerializeField]
    private UISprite frameSprite;
    [SerializeField]
    private FlashIcon flashIcon;
    [SerializeField] 
    private UISprite awakeSprite;

    private int mid;
    private string eid;
    private int awake;
    private int pid;
    private int pos;


    public void Init(int mid = 0, string eid = null, int awake = 0, AssetBundleLoader loader = null, AccessaryPlateAsset.AtlasCache cache = null)
    {
        this.mid = mid;
        this.eid = eid;
        this.awake = awake;
        // Setup fails when mid is 0, no loader is given or the atlas cannot be loaded, so the
        // plate falls back to the empty frame with no image or flash.
        if (!Setup(mid, awake, loader, cache))
        {
            frameSprite.spriteName = "frame_accessory_icon_noaccessory";
            imageSprite.gameObject.SetActive(false);
            EnableFlashIcon(false);
        }
    }

    private bool Setup(int mid, int awake, AssetBundleLoader loader, AccessaryPlateAsset.AtlasCache cache)
    {
        // Nothing can be drawn without a master id and a loader, so the awake sprite is hidden
        // before any atlas lookup.
        if (mid == 0 || loader == null)
        {
            awakeSprite.gameObject.SetActive(false);
            return false;
        }

        awakeSprite.gameObject.SetActive(true);
        // The sprite name comes straight from the awake value; for example, awake 3 gives
        // "revo_3".
        awakeSprite.spriteName = "revo_" + awake;

        // When the cache already holds this item's asset id, the atlas is returned without
        // touching the loader.
        UIAtlas atlas = AccessaryPlateAsset.LoadAtlas(loader, mid, cache);
        if (atlas == null)
        {
            return false;
        }

        imageSprite.atlas = atlas;
        imageSprite.spriteName = AccessaryPlateAsset.GetSpriteName(mid);
        imageSprite.gameObject.SetActive(true);

        MasterData.Equipment master = MonoSingleton<DataManager>.instance.GetEquipment(mid);
        // Only rarities 60 and 65 get the flash effect, and the rarity picks its sprite prefix.
        if (master != null && (master.rare == 60 || master.rare == 65))
        {
            EnableFlashIcon(true, master.rare);
        }
        else
        {
            EnableFlashIcon(false);
        }

        // master can be null here, in which case FrameRarityName returns an empty string and the
        // frame name is just "common_aframe02_".
        frameSprite.spriteName = "common_aframe02_" + FrameRarityName(master);
        return true;
    }

    private void EnableFlashIcon(bool enable, int rare = 60)
    {
        if (enable)
        {
            // A rarity of 65 selects the "S110_" sprite prefix; any other value, including the
            // default 60, selects "110_".
            if (rare == 65)
            {
                flashIcon.namePrefix = "S110_";
            }
            else
            {
                flashIcon.namePrefix = "110_";
            }

            flashIcon.gameObject.SetActive(true);
        }
        else
        {
            flashIcon.gameObject.SetActive(false);
        }
    }

    private string FrameRarityName(MasterData.Equipment master)
    {
        if (master == null)
        {
            return string.Empty;
        }
        return CommonAtlasSprite.CharRarityName(master.rare, false);
    }


    public void SetPositionInfo(int pid, int pos)
    {
        this.pid = pid;
        this.pos = pos;
    }

    /// <summary>
    /// pid and pos stay 0 until SetPositionInfo is called, and mid and eid are the values last
    /// passed to Init.
    /// </summary>
    public void OnTap()
    {
        if (onTap != null)
        {
            onTap(mid, eid, pid, pos);
        }
    }


    /// <summary>
    /// Looks up the BoxCollider on every access instead of caching it.
    /// </summary>
    public bool enableCollider
    {
        get { return GetComponent<BoxCollider>().enabled; }
        set { GetComponent<BoxCollider>().enabled = value; }
    }
}
