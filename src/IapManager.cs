/*
 * Wraps Unity IAP for consumable Google Play products. Init registers each product id and starts
 * UnityPurchasing with this object as the store listener, and OnInitialized stores the controller
 * and fires the init callback. A purchase started with InitiatePurchase comes back through
 * ProcessPurchase, which leaves it Pending and posts the receipt to the server. OnReceivePurchase
 * confirms the pending purchase only when the server status is 0, reports revenue and then calls
 * onFinished. The stored onFinished and currentProduct are shared across these steps, and each new
 * purchase replaces them.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IapManager : MonoSingleton<IapManager>, IStoreListener
{
    public enum PurchaseResult { OK = 0 } // status of shop/stone/purchase/ (0: accepted)
    /// <summary>
    /// Set only in OnInitialized. Init checks it to skip re-initialization, and GetAllProducts
    /// returns an empty array while it is false.
    /// </summary>
    public bool isInitialized = false;

    public delegate void OnFinishInit();
    public OnFinishInit onfinishInit;
    // 購入完了処理コールバック
    public delegate void OnFinished(bool isCancel, int status);
    public OnFinished onFinished;

    private IStoreController controller;
    private IAppleExtensions appleExtensions;

    private Product currentProduct;

    public override void OnInitialize()
    {

    }

    /// <summary>
    /// Stores the callback, then either calls it at once when already initialized, or registers
    /// every id as a consumable with the same id for Google Play and starts asynchronous
    /// initialization. The callback then fires from OnInitialized and is not called if
    /// initialization fails.
    /// </summary>
    public void Init(object[] product_ids, OnFinishInit onfinishInit)
    {
        this.onfinishInit = onfinishInit;
        if (this.isInitialized)
        {
            if (onfinishInit != null)
            {
                onfinishInit();
            }
            return;
        }

        var module = StandardPurchasingModule.Instance();
        module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

        var builder = ConfigurationBuilder.Instance(module);

        // Googleストア商品登録
        foreach (var id in product_ids)
        {
            var ids = new IDs();
            ids.Add(id.ToString(), GooglePlay.Name);
            builder.AddProduct(id.ToString(), ProductType.Consumable, ids);
        }

        // The result arrives through OnInitialized or OnInitializeFailed on this listener.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;

        // 遅延処理、リトライ処理のためのリスナを登録（Applestore限定）.
        this.appleExtensions = extensions.GetExtension<IAppleExtensions>();
        this.appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

        // 商品登録完了
        Debug.Log("Available items:");
        foreach (var item in controller.products.all)
        {
            if (item.availableToPurchase)
            {
                Debug.Log(string.Join(" - ", new[] {
                    item.definition.id,
                    item.definition.storeSpecificId,
                    item.metadata.localizedTitle,
                    item.metadata.localizedDescription,
                    item.metadata.isoCurrencyCode,
                    item.metadata.localizedPrice.ToString(),
                    item.metadata.localizedPriceString
                }));
            }
        }
        // Set after the controller is stored, so GetAllProducts can read controller.products once
        // this is true.
        this.isInitialized = true;
        if (onfinishInit != null)
        {
            onfinishInit();
        }
    }

    public Product[] GetAllProducts()
    {
        if (!this.isInitialized)
        {
            return new Product[0];
        }
        return this.controller.products.all;
    }

    /// <summary>
    /// Needs a finished initialization, because controller is only assigned in OnInitialized.
    /// Replaces any earlier onFinished, so the result goes to the newest callback.
    /// </summary>
    public void InitiatePurchase(Product product, OnFinished onFinished = null)
    {
        this.onFinished = onFinished;
        this.controller.InitiatePurchase(product);
    }

    // @link https://docs.unity3d.com/2018.2/Documentation/ScriptReference/Purchasing.PurchaseProcessingResult.Pending.html
    // @link https://docs.unity3d.com/2018.2/Documentation/Manual/UnityIAPPurchaseReceiptValidation.html
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.Log("Receipt: " + e.purchasedProduct.receipt);
        this.RequestPurchase(e.purchasedProduct);
        // Pending keeps the transaction unconsumed in the store until ConfirmPendingPurchase is
        // called after the server accepts the receipt. If that never happens, Unity IAP delivers
        // the purchase to ProcessPurchase again on a later initialization.
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        Debug.Log("Purchase failed: " + item.definition.id);
        Debug.Log(r);
        if (this.onFinished != null)
        {
            // Failures report isCancel true with status 0, so callers tell them apart by the flag,
            // not the status.
            this.onFinished(true, 0);
        }
    }

    /// <summary>
    /// Only logs, so isInitialized stays false and onfinishInit is not called.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Billing failed to initialize!");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                // Developer configuration error; check product metadata.
                Debug.Log("No products available for purchase!");
                break;
        }
    }

    // Appleのアプリ内課金リストア.
    void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
    }

    // Appleのアプリ内課金遅延処理、リトライ処理第１段階.
    void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }

    // 購入完了処理
    public void RequestPurchase(Product product)
    {
        // Kept so OnReceivePurchase can confirm this product once the server responds.
        this.currentProduct = product;
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "shop/stone/purchase/";
        var platform = ApplicationManager.platform;
        // プラットフォーム判定.
        service.request.param.Add("platform", (platform == "Android" ? 3 : (platform == "iOS" ? 4 : 0)));
        service.request.param.Add("receipt", product.receipt);
        service.onRecieveResponse += this.OnReceivePurchase;
        ProtocolManager.Request(service);
    }

    // 購入完了時コールバック
    public void OnReceivePurchase(ProtocolService.ProtocolServiceBase service)
    {
        var param = service.responseObject.param;
        object ret;
        int status = 0;
        // A missing status field leaves status at 0, which is then treated as accepted.
        if (param.TryGetValue("status", out ret))
        {
            status = int.Parse(ret.ToString());
        }
        // Any other status leaves the transaction pending and currentProduct set, and is still
        // passed to onFinished with isCancel false.
        if (status == 0)
        {
            this.controller.ConfirmPendingPurchase(this.currentProduct);
            // appsflyerイベントトラッキング
            var eventName = "af_purchase";
            var eventValues = new System.Collections.Generic.Dictionary<string, string>();
            eventValues.Add("af_content_id", this.currentProduct.definition.id);
            eventValues.Add("af_currency", "JPY");
            // このあたりは最終課金価格に文字列加工するとDBとかだと誤差認識される可能性ありそうなので、小数点切り捨てて文字列にしている
            eventValues.Add("af_revenue", ((int)this.currentProduct.metadata.localizedPrice).ToString());
            AppsFlyer.trackRichEvent(eventName, eventValues);
            this.currentProduct = null;
        }
        if (this.onFinished != null)
        {
            this.onFinished(false, status);
        }
    }
}
