/*
 * Runs the accessory selling panel. It fetches the sellable list from the server, builds scroll
 * icons in a sort order kept in PlayerPrefs, lets the player mark up to MAX_SELECT items by
 * tapping or by rarity filter, and shows their summed price. The list fetch and SellAccessoryList
 * share one response handler. That handler rebuilds listData and the icons once the asset loader
 * finishes, and it uses resultMessage to decide whether to show the sale result. A lock mode
 * switches taps from selecting to sending lock and unlock requests. Init must run before Show,
 * because iconAsset is created there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/**
 *  アクセサリ売却シーン
 */
public class AccessoryDisposal : PopupParentInterface
{
	[SerializeField]
	private PopupParentInterface parent;

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private CharacterDisposalConfirmPopup confirmPopup;
	
	[SerializeField]
	private UIScrollAccessoryIcon scrollIcon;

	[SerializeField]
	private UILabel sortButtonLabel;

	[SerializeField]
	private TweenProgressText gran;

	[SerializeField]
	private UILabel selectedCount;

	[SerializeField]
	private UILabel accsCount;

	[SerializeField]
	private List<UIToggle> selectFilter = new List<UIToggle>();

	[SerializeField]
	private UIGrid selectFilterGrid;

	[SerializeField]
	private UILabel infoLabel;

	[SerializeField]
	private List<GameObject> categorySelectGroups = new List<GameObject>();

	[SerializeField]
	private List<GameObject> lockModeDescGroups = new List<GameObject>();

	[SerializeField]
	private UILabel lockModeButtonLabel;

	/// <summary>
	/// Stays null until LoadSortParam runs. The two before fields below hold the last sort that was
	/// actually applied.
	/// </summary>
	private SortMenu.Result sortStatus;
	private SortMenu.TYPE beforeSortType = SortMenu.TYPE.RARE;
	private SortMenu.ORDER_TYPE beforeOrderType = SortMenu.ORDER_TYPE.DESC;
	private bool resultMessage;
	private bool isLoadedAlready;

	/// <summary>
	/// The key includes the scene id, so each scene that hosts this panel keeps its own sort
	/// choice. A SceneRoot must exist among the ancestors.
	/// </summary>
	private string sortKey
	{
		get { return GetComponentInParent<SceneRoot>().sceneId + ":AccessorySort"; }
	}

	private string orderKey
	{
		get { return GetComponentInParent<SceneRoot>().sceneId + ":AccessoryOrder"; }
	}

	/// <summary>
	/// Shows only the toggles whose name is a key in selectRare and unchecks them all. instantTween
	/// is switched on around the value change so the toggle snaps to its new state without
	/// animating.
	/// </summary>
	private void ClearSelectFilter()
	{
		foreach (UIToggle toggle in selectFilter)
		{
			toggle.gameObject.SetActive(selectRare.ContainsKey(toggle.name));
			toggle.instantTween = true;
			toggle.value = false;
			toggle.instantTween = false;
		}
	}

	/// <summary>
	/// Maps a toggle's GameObject name to the rare value it selects.
	/// </summary>
	private static Dictionary<string, int> selectRare = new Dictionary<string, int>(){
		{ "R", 30 }
	};

	/// <summary>
	/// Rebuilds the whole selection from the checked filters. Every item is cleared first,
	/// including disabled ones. Enabled items are then ordered by ascending rare, then ascending
	/// level, then descending id, and matching items are numbered from 1. For example, two R items
	/// at level 1 and level 3 get select 1 and select 2 in that order.
	/// </summary>
	public void OnPressSelectFilter(GameObject go)
	{
		HashSet<int> rareSet = new HashSet<int>();
		foreach (UIToggle toggle in selectFilter)
		{
			int rare;
			if (toggle.gameObject.activeSelf && toggle.value && selectRare.TryGetValue(toggle.name, out rare))
			{
				rareSet.Add(rare);
			}
		}

		foreach (var acce in listData.acceList)
		{
			acce.select = 0;
		}

		List<CompositionData.Accessory> list = listData.acceList.Where(c => !c.disable).ToList();

		list.Sort((a, b) =>
			a.rare == b.rare ?
			a.level == b.level ?
			Math.Sign(b.id - a.id) :
			a.level - b.level :
			a.rare - b.rare);

		// Numbering stops once MAX_SELECT items are marked, so the count never goes past the cap.
		int maxSelectable = 0;
		foreach (var acce in list)
		{
			if (rareSet.Contains(acce.rare))
			{
				acce.select = ++maxSelectable;
				if (maxSelectable >= MAX_SELECT)
					break;
			}
		}

		// Only icons that currently exist under the scroll view are refreshed here. The selection
		// itself lives in the data objects.
		foreach (var acceIcon in scrollIcon.GetComponentsInChildren<AccessoryIcon>())
		{
			if (acceIcon.data != null)
				acceIcon.ReSelect();
		}

		OnUpdateMultiSelected();
	}

	/// <summary>
	/// numCacheItem is the icon count passed to scrollIcon.Setup.
	/// </summary>
	private int MAX_SELECT = 25;
	private int numCacheItem = 12;

	private int getGran = 0;
	private CompositionData.AccessoryList listData;
	private List<CompositionData.Accessory> selectedItems = new List<CompositionData.Accessory>();

	private AccessoryIconAsset iconAsset;

	private bool isLockMode;
	private string lockEid;

	public void Init()
	{
		iconAsset = new AccessoryIconAsset(loader);
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);

		// The list is fetched only on the first Show. Later shows reuse listData.
		if (!isLoadedAlready)
		{
			GetAccessoryList();
		}

		// Setting true and then toggling leaves the panel in selection mode, with isLockMode
		// false, on every Show.
		isLockMode = true;
		OnTapLockModeButton();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void GetAccessoryList()
	{
		LoadSortParam();

		// With false, the handler skips the result popup after a plain list fetch.
		resultMessage = false;
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "equipment/selllist/";
		request.onRecieveResponse += OnReceiveAccessoryDisposal;
		// 内部でLoadingElementが起動してしまう為
		request.isLoading = false;
		ProtocolManager.Request(request);
		// The loading screen is shown here because isLoading is false, and it is hidden in the
		// loader's onLoad callback.
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void SellAccessoryList(List<IDictionary<string, object>> eids, int price)
	{
		// Tells the shared response handler to show the sale result once the refreshed list has
		// loaded.
		resultMessage = true;
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "equipment/sell/";
		request.request.param.Add("eid_list", eids);
		request.request.param.Add("price", price);
		request.onRecieveResponse += OnReceiveAccessoryDisposal;
		// 内部でLoadingElementが起動してしまう為
		request.isLoading = false;
		ProtocolManager.Request(request);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	void LoadSortParam()
	{
		if (sortStatus == null)
		{
			sortStatus = new SortMenu.Result(SortMenu.MODE.EQUIPMENT);
		}

		// With nothing saved, the defaults are rare order, descending.
		sortStatus.sortType = (SortMenu.TYPE)PlayerPrefs.GetInt(sortKey, (int)SortMenu.TYPE.RARE);
		sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderKey, (int)SortMenu.ORDER_TYPE.DESC);
	}

	void SaveSortParam()
	{
		if (sortStatus != null)
		{
			PlayerPrefs.SetInt(sortKey, (int)sortStatus.sortType);
			PlayerPrefs.SetInt(orderKey, (int)sortStatus.orderType);
		}
	}

	/// <summary>
	/// Builds listData from the response and defers all UI work until the loader has finished
	/// loading the icon assets. EventDelegate.Set replaces any earlier onLoad handler, so repeated
	/// responses do not stack callbacks.
	/// </summary>
	public void OnReceiveAccessoryDisposal(ProtocolService.ProtocolServiceBase service)
	{
		loader.Clear();
		listData = new CompositionData.AccessoryList(service.responseObject.param, iconAsset);

		EventDelegate.Set(loader.onLoad, delegate ()
		{

			gran.value = 0;
			accsCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", listData.acceList.Count, listData.maxAccs);

			if (resultMessage)
			{
				resultMessage = false;
				confirmPopup.OnClickResult(false, false);
			}

			// OnSelectedSort rebuilds the icons before the counts and filters are reset. The grid
			// is repositioned after ClearSelectFilter has hidden or shown the toggles.
			OnSelectedSort(sortStatus);
			OnUpdateMultiSelected();
			ClearSelectFilter();
			selectFilterGrid.Reposition();

			isLoadedAlready = true;

			SceneManager.instance.HideLoading();
		});

		// 読み込み開始
		loader.Load(true);
	}

	private void OnSelect(IconInterface item)
	{
		// In lock mode a tap requests a lock change, even for disabled items.
		if (this.isLockMode)
		{
			AccessoryIcon acceIcon = item.GetComponent<AccessoryIcon>();
			if (acceIcon != null)
			{
				ChangeAccessoryLockState(acceIcon.data);
			}
		}
		else
		{
			if (item.IsDisable() == true)
				return;

			if (item.IsSelected() == true)
			{
				item.DeselectMark();
				// Deselecting leaves a gap in the numbers, so ResetNumber closes it.
				ResetNumber();
			}
			else {
				// max becomes the next selection number, which is the selected count plus one.
				// With 25 items already selected, max is 26 and the tap is ignored.
				int max = 1;
				foreach (var acce in listData.acceList)
				{
					if (acce.select > 0)
						++max;
				}

				if (max > MAX_SELECT)
					return;

				item.SelectMark(max);
			}

			OnUpdateMultiSelected();
		}
	}

	private void OnSelectLong(IconInterface item)
	{
		long memoryId = 0;
		string eid = null;
		AccessoryIcon aci = item.GetComponent<AccessoryIcon>();
		if (aci != null)
		{
			memoryId = aci.data.mid;
			eid = aci.data.eid;
		}

		// The detail scene opens only when the icon carries a nonzero mid and a non-empty eid.
		if (memoryId != 0 && string.IsNullOrEmpty(eid) == false)
		{
			SceneManager sceneManager = SceneManager.instance;

			SceneId id = SceneId.AcceSpecialDetail;

			AcceDetail.BootParam param = new AcceDetail.BootParam();
			param.eid = aci.data.eid;
			param.parent = this;

			sceneManager.AddScene(id, param);
		}
	}

	/// <summary>
	/// Renumbers selected items in listData order, so selections 1, 3 and 4 become 1, 2 and 3. It
	/// then updates the visible icons to match.
	/// </summary>
	public void ResetNumber()
	{
		int num = 1;
		foreach (var acc in listData.acceList)
		{
			if (acc.select > 0)
				acc.select = num++;
		}

		foreach (var accIcon in scrollIcon.GetComponentsInChildren<AccessoryIcon>())
		{
			if (accIcon.data != null && accIcon.data.select > 0)
				accIcon.Renumber(accIcon.data.select);
		}
	}

	private List<CompositionData.Accessory> GetSelected()
	{
		return listData.acceList.Select(ac => ac).Where(ac => ac.select > 0).ToList();
	}


	private void OnUpdateMultiSelected()
	{
		List<CompositionData.Accessory> selected = GetSelected();
		selectedCount.text = Localization.Format("ACCE_DISPO_LUMP_RELEASE_FORMAT", selected.Count, MAX_SELECT);

		// The price is summed from zero each time, so the displayed total always matches the
		// current selection.
		getGran = 0;
		foreach (var acce in selected)
		{
			getGran += acce.price;
		}
		gran.value = getGran;
	}

	/// <summary>
	/// Clears every selection, the visible marks and the rarity filters.
	/// </summary>
	public void OnClickResetButton()
	{
		foreach (var acce in listData.acceList)
		{
			acce.select = 0;
		}

		foreach (var acceIcon in scrollIcon.GetComponentsInChildren<AccessoryIcon>())
		{
			if (acceIcon.data != null)
				acceIcon.DeselectMark();
		}
		OnUpdateMultiSelected();
		ClearSelectFilter();
	}

	public void OnClickSell()
	{
		List<CompositionData.Accessory> data = GetSelected();
		confirmPopup.Show(data, iconAsset);
	}

	public void OnClickSortMenu()
	{
		SortMenu.BootParam param = new SortMenu.BootParam()
		{
			onSelected = OnSelectedSort,
			initStatus = sortStatus,
		};

		SceneManager sceneManager = SceneManager.instance;
		sceneManager.AddScene(SceneId.SortMenu, param);
	}

	/// <summary>
	/// A null result, such as a cancelled menu, changes nothing but still closes the SortMenu
	/// scene. The result object is changed in place when it asks for NONE.
	/// </summary>
	public void OnSelectedSort(SortMenu.Result result)
	{
		if (result != null)
		{
			// ソートの内容が「解除」になった場合前のソート方法を使用する
			if (result.sortType == SortMenu.TYPE.NONE)
			{
				result.sortType = beforeSortType;
				result.orderType = beforeOrderType;
			}

			listData.Sort(result);

			// The scroll contents are rebuilt from scratch. An item is disabled, and so cannot be
			// sold, when its status is anything but NONE or when it is locked.
			scrollIcon.ClearAll();
			foreach (var acc in listData.acceList)
			{
				acc.sortDispParam = acc.getSecondName(result.sortType);
				acc.UpdateState();
				acc.disable = acc.status != AccessoryIconBase.STATUS.NONE || acc.flock > 0;
				acc.sortDispParam = acc.getSecondName(result.sortType);
				scrollIcon.AddIconData(acc);
			}

			scrollIcon.scrollContent.ResetAll();
			scrollIcon.Setup(numCacheItem, iconAsset, 0);
			scrollIcon.onSelect = OnSelect;
			scrollIcon.onSelectLong = OnSelectLong;
			scrollIcon.ResetPosition();

			// The applied sort is stored and written to PlayerPrefs so the next load restores it.
			sortStatus = result;
			beforeSortType = result.sortType;
			beforeOrderType = result.orderType;

			sortButtonLabel.text = SortMenu.Utility.getSortString(result);
			SaveSortParam();

			// Existing icons get their second-name text here, because the data alone does not
			// update them.
			foreach (var iconFrame in scrollIcon.GetComponentsInChildren<AccessoryIcon>())
			{
				if (iconFrame.data != null && !string.IsNullOrEmpty(iconFrame.data.sortDispParam))
				{
					iconFrame.SetSecondName(iconFrame.data.sortDispParam);
				}
			}
		}
		SceneManager sceneManager = SceneManager.instance;
		sceneManager.RemoveScene(SceneId.SortMenu);
	}

	/// <summary>
	/// Updates the matching item's lock flag, status and disabled state, and drops it from the
	/// selection. It then re-inits its icon and refreshes the count and the numbering.
	/// </summary>
	public override void OnChangeLockState(string cid, bool lockState)
	{
		foreach (CompositionData.Accessory acce in this.listData.acceList)
		{
			if (acce.eid == cid)
			{
				acce.flock = lockState ? 1 : 0;
				acce.UpdateState();
				acce.disable = acce.status != AccessoryIconBase.STATUS.NONE || acce.flock > 0;
				acce.select = 0;
				break;
			}
		}
		foreach (AccessoryIconBase iconFrame in this.scrollIcon.GetComponentsInChildren<AccessoryIconBase>())
		{
			if (iconFrame.data != null && iconFrame.data.eid == cid)
			{
				iconFrame.Init(iconFrame.data, this.iconAsset);
				break;
			}
		}
		this.OnUpdateMultiSelected();
		this.ResetNumber();
	}

	public void OnTapLockModeButton()
	{
		// The true branch sets up the UI for leaving lock mode, and the flag is flipped at the
		// end.
		if (this.isLockMode)
		{
			lockModeButtonLabel.text = Localization.Get("CMN_LOCKMODE_TITLE");
			categorySelectGroups.ForEach(g => g.SetActive(true));
			lockModeDescGroups.ForEach(g => g.SetActive(false));
			infoLabel.text = Localization.Get("SHOW_CHARA_DETAIL_TEXT");
		}
		else
		{
			lockModeButtonLabel.text = Localization.Get("SELL_LOCKMODE_FINISH");
			categorySelectGroups.ForEach(g => g.SetActive(false));
			lockModeDescGroups.ForEach(g => g.SetActive(true));
			infoLabel.text = Localization.Get("CMN_LOCKMODE_DESC");
		}
		this.isLockMode = !this.isLockMode;
	}

	/// <summary>
	/// Asks the server for the opposite of the current lock flag. The callback uses the server's
	/// returned flock, where a missing value counts as unlocked. It reads the eid from the lockEid
	/// field.
	/// </summary>
	private void ChangeAccessoryLockState(AccessoryIcon.Data data)
	{
		this.lockEid = data.eid;
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "equipment/lock/";
		request.request.param.Add("eid", this.lockEid);
		request.request.param.Add("flock", (data.flock != 1 ? 1 : 0));
		request.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response)
		{
			SceneManager.instance.HideLoading ();
			int num = 0;
			object value;
			if (response.responseObject.param.TryGetValue("flock", out value))
			{
				num = int.Parse(value.ToString());
			}
			this.OnChangeLockState(this.lockEid, num == 1);
		};
		request.isLoading = false;
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		ProtocolManager.Request(request);
	}

}
