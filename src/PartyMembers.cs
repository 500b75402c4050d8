/*
 * Row of member slots that share one lazily created icon asset. Master ids are queued with
 * AddLoad, StartLoad runs the loader, and OnLoadAsset then initializes each slot with a 1-based
 * index. SelectedIndex reports the first slot whose toggle is on, or 0 when none is.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartyMembers : MonoBehaviour {
	[SerializeField]
	private List<PartyMemberUI> members;

	[SerializeField]
	private AssetBundleLoader loader;

	private CharacterIconAsset _iconAsset;
	private CharacterIconAsset iconAsset
	{
		get
		{
			if(_iconAsset == null)
			{
				_iconAsset = new CharacterIconAsset(loader);
			}
			return _iconAsset;
		}
	}
	
	public int SelectedIndex
	{
		get
		{
			foreach(var item in members)
			{
				if(item.IsSelect)
				{
					return item.Index;
				}
			}
			return 0;
		}
	}

	public void AddLoad(long mid)
	{
		iconAsset.AddLoadMasterId(mid);
	}

	public void StartLoad()
	{
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		for(int i = 0; i < members.Count; i++)
		{
			PartyMemberUI partyMemberUI = members[i];
			// Indexes start at 1 to match the slot keys that PartyMemberData.Reset creates.
			partyMemberUI.Init(i + 1, iconAsset);
		}
	}

	public void Reset()
	{
		foreach(var item in members)
		{
			// Only the displayed icons are cleared; the stored selection data is left untouched.
			item.SetMember(null);
		}
	}
}
