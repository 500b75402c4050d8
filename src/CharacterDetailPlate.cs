/*
 * Shows a skill's rarity, attribute plate and name when a skill is assigned through the write-only
 * property, and hides the whole plate when it is set to null.
 */
using UnityEngine;

public class CharacterDetailPlate : MonoBehaviour {
	public enum TYPE {
		LARGE,
		SMALL
	}
	public TYPE type;
	public UISprite plateSprite;
	public UISprite rareSprite;
	public UILabel nameLabel;

	public MasterData.Skill2 skill {
		set {
			if (value != null) {
				this.gameObject.SetActive(true);
				this.rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(value.rare, true);
				this.plateSprite.spriteName = CommonAtlasSprite.AbilityPlateName(value.attr, true);
				this.nameLabel.text = value.name;
			}
			else {
				this.gameObject.SetActive(false);
			}
		}
	}
}
