/*
 * Runs an accessory list screen. On scene start it restores the saved sort and requests the
 * equipment list from the server. When the reply arrives it builds the list data and loads icon
 * asset bundles; once they load, it sorts the list, fills the scroll view and shows the count.
 * Touching an icon opens the detail scene, or in lock mode sends a lock toggle whose reply updates
 * both the data and the icons. Sort choices come back from the sort menu scene and are saved per
 * scene in PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AcceList : PopupParentInterface
{
	[SerializeField] AssetBundleLoader loader;
	[SerializeField] GameObject       main;
	// スクロール
	[SerializeField] UIScrollAccessoryIcon scrollIcon;
	// Icon生成時に同時
	private int numCacheItem = 12;
	// 現在アクセサリーの数
	[SerializeField] UILabel charCount;
	// ソートボタンのラベル
	[SerializeField] UILabel sortButtonLabel;
	[SerializeField] UILabel infoLabel;
	[SerializeField] UILabel lockstateLabel;

	// アセット保持クラス.
	private AccessoryIconAsset iconAsset;
	// データ
	private AcceListData.AccessoryList listData;
	// いつかけソート保持
	private SortMenu.TYPE beforeSortType = SortMenu.TYPE.RARE;
	/// <summary>
	/// Last sort actually applied. OnSelectedSort puts these back when SELL is chosen, so SELL is
	/// never applied or saved.
	/// </summary>
	private SortMenu.ORDER_TYPE beforeOrderType = SortMenu.ORDER_TYPE.DESC;

	// ソート
	private SortMenu.Result sortStatus;
	/// <summary>
	/// Both keys are prefixed with the parent SceneRoot's sceneId, so each hosting scene keeps its
	/// own saved sort; the lookup runs on every access.
	/// </summary>
	private string sortKey { get { return GetComponentInParent<SceneRoot>().sceneId + ":AccessorySort"; } }
	private string orderKey { get { return GetComponentInParent<SceneRoot>().sceneId + ":AccessoryOrder"; } }
	private BootParam bootParam = null;

	private bool lockstate = false; // ロックモードか否か

	void Awake()
	{
		// Stays hidden until OnLoadAccessoryAsset activates it after the bundles load.
		main.gameObject.SetActive(false);
		iconAsset = new AccessoryIconAsset(this.loader);
	}

	public void OnStartScene(object param)
	{
		// A parameter of another type gives null from the cast, so no automatic jump to the detail
		// scene happens.
		if(param!=null)	bootParam = param as BootParam;
		// Must run before OnLoadAccessoryAsset, which passes sortStatus straight to
		// OnSelectedSort.
		this.LoadSortParam();
		this.lockstate = false;
		// サーバに通信
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "equipment/";
		service.onRecieveResponse += OnReceiveAccessory;
		service.isLoading = false;
		ProtocolManager.Request(service);
		// Hidden again in OnLoadAccessoryAsset, or in OnReceiveSaveLockStatus for lock requests.
		MonoSingleton<SceneManager>.instance.ShowLoading(true,Loading.TYPE.CONNECT,0.0f);
	}

	public void OnReceiveAccessory(ProtocolService.ProtocolServiceBase service)
	{
		loader.Clear();
		IDictionary<string, object> result = service.responseObject.param;
		listData = new AcceListData.AccessoryList(result, iconAsset);

		// EventDelegate.Set replaces any earlier onLoad delegates, so repeated replies do not
		// stack callbacks; it is set before Load so completion is caught.
		EventDelegate.Set(loader.onLoad, this.OnLoadAccessoryAsset);
		loader.Load(true);
	}

	public void OnLoadAccessoryAsset()
	{
		main.gameObject.SetActive(true);
		// スクロールアイコンを表示アップデート.
		this.OnSelectedSort(this.sortStatus);
		// Shows owned versus maximum, e.g. 37 items with a maximum of 100 gives "37/100".
		charCount.text = string.Format("{0}/{1}", this.listData.acceList.Count, this.listData.maxAccessory );
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f,false);
		if(bootParam != null && !string.IsNullOrEmpty(bootParam.eid))
		{
			// アクセサリー詳細画面へ遷移する
			AcceDetail.BootParam param = new AcceDetail.BootParam();
			param.eid = bootParam.eid;
			param.parent = this;
			param.isFromAcceList = true;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
		}
	}
	
	public void LoadSortParam()
	{
		if(this.sortStatus == null) this.sortStatus = new SortMenu.Result(SortMenu.MODE.EQUIPMENT);
		// Falls back to LEVEL and DESC when nothing is saved; the Result object is created once
		// and reused afterwards.
		this.sortStatus.sortType = (SortMenu.TYPE)PlayerPrefs.GetInt(sortKey, (int)SortMenu.TYPE.LEVEL);
		this.sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderKey, (int)SortMenu.ORDER_TYPE.DESC);
	}
	public void SaveSortParam()
	{
		if(this.sortStatus != null)
		{
			PlayerPrefs.SetInt(sortKey,(int)this.sortStatus.sortType);
			PlayerPrefs.SetInt(orderKey,(int)this.sortStatus.orderType);
		}
	}

	public void OnClickCancel()
	{
		var sceneId = GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(sceneId);
	}

	// タッチ時の処理
	public void OnSelect(AccessoryIcon icon)
	{
		if(this.lockstate)
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "equipment/lock/";
			service.onRecieveResponse += OnReceiveSaveLockStatus;
			// Kept in a field because the reply handler reads it to know which accessory to
			// update.
			this.lockCid = icon.data.eid;
			service.request.param.Add("eid",this.lockCid);
			// Requests the opposite state: 1 becomes 0, and any other value becomes 1.
			service.request.param.Add("flock",icon.data.flock==1? 0:1);
			service.isLoading = false;
			MonoSingleton<SceneManager>.instance.ShowLoading(true,Loading.TYPE.CONNECT,0.0f);
			ProtocolManager.Request(service);
		}
		else
		{
			// アクセサリー詳細画面へ遷移する
			AcceDetail.BootParam param = new AcceDetail.BootParam();
			param.eid = icon.data.eid;
			param.parent = this;
			param.isFromAcceList = true;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
		}
	}

	public void OnClickSortMenu()
	{

		// ソート画面を呼ぶ
		SortMenu.BootParam param = new SortMenu.BootParam();
		// The sort menu calls back with a Result, or with null when the user backs out.
		param.onSelected = this.OnSelectedSort;
		param.initStatus = this.sortStatus;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, param);
	}

	private string lockCid = string.Empty;
	public void OnReceiveSaveLockStatus(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f,false);
		IDictionary<string, object> result = service.responseObject.param;
		int newState = 0;
		{
			object obj;
			// If the reply has no "flock", newState stays 0 and the accessory is treated as
			// unlocked.
			if(result.TryGetValue("flock", out obj))
			{
				newState = int.Parse(obj.ToString());
			}
		}
		this.OnChangeLockState(this.lockCid, newState == 1);
	}

	public void OnPressLock()
	{
		// Only the labels and how the next icon touch is handled change here.
		this.lockstate = !this.lockstate;
		this.UpdateLockStateLabel();
	}

	void UpdateLockStateLabel()
	{
		if(this.lockstate)
		{
			this.lockstateLabel.text = Localization.Get("POP_LOCK_ACCR");
			this.infoLabel.text = Localization.Get("CMN_LOCKMODE_DESC");
		}
		else
		{
			this.lockstateLabel.text = Localization.Get("CMN_LOCKMODE_TITLE");
			this.infoLabel.text = Localization.Get("CMN_ICON_TOUCH");
		}
	}

	// ソート変更時
	public void OnSelectedSort(SortMenu.Result result)
	{
		
		// Resultがnullの場合は戻る時なので.
		if( result != null )
		{
			// Also runs on the first sort after loading, so the labels match lockstate, which
			// OnStartScene resets to false.
			this.UpdateLockStateLabel();
			if(result.sortType == SortMenu.TYPE.SELL )
			{
				result.sortType = this.beforeSortType;
				result.orderType = this.beforeOrderType;
			}
			// Icon一覧をソート
			this.listData.Sort(result);
			// scrollIcon上のアイコンを全削除.
			this.scrollIcon.ClearAll();
			// Icon再生成
			foreach (var accessory in this.listData.acceList)
			{
				// Each accessory's extra display text depends on the chosen sort type, so it is
				// set before the icon is added.
				accessory.sortDispParam = accessory.getSecondName(result.sortType);
				this.scrollIcon.AddIconData(accessory);
			}
			// ここからScrollView作成
			this.scrollIcon.scrollContent.ResetAll();
			// Uses numCacheItem, which is 12.
			this.scrollIcon.Setup(numCacheItem, iconAsset, 0);
			this.scrollIcon.SetupButtons(0.5f, 0.0f);
			this.scrollIcon.onSelect = this.OnSelect;
			// ScrollViewのポジション初期化.
			this.scrollIcon.ResetPosition();

			this.sortStatus = result;
			this.beforeSortType = result.sortType;
			this.beforeOrderType = result.orderType;
			this.sortButtonLabel.text = SortMenu.Utility.getSortString(result );
			this.SaveSortParam();
		}
		// Runs even for a null result, and also on the initial call from OnLoadAccessoryAsset when
		// no menu is open.
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
	}

	/// <summary>
	/// A non-empty eid makes OnLoadAccessoryAsset open that accessory's detail scene as soon as the
	/// list appears.
	/// </summary>
	public class BootParam
	{
		public string eid = string.Empty;

		public BootParam(string eid)
		{
			this.eid = eid;
		}
	}

	public override void OnOpenPopup()
	{}
	public override void OnClosePopup()
	{}

	/// <summary>
	/// Updates the flock of the first matching data entry, then the lock mark of the first matching
	/// icon in every container, including inactive ones.
	/// </summary>
	public override void OnChangeLockState(string eid, bool lockState)
	{
		foreach (var accessory in this.listData.acceList)
		{
			if (accessory.eid == eid)
			{
				accessory.flock = lockState ? 1 : 0;
				break;
			}
		}
		foreach (var icons in this.scrollIcon.scrollView.GetComponentsInChildren<AccessoryIconContainer>(true))
		{
			foreach (var icon in icons.icons)
			{
				if (icon.data == null) continue;
				if (icon.data.eid == eid)
				{
					icon.LockMark(lockState);
					break;
				}
			}
		}
	}
}
