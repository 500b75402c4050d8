/*
 * Runs the alchemy screen, where the player picks skill books to combine. Reload fetches the book
 * list from the card/alchemy/ endpoint, or reuses a result popup's data, and queues the icons to
 * load. OnLoadAsset then shows the screen, clears selections and filters, and builds a sorted,
 * filtered scroll list of AlchemyBook rows. Plus and minus presses on a row come to
 * OnSelectButton. UpdateData then puts each book into a colour group keyed by tid, and
 * UpdateMeters draws one meter per selected copy. Once every meter is filled, execute leads
 * through the confirm and result popups and back into Reload. Sort choices persist in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Alchemy : PopupParentInterface {
	[SerializeField] AssetBundleLoader loader;
	[SerializeField] GameObject main;
	[SerializeField] GameObject bookPrefab;
	[SerializeField] UIScrollView bookScrollView;
	[SerializeField] UILabel sortButtonLabel;
	[SerializeField] List<UIToggle> toggles = new List<UIToggle>();
	[SerializeField] List<UISprite> meters = new List<UISprite>();
	[SerializeField] AlchemyRewardPopup rewardPopup;
	[SerializeField] AlchemyConfirmPopup confirmPopup;
	[SerializeField] AlchemyResultPopup resultPopup;
	[SerializeField] Commons.LongTap execButton;
	[SerializeField] UILabel countLabel;

	CharacterIconAsset iconAsset;

	AlchemyData listData;
	SortMenu.Result sortStatus;
	UIScrollContent scrollContent;

	/// <summary>
	/// One colour group in the meter. A tid of -1 marks the slot as free. While assigned, it holds
	/// the books of one tid, and count sums their select values, so a book picked three times
	/// counts 3.
	/// </summary>
	public class ColorInfo {
		public long tid;
		public string name;
		public Color color;

		public string title = string.Empty;

		public List<AlchemyBookData> books;

		public ColorInfo(string name, Color color) {
			this.tid = -1;
			this.name = name;
			this.color = color;
			this.books = new List<AlchemyBookData>();
		}

		public void Clear() {
			tid = -1;
			books.Clear();
		}

		public void Add(AlchemyBookData book) {
			if (!books.Contains(book)) {
				books.Add(book);
			}
		}

		public void Remove(AlchemyBookData book) {
			if (books.Contains(book)) {
				books.Remove(book);
			}
		}

		public bool Contains(AlchemyBookData book) {
			return books.Contains(book);
		}

		public int count {
			get {
				int score = 0;
				foreach (var book in books) {
					score += book.select;
				}
				return score;
			}
		}
	}

	List<int> filters = new List<int>();
	List<AlchemyBookData> itemList = new List<AlchemyBookData>();
	/// <summary>
	/// Groups in use, in the order they were first assigned. The meters and the confirm popup's
	/// rate rows follow this order.
	/// </summary>
	List<ColorInfo> collist = new List<ColorInfo>();
	/// <summary>
	/// Fixed pool of groups. Index 0 is used for books with tid 0, and indices 1 to 10 go to other
	/// tids in order of first selection, so at most ten distinct nonzero tids hold a colour at
	/// once.
	/// </summary>
	List<ColorInfo> colinfo = new List<ColorInfo>() {
		new ColorInfo("g0", new Color32(168, 204, 218, 255)),
		new ColorInfo("g1", new Color32(218, 17, 17, 255)),
		new ColorInfo("g2", new Color32(247, 144, 10, 255)),
		new ColorInfo("g3", new Color32(255, 234, 2, 255)),
		new ColorInfo("g4", new Color32(132, 223, 24, 255)),
		new ColorInfo("g5", new Color32(52, 167, 181, 255)),
		new ColorInfo("g6", new Color32(24, 51, 255, 255)),
		new ColorInfo("g7", new Color32(37, 0, 142, 255)),
		new ColorInfo("g8", new Color32(134, 10, 221, 255)),
		new ColorInfo("g9", new Color32(255, 73, 155, 255)),
		new ColorInfo("g10", new Color32(254, 183, 255, 255))
	};

	/// <summary>
	/// Keys are prefixed with the scene id, so the sort choice is stored per scene.
	/// </summary>
	string sortBookKey {
		get { return GetComponentInParent<SceneRoot>().sceneId + ":BookSort"; }
	}

	string orderBookKey {
		get { return GetComponentInParent<SceneRoot>().sceneId + ":BookOrder"; }
	}

	void Awake() {
		main.gameObject.SetActive(false);

		scrollContent = bookScrollView.GetComponent<UIScrollContent>();

		iconAsset = new CharacterIconAsset(loader);
	}

	public void OnStartScene(System.Object param) {
		LoadSortParam();
		Reload();
	}

	/// <summary>
	/// With no data, it requests the list from the server and continues in OnReceiveCharList. With
	/// data, it uses that data directly and queues each book's icon where mid is nonzero. Both
	/// paths show the loading overlay and end in loader.Load.
	/// </summary>
	private void Reload(AlchemyData data = null) {
		if (data == null) {
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = @"card/alchemy/";
			service.onRecieveResponse += OnReceiveCharList;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		} else {
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			loader.Clear();
			listData = data;
			foreach(var book in listData.bookList) {
				if (book.mid != 0) {
					iconAsset.AddLoadMasterId (book.mid);
				}
			}
			loader.Load(true);
		}
	}

	public void OnReceiveCharList(ProtocolService.ProtocolServiceBase service) {
		loader.Clear();
		// The AlchemyData constructor queues each book's icon itself, so no loop is needed here.
		listData = new AlchemyData(service.responseObject.param, iconAsset);

		loader.Load(true);
	}

	public void OnLoadAsset() {
		main.gameObject.SetActive(true);

		// Selections and attribute filters are dropped on every load, so the screen always starts
		// with nothing picked.
		ResetData();
		filters.Clear();
		foreach (var toggle in toggles) {
			toggle.value = false;
		}
		UpdateList();

		MonoSingleton<SceneManager>.instance.HideLoading(0f);
	}

	public void LoadSortParam() {
		sortStatus = new SortMenu.Result(SortMenu.MODE.ALCHEMY);
		// Falls back to rarity, descending, when nothing has been saved yet.
		sortStatus.bookType = (SortMenu.BOO_KTYPE)PlayerPrefs.GetInt(sortBookKey, (int)SortMenu.BOO_KTYPE.RARE);
		sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderBookKey, (int)SortMenu.ORDER_TYPE.DESC);
	}

	public void SaveSortParam() {
		if (sortStatus == null) {
			return;
		}
		PlayerPrefs.SetInt(sortBookKey, (int)sortStatus.bookType);
		PlayerPrefs.SetInt(orderBookKey, (int)sortStatus.orderType);
	}

	public void UpdateList() {
		sortButtonLabel.text = SortMenu.Utility.getSortString(sortStatus);
		scrollContent.ResetAll();
		listData.SortBook(sortStatus);
		itemList.Clear();
		foreach (var book in listData.bookList) {
			// An empty filter list lets every attribute through.
			if (filters.Count > 0 && !filters.Contains(book.attr)) {
				continue;
			}
			// A tid of 0 counts as NORMAL and any other tid as EVENT; a book is skipped when its
			// kind's flag is off.
			if (sortStatus.alchemyfilter != SortMenu.ALCHEMYTYPE.ALL) {
				if ((sortStatus.alchemyfilter & SortMenu.ALCHEMYTYPE.NORMAL) == 0 && book.tid == 0) {
					continue;
				}
				if ((sortStatus.alchemyfilter & SortMenu.ALCHEMYTYPE.EVENT) == 0 && book.tid != 0) {
					continue;
				}
			}
			itemList.Add(book);
		}
		scrollContent.onInitializeItem = new UIScrollContent.OnInitializeItem (OnInitializeItem);
		scrollContent.minIndex = 0;
		// Stays 0 for an empty list, so the range is never negative.
		scrollContent.maxIndex = itemList.Count > 0 ? itemList.Count - 1 : 0;
		// At most 16 row objects are built. Each one is filled from itemList by index through
		// OnInitializeItem, the same handler given to the scroll content.
		int count = System.Math.Min(itemList.Count, 16);
		var popuplayer = LayerMask.NameToLayer("Popup");
		for (int i = 0; i < count; i++) {
			GameObject obj = NGUITools.AddChild(bookScrollView.gameObject, bookPrefab);
			NGUITools.SetChildLayer(obj.transform, popuplayer);
			AlchemyBook aBook = obj.GetComponent<AlchemyBook>();
			aBook.onClickButtonCallback = OnSelectButton;
			aBook.onClickIconCallback = OnSelectIcon;
			aBook.onClickSkillCallback = OnSelectSkill;
			OnInitializeItem (obj, 0, i);
		}
		scrollContent.SortBasedOnScrollMovement ();
		bookScrollView.ResetPosition();

		UpdateMeters();
	}

	public void OnSelectButton(AlchemyBook icon, int num) {
		if (icon.IsDisable()) {
			return;
		}

		// The total covers all books, not just the filtered ones. A change that would leave the
		// range 0 to meters.Count is dropped: with 10 meters already full, a further plus leaves
		// data.select unchanged.
		int sum = 0;
		foreach (var book in listData.bookList) {
			sum += book.select;
		}
		sum += num;
		if (sum < 0 || sum > meters.Count) {
			return;
		}

		UpdateData(icon.data, num);
	}

	/// <summary>
	/// Applies the change, then finds or creates the book's group. For example, if the first pick
	/// is a book with tid 5, it takes free slot colinfo[1]. A later book with tid 8 takes
	/// colinfo[2], and another tid 5 book joins colinfo[1].
	/// </summary>
	private void UpdateData(AlchemyBookData data, int num) {
		data.select += num;
		ColorInfo ci = null;
		foreach (var info in collist) {
			if (info.tid == data.tid) {
				ci = info;
				break;
			}
		}
		// A group is created only on a positive selection. If all ten nonzero slots are taken, ci
		// stays null and the book keeps its colour.
		if (ci == null && data.select > 0) {
			if (data.tid > 0) {
				for (int i = 1; i < colinfo.Count; i++) {
					var info = colinfo [i];
					if (info.tid < 0) {
						ci = info;
						ci.tid = data.tid;
                        ci.title = data.table_name;

                        collist.Add(info);
						break;
					}
				}
			} else {
				ci = colinfo [0];
				ci.tid = data.tid;
				ci.title = Localization.Get ("CMPS_ALCHEMY_NORMAL");

                collist.Add(ci);
			}
		}
		if (ci != null) {
			if (data.select > 0) {
				ci.Add (data);
			} else {
				ci.Remove (data);
			}
			// When the group's total reaches zero, the group is released with tid back to -1 so
			// another tid can use the slot, and the book's highlight reverts to white.
			if (ci.count <= 0) {
				collist.Remove (ci);
				ci.Clear ();
				data.color = Color.white;
			} else {
				data.color = ci.color;
			}
		}

        UpdateMeters();
	}

	/// <summary>
	/// Fills meters in collist order. With groups A at count 2 and B at count 3, meters 0 and 1 get
	/// A's sprite, meters 2 to 4 get B's, and the rest are hidden.
	/// </summary>
	void UpdateMeters() {
		int count = 0;
		for (int i = 0; i < collist.Count; i++) {
			var color = collist [i];
			for (int j = 0, max = color.count; j < max; j++) {
				if (count < meters.Count) {
					var meter = meters [count];
					meter.gameObject.SetActive (true);
					meter.spriteName = color.name;
					count++;
				}
			}
		}
		for (int i = count; i < meters.Count; i++) {
			meters [i].gameObject.SetActive (false);
		}

		countLabel.text = string.Format ("{0}/10", count);
		// Execute is enabled only when every meter is filled.
		execButton.isEnabled = (count >= meters.Count);
	}

	public void OnSelectIcon(AlchemyBook icon) {
		MonoSingleton<SceneManager>.instance.AddScene(
			SceneId.SkillBookDetail,
			new SkillBookDetail.Param(icon.data.skillid, this, false, false));
	}

	/// <summary>
	/// Changing a book's lock state from the detail scene clears its selection. UpdateData with 0
	/// then drops the book from its group and refreshes the meters, and every row redraws to show
	/// the new state.
	/// </summary>
	public override void OnChangeBookLockState(int skillid, bool lockState) {
		AlchemyBookData abd = null;
		foreach (var book in listData.bookList) {
			if (book.skillid == skillid) {
				book.flock = lockState ? 1 : 0;
				book.select = 0;
				abd = book;
				break;
			}
		}

		if (abd != null) {
			UpdateData(abd, 0);
		}
		ItemRedraw ();
	}

	void ItemRedraw() {
		foreach (Transform gob in scrollContent.childrens) {
			AlchemyBook acb = gob.GetComponent<AlchemyBook>();
			if (acb != null) {
				acb.Redraw();
			}
		}
	}

	public void OnSelectSkill(AlchemyBook icon) {
		rewardPopup.Show(icon.data.tid);
	}

	void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex) {
		obj.GetComponent<AlchemyBook>().Init(itemList[realIndex], iconAsset);
	}

	public void OnClickExecute() {
		confirmPopup.Show (listData.bookList, iconAsset, collist, OnClosedConfirm);
	}

	/// <summary>
	/// Only a "yes" result moves on to the result popup.
	/// </summary>
	void OnClosedConfirm(System.Object obj) {
		if (obj.ToString() == "yes") {
			resultPopup.Show (listData.bookList, OnClosedResult);
		}
	}

	/// <summary>
	/// If resultData is null, Reload falls back to a fresh server request.
	/// </summary>
	void OnClosedResult(System.Object obj) {
		ResetData();

		Reload(resultPopup.resultData);
	}

	/// <summary>
	/// Frees every colour slot, so the next selection starts again from slot 1, or slot 0 for tid
	/// 0.
	/// </summary>
	void ResetData() {
		foreach (var book in listData.bookList) {
			book.select = 0;
		}
		foreach (var color in colinfo) {
			color.Clear();
		}
		collist.Clear();
	}

	public void OnClickClear() {
		ResetData ();
		UpdateMeters ();
		ItemRedraw();
	}

	public void OnClickCancel() {
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Alchemy);
	}

	public void OnClickReturn() {
		OnClickCancel();
	}

	public void OnClickSortMenu() {
		SortMenu.BootParam aParam = new SortMenu.BootParam();
		aParam.onSelected = OnSelectedSort;
		aParam.initStatus = sortStatus;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, aParam);
	}

	/// <summary>
	/// Each toggle's name must parse as an integer attribute value, or int.Parse throws. The list
	/// is rebuilt only when the filter set actually changed.
	/// </summary>
	public void OnValueChange() {
		var isChanged = false;
		foreach (var toggle in toggles) {
			var val = int.Parse(toggle.name);
			if (toggle.value) {
				if (!filters.Contains(val)) {
					filters.Add(val);
					isChanged = true;
				}
			} else {
				if (filters.Contains(val)) {
					filters.Remove(val);
					isChanged = true;
				}
			}
		}
		if (isChanged) {
			OnSelectedSort(sortStatus);
		}
	}

	/// <summary>
	/// A null result just closes the sort menu. Otherwise the choice is saved and the list rebuilt.
	/// </summary>
	public void OnSelectedSort(SortMenu.Result result) {
		if (result != null) {
			if (result.bookType == SortMenu.BOO_KTYPE.NONE) {
				// スキルの並べ替え不可は星順降順をデフォルトにする
				result.bookType = SortMenu.BOO_KTYPE.RARE;
				result.orderType = SortMenu.ORDER_TYPE.DESC;
			}
			listData.SortBook(result);

			sortStatus = result;
			SaveSortParam();
			UpdateList();
		}
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
	}
}
