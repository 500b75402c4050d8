// Written for area 9 (composition): CompositionSkillEvolutionCheckPopup, the popup where the skills that may evolve are ticked before the confirm screen.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CompositionSkillEvolutionCheckPopup : MonoBehaviour
{
	List<CompositionData.BaseSkillInfo> skills = new List<CompositionData.BaseSkillInfo>();
	Action onClose;

	public List<CompositionData.BaseSkillInfo> list { get { return skills; } }

	public void Show(List<CompositionData.BaseSkillInfo> skills, Action callback)
	{
		this.skills = skills;
		onClose = callback;
		gameObject.SetActive(true);
	}

	// Row index: evolve (evo_check 1) or keep (0).
	public void Toggle(int index)
	{
		if (index >= 0 && index < skills.Count) skills[index].evo_check = skills[index].evo_check != 0 ? 0 : 1;
	}

	public void OnClickOK()
	{
		gameObject.SetActive(false);
		Action cb = onClose;
		onClose = null;
		if (cb != null) cb();
	}
}
