/*
 * Runs a shop screen. On scene start it requests "shop/darkness/" and ReceiveShop parses the
 * response into shared fields: lineup, currency, decoration id, background and voices. ReceiveShop
 * also queues asset bundles on the shared loader, and the loader's onLoad handler then applies the
 * loaded assets, fills the scroll view and shows the main panel. Tapping an item opens a single or
 * set confirm popup. Confirming sends "shop/trade/", feeds the reply through the same ReceiveShop
 * path, reloads, refreshes the visible rows and shows the result popup. At most one popup is
 * visible over popupBase, tracked in currentPopup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commons;
using ShopData;
using UnityEngine;

public class ShopDarkness : MonoBehaviour
{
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
	private UILabel shopTitleLabel;

	[SerializeField]
	private ShopCurrency currency;

	[SerializeField]
	private UILabel endTimeLabel;

	[SerializeField]
	private UITexture masterIconTexture;

	[SerializeField]
	private LongTap masterIconButton;

	[SerializeField]
	private UILabel masterTextLabel;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private GameObject itemPrefab;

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
	private GameObject welcomeBonusMask;

	[SerializeField]
	private UISprite headerSprite;

	[SerializeField]
	private UISprite windowSprite;

	[SerializeField]
	private UISprite timePanelSprite;

	[SerializeField]
	private UISprite fukidashiSprite;

	/// <summary>
	/// Wraps the shared loader and is passed into every LineupItem, so parsing can queue icon
	/// bundles on the same loader before Load runs.
	/// </summary>
	private BonusData.Loaders loaders;

	/// <summary>
	/// Persists across responses: ReceiveShop replaces entries with a matching shopId and appends
	/// the rest, so entries absent from a later response stay listed.
	/// </summary>
	private List<ShopData.LineupItem> lineupData = new List<ShopData.LineupItem>();

	/// <summary>
	/// The popup now shown, or null; ShowPopup hides it before showing another.
	/// </summary>
	private GameObject currentPopup;

	private IDictionary<string, object> welcomeBonusData;

	private SHOPTYPE currentType;

	/// <summary>
	/// Value shown in the currency widget; for purchase shop types ReceiveShop overwrites it with
	/// the player's coin count.
	/// </summary>
	private int currencyNum;

	/// <summary>
	/// Depends on decorationId, so it is only meaningful after ReceiveShop has read
	/// "decoration_type"; for example, id 3 gives "event/shop/3".
	/// </summary>
	private string uiAtlasAssetName
	{
		get
		{
			return string.Format("event/shop/{0}", decorationId);
		}
	}

	private string bgSpineAssetName = "common_bg/spine/common";

	private string bgTextureAssetName;

	private int decorationId;

	/// <summary>
	/// An empty id means no entry voice is queued, loaded or played; the same holds for the exit
	/// voice below.
	/// </summary>
	private string voiceShopInID = string.Empty;

	private string voiceShopOutID = string.Empty;

	private string[] voiceShopTapIDs;

	private AudioClip voiceShopIn;

	private AudioClip voiceShopOut;

	private Dictionary<string, AudioClip> voicesShopTapDict = new Dictionary<string, AudioClip>();

	/// <summary>
	/// Keeps the main panel and welcome-bonus mask hidden until the first shop response and its
	/// bundles have loaded.
	/// </summary>
	private void Awake()
	{
		bgTextureAssetName = AssetBundleNameUtility.GetBackGroundTexture(14, 0);
		main.gameObject.SetActive(false);
		loaders = new BonusData.Loaders(loader);
		masterIconButton.isEnableToPlaySE = false;
		welcomeBonusMask.SetActive(false);
	}

	private void OnStartScene(object param)
	{
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "shop/darkness/";
		// The order matters: the loader is cleared, ReceiveShop queues this response's bundles,
		// the onLoad handler is installed, and only then does Load start.
		defaultService.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response)
		{
			loader.Clear();
			ReceiveShop(response, loader);
			EventDelegate.Set(loader.onLoad, delegate
			{
				// The handler clears itself so a later Load, such as the one after a trade, does
				// not rerun this setup.
				loader.onLoad.Clear();
				bgTexture.mainTexture = loader.LoadObject(bgTextureAssetName, "bg.png") as Texture2D;
				// The background spine is built only once per instance, even if this handler runs
				// again.
				if (!spine.created)
				{
					spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect(bgSpineAssetName, "motion"), loader), "UIback");
				}
				if (!string.IsNullOrEmpty(voiceShopInID))
				{
					voiceShopIn = loader.LoadObject(string.Format("se/{0}", voiceShopInID), voiceShopInID) as AudioClip;
				}
				if (!string.IsNullOrEmpty(voiceShopOutID))
				{
					voiceShopOut = loader.LoadObject(string.Format("se/{0}", voiceShopOutID), voiceShopOutID) as AudioClip;
				}
				if (voiceShopTapIDs != null && voiceShopTapIDs.Length > 0)
				{
					// Tap voice ids must be distinct, because ToDictionary throws on a duplicate
					// key; a clip that fails to load is stored as null and skipped when tapped.
					voicesShopTapDict = voiceShopTapIDs.ToDictionary((string key) => key, (string value) => loader.LoadObject(string.Format("se/{0}", value), value) as AudioClip);
				}
				GameObject gameObject = loader.LoadObject(uiAtlasAssetName, "atlas.prefab") as GameObject;
				// Without a decoration atlas, the four sprites keep whatever atlas and sprite
				// names they already had.
				if (gameObject != null)
				{
					UIAtlas atlas = gameObject.GetComponent<UIAtlas>();
					headerSprite.atlas = (windowSprite.atlas = (timePanelSprite.atlas = (fukidashiSprite.atlas = atlas)));
					headerSprite.spriteName = "header";
					windowSprite.spriteName = "window";
					timePanelSprite.spriteName = "plate";
					fukidashiSprite.spriteName = "fukidashi";
				}
				popupBase.SetActive(false);
				confirmPopup.gameObject.SetActive(false);
				resultPopup.gameObject.SetActive(false);
				main.gameObject.SetActive(true);
				OnLoadCache();
				// Builds the rows from lineupData; each row is filled through OnInitializeItem.
				ScrollViewUtility.SetScrollView(scrollView, itemPrefab, lineupData, OnInitializeItem);
				if (welcomeBonusData != null)
				{
					welcomeBonusMask.SetActive(true);
					List<IDictionary<string, object>> list = new List<IDictionary<string, object>>();
					list.Add(welcomeBonusData);
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.DarknessLoginBonus, new LoginBonus.BootParam
					{
						loginBonusDatas = list,
						unreadAnnounceNoticeNumPrefab = null
					});
				}
				MonoSingleton<SceneManager>.instance.HideLoading();
				if ((bool)voiceShopIn)
				{
					MonoSingleton<SoundManager>.instance.PlayVoice(voiceShopIn);
				}
				// The master icon is tappable only when at least one tap voice id was given.
				masterIconButton.isEnabled = voicesShopTapDict.Count > 0;
			});
			loader.Load();
		};
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading();
	}

	/// <summary>
	/// Every key is optional, and an absent key leaves the previous value in place, so a trade
	/// reply can update only some fields. Numeric fields are parsed from text and throw on
	/// non-numeric values.
	/// </summary>
	private void ReceiveShop(ProtocolService.ProtocolServiceBase response, AssetBundleLoader loader)
	{
		IDictionary<string, object> param = response.responseObject.param;
		object value;
		if (param.TryGetValue("shoptype", out value))
		{
			// Parsed before "shopdata" because each LineupItem is built with currentType.
			currentType = (SHOPTYPE)int.Parse(value.ToString());
		}
		if (param.TryGetValue("shopdata", out value))
		{
			IEnumerable<ShopData.LineupItem> enumerable = (value as object[]).Select((p) => new ShopData.LineupItem(loaders, p as IDictionary<string, object>, currentType));
			// Enumerating the lazy Select here builds each item; for example, an incoming shopId
			// "7" overwrites the existing entry "7" in place, while "9" is appended.
			foreach (ShopData.LineupItem item in enumerable)
			{
				bool flag = false;
				for (int num = 0; num < lineupData.Count; num++)
				{
					if (lineupData[num].shopId == item.shopId)
					{
						lineupData[num] = item;
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					lineupData.Add(item);
				}
			}
		}
		if (param.TryGetValue("currency", out value))
		{
			currencyNum = int.Parse(value.ToString());
		}
		if (param.TryGetValue("icon_url_format", out value))
		{
			// Applies to every listed item, including kept ones, but ResetIconUrl only fills items
			// whose price icon URL is still empty.
			lineupData.ForEach(delegate(ShopData.LineupItem s)
			{
				s.ResetIconUrl(value.ToString());
			});
		}
		if (param.TryGetValue("shop_endtime", out value))
		{
			endTimeLabel.text = value.ToString();
		}
		if (param.TryGetValue("master_icon", out value))
		{
			imageLoader.LoadTexture(masterIconTexture, value.ToString());
		}
		if (param.TryGetValue("master_icon_pos", out value))
		{
			// For example, "(120,-40)" splits into "120" and "-40", which places the icon at (320,
			// -40).
			string[] array = value.ToString().Split(new char[] { ',', '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
			Vector2 vector = new Vector2(float.Parse(array[0]) + 200f, float.Parse(array[1]));
			masterIconTexture.transform.localPosition = vector;
		}
		if (param.TryGetValue("master_text", out value))
		{
			masterTextLabel.text = value.ToString();
		}
		if (param.TryGetValue("decoration_type", out value))
		{
			decorationId = int.Parse(value.ToString());
		}
		if (param.TryGetValue("shop_title_text", out value))
		{
			shopTitleLabel.text = value.ToString();
		}
		// Must run after "decoration_type" is parsed, since the asset name is built from
		// decorationId.
		loader.Add(uiAtlasAssetName);
		if (param.TryGetValue("welcome_bonus", out value))
		{
			welcomeBonusData = value as IDictionary<string, object>;
		}
		if (param.TryGetValue("bgid", out value))
		{
			bgTextureAssetName = string.Format("common_bg/common_bg_{0}", value.ToString());
		}
		if (param.TryGetValue("spine", out value))
		{
			bgSpineAssetName = value.ToString();
		}
		// Queued after the optional "bgid" and "spine" overrides, so the overridden names are the
		// ones loaded.
		loader.Add(bgTextureAssetName);
		loader.Add(bgSpineAssetName);
		if (param.TryGetValue("in_voice", out value))
		{
			voiceShopInID = value.ToString();
			loader.Add(string.Format("se/{0}", voiceShopInID));
		}
		if (param.TryGetValue("out_voice", out value))
		{
			voiceShopOutID = value.ToString();
			loader.Add(string.Format("se/{0}", voiceShopOutID));
		}
		if (param.TryGetValue("tap_voices", out value))
		{
			voiceShopTapIDs = (value as object[]).Select((p) => p as string).ToArray();
			string[] array2 = voiceShopTapIDs;
			foreach (string key in array2)
			{
				loader.Add(string.Format("se/{0}", key));
			}
		}
		// Purchase shop types show the player's coins, replacing any "currency" value read above.
		if (ShopData.Utility.isPurchaseType(currentType))
		{
			currencyNum = MonoSingleton<DataManager>.instance.playerData.coin;
		}
	}

	private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		ShopLineupItem component = obj.GetComponent<ShopLineupItem>();
		// realIdx indexes lineupData directly, and the reused row is re-initialised each time.
		component.Init(loaders, imageLoader, lineupData[realIdx], currentType);
		component.onClick = OnClickItem;
	}

	private void ShowPopup(GameObject popup)
	{
		if (currentPopup != null)
		{
			currentPopup.SetActive(false);
		}
		popupBase.SetActive(true);
		popup.SetActive(true);
		currentPopup = popup;
		// Only confirm popups carry this component; other popups skip the message adjustment.
		ShopConfirmPopup component = popup.GetComponent<ShopConfirmPopup>();
		if (component != null)
		{
			component.adjustMessagePos();
		}
	}

	private void HidePopup()
	{
		popupBase.SetActive(false);
		if (currentPopup != null)
		{
			currentPopup.SetActive(false);
			currentPopup = null;
		}
	}

	private void OnLoadCache()
	{
		// Purchase types hide the currency widget, because their price is the player's coins.
		if (ShopData.Utility.isPurchaseType(currentType))
		{
			currency.gameObject.SetActive(false);
			return;
		}
		currency.gameObject.SetActive(true);
		if (!(currency == null))
		{
			if ((bool)imageLoader)
			{
				// Takes the icon from the first lineup item, so lineupData must not be empty here.
				currency.SetIcon(imageLoader, lineupData[0].priceIconUrl);
			}
			currency.num = currencyNum;
		}
	}

	public void OnClickItem(ShopLineupItem item)
	{
		// A setflg of 0 uses the single confirm popup; any other value uses the set popup. Both
		// prepare the result popup with the product before showing.
		if (item._data.setflg == 0)
		{
			confirmPopup.onClickYes = OnBuy;
			confirmPopup.onClickNo = HidePopup;
			confirmPopup.onClickCancel = HidePopup;
			confirmPopup.IconInitPopup(loaders, imageLoader, currentType, item._data, MonoSingleton<DataManager>.instance.playerData.coin);
			resultPopup.SetProduct(loaders, currentType, item._data);
			ShowPopup(confirmPopup.gameObject);
		}
		else
		{
			confirmSetPopup.onClickYes = OnBuy;
			confirmSetPopup.onClickNo = HidePopup;
			confirmSetPopup.onClickCancel = HidePopup;
			confirmSetPopup.IconInitPopup(loaders, imageLoader, currentType, item._data, MonoSingleton<DataManager>.instance.playerData.coin);
			resultPopup.SetProduct(loaders, currentType, item._data);
			ShowPopup(confirmSetPopup.gameObject);
		}
	}

	private void OnBuy(ShopData.LineupItem lineupItem)
	{
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "shop/trade/";
		defaultService.request.param.Add("shop_type", (int)currentType);
		defaultService.request.param.Add("shop_id", lineupItem.shopId);
		defaultService.request.param.Add("trade_price", lineupItem.tradePrice);
		// trade_num is sent, as text, only when the item carries a nonzero count.
		if (lineupItem.itemCount != 0)
		{
			defaultService.request.param.Add("trade_num", lineupItem.itemCount.ToString());
		}
		defaultService.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response)
		{
			// The reply runs through ReceiveShop, which merges lineup changes and queues bundles
			// again; the refresh waits for Load to finish.
			ReceiveShop(response, loader);
			resultPopup.SetResult(response);
			EventDelegate.Set(loader.onLoad, delegate
			{
				loader.onLoad.Clear();
				resultPopup.onClose = HidePopup;
				ShowPopup(resultPopup.gameObject);
				OnLoadCache();
				// Includes inactive rows; each row is re-initialised from the merged lineup entry
				// with the same shopId, and rows with no match keep their old data.
				ShopLineupItem[] componentsInChildren = scrollView.GetComponentsInChildren<ShopLineupItem>(true);
				for (int index = 0; index < componentsInChildren.Length; index++)
				{
					ShopLineupItem itemInstance = componentsInChildren[index];
					ShopData.LineupItem lineupItem2 = lineupData.FirstOrDefault((ShopData.LineupItem i) => i.shopId == itemInstance._data.shopId);
					if (lineupItem2 != null)
					{
						itemInstance.Init(loaders, imageLoader, lineupItem2, currentType);
					}
				}
				MonoSingleton<SceneManager>.instance.HideLoading();
			});
			loader.Load();
		};
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading();
	}

	public void OnClickHistory()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.ShopHistory, new HistoryBootParam(currentType));
	}

	public void OnClickReturn()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
	}

	public void OnClickMasterIcon()
	{
		if (voiceShopTapIDs == null)
		{
			return;
		}
		// Range with integer bounds excludes the maximum, so any index from 0 to Length-1 can be
		// picked.
		string key = voiceShopTapIDs[UnityEngine.Random.Range(0, voiceShopTapIDs.Length)];
		if (voicesShopTapDict.ContainsKey(key))
		{
			AudioClip audioClip = voicesShopTapDict[key];
			if ((bool)audioClip)
			{
				MonoSingleton<SoundManager>.instance.PlayVoice(audioClip);
			}
		}
	}

	private void OnDestroy()
	{
		// Plays the exit voice as the screen is destroyed, if one loaded.
		if ((bool)voiceShopOut)
		{
			MonoSingleton<SoundManager>.instance.PlayVoice(voiceShopOut);
		}
	}

	public void OnCloseAddedScene(object param)
	{
		welcomeBonusMask.SetActive(false);
		MonoSingleton<SceneManager>.instance.HideLoading();
	}
}
