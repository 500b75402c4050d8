/*
 * Fetches the reward table for a tid and lists it in a scrolling popup. Show requests
 * "card/alchemy/detail/" and shows a loading screen. OnReceiveResponse rebuilds rewardList from
 * "bonus_list", handing every item the shared loaders before it starts the load. OnLoadAsset hides
 * the loading screen, opens the popup with no callback and builds the rows, so it depends on the
 * list that the response filled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
	public class AlchemyRewardPopup : UIPopup
	{
		[SerializeField] AssetBundleLoader loader;
		[SerializeField] UIScrollView scrollView;
		[SerializeField] UITable table;
		[SerializeField] GameObject headerPrefab;
		[SerializeField] GameObject itemPrefab;
		/// <summary>
		/// Marked obsolete as an error, so only Show(long) can open this popup.
		/// </summary>
		[System.Obsolete("cannot use this function.", true)]
		public override void Show(Callback callback)
		{

		}

		private BonusData.Loaders loaders;
		private List<AlchemyRewardData> rewardList = new List<AlchemyRewardData>();

		public virtual void Show(long tid)
		{
			var param = new ProtocolService.DefaultService();
			param.url = "card/alchemy/detail/";
			param.request.param.Add("tid", tid.ToString());
			param.onRecieveResponse += OnReceiveResponse;
			param.isLoading = false;
			ProtocolManager.Request(param);

			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
		{
			loader.Clear();
			rewardList.Clear();
			if (loaders == null) loaders = new BonusData.Loaders(loader);
			object result;
			if (service.responseObject.param.TryGetValue("bonus_list", out result))
			{
				foreach (var dic in result as object[])
				{
					rewardList.Add(new AlchemyRewardData(dic as IDictionary<string, object>, loaders));
				}
			}

			loader.Load();
		}

		public void OnLoadAsset()
		{
			SceneManager.instance.HideLoading();
			base.Show(null);

			// Old rows are destroyed first so that a repeated load does not append to them; each
			// reward then adds a header with its name, followed by one row per item.
			NGUITools.DestroyChildren(table.transform);
			foreach (var data in rewardList)
			{
				var label = NGUITools.AddChild(table.gameObject, headerPrefab).GetComponent<UILabel>();
				label.text = data.name;
				foreach (var item in data.items)
				{
					var row = NGUITools.AddChild(table.gameObject, itemPrefab).GetComponent<AlchemyDetailItem>();
					row.loaders = loaders;
					row.data = item;
				}
			}

			// Reposition lays out the new children before the scroll view position is reset.
			table.Reposition();
			scrollView.ResetPosition();
		}

		public class AlchemyRewardData
		{
			public int star = 1;
			public string name = string.Empty;
			public List<BonusData.Item> items = new List<BonusData.Item>();

			public AlchemyRewardData(IDictionary<string, object> data, BonusData.Loaders loaders)
			{
				object result;
				if (data.TryGetValue("stars", out result))
				{
					star = int.Parse(result.ToString());
				}

				if (data.TryGetValue("name", out result))
				{
					name = result.ToString();
				}

				if (data.TryGetValue("bonuses", out result))
				{
					foreach (var dic in result as object[])
					{
						items.Add(new BonusData.Item(loaders, dic as IDictionary<string, object>));
					}
				}
			}
		}
	}
}
