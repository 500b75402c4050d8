/*
 * Runs the mystery bag shop screen. OnStartScene requests the bag's data, and CreateData parses
 * the reply into prices, names and the box list. Reload queues the bag bundle and every item icon,
 * and OnLoadAsset builds the header and one MysteryBagContainer per box. It enables purchase if
 * any box can still be bought. A purchase goes confirm popup, request, result popup, then Reload
 * with the data the purchase reply carried. isAdd records whether the screen opened over another
 * scene; that decides the background, header, footer and how it closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Definition;

/// <summary>ミステリーバッグ</summary>
public class MysteryBag : MonoBehaviour
{
	/// <summary>取得アイテム</summary> 
	public class BagItem : BonusData.Item
	{
		/// <summary>初期化</summary>
		public BagItem() { }
		/// <summary>初期化</summary>
		public BagItem(BonusData.Loaders loaders, IDictionary<string, object> data) : base(loaders, data) { }
	}

	/// <summary>バッグ排出一覧情報</summary>
	public class BagInfo
	{
		/// <summary>アイテムマスタID</summary> 
		public long mid;
		/// <summary>注意書き</summary> 
		public string info;

		/// <summary>排出数(なし:0)</summary> 
		public int num;
		/// <summary>購入制限数(制限なし:0)</summary> 
		public int max;

		/// <summary>ボックス名</summary> 
		public string title = string.Empty;
		/// <summary>アイテム</summary> 
		public List<BagItem> items = new List<BagItem>();

		/// <summary>初期化</summary>
		public BagInfo(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			// A null dictionary gives an empty box: mid 0, an empty title, no items and no limit.
			if(data == null)
			{
				return;
			}

			object val;

			if(data.TryGetValue("itemid", out val))
			{
				// Numbers are parsed from the value's string form, so a value that isn't numeric
				// throws.
				mid = long.Parse(val.ToString());
			}
			if(data.TryGetValue("name", out val))
			{
				title = val.ToString();
			}
			if(data.TryGetValue("info", out val))
			{
				info = val.ToString();
			}
			if(data.TryGetValue("count", out val))
			{
				num = int.Parse(val.ToString());
			}
			if(data.TryGetValue("limit", out val))
			{
				max = int.Parse(val.ToString());
			}
			if(data.TryGetValue("bonus_list", out val))
			{
				// The bonus_list value must be an object array; each entry becomes one BagItem.
				foreach(var bonus in val as object[])
				{
					items.Add(new BagItem(loaders, bonus as IDictionary<string, object>));
				}
			}
		}
	}

	/// <summary>ローダー</summary> 
	[SerializeField] private AssetBundleLoader loader;

	/// <summary>メイン</summary> 
	[SerializeField] private GameObject main;
	/// <summary>背景</summary> 
	[SerializeField] private UITexture bgTexture;
	/// <summary>スクロールビュー</summary> 
	[SerializeField] private UIScrollView scrollView;
	/// <summary>テーブル</summary> 
	[SerializeField] private UITable table;
	/// <summary>スライダー</summary> 
	[SerializeField] private UISlider slider;
	/// <summary>コンテナ</summary> 
	[SerializeField] private GameObject containerPrefab;
	/// <summary>購入ボタン</summary> 
	[SerializeField] private Commons.LongTap purchaseButton;

	/// <summary>ロゴ</summary> 
	[SerializeField] private UITexture topTexture;
	/// <summary>案内</summary> 
	[SerializeField] private UILabel topLabel;
	/// <summary>アイコン</summary> 
	[SerializeField] private UITexture bagIcon;

	/// <summary>確認ポップアップ</summary> 
	[SerializeField] private UIPopup confirmPopup;
	/// <summary>結果ポップアップ</summary> 
	[SerializeField] private UIPopup resultPopup;
	/// <summary>価格ラベル</summary> 
	[SerializeField] private UILabel priceLabel;

	/// <summary>確認ラベル</summary> 
	[SerializeField] private UILabel confirmLabel;
	/// <summary>購入前コイン</summary> 
	[SerializeField] private UILabel confirmBeforeCoin;
	/// <summary>購入後コイン</summary> 
	[SerializeField] private UILabel confirmAfterCoin;
	/// <summary>購入ボタン</summary> 
	[SerializeField] private Commons.LongTap confirmPurchaseButton;

	/// <summary>結果ラベル</summary> 
	[SerializeField] private UILabel resultLabel;
	/// <summary>結果注意ラベル</summary> 
	[SerializeField] private UILabel resultNoticeLabel;
	/// <summary>結果アイテムアイコン</summary> 
	[SerializeField] private ItemIcon resultItemIcon;

	/// <summary>アセットローダー</summary> 
	private BonusData.Loaders loaders;

	/// <summary>バックボックス名</summary> 
	private string bagName = "???";
	/// <summary>取得アイテム</summary> 
	private string resultName = "???";
	/// <summary>案内</summary> 
	private string topMessage = "???";

	/// <summary>バッグID</summary> 
	private string bagID;
	/// <summary>バッグケース</summary> 
	private List<BagInfo> bags = new List<BagInfo>();
	/// <summary>バッグ価格</summary> 
	private int bagPrice;
	/// <summary>変動購入価格</summary> 
	private int realPrice;
	/// <summary>取得アイテム</summary> 
	private long resultMid;

	/// <summary>コンテナ</summary> 
	private List<GameObject> childs = new List<GameObject>();

	/// <summary>コイン</summary> 
	private int userCoin { get { return MonoSingleton<DataManager>.instance.playerData == null ? 0 : MonoSingleton<DataManager>.instance.playerData.coin; } }

	/// <summary>追加かどうか</summary> 
	private bool isAdd;

	/// <summary>起動時処理</summary> 
	private void Awake()
	{
		main.gameObject.SetActive(false);
		loaders = new BonusData.Loaders(loader);
	}

	/// <summary>開始処理</summary> 
	public void OnStartScene(object param)
	{
		// More than one scene means this screen was opened over another. It then keeps that
		// scene's header, footer and background and closes by removing itself.
		isAdd = MonoSingleton<SceneManager>.instance.sceneCount > 1;
		// A missing or empty parameter falls back to a fixed bag ID.
		bagID = param as string;
		if(string.IsNullOrEmpty(bagID))
		{
			bagID = "100001";
		}

		if(!string.IsNullOrEmpty(bagID))
		{
			var service = new ProtocolService.DefaultService();
			service.url = "shop/luckybox/";
			service.onRecieveResponse += OnReceiveResponse;
			// The bag ID is sent as lid; the reply goes to OnReceiveResponse, which parses it and
			// calls Reload.
			service.request.param.Add("lid", bagID);
			service.isLoading = false;
			// This overlay stays up through parsing and asset loading and is closed in
			// OnLoadAsset.
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
			ProtocolManager.Request(service);
		}
		else
		{
			main.gameObject.SetActive(true);
			// ダミー処理
			scrollView.gameObject.SetActive(false);
			slider.gameObject.SetActive(false);
		}
	}

	/// <summary>リストデータ生成</summary>
	private void CreateData(ProtocolService.ProtocolServiceBase service)
	{
		var param = service.responseObject.param;
		object val;
		if(param.TryGetValue("name", out val))
		{
			bagName = val.ToString();
		}
		if(param.TryGetValue("cost_num", out val))
		{
			bagPrice = int.Parse(val.ToString());
		}
		if(param.TryGetValue("diff_price", out val))
		{
			realPrice = int.Parse(val.ToString());
		}
		if(param.TryGetValue("get_box_name", out val))
		{
			resultName = val.ToString();
		}
		if(param.TryGetValue("get_box_itemid", out val))
		{
			resultMid = long.Parse(val.ToString());
		}
		if(param.TryGetValue("top_text", out val))
		{
			topMessage = val.ToString();
		}

		// Clearing first makes a purchase reply replace the boxes rather than add to them; scalar
		// fields keep their earlier values when a key is missing.
		bags.Clear();
		if(param.TryGetValue("box_list", out val))
		{
			foreach(var box in val as object[])
			{
				bags.Add(new BagInfo(loaders, box as IDictionary<string, object>));
			}
		}
	}

	/// <summary>データ受信時の処理</summary>
	private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		CreateData(service);
		Reload();
	}

	/// <summary>ロード要求</summary>
	private void Reload()
	{
		// Reload also runs after the result popup, so it opens its own overlay, which OnLoadAsset
		// closes.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
		loader.Clear();

		topLabel.text = topMessage;
		loader.Add("mbag/" + bagID);

		// A resultMid of 0 means there is no result item whose icon needs loading.
		if(resultMid != 0)
		{
			loaders.itemAsset.AddLoadMasterId(BonusData.ITEMCATEGORY.ITEM, 0, (int)resultMid);
		}

		foreach(var bag in bags)
		{
			if(bag.mid != 0)
			{
				loaders.itemAsset.AddLoadMasterId(BonusData.ITEMCATEGORY.ITEM, 0, (int)bag.mid);
			}

			foreach(var item in bag.items)
			{
				// Cards load through the icon loader and equipment through the accessory loader;
				// everything else goes through the item loader with its category and type.
				if(item.category == BonusData.ITEMCATEGORY.CARD)
				{
					loaders.iconAsset.AddLoadMasterId(item.mid);
				}
				else if(item.category == BonusData.ITEMCATEGORY.EQUIPMENT)
				{
					loaders.accsAsset.AddLoadMasterId(item.mid);
				}
				else
				{
					loaders.itemAsset.AddLoadMasterId(item.category, item.type, (int)item.mid);
				}
			}
		}

		if(!isAdd)
		{
			// The background bundle is needed only when the screen stands alone; OnLoadAsset reads
			// bg.png from it under the same condition.
			loader.Add("common_bg/common_bg_14");
		}

		loader.Load(true);
	}

	/// <summary>リソース受取時の処理</summary>
	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
		if(!isAdd)
		{
			MonoSingleton<SceneManager>.instance.ShowHeader(true);
			MonoSingleton<SceneManager>.instance.ShowFooter(true);
			MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButtonFast(Footer.TYPE.SHOP);

			bgTexture.gameObject.SetActive(true);
			bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_14", "bg.png") as Texture2D;
		}
		main.gameObject.SetActive(true);

		// A nonzero diff_price switches to the first-purchase wording; both formats show bagPrice.
		if(realPrice != 0)
		{
			priceLabel.text = Localization.Format("MYPG_BAG_FIRST_COIN_FORMAT", bagPrice);
		}
		else
		{
			priceLabel.text = Localization.Format("MYPG_BAG_COIN_FORMAT", bagPrice);
		}

		topTexture.mainTexture = loader.LoadObject("mbag/" + bagID, "tex.png") as Texture2D;
		// If the bundle has no tex.png the logo is hidden; if it has one, the widget takes the
		// texture's pixel size.
		if(topTexture.mainTexture)
		{
			topTexture.gameObject.SetActive(true);
			topTexture.width = topTexture.mainTexture.width;
			topTexture.height = topTexture.mainTexture.height;
		}
		else
		{
			topTexture.gameObject.SetActive(false);
		}

		bagIcon.mainTexture = loader.LoadObject("mbag/" + bagID, "icon.png") as Texture2D;
		if(bagIcon.mainTexture)
		{
			bagIcon.width = bagIcon.mainTexture.width;
			bagIcon.height = bagIcon.mainTexture.height;
		}

		// Old containers are destroyed at once, so the Reposition below lays out only the new
		// ones.
		foreach(var obj in childs)
		{
			DestroyImmediate(obj.gameObject);
		}
		childs.Clear();

		bool isEnabled = false;
		foreach(var bag in bags)
		{
			var obj = NGUITools.AddChild(table.gameObject, containerPrefab);
			var elem = obj.GetComponent<MysteryBagContainer>();
			elem.Init(loaders, bag);

			childs.Add(elem.gameObject);
			// The button is enabled if any box has no limit or still has count left; boxes (max 5,
			// num 0) and (max 0, num 0) still enable it through the second box.
			if(bag.max == 0 || (bag.max > 0 && bag.num > 0))
			{
				isEnabled = true;
			}
		}

		purchaseButton.isEnabled = isEnabled;
		table.Reposition();
		scrollView.ResetPosition();
	}

	/// <summary>購入確認の処理</summary>
	public void OnPressPurchase()
	{
		confirmLabel.text = Localization.Format("MYPG_BAG_BUY_CONFIRM_FORMAT", bagPrice, bagName);
		confirmBeforeCoin.text = userCoin.ToString("#,0");
		// With 1,200 coins and a price of 300 this shows 1,200 and 900; "#,0" adds thousands
		// separators, and a shortfall shows as a negative number.
		confirmAfterCoin.text = (userCoin - bagPrice).ToString("#,0");
		// The confirm button works only when the coins cover the price.
		confirmPurchaseButton.isEnabled = (userCoin >= bagPrice);
		confirmPopup.Show(OnClosePurchase);
	}

	/// <summary>購入確認閉じる際の処理</summary>
	private void OnClosePurchase(object obj)
	{
		// Only the yes button sends the purchase; any other value just closes the popup.
		string btn = obj.ToString();
		if(btn == "yes")
		{
			RequestPurchase();
		}
	}

	/// <summary>購入リクエスト</summary>
	private void RequestPurchase()
	{
		var service = new ProtocolService.DefaultService();
		service.url = "shop/luckybox/exec/";
		service.onRecieveResponse += OnReceivePurchaseResponse;
		service.request.param.Add("lid", bagID);
		service.isLoading = false;
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
		ProtocolManager.Request(service);
	}

	/// <summary>データ受信時の処理</summary>
	private void OnReceivePurchaseResponse(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);

		// The purchase reply goes through the same parser, updating the result name, result item
		// and box list that Reload uses after the popup.
		CreateData(service);

		resultItemIcon.Init(loaders.itemAsset, BonusData.ITEMCATEGORY.ITEM, 0, (int)resultMid);
		resultLabel.text = Localization.Format("MYPG_BAG_BOUGHT_FORMAT", resultName);

		resultNoticeLabel.gameObject.SetActive(true);
		resultPopup.Show(OnCloseResult);
	}

	/// <summary>結果ポップアップ閉じる際の処理</summary>
	private void OnCloseResult(object obj)
	{
		// Rebuilds the screen from the data parsed from the purchase reply, without sending a new
		// request.
		Reload();
	}

	/// <summary>閉じる時の処理</summary>
	public void OnPressClose()
	{
		// An added screen removes itself and returns to the scene below; a standalone one goes to
		// MyPage.
		if(isAdd)
		{
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.MysteryBag);
		}
		else
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, null);
		}
	}
}
