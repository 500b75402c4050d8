/*
 * Shows one event's detail ranking, personal or guild, and returns to the caller through a
 * callback. Show stores the parameters and Reload requests "ranking/category/detail/".
 * OnReceiveProtocol parses the response, queues icons for the player and each listed user, queues
 * a banner bundle when there is no URL, and registers OnLoadAsset on the loader. OnLoadAsset fills
 * the banner, the footer with the player's own entry and up to six recycled scroll items. Other
 * handlers open the reward announcement, go back, or close the whole ranking scene.
 */
namespace Ranking
{
	using System.Collections.Generic;
	using System;
	using UnityEngine;

	public class EventRankingDetail : MonoBehaviour
	{
		//--------------------------------------------------
		// Class
		//--------------------------------------------------
		[Serializable]
		private class RankerData
		{
			[SerializeField]
			private GameObject root;
			[SerializeField]
			private CharacterIconBase icon;
			[SerializeField]
			private Commons.UserTitlePrefab titlePrefab;
			[SerializeField]
			private UILabel nameLabel;
			[SerializeField]
			private UILabel pointLabel;
			[SerializeField]
			private UILabel rankLabel;
			[SerializeField]
			private UILabel guildLabel;

			public void SetActive(bool value)
			{
				this.root.SetActive(value);
			}

			/// <summary>
			/// The icon is always set; the other widgets are optional. Rank 0 shows the
			/// RKG_NO_AGGREGATE text, otherwise e.g. rank 3 becomes "3" plus the CMN_RANK_UNIT
			/// text; an empty guild name also shows the no-aggregate text.
			/// </summary>
			public void Init(CharacterIconAsset iconAsset, RankingUserData data)
			{
				this.icon.Init(data.favorite, iconAsset);
				this.icon.userID = data.uid.ToString();
				this.icon.profile = CharacterIconBase.PROFILE.TAP;
				if (this.titlePrefab != null)
				{
					this.titlePrefab.Init(data.title1, data.title2);
				}
				if (this.nameLabel != null)
				{
					this.nameLabel.text = data.uname;
				}
				if (this.pointLabel != null)
				{
					this.pointLabel.text = data.score;
				}
				if (this.rankLabel != null)
				{
					this.rankLabel.text = data.rank == 0 ? Localization.Get("RKG_NO_AGGREGATE") : data.rank.ToString() + Localization.Get("CMN_RANK_UNIT");
				}
				if (this.guildLabel != null)
				{
					this.guildLabel.text = !string.IsNullOrEmpty(data.gname) ? data.gname : Localization.Get("RKG_NO_AGGREGATE");
				}
			}
		}


		//--------------------------------------------------
		// Member (SerializeField)
		//--------------------------------------------------
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private RankerData userData;

		[SerializeField]
		private RankerData guildData;

		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private GameObject userPrefab;
		[SerializeField]
		private GameObject guildPrefab;

		[SerializeField]
		private EventRankItem rankItem;

		//--------------------------------------------------
		// Member (Hide)
		//--------------------------------------------------
		[HideInInspector]
		private ImageLoader imageLoader;

		private Action callback;
		private AddSceneParam sceneParam;
		private int type;
		private string subtype;

		private CharacterIconAsset iconAsset;
		private CategoryDetailData detailData;
		private List<RankingUserData> contents = new List<RankingUserData>();

		//--------------------------------------------------
		// Property
		//--------------------------------------------------
		private RankerData footerData
		{
			// Reading this property also switches panels: EVENT_PERSONAL activates userData and
			// hides guildData, any other scene does the reverse, and the active one is returned.
			get
			{
				this.userData.SetActive(this.sceneParam == AddSceneParam.EVENT_PERSONAL);
				this.guildData.SetActive(this.sceneParam != AddSceneParam.EVENT_PERSONAL);

				return this.sceneParam != AddSceneParam.EVENT_PERSONAL ? this.guildData : this.userData;
			}
		}

		private GameObject useblePrefab
		{
			get
			{
				// The same rule picks the row prefab: the user prefab for EVENT_PERSONAL and the
				// guild prefab otherwise.
				return this.sceneParam != AddSceneParam.EVENT_PERSONAL ? this.guildPrefab : this.userPrefab;
			}
		}

		public void Show(ImageLoader imageLoader, AddSceneParam sceneParam, int type, string subtype, string bannerUrl, Action callback)
		{
			this.imageLoader = imageLoader;
			this.callback = callback;
			this.sceneParam = sceneParam;
			this.type = type;
			this.subtype = subtype;

			this.Reload();
		}

		private void Reload()
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "ranking/category/detail/";
			service.onRecieveResponse += this.OnReceiveProtocol;
			// The category is the converted scene parameter as an integer, and sub_type is sent as
			// the string given to Show.
			service.request.param.Add("category", ((int)sceneParam.convertToRankCategoryFrom()).ToString());
			service.request.param.Add("type", this.type.ToString());
			service.request.param.Add("sub_type", this.subtype);
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			this.detailData = new CategoryDetailData(service.responseObject.param);
			this.loader.Clear();

			if (this.iconAsset == null)
			{
				this.iconAsset = new CharacterIconAsset(this.loader);
			}

			// The player's own favorite icon is queued along with every listed user's.
			this.iconAsset.AddLoadMasterId(this.detailData.my_data.favorite.mid);

			foreach (RankingUserData data in this.detailData.user_list)
			{
				this.iconAsset.AddLoadMasterId(data.favorite.mid);
			}

			// The bundle is queued only when the response has no banner URL; OnLoadAsset repeats
			// the same test to choose where the banner comes from.
			if (string.IsNullOrEmpty(this.detailData.banner.url))
			{
				this.loader.Add(Commons.AssetBundleNameUtility.GetEventLargeBanner(this.detailData.sub_type, 0));
			}

			// OnLoadAsset is registered on each response and clears onLoad as its first step, so
			// handlers do not pile up across reloads.
			this.loader.onLoad.Add(new EventDelegate(this.OnLoadAsset));
			this.loader.Load(true);
		}

		public void OnLoadAsset()
		{
			this.loader.onLoad.Clear();
			MonoSingleton<SceneManager>.instance.HideLoading();

			this.gameObject.SetActive(true);

			if (string.IsNullOrEmpty(this.detailData.banner.url))
			{
				var texture = this.rankItem.texture;
				texture.mainTexture = this.loader.LoadObject(Commons.AssetBundleNameUtility.GetEventLargeBanner(this.detailData.sub_type, 0), this.detailData.sub_type.ToString()) as Texture2D;
				texture.MakePixelPerfect();
			}
			else
			{
				this.imageLoader.LoadTexture(this.rankItem.texture, this.detailData.banner.url, true);
			}

			// Going through footerData also activates only the matching personal or guild footer.
			this.footerData.Init(this.iconAsset, this.detailData.my_data);

			this.contents.Clear();

			foreach (var child in this.detailData.user_list)
			{
				this.contents.Add(child);
			}

			{
				var wrapContent = scrollView.GetComponent<UIScrollContent>();
				wrapContent.ResetAll();

				scrollView.restrictWithinPanel = true;

				wrapContent.onInitializeItem = OnInitializeItem;
				wrapContent.minIndex = 0;
				// maxIndex covers every user, while at most six row objects are created below,
				// e.g. 20 users give indices 0..19 over 6 objects.
				wrapContent.maxIndex = this.detailData.user_list.Count - 1;

				var showItemMaxSize = Math.Min(contents.Count, 6);
				for (int i = 0; i < showItemMaxSize; i++)
				{
					var obj = NGUITools.AddChild(this.scrollView.gameObject, this.useblePrefab);
					this.OnInitializeItem(obj, 0, i);
				}

				wrapContent.SortBasedOnScrollMovement();
				scrollView.ResetPosition();
			}
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var component = obj.GetComponent<RankingRankerUserPrefab>();
			// The icon asset is set before data; the row component reads it when data is assigned.
			component.asset = this.iconAsset;
			component.data = this.contents[realIdx];
		}

		public void OnPressReward()
		{
			var service = new ProtocolService.DefaultService();
			service.url = "ranking/event/announce/";
			// The event id sent is the detail response's sub_type; if the reply has a "url" entry,
			// the announcement web view opens with it, and the loading indicator is hidden either
			// way.
			service.request.param.Add("evid", this.detailData.sub_type);
			service.onRecieveResponse += response =>
			{
				var param = response.responseObject.param;
				object url;
				if (param.TryGetValue("url", out url))
				{
					var webViewParam = new AnnounceWebView.BootParam();
					webViewParam.url = url.ToString();
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, webViewParam);
				}

				SceneManager.instance.HideLoading();
			};
			service.isLoading = false;
			ProtocolManager.Request(service);

			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnClickReturn()
		{
			// The callback runs after hiding; EventRankingTop passes OnReturnDetailPopup, which
			// shows the top list again.
			this.gameObject.SetActive(false);

			if (this.callback != null)
			{
				this.callback();
			}
		}

		public void OnClickCancel()
		{
			// This removes the whole RankingCommon scene instead of returning to the list.
			SceneManager.instance.RemoveScene(SceneId.RankingCommon);
		}
	}
}
