// Written for area 9 (composition): CompositionMaterialSelect, the Composition screen where the materials (characters, skill books or items) are picked.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompositionMaterialSelect : CompositionContents
{
	public delegate void OnSelected();
	// Told after each pick (the tutorial waits on it).
	public OnSelected onSelected;

	public GameObject bookButton;
	public GameObject okButtonObj;
	public GameObject confirmOkButtonObj;
	[SerializeField] GameObject[] skillPlusButtons = new GameObject[0];
	[SerializeField] GameObject confirmPanel;

	readonly List<object> selected = new List<object>();

	public List<object> selectedMaterials { get { return selected; } }

	public override void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		base.Show(loader, callback);
		selected.Clear();
		if (confirmPanel != null) confirmPanel.SetActive(false);
	}

	// The picked materials that are characters (the fusion direction shows them as icons).
	public List<CharacterIcon.Data> GetMultiSelected2()
	{
		return selected.OfType<CharacterIcon.Data>().ToList();
	}

	public GameObject GetSkillPlusButton(int index)
	{
		return (index >= 0 && index < skillPlusButtons.Length) ? skillPlusButtons[index] : null;
	}

	void Picked()
	{
		if (onSelected != null) onSelected();
	}

	// The book tab: materials become skill books.
	public void OnClickBook()
	{
		if (matType != Composition.MATTYPE.BOOK) selected.Clear();
		matType = Composition.MATTYPE.BOOK;
		Picked();
	}

	// Adds the skill book of row index (compData.books) to the materials.
	public void OnClickSkillPlus(int index)
	{
		if (index >= 0 && index < compData.books.Count) selected.Add(compData.books[index]);
		Picked();
	}

	// Picks or unpicks one material (a character, accessory, book or item data).
	public void Toggle(object material)
	{
		if (!selected.Remove(material)) selected.Add(material);
		Picked();
	}

	public void OnClickOK()
	{
		if (selected.Count == 0) return;
		if (confirmPanel != null) confirmPanel.SetActive(true);
	}

	// Confirmed: hands the picks to Composition.OnComposeConfirm.
	public void OnClickConfirmOK()
	{
		if (confirmPanel != null) confirmPanel.SetActive(false);
		Picked();
		OnFinish(new List<object>(selected));
	}
}
