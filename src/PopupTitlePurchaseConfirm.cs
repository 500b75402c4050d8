/*
 * Shows a confirmation for buying one title: Show fills the labels with the title's number, type
 * and name and with the player's money before and after the price. Pressing "yes" sends a purchase
 * request, and the response opens the purchase popup. That popup's callback closes this
 * confirmation and asks the parent to reset its title data. Show must run first, because the
 * request and the follow-up popup use the parent and title it stores.
 */
using UnityEngine;

public class PopupTitlePurchaseConfirm : TitlePopup
{
    [SerializeField]
    private UILabel titleNo;

    [SerializeField]
    private UILabel titleType;

    [SerializeField]
    private UILabel titleName;

    [SerializeField]
    private UILabel fromMoney;

    [SerializeField]
    private UILabel toMoney;

    [SerializeField]
    private PopupTitlePurchase titlePurchase;

    private CharacterTitle parent;

    private UIPopup.Callback callback;

    private CharacterTitle.UserTitle userTitle;

    public void Show(CharacterTitle _parent, UIPopup.Callback _callback, CharacterTitle.UserTitle _userTitle, long money)
    {
        parent = _parent;
        callback = _callback;
        userTitle = _userTitle;
        titleNo.text = _userTitle.title.no.ToString();
        titleType.text = _userTitle.GetTypeString();
        titleName.text = _userTitle.title.name;
        fromMoney.text = money.ToString("#,0");
        // The balance after purchase is the given money minus the title price, grouped by
        // thousands; for example 10000 and a price of 2500 show "10,000" and "7,500".
        toMoney.text = (money - userTitle.title.price).ToString("#,0");
        Show(callback);
    }

    public override void OnTitleDataUpdate()
    {
    }

    public void OnPressButton(GameObject go)
    {
        // Only the button named "yes" sends anything; any other button does nothing here.
        if (go.name == "yes")
        {
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "home/title/purchase/";
            service.onRecieveResponse += OnReceivePurchase;
            service.request.param.Add("tid", userTitle.title.tid.ToString());
            service.isLoading = false;
            ProtocolManager.Request(service);
            // The request turns off its own loading display, so this one is shown by hand and
            // hidden again in OnReceivePurchase.
            MonoSingleton<SceneManager>.instance.ShowLoading(true);
        }
    }

    public void OnReceivePurchase(ProtocolService.ProtocolServiceBase service)
    {
        MonoSingleton<SceneManager>.instance.HideLoading();
        titlePurchase.Show(parent, PurchaseCallback, userTitle);
    }

    public void PurchaseCallback(object obj)
    {
        // Closing with "yes" comes before the parent reloads its title data.
        Close("yes");
        parent.ResetTitleData();
    }
}
