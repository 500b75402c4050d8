/*
 * Shows a skill's rarity sprite, name and description, and hides the whole object when given no
 * skill data.
 */
using UnityEngine;

public class AcceDetailSkillInfo : MonoBehaviour {
	[SerializeField] UISprite skillRarity;
	[SerializeField] UILabel skillName;
	[SerializeField] UILabel skillDesc;

	public void Init(MasterData.Skill data) {
		gameObject.SetActive(data != null);
		if (data != null) {
			skillRarity.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.rare, false);
			skillName.text = data.name;
			skillDesc.text = data.info;
		}
	}
}
