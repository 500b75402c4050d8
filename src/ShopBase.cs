/*
 * Runs one shop lineup screen for the shop type passed in a BootParam: it sets the title and
 * history label, requests "shop/" for that type, merges the returned lineup into lineupData, loads
 * the background and builds the scroll view. Tapping a row opens a single or set confirm popup,
 * and its yes callback calls ResultBuy, which posts "shop/trade/". ResultBuy merges the response
 * through the same ReceiveShop, shows the result popup and re-initialises the row components.
 * lineupData, currencyNum, descLabel and announceUrl are written by ReceiveShop and read by
 * OnLoadCache, OnInitializeItem and the popups. Each request shows the loading indicator, and the
 * loader's onLoad handler hides it.
 */
using System.Collections.Generic;
using System.Linq;
using Shop;
using UnityEngine;

public class ShopBase : MonoBehaviour
{
    /// <summary>
    /// Carries the shop type into OnStartScene, which casts its param to this type; any other param
    /// leaves bootParam null, and the shopType read that follows depends on it.
    /// </summary>
    internal class BootParam
    {
        internal readonly ShopData.SHOPTYPE shopType;

        internal BootParam(ShopData.SHOPTYPE shopType)
        {
            this.shopType = shopType;
        }
    }

	void Awake()
	{
        // Computed once here and reused both to queue the texture and to read it back after
        // loading.
        this.bgTextureAssetName = Commons.AssetBundleNameUtility.GetBackGroundTexture(14, 0);

		main.gameObject.SetActive(false);

		// This wrapper around the loader is what lineup items and popups receive.
		loaders = new BonusData.Loaders(loader);

        // Stays hidden until ReceiveShop finds a non-empty announce URL.
        this.announceBtn.SetActive(false);
	}

	void OnStartScene( object param )
	{
        this.bootParam = param as BootParam;

        // A type not listed keeps whatever key shopTitle already had.
        switch (this.bootParam.shopType)
        {
            case ShopData.SHOPTYPE.EVENT:
                this.shopTitle.key = "SHP_MENU3";
                break;
            case ShopData.SHOPTYPE.ITEM:
                this.shopTitle.key = "SHP_ITEMSHOP";
                break;
            case ShopData.SHOPTYPE.PACK:
                this.shopTitle.key = "SHP_PACKSHOP";
                break;
            case ShopData.SHOPTYPE.GEM:
                this.shopTitle.key = "SHP_DRAGONSOULSHOP";
                break;
            case ShopData.SHOPTYPE.MAGIC_ORE:
                this.shopTitle.key = "SHP_MAGICSTONESHOP";
                break;
            case ShopData.SHOPTYPE.MEDAL:
                this.shopTitle.key = "SHP_MEDALSHOP";
                break;
            case ShopData.SHOPTYPE.PIECE:
                this.shopTitle.key = "SHP_PIECESHOP";
                break;
            default:
                break;
        }

        // For example, a purchase type gets SHOP_BUY inserted into SHOP_HISTORY_FORMAT, and every
        // other type gets SHOP_EXCHANGE.
        this.historyBtnLabel.text = Localization.Format("SHOP_HISTORY_FORMAT", Localization.Get(ShopData.Utility.isPurchaseType(this.bootParam.shopType) ? "SHOP_BUY" : "SHOP_EXCHANGE"));

        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "shop/";
        service.request.param.Add("shop_type", (int)this.bootParam.shopType);

		service.onRecieveResponse += response =>
		{
			// This must run before ReceiveShop, because ReceiveShop passes the loader to
			// ParseFirstGuide and clearing afterwards would drop anything queued there.
			loader.Clear();

            ReceiveShop(response);

            loader.Add(this.bgTextureAssetName);
            loader.Add(bgSpineAssetName);

            EventDelegate.Set(loader.onLoad, () =>
			{
				// The handler removes itself so that a later load, such as the one in ResultBuy,
				// does not rerun this setup.
				loader.onLoad.Clear();

                // Every popup starts closed when the screen first appears.
                this.popupBase.SetActive(false);
                this.confirmPopup.gameObject.SetActive(false);
                this.resultPopup.gameObject.SetActive(false);

                main.gameObject.SetActive(true);

                this.bgTexture.mainTexture = loader.LoadObject(this.bgTextureAssetName, "bg.png") as Texture2D; ;

				if(!this.spine.created)
				{
                    var data = SpineUtility.Load(new SpineUtility.SpineAssetDirect(bgSpineAssetName, "motion"), loader);
					this.spine.Create(data, "UIback", null);
				}

                // This runs after ReceiveShop, so the currency icon can use the first merged
                // lineup entry.
                this.OnLoadCache();

                // The scroll view is built from lineupData, and OnInitializeItem fills each row.
                Commons.ScrollViewUtility.SetScrollView(this.scrollView, this.itemPrefab, this.lineupData, this.OnInitializeItem, 10);

                this.tutorialGuide.OnLoadFirstGuide(this.loader);

                if( this.tutorialGuide.isFirstGuide )
                {
                    this.tutorialGuide.StartFirstGuide( 0, false );
                }

                MonoSingleton<SceneManager>.instance.HideLoading();
			});

			loader.Load();
		};

        service.isLoading = false;

		ProtocolManager.Request(service);
        MonoSingleton<SceneManager>.instance.ShowLoading();
	}

	private void ReceiveShop( ProtocolService.ProtocolServiceBase response )
	{
        var param = response.responseObject.param;

		object o;

		if(param.TryGetValue("shopdata", out o))
		{
            // Merges entries by shopId. An existing entry with the same id is replaced in place, a
            // new one is appended, and entries missing from the response stay. For example, [A1,
            // B1] merged with [B2, C1] gives [A1, B2, C1].
            foreach( var lineup in ( o as object[] ).Select( p => new ShopData.LineupItem( this.loaders, p as IDictionary<string, object>, this.bootParam.shopType ) ) )
            {
                var isAppend = false;
                for( var i = 0; i < this.lineupData.Count; i++)
                {
                    if (this.lineupData[i].shopId == lineup.shopId)
                    {
                        this.lineupData[i] = lineup;
                        isAppend = true;
                        break;
                    }
                }

                if (!isAppend) this.lineupData.Add(lineup);
            }
		}

		if(param.TryGetValue("currency", out o))
		{
			// int.Parse throws if the value is not an integer string.
			this.currencyNum = int.Parse(o.ToString());
		}

        if (param.TryGetValue("status", out o))
        {
            this.status = int.Parse(o.ToString());
        }

        if (param.TryGetValue("icon_url_format", out o))
        {
            // The format is applied to every merged entry, including entries kept from earlier
            // responses.
            this.lineupData.ForEach(s => s.ResetIconUrl(o.ToString()));
        }

        if (param.TryGetValue("desc_label", out o))
        {
            this.descLabel = o.ToString();
        }

        if (param.TryGetValue("an_url", out o))
        {
            this.announceUrl = o.ToString();
        }

        if (param.TryGetValue("an_lbl", out o))
        {
            this.announceBtnLabel.text = o.ToString();
        }

        // If the response has no an_url, announceUrl keeps its previous value, and so does the
        // button's visibility.
        this.announceBtn.SetActive(!string.IsNullOrEmpty(this.announceUrl));

        // For purchase types, the player's coin count overrides any currency value read from the
        // response.
        if (ShopData.Utility.isPurchaseType(this.bootParam.shopType)) 
		{
            this.currencyNum = MonoSingleton<DataManager>.instance.playerData.coin;
        }

        this.tutorialGuide.ParseFirstGuide(this.loader, param);
	}

    /// <summary>
    /// Purchase types hide the currency display. Other types show it with the icon from the first
    /// lineup entry's priceIconUrl; an empty lineup leaves the icon unset.
    /// </summary>
    private void OnLoadCache()
    {
        if (ShopData.Utility.isPurchaseType(this.bootParam.shopType))
        {
            this.currency.gameObject.SetActive(false);
        }
        else
        {
            this.currency.gameObject.SetActive(true);

            if (this.currency != null)
            {
                if (this.imageLoader && this.lineupData.Count > 0)
                {
                    this.currency.SetIcon(this.imageLoader, this.lineupData[0].priceIconUrl);
                }

                this.currency.num = this.currencyNum;
            }
        }
    }

    /// <summary>
    /// realIdx indexes lineupData directly, and reused row objects are initialised again with the
    /// data for their new index.
    /// </summary>
    private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
    {
        var item = obj.GetComponent<ShopLineupItem>();
        item.Init(loaders, imageLoader, this.lineupData[realIdx], bootParam.shopType, this.descLabel);
        item.onClick = this.OnClickItem;
    }

    /// <summary>
    /// Only one popup is open at a time. The previous popup is hidden before the new one is shown
    /// together with popupBase, and adjustMessagePos runs only when the popup has a
    /// ShopConfirmPopup component.
    /// </summary>
    void ShowPopup(GameObject popup)
    {
        if (this.currentPopup != null)
        {
            this.currentPopup.SetActive(false);
        }

        popupBase.SetActive(true);
        popup.SetActive(true);
        currentPopup = popup;

        var shopPopup = popup.GetComponent<ShopConfirmPopup>();
        if(shopPopup != null)
        {
            shopPopup.adjustMessagePos();
        }
    }

    /// <summary>
    /// Clearing currentPopup stops the next ShowPopup from touching a popup that is already closed.
    /// </summary>
    void HidePopup()
    {
        popupBase.SetActive(false);

        if (currentPopup != null)
        {
            currentPopup.SetActive(false);
            currentPopup = null;
        }
    }

    public void OnClickItem(ShopLineupItem item)
    {
        // A setflg of 0 uses the single confirm popup and any other value uses the set popup. Both
        // share the same callbacks, and the result popup is given the product in advance, ready
        // for when the trade returns.
        if (item._data.setflg == 0)
        {
            confirmPopup.onClickYes = ResultBuy;
            confirmPopup.onClickNo = HidePopup;
            confirmPopup.onClickCancel = HidePopup;

            confirmPopup.IconInitPopup(loaders, imageLoader, bootParam.shopType, item._data, currencyNum);

            resultPopup.SetProduct(loaders, bootParam.shopType, item._data);

            ShowPopup(confirmPopup.gameObject);
        }
        else
        {
            confirmSetPopup.onClickYes = ResultBuy;
            confirmSetPopup.onClickNo = HidePopup;
            confirmSetPopup.onClickCancel = HidePopup;

            confirmSetPopup.IconInitPopup(loaders, imageLoader, bootParam.shopType, item._data, currencyNum);

            resultPopup.SetProduct(loaders, bootParam.shopType, item._data);

            ShowPopup(confirmSetPopup.gameObject);
        }
    }

	/// <summary>
	/// Called by a confirm popup's yes callback with the chosen lineup item.
	/// </summary>
	private void ResultBuy(ShopData.LineupItem item)
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "shop/trade/";
        service.request.param.Add("shop_type", (int)this.bootParam.shopType);
        service.request.param.Add("shop_id", item.shopId);
        service.request.param.Add("trade_price", item.tradePrice);
        // trade_num is sent, as a string, only when itemCount is non-zero.
        if (item.itemCount != 0)
        {
            service.request.param.Add("trade_num", item.itemCount.ToString());
        }
        service.onRecieveResponse += response =>
		{
            // The lineup and currency are refreshed before the result popup is set up; for
            // purchase types currencyNum is reset from the player's coin.
            this.ReceiveShop(response);

            this.resultPopup.SetResult(response);

            if (this.currency != null)
            {
                this.currency.SetResult(response);
            }

            EventDelegate.Set(loader.onLoad, () =>
			{
				loader.onLoad.Clear();
                resultPopup.onClose = this.HidePopup;
                // The handler re-reads the player's coin count and pushes it to the currency
                // display.
                resultPopup.onReloadStone = () =>
                    {
                        currencyNum = MonoSingleton<DataManager>.instance.playerData.coin;
                        currency.num = currencyNum;
                    };
                ShowPopup(resultPopup.gameObject);

                // Inactive rows are included too, so pooled rows match the merged data. A row
                // whose shopId is no longer in lineupData keeps its old data.
                foreach ( var itemInstance in scrollView.GetComponentsInChildren<ShopLineupItem>( true ) )
                {
                    var data = this.lineupData.FirstOrDefault( i => i.shopId == itemInstance._data.shopId );

                    if ( data != null )
                    {
                        itemInstance.Init( this.loaders, this.imageLoader, data, this.bootParam.shopType, this.descLabel );
                    }
                }

                MonoSingleton<SceneManager>.instance.HideLoading();
			});

			loader.Load();
		};

        service.isLoading = false;

		ProtocolManager.Request(service);
        MonoSingleton<SceneManager>.instance.ShowLoading();
	}

    public void OnClickHistory()
    {
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.ShopHistory, new ShopData.HistoryBootParam(this.bootParam.shopType, 0));
    }

    public void OnClickAnnounce()
    {
        if (string.IsNullOrEmpty(this.announceUrl))
            return;

        MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, new AnnounceWebView.BootParam { url = this.announceUrl });
    }

    public void OnClickReturn()
    {
        // Returning goes to the shop top scene rather than back through the scene stack.
        MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Shop, null);
    }

    /// <summary>
    /// Persists across responses on this screen, and ReceiveShop merges into it by shopId.
    /// </summary>
    private List<ShopData.LineupItem> lineupData = new List<ShopData.LineupItem>();

    private string descLabel = string.Empty;

    private string announceUrl = string.Empty;

    [SerializeField]
    private AssetBundleLoader loader;

    [SerializeField]
	private ImageLoader imageLoader;

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private UITexture bgTexture;

	[SerializeField]
	private SpineUtility spine;

	[SerializeField]
	private UIScrollView scrollView;
	
	[SerializeField]
	private GameObject itemPrefab;

    [SerializeField]
    private UILocalize shopTitle;
		
	[SerializeField]
    private ShopCurrency currency;

    [SerializeField]
    private GameObject popupBase;

    [SerializeField]
    private ShopConfirmPopup confirmPopup;

    [SerializeField]
    private UISprite confirmBG;

    [SerializeField]
    private ShopConfirmPopup confirmSetPopup;

    [SerializeField]
    private ShopResultPopup resultPopup;

    [SerializeField]
    private UILabel historyBtnLabel;

    [SerializeField]
    private GameObject announceBtn;

    [SerializeField]
    private UILabel announceBtnLabel;

    [SerializeField]
    private TutorialGuide tutorialGuide;
    
    private BonusData.Loaders loaders;

	private GameObject currentPopup;

	private int currencyNum;

	private int status;

    private BootParam bootParam;

    private string bgTextureAssetName;
    private const string bgSpineAssetName = "common_bg/spine/common";
}
