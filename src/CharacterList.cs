/*
 * Shows the player's characters or skill books in a scrolling list fetched from the server when
 * the scene starts. OnStartScene requests the list, builds listData when the response arrives, and
 * waits for the asset loader before calling UpdateList. After that, type tabs, view-type switches,
 * filter toggles and the sort menu all lead back to UpdateList, which sorts listData and rebuilds
 * the visible rows. Character rows are recycled by variableContent through the callbacks set in
 * Awake, which read the pos and size that UpdateList stores on each entry. A lock mode turns taps
 * into lock-toggle requests, and their responses update both listData and the matching visible
 * icon.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MasterData;
using CharacterListData;

/// <summary>
/// キャラ一覧画面
/// </summary>
public class CharacterList : PopupParentInterface {
    [SerializeField]
    private AssetBundleLoader loader;

    [SerializeField]
    private GameObject main;

    [SerializeField]
    private GameObject charaView;

    [SerializeField]
    private GameObject bookView;

    [SerializeField]
    private GameObject charaMask;

    [SerializeField]
    private GameObject bookMask;

    [SerializeField]
    private GameObject changeViewTypeButton;

    [SerializeField]
    private UISprite viewTypeSprite;

    [SerializeField]
    private GameObject charaPrefab;

    [SerializeField]
    private GameObject listPrefab;

    [SerializeField]
    private UIScrollVariableContent variableContent;

    [SerializeField]
    private UIScrollView charaScrollView;

    [SerializeField]
    private GameObject bookPrefab;

    [SerializeField]
    private UIScrollView bookScrollView;

    [SerializeField]
    private UILabel lockstateLabel;

    [SerializeField]
    private GameObject normalPanel;

    [SerializeField]
    private GameObject lockPanel;

    [SerializeField]
    private UILabel charCount;

    [SerializeField]
    private UILabel sortButtonLabel;

    [SerializeField]
    private List<UIToggle> toggles = new List<UIToggle>();

    /// <summary>
    /// Created in Awake from loader and passed to the CharList constructor and to every icon Init
    /// call.
    /// </summary>
    private CharacterIconAsset iconAsset;
    private int numCacheItem = 14;
    /// <summary>
    /// Attribute values parsed from the toggle names. An empty list means no attribute filter;
    /// otherwise only entries whose attr is in the list are shown.
    /// </summary>
    private List<int> filters = new List<int>();

    /// <summary>
    /// Set only in the server response handler, so the methods that read it assume the list request
    /// has already completed.
    /// </summary>
    private CharacterListData.CharList listData;
    /// <summary>
    /// Current sort, order and book filter for the active type. LoadSortParam replaces it on each
    /// type change, and OnSelectedSort replaces it when a sort is chosen.
    /// </summary>
    private SortMenu.Result sortStatus;

    /// <summary>
    /// The four keys prefix the scene id of the enclosing SceneRoot, so each scene keeps its own
    /// sort and order in PlayerPrefs, with characters and books stored separately. They are
    /// evaluated on each access and need a SceneRoot parent.
    /// </summary>
    private string sortCharKey { get { return GetComponentInParent<SceneRoot>().sceneId + ":CharacterSort"; } }
    private string orderCharKey { get { return GetComponentInParent<SceneRoot>().sceneId + ":CharacterOrder"; } }
    private string sortBookKey { get { return GetComponentInParent<SceneRoot>().sceneId + ":BookSort"; } }
    private string orderBookKey { get { return GetComponentInParent<SceneRoot>().sceneId + ":BookOrder"; } }

    // コンポーザから呼出された場合
    private BootParam bootParam;

    // 選択タイプ直近値を保持しておくのは、書庫から別シーン行って戻ってきた時だけキャラの選択肢に切り替える動きをキャッチするため
    private Composition.MATTYPE matType;

    // 表示タイプ
    private enum VIEWTYPE {
        ICON,       // アイコン表示
        LIST,       // リスト表示
    };
    /// <summary>
    /// Starts as ICON. It only affects the character display, since UpdateHeader hides the switch
    /// button in the book view.
    /// </summary>
    private VIEWTYPE viewType;

    // チュートリアル用の最初のコンテナ
    private ItemContainer firstContainer;

    // ロックモード中か
    private bool lockstate;

    // ロック通信中のスキルID
    private int lockSkillid;

    // ロック通信中のキャラID
    private string lockCid = string.Empty;

    /// <summary>
    /// Filtered book entries handed to the book scroll view. OnInitializeBookItem indexes it by
    /// realIndex.
    /// </summary>
    public List<CompositionData.SkillBook> itemList = new List<CompositionData.SkillBook>();
    /// <summary>
    /// Filtered character entries in display order. The variableContent callbacks and
    /// OnInitializeItem index it, so it has to be rebuilt together with the containers.
    /// </summary>
    private List<System.Object> itemData = new List<System.Object>();

    /// <summary>
    /// Row height of the icon view. The icon-view callbacks in Awake divide or multiply positions
    /// by it.
    /// </summary>
    private const int iconHeight = 120;

    /// <summary>
    /// 起動パラメータ
    /// </summary>
    public class BootParam {
        /// <summary>
        /// When non-empty, OnStartScene opens this character's detail scene once the list has
        /// loaded.
        /// </summary>
        public string cid;

        public BootParam(string cid) {
            this.cid = cid;
        }
    }

    /// <summary>
    /// Hides the main panel until the list has loaded and wires variableContent to compute row
    /// sizes and positions from itemData. In list view each row holds one entry, so a row index is
    /// also an itemData index.
    /// </summary>
    void Awake() {
        main.gameObject.SetActive(false);

        iconAsset = new CharacterIconAsset(loader);
        variableContent.onInitializeItem = OnInitializeItem;
        variableContent.onItemSize = (index) =>
        {
            if (viewType == VIEWTYPE.LIST)
            {
                CharacterListData.Char data = this.itemData[index] as CharacterListData.Char;
                return (int)data.size;
            }
            else
                return CharacterList.iconHeight;
        };
        // Maps a scroll position to a row. In list view it returns the first entry whose pos lies
        // below the position: with sizes 200 and 180 the pos values are -200 and -380, so position
        // -250 gives 1, and 0 is returned if none is lower. In icon view, position -250 gives 250
        // / 120 = 2.
        variableContent.onRealIndex = (pos) =>
        {
            if (viewType == VIEWTYPE.LIST)
            {
                for (int i = 0; i < this.itemData.Count; i++)
                {
                    CharacterListData.Char data = this.itemData[i] as CharacterListData.Char;
                    if (data.pos < pos)
                        return i;
                }
                return 0;
            }
            else
                return (int)Mathf.Abs(pos) / CharacterList.iconHeight;
        };
        // Returns the top edge of a row as pos + size, so with the sizes above row 0 sits at 0 and
        // row 1 at -200. List indices out of range give 0, and icon rows are spaced 120 apart
        // going down.
        variableContent.onRealItemPos = (index) =>
        {
            if (viewType == VIEWTYPE.LIST)
            {
                if (index >= 0 && index < this.itemData.Count)
                {
                    CharacterListData.Char data = this.itemData[index] as CharacterListData.Char;
                    return (int)(data.pos + data.size);
                }
                else
                    return 0;
            }
            else
                return -120 * index;
        };
    }

    /// <summary>
    /// シーンが開始した
    /// </summary>
    public void OnStartScene(object param) {
		// A parameter that is not a BootParam becomes null, so no detail scene is opened.
		bootParam = param as BootParam;
        // LoadSortParam and UpdateHeader treat DEFAULT like the character type, so the scene
        // starts on the character list.
        matType = Composition.MATTYPE.DEFAULT;

        // ソート・絞り込みの初期値を読み込む
        LoadSortParam();

        // Every scene start leaves lock mode.
        lockstate = false;
        
		// 一覧取得
		var service = new ProtocolService.DefaultService();
		service.url  = "card/";
        // Runs when the list response arrives. listData is rebuilt from the response, and display
        // waits for the loader's onLoad event.
        service.onRecieveResponse += (response) =>
		{
            // キャラ一覧リストを生成
            loader.Clear();
            listData = new CharacterListData.CharList(response.responseObject.param, iconAsset);

            // The callback clears onLoad first, so later loader.Load calls don't run this setup
            // again.
            loader.onLoad.Add(new EventDelegate(() => {
                loader.onLoad.Clear();

                main.gameObject.SetActive(true);

                // Filters and toggles are reset together so that filters matches what the toggles
                // show before the first UpdateList.
                filters.Clear();

                foreach(UIToggle toggle in toggles)
                    toggle.value = false;

                // 一覧表示
    			UpdateList();
            
                MonoSingleton<SceneManager>.instance.HideLoading();

				// 自動でキャラ詳細を開く
				if(bootParam != null && string.IsNullOrEmpty(bootParam.cid) == false) {
					// Opens the detail automatically for the character named in BootParam, with
					// this list as parent.
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, new CharacterDetailData.BootParam()
					{
						parent = this,
						cid = bootParam.cid,
						enableGodUp = true,
						enableCreateSkillbook = true,
					});
				}
			}));

			loader.Load(true);
		};
		// ShowLoading is called after the request below, and the connect indicator is hidden in
		// the load callback once the list is displayed.
		service.isLoading = false;      // 通信画面はロードに任す.
		ProtocolManager.Request(service);

		// ローディング開始
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    }

    /// <summary>
    /// 表示形式が変わった
    /// </summary>
    /// <param name="obj">Object.</param>
    public void OnChangeType(GameObject obj) {
        // The tab's GameObject name decides the type: "book" selects books and any other name
        // selects characters. Tapping the tab already shown does nothing.
        Composition.MATTYPE type = (obj.name == "book") ? Composition.MATTYPE.BOOK : Composition.MATTYPE.CHARACTER;
        if(matType == type)
            return;
        matType = type;

        // ソート・絞り込みの初期値を読み込む
        LoadSortParam();

        // 一覧表示
        UpdateList();
    }

    /// <summary>
    /// Switches the paired view and mask objects for the current type. The view-type button and its
    /// sprite appear only for characters, since the book view has a single layout.
    /// </summary>
    private void UpdateHeader()
    {
        if (matType == Composition.MATTYPE.BOOK)
        {
            changeViewTypeButton.SetActive(false);

            charaView.SetActive(false);
            bookView.SetActive(true);

            charaMask.SetActive(false);
            bookMask.SetActive(true);
        }
        else
        {
            changeViewTypeButton.SetActive(true);

            viewTypeSprite.spriteName = (viewType == VIEWTYPE.ICON) ? "mark_change2" : "mark_change";

            charaView.SetActive(true);
            bookView.SetActive(false);

            charaMask.SetActive(true);
            bookMask.SetActive(false);
        }
    }

    /// <summary>
    /// ソート状態を保持しているテーブルから読み込む
    /// </summary>
    private void LoadSortParam()
    {
        if (matType == Composition.MATTYPE.BOOK)
        {
            sortStatus = new SortMenu.Result(SortMenu.MODE.BOOK);
            // Stored values are cast back to the enums, and a missing key falls back to rarity in
            // descending order.
            sortStatus.bookType = (SortMenu.BOO_KTYPE)UnityEngine.PlayerPrefs.GetInt(sortBookKey, (int)SortMenu.BOO_KTYPE.RARE);
            sortStatus.orderType = (SortMenu.ORDER_TYPE)UnityEngine.PlayerPrefs.GetInt(orderBookKey, (int)SortMenu.ORDER_TYPE.DESC);
        }
        else
        {
            sortStatus = new SortMenu.Result(SortMenu.MODE.CHAR);
            sortStatus.sortType = (SortMenu.TYPE)UnityEngine.PlayerPrefs.GetInt(sortCharKey, (int)SortMenu.TYPE.RARE);
            sortStatus.orderType = (SortMenu.ORDER_TYPE)UnityEngine.PlayerPrefs.GetInt(orderCharKey, (int)SortMenu.ORDER_TYPE.DESC);
        }
    }

    /// <summary>
    /// ソート状態を保持しているテーブルを更新する
    /// </summary>
    private void SaveSortParam()
    {
        // Nothing is saved until a sort status exists.
        if (sortStatus != null)
        {
            if (matType == Composition.MATTYPE.BOOK)
            {
                UnityEngine.PlayerPrefs.SetInt(sortBookKey, (int)sortStatus.bookType);
                UnityEngine.PlayerPrefs.SetInt(orderBookKey, (int)sortStatus.orderType);
            }
            else
            {
                UnityEngine.PlayerPrefs.SetInt(sortCharKey, (int)sortStatus.sortType);
                UnityEngine.PlayerPrefs.SetInt(orderCharKey, (int)sortStatus.orderType);
            }
        }
    }

    /// <summary>
    /// 書簡が選択された
    /// </summary>
    public void OnSelectBook(CompositionBook icon) {
        // In lock mode a tap sends the inverse of the current flock as the string "0" or "1"
        // instead of opening details. lockSkillid remembers the book for the response handler, so
        // only the latest request is tracked.
        if(lockstate) {
            var service = new ProtocolService.DefaultService();
            service.url  = "card/skilllock/";
            lockSkillid = icon.data.skillid;
            service.request.param.Add("skillid", lockSkillid);
            service.request.param.Add("flock", icon.data.flock == 1 ? "0" : "1");
            service.onRecieveResponse += OnReceiveSaveBookLockStatus;
            service.isLoading = false;
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
            ProtocolManager.Request(service);
        } else {
            // スキル書庫詳細画面表示
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail,
                new SkillBookDetail.Param(icon.data.skillid, this, false, false));
        }
    }

    /// <summary>
    /// 特殊書庫のロック状態更新を受信した
    /// </summary>
    public void OnReceiveSaveBookLockStatus(ProtocolService.ProtocolServiceBase service) {
        // A response without flock counts as unlocked. The server's value, not the requested one,
        // decides the state shown.
        MonoSingleton<SceneManager>.instance.HideLoading();
        var resobj = service.responseObject.param;
        int flock = 0;
        object objval;
        if ( resobj.TryGetValue("flock", out objval) ) {
            flock = int.Parse(objval.ToString());
        }
        OnChangeBookLockState(lockSkillid, flock == 1);
    }

    /// <summary>
    /// ポップアップが開いた
    /// </summary>
    public override void OnOpenPopup() {
    }

    /// <summary>
    /// ポップアップが閉じた
    /// </summary>
    public override void OnClosePopup() {
    }

    /// <summary>
    /// スキル書庫のロック状態が更新された
    /// </summary>
    public override void OnChangeBookLockState(int skillid, bool lockState) {
        // Updates the model first, then re-inits the first matching icon, inactive ones included,
        // so it redraws with the new flock.
        foreach(CompositionData.SkillBook data in listData.bookList) {
            if(data.skillid == skillid) {
                data.flock = lockState ? 1 : 0;
                break;
            }
        }
        foreach(CompositionBook icon in bookScrollView.GetComponentsInChildren<CompositionBook>(true)) {
            if(icon.data != null && icon.data.skillid == skillid) {
                icon.Init(icon.data, iconAsset);
                break;
            }
        }
    }

    /// <summary>
    /// ロック状態が更新された
    /// </summary>
    public override void OnChangeLockState(string cid, bool lockState) {
        // Only the first entry with this cid is updated and re-evaluated through UpdateState
        // before the visible containers are refreshed.
        foreach(CharacterListData.Char data in listData.charList) {
            if(data.cid == cid) {
                data.flock = lockState ? 1 : 0;
                data.UpdateState();
                break;
            }
        }
        
        foreach(Transform child in variableContent.childrens) {
            ItemContainer item = child.GetComponent<ItemContainer>();
            if (item != null)
            {
                // Containers hold CharacterIcon items in icon view and CompositionCharItemFrame
                // items in list view. Slots whose data was cleared for being past the end are
                // skipped by the null check.
                if ((viewType == VIEWTYPE.ICON) || (matType == Composition.MATTYPE.BOOK))
                {
                    foreach (CharacterIcon icon in item.Items<CharacterIcon>())
                    {
                        if (icon.data != null && icon.data.cid == cid)
                        {
                            icon.Init(icon.data, iconAsset);
                            // 表示パラメータがある場合は再表示する.
                            if (string.IsNullOrEmpty(icon.data.sortDispParam) == false)
                            {
                                icon.SetSecondName(icon.data.sortDispParam);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    foreach (CompositionCharItemFrame icon in item.Items<CompositionCharItemFrame>())
                    {
                        if (icon.data != null && icon.data.cid == cid)
                        {
                            icon.Init(icon.data, iconAsset);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// ロック状態を表示を更新する
    /// </summary>
    private void UpdateLockStateLabel() {
        // Lock mode shows the lock text, and otherwise the title is shown. Exactly one of the two
        // panels is active.
        if(lockstate) {
            // ロックモード表記
            lockstateLabel.text = Localization.Get("POP_LOCK_CHAR");
            normalPanel.SetActive(false);
            lockPanel.SetActive(true);
        } else {
            lockstateLabel.text = Localization.Get("CMN_LOCKMODE_TITLE");
            normalPanel.SetActive(true);
            lockPanel.SetActive(false);
        }
    }

    /// <summary>
    /// 一覧を更新する
    /// </summary>
    public void UpdateList() {
        // ヘッダー変更.
        UpdateHeader();
        // The sort label is refreshed on every rebuild, since a type change swaps sortStatus.
        sortButtonLabel.text = SortMenu.Utility.getSortString(sortStatus);
        // ロック状態.
        UpdateLockStateLabel();

        // タイプごとで変わる
        if (matType == Composition.MATTYPE.BOOK)
        {
            // Sorts bookList in place, and the filtered itemList keeps that order.
            listData.SortBook(sortStatus);

            // 一時的なものを消す
            itemList.Clear();

            foreach (CompositionData.SkillBook data in listData.bookList)
            {
                // An entry passes when no attribute filter is set or when its attr is among the
                // checked toggles.
                if (this.filters.Count > 0 && filters.Contains(data.attr) == false)
                    continue;

                // 絞り込み判定.
                if (sortStatus.bookfilter != SortMenu.BOOKTYPE.NONE)
                {
                    // スキルが含まれていなくて、対象がスキルならスルー.
                    if ((sortStatus.bookfilter & SortMenu.BOOKTYPE.SKILL) == SortMenu.BOOKTYPE.NONE && data.type == CompositionData.BOOKTYPE.ACTION)
                        continue;
                    // Ability books are dropped when the filter lacks ABILITY, just as action
                    // books are dropped when it lacks SKILL. A NONE filter skips both checks.
                    if ((sortStatus.bookfilter & SortMenu.BOOKTYPE.ABILITY) == SortMenu.BOOKTYPE.NONE && data.type == CompositionData.BOOKTYPE.ABILITY)
                        continue;
                }

                itemList.Add(data);
            }

            // 一覧をスクロールビューに登録する.
            Commons.ScrollViewUtility.SetScrollView(bookScrollView, bookPrefab, itemList, OnInitializeBookItem, 16);

            // 数表示更新.
            charCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", listData.bookList.Count, listData.maxBook);
        }
        else
        {

            // Character containers are destroyed and created again on each rebuild.
            itemData.Clear();
            NGUITools.DestroyChildren(variableContent.transform);

            // height runs negative down the list, and each entry's pos is its bottom edge. For
            // example, sizes 200 and 180 give pos -200 and -380, which the Awake callbacks read.
            float height = 0.0f;

            // ソート.
            listData.SortCharacter(sortStatus);

            foreach (CharacterListData.Char data in listData.charList)
            {
                if (this.filters.Count > 0 && filters.Contains(data.attr) == false)
                    continue;

                // State and second name are recomputed for each shown entry so the text matches
                // the current sort type.
                data.UpdateState();

                // 表示用の二つ目の名前を取得する。
                data.sortDispParam = data.getSecondName(sortStatus.sortType);

                if (this.viewType == VIEWTYPE.LIST)
                {
                    data.size = CompositionCharItemFrame.GetHeight(data);
                    height -= data.size;
                    data.pos = height;
                }

                itemData.Add(data);
            }

            // The count shows the whole list against the maximum, not the filtered number.
            charCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", listData.charList.Count, listData.maxChar);
            // 各行の個数

            int rowNum = this.viewType == VIEWTYPE.ICON ? 5 : 1;

            {
                // 行数
                int index = this.itemData.Count / rowNum + (this.itemData.Count % rowNum > 0 ? 1 : 0);

                // 個数を設定します。
                variableContent.maxIndex = index;

                // 足りないなら作成する
                int createNum = Mathf.Min(index, 10);
                // Rows are the item count divided by items per row, rounded up: 12 characters at 5
                // per icon row give 2 + 1 = 3 rows, set as maxIndex. At most 10 containers are
                // built, and each is filled through OnInitializeItem.
                for (int i = 0; i < createNum; i++)
                {
                    // Each container gets rowNum slots. List rows are pivoted at the top with an
                    // itemHeight of 200.
                    ItemContainer container = ItemContainer.Create(variableContent.gameObject);
                    if (this.viewType == VIEWTYPE.LIST)
                    {
                        container.pivot = UIWidget.Pivot.Top;
                        container.itemHeight = 200.0f;
                    }
                    for (int j = 0; j < rowNum; j++)
                    {
                        if (this.viewType == VIEWTYPE.ICON)
                        {
                            var icon = container.AddItem<CharacterIcon>(container.gameObject, charaPrefab);
                            // Short and long taps both go to OnSelect, which either toggles the
                            // lock or opens details.
                            icon.onClickCallback = OnSelect;
                            icon.onClickLongCallback = OnSelect;
                        }
                        else
                        {
                            var icon = container.AddItem<CompositionCharItemFrame>(container.gameObject, listPrefab);
                            icon.onClickCallback = OnSelect;
                            icon.onClickLongCallback = OnSelect;
                            // Only list rows get the skill callback, which opens the skill detail.
                            icon.onClickSkillCallback = OnClickSkill;
                        }
                    }

                    container.ResetPosition();

                    // 初回描画分はこれで行う
                    OnInitializeItem(container.gameObject, 0, i);

                    // チュートリアル中の場合
                    if (MonoSingleton<ProtocolManager>.instance.isTutorial && firstContainer == null)
                    {
                        // Set only once: the first container created during a tutorial, which
                        // later rebuilds leave unchanged.
                        firstContainer = container;
                    }
                }

                // Arranges the containers for the current scroll position before the scroll view
                // is reset.
                variableContent.SortBasedOnScrollMovement();

                charaScrollView.ResetPosition();
            }
        }
    }

    /// <summary>
    /// 項目初期化
    /// </summary>
    public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
    {
        // カードを持たしてそこから取得する.
        ItemContainer container = obj.GetComponent<ItemContainer>();

        // 中身を取得する.
        int max = container.Count;
        // Fills one row: slot i of row realIdx shows itemData[max * realIdx + i], so row 2 with 5
        // slots shows entries 10 to 14. Slots past the end are hidden and their data cleared, so
        // the lock and rarity refreshes skip them.
        for (int i = 0; i < max; i++)
        {
            // 実際のインデックスを算出.
            int itemIndex = max * realIdx + i;

            if (this.viewType == VIEWTYPE.ICON)
            {
                var icon = container.Item<CharacterIcon>(i);
                if (itemIndex < this.itemData.Count)
                {
                    icon.gameObject.SetActive(true);

                    CharacterListData.Char data = this.itemData[itemIndex] as CharacterListData.Char;
                    icon.Init(data, iconAsset);

                    // 表示パラメータがある場合は再表示する.
                    if (string.IsNullOrEmpty(data.sortDispParam) == false)
                    {
                        icon.SetSecondName(data.sortDispParam);
                    }

                }
                else
                {
                    // 表示をOffにする.
                    icon.gameObject.SetActive(false);
                    icon.data = null;
                }
            }
            else
            {
                var icon = container.Item<CompositionCharItemFrame>(i);
                if (itemIndex < this.itemData.Count)
                {
                    icon.gameObject.SetActive(true);

                    CharacterListData.Char data = this.itemData[itemIndex] as CharacterListData.Char;
                    icon.Init(data, iconAsset);
                }
                else
                {
                    // 表示をOffにする.
                    icon.gameObject.SetActive(false);
                    icon.data = null;
                }
            }
        }
    }

    /// <summary>
    /// ロックボタンを押した
    /// </summary>
    public void OnPressLock() {
        // Only flips the mode and its labels; the list itself is not rebuilt.
        lockstate = !lockstate;
        UpdateLockStateLabel();
    }
    
    /// <summary>
    /// ロック状態を変更する動作.
    /// </summary>
    private void OnSelect(IconInterface item) {
        // Either icon kind can be tapped, so data is taken from whichever component exists. A tap
        // on neither does nothing.
        CharacterIconBase.Data data = null;
        CharacterIcon charaIcon = item.GetComponent<CharacterIcon>();
        CompositionCharItemFrame itemFrame = item.GetComponent<CompositionCharItemFrame>();
        if(charaIcon != null) {
            data = charaIcon.data;
        } else if(itemFrame != null) {
            data = itemFrame.data;
        }
        
        if(data != null) {
            if(lockstate) {
				var service = new ProtocolService.DefaultService();
				service.url  = "card/cardlock/";
				service.onRecieveResponse += OnReceiveSaveLockStatus;

				// ロック通信だけ別通信を使う
				lockCid = data.cid;
				service.request.param.Add("cid", lockCid);
				// Requests the inverse of the current flock, sent as an int here while the book
				// request sends a string. lockCid lets the response handler find the character.
				service.request.param.Add("flock", data.flock == 1 ? 0 : 1);

                service.isLoading = false;
                MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			    ProtocolManager.Request(service);
			} else {
				// Outside lock mode the tap opens the detail scene with this list as parent,
				// passing both mid and cid.
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, new CharacterDetailData.BootParam() {
                    parent = this,
                    mid = data.mid,
                    cid = data.cid,
                    enableGodUp = true,
                    enableCreateSkillbook = true,
                });
            }
        }
	}
    
    /// <summary>
    /// ロック変更が返ってきた
    /// </summary>
    public void OnReceiveSaveLockStatus(ProtocolService.ProtocolServiceBase service) {
        // Works like the book handler: a missing flock means unlocked, and the cid stored by
        // OnSelect picks the entry.
        MonoSingleton<SceneManager>.instance.HideLoading();
        var resobj = service.responseObject.param;
        int flock = 0;
        object objval;
        if ( resobj.TryGetValue("flock", out objval) ) {
            flock = int.Parse(objval.ToString());
        }
        OnChangeLockState(lockCid, flock == 1);
    }

    /// <summary>
    ///スキル詳細画面
    /// </summary>
    void OnClickSkill(CompositionCharItemFrame frame, Skill2 skill)
    {
        // Opens the detail of the skill tapped in a list row.
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillDetail, new SkillDetail.BootParam { skillId = skill.id });
    }

    /// <summary>
    /// Called by the book scroll view with realIndex into itemList. The click callback is assigned
    /// again on every init.
    /// </summary>
    void OnInitializeBookItem(GameObject obj, int wrapIndex, int realIndex) {
        var icon = obj.GetComponent<CompositionBook>();
        icon.Init(this.itemList[realIndex], iconAsset);
        icon.onClickIconCallback = OnSelectBook;
    }

    /// <summary>
    /// キャンセルボタン
    /// </summary>
    public void OnClickCancel() {
        // Removes this scene; the return button shares this action.
        MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CharacterList);
    }
    
    /// <summary>
    /// 戻るボタンが押された
    /// </summary>
    public void OnClickReturn() {
        OnClickCancel();
    }
    
    /// <summary>
    /// ソートメニューが押された
    /// </summary>
    public void OnClickSortMenu() {
        // The menu receives the current status and reports back through OnSelectedSort, which also
        // removes the menu scene.
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, new SortMenu.BootParam() {
            onSelected = OnSelectedSort,
            initStatus = this.sortStatus,
        });
    }

    /// <summary>
    /// 絞込みのチェックが変更された
    /// </summary>
    public void OnValueChange() {
        
        bool changeflag = false;

        // どの絞り込みが変更されたのか特定する.
        foreach (UIToggle toggle in toggles)
        {
            // Each toggle's name must parse as an integer attribute; int.Parse throws otherwise.
            int attr = int.Parse(toggle.name);

            if (toggle.value == true)
            {
                if (this.filters.Contains(attr) == false)
                {
                    this.filters.Add(attr);
                    changeflag = true;
                }
            }
            else
            {
                if (this.filters.Contains(attr))
                {
                    this.filters.Remove(attr);
                    changeflag = true;
                }
            }
        }

        // フィルターに変更があった場合は更新を行う.
        if (changeflag)
        {
            // Reuses the current sort to rebuild the list. OnSelectedSort also calls RemoveScene
            // for the sort menu on this path.
            OnSelectedSort(this.sortStatus);
        }
    }

    /// <summary>
    /// 並び替え情報にて並び替えを行う
    /// </summary>
    public void OnSelectedSort(SortMenu.Result result)
	{
        // A null result only removes the menu scene.
        if (result != null)
        {
            if (matType == Composition.MATTYPE.BOOK)
            {
                // A NONE choice falls back to rarity in descending order, changing the passed
                // result so the saved and displayed status match.
                if (result.bookType == SortMenu.BOO_KTYPE.NONE)
                {
                    result.bookType = SortMenu.BOO_KTYPE.RARE;
                    result.orderType = SortMenu.ORDER_TYPE.DESC;
                }
                listData.SortBook(result);
            }
            else
            {
                if (result.sortType == SortMenu.TYPE.NONE)
                {
                    result.sortType = SortMenu.TYPE.RARE;
                    result.orderType = SortMenu.ORDER_TYPE.DESC;
                }
                listData.SortCharacter(result);
            }

            // The result becomes the current status before saving, since SaveSortParam reads
            // sortStatus and matType.
            sortStatus = result;
            // ソートを保存する.
            SaveSortParam();


            // 一覧表示
            UpdateList();
        }
        // ソート情報削除.
        MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
    }

    /// <summary>
    /// キャラクターのレア度が変更された
    /// </summary>
    /// <param name="obj"></param>
    public void OnChangeCharacterRarity(object obj)
    {
        // Every entry with the detail's cid gets the new rare and maxlevel. newChar holds the last
        // match and replaces the data of the matching visible icon.
        CharacterDetailData.Detail detail = obj as CharacterDetailData.Detail;
        // データのレア度情報を更新する.
        CharacterListData.Char newChar = null;

        foreach(CharacterListData.Char data in listData.charList)
        {
            if(data.cid == detail.cid)
            {
                data.rare = detail.rare;
                data.maxlevel = detail.maxlevel;

                newChar = data;
            }
        }

        // 表示中の項目を更新する.
        foreach(Transform child in variableContent.childrens)
        {
            ItemContainer item = child.GetComponent<ItemContainer>();
            if(item != null)
            {
                if((viewType == VIEWTYPE.ICON)|| (matType == Composition.MATTYPE.BOOK))
                {
                    foreach(CharacterIcon icon in item.Items<CharacterIcon>())
                    {
                        if(icon.data != null && icon.data.cid == detail.cid)
                        {
                            icon.Init(newChar, iconAsset);
                            // 表示パラメータがある場合は再表示する.
                            if(string.IsNullOrEmpty(icon.data.sortDispParam) == false)
                            {
                                icon.SetSecondName(icon.data.sortDispParam);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    foreach(CompositionCharItemFrame icon in item.Items<CompositionCharItemFrame>())
                    {
                        if(icon.data != null && icon.data.cid == detail.cid)
                        {
                            icon.Init(newChar, iconAsset);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 表示フォーマットトのタイプが変更された.
    /// </summary>
    public void OnChangeViewType()
    {
        // Switches between icon and list view and rebuilds, since row count, slot type and row
        // height all depend on it.
        viewType = (viewType == VIEWTYPE.ICON) ? VIEWTYPE.LIST : VIEWTYPE.ICON;
        UpdateList();
    }
}
