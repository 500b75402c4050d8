using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lists guilds that have scouted the player. It reuses the search list's data, rows and cancel
/// handling, but shows a text or alert label instead of a dialog when the list is empty. It opens
/// details in scout mode, with join and deny buttons.
/// </summary>
public class GuildPopupScoutList : GuildPopupSearchList
{
	[SerializeField] private GameObject labelText;
	[SerializeField] private GameObject labelAlert;

	public void Show(object _data, GuildEntry _parent, GameObject _back = null)
	{
		parent = _parent;
		back = _back;

		searchData = new List<GuildData.SearchList>();
		// _data must be an object array of dictionaries. Each dictionary becomes a
		// GuildData.SearchList before the loader fires OnLoadAsset.
		foreach( object o in _data as object[] )
		{
			searchData.Add(new GuildData.SearchList(_parent.loaders, o as System.Collections.Generic.IDictionary<string, object> ));
		}
		EventDelegate.Set( _parent.loader.onLoad, new EventDelegate.Callback( OnLoadAsset ));
		_parent.loader.Load( true );
		return;
	}

	public override void OnLoadAsset()
	{
		NGUITools.DestroyChildren( grid.transform );

		int count = searchData.Count;
		for (int ii = 0; ii < count; ii++)
		{
			GameObject go = NGUITools.AddChild(grid.gameObject, parent.guildPrefab);
			OnInitializeItem(go, 0, ii);
		}

		if (count > 0)
		{
			grid.Reposition();
			scrollView.ResetPosition();
		}

		// An empty list shows the alert label, and a non-empty one shows the text label.
		labelText.SetActive(count > 0);
		labelAlert.SetActive(count <= 0);
		return;
	}

	public new void OnClickPopupDetail(GuildSearchList guild)
	{
		gameObject.SetActive( false );

		// Passing false makes the detail view show the join and deny buttons.
		popupDetail.Show( guild._data, parent, this, false );
		return;
	}

}
