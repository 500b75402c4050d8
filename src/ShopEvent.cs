/*
 * Event shop scene with two views: a banner list of events and a trade list of one event's lineup
 * items. OnStartScene fetches shop/event/ and builds lineupData, descLabel and eventShopData, then
 * loads the background bundle and banner images in parallel. InitializeUI shows the banner list
 * only after both loads report in. Choosing a banner filters the lineup by evid, and tapping an
 * item opens a single or set confirmation. OnBuy posts shop/trade/, rebuilds the lineup, refreshes
 * the currency and visible rows, and shows the result. ShowPopup and HidePopup keep at most one
 * popup open through currentPopup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing;
using XUI;

public class ShopEvent : MonoBehaviour
{
	// ShopItem (event)リクエストurl
	private const string shopItemURL = "shop/event/";
	// ShopItem（event）購入リクエストurl
	private const string shopBuyURL = "shop/trade/";

	[SerializeField]
	protected AssetBundleLoader loader;
	[SerializeField]
	private ImageLoader imageLoader;

	[SerializeField]
	protected GameObject main;
	[SerializeField]
	protected UITexture bgTexture;

	[SerializeField]
	private GameObject eventSelectUI;
	[SerializeField]
	private GameObject tradeUI;

	[SerializeField]
	protected UIScrollView bannerScrollView;
	[SerializeField]
	protected GameObject bannerPrefab;

	[SerializeField]
	protected UIScrollView itemScrollView;
	[SerializeField]
	protected GameObject itemPrefab;

	[SerializeField]
	private UILocalize shopTitle;
	[SerializeField]
	protected ShopCurrency currency;

	[SerializeField]
	protected GameObject popupBase;
	[SerializeField]
	protected ShopConfirmPopup confirmPopup;
	[SerializeField]
	protected UISprite confirmBG;
	[SerializeField]
	protected ShopConfirmPopup confirmSetPopup;
	[SerializeField]
	protected ShopResultPopup resultPopup;

	public BonusData.Loaders loaders;
	protected List<ShopData.LineupItem> lineupData;
	protected GameObject currentPopup;

	protected int status;

	private ShopData.ShopEventData eventShopData;
	private List<ShopData.LineupItem> selectedData;
	private int selectedEvid;
	/// <summary>
	/// Text from the response's desc_label, passed to every lineup row when it is initialized.
	/// </summary>
	protected string descLabel = string.Empty;

	/// <summary>
	/// Each load callback sets its own flag and then calls InitializeUI. The UI therefore appears
	/// when the second of the two loads finishes, whichever it is.
	/// </summary>
	private bool isLoadedAsset = false;
	private bool isLoadedImage = false;

	/// <summary>
	/// Set in OnBuy and read in its response handler to choose which currency to renew; cleared
	/// once the result is shown.
	/// </summary>
	private ShopData.LineupItem selectedLineupItem;

	void Awake() {
		main.gameObject.SetActive(false);
		// Created in Awake so the wrapper exists before the response handler builds lineup items
		// with it.
		loaders = new BonusData.Loaders(this.loader);
		eventSelectUI.SetActive(false);
		tradeUI.SetActive(false);
	}

	public void OnStartScene(object param)
	{
		// Get Shop Data
		var service = new ProtocolService.DefaultService ();
		service.url = shopItemURL;
		// Inside this handler, param serves as the TryGetValue out variable, so the scene's start
		// argument is not read after this point.
		service.onRecieveResponse += response =>
		{
			var param_dict = response.responseObject.param;

			// The list is rebuilt from scratch; a response without shopdata leaves it empty.
			this.lineupData = new List<ShopData.LineupItem>();
			if(param_dict.TryGetValue("shopdata", out param))
			{
				foreach(var data in param as object[])
				{
					this.lineupData.Add(new ShopData.LineupItem(loaders, data as IDictionary<string, object>, ShopData.SHOPTYPE.EVENT));
				}
			}
			if(param_dict.TryGetValue("desc_label", out param))
			{
				descLabel = param.ToString();
			}

			this.eventShopData = new ShopData.ShopEventData(imageLoader, param_dict);

			// The background comes from the event data's bgid; for example, bgid 3 loads
			// common_bg/common_bg_3.
			loader.Add("common_bg/common_bg_" + eventShopData.bgid);
			// Unlike EventDelegate.Set, Add appends this handler to any already on onLoad.
			loader.onLoad.Add(new EventDelegate(() => {
				bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_" + eventShopData.bgid, "bg.png") as Texture2D;
				isLoadedAsset = true;
				this.InitializeUI();
			}));

			imageLoader.onLoad.Add(new EventDelegate(() => {
				isLoadedImage = true;
				this.InitializeUI();
			}));

			// Both loads start together; the two flags make their completion order irrelevant.
			loader.Load(true);
			imageLoader.Load();
		};
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT, 0f);
	}

	private void InitializeUI ()
	{
		// Reached from both load callbacks; the first arrival does nothing.
		if(isLoadedAsset && isLoadedImage)
		{
			// Show Shop UI
			MonoSingleton<SceneManager>.instance.HideLoading (0f);
			main.SetActive(true);
			GoToBannerList ();
		}
	}

	#region banner
	private void GoToBannerList ()
	{
		this.eventSelectUI.SetActive(true);
		this.tradeUI.SetActive(false);
		// At most 6 banner rows are instantiated and then reused while scrolling.
		SetScrollView (this.bannerScrollView, this.bannerPrefab, this.eventShopData.eventBanners, OnInitializeShopBanner, 6);
	}

	/// <summary>
	/// wrapIdx is not used; realIdx indexes eventBanners directly.
	/// </summary>
	private void OnInitializeShopBanner(GameObject obj, int wrapIdx, int realIdx) {
		ShopEventBannerPrefab prefab = obj.GetComponent<ShopEventBannerPrefab>();
		prefab.Init (this.imageLoader, this.eventShopData.eventBanners[realIdx]);
		prefab.onSelectEvent = (int evid) => {
			GoToTradeList(evid);
		};
	}
	#endregion

	#region trade
	private void GoToTradeList (int evid)
	{
		this.eventSelectUI.SetActive(false);
		this.tradeUI.SetActive(true);

		this.selectedEvid = evid;
		// An evid below 1 means all items. selectedData then shares the lineupData list itself
		// instead of a filtered copy, and selectedEvid becomes the first banner's evid, which
		// requires at least one banner.
		if (this.selectedEvid < 1) {
			this.selectedData = this.lineupData;
			this.selectedEvid = eventShopData.eventBanners[0].evid;
		} else {
			// A positive evid keeps only the lineup items of that event, as a new list.
			this.selectedData = this.lineupData.Where(i => i.evid == this.selectedEvid).ToList();
		}
		// At most 5 item rows are instantiated for reuse.
		this.SetScrollView (this.itemScrollView, this.itemPrefab, this.selectedData, OnInitializeShopItem, 5);

		// Currency is taken from the first row's tradeId; an empty selection finds no currency.
		var eventCurrency = this.selectedData.Count == 0 ? null : eventShopData.currency.FirstOrDefault(c => { return c.mid == this.selectedData[0].tradeId; });
		// When no currency matches, the currency display keeps its previous icon and count.
		if (eventCurrency != null) {
			currency.SetIcon(this.imageLoader, eventCurrency.url);
			currency.num = eventCurrency.num;
		}
	}

	private void OnInitializeShopItem(GameObject obj, int wrapIdx, int realIdx) {
		ShopLineupItem prefab = obj.GetComponent<ShopLineupItem>();
		prefab.Init (this.loaders, this.imageLoader, this.selectedData[realIdx], ShopData.SHOPTYPE.EVENT, descLabel);
		prefab.onClick = itemInstance => {
			// The currency is looked up on every tap, and its count is passed to the popup as 0
			// when no entry matches the item's tradeId.
			var tradeCurrency = eventShopData.currency.FirstOrDefault(c => {
				return c.mid == itemInstance._data.tradeId;
			});

			// A setflg of 0 uses the single-item confirmation, and any other value uses the set
			// confirmation. Both route Yes to OnBuy and No or Cancel to HidePopup, and the result
			// popup is primed with the product before purchase.
			if(itemInstance._data.setflg == 0)
			{
				this.confirmPopup.onClickYes = OnBuy;
				this.confirmPopup.onClickNo = this.confirmPopup.onClickCancel = this.HidePopup;
				this.confirmPopup.IconInitPopup(this.loaders, this.imageLoader, ShopData.SHOPTYPE.EVENT, itemInstance._data, tradeCurrency ==null ? 0 : tradeCurrency.num);
				this.resultPopup.SetProduct(this.loaders, ShopData.SHOPTYPE.EVENT, itemInstance._data);
				ShowPopup(this.confirmPopup.gameObject);
			}
			else
			{
				this.confirmSetPopup.onClickYes = OnBuy;
				this.confirmSetPopup.onClickNo = this.confirmSetPopup.onClickCancel = this.HidePopup;
				this.confirmSetPopup.IconInitPopup(this.loaders, this.imageLoader, ShopData.SHOPTYPE.EVENT, itemInstance._data, tradeCurrency ==null ? 0 : tradeCurrency.num);
				this.resultPopup.SetProduct(this.loaders, ShopData.SHOPTYPE.EVENT, itemInstance._data);
				ShowPopup(this.confirmSetPopup.gameObject);
			}
		};
	}

	public void OnBuy(ShopData.LineupItem lineupItem) {

		this.selectedLineupItem = lineupItem;

		var service = new ProtocolService.DefaultService ();
		service.url = shopBuyURL;
		// The trade request sends the shop type as an int, along with the item's shopId and
		// tradePrice.
		service.request.param.Add("shop_type", (int)ShopData.SHOPTYPE.EVENT);
		service.request.param.Add("shop_id", lineupItem.shopId);
		service.request.param.Add("trade_price", lineupItem.tradePrice);
		service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
		{
			var param_dict = response.responseObject.param;

			object param;
			// Rows are refreshed only when the response carries shopdata; otherwise selectedData
			// keeps its old items.
			if(param_dict.TryGetValue("shopdata", out param))
			{
				this.lineupData.Clear ();
				foreach(var data in param as object[])
				{
					this.lineupData.Add(new ShopData.LineupItem(loaders, data as IDictionary<string, object>, ShopData.SHOPTYPE.EVENT));
				}
				// The reference comparison catches the all-items view. After that view,
				// selectedEvid is the first banner's evid, so the evid check alone would miss it.
				// Clear and refill keep the same list object, so selectedData still equals
				// lineupData.
				if (this.selectedEvid < 1 || this.selectedData == this.lineupData) {
					this.selectedData = this.lineupData;
					this.selectedEvid = eventShopData.eventBanners[0].evid;
				} else {
					// A filtered view is rebuilt from the refreshed list, because the old filtered
					// copy still holds the previous rows.
					this.selectedData = this.lineupData.Where(i => i.evid == this.selectedEvid).ToList();
				}
			}

			// Currency data for the bought item's tradeId is renewed from the response, and the
			// shown count falls back to 0 when no entry matches.
			this.eventShopData.RenewCurrencyData(this.selectedLineupItem.tradeId, response.responseObject.param);
			var eventCurrency = eventShopData.currency.FirstOrDefault(c => { return c.mid == this.selectedLineupItem.tradeId; });
			currency.num = eventCurrency == null ? 0 : eventCurrency.num;

			// Passing true includes inactive rows, so cached rows that are currently hidden are
			// updated too; rows whose shopId is not in selectedData keep their old content.
			var itemScripts = this.itemScrollView.GetComponentsInChildren<ShopLineupItem>(true);
			foreach (var itemInstance in itemScripts)
			{
				var newData = this.selectedData.FirstOrDefault(i => i.shopId == itemInstance._data.shopId);
				if(newData != null)
				{
					itemInstance.Init (this.loaders, this.imageLoader, newData, ShopData.SHOPTYPE.EVENT, descLabel);
				}
			}
			this.resultPopup.SetResult(response);
			// Closing the result popup goes through HidePopup, which also hides popupBase.
			this.resultPopup.onClose = this.HidePopup;
			ShowPopup(this.resultPopup.gameObject);

			this.selectedLineupItem = null;

			MonoSingleton<SceneManager>.instance.HideLoading (0f);
		};
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT, 0f);
	}
	#endregion

	#region PopupPanel
	private void ShowPopup(GameObject popup)
	{
		// The previous popup is hidden first so that only one popup is ever active under
		// popupBase.
		if(this.currentPopup != null)
		{
			this.currentPopup.SetActive(false);
		}

		this.popupBase.SetActive(true);
		popup.SetActive(true);
		currentPopup = popup;

		// Only popups that carry a ShopConfirmPopup get their message position adjusted; for the
		// result popup, GetComponent finds none.
		var shopConfirmPopup = popup.GetComponent<ShopConfirmPopup>();
		if (shopConfirmPopup != null) {
			shopConfirmPopup.adjustMessagePos();
		}
	}

	public void HidePopup()
	{
		this.popupBase.SetActive(false);

		if(this.currentPopup != null)
		{
			this.currentPopup.SetActive(false);
			this.currentPopup = null;
		}
	}
	#endregion

	public void OnClickHistory()
	{
		// History is filtered by selectedEvid, which is still 0 if no trade list has been opened
		// yet.
		MonoSingleton<SceneManager>.instance.AddScene (SceneId.ShopHistory, new ShopData.HistoryBootParam(ShopData.SHOPTYPE.EVENT, this.selectedEvid));
	}

	public void OnClickReturn()
	{
		// From the banner list, Return leaves for the shop top; from the trade list, it goes back
		// to the banners.
		if (this.eventSelectUI.activeSelf) {
			MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.Shop);
		} else {
			this.GoToBannerList ();
		}
	}

	/// <summary>
	/// Resets the scroll content to indices 0 to Count-1, then instantiates min(Count, cacheNum)
	/// rows and initializes row i with real index i and wrap index 0. For example, 12 items with
	/// cacheNum 5 create 5 rows with maxIndex 11, and an empty list creates no rows with maxIndex
	/// -1.
	/// </summary>
	private void SetScrollView<Type>(UIScrollView scrollView, GameObject prefab, List<Type> dataList, UIScrollContent.OnInitializeItem del, int cacheNum) {
		UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
		content.ResetAll ();
		content.onInitializeItem = del;
		content.minIndex = 0;
		content.maxIndex = dataList.Count-1;

		int num = System.Math.Min (dataList.Count, cacheNum);
		for(var i=0; i<num; i++)
		{
			GameObject obj = NGUITools.AddChild(scrollView.gameObject, prefab);
			del (obj, 0, i);
		}
		content.SortBasedOnScrollMovement ();
		scrollView.ResetPosition ();
	}
}
