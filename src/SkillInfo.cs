using UnityEngine;

/// <summary>
/// One skill's plate (rarity, attribute, name); a tap calls onClick with the plate, whose data is
/// the skill shown. A null skill hides the plate.
/// </summary>
public class SkillInfo : MonoBehaviour
{
	public delegate void OnClickCallback(SkillInfo skill);

	public OnClickCallback onClick;
	[SerializeField] private UISprite rareSprite;
	[SerializeField] private UISprite attrSprite;
	[SerializeField] private UILabel nameLabel;

	private MasterData.Skill2 _data;

	public MasterData.Skill2 data { get { return _data; } }

	public void Init(MasterData.Skill2 skill)
	{
		_data = skill;
		gameObject.SetActive(skill != null);
		if (skill == null) return;
		if (rareSprite != null) rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(skill.rare);
		if (attrSprite != null) attrSprite.spriteName = CommonAtlasSprite.SkillAttrSpriteName(skill.attr);
		if (nameLabel != null) nameLabel.text = skill.name;
	}

	/// <summary>The plate's tap.</summary>
	public void OnClick()
	{
		if (onClick != null && _data != null) onClick(this);
	}
}
