// Written for area 9 (composition): CompositionAbilitySelect, the popup of the result screen where one learnt skill or ability is chosen.
using UnityEngine;

public class CompositionAbilitySelect : MonoBehaviour
{
	public delegate void OnSelectItem();
	public delegate void OnFinishedMove();
	public delegate void OnSelected();

	public OnSelectItem onSelectItem;
	public OnSelected onSelected;
	[SerializeField] GameObject okButton;
	[SerializeField] GameObject[] items = new GameObject[0];

	public Composition.TYPE type { get; private set; }
	public CompositionData.CompositionExecute data { get; private set; }
	int selected = -1;

	public void Show(Composition.TYPE type, CompositionData.CompositionExecute data)
	{
		this.type = type;
		this.data = data;
		selected = -1;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	// Chooses row index; the result screen reads it through GetSelectSkill.
	public void Select(int index)
	{
		selected = index;
	}

	// Confirms the choice for the current type, then tells the result screen.
	public void OnClickOK()
	{
		if (type == Composition.TYPE.SKILL) data.skillSelected = true; else data.abilitySelected = true;
		if (onSelected != null) onSelected();
	}

	// Hides every row but the chosen one, then calls back.
	public void MoveSkillList(OnFinishedMove callback)
	{
		for (int i = 0; i < items.Length; i++)
			if (items[i] != null && i != selected) items[i].SetActive(false);
		if (callback != null) callback();
	}

	public GameObject GetSelectSkill()
	{
		return (selected >= 0 && selected < items.Length) ? items[selected] : null;
	}

	public GameObject GetOKButton()
	{
		return okButton;
	}
}
