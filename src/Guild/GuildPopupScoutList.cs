/*
 * Lists scout offers using the row building inherited from the search list. When there are no rows
 * it shows labelAlert in place of the not-found dialog, and opening a row passes searchFlag false
 * so the detail popup offers join and deny.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Guild
{
	public class GuildPopupScoutList : GuildPopupSearchList 
	{
		[SerializeField]
		private GameObject labelText;
		[SerializeField]
		private GameObject labelAlert;

		/// <summary>
		/// Declared with new, so this runs only when called through a GuildPopupScoutList
		/// reference; it parses _data the same way as the base Show.
		/// </summary>
		public new void Show(object _data, GuildEntry _parent , GameObject _back = null)
		{
			parent = _parent;
			back = _back;
			searchData = new List<GuildData.SearchList>();
			foreach (object obj in _data as object[]) {
				searchData.Add (new GuildData.SearchList (_parent.loaders, obj as IDictionary < string, object>));
			}
			EventDelegate.Set(_parent.loader.onLoad, new EventDelegate.Callback(OnLoadAsset));
			_parent.loader.Load (true);
		}

		public override void OnLoadAsset()
		{
			NGUITools.DestroyChildren(grid.transform);
			int count = searchData.Count;
			for (int i = 0; i < count; i ++)
			{
				// Create child objects.
				GameObject child = NGUITools.AddChild (grid.gameObject , parent.guildPrefab);
				OnInitializeItem(child , 0 , i ); 
			}
			// Grid layout and scroll reset run only when rows exist; with zero rows only
			// labelAlert is shown.
			if (count > 0) {
				grid.Reposition();
				scrollView.ResetPosition();
			}
			labelText.SetActive(count > 0 );
			labelAlert.SetActive(count <= 0 );
		}

		public new void OnClickPopupDetail(GuildSearchList guild)
		{
			gameObject.SetActive(false);
			popupDetail.Show (guild._data , parent , this , false);
		}
	}
}
