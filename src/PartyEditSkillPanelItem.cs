/*
 * Fills one plate with an ability's or skill's name, rarity and description, using the layout
 * chosen by the serialized type. A null entry or one with id 0 is drawn as an empty slot with a
 * grey gradient name and its rarity icon hidden.
 */
using UnityEngine;

// スキル、アビリティのテキスト情報を表示するアイテム.
public class PartyEditSkillPanelItem : MonoBehaviour
{
	public enum TYPE
	{
		SKILL,
		ABILITY,
	}

	[SerializeField] UISprite plate;
	[SerializeField] UILabel name;
	[SerializeField] UISprite rarity;
	[SerializeField] UILabel desc;
	[SerializeField] TYPE type = TYPE.SKILL;

	public void Setup(MasterData.Skill2 data)
	{
		// The type is set in the inspector, so ability or skill is decided by which list the item
		// sits in, not by the data.
		if(type == TYPE.ABILITY) {
			SetupAbility(data);
		}
		else {
			SetupSkill(data);
		}
	}

	void SetupAbility(MasterData.Skill2 data)
	{
		// アビリティがない場合.
		if(data == null || data.id == 0) {
			plate.spriteName = "ability_nothing_l";
			rarity.gameObject.SetActive(false);
			// The gradient ending in grey gives the placeholder name its greyed look.
			name.applyGradient = true;
			name.gradientBottom = Color.gray;
			name.text = "NO ABILITY";
			desc.text = string.Empty;
			return;
		}

		plate.spriteName = CommonAtlasSprite.AbilityPlateName(data.attr);
		// Ability names are drawn without a gradient, while skill names are tinted with their
		// attribute colour.
		name.applyGradient = false;
		name.text = data.name;
		rarity.gameObject.SetActive(true);
		rarity.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.rare);
		desc.text = data.GetInfoStringForDetail();
	}

	void SetupSkill(MasterData.Skill2 data)
	{
		if(data == null || data.id == 0) {
			plate.spriteName = "skill_nothing_l";
			rarity.gameObject.SetActive(false);
			name.applyGradient = true;
			name.gradientBottom = Color.gray;
			name.text = "NO SKILL";
			// Unlike an empty ability, which gets a blank description, an empty skill slot shows
			// the localized normal-attack text.
			desc.text = Localization.Get("CMN_NORMAT_ATTACK");
			return;
		}

		plate.spriteName = CommonAtlasSprite.SkillPlateName(data.attr);
		name.applyGradient = true;
		name.gradientBottom = CommonAtlasSprite.GetAttrColor(data.attr);
		name.text = data.name;
		rarity.gameObject.SetActive(true);
		rarity.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.rare);
		// Skills use the prefab info string, while abilities use the detail string.
		desc.text = data.GetInfoStringForPrefab();
	}
}
