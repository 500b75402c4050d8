/*
 * Shows the result of a shop purchase or exchange. SetProduct must run first to store the item
 * names, the wording template and the icon. SetResult then reads the server's "status" value and
 * fills in the labels. On a coin shortage it instead hides itself and hands off to the shared
 * go-to-shop popup. Both click handlers run onClose, and after a shop-end result with a
 * description they also switch to the MyPage scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopResultPopup : MonoBehaviour
{
	public enum RESULT_STATUS
	{
		UNKNOWN = 0,
		SUCCESS = 1,
		MISSING_ITEM = 2,
		MISSING_TRADE_ITEM = 3,
		NOT_ENOUGH_COIN = 4,
		NOT_ENOUGH_TRADE_ITEM = 5,
		ITEMTYPE_ERROR = 6,
		SHOPTYPE_ERROR = 7,
		PRICE_NOT_MATCH = 8,
		LIMIT_OVER = 9,
		ENDTIME_OVER = 10,
		ENDTIME_SHOP = 11,
		CONFLICT_TITLE = 12,
		CONFLICT_CHATSTAMP = 13,
		MASTER_DATA_ERROR = 999
	}

	public delegate void OnCloseCallback();

	/// <summary>
	/// Starts as an empty method so the click handlers can call it without a null check.
	/// </summary>
	public OnCloseCallback onClose = NullCallback;

	public ShopCharge.ReloadStone onReloadStone;

	[SerializeField]
	private UILabel title;

	[SerializeField]
	private UILabel msgLabel;

	[SerializeField]
	private UILabel naviLabel;

	[SerializeField]
	private MultiTypeIcon icon;

	private string itemName;

	private string costItemName;

	private ShopData.SHOPTYPE shopType;

	private string template;

	/// <summary>
	/// Set only by ENDTIME_SHOP when "end_desc" is present and never reset here.
	/// </summary>
	private bool ForceClosed;

	private ShopData.LineupItem itemData;

	public void SetProduct(BonusData.Loaders loaders, ShopData.SHOPTYPE shopType, ShopData.LineupItem data)
	{
		itemName = data.name;
		this.shopType = shopType;
		costItemName = data.priceName;
		// Cleared so a purchase product keeps no exchange data from an earlier call; only exchange
		// products keep it, for the count wording in SetResult.
		itemData = null;
		if (ShopData.Utility.isPurchaseType(shopType))
		{
			template = Localization.Get("SHOP_BUY");
			if (shopType == ShopData.SHOPTYPE.PACK)
			{
				naviLabel.text = Localization.Get("SHOP_BUY_PRESENT_BOX_PACK_NOTE");
			}
			else
			{
				naviLabel.text = Localization.Get("SHOP_BUY_PRESENT_BOX_NOTE");
			}
		}
		else
		{
			template = Localization.Get("SHOP_EXCHANGE");
			naviLabel.text = Localization.Get("SHOP_EXCHANGE_PRESENT_BOX_NOTE");
			itemData = data;
		}
		// The icon is set only for non-set entries with at least one item; otherwise it keeps its
		// earlier content.
		if (data.setflg == 0 && data.itemList.Count > 0)
		{
			icon.Init(loaders, data.itemList[0], false);
		}
	}

	public void SetResult(ProtocolService.ProtocolServiceBase service)
	{
		// Replaces the template from SetProduct: exchanges with itemCount above 1 get the count
		// format, and every other case, purchases included, gets the plain exchange wording.
		if (itemData != null && itemData.itemCount > 1)
		{
			template = Localization.Format("SHOP_EXCHANGE_COUNT_FORMAT", itemData.itemCount);
		}
		else
		{
			template = Localization.Get("SHOP_EXCHANGE");
		}
		IDictionary<string, object> param = service.responseObject.param;
		if (!param.TryGetValue("status", out var value))
		{
			return;
		}
		// int.Parse throws on non-integer text, and numbers without a case of their own get the
		// default error message.
		RESULT_STATUS status = (RESULT_STATUS)int.Parse(value.ToString());
		naviLabel.gameObject.SetActive(false);
		icon.gameObject.SetActive(false);
		title.gameObject.SetActive(false);
		switch (status)
		{
		case RESULT_STATUS.SUCCESS:
			msgLabel.text = Localization.Format("SHOP_RESULT_MSG_FORMAT", itemName, template);
			icon.gameObject.SetActive(true);
			naviLabel.gameObject.SetActive(true);
			title.gameObject.SetActive(true);
			title.text = Localization.Format("SHOP_RESULT_TITLE_FORMAT", template);
			break;
		case RESULT_STATUS.MISSING_TRADE_ITEM:
		case RESULT_STATUS.NOT_ENOUGH_TRADE_ITEM:
			msgLabel.text = Localization.Format("SHOP_NOT_ENOUGH_ITEM_FORMAT", costItemName);
			break;
		case RESULT_STATUS.NOT_ENOUGH_COIN:
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(string.Empty);
			// Routing the shop popup's finish to OnClickCancel means that closing it still runs
			// onClose.
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onFinish = OnClickCancel;
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onReloadStone = onReloadStone;
			gameObject.SetActive(false);
			break;
		case RESULT_STATUS.LIMIT_OVER:
			msgLabel.text = Localization.Format("SHOP_LIMIT_OVER_FORMAT", template);
			break;
		case RESULT_STATUS.ENDTIME_OVER:
			msgLabel.text = Localization.Format("SHOP_PERIOD_OVER_FORMAT", template);
			break;
		case RESULT_STATUS.ENDTIME_SHOP:
			// Without "end_desc", msgLabel keeps its earlier text and ForceClosed stays false.
			if (param.TryGetValue("end_desc", out var value2))
			{
				msgLabel.text = value2.ToString();
				ForceClosed = true;
			}
			break;
		case RESULT_STATUS.CONFLICT_TITLE:
			msgLabel.text = Localization.Get("SHOP_CONFLICT_TITLE");
			break;
		case RESULT_STATUS.CONFLICT_CHATSTAMP:
			msgLabel.text = Localization.Get("SHOP_CONFLICT_CHAT_STAMP");
			break;
		default:
			msgLabel.text = Localization.Format("SHOP_ERROR_FORMAT", template);
			break;
		}
	}

	public void OnClickCancel()
	{
		onClose();
		if (ForceClosed)
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, null);
		}
	}

	public void OnClickOK()
	{
		onClose();
		if (ForceClosed)
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, null);
		}
	}

	private static void NullCallback()
	{
	}
}
