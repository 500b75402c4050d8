/*
 * Shows the player's list of pending or received presents as a recycled scroll list, fetches it
 * from the server, and sends claim requests for single items, everything, or the first batch
 * shown. Each server reply goes to OnResponseIndex, which rebuilds the item list, fills the notice
 * counters and filter data, re-sorts, and opens a popup listing any items that could not be
 * claimed. executeSort derives the displayed list from the unsorted one, and RendererItemPanel
 * builds rows from the displayed list. Before a claim, the scroll position is saved in
 * currentPosition so the next render can restore it once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PresentScrollView : MonoBehaviour
{
    public delegate void OnClickPackOpen(PresentData.Item item);

    /// <summary>
    /// Upper bound on how many item ids RequestGetItems sends in one claim request.
    /// </summary>
    private static int MAXITEMCOUNT = 100;

    [SerializeField] private UIScrollView view;
    [SerializeField] private UIScrollContent viewContent;
    [SerializeField] private UIScrollBar scrollBar;
    [SerializeField] private UILabel totalLabel;
    [SerializeField] private GameObject itemPrefab;
    [SerializeField] private Present processRoot;
    /// <summary>
    /// Endpoint used for both listing and claiming; the response key read for the item array comes
    /// from receiveName.
    /// </summary>
    [SerializeField] private string protocolUrl;
    [SerializeField] private string receiveName;
    [SerializeField] private PresentItem.MODE panelMode;
    [SerializeField] private GameObject commonPanel;
    [SerializeField] private UILabel labelSortFilter;
    [SerializeField] private NoticeNumPrefab selfNum;
    [SerializeField] private NoticeNumPrefab otherNum;

    public OnClickPackOpen onClickPackOpen;

    /// <summary>
    /// Scroll bar value saved before a claim request; a nonzero value is restored by the next
    /// RendererItemPanel and then reset to zero.
    /// </summary>
    private float currentPosition;
    private BonusData.Loaders _loaders;

    [SerializeField] private PresentSortMenu _sortMenu;
    [SerializeField] private PresentSortMenu.TYPE _sortType;
    [SerializeField] private PresentOrderType.ORDER _sortOrder;
    [SerializeField] private PresentFilterType.FILTER _sortFilter;

    /// <summary>
    /// Number of row objects created per render; rows are reused as the list scrolls, so this need
    /// not match the item count.
    /// </summary>
    [SerializeField] private int numCacheItem = 12;

    /// <summary>
    /// Displayed list after sort and filter; executeSort replaces it with a new list built from
    /// itemsOrg.
    /// </summary>
    private List<PresentData.Item> items = new List<PresentData.Item>();
    /// <summary>
    /// Unsorted server order; after a response both fields point to the same list until executeSort
    /// assigns a new one to items.
    /// </summary>
    private List<PresentData.Item> itemsOrg = new List<PresentData.Item>();
    private List<PresentData.ItemLimitOver> limitOverItems = new List<PresentData.ItemLimitOver>();
    private PresentData.ItemFilter itemFilter = new PresentData.ItemFilter();
    private bool firstResponse = true;

    /// <summary>
    /// Fetched from processRoot on first use and cached for every later item build.
    /// </summary>
    private BonusData.Loaders loaders
    {
        get
        {
            if (this._loaders == null)
            {
                this._loaders = this.processRoot.GetLoaders();
            }
            return this._loaders;
        }
    }

    public PresentSortMenu.TYPE SortType
    {
        get { return this._sortType; }
        private set { this._sortType = value; }
    }

    public PresentOrderType.ORDER SortOrder
    {
        get { return this._sortOrder; }
        private set { this._sortOrder = value; }
    }

    public PresentFilterType.FILTER SortFilter
    {
        get { return this._sortFilter; }
        private set { this._sortFilter = value; }
    }

    public int ItemCount
    {
        get { return this.items.Count; }
    }

    void OnEnable()
    {
    }

    /// <summary>
    /// Rebuilds the scroll view from items; call it after executeSort so rows reflect the current
    /// sort and filter.
    /// </summary>
    public void RendererItemPanel()
    {
        this.processRoot.SetActive(this);
        this.commonPanel.gameObject.SetActive(this.panelMode != PresentItem.MODE.HISTORY);

        this.view.restrictWithinPanel = true;
        this.view.disableDragIfFits = true;
        // HISTORY mode hides the common panel and gets a taller clip (740) and scroll bar (700);
        // other modes use 620 and 580.
        if (this.panelMode == PresentItem.MODE.HISTORY)
        {
            this.view.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 520f, 740f);
            this.scrollBar.GetComponent<UISprite>().height = 700;
        }
        else
        {
            this.view.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 520f, 620f);
            this.scrollBar.GetComponent<UISprite>().height = 580;
        }

        this.viewContent.ResetAll();
        this.viewContent.onInitializeItem = this.OnInitializeItem;
        this.viewContent.minIndex = 0;
        // With an empty list maxIndex becomes -1 and no rows are created below.
        this.viewContent.maxIndex = this.items.Count - 1;

        // For example, 30 items with numCacheItem 12 create 12 rows indexed 0 to 11, while
        // maxIndex stays 29 so the content can scroll through all 30; 5 items create only 5 rows.
        int cacheCount = Math.Min(this.items.Count, this.numCacheItem);
        for (int i = 0; i < cacheCount; ++i)
        {
            GameObject obj = NGUITools.AddChild(this.view.gameObject, this.itemPrefab);
            this.OnInitializeItem(obj, 0, i);
        }

        if (this.totalLabel)
        {
            this.totalLabel.text = string.Format("未取得：{0}件", this.items.Count.ToString());
        }

        this.viewContent.SortBasedOnScrollMovement();

        // A saved position is applied once and then cleared; if the scroll bar's collider is off,
        // the position is reset to 0 instead of restored.
        if (this.currentPosition != 0f)
        {
            if (this.scrollBar.isColliderEnabled == false)
            {
                this.currentPosition = 0f;
            }
            this.scrollBar.value = this.currentPosition;
            this.view.UpdatePosition();
            this.currentPosition = 0f;
        }
        else
        {
            this.view.ResetPosition();
        }
    }

    public void ClearContent()
    {
        this.viewContent.ResetAll();
        this.items.Clear();
        this.itemsOrg.Clear();
    }

    /// <summary>
    /// wrapIdx is ignored; realIdx indexes items directly, so it must lie between 0 and items.Count
    /// - 1.
    /// </summary>
    public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
    {
        PresentItem item = obj.GetComponent<PresentItem>();
        // Only NORMAL mode rows respond to clicks; other modes clear any handler left from an
        // earlier use of the row.
        if (this.panelMode == PresentItem.MODE.NORMAL)
        {
            item.onClick = this.OnClickPresent;
        }
        else
        {
            item.onClick = null;
        }
        item.Init(this.loaders, this.panelMode, this.items[realIdx]);
    }

    /// <summary>
    /// Reuses the cached list without a server call when not forced, the list is nonempty and the
    /// mode is NORMAL; otherwise it requests the list and the reply goes to OnResponseIndex.
    /// </summary>
    public void RequestIndex(bool force_reset = false)
    {
        if (force_reset == false && this.ItemCount != 0 && this.panelMode == PresentItem.MODE.NORMAL)
        {
            this.SetSortAndFilterName();
            this.RendererItemPanel();
            return;
        }

        ProtocolService.DefaultService serv = new ProtocolService.DefaultService();
        serv.url = this.protocolUrl;
        serv.onRecieveResponse += this.OnResponseIndex;
        this.processRoot.requestProtocol(serv);
    }

    /// <summary>
    /// Handles replies to both list and claim requests, so any claim also refreshes the whole list.
    /// </summary>
    public void OnResponseIndex(ProtocolService.ProtocolServiceBase service)
    {
        this.ClearContent();

        var root = service.responseObject.param;
        object value = null;
        // If the receiveName key is absent, items stays empty and selfNum is not updated.
        if (root.TryGetValue(this.receiveName, out value) == true)
        {
            foreach (object obj in (value as object[]))
            {
                this.items.Add(new PresentData.Item(this.loaders, obj as IDictionary<string, object>));
            }
            if (this.selfNum != null)
            {
                this.selfNum.Init(this.items.Count);
            }
        }
        // Unsorted order is kept so later calls to SetSortSettings can re-sort from it.
        this.itemsOrg = this.items;

        this.limitOverItems.Clear();
        if (root.TryGetValue("disables", out value) == true)
        {
            foreach (object obj in (value as object[]))
            {
                this.limitOverItems.Add(new PresentData.ItemLimitOver(obj as IDictionary<string, object>));
            }
        }

        // The numeric fields are parsed from their string form, so a non-numeric value makes
        // int.Parse throw.
        int disableCount = 0;
        if (root.TryGetValue("disablecnt", out value) == true)
        {
            disableCount = int.Parse(value.ToString());
        }

        if (root.TryGetValue("other_num", out value) == true && this.otherNum != null)
        {
            this.otherNum.Init(int.Parse(value.ToString()));
        }

        bool isPackIn = false;
        if (root.TryGetValue("is_pack_in", out value) == true)
        {
            // Only the value 1 sets isPackIn; any other number leaves it false.
            isPackIn = int.Parse(value.ToString()) == 1;
        }

        // The filter data supplies the mid and name used by the BATTLETICKET filter and its label.
        if (root.TryGetValue("itemfilter", out value) == true)
        {
            this.itemFilter.Load(value as IDictionary<string, object>);
        }
        if (this._sortMenu != null)
        {
            this._sortMenu.SetItemLabelText(this.itemFilter);
        }

        this.executeSort();

        // Each rejected item adds a line "name × num", e.g. two entries give two lines in the
        // popup.
        if (this.limitOverItems.Count() > 0)
        {
            string message = string.Empty;
            foreach (PresentData.ItemLimitOver limitOver in this.limitOverItems)
            {
                message += string.Format("{0} × {1}{2}", limitOver.name, limitOver.num, Environment.NewLine);
            }
            this.processRoot.OpenFilledPopup(message, disableCount, isPackIn);
        }
    }

    private void OnClickPresent(PresentItem item)
    {
        if (this.panelMode == PresentItem.MODE.HISTORY)
        {
            return;
        }

        // Items of type 91 are not claimed here; they are handed to onClickPackOpen and nothing is
        // sent if no handler is set.
        if (item.data.type == 91)
        {
            if (this.onClickPackOpen != null)
            {
                this.onClickPackOpen(item.data);
            }
            return;
        }

        ProtocolService.DefaultService serv = new ProtocolService.DefaultService();
        serv.url = this.protocolUrl;
        List<int> receiveList = new List<int>() { item.data.id, };
        serv.request.param.Add("receive", receiveList);
        serv.onRecieveResponse += this.OnResponseIndex;
        // Position is saved before the request so the refreshed list can be shown at the same
        // place.
        this.currentPosition = this.scrollBar.value;
        this.processRoot.requestProtocol(serv);
    }

    public void RequestGetAll()
    {
        if (this.panelMode == PresentItem.MODE.HISTORY)
        {
            return;
        }

        ProtocolService.DefaultService serv = new ProtocolService.DefaultService();
        serv.url = this.protocolUrl;
        // Asks the server to claim everything rather than a list of ids.
        serv.request.param.Add("rcvmode", "1");
        serv.onRecieveResponse += this.OnResponseIndex;
        this.currentPosition = this.scrollBar.value;
        this.processRoot.requestProtocol(serv);
    }

    public void RequestGetItems()
    {
        // Ids are taken from the displayed list, so sort and filter decide which ones are sent;
        // with 250 shown items only the first 100 are claimed.
        List<int> receiveList = this.items.Select(i => i.id).Take(MAXITEMCOUNT).ToList();
        if (receiveList.Count <= 0)
        {
            return;
        }

        ProtocolService.DefaultService serv = new ProtocolService.DefaultService();
        serv.url = this.protocolUrl;
        serv.request.param.Add("receive", receiveList);
        serv.onRecieveResponse += this.OnResponseIndex;
        this.currentPosition = this.scrollBar.value;
        this.processRoot.requestProtocol(serv);
    }

    public void OnClickSetSort()
    {
        this.processRoot.OpenSortPopup();
    }

    /// <summary>
    /// Stores the new choices, drops any saved scroll position so the list starts at the top, then
    /// re-sorts, updates the label and rebuilds rows in that order.
    /// </summary>
    public void SetSortSettings(PresentSortMenu.TYPE type, PresentOrderType.ORDER order, PresentFilterType.FILTER filter)
    {
        this.SortType = type;
        this.SortOrder = order;
        this.SortFilter = filter;
        this.currentPosition = 0f;
        this.executeSort();
        this.SetSortAndFilterName();
        this.RendererItemPanel();
    }

    /// <summary>
    /// Always starts from itemsOrg, so filters never stack; a sort type other than TIMELIMIT or
    /// RARE returns early and leaves items unchanged.
    /// </summary>
    public void executeSort()
    {
        List<PresentData.Item> source = this.itemsOrg;
        List<PresentData.Item> sorted = null;

        // ACC puts the nearest date first and the highest rare first; the other order reverses
        // both, but TIMELIMIT ties are broken by descending id either way.
        if (this.SortOrder == PresentOrderType.ORDER.ACC)
        {
            switch (this.SortType)
            {
            case PresentSortMenu.TYPE.TIMELIMIT:
                sorted = source.OrderBy(p => p.date).ThenByDescending(p => p.id).ToList();
                break;
            case PresentSortMenu.TYPE.RARE:
                sorted = source.OrderByDescending(p => p.rare).ThenByDescending(p => p.skill_rare).ToList();
                break;
            default:
                return;
            }
        }
        else
        {
            switch (this.SortType)
            {
            case PresentSortMenu.TYPE.TIMELIMIT:
                sorted = source.OrderByDescending(p => p.date).ThenByDescending(p => p.id).ToList();
                break;
            case PresentSortMenu.TYPE.RARE:
                sorted = source.OrderBy(p => p.rare).ThenBy(p => p.skill_rare).ToList();
                break;
            default:
                return;
            }
        }

        // Filter ALL or any value not listed keeps every sorted item.
        if (this.SortFilter == PresentFilterType.FILTER.CHARACTER)
        {
            // CARD items split by type: type 1 goes to BOOK, every other type to CHARACTER.
            sorted = sorted.Where(p => p.category == BonusData.ITEMCATEGORY.CARD && p.type != 1).ToList();
        }
        else if (this.SortFilter == PresentFilterType.FILTER.BOOK)
        {
            sorted = sorted.Where(p => p.category == BonusData.ITEMCATEGORY.CARD && p.type == 1).ToList();
        }
        else if (this.SortFilter == PresentFilterType.FILTER.ACCESSORY)
        {
            sorted = sorted.Where(p => p.category == BonusData.ITEMCATEGORY.EQUIPMENT).ToList();
        }
        else if (this.SortFilter == PresentFilterType.FILTER.ITEM)
        {
            sorted = sorted.Where(p => p.category == BonusData.ITEMCATEGORY.ITEM).ToList();
        }
        else if (this.SortFilter == PresentFilterType.FILTER.BATTLETICKET)
        {
            // Matches only ITEM entries whose mid equals the mid loaded from the server's item
            // filter.
            sorted = sorted.Where(p => p.category == BonusData.ITEMCATEGORY.ITEM && p.mid == this.itemFilter.mid).ToList();
        }
        else if (this.SortFilter == PresentFilterType.FILTER.OTHER)
        {
            sorted = sorted.Where(p => p.category == BonusData.ITEMCATEGORY.GRAN
                                    || p.category == BonusData.ITEMCATEGORY.COIN
                                    || p.category == BonusData.ITEMCATEGORY.TITLE).ToList();
        }

        this.items = sorted;
    }

    /// <summary>
    /// Builds the label from the filter name plus a suffix for the sort type; HISTORY mode leaves
    /// the label untouched.
    /// </summary>
    public void SetSortAndFilterName()
    {
        if (this.panelMode == PresentItem.MODE.HISTORY)
        {
            return;
        }

        string text = string.Empty;
        switch (this.SortFilter)
        {
        case PresentFilterType.FILTER.ALL:
            text = "すべて表示";
            break;
        case PresentFilterType.FILTER.CHARACTER:
            text = "キャラのみ表示";
            break;
        case PresentFilterType.FILTER.BOOK:
            text = "ブックのみ表示";
            break;
        case PresentFilterType.FILTER.ACCESSORY:
            text = "アクセのみ表示";
            break;
        case PresentFilterType.FILTER.ITEM:
            text = "アイテムのみ表示";
            break;
        case PresentFilterType.FILTER.BATTLETICKET:
            // The BATTLETICKET label uses the item name sent by the server.
            text = string.Format("{0}のみ表示", this.itemFilter.name);
            break;
        case PresentFilterType.FILTER.OTHER:
            text = "その他のみ表示";
            break;
        default:
            text = string.Empty;
            break;
        }

        // Sort types other than TIMELIMIT and RARE add no suffix.
        switch (this.SortType)
        {
        case PresentSortMenu.TYPE.TIMELIMIT:
            text += "（追加順）";
            break;
        case PresentSortMenu.TYPE.RARE:
            text += "（レア順）";
            break;
        }

        this.labelSortFilter.text = text;
    }
}
