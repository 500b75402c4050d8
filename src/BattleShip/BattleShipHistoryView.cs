/*
 * Shows the player's battleship history as a scrolling list and restores the main view on return.
 * The first Show requests "battleship/history/" with the ship type and builds one entry per
 * returned record. It then waits for the asset loader before filling the scroll view. Later Shows
 * reuse the cached list without a request, and Init must run first because it creates the icon
 * asset every entry uses.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace BattleShip
{
	class BattleShipHistoryView : MonoBehaviour
	{
		[SerializeField] BattleShipMainView mainView = null;
		[SerializeField] GameObject navi = null;
		[SerializeField] UIScrollView scrollView = null;
		[SerializeField] GameObject prefab = null;

		AssetBundleLoader loader = null;
		CharacterIconAsset iconAsset = null;

		BattleShipType type = default(BattleShipType);
		Action<long> onReplay = null;

		List<BattleShipHistoryViewPrefab.Data> dataList = new List<BattleShipHistoryViewPrefab.Data>();

		internal void Init(AssetBundleLoader loader, BattleShipType type, Action<long> onReplay)
		{
			this.loader = loader;
			this.type = type;
			this.onReplay = onReplay;

			iconAsset = new CharacterIconAsset(loader);
		}

		internal void Show()
		{
			mainView.Hide();
			navi.SetActive(false);

			// Only an empty cache triggers a fetch, so an empty history is requested again on each
			// Show.
			if (dataList.Count > 0)
			{
				gameObject.SetActive(true);
				Commons.ScrollViewUtility.SetScrollView(scrollView, prefab, dataList, OnInitailizeItem, 10);
			}
			else
			{
				InitList();
			}
		}

		void InitList()
		{
			var service = new ProtocolService.DefaultService();
			service.url = "battleship/history/";
			service.request.param.Add("type", (int)type);
			// Every entry is built with iconAsset before loader.Load is called, so the load runs
			// after all entries exist.
			service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
			{
				object dataObj;
				if (response.responseObject.param.TryGetValue("data", out dataObj))
				{
					dataList.AddRange((dataObj as object[]).Select((object obj) =>
					{
						return new BattleShipHistoryViewPrefab.Data(iconAsset, obj as IDictionary<string, object>);
					}));
				}

				loader.onLoad.Add(new EventDelegate(() =>
				{
					// Clearing onLoad makes this handler run once, so later loads on the same
					// loader do not rebuild the list.
					loader.onLoad.Clear();
					gameObject.SetActive(true);

					Commons.ScrollViewUtility.SetScrollView(scrollView, prefab, dataList, OnInitailizeItem, 10);

					MonoSingleton<SceneManager>.instance.HideLoading();
				}));

				loader.Load(true);
			};

			service.isLoading = false;
			ProtocolManager.Request(service);

			// The spinner is hidden only after the asset load finishes, so it covers both the
			// request and the load.
			MonoSingleton<SceneManager>.instance.ShowLoading(true);
		}

		void OnInitailizeItem(GameObject obj, int wrapIndex, int realIndex)
		{
			obj.GetComponent<BattleShipHistoryViewPrefab>().Init(iconAsset, dataList[realIndex], onReplay);
		}

		internal void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnTapReturnButton()
		{
			Hide();
			mainView.Show();
			navi.SetActive(true);
		}
	}
}
