using UnityEngine;

/// <summary>
/// Shows a skill's attribute icon and name.
/// </summary>
public class MypageSkillInfo : MonoBehaviour
{
  public UISprite _attr;
  public UILabel _name;

  public void Init(int attr, string name)
  {
    // Attribute 0 uses the blank sprite, and every other value uses its attribute sprite.
    switch (attr)
    {
      case 0:
        this._attr.spriteName = CommonAtlasSprite.SkillAttrBlankSpriteName();
        break;
      default:
        this._attr.spriteName = CommonAtlasSprite.SkillAttrSpriteName(attr);
        break;
    }
    this._name.text = name;
  }
}
