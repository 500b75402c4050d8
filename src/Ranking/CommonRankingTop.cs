/*
 * Shows a ranking category's top list as a popup. Show sets the title and ribbon sprites and
 * requests "ranking/category/top/". OnReceiveProtocol parses the response into categoryData and
 * queues favorite-character icons on the loader. OnLoadAsset builds one scroll item per type and
 * shows the popup; if the boot parameter names a type, it opens that type's subtype or detail
 * popup straight away. Tapping an item takes the same route, and a "close" result from either
 * child popup closes this one too.
 */
namespace Ranking
{
	using System.Collections.Generic;
	using UnityEngine;

	public class CommonRankingTop : RankingPopup
	{
		//--------------------------------------------------
		// Define
		//--------------------------------------------------

		//--------------------------------------------------
		// Define (SerializeField)
		//--------------------------------------------------
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private UISprite titleSprite;
		[SerializeField]
		private UISprite flagSprite;

		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private UIScrollBar slider;
		[SerializeField]
		private GameObject itemPrefab;

		[SerializeField]
		private CommonSubtype subtypePopup;
		[SerializeField]
		private CommonRankingDetail detailPopup;

		//--------------------------------------------------
		// Member
		//--------------------------------------------------
		private UIPopup.Callback callback;

		private CategoryData categoryData;
		private List<TypeListData> contents = new List<TypeListData>();

		private CharacterIconAsset iconAsset;

		// 起動パラメータ
		CommonRanking.Param bootParam;


		//--------------------------------------------------
		// Function
		//--------------------------------------------------
		[System.Obsolete("cannot use this function.", true)]
		public override void Show(UIPopup.Callback callback)
		{
		}

		/// <summary>
		/// Stores the callback and boot parameter that OnReceiveProtocol and OnLoadAsset read
		/// later, so this must run before either of them; the one-argument Show is marked obsolete
		/// as an error, so callers must use this overload.
		/// </summary>
		public virtual void Show(CommonRanking.Param param, UIPopup.Callback callback)
		{
			this.callback = callback;

			bootParam = param;
			var category = param.category.convertToRankCategoryFrom();
			// Sprite names are the fixed prefix plus the name RankingUtil gives for the converted
			// rank category; MakePixelPerfect then resizes the sprite to the new image.
			titleSprite.spriteName = "ranking_text_" + RankingUtil.GetTitleName(category);
			titleSprite.MakePixelPerfect();
			flagSprite.spriteName = "ranking_title_ribbon_" + RankingUtil.GetFlagName(category);
			flagSprite.MakePixelPerfect();

			// 通信開始
			var service = new ProtocolService.DefaultService();
			service.url = "ranking/category/top/";
			service.onRecieveResponse += this.OnReceiveProtocol;
			// The server receives the integer value of the converted rank category, not the scene
			// parameter held in the boot param.
			service.request.param.Add("category", ((int)category).ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);

			// isLoading is off on the request, so the connect indicator is shown here and hidden
			// in OnLoadAsset.
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		// プロトコル受け取り
		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// CategoryData keeps the boot category next to the response; every later handler reads
			// categoryData, including its category, sceneParam and term_list.
			categoryData = new CategoryData(bootParam.category, service.responseObject.param);
			// The loader is cleared on each response; the icon asset is created once and reused
			// with that same loader.
			this.loader.Clear();

			if (this.iconAsset == null)
			{
				this.iconAsset = new CharacterIconAsset(this.loader);
			}

			foreach (var type in categoryData.type_list)
			{
				// Types without a top ranker, without a favorite, or with favorite mid 0 queue no
				// icon, but they still get a list item later.
				if (type.top_ranker == null || type.top_ranker.favorite == null || type.top_ranker.favorite.mid == 0)
				{
					continue;
				}

				this.iconAsset.AddLoadMasterId(type.top_ranker.favorite.mid);
			}

			this.loader.Load(true);
		}

		public void OnLoadAsset()
		{
			SceneManager.instance.HideLoading();

			this.gameObject.SetActive(true);
			// contents is rebuilt from the response each time, so items never repeat across shows.
			this.contents.Clear();


			foreach (var type in categoryData.type_list)
			{
				this.contents.Add(type);
			}

			{
				var wrapContent = scrollView.GetComponent<UIScrollContent>();
				wrapContent.ResetAll();

				scrollView.restrictWithinPanel = true;

				wrapContent.onInitializeItem = OnInitializeItem;
				wrapContent.minIndex = 0;
				// The index range covers every type, e.g. 5 types give 0..4; an empty list gives
				// maxIndex -1 and creates no items.
				wrapContent.maxIndex = categoryData.type_list.Count - 1;

				// Unlike the subtype and event screens, one child is created for every type with
				// no cap; each is initialised directly with wrap index 0 and its real index.
				for (int i = 0; i < this.contents.Count; i++)
				{
					var obj = NGUITools.AddChild(this.scrollView.gameObject, this.itemPrefab);

					var component = obj.GetComponent<RankingSubCategoryPrefab>();
					component.onTap = OnPressItem;

					this.OnInitializeItem(obj, 0, i);
				}

				// The popup is shown after the children exist, then they are sorted and the scroll
				// position and bar are reset.
				base.Show(callback);

				wrapContent.SortBasedOnScrollMovement();
				scrollView.ResetPosition();

				this.slider.value = 0.0f;

				// A nonzero boot type jumps straight to the first matching type, branching the
				// same way as OnPressItem; no match leaves only the list showing.
				if (bootParam != null && bootParam.type != 0)
				{
					foreach (var type in this.contents)
					{
						if (type.type == this.bootParam.type)
						{
							if (type.sub_type_list.Count > 0)
							{
								this.subtypePopup.Show(this.categoryData.category, type, this.categoryData.term_list, this.OnPressClose);
							}
							else
							{
								this.detailPopup.Show(new CommonRanking.Param(this.categoryData.sceneParam, type.type, "0", this.categoryData.term_list), this.OnPressClose);
							}

							break;
						}
					}
				}
			}
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			// The ranking enum type comes from the category and is passed to each item along with
			// the shared icon asset.
			var enumType = categoryData.category.ToRankingType();

			var component = obj.GetComponent<RankingSubCategoryPrefab>();
			component.Init(this.iconAsset, this.contents[realIdx], enumType, this.categoryData.category);
		}

		public void OnPressItem(RankingSubCategoryPrefab item)
		{
			// Types with subtypes open the subtype popup; the others open the detail popup
			// directly with sub_type "0".
			if (item.data.sub_type_list.Count > 0)
			{
				this.subtypePopup.Show(this.categoryData.category, item.data, this.categoryData.term_list, this.OnPressClose);
			}
			else
			{
				this.detailPopup.Show(new CommonRanking.Param(this.categoryData.sceneParam, item.data.type, "0", this.categoryData.term_list), this.OnPressClose);
			}
		}

		public void OnPressClose(object obj)
		{
			// Child popups report their result here; only the text "close" closes this popup, and
			// any other result, or null, leaves it open.
			if (obj != null && obj.ToString() == "close")
			{
				Close("close");
			}
		}
	}
}
