/*
 * Single row in the skill list that shows a skill's name, detail text, rarity and attribute, and
 * grows to fit the description. Setting null resets the height to the minimum and clears the name,
 * description and attribute text, but leaves the sprites unchanged.
 */
using UnityEngine;
using MasterData;


public class CompositionItemSkill : MonoBehaviour
{
    [SerializeField] private UIWidget _main;
    [SerializeField] private UISprite _lineSprite;
    [SerializeField] private UISprite _rareSprite;
    [SerializeField] private UISprite _attrSprite;
    [SerializeField] private UILabel _attrLabel;
    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private UILabel _descLabel;

    public Color lineColor
    {
        set { _lineSprite.color = value; }
    }

    private const int minHeight = 134;

    private Skill2 _data;
    public Skill2 data
    {
        get { return _data; }
        set
        {
            _data = value;

            if (_data != null)
            {
                _nameLabel.text = _data.name;
                _descLabel.text = _data.GetInfoStringForDetail();

                _rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.rare, false);
                _attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(data.attr);
                CommonAtlasSprite.AttrInfo info = CommonAtlasSprite.GetAttrInfo(data.attr);
                // The attribute colour's r, g and b are each written as two lowercase hex digits
                // for the localized colour tag, followed by the attribute name.
                _attrLabel.text = Localization.Format("CMPS_ATTR_COLOR_TAG_FORMAT", string.Format("{0:x2}{1:x2}{2:x2}", info.col.r, info.col.g, info.col.b), info.name);

                // Example: a description 200 high placed at y -30 gives 240, which is above the
                // floor of 134 and so is kept.
                int h = _descLabel.height + Mathf.Abs((int)_descLabel.transform.localPosition.y) + 10;
                _main.height = h <= minHeight ? minHeight : h;
            }
            else
            {
                _main.height = minHeight;
                _nameLabel.text = string.Empty;
                _descLabel.text = string.Empty;
                _attrLabel.text = string.Empty;
            }
        }
    }
}
