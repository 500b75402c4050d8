// Written for area 9 (composition): CompositionBaseSelect, the Composition screen where the base character is chosen.
using System.Collections.Generic;
using UnityEngine;

public class CompositionBaseSelect : CompositionContents
{
	[SerializeField] GameObject iconPrefab;
	[SerializeField] Transform iconRoot;
	readonly List<CharacterIcon> icons = new List<CharacterIcon>();
	AssetBundleLoader shownLoader;

	[SerializeField] GameObject accsIconPrefab;

	// Lists the owned characters (accessories in accessory mode), each named after its cid (eid); tapping one
	// finishes the screen with that icon (Composition.OnBaseSelect).
	public override void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		base.Show(loader, callback);
		shownLoader = loader;
		foreach (var i in icons) if (i != null) Destroy(i.gameObject);
		icons.Clear();
		if (iconPrefab == null || iconRoot == null) return;
		NGUITools.DestroyChildren(iconRoot);
		if (cmpMode == Composition.MODE.ACCESSORY)
		{
			foreach (var a in compData.accessories)
			{
				var aicon = NGUITools.AddChild(iconRoot.gameObject, accsIconPrefab).GetComponent<AccessoryIcon>();
				aicon.name = a.eid;
				aicon.Init(a, accsAsset);
				aicon.onClickCallback = i => OnFinish(i);
			}
			return;
		}
		foreach (var c in compData.materials)
		{
			var icon = NGUITools.AddChild(iconRoot.gameObject, iconPrefab).GetComponent<CharacterIcon>();
			icon.name = c.cid;
			icon.Init(c, charaAsset);
			icon.onClickCallback = OnClickIcon;
			icons.Add(icon);
		}
	}

	// The list's tabs: characters or accessories; the screens after it follow the mode.
	public void OnClickCharacter()
	{
		cmpMode = Composition.MODE.CHARACTER;
		Show(shownLoader, onFinish);
	}

	public void OnClickAccessory()
	{
		cmpMode = Composition.MODE.ACCESSORY;
		Show(shownLoader, onFinish);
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
