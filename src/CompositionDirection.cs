/*
 * Plays the unit composition cutscene through an Animator. Play fills the base and material icons,
 * the awakening and level-limit labels, the skill slot rows and the result captions, then writes
 * the flags and counts the animator branches on. The private properties read and write animator
 * parameters, so those values live in the animator and not in fields. The public stage methods set
 * further parameters per stage, and OnClick clears the tap wait.
 */
using System.Collections.Generic;
using System.Linq;
using CompositionData;
using UnityEngine;

public class CompositionDirection : MonoBehaviour {
  public int material_num = 1;

  public delegate void OnFinished();

  public Composition composition;
  public CompositionMaterialSelect matrSelect;
  public Animator animator;
  public SpineUtility creator;
  public CharacterIconBase baseIcon;
  public List<CharacterIconBase> materialIcons;
  public UILabel srcAwake, destAwake, srcMLv, destMLv;
  public List<CompositionDirectionSkill> skills;
  public List<UISprite> abilitySkillText;
  public UITexture cutin;
  public OnFinished onFinished;

  private bool isAbilityEvo = false;
  private bool isAbilityInherit = false;
  private bool isSkillEvo = false;
  private bool isSkillInherit = false;

  bool isAwakening {get{return animator.GetBool("isAwakening");}set{animator.SetBool("isAwakening", value);}}
  int minSlot {get{return animator.GetInteger("minSlot");}set{animator.SetInteger("minSlot", value);}}
  int maxSlot {get{return animator.GetInteger("maxSlot");}set{animator.SetInteger("maxSlot", value);}}
  bool isAbility {get{return animator.GetBool("isAbility");}set{animator.SetBool("isAbility", value);}}
  bool isUSkill {get{return animator.GetBool("isUSkill");}set{animator.SetBool("isUSkill", value);}}
  int abilitySkillNum {get{return animator.GetInteger("AbilitySkillNum");}set{animator.SetInteger("AbilitySkillNum", value);}}
  bool isGodSkill {get{return animator.GetBool("isGodSkill");}set{animator.SetBool("isGodSkill", value);}}

  /// <summary>
  /// Takes the name of a stage, in the order Start, Awakening, Slot1 to Slot5, Ability,
  /// UltimateSkill, AbilitySkill, GodSkill. isWhiteout is set when no later stage has anything to
  /// show. Example: with no open slot, no ability, no ultimate skill, abilitySkillNum 0 and no god
  /// skill, Awakening sets it.
  /// </summary>
  public void WaitTap(string name = "")
  {
    switch(name) {
    // Start returns without setting isWaitTap, so no tap wait follows it; it flags the whiteout
    // only when nothing at all changed.
    case "Start":
      if (!isAwakening && minSlot == 0 && !isAbility && !isUSkill && abilitySkillNum == 0 && !isGodSkill)
        animator.SetBool("isWhiteout", true);
      return;
    case "Awakening":
      if (minSlot == 0 && !isAbility && !isUSkill && abilitySkillNum == 0 && !isGodSkill)
        animator.SetBool("isWhiteout", true);
      break;
    case "Slot1":
      // A slot stage returns early, without a tap wait, while higher slots are still to open: with
      // maxSlot 3, Slot1 and Slot2 return and Slot3 goes on to the checks and the wait.
      if (maxSlot > 1) return;
      if (!isAbility && !isUSkill && abilitySkillNum == 0 && !isGodSkill)
        animator.SetBool("isWhiteout", true);
      break;
    case "Slot2":
      if (maxSlot > 2) return;
      if (!isAbility && !isUSkill && abilitySkillNum == 0 && !isGodSkill)
        animator.SetBool("isWhiteout", true);
      break;
    case "Slot3":
      if (maxSlot > 3) return;
      if (!isAbility && !isUSkill && abilitySkillNum == 0 && !isGodSkill)
        animator.SetBool("isWhiteout", true);
      break;
    case "Slot4":
      if (maxSlot > 4) return;
      if (!isAbility && !isUSkill && abilitySkillNum == 0 && !isGodSkill)
        animator.SetBool("isWhiteout", true);
      break;
    case "Slot5":
      if (!isAbility && !isUSkill && abilitySkillNum == 0 && !isGodSkill)
        animator.SetBool("isWhiteout", true);
      break;
    case "Ability":
      if (!isUSkill && abilitySkillNum == 0 && !isGodSkill)
        animator.SetBool("isWhiteout", true);
      break;
    case "UltimateSkill":
      if (abilitySkillNum == 0 && !isGodSkill)
        animator.SetBool("isWhiteout", true);
      break;
    case "AbilitySkill":
      if (!isGodSkill)
        animator.SetBool("isWhiteout", true);
      break;
    case "GodSkill":
      animator.SetBool("isWhiteout", true);
      break;
    default:
      break;
    }
    animator.SetBool("isWaitTap", true);
  }

  public void OnClick() {
    animator.SetBool("isWaitTap", false);
  }

  public void ActiveSlot(int index) {
    skills[index].Active();
  }

  public void UnitEffectStart(int no = 1) {
    animator.SetInteger("UnitEffect", no);
  }

  /// <summary>
  /// Switches to effect 2 only when num is not above the material count set by Play; with 3
  /// materials, calls with 4 or 5 do nothing.
  /// </summary>
  public void UnitEffectStart2(int num = 0) {
    if( num <= material_num){
      animator.SetInteger("UnitEffect", 2);
    }
  }

  public void UnitEffectEnd() {
    animator.SetInteger("UnitEffect", 0);
  }

  public void Play(CompositionExecute data, AssetBundleLoader loader) {
    NGUITools.SetActive(this.gameObject, true);

    // キャラアイコン設定
    creator.SetAsset("char", data.baseChara.mid, "motion");
    creator.LoadAsset(loader);
    creator.Create("idle");
    baseIcon.Init(data.baseChara, composition.GetCharacterIconAsset());

    // Shows one icon per selected material and hides the rest; the second loop runs to index 4, so
    // materialIcons needs at least five entries.
    List<CharacterIcon.Data> materialsData = matrSelect.GetMultiSelected2();
    material_num = materialsData.Count;
    for (int i = 0; i < material_num; i++) {
      NGUITools.SetActive(materialIcons[i].gameObject, true);
      materialIcons[i].Init(materialsData[i], composition.GetCharacterIconAsset());
      materialIcons[i].ResetSelect(false);
    }
    for (int i = material_num; i < 5; i ++) {
      NGUITools.SetActive(materialIcons[i].gameObject, false);
    }

    // 覚醒
    isAwakening = data.awake_cnt > 0 || data.maxlevel_cnt > 0;
    if (data.awake_cnt > 0) {
      // Shows the value before and after the change: awake 3 with awake_cnt 2 gives "1" and "3".
      // With no change both labels show the current value, and the level-limit pair works the same
      // way.
      srcAwake.text = (data.baseChara.awake - data.awake_cnt).ToString();
      destAwake.text = data.baseChara.awake.ToString();
    } else {
      string awake = data.baseChara.awake.ToString();
      srcAwake.text = destAwake.text = awake;
    }

    // 限凸
    if (data.maxlevel_cnt > 0) {
      srcMLv.text = (data.baseChara.maxlevel - data.maxlevel_cnt).ToString();
      destMLv.text = data.baseChara.maxlevel.ToString();
    } else {
      string maxlevel = data.baseChara.maxlevel.ToString();
      srcMLv.text = destMLv.text = maxlevel;
    }

    // スキル解放スロット
    if (data.open_skill_slot.Count > 0) {
      // Slots are stored 1-based so that 0 can mean none opened: first and last entries 1 and 3
      // give minSlot 2 and maxSlot 4.
      minSlot = data.open_skill_slot.First() + 1;
      maxSlot = data.open_skill_slot.Last() + 1;
    } else {
      minSlot = 0;
      maxSlot = 0;
    }
    isAbility = data.open_ability_slot.Count > 0;

    isAbilityEvo = false;
    isAbilityInherit = false;
    foreach(CompositionExecute.Skill_and_New ai in data.abilities) {
      if (ai.type == 1) isAbilityEvo = true;
      else if (ai.type == 2) isAbilityInherit = true;
    }
    isSkillEvo = false;
    isSkillInherit = false;
    isUSkill = false;
    // Stops at the shorter of the result skills and the slot rows. Type 1 marks skill evolution,
    // type 2 marks inheritance and type 4 marks the ultimate skill stage.
    for (int i = 0; i < data.skills.Count && i < skills.Count; i++) {
      CompositionExecute.Skill_and_New s = data.skills[i];
      skills[i].SetSkill(s);
      // Slots below index minSlot - 1 show as already active. Newly opened slots start locked and
      // are activated by the ActiveSlot events.
      if (i < minSlot - 1) skills[i].Active();
      else skills[i].Deactive();
      if (s.type == 1) isSkillEvo = true;
      else if (s.type == 2) isSkillInherit = true;
      else if (s.type == 4) isUSkill = true;
    }
    // Each set flag takes the next caption sprite in a fixed order, and the final count tells the
    // animator how many captions to show. Ability evolution plus skill inheritance fill sprites 0
    // and 1 and leave the count at 2; up to four entries are needed.
    abilitySkillNum = 0;
    if (isAbilityEvo) {
      abilitySkillText[abilitySkillNum].spriteName = "title_abi_shinka";
      abilitySkillText[abilitySkillNum].MakePixelPerfect();
      abilitySkillNum++;
    }
    if (isAbilityInherit) {
      abilitySkillText[abilitySkillNum].spriteName = "title_abi_keisyou";
      abilitySkillText[abilitySkillNum].MakePixelPerfect();
      abilitySkillNum++;
    }
    if (isSkillEvo) {
      abilitySkillText[abilitySkillNum].spriteName = "title_skill_shinka";
      abilitySkillText[abilitySkillNum].MakePixelPerfect();
      abilitySkillNum++;
    }
    if (isSkillInherit) {
      abilitySkillText[abilitySkillNum].spriteName = "title_skill_keisyou";
      abilitySkillText[abilitySkillNum].MakePixelPerfect();
      abilitySkillNum++;
    }

    // カットイン演出
    isGodSkill = data.god_flg;
    // Otherwise the texture is cleared, so a cutin from an earlier run does not carry over.
    if (isGodSkill)
      cutin.mainTexture = loader.LoadObject("cutin_char/" + data.baseChara.mid, "char.png") as Texture2D;
    else
      cutin.mainTexture = null;
  }

  public void WhiteoutEnd() {
    animator.SetBool("isEnd", true);
  }

  /// <summary>
  /// Hides first, which deactivates the pre-opened slots, then notifies the listener.
  /// </summary>
  public void End() {
    Hide();
    if (onFinished != null)
      onFinished();
  }

  public void Start() {
    for (int i = 0; i < minSlot - 1; i++)
      skills[i].Active();
  }

  public void Hide() {
    // Uses minSlot - 1 as the upper bound, the same count of slots that Play activated.
    for (int i = 0; i < minSlot - 1; i++)
      skills[i].Deactive();
    NGUITools.SetActive(this.gameObject, false);
  }
}
