using System;
using UnityEngine;

/// <summary>
/// Limit expansion scene (from the shop, or for one target such as the friend list): asks the
/// server for the price and limits, buys one expansion of the chosen target with the game's
/// currency and reports the new limits to the caller.
/// </summary>
public class ShopExpandLimit : MonoBehaviour
{
	// The int value is the "target" sent to shop/expand/exec.
	public enum ExpandTarget
	{
		[LocalizeText("SHOP_EXPAND_CARD", 0)]
		CARD = 1,
		[LocalizeText("SHOP_EXPAND_ACCS", 0)]
		ACCS,
		[LocalizeText("SHOP_EXPAND_BOOK", 0)]
		BOOK,
		[LocalizeText("SHOP_EXPAND_FRIEND", 0)]
		FRIEND,
		[LocalizeText("SHOP_EXPAND_PARTY", 0)]
		PARTY
	}

	public class BootParam
	{
		// Only this target is offered when set; every target otherwise.
		public ExpandTarget? targetOnly;
		public Action<ShopData.ShopExpandLimitData> onFinishExpand;
	}

	[SerializeField] UILabel priceLabel;
	[SerializeField] UILabel limitLabel;
	[SerializeField] UILabel resultLabel;

	BootParam bootParam;
	ShopData.ShopExpandLimitData expandData;
	ExpandTarget target = ExpandTarget.CARD;

	public void OnStartScene(object param)
	{
		bootParam = param as BootParam ?? new BootParam();
		if (bootParam.targetOnly.HasValue)
		{
			target = bootParam.targetOnly.Value;
		}
		var service = new ProtocolService.DefaultService();
		service.url = "shop/expand/";
		service.onRecieveResponse += s => { expandData = new ShopData.ShopExpandLimitData(s.responseObject.param); Show(); };
		ProtocolManager.Request(service);
	}

	/// <summary>Picks the target to expand (by its enum name); refused when the scene is bound to one target.</summary>
	public void OnSelectTarget(string name)
	{
		if (!bootParam.targetOnly.HasValue)
		{
			target = (ExpandTarget)Enum.Parse(typeof(ExpandTarget), name);
			Show();
		}
	}

	void Show()
	{
		if (expandData == null)
		{
			return;
		}
		priceLabel.text = expandData.price.ToString("#,0");
		limitLabel.text = target.ToText() + " " + Limit().ToString("#,0");
	}

	int Limit()
	{
		switch (target)
		{
		case ExpandTarget.CARD: return expandData.card_limit;
		case ExpandTarget.ACCS: return expandData.accs_limit;
		case ExpandTarget.BOOK: return expandData.book_limit;
		case ExpandTarget.FRIEND: return expandData.friend_limit;
		default: return expandData.party_limit;
		}
	}

	public void ExecExpand()
	{
		var service = new ProtocolService.DefaultService();
		service.url = "shop/expand/exec/";
		service.request.param.Add("target", (int)target);
		service.onRecieveResponse += OnReceiveExec;
		ProtocolManager.Request(service);
	}

	void OnReceiveExec(ProtocolService.ProtocolServiceBase service)
	{
		var param = service.responseObject.param;
		expandData.UpdateData(param);
		if (!param.ContainsKey("success"))
		{
			// Not enough currency: the shop's stone popup is offered, as PartyExpandLimit does.
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(string.Empty);
			return;
		}
		resultLabel.text = Localization.Format("PARTY_LIMIT_EXPANDED_FORMAT", target.ToText(), " ");
		Show();
		if (bootParam.onFinishExpand != null)
		{
			bootParam.onFinishExpand(expandData);
		}
	}

	public void OnClickCancel()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.ShopExpandLimit);
	}
}
