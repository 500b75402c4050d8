/*
 * Skill entry in the character detail view; it exposes its skill data and, when clicked, passes
 * itself to the registered callback.
 */
using UnityEngine;

public class CharacterDetailSkill : MonoBehaviour {

	public delegate void SkillClickCallback(CharacterDetailSkill skill);
	
	public UISprite attr;
	public UILabel rare;
	public UILabel name;

	private SkillClickCallback onSkillClick;
	private CharacterDetailData.Skill skillData;

	public CharacterDetailData.Skill data {
		get	{ return skillData;	}
	}
	
	public void Init(CharacterDetailData.Skill data, SkillClickCallback callback, bool setBlank=false) {
	}
	
	/// <summary>
	/// Nothing happens while no callback is set; the handler gets this component so it can read the
	/// data property.
	/// </summary>
	public void OnClick() {
		if (onSkillClick != null) {
			onSkillClick(this);
		}
	}
}
