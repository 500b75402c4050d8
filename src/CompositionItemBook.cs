/*
 * Single row in the skill-book list that shows a character icon, the book's name, description,
 * rarity and attribute. It sizes itself to fit the description. The asset field must be set before
 * data, because the data setter passes it into the icon's Init. Setting null data, or data with no
 * master, clears only the two text labels; the icon, sprites and height stay as before.
 */
using UnityEngine;
using CompositionData;


public class CompositionItemBook : MonoBehaviour
{
    [SerializeField] private UIWidget _main;
    [SerializeField] private CharacterIconBase _icon;
    [SerializeField] private UISprite _lineSprite;
    [SerializeField] private UISprite _rareSprite;
    [SerializeField] private UISprite _attrSprite;
    [SerializeField] private UILabel _attrLabel;
    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private UILabel _descLabel;

    [HideInInspector] public CharacterIconAsset asset = null;

    public Color lineColor
    {
        set { _lineSprite.color = value; }
    }

    private const int minHeight = 134;

    private SkillBookInfo _data;
    public SkillBookInfo data
    {
        get { return _data; }
        set
        {
            _data = value;

            if (_data != null && _data.master != null)
            {
                _icon.Init(_data.iconData, asset, null);
                _icon.detail = CharacterIconBase.DETAIL.TAP;
                _icon.charaID = _data.iconData.cid;

                _nameLabel.text = _data.master.name;
                _descLabel.text = _data.master.GetInfoStringForPrefab();

                _rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.master.rare, false);
                _attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(data.master.attr);
                CommonAtlasSprite.AttrInfo info = CommonAtlasSprite.GetAttrInfo(data.master.attr);
                // The r, g and b components of the attribute colour are each formatted as two
                // lowercase hex digits and passed with the attribute name into the localized
                // colour-tag format.
                _attrLabel.text = Localization.Format("CMPS_ATTR_COLOR_TAG_FORMAT", string.Format("{0:x2}{1:x2}{2:x2}", info.col.r, info.col.g, info.col.b), info.name);

                // Height is the description's height plus its distance from the row top plus 10
                // padding, floored at 134. Example: a description 80 high at y -40 gives 130,
                // which becomes 134; at 120 high it gives 170.
                int h = _descLabel.height + Mathf.Abs((int)_descLabel.transform.localPosition.y) + 10;
                _main.height = h <= minHeight ? minHeight : h;
            }
            else
            {
                _nameLabel.text = string.Empty;
                _descLabel.text = string.Empty;
            }
        }
    }
}
