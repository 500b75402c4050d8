/*
 * Shows a gacha's details as a scene. OnStartScene requests the card list for a gacha id and mode.
 * OnReceive builds GachaDetailData from the reply and queues the banner. OnLoadAsset runs when the
 * asset loader finishes; it reveals the panel and opens one of three views. Rating mode shows rate
 * tables through the nested RatingView. Select mode lets the player pick one item and pass it to
 * the caller's onSelected callback. Any other mode lists the contents by rarity. OnReceive sets
 * loaders and detailData, which every view and tap handler reads, so they all depend on a response
 * having arrived.
 */
using ProtocolService;
using Commons;
using GachaData;
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gacha {

public class GachaDetail : MonoBehaviour
{
	[SerializeField]
	AssetBundleLoader	loader;

	[SerializeField]
	GameObject			main;

	[SerializeField]
	ImageLoader 		imageLoader;

	[SerializeField]
	UITexture 			bannerImage;

	[SerializeField]
	UIScrollView		scrollView;

	[SerializeField]
	GameObject			itemPrefab;

	[SerializeField]
	UILabel				titleLabel;

	[SerializeField]
	GameObject			contentsView;

	/// <summary>
	/// 確率表示
	/// </summary>
	[SerializeField]
	RatingView	ratingView;

	/// <summary>
	/// 選択モード
	/// </summary>
	[SerializeField]
	GameObject			selectView;

	[SerializeField]
	UILabel				selectHeaderLabel;

	[SerializeField]
	MultiTypeIcon		selectedIcon;

	[SerializeField]
	UIScrollView		selectScrollView;

	[SerializeField]
	UILabel cautionText;

	/// <summary>
	/// ローダー
	/// </summary>
	BonusData.Loaders		loaders;

	/// <summary>
	/// ガチャ内容
	/// </summary>
	GachaDetailData			detailData;

	Action<BonusData.Item> onSelected;

	/// <summary>
	/// Scene argument for OnStartScene; when the scene is opened without one, a built-in gid and
	/// Rating mode are used and onSelected stays null.
	/// </summary>
	internal class BootParam
	{
		internal int gid;
		internal DetailMode mode;
		internal Action<BonusData.Item> onSelected;
	}


    void Awake()
    {
        // The panel stays hidden until OnLoadAsset has the data and banner ready.
        main.gameObject.SetActive(false);
        scrollView.restrictWithinPanel = true;
        scrollView.disableDragIfFits = true;
    }

	public void OnStartScene(object param)
	{
		int gid = 1061010;
		DetailMode mode = DetailMode.Rating;
		// Any param that is not a BootParam, including null, falls through to the defaults above.
		var boot_param = param as BootParam;
		if(boot_param != null) {
			gid = boot_param.gid;
			mode = boot_param.mode;
			onSelected = boot_param.onSelected;
		}

        var connector = new ProtocolService.DefaultService();
		connector.url = "gacha/card_list/";
		// Both gid and mode go to the server, which echoes them back in the response that
		// GachaDetailData parses.
		connector.request.param.Add("gid", gid);
		connector.request.param.Add("mode", (int)mode);
        connector.onRecieveResponse += OnReceive;
		connector.isLoading = false;

		ProtocolManager.Request(connector);

		// This overlay stays up until OnLoadAsset hides it, covering both the request and the
		// asset load.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceive(ProtocolServiceBase service)
	{
		// The loader is emptied before Loaders wraps it, so this response's assets start from an
		// empty queue.
		loader.Clear();

		var response = service.responseObject.param;

		loaders = new BonusData.Loaders(loader);
		detailData = new GachaDetailData(loaders, response);

		// A direct banner needs all three: the flag, a banner object and a non-empty image URL;
		// otherwise the banner bundle for this gid is queued instead.
		if(detailData.directBanner && detailData.banner != null && !string.IsNullOrEmpty(detailData.banner.imageUrl)) {
			imageLoader.LoadTexture(bannerImage, detailData.banner.imageUrl, true);
		} else {
			loader.Add("gacha/banner/" + detailData.gid);
		}

		// EventDelegate.Set replaces any earlier handler instead of adding one, so OnLoadAsset is
		// registered once per response; Load is called on both banner paths, so OnLoadAsset always
		// follows.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		// Only the bundle path reads the banner here; if the bundle yields no texture, bannerImage
		// keeps whatever it had.
		if(!detailData.directBanner)
		{
			var _tex = loader.LoadObject("gacha/banner/" + detailData.gid, "N.png") as Texture2D;
			if(_tex != null) {
				bannerImage.mainTexture = _tex;
				bannerImage.MakePixelPerfect();
			}
		}

		main.gameObject.SetActive(true);

		// All three views are hidden first so exactly one is enabled by the switch below; modes
		// other than Rating and Select fall to the contents list.
		contentsView.SetActive(false);
		ratingView.Hide();
		selectView.SetActive(false);

		switch(detailData.mode)
		{
			case DetailMode.Rating:
				titleLabel.text = Localization.Get("GACHA_PERCENTAGE");
				ratingView.Show(loaders, detailData.rating);
				break;
			case DetailMode.Select:
				InitSelectDetail();
				break;
			default:
				InitContentsDetail();
				break;
		}

		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}

	/// <summary>
	/// Sets up pick-one mode: titles use the character or accessory word, the server's preselected
	/// item is shown and marked in the list, and tapping the icon opens its detail scene.
	/// </summary>
	private void InitSelectDetail()
	{
		selectView.SetActive(true);
		// Without "selected" in the response, the accessory wording is used.
		var category = Localization.Get(detailData.selected != null && detailData.selected.category == BonusData.ITEMCATEGORY.CARD ? "CMN_CHARACTER" : "CMN_ACCESSORY");
		titleLabel.text = Localization.Format("GACHA_SELECT_CARD_FORMAT", category);
		selectHeaderLabel.text = Localization.Format("GACHA_CHOOSING_CARD_FORMAT_2", category);

		if(detailData.selected != null) {
			selectedIcon.Init(loaders, detailData.selected, false);
			// The match here is by mid alone, and break only leaves the inner loop, so an equal
			// mid in several rarity groups is marked in each of them.
			foreach (var rare in detailData.rares)
			{
				foreach (var info in rare.dataList)
				{
					if(info.mid == detailData.selected.mid)
					{
						info.isSelected = true;
						break;
					}
				}
			}
		}
		// Only CARD and EQUIPMENT open a detail scene; a tap on any other category does nothing.
		selectedIcon.onTapIcon = (data) => {
			if( data.category == BonusData.ITEMCATEGORY.CARD ) {
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, new
						CharacterDetailData.BootParam() {
							mid = data.mid,
							isMaster = true,
						});
			} else if( data.category == BonusData.ITEMCATEGORY.EQUIPMENT ) {
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AccessoryDetail, new
						AcceDetail.BootParam() {
							mid = data.mid,
							isMaster = true,
						});
			}
		};

		selectScrollView.SetScrollView(itemPrefab, detailData.rares, OnInitializeItem, 10);

		// A caution text from the server wins; without one a localized default built from the same
		// category word is shown.
		if(!string.IsNullOrEmpty(detailData.caution)) {
			cautionText.text = detailData.caution;
		} else {
			cautionText.text = Localization.Format("GACHA_CHOOSING_CARD_CAUTION_FORMAT_2", category);
		}
	}

	private void InitContentsDetail()
	{
		contentsView.SetActive(true);
		titleLabel.text = Localization.Get("GACHA_CONTENTS");
		scrollView.SetScrollView(itemPrefab, detailData.rares, OnInitializeItem, 10);
	}

	public void OnClickCancel()
	{
		// Requires a SceneRoot on the same GameObject; the scene removes itself by that id.
		var id = GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(id);
	}

	// 更新UIのアイテムを更新する
	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		// Shared row setup for both list views; realIdx indexes detailData.rares, and tap
		// callbacks are wired only in Select mode, so the contents list is display only.
		GachaDetailRareItem item = obj.GetComponent<GachaDetailRareItem>();
		if(detailData.mode == DetailMode.Select) {
			// Selection is exclusive: every item in every group is cleared except the one equal in
			// both category and mid, then each live row redraws through ResetAllSelect and the top
			// icon shows the tapped item.
			item.onTapCallback = (itemdata) => {
				foreach (var rare in detailData.rares)
				{
					foreach (var info in rare.dataList)
					{
						info.isSelected = info.category == itemdata.category && info.mid == itemdata.mid;
					}
				}
				foreach (var c in selectScrollView.transform.GetComponentsInChildren<GachaDetailRareItem>())
				{
					c.ResetAllSelect(itemdata);
				}
				selectedIcon.gameObject.SetActive(true);
				selectedIcon.Init(loaders, itemdata, false);
			};
			// Long tap opens the same detail scenes as tapping the selected icon, again only for
			// CARD and EQUIPMENT.
			item.onLongTapCallback = (itemdata) => {
				if( itemdata.category == BonusData.ITEMCATEGORY.CARD ) {
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, new
							CharacterDetailData.BootParam() {
								mid = itemdata.mid,
								isMaster = true,
							});
				} else if( itemdata.category == BonusData.ITEMCATEGORY.EQUIPMENT ) {
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.AccessoryDetail, new
							AcceDetail.BootParam() {
								mid = itemdata.mid,
								isMaster = true,
							});
				}
			};
		}
		// Runs after the callbacks are set, so Init sees them in Select mode.
		item.Init(loaders, detailData.rares[realIdx]);
	}

	#region 確率表示
	////////////////////

	[Serializable]
	private class RatingView{
		internal enum RATETYPE{
			NORMAL,
			SPECIAL,
			OTHERS,
		}
		[SerializeField] GameObject baseObject;

		[SerializeField] UIScrollView scrollView;

		[SerializeField] UIScrollVariableContent scrollContent;

		[SerializeField] GameObject prefab;

		[SerializeField] UITable btnTable;

		[SerializeField] List<SelectRateTypeButton> btns = new List<SelectRateTypeButton>();

		/// <summary>
		/// Fallback row size when no content exists, and the divisor that turns a scroll position
		/// into a first guess at a row index.
		/// </summary>
		private const int defaultSize = 999999999;

		/// <summary>
		/// Rows of the tab on screen; rebuilt by ReloadContent, with each entry's size and pos read
		/// by the scroll callbacks below.
		/// </summary>
		List<GachaRatingListItemData> content = new List<GachaRatingListItemData>();

		/// <summary>
		/// First row object created, reused to measure every entry of the list.
		/// </summary>
		GachaRateItem calcItem;

		GachaRatingData rating;

		BonusData.Loaders loaders;

		/// <summary>
		/// Binds the rating data, wires the variable-height scroll callbacks to content, shows only
		/// the tab buttons whose list has single rates, then opens the NORMAL tab.
		/// </summary>
		internal void Show(BonusData.Loaders loaders, GachaRatingData rating)
		{
			this.loaders = loaders;
			this.rating = rating;
			baseObject.SetActive(true);
			scrollContent.onInitializeItem = OnInitializeRatingItem;

			scrollContent.onItemSize = (realIndex) => (content != null && content.Count > 0 ? content[realIndex].size : defaultSize);
			scrollContent.onRealIndex = (pos) => {
				// First guess is abs(pos) / defaultSize. Near the end, the last row whose pos is
				// at or above pos wins; e.g. with pos values 0, -100, -250 and a last size of 150,
				// max_pos is -400, and pos -120 resolves to index 1.
				var idx = (int)Mathf.Abs(pos) / defaultSize;
				if(content != null && content.Count > 0) {
					var max_pos = content.Last().pos - content.Last().size;
					if(pos >= max_pos){
						var found = content.Select((m, i) => new{ m = m, idx = i}).LastOrDefault( x => x.m.pos >= pos );
						if(found != null){
							idx = found.idx;
						}
					}
				}
				return idx;
			};
			// Any index outside content, or any index when content is empty, gets -defaultSize *
			// realIndex.
			scrollContent.onRealItemPos = (realIndex) => (content != null && content.Count > 0 && realIndex >= 0 && realIndex < content.Count ? content[realIndex].pos : -defaultSize * realIndex);

			// Buttons of the OTHERS type are not touched by SetActive, so their visibility is left
			// as set in the scene.
			btns.ForEach(btn => btn.SetActive(rating));
			btnTable.Reposition();

			ReloadContent(RATETYPE.NORMAL);
		}

		/// <summary>
		/// Switches tabs: highlights the matching button, refills content from that list, replaces
		/// the row objects and measures every entry before the scroll view resets.
		/// </summary>
		internal void ReloadContent(RATETYPE rateType)
		{
			btns.ForEach(btn => btn.ChangeMode(rateType));

			content.Clear();

			switch(rateType){
				case RATETYPE.NORMAL:
					content.AddRange(rating.normalRates);
					break;

				case RATETYPE.SPECIAL:
					content.AddRange(rating.specialRates);
					break;

				case RATETYPE.OTHERS:
					content.AddRange(rating.others);
					break;
			}

			NGUITools.DestroyChildren(scrollContent.transform);

			// At most 12 row objects are created and recycled for longer lists; calcItem is taken
			// from the first new row only when it is null.
			foreach (var i in Enumerable.Range(0, Mathf.Min(12, content.Count)))
			{
				var _obj = NGUITools.AddChild(scrollContent.gameObject, prefab);
				if(calcItem == null) calcItem = _obj.GetComponent<GachaRateItem>();
			}
			// The running position returned by SetupSize for one entry is fed to the next, so
			// entries are laid out in list order.
			float pos = 0;
			foreach (var c in content)
			{
				pos = calcItem.SetupSize(c, pos);
			}

			// maxIndex must match the list length so the scroll content stops at the last row.
			scrollContent.maxIndex = content.Count;
			scrollContent.SortAlphabetically();

			scrollView.ResetPosition();
		}

		private void OnInitializeRatingItem(GameObject obj, int wrapIdx, int realIdx)
		{
			// Recycled rows past the end of the list are initialized with null.
			obj.GetComponent<GachaRateItem>().Init(loaders, content.Count <= realIdx ? null : content[realIdx]);
		}

		internal void Hide()
		{
			this.baseObject.SetActive(false);
		}

		[Serializable]
		private class SelectRateTypeButton{

			[SerializeField] RATETYPE rateType;
			[SerializeField] UISprite sprite;

			/// <summary>
			/// Only NORMAL and SPECIAL buttons react; each is shown when its list holds at least
			/// one SINGLE_RATE row.
			/// </summary>
			internal void SetActive(GachaRatingData rating){
				switch(rateType){
					case RATETYPE.NORMAL:
						sprite.gameObject.SetActive(rating.normalRates.Where(r => r.rateType == RateType.SINGLE_RATE).Count() > 0);
						break;
					case RATETYPE.SPECIAL:
						sprite.gameObject.SetActive(rating.specialRates.Where(r => r.rateType == RateType.SINGLE_RATE).Count() > 0);
						break;
				}
			}

			internal void ChangeMode(RATETYPE selectedType){
				var on = selectedType == rateType;
				// The sprite name ends in "on" for the active tab and "off" for the others.
				sprite.spriteName = string.Format("party_btn_mainselect_{0}", on ? "on" : "off");
			}
		}
	}
	//////////////////////////
	#endregion 確率表示

	#region 選択モード
	/////////////////////

	public void OnTapDone()
	{
		// With nothing chosen, or an item whose mid is 0, Done acts like Cancel and closes the
		// scene.
		if(selectedIcon.data == null || selectedIcon.data.mid == 0) {
			OnClickCancel();
			return;
		}
		// With a choice made, the item goes to the caller's callback; this scene is not removed
		// here, and without a callback the tap does nothing.
		if(onSelected != null){
			this.onSelected(selectedIcon.data);
		}
	}

	///////////////////////////
	#endregion 選択モード

	#region 確率表示
	public void OnTapShowNormalRatingButton(){
		// Each tab handler reloads the rating view with its own list.
		ratingView.ReloadContent(RatingView.RATETYPE.NORMAL);
	}

	public void OnTapShowSpecialRatingButton(){
		ratingView.ReloadContent(RatingView.RATETYPE.SPECIAL);
	}

	public void OnTapShowRatingOtherDataButton(){
		ratingView.ReloadContent(RatingView.RATETYPE.OTHERS);
	}
	#endregion 確率表示
}

}
