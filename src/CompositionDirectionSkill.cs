/*
 * Draws one skill slot row. SetSkill keeps the skill and sets its attribute and rarity icons.
 * Active shows the skill frame and the skill name and hides the lock. Deactive shows the empty
 * frame, the normal-attack placeholder and the lock, but keeps the stored skill.
 */
using CompositionData;
using UnityEngine;

public class CompositionDirectionSkill : MonoBehaviour {
  public UISprite attr, rare, waku, lockIcon;
  public UILabel skillname;

  private CompositionExecute.Skill_and_New skill;

  public void SetSkill(CompositionExecute.Skill_and_New skill) {
    this.skill = skill;
    attr.spriteName = CommonAtlasSprite.SkillAttrSpriteName(skill.master.attr);
    attr.MakePixelPerfect();
    rare.spriteName = CommonAtlasSprite.SkillRareSpriteName(skill.master.rare, false);
    rare.MakePixelPerfect();
  }

  public void Active() {
    waku.spriteName = "battle_ActionSlot_skillname_frame";
    if (skill != null)
      skillname.text = skill.master.name;
    NGUITools.SetActive(lockIcon.gameObject, false);
  }

  public void Deactive() {
    waku.spriteName = "battle_ActionSlot_skillname_frame_noskill";
    skillname.text = "no skill（通常攻撃）";
    NGUITools.SetActive(lockIcon.gameObject, true);
  }
}
