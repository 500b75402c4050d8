/*
 * Asks the server for the rate battle rewards and shows them in a scrolling popup. Show sends the
 * request and shows a loading screen; OnReceiveProtocol flattens each reward entry into one row
 * per bonus or plate and queues their assets. OnLoadAsset then hides the loading screen and builds
 * the list, which reuses at most 16 row objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RateBattle
{
	public class RateBattleReward : UIPopup
	{
		[SerializeField]
		AssetBundleLoader loader;

		[SerializeField]
		UIScrollView scrollView;

		[SerializeField]
		GameObject itemPrefab;

		[SerializeField]
		UISlider slider;

		[SerializeField]
		UILabel infoLabel;

		private UIPopup.Callback callback;
		private List<RewardItem.ItemInfo> contents = new List<RewardItem.ItemInfo>();
		/// <summary>
		/// Created once, on the first response, and wraps the same loader.
		/// </summary>
		private BonusData.Loaders loaders;

		public override void Show(Callback callback = null)
		{
			this.callback = callback;
			var service = new ProtocolService.DefaultService();
			service.url = "rate/reward/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			if (loaders == null)
			{
				loaders = new BonusData.Loaders(loader);
			}
			loader.Clear();
			contents.Clear();
			object rewards;
			if (service.responseObject.param.TryGetValue("rewards", out rewards))
			{
				// Only the first row of each entry carries its stage, and later rows get 0. For
				// example, stage 3 with two bonuses and one plate gives rows (3, b1), (0, b2), (0,
				// p1), and p1 is marked as the entry's last row.
				foreach (var rawData in rewards as object[])
				{
					var data = new RewardData(loaders, rawData as IDictionary<string, object>);
					int stage = data.stage;
					if (data.bonuses.Count > 0)
					{
						foreach(var bonus in data.bonuses)
						{
							contents.Add(new RewardItem.ItemInfo(stage, bonus, null));
							stage = 0;
						}
					}
					if (data.plates.Count > 0)
					{
						foreach (var plate in data.plates)
						{
							contents.Add(new RewardItem.ItemInfo(stage, null, plate));
							stage = 0;
						}
					}
					// If an entry adds no rows, the row marked last by an earlier entry is simply
					// marked again.
					if (contents.Count > 0)
						contents[contents.Count - 1].term = true;
				}
			}

			object info;
			if (service.responseObject.param.TryGetValue("info", out info))
			{
				infoLabel.text = info.ToString();
			}
			else
			{
				infoLabel.text = string.Empty;
			}

			loader.Load();
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();

			gameObject.SetActive(true);
			UpdateList();
		}

		private void UpdateList()
		{
			var content = scrollView.GetComponent<UIScrollContent>();

			content.ResetAll();
			scrollView.restrictWithinPanel = true;

			content.onInitializeItem = OnInitializeItem;
			content.minIndex = 0;
			// With no rewards this gives a maxIndex of -1 and no rows are created.
			content.maxIndex = contents.Count - 1;
			// At most 16 row objects are created; UIScrollContent recycles them through
			// OnInitializeItem as the list scrolls.
			for (int i = 0, listCount = Mathf.Min(contents.Count, 16); i < listCount; i++)
			{
				GameObject newObj = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				OnInitializeItem(newObj, 0, i);
			}
			content.SortBasedOnScrollMovement();

			scrollView.ResetPosition();
			slider.value = 0f;

			// The popup is shown only after the list and scroll position are ready.
			base.Show(callback);
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			obj.GetComponent<RewardItem>().Init(loaders, contents[realIdx]);
		}

		public void OnPressClose()
		{
			Close();
		}
	}
}
