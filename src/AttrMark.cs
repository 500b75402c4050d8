/*
 * Sets the attribute sprite and the rarity sprite, and resizes the rarity sprite to its size in
 * the atlas.
 */
using UnityEngine;

public class AttrMark : MonoBehaviour
{
    [SerializeField]
    UISprite attrMark;
    [SerializeField]
    UISprite rareMark;

    public void Init(int attr, int rare)
    {
        attrMark.spriteName = CommonAtlasSprite.AttrSpriteName(attr, CommonAtlasSprite.SCALE.NORMAL);
        // The local position is saved before SetRect and restored after it, so resizing does not
        // move the mark; if the atlas has no such sprite, the old size is kept.
        Vector3 org = rareMark.gameObject.transform.localPosition ;
        rareMark.spriteName = CommonAtlasSprite.RareSpriteName(rare);
        UISpriteData atlasSprite = rareMark.GetAtlasSprite();
        if (atlasSprite != null)
        {
            UIRect uir = rareMark.GetComponent<UIRect>();
            uir.SetRect(0, 0, atlasSprite.width, atlasSprite.height);
        }
        rareMark.gameObject.transform.localPosition = org;
    }
}
