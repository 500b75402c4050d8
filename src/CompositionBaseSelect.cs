// Written for area 9 (composition): CompositionBaseSelect, the Composition screen where the base character is chosen.
using System.Collections.Generic;
using UnityEngine;

public class CompositionBaseSelect : CompositionContents
{
	[SerializeField] GameObject iconPrefab;
	[SerializeField] Transform iconRoot;
	readonly List<CharacterIcon> icons = new List<CharacterIcon>();

	// Lists the owned characters; tapping one finishes the screen with that icon (Composition.OnBaseSelect).
	public override void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		base.Show(loader, callback);
		foreach (var i in icons) if (i != null) Destroy(i.gameObject);
		icons.Clear();
		if (iconPrefab == null || iconRoot == null) return;
		foreach (var c in compData.materials)
		{
			var icon = NGUITools.AddChild(iconRoot.gameObject, iconPrefab).GetComponent<CharacterIcon>();
			icon.Init(c, charaAsset);
			icon.onClickCallback = OnClickIcon;
			icons.Add(icon);
		}
	}

	void OnClickIcon(CharacterIcon icon)
	{
		OnFinish(icon);
	}

	public CharacterIcon GetCharIcon(int index)
	{
		return (index >= 0 && index < icons.Count) ? icons[index] : null;
	}
}
