/*
 * Lets the player pick one owned character or accessory as the base for a rarity change, from a
 * scrolling grid or list that reuses a small set of row containers. Show(true) requests the list
 * from the server and OnReceiveResponse builds the card list and starts asset loading. OnLoadAsset
 * then activates the view and calls SetupList, which calls UpdateList to sort, filter and build
 * the rows. The scroll content's callbacks (OnInitializeItem, OnItemSize, OnRealIndex,
 * OnRealItemPos) fill and place rows from the shared itemData list. The current mode lives in the
 * static ChangeRarity.godMode, and the sort choice for each mode is stored in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeRarityBaseSelect : PopupParentInterface
{
	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private UILabel charCount;
	[SerializeField] private UILabel sortButtonLabel;
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private UISlider slider;
	[SerializeField] private GameObject charaPrefab;
	[SerializeField] private GameObject accsPrefab;
	[SerializeField] private GameObject listPrefab;
	[SerializeField] private UIScrollVariableContent variableContent;
	[SerializeField] private Commons.LongTap viewButton;
	[SerializeField] private UISprite viewSprite;
	[SerializeField] private GameObject helpButton;
	[SerializeField] private GameObject charMask;
	[SerializeField] private GameObject acceMask;
	[SerializeField] private UILabel infoLabel;
	[SerializeField] private List<UIToggle> toggles = new List<UIToggle>();

	public enum VIEWTYPE
	{
		ICON,
		LIST
	}

	private ChangeRarity.OnViewEventCallback eventCallback;
	private int numCacheItem = 14;
	private SortMenu.Result sortCharStatus;
	private SortMenu.Result sortAccsStatus;
	/// <summary>
	/// Last sort applied in each mode; UpdateList uses these in place of a DEFAULT sort type, so
	/// DEFAULT means "keep the previous sort".
	/// </summary>
	private SortMenu.TYPE beforeCharSortType = SortMenu.TYPE.RARE;
	private SortMenu.ORDER_TYPE beforeCharOrderType = SortMenu.ORDER_TYPE.DESC;
	private SortMenu.TYPE beforeAccsSortType = SortMenu.TYPE.RARE;
	private SortMenu.ORDER_TYPE beforeAccsOrderType = SortMenu.ORDER_TYPE.DESC;
	/// <summary>
	/// Attribute ids of the toggles that are on, kept so OnValueChange can tell whether the set
	/// changed; UpdateList builds its own list from the toggles instead.
	/// </summary>
	private List<int> filters = new List<int>();
	/// <summary>
	/// Sorted and filtered entries in display order; row containers read them at realIndex times
	/// the row width plus the column.
	/// </summary>
	private List<object> itemData = new List<object>();
	private VIEWTYPE viewType;
	/// <summary>
	/// First row container created while the tutorial flag is set; it is assigned only while null,
	/// so later rebuilds keep the first one.
	/// </summary>
	private ItemContainer firstContainer;
	private ChangeRarityData.CardList cardList;
	private CharacterIconAsset charAsset;
	private AccessoryIconAsset accsAsset;
	/// <summary>
	/// Fixed row height for icon rows and all accessory rows; for example, a scroll position of
	/// -250 maps to row 2.
	/// </summary>
	private int iconHeight = 120;

	/// <summary>
	/// Keys are prefixed with the scene id and split by mode, so character and accessory sort
	/// choices persist separately.
	/// </summary>
	private string sortCharKey { get { return SceneId.ChangeRarity + ":CharacterBaseSort"; } }
	private string orderCharKey { get { return SceneId.ChangeRarity + ":CharacterBaseOrder"; } }
	private string sortAccsKey { get { return SceneId.ChangeRarity + ":AccessoryBaseSort"; } }
	private string orderAccsKey { get { return SceneId.ChangeRarity + ":AccessoryBaseOrder"; } }

	public void Awake()
	{
		// These must be wired before UpdateList runs, because it calls OnInitializeItem and the
		// scroll content sizes and places rows through them.
		variableContent.onInitializeItem = OnInitializeItem;
		variableContent.onItemSize = OnItemSize;
		variableContent.onRealIndex = OnRealIndex;
		variableContent.onRealItemPos = OnRealItemPos;
	}

	/// <summary>
	/// Keeps the view hidden until Show or OnLoadAsset activates it; resets to icon view, reloads
	/// saved sorts and turns every attribute toggle off.
	/// </summary>
	public void Init(ChangeRarity.OnViewEventCallback callback)
	{
		gameObject.SetActive(false);

		eventCallback = callback;

		viewType = VIEWTYPE.ICON;
		LoadSortParam();
		filters.Clear();
		foreach (var toggle in toggles)
			toggle.value = false;

		// Both icon helpers are built on the same loader that OnReceiveResponse clears and
		// reloads.
		charAsset = new CharacterIconAsset(loader);
		accsAsset = new AccessoryIconAsset(loader);
	}

	/// <summary>
	/// An object named "accs" selects accessory mode and any other name selects character mode; an
	/// unchanged mode returns early so the list is not rebuilt.
	/// </summary>
	public void OnChangeMode(GameObject obj)
	{
		var mode = obj.name == "accs" ? ChangeRarity.MODE.ACCESSORY : ChangeRarity.MODE.CHARACTER;
		if (ChangeRarity.godMode == mode)
			return;

		ChangeRarity.godMode = mode;
		if (ChangeRarity.godMode == ChangeRarity.MODE.CHARACTER)
			sortButtonLabel.text = SortMenu.Utility.getSortString(sortCharStatus);
		else
			sortButtonLabel.text = SortMenu.Utility.getSortString(sortAccsStatus);
		SetupList();
	}

	public void LoadSortParam()
	{
		// The Result is created only once; later calls overwrite just its sort and order,
		// defaulting to rarity, descending, when nothing is saved.
		if (sortCharStatus == null)
			sortCharStatus = new SortMenu.Result(SortMenu.MODE.CHAR);
		sortCharStatus.sortType = (SortMenu.TYPE)PlayerPrefs.GetInt(sortCharKey, (int)SortMenu.TYPE.RARE);
		sortCharStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderCharKey, (int)SortMenu.ORDER_TYPE.DESC);

		if (sortAccsStatus == null)
			sortAccsStatus = new SortMenu.Result(SortMenu.MODE.EQUIPMENT);
		sortAccsStatus.sortType = (SortMenu.TYPE)PlayerPrefs.GetInt(sortAccsKey, (int)SortMenu.TYPE.RARE);
		sortAccsStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderAccsKey, (int)SortMenu.ORDER_TYPE.DESC);
	}

	/// <summary>
	/// A status is skipped while it is still null, so a call before LoadSortParam writes nothing.
	/// </summary>
	public void SaveSortParam()
	{
		if (sortCharStatus != null)
		{
			PlayerPrefs.SetInt(sortCharKey, (int)sortCharStatus.sortType);
			PlayerPrefs.SetInt(orderCharKey, (int)sortCharStatus.orderType);
		}

		if (sortAccsStatus != null)
		{
			PlayerPrefs.SetInt(sortAccsKey, (int)sortAccsStatus.sortType);
			PlayerPrefs.SetInt(orderAccsKey, (int)sortAccsStatus.orderType);
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// With reload, the view stays inactive until OnLoadAsset; without it, the view reappears over
	/// the existing cardList.
	/// </summary>
	public void Show(bool reload = false)
	{
		if (reload)
		{
			var service = new ProtocolService.DefaultService();
			service.url = "card/cardgodup/list/";
			service.request.param.Add("all", 1);
			service.onRecieveResponse += OnReceiveResponse;
			service.isLoading = false;
			ProtocolManager.Request(service);

			// 通信中Anim表示
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
		}
		else
		{
			gameObject.SetActive(true);
		}
	}

	private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		// The loader is cleared before the card list is built with the two icon helpers, then a
		// new load is started.
		loader.Clear();
		cardList = new ChangeRarityData.CardList(service.responseObject.param, charAsset, accsAsset);
		helpButton.SetActive(cardList.enableHelp);
		loader.Load(true);
	}
	
	public void OnLoadAsset()
	{
		// Hides the loading animation shown by Show and tells the owner with ACTIVATE before
		// building the list.
		MonoSingleton<SceneManager>.instance.HideLoading(0, false);
		if (eventCallback != null) eventCallback(ChangeRarity.VIEWEVENT.ACTIVATE, null);

		gameObject.SetActive(true);
		SetupList();
	}

	public void OnChangeViewType()
	{
		viewType = viewType == VIEWTYPE.ICON ? VIEWTYPE.LIST : VIEWTYPE.ICON;
		SetupList();
	}

	/// <summary>
	/// Needs cardList to be set. Accessory mode hides the view button and disables the attribute
	/// toggles, so accessories are always shown as unfiltered icon rows. Both modes turn the
	/// toggles off, so switching modes drops any active filter.
	/// </summary>
	void SetupList()
	{
		if (ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY)
		{
			charMask.SetActive(false);
			acceMask.SetActive(true);
			charCount.text = string.Format("{0}/{1}", cardList.acces.Count, cardList.userMaxAcces);
			viewButton.gameObject.SetActive(false);
			infoLabel.text = Localization.Get("CMPS_SELECT_ACCE");
			foreach (var toggle in toggles)
			{
				toggle.value = false;
				toggle.GetComponent<UIButton>().isEnabled = false;
			}
			UpdateList(sortAccsStatus);
		}
		else
		{
			charMask.SetActive(true);
			acceMask.SetActive(false);
			charCount.text = string.Format("{0}/{1}", cardList.chars.Count, cardList.userMaxCards);
			infoLabel.text = Localization.Get("CMPS_SELECT_CHARA");
			viewButton.gameObject.SetActive(true);
			viewSprite.spriteName = viewType == VIEWTYPE.ICON ? "mark_change2" : "mark_change";
			foreach (var toggle in toggles)
			{
				toggle.value = false;
				toggle.GetComponent<UIButton>().isEnabled = true;
			}
			UpdateList(sortCharStatus);
		}
	}

	/// <summary>
	/// With no owner callback, nothing happens and no select flags are cleared. Otherwise every
	/// entry's select flag is reset, then the cid or eid is reported with COMPLETE. Components are
	/// checked in order: character icon, list frame, accessory icon.
	/// </summary>
	void OnSelect(IconInterface item)
	{
		if (eventCallback == null) return;

		foreach (var data in cardList.chars)
			data.select = 0;
		foreach (var data in cardList.acces)
			data.select = 0;

		CharacterIcon charIcon;
		CompositionCharItemFrame charFrame;
		AccessoryIcon accsIcon;
		if ((charIcon = item.GetComponent<CharacterIcon>()) != null)
		{
			eventCallback(ChangeRarity.VIEWEVENT.COMPLETE, charIcon.data.cid);
		}
		else if ((charFrame = item.GetComponent<CompositionCharItemFrame>()) != null)
		{
			eventCallback(ChangeRarity.VIEWEVENT.COMPLETE, charFrame.data.cid);
		}
		else if ((accsIcon = item.GetComponent<AccessoryIcon>()) != null)
		{
			eventCallback(ChangeRarity.VIEWEVENT.COMPLETE, accsIcon.data.eid);
		}
	}

	/// <summary>
	/// Character detail opens only when mid is non-zero and cid is non-empty; accessory detail
	/// opens for any accessory icon.
	/// </summary>
	void OnSelectLong(IconInterface item)
	{
		CharacterIcon charIcon;
		CompositionCharItemFrame charFrame;
		AccessoryIcon accsIcon;
		if ((charIcon = item.GetComponent<CharacterIcon>()) != null)
		{
			if (charIcon.data.mid != 0 && !string.IsNullOrEmpty(charIcon.data.cid))
			{
				var bootParam = new CharacterDetailData.BootParam();
				bootParam.parent = this;
				bootParam.mid = charIcon.data.mid;
				bootParam.cid = charIcon.data.cid;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, bootParam);
			}
		}
		else if ((charFrame = item.GetComponent<CompositionCharItemFrame>()) != null)
		{
			if (charFrame.data.mid != 0 && !string.IsNullOrEmpty(charFrame.data.cid))
			{
				var bootParam = new CharacterDetailData.BootParam();
				bootParam.parent = this;
				bootParam.mid = charFrame.data.mid;
				bootParam.cid = charFrame.data.cid;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, bootParam);
			}
		}
		else if ((accsIcon = item.GetComponent<AccessoryIcon>()) != null)
		{
			var bootParam = new AcceDetail.BootParam();
			bootParam.parent = this;
			bootParam.eid = accsIcon.data.eid;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, bootParam);
		}
	}

	public void OnClickSkill(CompositionCharItemFrame frame, MasterData.Skill2 skill)
	{
		var bootParam = new SkillDetail.BootParam();
		bootParam.skillId = skill.id;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillDetail, bootParam);
	}

	/// <summary>
	/// Updates the lock flag on the matching entry and clears its selection. Then only the visible
	/// icon that shows that id is re-initialised, so its display refreshes without a full rebuild.
	/// Only icon components are searched in either mode.
	/// </summary>
	public override void OnChangeLockState(string cid, bool lockState)
	{
		if (ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY)
		{
			foreach (var data in cardList.acces)
			{
				if (data.eid == cid)
				{
					data.flock = lockState ? 1 : 0;
					data.select = 0;
					break;
				}
			}
			foreach (Transform child in variableContent.childrens)
			{
				var container = child.GetComponent<ItemContainer>();
				if (container != null)
				{
					foreach (var item in container.Items<AccessoryIcon>())
					{
						if (item.data != null && item.data.eid == cid)
						{
							item.Init(item.data, accsAsset);
							if(!string.IsNullOrEmpty(item.data.sortDispParam))
								item.SetSecondName(item.data.sortDispParam);
							break;
						}
					}
				}
			}
		}
		else
		{
			foreach (var data in cardList.chars)
			{
				if (data.cid == cid)
				{
					data.flock = lockState ? 1 : 0;
					data.select = 0;
					break;
				}
			}
			foreach (Transform child in variableContent.childrens)
			{
				var container = child.GetComponent<ItemContainer>();
				if (container != null)
				{
					foreach (var item in container.Items<CharacterIcon>())
					{
						if (item.data != null && item.data.cid == cid)
						{
							item.Init(item.data, charAsset);
							if(!string.IsNullOrEmpty(item.data.sortDispParam))
								item.SetSecondName(item.data.sortDispParam);
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Each toggle's name is parsed as its attribute id, so a toggle whose name is not an integer
	/// makes int.Parse throw. The list is rebuilt only when a toggle actually added or removed an
	/// id.
	/// </summary>
	public void OnValueChange()
	{
		bool isChange = false;
		foreach (var toggle in toggles)
		{
			var id = int.Parse(toggle.name);
			if (toggle.value)
			{
				if (!filters.Contains(id))
				{
					filters.Add(id);
					isChange = true;
				}
			}
			else
			{
				if (filters.Contains(id))
				{
					filters.Remove(id);
					isChange = true;
				}
			}
		}

		if (isChange)
		{
			UpdateList(ChangeRarity.godMode == ChangeRarity.MODE.CHARACTER ? sortCharStatus : sortAccsStatus);
		}
	}

	public void UpdateList(SortMenu.Result result, bool isInit = false)
	{
		if (result == null) return;

		// DEFAULT is replaced in place on the caller's Result by the last sort used in the current
		// mode.
		if (result.sortType == SortMenu.TYPE.DEFAULT)
		{
			result.sortType = ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY ? beforeAccsSortType : beforeCharSortType;
			result.orderType = ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY ? beforeAccsOrderType : beforeCharOrderType;
		}

		// Sorting reorders cardList itself; the filter below reads from that sorted order.
		if (ChangeRarity.godMode == ChangeRarity.MODE.CHARACTER)
			cardList.SortCharacter(result);
		else
			cardList.SortAccessory(result);

		// This local list hides the field of the same name and is rebuilt from the current toggle
		// state.
		var filters = new List<int>();
		foreach (var toggle in toggles)
			if (toggle.value)
				filters.Add(int.Parse(toggle.name));

		// All row containers are destroyed before the rows are rebuilt from scratch.
		NGUITools.DestroyChildren(variableContent.transform);
		itemData.Clear();
		int rows = 5;

		if (ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY)
		{
			foreach (var data in cardList.acces)
			{
				// Unless isInit is set, each entry's selection, state and disable flag are reset
				// on every rebuild.
				if (!isInit)
				{
					data.select = 0;
					data.UpdateState();
					data.disable = false;
				}
				// Accessories are never filtered by attribute.
				data.sortDispParam = data.getSecondName(result.sortType);
				itemData.Add(data);
			}
			rows = 5;
		}
		else
		{
			// In list view, frames stack downward. Each entry's pos is minus the running total of
			// heights up to and including that entry, so it marks the entry's bottom edge. For
			// example, heights 200 and 250 give -200 and -450.
			var pos = 0.0f;
			foreach (var data in cardList.chars)
			{
				if (!isInit)
				{
					data.select = 0;
					data.UpdateState();
					data.disable = false;
				}
				// An empty filter shows all characters; otherwise a character is shown only if its
				// attribute is among those switched on.
				if (filters.Count == 0 || filters.Contains(data.attr))
				{
					data.sortDispParam = data.getSecondName(result.sortType);
					if (viewType == VIEWTYPE.LIST)
					{
						data.size = CompositionCharItemFrame.GetHeight(data);
						pos -= data.size;
						data.pos = pos;
					}
					itemData.Add(data);
				}
			}
			// List view puts one frame per row; icon view puts five per row.
			rows = viewType == VIEWTYPE.ICON ? 5 : 1;
		}

		// Rounds up: 12 entries with 5 per row give 2 + 1 = 3 rows.
		var size = itemData.Count / rows + (itemData.Count % rows > 0 ? 1 : 0);
		variableContent.maxIndex = size;

		// At most eight containers are created; further rows are shown by re-initialising these
		// through OnInitializeItem.
		var num = Mathf.Min(size, 8);
		for (int i = 0; i < num; i++)
		{
			var item = ItemContainer.Create(variableContent.gameObject);
			if (ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY)
			{
				for (int j = 0; j < rows; j++)
				{
					var icon = item.AddItem<AccessoryIcon>(item.gameObject, accsPrefab);
					icon.onClickCallback = OnSelect;
					icon.onClickLongCallback = OnSelectLong;
				}
			}
			else
			{
				if (viewType == VIEWTYPE.LIST)
				{
					item.pivot = UIWidget.Pivot.Top;
					item.itemHeight = 200f;
				}

				for (int j = 0; j < rows; j++)
				{
					if (viewType == VIEWTYPE.ICON)
					{
						var icon = item.AddItem<CharacterIcon>(item.gameObject, charaPrefab);
						icon.onClickCallback = OnSelect;
						icon.onClickLongCallback = OnSelectLong;
					}
					else
					{
						var frame = item.AddItem<CompositionCharItemFrame>(item.gameObject, listPrefab);
						frame.onClickCallback = OnSelect;
						frame.onClickLongCallback = OnSelectLong;
						frame.onClickSkillCallback = OnClickSkill;
					}
				}
			}
			item.ResetPosition();
			// Fills container i as row i right away, so the first screen shows data before any
			// scrolling.
			OnInitializeItem(item.gameObject, 0, i);
			if (MonoSingleton<ProtocolManager>.instance.isTutorial && firstContainer == null)
				firstContainer = item;
		}

		// Reorders the new containers and resets the scroll view so the rebuilt list starts from
		// the top.
		variableContent.SortBasedOnScrollMovement();
		scrollView.ResetPosition();

		// Stores the applied result both as the current status and as the fallback for a later
		// DEFAULT; SaveSortParam reads these fields.
		if (ChangeRarity.godMode == ChangeRarity.MODE.CHARACTER)
		{
			this.sortCharStatus = result;
			beforeCharSortType = result.sortType;
			beforeCharOrderType = result.orderType;
		}
		else
		{
			this.sortAccsStatus = result;
			beforeAccsSortType = result.sortType;
			beforeAccsOrderType = result.orderType;
		}
		sortButtonLabel.text = SortMenu.Utility.getSortString(result);
	}

	/// <summary>
	/// Each slot's data index is the row width times realIndex plus the slot; for example, 5
	/// columns, row 2, slot 3 gives 13. Slots past the end are hidden and their data set to null,
	/// which OnChangeLockState's null check relies on. The component type read here must match what
	/// UpdateList built for the current mode and view.
	/// </summary>
	public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
	{
		var container = obj.GetComponent<ItemContainer>();
		var size = container.Count;
		for (int i = 0; i < size; i++)
		{
			int dataIndex = size * realIndex + i;

			if (ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY)
			{
				var icon = container.Item<AccessoryIcon>(i);
				if (dataIndex < itemData.Count)
				{
					icon.gameObject.SetActive(true);
					var data = itemData[dataIndex] as ChangeRarityData.Accessory;
					icon.Init(data, accsAsset);
					icon.SetDisable(!data.isValid);
					if (!string.IsNullOrEmpty(data.sortDispParam))
						icon.SetSecondName(data.sortDispParam);
				}
				else
				{
					icon.gameObject.SetActive(false);
					icon.data = null;
				}
			}
			else
			{
				if (viewType == VIEWTYPE.ICON)
				{
					var icon = container.Item<CharacterIcon>(i);
					if (dataIndex < itemData.Count)
					{
						icon.gameObject.SetActive(true);
						var data = itemData[dataIndex] as ChangeRarityData.Char;
						icon.Init(data, charAsset);
						icon.SetDisable(!data.isValid);
						if (!string.IsNullOrEmpty(data.sortDispParam))
							icon.SetSecondName(data.sortDispParam);
					}
					else
					{
						icon.gameObject.SetActive(false);
						icon.data = null;
					}
				}
				else
				{
					var frame = container.Item<CompositionCharItemFrame>(i);
					if (dataIndex < itemData.Count)
					{
						frame.gameObject.SetActive(true);
						var data = itemData[dataIndex] as ChangeRarityData.Char;
						frame.Init(data, charAsset);
						frame.SetDisable(!data.isValid);
					}
					else
					{
						frame.gameObject.SetActive(false);
						frame.data = null;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Opens the sort scene with the current mode's status; OnSelectedSort receives the choice.
	/// </summary>
	public void OnClickSortMenu()
	{
		SortMenu.BootParam param = new SortMenu.BootParam();
		param.onSelected = OnSelectedSort;
		param.initStatus = ChangeRarity.godMode == ChangeRarity.MODE.CHARACTER ? sortCharStatus : sortAccsStatus;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, param);
	}

	/// <summary>
	/// Saving comes after UpdateList because UpdateList writes the result into the status fields
	/// that SaveSortParam stores.
	/// </summary>
	public void OnSelectedSort(SortMenu.Result result)
	{
		UpdateList(result);
		SaveSortParam();
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
	}

	/// <summary>
	/// Relies on firstContainer, which is set only while the tutorial flag is on.
	/// </summary>
	public CharacterIcon GetCharIcon(int index)
	{
		return firstContainer.Item<CharacterIcon>(index);
	}

	#region Callback
	/// <summary>
	/// In character list view each row holds one entry, so realIndex is an entry index and the row
	/// height is that entry's size.
	/// </summary>
	public int OnItemSize(int realIndex)
	{
		if (ChangeRarity.godMode == ChangeRarity.MODE.CHARACTER && viewType == VIEWTYPE.LIST)
		{
			var data = itemData[realIndex] as ChangeRarityData.Char;
			return (int)data.size;
		}
		else
		{
			return iconHeight;
		}
	}

	/// <summary>
	/// In list view, returns the first entry whose bottom edge lies below pos, or 0 if there is
	/// none. With heights 200 and 250, pos -300 gives entry 1, since -200 is not below -300 and
	/// -450 is. Icon rows use integer division: -250 gives 2.
	/// </summary>
	public int OnRealIndex(float pos)
	{
		if (ChangeRarity.godMode == ChangeRarity.MODE.CHARACTER && viewType == VIEWTYPE.LIST)
		{
			for (int i = 0; i < itemData.Count; i++)
			{
				var data = itemData[i] as ChangeRarityData.Char;
				if (data.pos < pos)
					return i;
			}
			return 0;
		}
		else
		{
			return (int)Mathf.Abs(pos) / iconHeight;
		}
	}

	/// <summary>
	/// In list view, returns the entry's top edge, pos plus size: 0 for the first entry and -200
	/// for the second in the example above. An index out of range gives 0. Icon rows are placed at
	/// minus the row height times the index.
	/// </summary>
	public float OnRealItemPos(int realIndex)
	{
		if (ChangeRarity.godMode == ChangeRarity.MODE.CHARACTER && viewType == VIEWTYPE.LIST)
		{
			if (realIndex >= 0 && realIndex < itemData.Count)
			{
				var data = itemData[realIndex] as ChangeRarityData.Char;
				return (int)(data.pos + data.size);
			}
			return 0;
		}
		else
		{
			return -iconHeight * realIndex;
		}
	}
	#endregion

}
