/*
 * Shows a scrollable list of guilds from a search response. Show wraps each entry in a
 * GuildData.SearchList, then registers OnLoadAsset on the parent's loader and starts the load, so
 * rows are built only after assets arrive. Tapping a row opens popupDetail with that row's data,
 * and cancelling returns to back or closes through the parent. GuildPopupScoutList reuses these
 * members.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Guild
{
	public class GuildPopupSearchList : GuildPopup 
	{
		[SerializeField]
		protected UIScrollView scrollView;
		[SerializeField]
		protected UIGrid grid;
		[SerializeField]
		protected GuildPopupDetail popupDetail;
		[SerializeField]
		protected GuildMessageDialog msgDialog;

		protected GuildEntry parent;
		protected GameObject back;
		protected List<GuildData.SearchList> searchData;

		/// <summary>
		/// realIdx indexes searchData. The tap delegate calls OnClickPopupDetail on this list with
		/// the row component as its single argument.
		/// </summary>
		public void OnInitializeItem(GameObject obj , int wrapIdx , int realIdx)
		{
			GuildData.SearchList guildData = searchData[realIdx];
			GuildSearchList guild = obj.GetComponent<GuildSearchList>();
			guild.Init(parent.loaders,guildData);
			EventDelegate onTap = new EventDelegate();
			onTap.target = this;
			onTap.methodName = "OnClickPopupDetail";
			onTap.parameters[0].obj = guild;
			guild.GetComponent<Commons.LongTap>().onTap.Add(onTap);
		}

		public TweenPosition TweenPosition
		{
			get
			{
				return gameObject.GetComponent<TweenPosition>();
			}
		}

		/// <summary>
		/// data is expected as an object[] of dictionaries; any other type makes the as cast null,
		/// and the foreach then throws.
		/// </summary>
		public void Show(object data, GuildEntry parent , GameObject back = null)
		{
			this.parent = parent;
			this.back = back;
			searchData = new List<GuildData.SearchList>();
			foreach (object obj in data as object[]) {
				searchData.Add(new GuildData.SearchList(parent.loaders, obj as IDictionary < string, object>));
			}
			// EventDelegate.Set replaces any earlier onLoad callbacks, so only this list's
			// OnLoadAsset runs when loading finishes.
			EventDelegate.Set(parent.loader.onLoad, new EventDelegate.Callback(OnLoadAsset));
			parent.loader.Load(true);
		}

		/// <summary>
		/// Existing rows are destroyed first, so calling this again, as the detail popup does after
		/// RemoveGuildData, rebuilds the grid from the current searchData.
		/// </summary>
		public virtual void OnLoadAsset()
		{
			NGUITools.DestroyChildren(grid.transform);
			int count = searchData.Count;
			for (int i = 0; i < count; i ++)
			{
				// Create child objects.
				GameObject child = NGUITools.AddChild (grid.gameObject , parent.guildPrefab);
				OnInitializeItem(child , 0 , i );
			}
			if (count > 0) {
				grid.Reposition();
				scrollView.ResetPosition();
			} else {
				EventDelegate onOk = new EventDelegate(this, "OnClickDialogOk");
				msgDialog.onOkBtn.Clear();
				msgDialog.onOkBtn.Add(onOk);
				msgDialog.Init ( Localization.Get("GLD_FIND_GUILD") , Localization.Get("GLD_NOT_FOUND"));
				msgDialog.gameObject.SetActive(true);
			}
		}

		public void OnClickDialogOk()
		{
			msgDialog.gameObject.SetActive(false);
			OnClickCancel();
		}

		public void OnClickCancel()
		{
			// Checks the runtime type name, so only the scout list reports its remaining entry
			// count to the parent when it closes.
			if (this.GetType().Name == "GuildPopupScoutList")
			{
				int count = searchData.Count;
				parent.UpdateScoutCount(count);
			}
			gameObject.SetActive(false);
			msgDialog.gameObject.SetActive(false);
			if (back) {
				back.gameObject.SetActive (true);
			} else {
				parent.ClosePopup ();
			}
		}

		public void OnClickPopupDetail(GuildSearchList guild)
		{
			gameObject.SetActive(false);
			popupDetail.Show (guild._data , parent , this , true);
		}

		/// <summary>
		/// Removes only the first entry whose guildId matches and does nothing if none does; the
		/// rows are not rebuilt here.
		/// </summary>
		public void RemoveGuildData(string guildId)
		{
			int removeIndex = -1;
			for (int i = 0; i < searchData.Count; i++) {
				if (guildId == searchData [i].guildId) {
					removeIndex = i;
					break;
				}
			}

			if (removeIndex >= 0) {
				searchData.Remove (searchData [removeIndex]);
			}
		}
	}
}
