/*
 * Event ranking list with a personal tab (index 0) and a guild tab (index 1). Show picks the tab
 * from the boot category, and Reload fetches that tab's CategoryData once, caching it in
 * p_categoryData or g_categoryData. ExecuteLoad queues the banners and OnLoadAsset chains the
 * image loader before building the scroll view. On the first response the boot type and sub_type
 * can open the detail popup directly instead of the list. Returning from the detail calls Show
 * again with the boot parameter.
 */
namespace Ranking
{
	using System.Collections.Generic;
	using UnityEngine;
	using Commons;

	public class EventRankingTop : MonoBehaviour
	{
		//--------------------------------------------------
		// Define (SerializeField)
		//--------------------------------------------------
		[SerializeField]
		private AssetBundleLoader loader;
		[SerializeField]
		private ImageLoader imageloader;

		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private GameObject itemPrefab;

		[SerializeField]
		private EventRankingDetail detailPopup;

		[SerializeField]
		private List<UIToggle> toggles = new List<UIToggle>();

		//--------------------------------------------------
		// Members
		//--------------------------------------------------
		private CategoryData p_categoryData;
		private CategoryData g_categoryData;

		// 起動パラメータ
		CommonRanking.Param bootParam;

		private int activeToggle;

		//--------------------------------------------------
		// Property
		//--------------------------------------------------
		private CategoryData execData
		{
			// This is null until the active tab's response arrives; after that, the cached data is
			// reused.
			get { return this.activeToggle == 0 ? this.p_categoryData : this.g_categoryData; }
		}

		//--------------------------------------------------
		// Function
		//--------------------------------------------------
		public void OnValueChange(UIToggle toggle)
		{
			if (toggle.value)
			{
				// The toggle's GameObject name is parsed as the tab index, so toggles must be
				// named "0" and "1", or int.Parse throws; nothing reloads unless the tab changes.
				var tag = int.Parse(toggle.name);
				if (this.activeToggle != tag)
				{
					this.activeToggle = tag;
					this.Reload();
				}
			}
		}

		public void Show(CommonRanking.Param param)
		{
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

			this.bootParam = param;
			// EVENT_PERSONAL selects tab 0 and any other category selects 1; the toggles list must
			// hold them in that order.
			this.activeToggle = param.category == AddSceneParam.EVENT_PERSONAL ? 0 : 1;
			toggles[(int)this.activeToggle].value = true;

			this.Reload();
		}

		private void Reload()
		{
			if (this.execData != null)
			{
				this.ExecuteLoad();
			}
			else
			{
				var service = new ProtocolService.DefaultService();
				service.url = "ranking/category/top/";
				// The guild tab requests category 4 and the personal tab category 6.
				service.request.param.Add("category", (this.activeToggle != 0 ? 4 : 6).ToString());
				service.onRecieveResponse += response =>
				{
					if (this.activeToggle == 0)
					{
						this.p_categoryData = new CategoryData(AddSceneParam.EVENT_PERSONAL, response.responseObject.param);
					}
					else
					{
						this.g_categoryData = new CategoryData(AddSceneParam.EVENT_GUILD, response.responseObject.param);
					}

					// When the boot parameter opens the detail directly, the list is not built on
					// this response.
					if (this.DirectShowDetail())
					{
						return;
					}

					this.ExecuteLoad();
				};
				service.isLoading = false;
				ProtocolManager.Request(service);
			}
		}

		private void ExecuteLoad()
		{
			foreach (var it in this.execData.event_list)
			{
				// Banners with a URL go to the image loader and the others to the asset bundle
				// named by their numeric sub_type.
				if (!string.IsNullOrEmpty(it.banner.url))
				{
					this.imageloader.Add(it.banner.url);
				}
				else
				{
					this.loader.Add(Commons.AssetBundleNameUtility.GetEventLargeBanner(int.Parse(it.sub_type), 0));
				}
			}

			// The bundle loader finishes first; OnLoadAsset then starts the image loader and
			// builds the list only after both are done.
			this.loader.onLoad.Add(new EventDelegate(this.OnLoadAsset));
			this.loader.Load(true);
		}

		private void OnLoadAsset()
		{
			// Both onLoad lists are cleared before re-adding, so repeated reloads register one
			// handler each.
			this.loader.onLoad.Clear();

			this.imageloader.onLoad.Clear();
			this.imageloader.onLoad.Add(new EventDelegate(() =>
			{
				SceneManager.instance.HideLoading();

				this.gameObject.SetActive(true);

				scrollView.SetScrollView<EventTypeListData>(this.itemPrefab, this.execData.event_list, this.OnInitializeItem, 8);

				SceneManager.instance.HideLoading();
			}));
			this.imageloader.Load();
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var component = obj.GetComponent<EventRankItem>();
			// The loaders are assigned before data because the EventRankItem setter uses them to
			// load the banner.
			component.loader = this.loader;
			component.imageLoader = this.imageloader;
			component.data = this.execData.event_list[realIdx];
			component.onTap = listItem =>
			{
				// The detail gets the active tab's scene parameter with the tapped entry's type
				// and sub_type.
				this.detailPopup.Show(this.imageloader, this.execData.sceneParam, listItem.data.type, listItem.data.sub_type, listItem.data.banner.url, OnReturnDetailPopup);
			};
		}

		private void OnReturnDetailPopup()
		{
			// Show resets the tab to the boot category, so returning from the other tab switches
			// back; cached data avoids a new request.
			this.Show(this.bootParam);
		}

		private bool isExecutedDirectShowDetail = false;

		/// <summary>
		/// This runs only on its first call; later calls return false. It needs a nonzero boot type
		/// and a non-empty sub_type, and opens the first event in the boot category's list matching
		/// both.
		/// </summary>
		private bool DirectShowDetail()
		{
			if (this.isExecutedDirectShowDetail)
			{
				return false;
			}

			this.isExecutedDirectShowDetail = true;
			if (this.bootParam != null && this.bootParam.type != 0 && !string.IsNullOrEmpty(this.bootParam.sub_type))
			{
				var list = (List<EventTypeListData>)null;
				if (this.bootParam.category == AddSceneParam.EVENT_PERSONAL)
				{
					list = this.p_categoryData.event_list;
				}
				else
				{
					list = this.g_categoryData.event_list;
				}

				foreach (var data in list)
				{
					if (data.type == this.bootParam.type && data.sub_type == this.bootParam.sub_type)
					{
						this.detailPopup.Show(this.imageloader, this.execData.sceneParam, data.type, data.sub_type, data.banner.url, OnReturnDetailPopup);
						return true;
					}
				}
			}

			return false;
		}

		public void OnClickCancel()
		{
			SceneManager.instance.RemoveScene(SceneId.RankingCommon);
		}
	}
}
