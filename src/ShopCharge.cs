/*
 * Runs the stone shop screen: OnStartScene asks the server for the stone lineup, and OnReceive
 * builds chargeData, starts in-app purchase setup and queues the background assets. OnLoadAsset
 * then fills the scroll list. The screen stays hidden until both asset loading and purchase setup
 * have reported in, because each path sets its own flag and then calls FinishInitialize. A click
 * stores the item in clickItem, asks for an age setting if none is known, and sends a server
 * check. Only an OK status starts the store purchase, whose callback reports the result and bumps
 * the bought count on the matching row.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// ストーンショップ
/// </summary>
public class ShopCharge : MonoBehaviour
{
	public delegate void ReloadStone();
	/// <summary>
	/// Invoked from OnClickClose after the scene is removed; it can be supplied through BootParam.
	/// </summary>
	public ReloadStone onReloadStone;
	#region state
	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private UITexture bgTexture;

	[SerializeField]
	private SpineUtility spine;

	[SerializeField]
	private UIScrollView scrollView;

	//リストアイテム化時に使うアイテムのプレハブ
	[SerializeField]
	private GameObject itemPrefab;

	[SerializeField]
	private int numCacheItem = 10;   //スクロール用にキャッシュするアイテム数

	[SerializeField]
	private ShopAgeConfigPopup ageConfigPopup;

	[SerializeField]
	private ShopPurchaseResultPopup resultPopup;

	[SerializeField]
	private GameObject maskDuringPurchasing;  // 通信中

	[SerializeField]
	private SingleMaintenauncePopup maintePopup;

	/// <summary>
	/// Rebuilt on every shop response; its lineup supplies both the row data and the scroll index
	/// range.
	/// </summary>
	private ShopData.ChargeData chargeData = null;
	#endregion
	private BonusData.Loaders loaders;
	/// <summary>
	/// Set by OnLoadAsset once the first rows exist.
	/// </summary>
	private bool clientReady;

	/// <summary>
	/// Set by FinishPurchaseItemInit; FinishInitialize needs both flags true before it shows main.
	/// </summary>
	private bool purchaseReady;

	private string bgTextureAssetName;

	private const string bgSpineAssetName = "common_bg/spine/common";
	#region MonoBehaviour
	void Awake()
	{
		// Kept hidden until FinishInitialize sees both readiness flags.
		main.gameObject.SetActive(false);
		loaders = new BonusData.Loaders(loader);
		bgTextureAssetName = Commons.AssetBundleNameUtility.GetBackGroundTexture((int)BackGround.kagandou2);
	}
	#endregion
	public class BootParam
	{
		public ShopCharge.ReloadStone onReloadStone;
	}

	public void OnStartScene(object param)
	{
		var bootParam = param as ShopCharge.BootParam;
		if (bootParam != null)
		{
			this.onReloadStone = bootParam.onReloadStone;
		}
		//サーバに問い合わせ
		var service = new ProtocolService.DefaultService();
		service.url = "shop/stone/";

		var platform = ApplicationManager.platform;
		// Platform code for the server: "Android" sends 3, "iOS" sends 4, and any other platform
		// sends 0.
		service.request.param.Add("platform", platform == "Android" ? 3 : platform == "iOS" ? 4 : 0);
		service.onRecieveResponse += OnReceive;
		service.isLoading = false;
		ProtocolManager.Request(service);
		// The loading overlay stays up until FinishInitialize hides it.
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceive(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		object obj = null;

		//購入可能な商品
		if (param.TryGetValue("products", out obj))
		{
			// FinishPurchaseItemInit is the completion callback; without a products entry,
			// purchaseReady is not set by this path.
			IapManager.instance.Init((obj as object[]), FinishPurchaseItemInit);
		}

		//ショップデータ
		chargeData = new ShopData.ChargeData();
		if (param.TryGetValue("shopdata", out obj))
		{
			// Each raw entry becomes a StoneLineupItem, and the list order is the scroll index
			// order used by OnInitializeItem.
			chargeData.lineup = (obj as object[]).Select((o) => new ShopData.StoneLineupItem(loaders, o as IDictionary<string, object>)).ToList();
		}

		//年齢設定
		if (param.TryGetValue("age", out obj))
		{
			// The value is parsed through its text form, so any numeric type in the response
			// becomes an AGECONFIG.
			chargeData.ageConfig = (ShopData.AGECONFIG)int.Parse(obj.ToString());
		}

		if (bgTexture != null)
		{
			loader.Add(bgTextureAssetName);
		}
		if (spine != null)
		{
			loader.Add(bgSpineAssetName);
		}
		// EventDelegate.Set replaces earlier onLoad handlers, so a repeated response does not
		// queue OnLoadAsset twice.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		if (bgTexture != null)
		{
			bgTexture.mainTexture = loader.LoadObject(bgTextureAssetName, "bg.png") as Texture2D;
		}
		//背景の背景スパイン
		if (spine != null && !spine.created)
		{
			spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect(bgSpineAssetName, "motion"), loader), "UIback");
		}
		var content = scrollView.GetComponent<UIScrollContent>();
		content.onInitializeItem = OnInitializeItem;

		//スクロール範囲変更
		content.minIndex = 0;
		// For example, 12 products give scroll indices 0 to 11.
		content.maxIndex = (chargeData.lineup.Count - 1);

		
		// Only min(count, numCacheItem) rows are built; for example, 25 products with 10 cached
		// gives rows for indices 0 to 9, and later indices reach OnInitializeItem through the
		// onInitializeItem hook set above.
		for (int num = System.Math.Min(chargeData.lineup.Count, numCacheItem), i = 0; i < num; ++i)
		{
			GameObject item = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
			this.OnInitializeItem(item, 0, i);
		}

		clientReady = true;
		FinishInitialize();
	}

	public void FinishPurchaseItemInit()
	{
		purchaseReady = true;
		FinishInitialize();
	}

	private void FinishInitialize()
	{
		//表示物がそろったら
		if (clientReady && purchaseReady)
		{
			main.gameObject.SetActive(true);

			//リストアイテムの最初の一覧
			var content = scrollView.GetComponent<UIScrollContent>();
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			foreach (var item in chargeData.lineup)
			{
				// Products are bound here, after purchase setup has finished.
				item.SetProduct();
			}
			SceneManager.instance.HideLoading();
		}
	}

	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		// realIdx indexes lineup directly; wrapIdx is not used.
		ShopData.LineupItem data = chargeData.lineup[realIdx];
		ShopLineupItem item = obj.GetComponent<ShopLineupItem>();
		item.Init(loaders, null, data);

		item.onClick = OnClickItem;
	}


	/// <summary>
	/// The last clicked item; RequestCheck, OnReceiveCheck and the purchase callback all read it.
	/// </summary>
	ShopData.StoneLineupItem clickItem = null;
	#region Callback
	public void OnClickItem(ShopLineupItem item)
	{
		clickItem = item._data as ShopData.StoneLineupItem;
		// The chosen age is stored in chargeData, so later clicks skip the popup.
		if (chargeData.ageConfig == ShopData.AGECONFIG.NONE)
		{
			ageConfigPopup.Show((ShopData.AGECONFIG age)=>{
				chargeData.ageConfig = age;
				RequestCheck();
			});
		}
		else
		{
			RequestCheck();
		}
	}

	public void RequestCheck()
	{
		// A zero price shows a confirm error locally and sends no check request.
		if (clickItem.tradePrice == 0)
		{
			var service = new ProtocolService.DefaultService();
			service.resultCode = ProtocolResultCode.None;
			service.errorCode = ErrorCode.SHOP_COST_MONEY_ZERO.ToText();
			SceneManager.instance.AddScene(SceneId.Confirm, service);
			return;
		}

		var request = new ProtocolService.DefaultService();
		request.url = "shop/stone/check/";

		request.request.param.Add("age", (int)chargeData.ageConfig);
		request.request.param.Add("shop_id", clickItem.shopId);

		request.onRecieveResponse += OnReceiveCheck;

		SceneManager.instance.ShowLoading(false, Loading.TYPE.CONNECT, 0f);
		ProtocolManager.Request(request);
	}

	public void OnReceiveCheck(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.HideLoading();
		IDictionary<string, object> param = service.responseObject.param;
		object obj = null;

		// A response without a status is treated as 0.
		int status = 0;
		if (param.TryGetValue("status", out obj))
		{
			status = int.Parse(obj.ToString());
		}

		if (status == (int)ShopData.CHECK_STATUS.OK)
		{
			if (clickItem.product != null)
			{
				SoundManager.instance.FadeOutBGM(0f, 0.5f);
				maskDuringPurchasing.SetActive(true);
				// BGM is faded out and input is masked during the store flow; the callback
				// restores both whatever the result.
				IapManager.instance.InitiatePurchase(clickItem.product, delegate(bool isCancel, int result_status) {

					SoundManager.instance.FadeInBGM(0f, 1f);
					maskDuringPurchasing.SetActive(false);
					if (isCancel)
					{
						resultPopup.Show(Localization.Get("SHOP_CANCELED_BUY"));
					}
					else if (result_status == (int)IapManager.PurchaseResult.OK)
					{
						resultPopup.Show(clickItem.name + Localization.Get("SHOP_BOUGHT"));
						var items = scrollView.GetComponentsInChildren<ShopLineupItem>();
						foreach (var item in items)
						{
							// Only the first row whose data equals the clicked item is updated.
							if (item._data.Equals(clickItem))
							{
								item.plusBuyedCount();
								break;
							}
						}
					}
					else
					{
						// Result codes 1 to 4 map to shop errors; any other failing code keeps the
						// generic server error.
						ErrorCode error = ErrorCode.SERVER_DEFAULT_ERROR;
						switch (result_status)
						{
							case 1://パラメーター不正
								error = ErrorCode.SHOP_INVALID_PARAM;
								break;
							case 2:
								error = ErrorCode.SHOP_INVALID_RECEIPT;
								break;
							case 3:
								error = ErrorCode.SHOP_PURCHASED;
								break;
							case 4:
								error = ErrorCode.SHOP_ILLEGAL_DATA;
								break;
						}
						var service2 = new ProtocolService.DefaultService();
						service2.resultCode = ProtocolResultCode.None;
						service2.errorCode = error.ToText();
						SceneManager.instance.AddScene(SceneId.Confirm, service2);
					}
				});
			}
			else
			{
				Alert.cautionDesc = "IAP item is null";
				SceneManager.instance.AddScene(SceneId.Alert, null);
			}
		}
		else
		{
			// Statuses other than the listed limits keep an empty message.
			string message = string.Empty;
			switch (status)
			{ 
				case (int)ShopData.CHECK_STATUS.MONEY_LIMIT:
					message = Localization.Get("SHOP_MONEY_LIMIT");
					break;
				case (int)ShopData.CHECK_STATUS.COUNT_LIMIT:
					message = Localization.Get("SHOP_COUNT_LIMIT");
					break;
				case (int)ShopData.CHECK_STATUS.TIME_LIMIT:
					message = Localization.Get("SHOP_TIME_LIMIT");
					break;
				case (int)ShopData.CHECK_STATUS.MAINTENAUNCE:
					if (param.TryGetValue("mainte", out obj))
					{
						maintePopup.Show(obj as IDictionary<string, object>);
					}
					else
					{
						var service2 = new ProtocolService.DefaultService();
						service2.resultCode = ProtocolResultCode.None;
						service2.errorCode = ErrorCode.SHOP_NODATA_MAINTENAUNCE.ToText();
						SceneManager.instance.AddScene(SceneId.Confirm, service2);
					}
					// Maintenance shows its own popup or confirm scene, so it returns before
					// resultPopup is shown.
					return;
			}
			resultPopup.Show(message);
		}
	}

	public void OnClickHistory()
	{
		// History opens filtered to the COIN shop type.
		SceneManager.instance.AddScene(SceneId.ShopHistory, new ShopData.HistoryBootParam(ShopData.SHOPTYPE.COIN));
	}
	public void OnClickReturn()
	{
		SceneManager.instance.ChangeScene(SceneId.Shop, null);
	}
	public void OnClickClose()
	{
		SceneManager.instance.RemoveScene(GetComponent<SceneRoot>().sceneId);
		// ダイヤモンド交換所以外からもこの画面に繋がってきているかもしれないので
		//　ここ必ず戻る処理はいれないでね！
		if (this.onReloadStone != null)
		{
			this.onReloadStone();
		}
	}
	#endregion
}
