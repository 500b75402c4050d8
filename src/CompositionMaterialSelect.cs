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
	// The material list: an icon for each owned character (or accessory) but the base, named after its cid (eid).
	[SerializeField] GameObject iconPrefab;
	[SerializeField] GameObject accsIconPrefab;
	[SerializeField] Transform iconRoot;

	readonly List<object> selected = new List<object>();

	public List<object> selectedMaterials { get { return selected; } }

	public override void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		base.Show(loader, callback);
		selected.Clear();
		if (confirmPanel != null) confirmPanel.SetActive(false);
		if (iconRoot == null) return;
		NGUITools.DestroyChildren(iconRoot);
		if (cmpMode == Composition.MODE.ACCESSORY)
		{
			foreach (var m in compData.accessories.Where(m => compData.baseAccsData == null || m.eid != compData.baseAccsData.eid))
			{
				var icon = NGUITools.AddChild(iconRoot.gameObject, accsIconPrefab).GetComponent<AccessoryIcon>();
				icon.name = m.eid;
				icon.Init(m, accsAsset);
				icon.onClickCallback = i => { Toggle(i.data); if (selected.Contains(i.data)) i.SelectMark(selected.Count); else i.DeselectMark(); };
			}
			return;
		}
		foreach (var m in compData.materials.Where(m => compData.baseCharaData == null || m.cid != compData.baseCharaData.cid))
		{
			var icon = NGUITools.AddChild(iconRoot.gameObject, iconPrefab).GetComponent<CharacterIcon>();
			icon.name = m.cid;
			icon.Init(m, charaAsset);
			icon.onClickCallback = i => { Toggle(i.data); if (selected.Contains(i.data)) i.SelectMark(selected.Count); else i.DeselectMark(); };
		}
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
		// The data's select is its place among the picks (0: not picked), as the confirm screens read it.
		var c = material as CharacterIconBase.Data;
		if (c != null) c.select = selected.IndexOf(material) + 1;
		var a = material as AccessoryIconBase.Data;
		if (a != null) a.select = selected.IndexOf(material) + 1;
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
