/*
 * Shows the subtypes of one ranking type as a popup. Show stores the category, type data and term
 * list, resets the loader and, for the colosseum PRIEST type only, queues a character icon for
 * each subtype before loading. OnLoadAsset sets the title, ribbon and subcategory label, picks an
 * item prefab from the rank enum type and type value, instantiates up to 16 items, sizes the
 * scroll content from the first item and then shows the popup. Tapping an item opens the detail
 * popup for that subtype, and a "close" result from it closes this popup as well.
 */
namespace Ranking
{
	using System.Collections.Generic;
	using System;
	using UnityEngine;

	public class CommonSubtype : RankingPopup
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
		private ImageLoader imageLoader;

		[SerializeField]
		private UISprite titleSprite;
		[SerializeField]
		private UISprite flagSprite;

		[SerializeField]
		private UILabel subCategoryLabel;
		[SerializeField]
		private GameObject subCategoryObject;

		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private GameObject groupPrefab;
		[SerializeField]
		private GameObject attrPrefab;
		[SerializeField]
		private GameObject mikoPrefab;
		[SerializeField]
		private GameObject eventPrefab;
		[SerializeField]
		private UISlider slider;

		[SerializeField]
		private CommonRankingDetail detailPopup;

		//--------------------------------------------------
		// Member
		//--------------------------------------------------
		private UIPopup.Callback callback;

		private RANKCATEGORY category;
		private TypeListData list_data;
		private List<DayInfoData> term_list;

		private List<SubTypeListData> contents = new List<SubTypeListData>();
		private CharacterIconAsset iconAsset;


		//--------------------------------------------------
		// Function
		//--------------------------------------------------
		[Obsolete("cannot use this function.", true)]
		public override void Show(UIPopup.Callback callback)
		{
		}

		/// <summary>
		/// The category, type data and term list are kept for OnLoadAsset and OnPressItem; the icon
		/// asset is created once and bound to this loader.
		/// </summary>
		public virtual void Show(RANKCATEGORY category, TypeListData data, List<DayInfoData> term_list, UIPopup.Callback callback)
		{
			this.callback = callback;

			this.category = category;
			this.list_data = data;
			this.term_list = term_list;

			if (this.iconAsset == null)
			{
				this.iconAsset = new CharacterIconAsset(this.loader);
			}

			this.loader.Clear();

			var rankType = this.category.ToRankingType();
			// ToRankingType returns a System.Type, which is compared against the enum types to
			// decide how the type value is read.
			if (rankType == typeof(COLRANKTYPE))
			{
				var type = (COLRANKTYPE)this.list_data.type;
				if (type != COLRANKTYPE.PRIEST)
				{
					;
				}
				else
				{
					// For PRIEST each sub_type string is parsed as a character master id, e.g.
					// "105" queues icon 105; "0" is skipped, and non-numeric text makes int.Parse
					// throw.
					foreach (var child in this.list_data.sub_type_list)
					{
						var mid = int.Parse(child.sub_type);
						if (mid != 0)
						{
							this.iconAsset.AddLoadMasterId(mid);
						}
					}
				}
			}
			else if (rankType == typeof(GUILDRANKTYPE))
			{
				;
			}

			// The load runs even when nothing was queued, as for attribute or guild types.
			this.loader.Load(true);
		}

		public void OnLoadAsset()
		{
			titleSprite.spriteName = "ranking_text_" + RankingUtil.GetTitleName(this.category);
			titleSprite.MakePixelPerfect();
			flagSprite.spriteName = "ranking_title_ribbon_" + RankingUtil.GetFlagName(this.category);
			flagSprite.MakePixelPerfect();
			// The label shows the type value named through the category's enum, with a bottom
			// gradient colour chosen per category.
			this.subCategoryLabel.text = RankingUtil.ToEnumString(this.category, this.list_data.type);

			this.subCategoryLabel.gradientBottom = RankingUtil.GetBottomColor(this.category);

			{
				this.gameObject.SetActive(true);
				this.contents.Clear();

				foreach (var child in this.list_data.sub_type_list)
				{
					this.contents.Add(child);
				}

				{
					var wrapContent = scrollView.GetComponent<UIScrollContent>();
					wrapContent.ResetAll();

					scrollView.restrictWithinPanel = true;

					wrapContent.onInitializeItem = OnInitializeItem;
					wrapContent.minIndex = 0;
					wrapContent.maxIndex = this.contents.Count - 1;

					var itemHeight = 0;
					// At most 16 item objects are created, e.g. 40 subtypes give 16 objects while
					// maxIndex stays 39.
					var showItemMaxSize = Math.Min(contents.Count, 16);
					var instanceGroup = this.groupPrefab;
					var instanceActiveSubCategory = true;
					var rankType = this.category.ToRankingType();
					// The default is the group prefab; colosseum ATTR uses the attribute prefab,
					// PRIEST the miko prefab, and guild type 4 uses the event prefab and hides the
					// subcategory object.
					if (rankType == typeof(COLRANKTYPE))
					{
						switch ((COLRANKTYPE)this.list_data.type)
						{
						case COLRANKTYPE.ATTR:
							instanceGroup = this.attrPrefab;
							break;
						case COLRANKTYPE.PRIEST:
							instanceGroup = this.mikoPrefab;
							break;
						}
					}
					else if (rankType == typeof(GUILDRANKTYPE))
					{
						if (this.list_data.type == 4)
						{
							instanceActiveSubCategory = false;
							instanceGroup = this.eventPrefab;
						}
					}

					this.subCategoryObject.SetActive(instanceActiveSubCategory);

					for (int i = 0; i < showItemMaxSize; i++)
					{
						var obj = NGUITools.AddChild(this.scrollView.gameObject, instanceGroup);
						// The item size is taken from the first created item that has a UIWidget;
						// if none has one, wrapContent.itemSize is left as it was.
						if (itemHeight == 0)
						{
							var widget = obj.GetComponent<UIWidget>();
							if (widget != null)
							{
								itemHeight = widget.height;
							}
						}

						var component = obj.GetComponent<RankingSubtypeItem>();
						// The icon asset and image loader are set before OnInitializeItem assigns
						// data.
						component.iconAsset = this.iconAsset;
						component.imageLoader = this.imageLoader;

						component.onTap = OnPressItem;

						this.OnInitializeItem(obj, 0, i);
					}

					if (itemHeight != 0)
					{
						wrapContent.itemSize = itemHeight;
					}

					wrapContent.SortBasedOnScrollMovement();
					scrollView.ResetPosition();

					this.slider.value = 0.0f;
					// Here the popup is shown only after sorting, resetting the position and
					// zeroing the slider.
					base.Show(this.callback);
				}
			}
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var component = obj.GetComponent<RankingSubtypeItem>();
			// The real index selects the subtype from contents, which is filled in OnLoadAsset.
			component.data = this.contents[realIdx];
		}

		public void OnPressItem(RankingSubtypeItem item)
		{
			// The detail always gets COLOSSEUM_MANIAC as its scene parameter, along with this
			// type, the tapped subtype and the stored term list.
			this.detailPopup.Show(new CommonRanking.Param(AddSceneParam.COLOSSEUM_MANIAC, this.list_data.type, item.data.sub_type, this.term_list), OnPressClose);
		}

		public void OnPressClose(object obj)
		{
			// A "close" result from the detail popup closes this popup as well; any other result
			// leaves it open.
			if (obj != null && obj.ToString() == "close")
			{
				Close("close");
			}
		}
	}
}
