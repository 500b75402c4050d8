/*
 * Lets the player pick one of their characters. OnStartScene restores the saved sort and requests
 * the card list, OnReceiveCharList builds the list data and queues icon assets, and OnLoadAsset
 * shows the grid. OnSelectedSort is the single rebuild path: it sorts, filters by the attribute
 * toggles, refills the scroll view and saves the sort. Choosing or cancelling closes the scene and
 * broadcasts OnCharacterSelected with the cid or an empty string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class CharacterSelect : PopupParentInterface
{
	[SerializeField]
	AssetBundleLoader			loader;
	[SerializeField]
	GameObject					main;

	public UIScrollCharacterIcon	scrollIcon;
	public UILabel					charCount;
	public UILabel					sortButtonLabel;
	public List<UIToggle>			toggles = new List<UIToggle>();

	private int						userMaxCards;
	private CharacterIconAsset		iconAsset;
	private CharacterListData.CharList		listData;

	/// <summary>
	/// Number of pooled items passed to scrollIcon.Setup.
	/// </summary>
	private int						numCacheItem	= 14;

	SortMenu.Result					sortStatus;

	/// <summary>
	/// Keys include the hosting scene's id, so each scene keeps its own saved sort and order.
	/// </summary>
	private string sortKey
	{
		get { return this.GetComponentInParent<SceneRoot>().sceneId.ToString() + ":CharacterSort"; }
	}
	private string orderKey
	{
		get { return this.GetComponentInParent<SceneRoot>().sceneId.ToString() + ":CharacterOrder"; }
	}

	/// <summary>
	/// Remembered so a result with sort type NONE reuses the last sort instead.
	/// </summary>
	private SortMenu.TYPE beforeSortType = SortMenu.TYPE.RARE;
	private SortMenu.ORDER_TYPE beforeOrderType = SortMenu.ORDER_TYPE.DESC;

	/// <summary>
	/// Attribute ids taken from toggle names; OnValueChange compares the toggles against it to tell
	/// whether anything changed.
	/// </summary>
	List<int> filters = new List<int>();

	void Awake()
	{
		main.gameObject.SetActive(false);
		iconAsset = new CharacterIconAsset(loader);
	}

	// SceneRootのタイミングで呼び出される
	public void OnStartScene(object param)
	{
		LoadSortParam();
		var service = new ProtocolService.DefaultService();
        service.url = "card/select/";
        service.onRecieveResponse += this.OnReceiveCharList;

		service.isLoading = false;
		ProtocolManager.Request(service);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveCharList( ProtocolService.ProtocolServiceBase service)
	{
        loader.Clear();

        var data = service.responseObject.param;
		listData = new CharacterListData.CharList(data, iconAsset);

		object obj;
        if (data.TryGetValue("maxcards", out obj) == true)
        {
            userMaxCards = int.Parse(obj.ToString());
        }

        // 取得開始
        loader.Load(true);
	}

	public void OnLoadAsset()
	{
		main.gameObject.SetActive(true);
		// Filters and toggles reset on every load, so the list starts unfiltered.
		filters.Clear();
		foreach (var t in toggles)
		{
			t.value = false;
		}
		OnSelectedSort(sortStatus);
		charCount.text = string.Format("{0}/{1}", listData.charList.Count, userMaxCards);

		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	public void LoadSortParam()
	{
		if(sortStatus == null)
		{
			sortStatus = new SortMenu.Result(SortMenu.MODE.CHAR);
		}

		// With nothing saved the sort falls back to attribute, ascending.
		sortStatus.sortType = (SortMenu.TYPE)PlayerPrefs.GetInt(sortKey, (int)SortMenu.TYPE.ATTRIBUTE);
		sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderKey, (int)SortMenu.ORDER_TYPE.ASC);
		
	}

	public void SaveSortParam()
	{
		if(sortStatus != null)
		{
			PlayerPrefs.SetInt(sortKey, (int)sortStatus.sortType);
			PlayerPrefs.SetInt(orderKey, (int)sortStatus.orderType);
		}
	}

	public void OnSelect(CharacterIcon icon)
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CharacterSelect);
		MonoSingleton<SceneManager>.instance.SendMessageAll("OnCharacterSelected", icon.data.cid.ToString());
	}

	public override void OnOpenPopup()
	{
		main.gameObject.SetActive(false);
	}

	public override void OnClosePopup()
	{
		main.gameObject.SetActive(true);
	}

	public override void OnChangeLockState(string cid, bool lockState)
	{
		foreach (var c in listData.charList)
		{
			if (c.cid == cid)
			{
				// Lock state is stored as 1 or 0.
				c.flock = lockState ? 1 : 0;
				break;
			}
		}

		// Includes inactive containers so pooled icons also get the new lock mark.
		foreach (var ic in scrollIcon.scrollView.GetComponentsInChildren<CharacterIconContainer>(true))
		{
			foreach (var icon in ic.icons)
			{
				if (icon.data == null)
				{
					continue;
				}

				if (icon.data.cid == cid)
				{
					icon.LockMark(lockState);
					break;
				}
			}
		}
	}

	public void OnClickCancel()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CharacterSelect);
		MonoSingleton<SceneManager>.instance.SendMessageAll("OnCharacterSelected", string.Empty);
	}

	public void OnClickReturn()
	{
		OnClickCancel();
	}

	public void OnClickSortMenu()
	{
		SortMenu.BootParam param = new SortMenu.BootParam();
		param.onSelected = OnSelectedSort;
		param.initStatus = this.sortStatus;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, param);
	}

	public void OnValueChange()
	{
		bool hasChanged = false;

		foreach (var t in toggles)
		{
			// Each toggle's GameObject name must be an integer attribute id.
			var attr = int.Parse(t.name);
			if ( t.value )
			{
				if ( !filters.Contains(attr))
				{
					filters.Add(attr);
					hasChanged = true;
				}
			}
			else
			{
				if (filters.Contains(attr))
				{
					filters.Remove(attr);
					hasChanged = true;
				}
			}
		}

		if( hasChanged)
		{
			OnSelectedSort(sortStatus);
		}
	}

	public void OnSelectedSort(SortMenu.Result result)
	{
		if (result != null)
		{
			if(result.sortType == SortMenu.TYPE.NONE)
			{
				result.sortType = this.beforeSortType;
				result.orderType = this.beforeOrderType;
			}
			listData.SortCharacter(result);
			scrollIcon.ClearAll();

			// Rebuilt from the toggles each time; this local hides the field of the same name.
			List<int> filters = new List<int>();

			foreach(var t in toggles)
			{
				if(t.value)
				{
					filters.Add(int.Parse(t.name));
				}
			}

			foreach (var c in listData.charList)
			{
				// An empty filter lists every attribute; characters with a nonzero skillid are
				// never listed.
				if(filters.Count == 0 || filters.Contains(c.attr))
				{
					if(c.skillid == 0)
					{
						c.sortDispParam = c.getSecondName(result.sortType);
				        scrollIcon.AddIconData(c);				        
					}
				}
			}
	        scrollIcon.scrollContent.ResetAll();
			scrollIcon.Setup(numCacheItem, iconAsset, 0);
			scrollIcon.onSelect = OnSelect;
			scrollIcon.ResetPosition();

			this.sortStatus = result;
			this.beforeSortType = result.sortType;
			this.beforeOrderType = result.orderType;

			sortButtonLabel.text = SortMenu.Utility.getSortString(result);
			SaveSortParam();
		}
		// Runs even for a null result, since this method is also the sort menu's callback and
		// closes it.
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
	}
}
