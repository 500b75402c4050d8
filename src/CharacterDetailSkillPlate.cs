/*
 * Draws one skill slot, either filled with a skill or empty, and holds its selected and disabled
 * marks. A tap is forwarded to onClickSkillDetail with the stored skill, detail and slot index
 * unless the disabled mark is shown.
 */
using UnityEngine;

public class CharacterDetailSkillPlate : MonoBehaviour {
	public delegate void OnClickSkillDetail(MasterData.Skill2 data, CharacterDetailData.Detail detail, int slot_index);
	public OnClickSkillDetail onClickSkillDetail;

	[SerializeField] GameObject emptyBg;
	[SerializeField] GameObject skillInfo;
	[SerializeField] UISprite attrSprite;
	[SerializeField] UISprite raritySprite;
	[SerializeField] UILabel nameLabel;
	[SerializeField] GameObject selected;
	[SerializeField] GameObject disable;

	MasterData.Skill2 data;
	CharacterDetailData.Detail detail;
	int slot_index;
	
	/// <summary>
	/// An empty slot is usually given index -1, and callers rely on that to skip it. Init does not
	/// clear onClickSkillDetail.
	/// </summary>
	public void Init(MasterData.Skill2 data, CharacterDetailData.Detail detail = null, int slot_index = -1) {
		this.data = data;
		this.detail = detail;
		this.slot_index = slot_index;

		if (data != null) {
			this.skillInfo.SetActive(true);
			this.emptyBg.SetActive(false);
			attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName (data.attr);
			raritySprite.spriteName = CommonAtlasSprite.SkillRareSpriteName (data.rare, false);
			this.nameLabel.text = data.name;
		}
		else {
			this.emptyBg.SetActive(true);
			this.skillInfo.SetActive(false);
		}
	}

	public void SelectMark(bool on) {
		this.selected.SetActive(on);
	}

	/// <summary>
	/// The disabled mark is optional, so a plate without it can never be disabled.
	/// </summary>
	public void DisableMark(bool on) {
		if (this.disable != null) {
			this.disable.SetActive(on);
		}
	}

	/// <summary>
	/// Selection has no separate flag; it is the active state of the selected mark.
	/// </summary>
	public bool isSelected {
		get { return selected.activeSelf; }
	}

	public bool isDisabled {
		get { return this.disable != null && this.disable.activeSelf; }
	}

	public int index {
		get { return this.slot_index; }
	}

	public MasterData.Skill2 master {
		get { return this.data; }
	}

	/// <summary>
	/// Blocked while disabled; for an empty slot the handler receives a null skill.
	/// </summary>
	public void OnTap() {
		if (this.disable != null && this.disable.activeSelf) {
			return;
		}

		if (this.onClickSkillDetail != null) {
			onClickSkillDetail( this.data, this.detail, this.slot_index );
		}
	}
}
