/*
 * Runs a confirm-then-buy popup for blank items. Show resets the purchase fields, parses item,
 * price and num from the given dictionary, then clears the asset loader and starts a load.
 * OnLoadAsset opens the confirm panel and fills in the message and the coin balance before and
 * after. OnPressYes sends "card/buyblank/" with type and num, and OnReceiveBuyResponse shows the
 * result panel on status 0 or hides the popup otherwise. OnResultClose reports "ok" through the
 * callback, while OnClosePopup hides the popup without calling it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterDetailBuyBlank : MonoBehaviour {

	/// <summary>
	/// OnResultClose calls this with "ok", the item type and the owned count taken from the buy
	/// response.
	/// </summary>
	public delegate void OnPopupClosed(string obj, int type, int num);
	public OnPopupClosed onPopupClosed;

	[SerializeField] AssetBundleLoader loader;
	[SerializeField] GameObject confirmPanel;
	[SerializeField] GameObject resultPanel;
	[SerializeField] UILabel beforeCoin;
	[SerializeField] UILabel afterCoin;
	[SerializeField] MultiTypeIcon itemIcon;
	[SerializeField] UILabel confirmLabel;
	[SerializeField] UILabel resultLabel;
	[SerializeField] Commons.LongTap execButton;
	[SerializeField] Commons.LongTap closeButton;
	/// <summary>
	/// Created on the first Show around the serialized loader, then reused by every later Show.
	/// </summary>
	private BonusData.Loaders loaders;
	private BonusData.Item buyItem;
	private int itemType;
	private int itemNum;
	private int itemPrice;

	/// <summary>
	/// ポップアップの表示
	/// </summary>
	public void Show(IDictionary<string, object> data, int type, OnPopupClosed callback)
	{
		this.onPopupClosed = callback;

		this.itemType = type;
		// Reset on each Show so a missing "num" or "price" key falls back to 0 instead of an
		// earlier popup's value.
		this.itemNum = 0;
		this.itemPrice = 0;

		if (this.loaders == null)
		{
			this.loaders = new BonusData.Loaders(this.loader);
		}
		this.loader.Clear();

		object tmp;
		if (data.TryGetValue("item", out tmp))
		{
			// When "item" is absent, buyItem keeps whatever an earlier Show set, and OnLoadAsset
			// still reads its mid.
			this.buyItem = new BonusData.Item(this.loaders, tmp as IDictionary<string, object>);
		}
		if (data.TryGetValue("price", out tmp))
		{
			this.itemPrice = int.Parse(tmp.ToString());
		}
		if (data.TryGetValue("num", out tmp))
		{
			this.itemNum = int.Parse(tmp.ToString());
		}

		this.loader.Load();
	}

	public void OnLoadAsset()
	{
		this.gameObject.SetActive(true);
		this.confirmPanel.SetActive(true);
		this.resultPanel.SetActive(false);
		this.closeButton.gameObject.SetActive(true);

		this.itemIcon.Init (this.loaders, this.buyItem, false);
		MasterData.Item itemData = MonoSingleton<DataManager>.instance.getItemData(this.buyItem.mid);

		// A num of 0 or 1 picks the singular format; for example, num 3 picks the _ANY format,
		// with name, newline, coin label, price and num as arguments.
		this.confirmLabel.text = Localization.Format ((this.itemNum <= 1) ? "CHR_DETAIL_BUY_CONFIRM_FORMAT" : "CHR_DETAIL_BUY_CONFIRM_FORMAT_ANY", itemData.name, System.Environment.NewLine, Localization.Get("CMN_COIN"), this.itemPrice, this.itemNum);

		int coin = MonoSingleton<DataManager>.instance.playerData.coin;
		this.beforeCoin.text = coin.ToString();
		// For example, 500 coins and a price of 300 shows 200, while a price of 600 shows -100 and
		// disables the button below.
		this.afterCoin.text = (coin - this.itemPrice).ToString();

		// コインが足りない場合は決定を押せない
		this.execButton.isEnabled = ((coin - this.itemPrice) >= 0);
	}

	public void OnPressYes()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "card/buyblank/";
		service.requestObject.param.Add("type", this.itemType);
		service.requestObject.param.Add("num", this.itemNum);
		
		service.onRecieveResponse += OnReceiveBuyResponse;
		service.isLoading = false;
		
		// The loading overlay stays up until the response handler hides it as its first step.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		ProtocolManager.Request(service);
	}
	
	private void OnReceiveBuyResponse(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		object tmp;
		// Starts at 1, so a response with no "status" key is treated as a failure and the popup is
		// hidden.
		int status = 1;
		if (service.responseObject.param.TryGetValue("status", out tmp))
		{
			status = int.Parse(tmp.ToString());
		}
		if (status == 0)
		{
			// addNum keeps the amount just bought for the message, while itemNum is replaced by
			// the owned count and stays 0 if "owned" is missing or the type is neither 1 nor 2.
			int addNum = this.itemNum;
			this.itemNum = 0;
			if (service.responseObject.param.TryGetValue("owned", out tmp))
			{
				if (this.itemType == 1)
				{
					this.itemNum = int.Parse(tmp.ToString());
				}
				else if (this.itemType == 2)
				{
					this.itemNum = int.Parse(tmp.ToString());
				}
			}

			this.confirmPanel.SetActive(false);
			this.resultPanel.SetActive(true);
			this.closeButton.gameObject.SetActive(false);

		// Type 1 uses the skill item label and any other type the ability label; addNum 1 or less
		// picks the singular format.
		this.resultLabel.text = Localization.Format ((addNum <= 1) ? "BOOK_CREATE_BUY_FORMAT" : "BOOK_CREATE_BUY_FORMAT_ANY", (this.itemType != 1) ? Localization.Get("CMN_ABILITY_BOOKLIZE_ITEM") : Localization.Get("CMN_SKILL_BOOKLIZE_ITEM"), addNum);
		}
		else
		{
			// On failure the popup just hides, and onPopupClosed is not called.
			this.gameObject.SetActive(false);
		}
	}

	public void OnResultClose()
	{
		this.gameObject.SetActive(false);

		if (this.onPopupClosed != null)
		{
			this.onPopupClosed.Invoke("ok", this.itemType, this.itemNum);
		}
	}

	/// <summary>
	/// ポップアップのキャンセル
	/// </summary>
	public void OnClosePopup()
	{
		// Unlike OnResultClose, this does not call onPopupClosed.
		this.gameObject.SetActive(false);
	}
}
