/*
 * Fetches the rate battle ranking, loads the icon of each listed player's favorite character, then
 * fills the grid with one RankItem per player. The calls run in order: Show sends the request and
 * shows the connect loading view, OnReceiveRanking keeps the players in users and starts the icon
 * load, and OnLoadAsset hides the loading view, builds the rows and only then makes the panel
 * visible.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RateBattle
{
	/// <summary>
	/// The rate battle's player ranking: asks "rate/ranking/" (mydata, ranking) and lists the top players (rank,
	/// profile, rate); tapping one opens the profile.
	/// </summary>
	public class RateBattleTopUser : MonoBehaviour
	{
		[SerializeField] private AssetBundleLoader loader;
		[SerializeField] private UIGrid grid;
		[SerializeField] private GameObject itemPrefab;
		[SerializeField] private UILabel emptyLabel;

		private CharacterIconAsset iconAsset;
		private List<UserData> users = new List<UserData>();

		public void Show()
		{
			var service = new ProtocolService.DefaultService();
			service.url = "rate/ranking/";
			service.onRecieveResponse += OnReceiveRanking;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveRanking(ProtocolService.ProtocolServiceBase service)
		{
			// The icon asset is made once and reused on later Shows; Clear empties the loader's
			// previous load list first.
			if (iconAsset == null) iconAsset = new CharacterIconAsset(loader);
			loader.Clear();
			var top = new TopUserData(service.responseObject.param);
			users = top.ranking;
			foreach (var user in users)
			{
				// A player with no favorite, or a favorite whose mid is 0, adds no icon to load.
				if (user.favorite != null && user.favorite.mid != 0) iconAsset.AddLoadMasterId(user.favorite.mid);
			}
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load();
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			// Rows from an earlier Show are destroyed first, so a repeat Show does not list
			// players twice.
			NGUITools.DestroyChildren(grid.transform);
			foreach (var user in users)
			{
				var item = NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<RankItem>();
				item.asset = iconAsset;
				item.data = user;
				item.onClick = OnPressItem;
			}
			grid.Reposition();
			// The empty label shows only when the ranking has no players.
			emptyLabel.gameObject.SetActive(users.Count == 0);
			gameObject.SetActive(true);
		}

		private void OnPressItem(RankItem item)
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, item.data.uid);
		}

		public void OnPressClose()
		{
			gameObject.SetActive(false);
		}
	}
}
