/*
 * Runs a screen that lists the player's characters or skill books and lets the user either pick
 * entries to sell or toggle their lock state, with a second view for accessories. GetCharaList
 * fetches the list from the server and starts the asset loader. The screen stays hidden until
 * OnLoadAsset sorts the data and builds the scroll content through UpdateList. Each entry's select
 * field holds the selection: an order number for characters and a quantity for books. That field
 * feeds the price total, the confirm popup and the sell request. The fields matType, viewType,
 * sortStatus, filters, itemData and isLockMode are shared by every handler and decide which branch
 * each one takes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Popup parent for the character detail and skill book detail scenes opened from here, which
/// receive this instance as their parent.
/// </summary>
public class CharacterDisposal : PopupParentInterface {
	/*--------------------------------------------------------
    *	Member
    */
	//====================================================
	//	Script Field
	[SerializeField]
    private AssetBundleLoader loader;
    [SerializeField]
    private GameObject main;
    [SerializeField]
    private GameObject characterView;
    [SerializeField]
    private AccessoryDisposal accesoryView;
    [SerializeField]
    private CharacterDisposalConfirmPopup confirmPopup;

	//====================================================
	//	Prefab Field
    public GameObject viewIconButton;
    public GameObject charaMask;
    public GameObject bookMask;
    public GameObject bookBackground;
    public UIScrollView scrollView;
    public GameObject iconPrefab;
    public GameObject iconbasePrefab;
    public GameObject listPrefab;
    public GameObject bookPrefab;
    public UILabel charCount;
    public UILabel sortButtonLabel;
    public UILabel selectedCount;
    public TweenProgressText gran;
    public UISprite viewIcon;
    public UIScrollVariableContent variableContent;
    [SerializeField] private GameObject charMask;
    [SerializeField] private GameObject acceMask;

    [SerializeField]
    private List<UIToggle> selectFilter = new List<UIToggle>();

    [SerializeField]
    private UIGrid selectFilterGrid;

    [SerializeField]
    private List<GameObject> categorySelectGroups = new List<GameObject>();

    [SerializeField]
    private List<GameObject> lockModeDescGroups = new List<GameObject>();

	[SerializeField]
	private UILabel lockModeButtonLabel;

	//====================================================
	//	Other
	private CharacterIconAsset iconAsset;
    /// <summary>
    /// Set only by SellCharaList, so that the next OnLoadAsset opens the confirm popup's result
    /// once and then clears the flag.
    /// </summary>
    private bool resultMessage = false;
    /// <summary>
    /// Replaced wholesale by GetCharaList. After a sale only the books or the charList of the
    /// current mode is swapped in, and the rest is kept.
    /// </summary>
    private CompositionData.CharList listData;
    /// <summary>
    /// Null until LoadSortParam runs. UpdateList and the sort calls read it without a null check,
    /// so LoadSortParam must come first.
    /// </summary>
    private SortMenu.Result sortStatus = null;
    /// <summary>
    /// The four PlayerPrefs keys are prefixed with the parent SceneRoot's sceneId, so saved sort
    /// settings are kept per scene. Each read walks the parent hierarchy again.
    /// </summary>
    private string sortCharKey { get { return GetComponentInParent<SceneRoot>().sceneId + ":CharacterSort"; } }
    private string orderCharKey { get { return GetComponentInParent<SceneRoot>().sceneId + ":CharacterOrder"; } }
    private string sortBookKey { get { return GetComponentInParent<SceneRoot>().sceneId + ":BookSort"; } }
    private string orderBookKey { get { return GetComponentInParent<SceneRoot>().sceneId + ":BookOrder"; } }
    /// <summary>
    /// Total sell price of the current selection, recomputed from scratch in OnUpdateMultiSelected
    /// and shown through gran.
    /// </summary>
    private int getGran = 0;
    public enum VIEWTYPE
    {
        ICON,
        LIST,
    }
    private VIEWTYPE viewType = VIEWTYPE.ICON;
    /// <summary>
    /// Maps rarity filter toggle object names to the rare values they select. Toggles whose name is
    /// not a key are hidden by ClearSelectFilter.
    /// </summary>
    static Dictionary<string, int> selectRare = new Dictionary<string, int> { { "N", 10 }, { "HN", 20 }, { "R", 30 } };
    private Composition.MATTYPE matType = Composition.MATTYPE.DEFAULT;
    /// <summary>
    /// Upper bound on how many copies of one skill book can be marked; OnSelectBook clamps to it.
    /// </summary>
    private static int MAXSKILLBOOK = 100;
    /// <summary>
    /// Attribute filter toggles. Each toggle's object name must parse as an int, which
    /// OnValueChange stores in filters and UpdateList compares against item.attr.
    /// </summary>
    public List<UIToggle> toggles = new List<UIToggle>();
    private List<int> filters = new List<int>();
    /// <summary>
    /// Limit on selected entries: characters for OnSelect and OnPressSelectFilter, distinct book
    /// kinds for OnSelectBook.
    /// </summary>
    const int maxSelect = 25;
    /// <summary>
    /// Fixed row height in icon view. It must agree with the literal -120 used in onRealItemPos.
    /// </summary>
    const int iconHeight = 120;
    private bool isLockMode = true;
    /// <summary>
    /// The lock response handlers read lockCid and lockSkillid rather than the request's argument,
    /// so each holds the id from the latest lock request.
    /// </summary>
    string lockCid = null;
    int lockSkillid = 0;
    /// <summary>
    /// Filtered entries backing the scroll content. It holds CompositionData.Char in character mode
    /// and CompositionData.SkillBook in book mode, and the casts elsewhere rely on that.
    /// </summary>
    private List<object> itemData = new List<object>();

	/*--------------------------------------------------------
	*	Unity Methods
	*/
    public void Awake()
    {
        // Kept hidden until OnLoadAsset has data to show.
        main.gameObject.SetActive(false);
        iconAsset = new CharacterIconAsset(loader);
        accesoryView.Init();
        // The confirm popup sells through these delegates: characters and books via SellCharaList,
        // accessories via the accessory view.
        confirmPopup.sellChar = SellCharaList;
        confirmPopup.sellAccs = accesoryView.SellAccessoryList;
        variableContent.onInitializeItem = OnInitializeItem;
        // List rows use the height UpdateList computed per item, and icon rows use iconHeight.
        // Indexing itemData by row is valid in list view because that view has one column.
        variableContent.onItemSize = index => 
        {
            if (viewType == VIEWTYPE.LIST)
            {
                var item = itemData[index] as CompositionData.Char;
                return (int)item.size;
            }
            return iconHeight;
        };
        variableContent.onRealIndex = pos =>
        {
            if (viewType == VIEWTYPE.LIST)
            {
                for (int i = 0; i < itemData.Count; i++)
                {
                    var item = itemData[i] as CompositionData.Char;
                    if (item.pos < pos)
                    {
                        return i;
                    }
                }
                return 0;
            }
            int idx = (int)Mathf.Abs(pos) / iconHeight;
            return idx;
        };

        // Returns a row's top edge. In list view that is pos + size, so an item with pos -350 and
        // size 150 starts at -200, and an out-of-range index gives 0. In icon view row 3 starts at
        // -360.
        variableContent.onRealItemPos = (index) =>
        {
            if (viewType == VIEWTYPE.LIST)
            {
                if (index >= 0 && index < itemData.Count)
                {
                    var item = itemData[index] as CompositionData.Char;
                    return (int)(item.pos + item.size);
                }
                return 0f;
            }
            float pos = (-120) * index;
            return pos;
        };
    }

    private void ClearSelectFilter()
    {
        foreach (var f in selectFilter)
        {
            // Only rarities known to selectRare get a visible toggle.
            f.gameObject.SetActive(selectRare.ContainsKey(f.name));

            // instantTween is switched on only around the uncheck so the toggle resets without
            // animating.
            f.instantTween = true;
            f.value = false;
            f.instantTween = false;
        }
    }

    /// <summary>
    /// Auto-selects characters of the checked rarities. Existing character selections are always
    /// cleared first, so checking nothing simply deselects all. Book mode ignores the filter.
    /// </summary>
    public void OnPressSelectFilter(GameObject go)
    {
        var items = variableContent.childrens;
        var widgets = items.Select(t => t.GetComponent<ItemContainer>()).Where(c => c != null).ToList();

        var join = new HashSet<int>();
        foreach (var item in selectFilter)
        {
            if (item.gameObject.activeSelf && item.value)
            {
                int r;
                if (selectRare.TryGetValue(item.name, out r))
                {
                    join.Add(r);
                }
            }
        }

        // 同時選択無し
        if (matType == Composition.MATTYPE.BOOK)
        {
            return;
        }

        foreach (CompositionData.Char item in listData.charList)
        {
            item.select = 0;
        }
        // Works only on itemData, so entries hidden by the attribute filter or the list view stay
        // unselected. The cast is valid because book mode has returned above.
        var tmp = itemData.Cast<CompositionData.Char>().ToList();

        var tmpEnable = tmp.Where(c => !c.disable).ToList();

        // Orders by rarity ascending, then level ascending, then id descending. Items of rarity 10
        // at level 1, rarity 10 at level 5 and rarity 30 at level 1, with N and R checked, are
        // numbered 1, 2 and 3.
        tmpEnable.Sort((a, b) =>
        {
            if (a.rare == b.rare)
            {
                if (a.level == b.level)
                {
                    return Math.Sign(b.id - a.id);
                }
                return a.level - b.level;
            }
            return a.rare - b.rare;
        });

        int num = 0;
        foreach (var item in tmpEnable)
        {
            if (join.Contains(item.rare))
            {
                // Numbers run from 1 and stop at maxSelect, so at most 25 characters are picked
                // even if more match.
                item.select = num + 1;
                num++;
                if (num >= maxSelect)
                {
                    break;
                }
            }
        }

        // Only the row objects that exist are refreshed; rows filled later through
        // OnInitializeItem read select from the data.
        foreach (var w in widgets)
        {
            if (viewType == VIEWTYPE.ICON)
            {
                foreach (var icon in w.Items<CharacterIcon>())
                {
                    if (icon.data != null)
                    {
                        icon.ReSelect();
                    }
                }
            }
            else
            {
                foreach (var icon in w.Items<CompositionCharItemFrame>())
                {
                    if (icon.data != null)
                    {
                        icon.ReSelect();
                    }
                }
            }
        }
        OnUpdateMultiSelected();
    }

    

    // 素材タイプの切り替えボタンのイベントハンドラ
    public void OnChangeType(GameObject obj)
    {
        // An object named "book" switches to skill books, and any other name to characters.
        // Repeating the current mode does nothing.
        var type = obj.name == "book" ? Composition.MATTYPE.BOOK : Composition.MATTYPE.DEFAULT;
        if (matType == type)
        {
            return;
        }
        matType = type;
        // Book mode has no list view, and the character view starts again in icon view.
        viewType = VIEWTYPE.ICON;

        // The new mode's saved sort must be loaded before sorting and UpdateList, which both read
        // sortStatus.
        LoadSortParam();
        if (matType == Composition.MATTYPE.BOOK)
        {
            listData.SortBook(sortStatus);
        }
        else
        {
            listData.SortCharacter(sortStatus);
        }
        UpdateList();

        // Switching modes drops every selection and the rarity filter.
        OnClickResetButton();
    }

    private void UpdateHeader()
    {
        if (characterView.activeSelf)
        {
            if (matType == Composition.MATTYPE.BOOK)
            {
                // Book mode hides the icon/list switch because books always use one column.
                viewIconButton.SetActive(false);
                charaMask.SetActive(false);
                bookMask.SetActive(true);
                bookBackground.SetActive(true);
            }
            else
            {
                viewIconButton.SetActive(true);
                charaMask.SetActive(true);
                bookMask.SetActive(false);
                bookBackground.SetActive(false);
            }
        }
        else
        {
            bookBackground.SetActive(false);
        }
    }

    //////////////////////////////////////////////////
    //  scene event methods

    // scene event method
    public void OnStartScene(object param)
    {
        matType = Composition.MATTYPE.DEFAULT;
        LoadSortParam();
        GetCharaList();

			// Setting true and then toggling leaves isLockMode false, so the screen opens in
			// selection mode with the category groups shown.
			isLockMode = true;
			OnTapLockModeButton ();
    }

    /// <summary>
    /// ウィンドウ内容の更新を行います
    /// </summary>
    private void GetCharaList()
    {
        resultMessage = false;

        var proto = new ProtocolService.DefaultService();
        proto.url = "card/cardsell/";
        proto.onRecieveResponse = response =>
        {
            // The response replaces listData entirely. The screen is rebuilt only once OnLoadAsset
            // runs, which also hides the loading overlay shown below.
            loader.Clear();

            listData = new CompositionData.CharList(response.responseObject.param, iconAsset);
            loader.Load();
        };
        proto.isLoading = false;

        ProtocolManager.Request(proto);

        MonoSingleton<SceneManager>.instance.ShowLoading(show: true, time: 0f);
    }

    private void SellCharaList(List<IDictionary<string, object>> ids, int price)
    {
        // Makes the next OnLoadAsset show the sale result.
        resultMessage = true;

        var proto = new ProtocolService.DefaultService();
        // The id list and price come from the confirm popup. Books and characters go to different
        // endpoints under different id keys.
        if (matType == Composition.MATTYPE.BOOK)
        {
            proto.url = "card/skillsell/execute/";
            proto.request.param.Add("skillid_list", ids);
        }
        else
        {
            proto.url = "card/cardsell/execute/";
            proto.request.param.Add("cid_list", ids);
        }
        proto.request.param.Add("price", price);
        proto.onRecieveResponse = response =>
        {
            loader.Clear();

            // Only the list for the current mode is replaced, so listData keeps everything else it
            // held.
            var temp = new CompositionData.CharList(response.responseObject.param, iconAsset);
            if (matType == Composition.MATTYPE.BOOK)
            {
                listData.books = temp.books;
            }
            else
            {
                listData.charList = temp.charList;
            }
            loader.Load();
        };
        proto.isLoading = false;

        ProtocolManager.Request(proto);

        MonoSingleton<SceneManager>.instance.ShowLoading(show: true, time: 0f);
    }

    private void LoadSortParam()
    {
        if (matType == Composition.MATTYPE.BOOK)
        {
            sortStatus = new SortMenu.Result(SortMenu.MODE.BOOK);
            // Without a saved value, both settings fall back to the enum value 1.
            sortStatus.bookType = (SortMenu.BOO_KTYPE)PlayerPrefs.GetInt(sortBookKey, 1);
            sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderBookKey, 1);
        }
        else
        {
            sortStatus = new SortMenu.Result(SortMenu.MODE.CHAR);
			sortStatus.sortType = (SortMenu.TYPE)PlayerPrefs.GetInt(sortCharKey, 1);
			sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderCharKey, 1);
        }
    }

    private void SaveSortParam()
    {
        // Writes to the current mode's keys, so sortStatus must already belong to matType when
        // this is called.
        if (sortStatus != null)
        {
            if (matType == Composition.MATTYPE.BOOK)
            {
                PlayerPrefs.SetInt(sortBookKey, (int)sortStatus.bookType);
                PlayerPrefs.SetInt(orderBookKey, (int)sortStatus.orderType);
            }
            else
            {
                PlayerPrefs.SetInt(sortCharKey, (int)sortStatus.sortType);
                PlayerPrefs.SetInt(orderCharKey, (int)sortStatus.orderType);
            }
        }
    }

    /// <summary>
    /// リソース読込が終わったときのメソッド
    /// </summary>
    public void OnLoadAsset()
    {
        main.gameObject.SetActive(true);
        SetBtnMask();
        // The attribute filter list and its toggles are cleared together, so a reload always
        // starts unfiltered.
        filters.Clear();
        gran.value = 0;
        foreach (var toggle in toggles)
        {
            toggle.value = false;
        }
        if (matType == Composition.MATTYPE.BOOK)
        {
            listData.SortBook(sortStatus);
        }
        else
        {
            listData.SortCharacter(sortStatus);
        }
        UpdateList();
        OnUpdateMultiSelected();

        MonoSingleton<SceneManager>.instance.HideLoading(isClose: false);
        if (resultMessage)
        {
            resultMessage = false;
            // Runs once per sale, because resultMessage is cleared before the popup opens.
            confirmPopup.OnClickResult(isChar: true, isBook: matType == Composition.MATTYPE.BOOK);
        }

        ClearSelectFilter();
        selectFilterGrid.Reposition();
    }

    private List<CharacterIcon.Data> GetSelected()
    {
        if (matType == Composition.MATTYPE.BOOK)
        {
            // An entry counts as selected when select is above zero. For books that is a quantity,
            // for characters an order number.
            return listData.books.Select(c => c).Where(c => c.select > 0).Cast<CharacterIcon.Data>().ToList();
        }
      return listData.charList.Select(c => c).Where(c => c.select > 0).Cast<CharacterIcon.Data>().ToList();
    }

    private void OnUpdateMultiSelected()
    {
        var all = GetSelected();
        
        // Shows the number of selected entries against maxSelect. For books this counts kinds, not
        // copies.
        selectedCount.text = Localization.Format("ACCE_DISPO_LUMP_RELEASE_FORMAT", all.Count, maxSelect);

        getGran = 0;
        if (matType == Composition.MATTYPE.BOOK)
        {
            foreach (CompositionData.SkillBook c in all)
            {
                // A book's select is a copy count, so a price of 100 with 3 copies adds 300.
                getGran += c.price * c.select;
            }
        }
        else
        {
            foreach (CompositionData.Char c in all)
            {
                // A character's select is only its order number, so each one adds its price once.
                getGran += c.price;
            }
        }
        gran.value = getGran;
    }

    /// <summary>
    /// Syncs filters with the attribute toggles and rebuilds the list only when something changed.
    /// A toggle name that is not an integer makes int.Parse throw.
    /// </summary>
    public void OnValueChange()
    {
        bool call = false;
        foreach (var toggle in toggles)
        {
            int idx = int.Parse(toggle.name);
            if (toggle.value)
            {
                if (!filters.Contains(idx))
                {
                    filters.Add(idx);
                    call = true;
                }
            }
            else if (filters.Contains(idx))
            {
                filters.Remove(idx);
                call = true;
            }
        }
        if (call)
        {
            UpdateList();
        }
    }

    /// <summary>
    /// 書はついてる数が選択チェック数
    /// </summary>
    private void OnSelectBook(CompositionBook book, int num)
    {
        if (book.IsDisable())
        {
            return;
        }

        // Counts the book kinds that would be selected after this step. A first copy adds a kind,
        // and removing the last copy takes one away. With 25 kinds selected, adding to a new kind
        // gives 26 and is refused, while adding to a kind already selected stays at 25 and is
        // allowed.
        int count = 0;
        foreach (CompositionData.SkillBook c in listData.books)
        {
            if (c.select > 0)
            {
                count++;
            }

            if (c.skill.id == book.data.skill.id)
            {
                if (num > 0 && c.select == 0)
                {
                    count++;
                }
                else if (0 > num && c.select == 1)
                {
                    count--;
                }
            }
        }

        if (count > maxSelect)
        {
            return;
        }
            
        // Clamped to MAXSKILLBOOK after the addition.
        book.data.select += num;
        if (book.data.select > MAXSKILLBOOK)
        {
            book.data.select = MAXSKILLBOOK;
        }

        OnUpdateMultiSelected();
    }

    // charの単体選択処理(1キャラのみ選択)
    private void OnSelect(IconInterface item)
    {
        
        // In lock mode a tap requests a lock toggle instead of selecting. Only entries with a
        // nonzero mid and a non-empty cid qualify.
        if (isLockMode) {
            var cFrame = item.GetComponent<CharacterIcon>();
			if (cFrame != null && cFrame.data.mid != 0 && !String.IsNullOrEmpty (cFrame.data.cid)) {
                ChangeCharacterLockState(cFrame.data);
            }
            
			else {
				var iFrame = item.GetComponent<CompositionCharItemFrame>();
				if (iFrame != null && iFrame.data.mid != 0 && !String.IsNullOrEmpty(iFrame.data.cid))
				{
                    ChangeCharacterLockState(iFrame.data);
				}
            }
        }
        else {
            if (item.IsDisable()) {
                return;
            }
            if (item.IsSelected()) {
                item.DeselectMark();
                // Deselecting leaves a gap in the numbering, which ResetNumber closes.
                ResetNumber();
            }
            else {
                // Starts at 1 so the count already includes the entry being added. With 3
                // selected, the new mark is numbered 4. A count above maxSelect refuses it.
                int count = 1;//再帰排除のため予め1の値をプラスしておく.
                foreach (CompositionData.Char c in listData.charList) {
                    if (c.select > 0) {
                        count++;
                    }
                }
                if (count > maxSelect) {
                    return;
                }

                item.SelectMark(number: count);
            }
            OnUpdateMultiSelected();
        }
    }

    /// <summary>
    /// キャラクリックしたら詳細画面へ
    /// </summary>
    private void OnSelectLong(IconInterface item)
    {
        var icon = item.GetComponent<CharacterIcon>();
        if(null != icon)
        {
			if (icon.data.mid != 0 && !String.IsNullOrEmpty (icon.data.cid)) {
                var param = new CharacterDetailData.BootParam();
                param.parent = this;
                param.mid = icon.data.mid;
                param.cid = icon.data.cid;

                // Passes this as parent, unlike the book icon click in UpdateList, which opens the
                // book detail with a null parent.
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
            }
        }
        else
        {
            var list = item.GetComponent<CompositionCharItemFrame>();
            if (list != null)
            {
                if (list.data.mid != 0 && !String.IsNullOrEmpty (list.data.cid))
                {
                    var param = new CharacterDetailData.BootParam();
                    param.parent = this;
                    param.mid = list.data.mid;
                    param.cid = list.data.cid;

                    MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
                }
            }
            else
            {
                var book = item.GetComponent<CompositionBook>();
                if (book != null)
                {
                    MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(book.data.skillid, this, false, false));
                }
            }
        }
    }

    /// <summary>
    /// Applies a book lock change: locking disables the entry, and either way its selection is
    /// cleared. Only the first matching book and the first matching visible widget are updated, and
    /// then the total is recomputed.
    /// </summary>
    public override void OnChangeBookLockState(int skillid, bool lockState)
    {
        foreach (var book in listData.books)
        {
            if (book.skillid == skillid)
            {
                book.flock = lockState ? 1 : 0;
                book.disable = (book.flock > 0);
                book.select = 0;
                break;
            }
        }
        foreach (var t in variableContent.childrens)
        {
            var w = t.GetComponent<ItemContainer>();
            if (w != null)
            {
                foreach (var b in w.Items<CompositionBook>())
                {
                    if (b.data != null)
                    {
                        if (b.data.skillid == skillid)
                        {
                            b.Init(b.data, iconAsset);
                            break;
                        }
                    }
                }
            }
        }
        OnUpdateMultiSelected();
    }

    /// <summary>
    /// Applies a character lock change to the data and then to whichever visible widget shows it.
    /// disable is recomputed after UpdateState from the status and the new lock flag.
    /// </summary>
    public override void OnChangeLockState(string cid, bool lockState)
    {
        foreach (var c in listData.charList)
        {
            if (c.cid == cid)
            {
                c.flock = lockState ? 1 : 0;
                c.UpdateState();
                c.disable = (c.status != CharacterIconBase.STATUS.NONE || c.flock > 0);
                c.select = 0;
                break;
            }
        }

        foreach (var t in variableContent.childrens)
        {
            var w = t.GetComponent<ItemContainer>();
            if(w != null)
            {
                if (viewType == VIEWTYPE.ICON)
                {
                    foreach (var icon in w.Items<CharacterIcon>())
                    {
                        if (icon.data != null)
                        {
                            if (icon.data.cid == cid)
                            {
                                icon.Init(icon.data, iconAsset);
                                // The second name from the current sort is applied again after
                                // Init, as in OnInitializeItem.
                                if (!String.IsNullOrEmpty(icon.data.sortDispParam))
                                {
                                    icon.SetSecondName(icon.data.sortDispParam);
                                }
                                break;
                            }
                        }
                    }
                }
                else
                {
                    foreach (var icon in w.Items<CompositionCharItemFrame>())
                    {
                        if (icon.data != null)
                        {
                            if (icon.data.cid == cid)
                            {
                                icon.Init(icon.data, iconAsset);
                                break;
                            }
                        }
                    }
                }
            }
        }
        OnUpdateMultiSelected();
        // The changed character lost its selection, so the remaining numbers are compacted:
        // selections 1, 2 and 3 with the second one locked become 1 and 2.
        ResetNumber();
    }

    public void ResetNumber()
    {
        // Renumbers in charList order, not in the order entries were picked. If A comes before B
        // in the list with numbers 3 and 1, they become 1 and 2. Books are not touched.
        int num = 1;
        foreach (var c in listData.charList)
        {
            if (c.select > 0)
            {
                c.select = num++;
            }
        }
        foreach (var t in variableContent.childrens)
        {
            var w = t.GetComponent<ItemContainer>();
            if(w != null)
            {
                if (viewType == VIEWTYPE.ICON)
                {
                    foreach (var icon in w.Items<CharacterIcon>())
                    {
                        if (icon.data != null)
                        {
                            if (icon.data.select > 0)
                            {
                                icon.Renumber(icon.data.select);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var icon in w.Items<CompositionCharItemFrame>())
                    {
                        if (icon.data != null)
                        {
                            if (icon.data.select > 0)
                            {
                                icon.Renumber(icon.data.select);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills one row object with the data for row realIdx. The container's Count is the number of
    /// cells per row, so cell 3 of row 2 with 5 columns shows itemData[13].
    /// </summary>
    public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
    {
        var contaoner = obj.GetComponent<ItemContainer>();
        int count = contaoner.Count;
        for (int i = 0; i < count; i++)
        {
            int idx = count * realIdx + i;
            if (matType == Composition.MATTYPE.BOOK)
            {
                var w = contaoner.Item<CompositionBook>(i);
                if (idx < itemData.Count)
                {
                    w.gameObject.SetActive(true);
                    var item = itemData[idx] as CompositionData.SkillBook;
                    w.Init(item, iconAsset);
                }
                else
                {
                    // Cells past the end get null data, which the loops that refresh visible
                    // widgets use to skip them. List cells keep their active state and only lose
                    // their data.
                    w.gameObject.SetActive(false);
                    w.data = null;
                }
            }
            else if (viewType == VIEWTYPE.ICON)
            {
                var w = contaoner.Item<CharacterIcon>(i);
                if (idx < itemData.Count)
                {
                    w.gameObject.SetActive(true);
                    var item = itemData[idx] as CompositionData.Char;
                    w.Init(item, iconAsset);
                    if (!String.IsNullOrEmpty(item.sortDispParam))
                    {
                        w.SetSecondName(item.sortDispParam);
                    }
                }
                else
                {
                    w.gameObject.SetActive(false);
                    w.data = null;
                }
            }
            else
            {
                var w = contaoner.Item<CompositionCharItemFrame>(i);
                if (idx < itemData.Count)
                {
                    var item = itemData[idx] as CompositionData.Char;
                    w.Init(item, iconAsset);
                }
                else
                {
                    w.data = null;
                }
            }
        }
    }

    public void OnChangeViewType()
    {
        // Flips between icon and list view and rebuilds everything, because row layout and prefabs
        // differ between the two.
        viewType = (VIEWTYPE.ICON == viewType) ? VIEWTYPE.LIST : VIEWTYPE.ICON;
        UpdateList();
    }

    public void UpdateList()
    {
        sortButtonLabel.text = SortMenu.Utility.getSortString(sortStatus);
        viewIcon.spriteName = VIEWTYPE.LIST == viewType ? "mark_change" : "mark_change2";

        // The whole scroll content is rebuilt from scratch, so earlier row objects and their
        // callbacks are destroyed.
        NGUITools.DestroyChildren(variableContent.transform);

        itemData.Clear();
        int column = 5;
        if (matType == Composition.MATTYPE.BOOK)
        {
            foreach (var item in listData.books)
            {
                // An empty filters list means no attribute filtering.
                if (filters.Count > 0)
                {
                    if (!filters.Contains(item.attr))
                    {
                        continue;
                    }
                }

                //絞り込み条件: ability continue(×) / action continue(×)
                if (sortStatus.bookfilter != SortMenu.BOOKTYPE.NONE)
                {
                    //&(AND)にて該当フィルター以外はcontinueさせる.
                    if ((sortStatus.bookfilter & SortMenu.BOOKTYPE.SKILL) == 0 && item.type == CompositionData.BOOKTYPE.ACTION)
                    {
                        continue;
                    }
                    if ((sortStatus.bookfilter & SortMenu.BOOKTYPE.ABILITY) == 0 && item.type == CompositionData.BOOKTYPE.ABILITY)
                    {
                        continue;
                    }
                }

                // Entries with a status other than NONE, or locked ones, are kept in view but
                // marked unselectable.
                item.disable = (item.status != CharacterIconBase.STATUS.NONE || item.flock > 0);
                item.sortDispParam = item.getSecondName(sortStatus.sortType);
                itemData.Add(item);
            }
            // Shows the owned count of all books, not just the filtered ones, against the
            // capacity.
            charCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", listData.books.Count, listData.maxBook);
            column = 1;
        }
        else
        {
            float next = 0;
            foreach (var item in listData.charList)
            {
                if (viewType == VIEWTYPE.LIST)
                {
                    // List view leaves out characters with fav set, with party above zero, locked
                    // ones, and rarity 90 ones whose maxlevel is above 1.
                    if (item.fav || item.party > 0 || item.flock > 0 || (item.rare == 90 && item.maxlevel > 1))
                    {
                        continue;
                    }
                }
                if (filters.Count > 0)
                {
                    if (!filters.Contains(item.attr))
                    {
                        continue;
                    }
                }
                item.UpdateState();
                item.disable = (item.status != CharacterIconBase.STATUS.NONE || item.flock > 0);
                item.sortDispParam = item.getSecondName(sortStatus.sortType);
                if (viewType == VIEWTYPE.LIST)
                {
                    // Stacks rows downward. With sizes 200 and 150, next goes to -200 and then
                    // -350, which become the two items' pos, the bottom edge of each row. The
                    // scroll callbacks in Awake depend on these values.
                    item.size = CompositionCharItemFrame.GetHeight(item);
                    next -= item.size;
                    item.pos = next;
                }

                itemData.Add(item);
            }
            charCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", listData.charList.Count, listData.maxChar);
            column = viewType == VIEWTYPE.ICON ? 5 : 1;
        }

        // Rows needed, rounded up: 23 items in 5 columns need 5 rows.
        int count = itemData.Count / column + (itemData.Count % column > 0 ? 1 : 0);
        variableContent.maxIndex = count;
        // At most 8 row objects are created, while maxIndex gives the full row count. Rows beyond
        // those are filled through OnInitializeItem.
        int num = Mathf.Min(count, 8);
        for (int i = 0; i < num; i++)
        {
            var w = ItemContainer.Create(variableContent.gameObject);
            if (matType == Composition.MATTYPE.BOOK)
            {
                for (int j = 0; j < column; j++)
                {
                    var book = w.AddItem<CompositionBook>(w.gameObject, bookPrefab);
                    book.onClickIconCallback = (skillbook) =>
                    {
                        // In lock mode a book icon tap toggles its lock. Otherwise it opens the
                        // book detail.
                        if (isLockMode) {
                            ChangeSkillBookLockState(skillbook.data);
                        }
                        else {
                            MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(skillbook.data.skillid, null, false, false));
                        }
                    };
                    book.onClickCallback = OnSelectBook;
                    book.onClickLongCallback = OnSelectLong;
                }
            }
            else
            {
                if (viewType == VIEWTYPE.LIST)
                {
                    w.pivot = UIWidget.Pivot.Top;
                    w.itemHeight = 200;
                }
                for (int j = 0; j < column; j++)
                {
                    if (viewType == VIEWTYPE.ICON)
                    {
                        var icon = w.AddItem<CharacterIcon>(w.gameObject, iconPrefab);
                        icon.onClickCallback = OnSelect;
                        icon.onClickLongCallback = OnSelectLong;
                    }
                    else
                    {
                        var list = w.AddItem<CompositionCharItemFrame>(w.gameObject, listPrefab);
                        list.onClickCallback = OnSelect;
                        list.onClickLongCallback = OnSelectLong;
                    }
                }
            }
            w.ResetPosition();

            // Each new row is filled as row i at once, so the first screen shows data before any
            // scrolling.
            OnInitializeItem(w.gameObject, 0, i);
        }
        variableContent.SortBasedOnScrollMovement();
        scrollView.ResetPosition();

        UpdateHeader();
    }

    /// <summary>
    /// Clears the selections of both characters and books, whatever the current mode. The marks on
    /// visible widgets, the total and the rarity filter toggles are reset as well.
    /// </summary>
    public void OnClickResetButton()
    {
        foreach (var c in listData.charList)
        {
            c.select = 0;
        }
        foreach (var c in listData.books)
        {
            c.select = 0;
        }
        foreach (var t in variableContent.childrens)
        {
            var w = t.GetComponent<ItemContainer>();
            if(w != null)
            {
                if (matType == Composition.MATTYPE.BOOK)
                {
                    foreach (var book in w.Items<CompositionBook>())
                    {
                        if (book.data != null)
                        {
                            book.DeselectMark();
                        }
                    }
                }
                else if (viewType == VIEWTYPE.ICON)
                {
                    foreach (var icon in w.Items<CharacterIcon>())
                    {
                        if (icon.data != null)
                        {
                            icon.DeselectMark();
                        }
                    }
                }
                else
                {
                    foreach (var icon in w.Items<CompositionCharItemFrame>())
                    {
                        if (icon.data != null)
                        {
                            icon.DeselectMark();
                        }
                    }
                }
            }
        }
        OnUpdateMultiSelected();

        ClearSelectFilter();
    }

    public void OnClickCancel()
    {
        // Removes the scene registered on this object's own SceneRoot.
        MonoSingleton<SceneManager>.instance.RemoveScene(this.GetComponent<SceneRoot>().sceneId);
    }

    public void OnClickReturn()
    {
        OnClickCancel();
    }

    public void OnClickSell()
    {
        var selecteds = GetSelected();
        // The popup sells through the delegates set in Awake, so the reply ends up in
        // SellCharaList.
        confirmPopup.Show(selecteds, iconAsset, matType == Composition.MATTYPE.BOOK);
    }

    public void OnClickSortMenu()
    {
        var sceneManager = MonoSingleton<SceneManager>.instance;
        const int sceneId = 520;

        var param = new SortMenu.BootParam();
        param.initStatus = sortStatus;
        param.useEvoFilter = true;
        param.onSelected = result =>
        {
            // A null result leaves the sort unchanged, and the sort menu scene is removed in
            // either case.
            if (result != null)
            {
                if (matType == Composition.MATTYPE.BOOK)
                {
                    // A book sort of NONE becomes rarity descending, so there is always an
                    // explicit order. The character branch does the same for DEFAULT.
                    if (result.bookType == SortMenu.BOO_KTYPE.NONE)
                    {
                        result.bookType = SortMenu.BOO_KTYPE.RARE;
                        result.orderType = SortMenu.ORDER_TYPE.DESC;
                    }

                    listData.SortBook(result);
                }
                else
                {
                    if (result.sortType == SortMenu.TYPE.DEFAULT)
                    {
                        result.sortType = SortMenu.TYPE.RARE;
                        result.orderType = SortMenu.ORDER_TYPE.DESC;
                    }

                    listData.SortCharacter(result);
                }
                sortStatus = result;
                UpdateList();
                // Saved after sortStatus has been replaced, so the new settings are stored under
                // the current mode's keys.
                SaveSortParam();
            }

            sceneManager.RemoveScene(SceneId.SortMenu);
        };

        sceneManager.AddScene((SceneId)sceneId, param);
    }

    public void OnClickShowAccesoryView()
    {
        characterView.SetActive(false);
        accesoryView.Show();
        SetBtnMask();
        UpdateHeader();
    }
    public void OnClickShowCharacterView()
    {
        characterView.SetActive(true);
        accesoryView.Hide();
        SetBtnMask();
        UpdateHeader();
        // Coming back to characters always leaves lock mode, the same way OnStartScene does.
        isLockMode = true;
        OnTapLockModeButton();
    }

    private void SetBtnMask()
    {
        // Each tab's mask is active while its view is shown.
        charMask.SetActive(this.characterView.activeSelf);
        acceMask.SetActive(this.accesoryView.gameObject.activeSelf);
    }

    public void OnTapLockModeButton()
    {
		// Reads the flag before flipping it. Leaving lock mode shows the category selection, and
		// entering it shows the lock hints. isLockMode ends up true exactly while taps change
		// locks.
		if (isLockMode) {
			lockModeButtonLabel.text = Localization.Get ("CMN_LOCKMODE_TITLE");
            this.categorySelectGroups.ForEach(g => g.SetActive(true));
            this.lockModeDescGroups.ForEach(g => g.SetActive(false));
		}
		else {
			lockModeButtonLabel.text = Localization.Get ("SELL_LOCKMODE_FINISH");
            this.categorySelectGroups.ForEach(g => g.SetActive(false));
            this.lockModeDescGroups.ForEach(g => g.SetActive(true));
		}
        isLockMode = !isLockMode;
    }

    void ChangeCharacterLockState(CharacterIcon.Data data)
    {
        lockCid = data.cid;
        ProtocolService.DefaultService proto = new ProtocolService.DefaultService();
        proto.url = "card/cardlock/";
        proto.request.param.Add("cid", data.cid);
        // Requests the opposite of the current lock state, sent as an int.
        proto.request.param.Add("flock", data.flock == 1 ? 0 : 1);
        proto.onRecieveResponse = response =>
        {
            MonoSingleton<SceneManager>.instance.HideLoading(isClose: false);
            int state = 0;
            object get;
            // A reply without flock counts as unlocked, and a non-numeric value makes int.Parse
            // throw.
            if (response.responseObject.param.TryGetValue("flock", out get))
            {
                state = int.Parse(get.ToString());
            }
            OnChangeLockState(lockCid, state == 1);
        };
        proto.isLoading = false;

        MonoSingleton<SceneManager>.instance.ShowLoading(show: true, time: 0f);
        ProtocolManager.Request(proto);
    }
    public void ChangeSkillBookLockState(CompositionData.SkillBook data)
    {
        lockSkillid = data.skillid;
        ProtocolService.DefaultService proto = new ProtocolService.DefaultService();
        proto.url = "card/skilllock/";
        proto.request.param.Add("skillid", lockSkillid);
        // Requests the opposite of the book's lock state. Unlike the character request, the value
        // is sent as a string.
        proto.request.param.Add("flock", data.flock == 1 ? "0" : "1");
        proto.onRecieveResponse = response =>
        {
            int state = 0;
            MonoSingleton<SceneManager>.instance.HideLoading(isClose: false);
            object get;
            if (response.responseObject.param.TryGetValue("flock", out get))
            {
                state = int.Parse(get.ToString());
            }
            OnChangeBookLockState(lockSkillid, state == 1);
        };
        proto.isLoading = false;

        MonoSingleton<SceneManager>.instance.ShowLoading(show: true, time: 0f);
        ProtocolManager.Request(proto);
    }
}
