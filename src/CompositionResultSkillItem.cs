// Written for area 9 (composition): CompositionResultSkillItem, one learnt skill or ability row in the result screen's lists.
using System;
using UnityEngine;

public class CompositionResultSkillItem : MonoBehaviour
{
	[SerializeField] UILabel nameLabel;
	[SerializeField] GameObject button;
	[SerializeField] GameObject selectMark;

	public Action<MasterData.Skill2> onClickThis;
	public Composition.TYPE type = Composition.TYPE.SKILL;
	public bool isSelectable;

	public bool useButton
	{
		get { return button != null && button.activeSelf; }
		set { if (button != null) button.SetActive(value); }
	}

	CompositionData.CompositionExecute.Skill_and_New _data;
	// A row with no data hides itself; otherwise it shows the skill's name and its check mark.
	public CompositionData.CompositionExecute.Skill_and_New data
	{
		get { return _data; }
		set
		{
			_data = value;
			gameObject.SetActive(value != null);
			if (value == null) return;
			if (nameLabel != null) nameLabel.text = value.master != null ? value.master.name : string.Empty;
			if (selectMark != null) selectMark.SetActive(isSelectable && value.isSalvage);
		}
	}

	// Tapping a selectable row (the skills about to be lost) marks it for salvage, then tells the owner which skill it is.
	public void OnClick()
	{
		if (_data == null) return;
		if (isSelectable)
		{
			_data.isSalvage = !_data.isSalvage;
			if (selectMark != null) selectMark.SetActive(_data.isSalvage);
		}
		if (onClickThis != null && _data.master != null) onClickThis(_data.master);
	}
}
