/*
 * Drag icons for party editing. Each subclass looks up its icon component on dragIcon the first
 * time it is needed and passes its asset to the matching component on each drop target. It reports
 * its data and id (eid or cid) through the PartyDragIcon overrides, and InitIcon draws only when
 * iconData is set.
 */
using UnityEngine;

public class PartyDragAccessory : PartyDragIcon
{
    private AccessoryIconBase _accsIcon;
    private AccessoryIconAsset asset;

    public AccessoryIcon.Data iconData { get; set; }

    private AccessoryIconBase accsIcon
    {
        get
        {
            // The component is cached once found; a null lookup result is not cached, so the
            // lookup repeats.
            return this._accsIcon ?? (this._accsIcon = dragIcon.GetComponent<AccessoryIconBase>());
        }
    }

    public void SetAsset(AccessoryIconAsset asset)
    {
        this.asset = asset;
        // Every drop target must carry a PartyDropAccessory component, or this call throws.
        this.dropTarget.ForEach(t => t.GetComponent<PartyDropAccessory>().SetAsset(asset));
    }

    public override object GetData()
    {
        return iconData;
    }

    public override string GetID()
    {
        return iconData == null ? null : iconData.eid;
    }

    public override void InitIcon()
    {
        if (iconData != null)
        {
            this.accsIcon.Init(iconData, asset, null);
        }
    }
}

public class PartyDragCharacter : PartyDragIcon
{
    private PlainCharacterIcon _charaIcon;
    private CharacterIconAsset asset;

    public CharacterIcon.Data iconData { get; set; }

    private PlainCharacterIcon charaIcon
    {
        get
        {
            return this._charaIcon ?? (this._charaIcon = dragIcon.GetComponent<PlainCharacterIcon>());
        }
    }

    public void SetAsset(CharacterIconAsset asset)
    {
        this.asset = asset;
        // Every drop target must carry a PartyDropCharacter component, or this call throws.
        this.dropTarget.ForEach(t => t.GetComponent<PartyDropCharacter>().SetAsset(asset));
    }

    public override object GetData()
    {
        return iconData;
    }

    public override string GetID()
    {
        return iconData == null ? null : iconData.cid;
    }

    public override void InitIcon()
    {
        if (iconData != null)
        {
            this.charaIcon.Init(iconData, asset);
        }
    }
}
