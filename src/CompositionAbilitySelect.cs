// Written for area 9 (composition): CompositionAbilitySelect, the popup of the result screen where the skills or abilities the character keeps are chosen.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompositionAbilitySelect : MonoBehaviour
{
	public delegate void OnSelectItem();
	public delegate void OnFinishedMove();
	public delegate void OnSelected();

	public OnSelectItem onSelectItem;
	public OnSelected onSelected;
	[SerializeField] GameObject okButton;
	// One row per skill (or ability) of the result, and its mark shown while the row is kept.
	[SerializeField] CompositionResultItem[] items = new CompositionResultItem[0];
	[SerializeField] GameObject[] keptMarks = new GameObject[0];

	public Composition.TYPE type { get; private set; }
	public CompositionData.CompositionExecute data { get; private set; }
	int selected = -1;
	// Slots: as many rows as CreateInitialSelect keeps (those with an index); freed: the place of the row last let go.
	int slots, freed;

	List<CompositionData.CompositionExecute.Skill_and_New> rows { get { return type == Composition.TYPE.SKILL ? data.skills : data.abilities; } }
	List<CompositionData.CompositionExecute.Skill_and_New> kept { get { return type == Composition.TYPE.SKILL ? data.selectedSkills : data.selectedAbilities; } }

	public void Show(Composition.TYPE type, CompositionData.CompositionExecute data)
	{
		this.type = type;
		this.data = data;
		selected = -1;
		slots = rows.Count(r => r.index > 0);
		freed = kept.Count;
		gameObject.SetActive(true);
		Draw();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	void Draw()
	{
		for (int i = 0; i < items.Length; i++)
		{
			items[i].gameObject.SetActive(i < rows.Count);
			if (i < rows.Count) items[i].master = rows[i].master;
			if (i < keptMarks.Length) keptMarks[i].SetActive(i < rows.Count && kept.Contains(rows[i]));
		}
	}

	// A tap on row index lets a kept row go, or keeps another in the place freed while a slot is free; GetSelectSkill returns it.
	public void Select(int index)
	{
		if (index < 0 || index >= rows.Count) return;
		selected = index;
		int at = kept.IndexOf(rows[index]);
		if (at >= 0) { kept.RemoveAt(at); freed = at; }
		else if (kept.Count < slots) kept.Insert(freed, rows[index]);
		Draw();
	}

	// Confirms the choice for the current type once every slot is filled (it stays in exeData's selected lists), then tells the result screen.
	public void OnClickOK()
	{
		if (kept.Count < slots) return;
		if (type == Composition.TYPE.SKILL) data.skillSelected = true; else data.abilitySelected = true;
		if (onSelected != null) onSelected();
	}

	// Hides every row but the chosen one, then calls back.
	public void MoveSkillList(OnFinishedMove callback)
	{
		for (int i = 0; i < items.Length; i++)
			if (items[i] != null && i != selected) items[i].gameObject.SetActive(false);
		if (callback != null) callback();
	}

	public GameObject GetSelectSkill()
	{
		return (selected >= 0 && selected < items.Length) ? items[selected].gameObject : null;
	}

	public GameObject GetOKButton()
	{
		return okButton;
	}
}
