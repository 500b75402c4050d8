/*
 * Runs the event or prize shop screen. OnStartScene asks the server for the lineup, builds the
 * LineupItem list and ShopEventData, then starts two loaders and shows the banner list only once
 * both have finished. Picking a banner fills the item list with that event's lineup. Tapping
 * exchange opens a single or set confirm popup whose yes button calls OnBuy. OnBuy posts the
 * trade, merges the returned lineup into lineupData by shopId, refreshes the currency viewer and
 * the item rows already built, then shows the result popup. lineupData, selectedData, selectedEvid
 * and eventShopData are the state these steps share.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Commons;
using ShopData;

namespace Shop {
	public class ShopEvent : MonoBehaviour {

		[SerializeField] private AssetBundleLoader loader;
		[SerializeField] private ImageLoader imageLoader;

		[SerializeField] private GameObject main;
		[SerializeField] private UITexture bgTexture;
		[SerializeField] private SpineUtility spine;
		[SerializeField] private UILabel titleLabel;

		[SerializeField] private GameObject eventSelectUI;
		[SerializeField] private GameObject tradeUI;

		[SerializeField] private ShopEventCurrencyViewer currencyViewer;

		[SerializeField] private UIScrollView bannerScrollView;
		[SerializeField] protected GameObject bannerPrefab;
		[SerializeField] private UIScrollView itemScrollView;
		[SerializeField] private GameObject itemPrefab;

		[SerializeField] private GameObject popupBase;
		[SerializeField] private ShopMultiCostConfirmPopup confirmPopup;
		[SerializeField] private ShopMultiCostConfirmSetPopup confirmSetPopup;
		[SerializeField] private ShopResultPopup resultPopup;

		// ショップのお知らせ
		[SerializeField] private GameObject shopDescButton;
		[SerializeField] private UILabel shopDescButtonLabel;

		private string descLabel = string.Empty;

		/// <summary>
		/// Built once in Awake from the bundle loader and handed to every LineupItem, row and popup
		/// this screen creates.
		/// </summary>
		private BonusData.Loaders loaders;
		/// <summary>
		/// Full lineup from the server. Trades replace entries in place by shopId, so the list
		/// keeps its identity.
		/// </summary>
		private List<LineupItem> lineupData;
		private GameObject currentPopup;
		private int status;

		private ShopEventData eventShopData;
		/// <summary>
		/// Either the very same list instance as lineupData (permanent shop) or a filtered copy for
		/// one evid; OnBuy tells the two apart by reference.
		/// </summary>
		private List<LineupItem> selectedData;
		private int selectedEvid;
		
		private string bgTextureAssetName;
		private const string bgSpineAssetName = "common_bg/spine/common";

		internal class BootParam {
			internal readonly bool isPermanent;
			internal BootParam(bool isPermanent){
				this.isPermanent = isPermanent;
			}
		}
		private BootParam bootParam;

		private void Awake() {
			// The main panel stays hidden until both loaders report done in InitializeUI.
			main.gameObject.SetActive(false);
			loaders = new BonusData.Loaders(loader);
			
			confirmPopup.gameObject.SetActive(false);

			eventSelectUI.SetActive(false);
			tradeUI.SetActive(false);
		}

		public void OnStartScene(object param) {

			bootParam = param as BootParam;
			// A missing or wrongly typed parameter falls back to the permanent shop.
			if(bootParam == null) bootParam = new BootParam(true);
			
			titleLabel.text = Localization.Get(bootParam.isPermanent?"SHP_PRIZESHOP":"SHP_EVENTSHOP"); 

			var request = new ProtocolService.DefaultService {
				url = "shop/event/",
			};
			request.request.param.Add("is_permanent", bootParam.isPermanent);
			request.onRecieveResponse += (response) => {
				var info =  response.responseObject.param;
				lineupData = new List<LineupItem>();
				object val;
				if( info.TryGetValue("shopdata", out val)){
					// Each element of the shopdata array is read as a dictionary and wrapped as an
					// EVENT-type item.
					foreach(var i in val as object[]) lineupData.Add( new LineupItem( loaders, i as IDictionary<string, object>, SHOPTYPE.EVENT ) );
				}
				if( info.TryGetValue("desc_label", out val) ) {
					descLabel = val.ToString();
				}
 
				// Constructing ShopEventData adds banner and currency icon URLs to imageLoader, so
				// it must happen before imageLoader.Load below.
				eventShopData = new ShopEventData(imageLoader, info);

				this.bgTextureAssetName = AssetBundleNameUtility.GetBackGroundTexture(this.eventShopData.bgid);
				this.loader.Add(this.bgTextureAssetName);
				
				this.loader.Add(bgSpineAssetName);
				this.loader.onLoad.Add(new EventDelegate(()=>{
					this.bgTexture.mainTexture = this.loader.LoadObject( this.bgTextureAssetName, "bg.png" ) as Texture2D;								
					if( !this.spine.created ){
						this.spine.Create( SpineUtility.Load( new SpineUtility.SpineAssetDirect(bgSpineAssetName, "motion") ,this.loader), "UIback" );						 
					}
					// Each loader sets its own flag and calls InitializeUI; only the call from
					// whichever loader finishes second passes the check there.
					this.isLoadedAsset = true;
					InitializeUI();							
				}));
				
				this.imageLoader.onLoad.Add(new EventDelegate(()=>{
					isLoadedImage = true;
					InitializeUI();							
				}));
				
				this.loader.Load();
				this.imageLoader.Load();
			};
			// The request's own loading display is off; the connect overlay is shown just below
			// and hidden in InitializeUI.
			request.isLoading = false;
			ProtocolManager.Request(request);
			MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);

		}
		private bool isLoadedAsset=false;
		private bool isLoadedImage=false;
		private void InitializeUI(){

			if(
				isLoadedAsset &&
				isLoadedImage
			){
				MonoSingleton<SceneManager>.instance.HideLoading (0, false);
				main.SetActive (true);

				GoToBannerList();
			}
		}
		private void GoToBannerList(){
			eventSelectUI.SetActive(true);
			tradeUI.SetActive(false);

			bannerScrollView.SetScrollView(bannerPrefab, eventShopData.eventBanners, OnInitializeShopBanner, 6);
		}
		private void GoToTradeList(int evid ){
			eventSelectUI.SetActive(false);
			tradeUI.SetActive(true);

			this.selectedEvid = evid;

			// An evid below 1 means the permanent shop: the whole lineup is shown, and
			// selectedEvid is replaced by the first banner's evid, so at least one banner is
			// needed here.
			if ( this.selectedEvid < 1 ) {
				// 常設ショップのとき
				this.selectedData = this.lineupData;
				this.selectedEvid = this.eventShopData.eventBanners[0].evid;

				shopDescButton.SetActive(false);
			} else {
				// A new filtered list, so later changes to lineupData do not reach it until it is
				// rebuilt.
				this.selectedData = this.lineupData.Where(i=>i.evid==this.selectedEvid).ToList();
				var banners = this.eventShopData.eventBanners.FirstOrDefault(bn => bn.evid == this.selectedEvid);
				// The announce button appears only when the matching banner carries an announce
				// URL; its label comes from announceDesc.
				if (banners != null && !string.IsNullOrEmpty(banners.announceUrl)) {
					shopDescButton.SetActive(true);
					shopDescButtonLabel.text = banners.announceDesc;
				} else {
					shopDescButton.SetActive(false);
				}
			}
			
			itemScrollView.SetScrollView(itemPrefab, this.selectedData, OnInitializeShopItem, 5);

			currencyViewer.Init(this.imageLoader, this.selectedData, this.eventShopData.currency);
		}

		private void OnInitializeShopBanner(GameObject obj, int wrapIdx, int realIdx){
			// The banner row reports its evid back here, which switches to the trade list for that
			// event.
			obj.GetComponent<ShopEventBannerPrefab>().Init( imageLoader, eventShopData.eventBanners[realIdx], (int evid)=>{
				this.GoToTradeList(evid);
			});
		}

		private void OnInitializeShopItem(GameObject obj, int wrapIdx, int realIdx){
			var item = obj.GetComponent<ShopMultiCostLineupItem>();
			// realIdx indexes selectedData, so selectedData must not be swapped while rows are
			// still being built from it.
			item.Init( loaders, imageLoader, selectedData[realIdx], SHOPTYPE.EVENT, eventShopData.currency);
			item.onTapExchangeButton = (data) => {
				// setflg 0 opens the single-item confirm; any other value opens the set confirm.
				// In both cases yes calls OnBuy and no or cancel closes the popup.
				if( data.setflg == 0 ){
					confirmPopup.onClickYes = OnBuy;
					confirmPopup.onClickNo = confirmPopup.onClickCancel = HidePopup;
					this.confirmPopup.IconInitPopup( this.loaders, this.imageLoader, SHOPTYPE.EVENT, data, eventShopData.currency );
					ShowPopup(confirmPopup.gameObject);
				} else {
					confirmSetPopup.onClickYes = OnBuy;
					confirmSetPopup.onClickNo = confirmSetPopup.onClickCancel = HidePopup;
					this.confirmSetPopup.IconInitPopup( this.loaders, this.imageLoader, SHOPTYPE.EVENT, data, eventShopData.currency );
					ShowPopup(confirmSetPopup.gameObject);
				}
				// The result popup gets the product before confirmation, so it is ready when the
				// trade response arrives.
				this.resultPopup.SetProduct( this.loaders, SHOPTYPE.EVENT, data );
			};
		}

		private LineupItem selectedLineupItem = null;

		public void OnBuy (LineupItem lineupItem) {

			selectedLineupItem = lineupItem;

			var request = new ProtocolService.DefaultService {
				url = "shop/event/trade/",
			};
			request.request.param.Add("evid", lineupItem.evid);
			request.request.param.Add("shop_id", lineupItem.shopId);
			request.request.param.Add("trade_prices", lineupItem.GetCostDictToRequestProtocol());
			// The quantity is sent only when itemCount is non-zero, and it is sent as a string.
			if(lineupItem.itemCount!=0) request.request.param.Add("trade_num", lineupItem.itemCount.ToString());
			request.request.param.Add("is_permanent", bootParam.isPermanent);
			request.onRecieveResponse += (response) => {

				var record =  response.responseObject.param;
				object val;
				if( record.TryGetValue("shopdata", out val)){

					// レスポンスで得たロット情報
					var getShopsInfo = (val as object[]).Select(p=>new LineupItem(loaders, p as IDictionary<string, object>, SHOPTYPE.EVENT)).ToList();
					// shopidで比較して、ないとこに追加
					foreach(var g in getShopsInfo){
						bool isExist = false;
						for(int i = 0; i < this.lineupData.Count; i += 1) {
							if(this.lineupData[i].shopId == g.shopId){
								this.lineupData[i] = g;
								isExist = true;
								break;
							}
						}
						if(!isExist){
							this.lineupData.Add(g);
						}
					}
					
					// If the permanent alias was in use, it is kept; otherwise the old filtered
					// copy holds stale items, so it is rebuilt from the merged list.
					if ( this.selectedEvid < 1 || this.selectedData == this.lineupData ) {
						this.selectedData = this.lineupData;
						this.selectedEvid = this.eventShopData.eventBanners[0].evid;
					} else {
						this.selectedData = this.lineupData.Where(i=>i.evid==this.selectedEvid).ToList();
					}
				}
				// The currency list is cleared and rebuilt from the trade response before the
				// viewer is set up again.
				this.eventShopData.RenewCurrencyData(response.responseObject.param);
				currencyViewer.Init( this.imageLoader, this.selectedData, this.eventShopData.currency );

				// Inactive rows are included; each row is re-initialised with the item that has
				// the same shopId, and rows with no match stay as they were.
				var itemList = itemScrollView.GetComponentsInChildren<ShopMultiCostLineupItem>(true);
				for(int j=0; j<itemList.Length; j++){
					var itemInstance = itemList[j];
					var item = this.selectedData.FirstOrDefault(i=>i.shopId == itemInstance.data.shopId);
					if( item != null ) itemInstance.Init(loaders, imageLoader, item, SHOPTYPE.EVENT, eventShopData.currency);				
				}

				// 購入結果ポップアップ
				this.resultPopup.SetResult( response );
				this.resultPopup.onClose = HidePopup;
				ShowPopup( this.resultPopup.gameObject );
				// 購入したデータのnullクリア
				selectedLineupItem = null;

				MonoSingleton<SceneManager>.instance.HideLoading (0, false);

			};
			request.isLoading = false;
			ProtocolManager.Request(request);
			MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
		}
		private void ShowPopup(GameObject popup){
			// Only one popup is visible at a time; opening one hides the previous one.
			if(this.currentPopup != null){
				this.currentPopup.SetActive(false);
			}
			popupBase.SetActive(true);
			popup.SetActive(true);
			currentPopup = popup;
			var confirm = popup.GetComponent<ShopConfirmPopup>();
			// Only popups that have a ShopConfirmPopup component get their message repositioned.
			if(confirm != null){
				confirm.adjustMessagePos();
			}
		}
		private void HidePopup(){
			popupBase.SetActive(false);
			if(this.currentPopup != null){
				this.currentPopup.SetActive(false);
				currentPopup = null;
			}
		}
		public void OnClickHistory(){
			SceneManager sceneManager = MonoSingleton<SceneManager>.instance;
			// Uses selectedEvid, which is still 0 if no trade list has been opened yet.
			sceneManager.AddScene( SceneId.ShopHistory, new HistoryBootParam( SHOPTYPE.EVENT, selectedEvid ));
		}
		public void OnClickAnnounce(){
			var announceUrl = this.eventShopData.eventBanners.FirstOrDefault(bn => bn.evid == this.selectedEvid);
			if ( announceUrl != null &&!string.IsNullOrEmpty(announceUrl.announceUrl)) {
				var sceneManager = MonoSingleton<SceneManager>.instance;
				var param = new AnnounceWebView.BootParam();
				param.url = announceUrl.announceUrl;
				sceneManager.AddScene( SceneId.AnnounceWebView, param );
			}
		}

		
		// 戻るボタン
		public void OnClickReturn( ) {
			// From the banner list this leaves for the Shop scene; from a trade list it goes back
			// to the banners.
			if ( this.eventSelectUI.activeSelf ) {
				// イベント一覧から戻る
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Shop);
			} else {
				// トレード一覧から戻る
				this.GoToBannerList();
			}
		}
	}

}
