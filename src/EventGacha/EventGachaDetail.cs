/*
 * Shows the box-contents popup. It fetches one box's contents for the event, optionally by box
 * number, and flattens the card sets, skills and items into one row list with header rows between
 * groups. The list is shown through a recycling scroll content that creates at most 24 row
 * objects. Choosing another box in the dropdown fetches again. A confirmed reset sends a reset
 * request, closes the popup and passes "yes" to the caller's callback. Item icons are queued on
 * the loaders while the response is parsed; OnLoadAsset then reveals the panel and builds the
 * dropdown and rows.
 */
using BonusData;
using Commons;
using EventGacha;
using ProtocolService;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EventGacha {
public class EventGachaDetail : MonoBehaviour {
    public delegate void Callback(object param);

    [SerializeField] public AssetBundleLoader loader = null;
    [SerializeField] public GameObject popupPanel = null;
    [SerializeField] public UILabel numLabel = null;
    [SerializeField] public UILabel boxLabel = null;
    [SerializeField] public UILabel buttonLabel = null;
    [SerializeField] public LongTap button = null;
    [SerializeField] public UIScrollablePopupList selectBox = null;
    [SerializeField] public UIScrollView scrollView = null;
    [SerializeField] public UISlider slider = null;
    [SerializeField] public GameObject itemPrefab = null;
    [SerializeField] public EventGachaResetConfirm confirmPopup = null;

    protected Callback onClose = null;
    string eventID = string.Empty;
    Loaders loaders = null;
    /// <summary>
    /// Latest parsed response; the dropdown, labels, reset texts and row data are all read from it.
    /// </summary>
    BoxData boxData = null;
    /// <summary>
    /// 0 means no specific box is requested; after each response it holds the box number the server
    /// returned.
    /// </summary>
    int boxCount = 0;
    /// <summary>
    /// Flat row list indexed by the scroll content's realIndex; header rows sit between the
    /// entries.
    /// </summary>
    List<CardData> itemData = new List<CardData>();

    /// <summary>
    /// The panel is hidden until OnLoadAsset, so stale contents from an earlier box are not shown
    /// while loading.
    /// </summary>
    public void Show(Callback callback, string evid, int count) {
        onClose = callback;
        gameObject.SetActive(true);
        popupPanel.SetActive(false);
        if (loaders == null) {
            loaders = new Loaders(loader);
        }
        eventID = evid;
        boxCount = count;
        Reload();
    }

    void Reload() {
        DefaultService ds = new DefaultService();
        ds.url = "event/itembox/content/";
        ds.request.param.Add("evid", eventID);
        // With count 0 the count parameter is left out of the request.
        if(boxCount != 0) {
            ds.request.param.Add("count", boxCount);
        }
        ds.onRecieveResponse += OnReceiveProtocol;
        ds.isLoading = false;
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        ProtocolManager.Request(ds);
    }

    void OnReceiveProtocol(ProtocolServiceBase service) {
        loader.Clear();
        boxData = new BoxData(service.responseObject.param, loaders);
        // Taking the server's count keeps the dropdown selection and later comparisons in step
        // with the box actually shown.
        boxCount = boxData.count;
        itemData.Clear();
        // Example: card sets of rarity 5 with 2 cards and rarity 4 with none, plus 1 skill, give 5
        // rows: a rarity-5 header, 2 cards, a skill text header and the skill. An empty set gets
        // no header.
        foreach (var item in boxData.cardsets) {
            if(item.cards.Count > 0) {
                itemData.Add(new CardData(string.Empty, item.rarity));
            }
            foreach(var carditem in item.cards) {
                // Icon assets are queued before loader.Load runs at the end of the method.
                carditem.item.AddAssets(loaders);
                itemData.Add(carditem);
            }
        }
        if(boxData.skills.Count > 0) {
            itemData.Add(new CardData(Localization.Get("EVGACHA_SKILL")));
        }
        foreach(var item in boxData.skills) {
            item.item.AddAssets(loaders);
            itemData.Add(item);
        }
        if(boxData.items.Count > 0) {
            itemData.Add(new CardData(Localization.Get("EVGACHA_ITEM")));
        }
        foreach (var item in boxData.items) {
            item.item.AddAssets(loaders);
            itemData.Add(item);
        }

        loader.Load(true);
    }

    /// <summary>
    /// Finds the dropdown entry by its displayed name and refetches only when its count differs.
    /// This keeps the selection of the current box in OnLoadAsset from causing another fetch.
    /// </summary>
    public void OnValueChanged() {
        var item = boxData.dropdown.FirstOrDefault(a => { return a.name == selectBox.value; });
        if(item != null && boxCount != item.count) {
            boxCount = item.count;
            Reload();
        }
    }

    public void OnLoadAsset() {
        MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
        popupPanel.SetActive(true);
        // The dropdown is rebuilt on every load; the entry whose count matches boxCount becomes
        // the selected value.
        selectBox.items.Clear();
        foreach (var item in boxData.dropdown) {
            selectBox.items.Add(item.name);
            if (item.count == boxCount) {
                selectBox.value = item.name;
            }
        }
        SetContent();
    }

    void SetContent() {
        numLabel.text = string.Format("{0}/{1}", boxData.remain, boxData.total);
        boxLabel.text = boxData.boxname;
        buttonLabel.text = boxData.btn_text;
        button.isEnabled = boxData.isResetButtonEnable;

        var content = scrollView.GetComponentInChildren<UIScrollContent>();
        content.ResetAll();
        content.onInitializeItem = OnInitializeItem;
        content.minIndex = 0;
        // Example: 5 rows give indices 0 to 4; an empty list still gets maxIndex 0.
        content.maxIndex = itemData.Count <= 0 ? 0 : itemData.Count - 1;

        // Caps the number of created row objects at 24. With 30 rows, 24 objects are created and
        // the scroll content reuses them through OnInitializeItem for indices 24 to 29.
        System.Int32 create_max = System.Math.Min(itemData.Count, 24);
        for (System.Int32 index = 0; index < create_max; ++index) {
            GameObject item = NGUITools.AddChild(content.gameObject, itemPrefab);
            EventGachaItem comp = item.GetComponent<EventGachaItem>();
            // loaders must be set before the first data assignment, because the data setter passes
            // it to icon.Init.
            comp.loaders = loaders;
            OnInitializeItem(item, 0, index);
        }
        content.SortBasedOnScrollMovement();
        scrollView.ResetPosition();
        slider.value = 0f;
    }

    /// <summary>
    /// Only realIndex is used; it must stay inside itemData, which minIndex and maxIndex enforce.
    /// </summary>
    public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex) {
        obj.GetComponent<EventGachaItem>().data = itemData[realIndex];
    }

    public void OnPressReset() {
        // The confirm popup shows the server's reset texts and uses isResetable to pick which of
        // its two patterns to display.
        confirmPopup.Show(OnResetCallback, boxData.reset_info, boxData.reset_caution, boxData.isResetable);
    }
    void OnResetCallback(object param) {
        if(param.ToString() == "yes") {
            DefaultService service = new DefaultService();
            service.url = "event/itembox/reset/";
            service.request.param.Add("evid", eventID);
            service.onRecieveResponse += OnReceiveResetProtocol;
            service.isLoading = false;
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
            ProtocolManager.Request(service);
        }
    }

    /// <summary>
    /// After the reset response the popup closes and the caller's callback runs with "yes"; the
    /// main screen uses it to fetch its top info again.
    /// </summary>
    void OnReceiveResetProtocol(ProtocolServiceBase service) {
        MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
        gameObject.SetActive(false);
        if (onClose != null) {
            onClose("yes");
        }
    }

    /// <summary>
    /// Closing this way skips the callback, so the main screen keeps the data it already has.
    /// </summary>
    public void OnPressClose() {
        gameObject.SetActive(false);
    }
}
}
