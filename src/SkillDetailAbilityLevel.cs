/*
 * Shows one ability level: the rarity sprite with an "_l" suffix, the level as "Lv.N", and the
 * master description.
 */
using MasterData;
using UnityEngine;

public class SkillDetailAbilityLevel : MonoBehaviour {
  [SerializeField] private UISprite raritySprite;
  [SerializeField] private UILabel levelLabel;
  [SerializeField] private UILabel descLabel;

  public void Init(Skill master) {
    raritySprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(master.rare, false) + "_l";
    levelLabel.text = string.Format("Lv.{0}", master.level);
    descLabel.text = master.info;
  }
}
