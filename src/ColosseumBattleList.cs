/*
 * Fetches a colosseum battle list from the server and shows it, then replays the battle the player
 * taps. Show sends the list request. OnReceiveList parses the answer and queues both sides' leader
 * icons on the loader. When the loader finishes, OnLoadAsset builds one row per record. A tapped
 * row is kept in current and its replay is requested and played by BattleLoader; afterwards
 * OnReplayFinished may open the favourite popup. That popup and the favourite-limit flag both need
 * myData, so Init should run before Show.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The colosseum's battle lists: the player's history (HISTORY) or the replays to watch (MOVIE).
/// Fetches the list, shows a row per battle, replays the one tapped (a history row may then be
/// kept as a favourite), and hands back to the top when closed.
/// </summary>
public class ColosseumBattleList : MonoBehaviour
{
	public enum TYPE
	{
		HISTORY,
		MOVIE,
		TOP,
	}

	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private UIGrid grid;
	[SerializeField] private GameObject itemPrefab;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel restFavoriteLabel;
	[SerializeField] private GameObject emptyLabel;
	[SerializeField] private BattleLoader battleLoader;
	[SerializeField] private ColosseumPopupFavoriteBattleRecord favoritePopup;

	private TYPE type;
	private bool shinou;
	private System.Action onClose;
	private ColosseumData.MyData myData;
	private CharacterIconAsset iconAsset;
	private List<ColosseumData.HistoryData> histories = new List<ColosseumData.HistoryData>();
	private ColosseumHistoryItem current;

	public void Init(ColosseumData.MyData myData)
	{
		this.myData = myData;
	}

	public void Show(TYPE type, int eventID, bool shinou, System.Action onClose)
	{
		this.type = type;
		this.shinou = shinou;
		this.onClose = onClose;
		// Created only on the first Show and kept afterwards, so later lists queue their icons on
		// the same asset object.
		if (iconAsset == null) iconAsset = new CharacterIconAsset(loader);
		var service = new ProtocolService.DefaultService();
		// Only MOVIE picks the movie endpoint; HISTORY and TOP both request the history list.
		service.url = type == TYPE.MOVIE ? "colosseum/movie/" : "colosseum/history/";
		service.request.param.Add("evid", eventID.ToString());
		service.request.param.Add("shinou", shinou ? "1" : "0");
		service.onRecieveResponse += OnReceiveList;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveList(ProtocolService.ProtocolServiceBase service)
	{
		loader.Clear();
		var list = new ColosseumData.BattleListData(service.responseObject.param);
		histories = list.history;
		foreach (var h in histories)
		{
			// A record with no side, or a side with mid 0, adds no icon to load.
			if (h.left != null && h.left.mid != 0) iconAsset.AddLoadMasterId(h.left.mid);
			if (h.right != null && h.right.mid != 0) iconAsset.AddLoadMasterId(h.right.mid);
		}
		object rest;
		// When rest_favorite is missing, the label and isFavoriteMax keep their earlier values.
		if (service.responseObject.param.TryGetValue("rest_favorite", out rest)) reloadRestFavorite(int.Parse(rest.ToString()));
		// The rows are built only after the icons have loaded, in OnLoadAsset, so each row can use
		// its icons at once.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load();
	}

	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		gameObject.SetActive(true);
		titleLabel.text = Localization.Get(type == TYPE.MOVIE ? "CLSM_MOVIE" : "CLSM_HISTORY");
		// Removes the rows from an earlier Show so a reopened list does not show them twice.
		NGUITools.DestroyChildren(grid.transform);
		foreach (var h in histories)
		{
			var item = NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<ColosseumHistoryItem>();
			item.asset = iconAsset;
			item.type = type;
			item.data = h;
			item.onClick = OnClickItem;
		}
		grid.Reposition();
		emptyLabel.SetActive(histories.Count == 0);
	}

	/// <summary>The favourite slots left (shown on the list).</summary>
	public void reloadRestFavorite(int rest)
	{
		restFavoriteLabel.text = rest.ToString();
		// Zero or fewer slots left marks favourites as full; for example, rest 0 sets
		// isFavoriteMax to true. Without Init, only the label changes.
		if (myData != null) myData.isFavoriteMax = rest <= 0;
	}

	private void OnClickItem(ColosseumHistoryItem item)
	{
		// Kept for OnReplayFinished, which hands this row to the favourite popup.
		current = item;
		var service = new ProtocolService.DefaultService();
		service.url = "colosseum/replay/";
		service.request.param.Add("battle_no", item.data.no.ToString());
		service.onRecieveResponse += OnReceiveReplay;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveReplay(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		object battle;
		// Without a battle map no replay starts; loading is already hidden and the list stays as
		// it was.
		if (!service.responseObject.param.TryGetValue("battle", out battle) || !(battle is IDictionary<string, object>)) return;
		EventDelegate.Set(battleLoader.onFinish, OnReplayFinished);
		battleLoader.BattleStart(new BattleData.BattleDirection(battle as IDictionary<string, object>));
	}

	/// <summary>After a replay of the player's own battle it may be kept as a favourite.</summary>
	public void OnReplayFinished()
	{
		// Only the player's own history outside SHINOU offers keeping the replay as a favourite.
		if (type == TYPE.HISTORY && !shinou && current != null && myData != null) favoritePopup.Show(myData, current);
	}

	public void OnClickClose()
	{
		gameObject.SetActive(false);
		var call = onClose;
		if (call != null) call();
	}
}
