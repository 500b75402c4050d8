/*
 * Shows guild search results as rows in a grid and sends taps to the detail view. Show turns the
 * raw response array into searchData and registers OnLoadAsset on the parent's loader. After
 * loading, OnLoadAsset builds one row per entry from the parent's prefab. Cancel reopens the back
 * object or closes through GuildEntry, and the detail view can remove an entry and call
 * OnLoadAsset again to rebuild.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildPopupSearchList : GuildPopup
{
	[SerializeField] protected UIScrollView scrollView;
	[SerializeField] protected UIGrid grid;
	[SerializeField] protected GuildPopupDetail popupDetail;
	[SerializeField] protected GuildMessageDialog msgDialog;
	protected GuildEntry parent;
	/// <summary>
	/// The object reopened on cancel; when it is null, the list closes through GuildEntry.
	/// </summary>
	protected GameObject back;

	protected List<GuildData.SearchList> searchData;

	/// <summary>
	/// realIdx indexes searchData. The tap delegate carries the row itself as its single argument,
	/// so OnClickPopupDetail receives the tapped GuildSearchList.
	/// </summary>
	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		GuildData.SearchList data = searchData[realIdx];

		GuildSearchList guild = obj.GetComponent<GuildSearchList>();
		guild.Init(parent.loaders, data);

		EventDelegate onClick = new EventDelegate();
		onClick.target = this;
		onClick.methodName = "OnClickPopupDetail";
		onClick.parameters[0].obj = guild;
		guild.GetComponent<Commons.LongTap>().onTap.Add( onClick );
		return;
	}

	public TweenPosition TweenPosition
	{
		get { return gameObject.GetComponent<TweenPosition>();}
	}

	public void Show(object data, GuildEntry parent, GameObject back = null)
	{
		this.parent = parent;
		this.back = back;

		searchData = new List<GuildData.SearchList>();
		foreach( object o in data as object[] )
		{
			searchData.Add(new GuildData.SearchList(parent.loaders, o as System.Collections.Generic.IDictionary<string, object> ));
		}
		// EventDelegate.Set replaces the handlers already on onLoad with this one before loading
		// starts.
		EventDelegate.Set( parent.loader.onLoad, new EventDelegate.Callback( OnLoadAsset ));
		parent.loader.Load( true );
		return;
	}

	public virtual void OnLoadAsset()
	{
		// Existing rows are destroyed first, so a rebuild after RemoveGuildData leaves no stale
		// rows.
		NGUITools.DestroyChildren( grid.transform );

		int count = searchData.Count;

		// An empty result shows a not-found message whose OK closes this list through
		// OnClickCancel.
		if (count == 0)
		{
			EventDelegate okEvent = new EventDelegate( this, "OnClickDialogOk" );
			msgDialog.onOkBtn.Clear();
			msgDialog.onOkBtn.Add( okEvent );
			msgDialog.Init("ギルド検索", "該当するギルドは存在しません");
			msgDialog.gameObject.SetActive(true);
			return;
		}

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
		return;
	}

	public void OnClickDialogOk()
	{
		msgDialog.gameObject.SetActive( false );
		OnClickCancel();
	}

	public void OnClickCancel()
	{
		// The exact runtime type name is compared, so only GuildPopupScoutList reports its
		// remaining entry count.
		if (GetType().ToString() == "GuildPopupScoutList")
		{
			// スカウトリストを閉じるときカウンターを更新する
			int count = searchData.Count;
			parent.UpdateScoutCount(count);
		}

		gameObject.SetActive( false );
		msgDialog.gameObject.SetActive( false );
		if (back)
		{
			back.SetActive(true);
		}
		else
		{
			parent.ClosePopup();
		}
		return;
	}

	public void OnClickPopupDetail(GuildSearchList guild)
	{
		gameObject.SetActive( false );

		popupDetail.Show( guild._data, parent, this, true );
		return;
	}

	/// <summary>
	/// Removes the first entry whose id matches; an unknown id changes nothing. The grid is not
	/// rebuilt here, so callers run OnLoadAsset afterwards.
	/// </summary>
	public void RemoveGuildData(string guildId)
	{
		int removeIdx = -1;
		for (int ii = 0; ii < searchData.Count; ii++)
		{
			if (guildId == searchData[ii].guildId)
			{
				removeIdx = ii;
				break;
			}
		}
		if (removeIdx >= 0)
		{
			searchData.Remove(searchData[removeIdx]);
		}
	}

}
