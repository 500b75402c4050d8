/*
 * Runs the alchemy screen: it fetches the player's skill books from the server, shows them in a
 * filtered and sorted scroll list, and lets the player pick copies until every meter slot is
 * filled. Picks flow from each AlchemyBook row's spinner through UpdateData, which groups picked
 * books by tid into ColorInfo slots listed in collist. UpdateMeters then paints one meter per
 * picked copy from those groups. Confirming opens the confirm popup, then the result popup, and
 * the result data is fed back through Reload. listData must already be set by Reload before any
 * method that walks bookList runs.
 */
namespace Alchemy
{
    using Commons;
    using CompositionData;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class Alchemy : PopupParentInterface
    {
        [SerializeField]
        private AssetBundleLoader loader;
        [SerializeField]
        private GameObject main;
        [SerializeField]
        private List<UIToggle> toggles = new List<UIToggle>();
        [SerializeField]
        private List<UISprite> meters = new List<UISprite>();
        [SerializeField]
        private List<GameObject> categorySelectGroups = new List<GameObject>();
        [SerializeField]
        private List<GameObject> lockModeDescGroups = new List<GameObject>();
        [SerializeField]
        private UIScrollView bookScrollView;
        [SerializeField]
        private GameObject bookPrefab;
        [SerializeField]
        private UILabel sortButtonLabel;
        [SerializeField]
        private AlchemyRewardPopup rewardPopup;
        [SerializeField]
        private AlchemyConfirmPopup confirmPopup;
        [SerializeField]
        private AlchemyResultPopup resultPopup;
        [SerializeField]
        private LongTap execButton;
        [SerializeField]
        private UILabel countLabel;
        [SerializeField]
        private UILabel lockModeButtonLabel;
        private CharacterIconAsset iconAsset;
        private AlchemyData listData;
        /// <summary>
        /// Attribute ids taken from the names of the switched-on toggles; an empty list means no
        /// attribute filter.
        /// </summary>
        private List<int> filters = new List<int>();
        private SortMenu.Result sortStatus;
        private List<AlchemyBookData> itemList = new List<AlchemyBookData>();
        private UIScrollContent scrollContent;
        /// <summary>
        /// ColorInfo groups in use, in the order they first got a pick; this order drives the
        /// meters and the confirm popup's rate rows.
        /// </summary>
        private List<ColorInfo> collist = new List<ColorInfo>();
        /// <summary>
        /// When true, tapping a book icon asks the server to toggle that book's lock instead of
        /// opening the detail scene.
        /// </summary>
        private bool isLockMode;
        /// <summary>
        /// Skill id of the lock request in flight; its response callback reads it from here.
        /// </summary>
        private int lockSkillid;
        /// <summary>
        /// Fixed pool of eleven groups: entry 0 serves every book with tid 0 or less, and entries 1
        /// to 10 go one per distinct positive tid, so at most ten such tids have a color at once.
        /// </summary>
        private List<ColorInfo> colinfo = new List<ColorInfo>{
                new ColorInfo("g0", new Color32(0xa8, 0xcc, 0xda, 0xff)),
                new ColorInfo("g1", new Color32(0xda, 0x11, 0x11, 0xff)),
                new ColorInfo("g2", new Color32(0xf7, 0x90, 0x0a, 0xff)),
                new ColorInfo("g3", new Color32(0xff, 0xea, 2, 0xff)),
                new ColorInfo("g4", new Color32(0x84, 0xdf, 0x18, 0xff)),
                new ColorInfo("g5", new Color32(0x34, 0xa7, 0xb5, 0xff)),
                new ColorInfo("g6", new Color32(0x18, 0x33, 0xff, 0xff)),
                new ColorInfo("g7", new Color32(0x25, 0, 0x8e, 0xff)),
                new ColorInfo("g8", new Color32(0x86, 10, 0xdd, 0xff)),
                new ColorInfo("g9", new Color32(0xff, 0x49, 0x9b, 0xff)),
                new ColorInfo("g10", new Color32(0xfe, 0xb7, 0xff, 0xff))
            };

        private void Awake()
        {
            // Stays hidden until OnLoadAsset shows it.
            this.main.gameObject.SetActive(false);
            this.scrollContent = this.bookScrollView.GetComponent<UIScrollContent>();
            this.iconAsset = new CharacterIconAsset(this.loader);
        }

        /// <summary>
        /// Applies a lock change from the server: the book's pick drops to zero, and UpdateData
        /// with a delta of 0 takes it out of its color group and refreshes the meters. Every
        /// visible row then redraws to show the new lock state.
        /// </summary>
        public override void OnChangeBookLockState(int skillid, bool lockState)
        {
            AlchemyBookData data = null;
            foreach (AlchemyBookData data2 in this.listData.bookList)
            {
                if (data2.skillid == skillid)
                {
                    data2.flock = !lockState ? 0 : 1;
                    data2.select = 0;
                    data = data2;
                    break;
                }
            }
            if (data != null)
            {
                this.UpdateData(data, 0);
            }
            this.ItemRedraw();
        }

        /// <summary>
        /// Sends the opposite of the book's current flock. The loading indicator stays up until the
        /// response arrives.
        /// </summary>
        public void ChangeSkillBookLockState(SkillBook data)
        {
            this.lockSkillid = data.skillid;
            ProtocolService.DefaultService request1 = new ProtocolService.DefaultService();
            request1.url = "card/skilllock/";
            request1.request.param.Add("skillid", this.lockSkillid);
            request1.request.param.Add("flock", (data.flock == 1) ? "0" : "1");
            request1.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response) {
                int flock = 0;
                SceneManager.instance.HideLoading(0f, false);
                object obj2 = null;
                // A response without flock leaves it at 0, so the book is then treated as
                // unlocked.
                if (response.responseObject.param.TryGetValue("flock", out obj2))
                {
                    flock = int.Parse(obj2.ToString());
                }
                this.OnChangeBookLockState(this.lockSkillid, flock == 1);
            };
            request1.isLoading = false;
            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
            ProtocolManager.Request(request1);
        }

        private void OnClosedConfirm(object obj)
        {
            // Only a "yes" answer goes on to the result popup; any other answer keeps the current
            // picks.
            if (obj.ToString() == "yes")
            {
                this.resultPopup.Show(this.listData.bookList, new UIPopup.Callback(this.OnClosedResult));
            }
        }

        /// <summary>
        /// Copies each picked count into the result book with the same skillid as
        /// beforeSelectedCount, then clears the old picks and reloads from the result data without
        /// a new server request.
        /// </summary>
        private void OnClosedResult(object obj)
        {
            foreach (AlchemyBookData newData in Enumerable.Where<AlchemyBookData>(this.listData.bookList, b => b.select > 0))
            {
                AlchemyBookData resultBook = Enumerable.FirstOrDefault<AlchemyBookData>(this.resultPopup.resultData.bookList, b => b.skillid == newData.skillid);
                if (resultBook != null)
                {
                    resultBook.beforeSelectedCount = newData.select;
                }
            }
            // ResetData walks the old listData, so it has to run before Reload replaces it.
            this.ResetData();
            this.Reload(this.resultPopup.resultData);
        }

        public void OnClickCancel()
        {
            SceneManager.instance.RemoveScene(SceneId.Alchemy);
        }

        public void OnClickClear()
        {
            this.ResetData();
            this.UpdateMeters();
            this.ItemRedraw();
        }

        public void OnClickExecute()
        {
            this.confirmPopup.Show(this.listData.bookList, this.iconAsset, this.collist, new UIPopup.Callback(this.OnClosedConfirm));
        }

        public void OnClickReturn()
        {
            this.OnClickCancel();
        }

        public void OnClickSortMenu()
        {
            SortMenu.BootParam param1 = new SortMenu.BootParam();
            param1.onSelected = new SortMenu.OnSelectedCallback(this.OnSelectedSort);
            param1.initStatus = this.sortStatus;
            SceneManager.instance.AddScene(SceneId.SortMenu, param1);
        }

        /// <summary>
        /// Shows the screen with no picks and no attribute filters. It reads listData, so it has to
        /// come after Reload has set it.
        /// </summary>
        public void OnLoadAsset()
        {
            this.main.gameObject.SetActive(true);
            this.ResetData();
            this.filters.Clear();
            foreach (UIToggle toggle in this.toggles)
            {
                toggle.value = false;
            }
            this.UpdateList();
            SceneManager.instance.HideLoading(0f, false);
        }

        private void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
        {
            AlchemyBook component = obj.GetComponent<AlchemyBook>();
            component.Init(this.itemList[realIndex], this.iconAsset);
        }

        /// <summary>
        /// A null result leaves the sort unchanged; the sort menu scene is removed either way.
        /// </summary>
        public void OnSelectedSort(SortMenu.Result result)
        {
            if (result != null)
            {
                // A result with no book type falls back to rarity, descending.
                if (result.bookType == SortMenu.BOO_KTYPE.NONE)
                {
                    result.bookType = SortMenu.BOO_KTYPE.RARE;
                    result.orderType = SortMenu.ORDER_TYPE.DESC;
                }
                this.listData.SortBook(result);
                this.sortStatus = result;
                this.SaveSortParam();
                this.UpdateList();
            }
            SceneManager.instance.RemoveScene(SceneId.SortMenu);
        }

        public void OnStartScene(object param)
        {
            this.LoadSortParam();
            this.Reload(null);
        }

        /// <summary>
        /// Branches on the mode before the flip at the end: leaving lock mode shows the category
        /// selectors, and entering it shows the lock descriptions and relabels the button.
        /// </summary>
        public void OnTapLockModeButton()
        {
            if (this.isLockMode)
            {
                this.lockModeButtonLabel.text = Localization.Get("CMN_LOCKMODE_TITLE");
                this.categorySelectGroups.ForEach(delegate (GameObject g) {
                    g.SetActive(true);
                });
                this.lockModeDescGroups.ForEach(delegate (GameObject g) {
                    g.SetActive(false);
                });
            }
            else
            {
                this.lockModeButtonLabel.text = Localization.Get("CMPS_ALCHEMY_LOCKMODE_FINISH");
                this.categorySelectGroups.ForEach(delegate (GameObject g) {
                    g.SetActive(false);
                });
                this.lockModeDescGroups.ForEach(delegate (GameObject g) {
                    g.SetActive(true);
                });
            }
            this.isLockMode = !this.isLockMode;
        }

        /// <summary>
        /// Each toggle's name is parsed as an int attribute id, so names must be numeric. filters
        /// is brought in line with the switched-on toggles, and the list is re-sorted and rebuilt
        /// only if something changed.
        /// </summary>
        public void OnValueChange()
        {
            bool flag = false;
            foreach (UIToggle toggle in this.toggles)
            {
                int num = int.Parse(toggle.name);
                if (!toggle.value)
                {
                    if (this.filters.Contains(num))
                    {
                        this.filters.Remove(num);
                        flag = true;
                    }
                }
                else if (!this.filters.Contains(num))
                {
                    this.filters.Add(num);
                    flag = true;
                }
            }
            if (flag)
            {
                this.OnSelectedSort(this.sortStatus);
            }
        }

        /// <summary>
        /// With null it fetches the book list from the server and builds listData in the response.
        /// With data it reuses that data and queues each nonzero mid for icon loading. Both paths
        /// start loader.Load.
        /// </summary>
        private void Reload(AlchemyData data = null)
        {
            if (data == null)
            {
                ProtocolService.DefaultService request1 = new ProtocolService.DefaultService();
                request1.url = "card/alchemy/";
                request1.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response) {
                    this.loader.Clear();
                    this.listData = new AlchemyData(response.responseObject.param, this.iconAsset);
                    this.loader.Load(true);
                };
                request1.isLoading = false;
                ProtocolManager.Request(request1);
                SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
            }
            else
            {
                SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
                this.loader.Clear();
                this.listData = data;
                foreach (AlchemyBookData newData in this.listData.bookList)
                {
                    if (newData.mid != 0L)
                    {
                        this.iconAsset.AddLoadMasterId(newData.mid);
                    }
                }
                this.loader.Load(true);
            }
            // Setting true and then toggling always leaves the screen out of lock mode, with the
            // category selectors shown.
            this.isLockMode = true;
            this.OnTapLockModeButton();
        }

        /// <summary>
        /// Zeroes every pick and frees every color slot by setting its tid back to -1.
        /// </summary>
        private void ResetData()
        {
            foreach (AlchemyBookData newData in this.listData.bookList)
            {
                newData.select = 0;
            }
            foreach (ColorInfo newData2 in this.colinfo)
            {
                newData2.Clear();
            }
            this.collist.Clear();
        }

        /// <summary>
        /// Each value defaults to 1 when no preference is stored yet. The keys include the scene
        /// id.
        /// </summary>
        public void LoadSortParam()
        {
            this.sortStatus = new SortMenu.Result(SortMenu.MODE.ALCHEMY);
            this.sortStatus.bookType = (SortMenu.BOO_KTYPE) PlayerPrefs.GetInt(this.sortBookKey, 1);
            this.sortStatus.orderType = (SortMenu.ORDER_TYPE) PlayerPrefs.GetInt(this.orderBookKey, 1);
        }

        public void SaveSortParam()
        {
            if (this.sortStatus != null)
            {
                PlayerPrefs.SetInt(this.sortBookKey, (int) this.sortStatus.bookType);
                PlayerPrefs.SetInt(this.orderBookKey, (int) this.sortStatus.orderType);
            }
        }

        /// <summary>
        /// Re-sorts listData, rebuilds itemList under the current filters, recreates the row
        /// objects with their callbacks, and repaints the meters.
        /// </summary>
        public void UpdateList()
        {
            this.sortButtonLabel.text = SortMenu.Utility.getSortString(this.sortStatus);
            this.scrollContent.ResetAll();
            this.listData.SortBook(this.sortStatus);
            this.itemList.Clear();
            foreach (AlchemyBookData newData in this.listData.bookList)
            {
                // Picked books are always listed, so filtering never hides a pick.
                if (0 < newData.select)
                {
                    this.itemList.Add(newData);
                    continue;
                }
                if ((this.filters.Count != 0) && !this.filters.Contains(newData.attr))
                {
                    continue;
                }
                // alchemyfilter is a flag set: NORMAL keeps books with tid 0 and EVENT keeps books
                // with a nonzero tid. With both flags set, neither test skips a book.
                if (this.sortStatus.alchemyfilter != SortMenu.ALCHEMYTYPE.NONE)
                {
                    if (((this.sortStatus.alchemyfilter & SortMenu.ALCHEMYTYPE.NORMAL) == SortMenu.ALCHEMYTYPE.NONE) && (newData.tid == 0L))
                    {
                        continue;
                    }
                    if (((this.sortStatus.alchemyfilter & SortMenu.ALCHEMYTYPE.EVENT) == SortMenu.ALCHEMYTYPE.NONE) && (newData.tid != 0L))
                    {
                        continue;
                    }
                }
                this.itemList.Add(newData);
            }
            this.scrollContent.onInitializeItem = new UIScrollContent.OnInitializeItem(this.OnInitializeItem);
            this.scrollContent.minIndex = 0;
            // An empty list still gets the index range 0 to 0.
            this.scrollContent.maxIndex = (this.itemList.Count <= 0) ? 0 : (this.itemList.Count - 1);
            // At most 16 row objects are created here, each bound to item i. onInitializeItem is
            // set above for binding other indices.
            int count = Math.Min(this.itemList.Count, 0x10);
            int layer = LayerMask.NameToLayer("Popup");
            for (int i = 0; i < count; i++)
            {
                GameObject obj = NGUITools.AddChild(this.bookScrollView.gameObject, this.bookPrefab);
                NGUITools.SetChildLayer(obj.transform, layer);
                AlchemyBook component = obj.GetComponent<AlchemyBook>();
                // num is the spinner delta. The new total over all books must stay between 0 and
                // meters.Count: with 10 meters and 9 picked, +2 is refused and +1 is accepted.
                // Clicks on disabled rows are ignored.
                component.onClickButtonCallback = delegate (AlchemyBook clicked, int num) {
                    if (clicked.IsDisable())
                    {
                        return;
                    }
                    int total = 0;
                    foreach (AlchemyBookData book in this.listData.bookList)
                    {
                        total += book.select;
                    }
                    total += num;
                    if ((total < 0) || (total > this.meters.Count))
                    {
                        return;
                    }
                    this.UpdateData(clicked.data, num);
                };
                // The icon tap's action depends on isLockMode at the time of the tap.
                component.onClickIconCallback = delegate (AlchemyBook clicked) {
                    if (this.isLockMode)
                    {
                        this.ChangeSkillBookLockState(clicked.data);
                    }
                    else
                    {
                        SceneManager.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(clicked.data.skillid, this, false, false));
                    }
                };
                component.onClickSkillCallback = delegate (AlchemyBook clicked) {
                    this.rewardPopup.Show(clicked.data.tid);
                };
                this.OnInitializeItem(obj, 0, i);
            }
            this.scrollContent.SortBasedOnScrollMovement();
            this.bookScrollView.ResetPosition();
            this.UpdateMeters();
        }

        /// <summary>
        /// Paints one meter per picked copy, group by group, in collist order. Example with 10
        /// meters: a normal group with count 3 and an event group with count 2 light meters 0–2 and
        /// 3–4 with their sprites, hide meters 5–9, and leave execute disabled.
        /// </summary>
        private void UpdateMeters()
        {
            int index = 0;
            for (int i = 0; i < this.collist.Count; i++)
            {
                ColorInfo info = this.collist[i];
                int count = info.count;
                int j = 0;
                while (j < count)
                {
                    if (index < this.meters.Count)
                    {
                        UISprite local2 = this.meters[index];
                        local2.gameObject.SetActive(true);
                        local2.spriteName = info.name;
                        index++;
                    }
                    j++;
                }
            }
            for (int k = index; k < this.meters.Count; k++)
            {
                this.meters[k].gameObject.SetActive(false);
            }
            this.countLabel.text = string.Format("{0}/10", index);
            // Execute is enabled only once every meter is filled.
            this.execButton.isEnabled = index >= this.meters.Count;
        }

        /// <summary>
        /// Applies a pick delta to a book and keeps its color group in step: it finds the group by
        /// tid, claims a slot if needed, adds or removes the book, and frees the group when its
        /// count reaches zero.
        /// </summary>
        private void UpdateData(AlchemyBookData data, int num)
        {
            data.select += num;
            ColorInfo info = null;
            foreach (ColorInfo current in this.collist)
            {
                if (current.tid == data.tid)
                {
                    info = current;
                    break;
                }
            }
            // A new group is claimed only when the book now has a pick and no group holds its tid
            // yet.
            if ((info == null) && (data.select > 0))
            {
                if (data.tid <= 0L)
                {
                    info = this.colinfo[0];
                    info.tid = data.tid;
                    info.title = Localization.Get("CMPS_ALCHEMY_NORMAL");
                    this.collist.Add(info);
                }
                else
                {
                    // The first free slot from index 1 is taken; if all ten are in use, info stays
                    // null and the book gets no group or color.
                    int index = 1;
                    while (index < this.colinfo.Count)
                    {
                        ColorInfo local2 = this.colinfo[index];
                        if (local2.tid < 0L)
                        {
                            info = local2;
                            info.tid = data.tid;
                            info.title = data.table_name;
                            this.collist.Add(info);
                            break;
                        }
                        index++;
                    }
                }
            }
            if (info != null)
            {
                if (data.select > 0)
                {
                    info.Add(data);
                }
                else
                {
                    info.Remove(data);
                }
                // count adds up the picks of the group's books, so the slot is freed once none
                // remain and can go to another tid.
                if (info.count <= 0)
                {
                    this.collist.Remove(info);
                    info.Clear();
                    data.color = Color.white;
                }
                else
                {
                    data.color = info.color;
                }
            }
            this.UpdateMeters();
        }

        /// <summary>
        /// Refreshes the existing rows from their bound data without rebuilding the list.
        /// </summary>
        private void ItemRedraw()
        {
            foreach (Transform transform in this.scrollContent.childrens)
            {
                AlchemyBook component = transform.GetComponent<AlchemyBook>();
                if (component != null)
                {
                    component.Redraw();
                }
            }
        }

        /// <summary>
        /// Needs a SceneRoot above this object in the hierarchy.
        /// </summary>
        private string sortBookKey
        {
            get
            {
                return (base.GetComponentInParent<SceneRoot>().sceneId.ToString() + ":BookSort");
            }
        }

        private string orderBookKey
        {
            get
            {
                return (base.GetComponentInParent<SceneRoot>().sceneId.ToString() + ":BookOrder");
            }
        }

        /// <summary>
        /// One color slot, held by a single tid while any of its books is picked; tid -1 marks the
        /// slot as free.
        /// </summary>
        public class ColorInfo
        {
            public long tid = -1L;
            public string name;
            public Color color;
            public List<AlchemyBookData> books;
            public string title = string.Empty;

            public ColorInfo(string name, Color color)
            {
                this.name = name;
                this.color = color;
                this.books = new List<AlchemyBookData>();
            }

            /// <summary>
            /// Adding the same book twice has no effect.
            /// </summary>
            public void Add(AlchemyBookData book)
            {
                if (!this.books.Contains(book))
                {
                    this.books.Add(book);
                }
            }

            public bool Contains(AlchemyBookData book)
            {
                return this.books.Contains(book);
            }

            public void Clear()
            {
                this.tid = -1L;
                this.books.Clear();
            }

            public void Remove(AlchemyBookData book)
            {
                if (this.books.Contains(book))
                {
                    this.books.Remove(book);
                }
            }

            /// <summary>
            /// Sum of picks, not number of books: two books picked 2 and 1 give 3.
            /// </summary>
            public int count
            {
                get
                {
                    int num = 0;
                    foreach (AlchemyBookData newData in this.books)
                    {
                        num += newData.select;
                    }
                    return num;
                }
            }
        }
    }
}
