/*
 * Runs the tips scene, which pages through server-described pictures and may remember a "don't
 * show again" choice. OnStartScene asks the server for the tips of one content type, and OnReceive
 * turns the reply into TipsData and loads its asset bundle. OnLoadAsset then builds one
 * TipsContent page and one page toggle per entry, and OnCenter keeps the toggles and arrows in
 * step with the centred page. Closing, or tapping a page button, first goes through
 * SaveCheckSetting. It sends the checkbox value only when it changed, then closes the scene or
 * changes scene. The owner hears about closing and checkbox changes through BootParam.onEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class Tips : MonoBehaviour
{
	private void Awake()
	{
		// The panel stays hidden until the asset bundle has loaded and the pages exist.
		this.main.gameObject.SetActive(false);
	}

	public void OnStartScene(object param)
	{
		this.bootParam = (param as Tips.BootParam);
		// With no BootParam the scene falls back to the AWAKE content, not NONE, with no callback
		// and the checkbox allowed.
		if (this.bootParam == null)
		{
			this.bootParam = new Tips.BootParam(Tips.CONTENT.AWAKE, null, false);
		}
		// The centre callback is set before any pages exist; it only fires once OnLoadAsset has
		// added children to this object.
		this.centerOnChild.onCenter = new UICenterOnChild.OnCenterCallback(this.OnCenter);
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "tips/";
		defaultService.request.param.Add("cont", (int)this.bootParam.content);
		defaultService.onRecieveResponse += new ProtocolService.ProtocolServiceBase.OnRecieveResponse(this.OnReceive);
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		// The connect indicator stays up across both the request and the bundle load, and is
		// hidden at the end of OnLoadAsset.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	private void OnReceive(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		this.loader.Clear();
		this.tipsData = new Tips.TipsData(this.bootParam.content, param);
		this.loader.Add(this.tipsData.assetName);
		// Set replaces any earlier onLoad callbacks, so only OnLoadAsset runs when this bundle
		// finishes.
		EventDelegate.Set(this.loader.onLoad, new EventDelegate.Callback(this.OnLoadAsset));
		this.loader.Load(true);
	}

	private void OnLoadAsset()
	{
		this.main.gameObject.SetActive(true);
		// The checkbox starts from the server's stored status, which SaveCheckSetting later
		// compares against.
		this.checkBox.value = this.tipsData.checkStatus;
		// The checkbox is shown only when the server enables it and the opener did not pass
		// noCheck.
		this.checkBox.gameObject.SetActive(this.tipsData.enableCheck && !this.bootParam.noCheck);
		for (int i = 0; i < this.tipsData.pages.Count; i++)
		{
			TipsContent component = NGUITools.AddChild(this.centerOnChild.gameObject, this.contentPrefab).GetComponent<TipsContent>();
			component.onTap = new TipsContent.OnTapCallback(this.OnTapButton);
			component.Init(this.loader, this.tipsData.assetName, this.tipsData.pages[i]);
			this.pages.Add(component.gameObject);
			GameObject gameObject = NGUITools.AddChild(this.pageGrid.gameObject, this.togglePrefab);
			// The toggle's name is its page index, which OnTapPageToggle parses back to find the
			// page.
			gameObject.name = i.ToString();
			UIToggle component2 = gameObject.GetComponent<UIToggle>();
			this.pageToggles.Add(component2);
		}
		// With zero or one page the page indicator is hidden, since there is nothing to switch
		// between.
		if (this.pageToggles.Count <= 1)
		{
			this.pageGrid.gameObject.SetActive(false);
		}
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}

	public void OnTapPrev()
	{
		// currentIndex is not changed here; the centring call leads to OnCenter, which updates it.
		int index = this.currentIndex - 1;
		if (0 <= index)
		{
			this.centerOnChild.CenterOn(this.pages[index].transform);
		}
	}

	public void OnTapNext()
	{
		int index = this.currentIndex + 1;
		if (index < this.pages.Count)
		{
			this.centerOnChild.CenterOn(this.pages[index].transform);
		}
	}

	public void OnTapPageToggle(GameObject obj)
	{
		this.centerOnChild.CenterOn(this.pages[int.Parse(obj.name)].transform);
	}

	private void OnCenter(GameObject obj)
	{
		// The index of the centred page drives the toggle and arrows. For example, with 3 pages
		// and page 2 centred, the previous arrow shows and the next arrow hides.
		int num = this.pages.IndexOf(obj);
		this.currentIndex = num;
		this.pageToggles[this.currentIndex].value = true;
		this.prevArrow.SetActive(this.currentIndex > 0);
		this.nextArrow.SetActive(this.currentIndex < this.pages.Count - 1);
	}

	/// <summary>
	/// The callback is kept in a field so OnReceiveSaved can run it after the reply. A request is
	/// sent only when the check is enabled and its value differs from the server's status, sending
	/// 1 for checked and 0 otherwise. Otherwise the callback runs at once.
	/// </summary>
	private void SaveCheckSetting(Tips.OnFinishedSaveCallback callback)
	{
		this.onFinishedSave = callback;
		if (this.tipsData.enableCheck && this.tipsData.checkStatus != this.checkBox.value)
		{
			ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
			defaultService.url = "tips/save/";
			defaultService.request.param.Add("cont", (int)this.bootParam.content);
			defaultService.request.param.Add("check", (!this.checkBox.value) ? 0 : 1);
			defaultService.onRecieveResponse += new ProtocolService.ProtocolServiceBase.OnRecieveResponse(this.OnReceiveSaved);
			defaultService.isLoading = false;
			ProtocolManager.Request(defaultService);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}
		else if (this.onFinishedSave != null)
		{
			this.onFinishedSave();
		}
	}

	private void OnReceiveSaved(ProtocolService.ProtocolServiceBase service)
	{
		// The loading indicator shown by SaveCheckSetting is hidden before the continuation runs.
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		if (this.onFinishedSave != null)
		{
			this.onFinishedSave();
		}
	}

	public void OnClickCancel()
	{
		this.SaveCheckSetting(new Tips.OnFinishedSaveCallback(this.OnClose));
	}

	private void OnTapButton(Tips.PageData data)
	{
		// The tapped page is stored so OnMoveScene, which runs after saving, knows which button
		// was pressed.
		this.currentPageData = data;
		this.SaveCheckSetting(new Tips.OnFinishedSaveCallback(this.OnMoveScene));
	}

	private void OnMoveScene()
	{
		if (this.currentPageData == null)
		{
			return;
		}
		// NONE and any unlisted value do nothing. NOAWAKE_ALERT closes the tips scene instead of
		// changing scene.
		switch (this.currentPageData.btnType)
		{
		case Tips.BTNTYPE.COLOSSEUM:
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Colosseum, null);
			break;
		case Tips.BTNTYPE.QUEST:
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Quest, null);
			break;
		case Tips.BTNTYPE.COMPOSITION:
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Party, new Party.StartupInfo(Party.MODE.COMPOSITION, string.Empty));
			break;
		case Tips.BTNTYPE.GACHA:
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Gacha, null);
			break;
		case Tips.BTNTYPE.AWAKE:
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Party, new Party.StartupInfo(Party.MODE.CHARA_AWAKE, string.Empty));
			break;
		case Tips.BTNTYPE.NOAWAKE_ALERT:
			this.OnClose();
			break;
		}
	}

	private void OnClose()
	{
		// The owner is told about the close before the scene removes itself through its own
		// SceneRoot id.
		if (this.bootParam.onEvent != null)
		{
			this.bootParam.onEvent(Tips.EVENT.CLOSE, null);
		}
		SceneId sceneId = base.GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(sceneId);
	}

	public void OnChangeValue()
	{
		if (this.bootParam.onEvent != null)
		{
			// The tips instance is passed so the listener can read isChecked.
			this.bootParam.onEvent(Tips.EVENT.CHECK, this);
		}
	}

	public bool isChecked
	{
		get
		{
			return this.checkBox.value;
		}
	}

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UICenterOnChild centerOnChild;

	[SerializeField]
	private GameObject contentPrefab;

	[SerializeField]
	private UIToggle checkBox;

	[SerializeField]
	private UIGrid pageGrid;

	[SerializeField]
	private GameObject togglePrefab;

	[SerializeField]
	private ArrowButton prevArrow;

	[SerializeField]
	private ArrowButton nextArrow;

	private Tips.BootParam bootParam;

	private int currentIndex;

	private Tips.TipsData tipsData;

	private List<GameObject> pages = new List<GameObject>();

	private List<UIToggle> pageToggles = new List<UIToggle>();

	private Tips.PageData currentPageData;

	private Tips.OnFinishedSaveCallback onFinishedSave;

	public enum EVENT
	{
		OPEN = 1,
		CLOSE,
		CHECK
	}

	public enum CONTENT
	{
		NONE,
		COLOSSEUM,
		AWAKE,
		TRAINING,
		TOURNAMENT,
		SHINOU,
		LINKFIELD,
		NOAWAKE_ALERT,
		PROTECT,
		ROOKIE_RANKING,
		BATTLESHIP,
		MULTIBATTLE,
		ROOKIESHIP,
		RATEBATTLE
	}

	public enum BTNTYPE
	{
		NONE,
		COLOSSEUM,
		QUEST,
		COMPOSITION,
		GACHA,
		AWAKE,
		NOAWAKE_ALERT
	}

	public delegate void EventCallback(Tips.EVENT ev, object obj);

	public class BootParam
	{
		/// <summary>
		/// Every argument is optional; the defaults are NONE content, no callback, and the checkbox
		/// allowed.
		/// </summary>
		public BootParam(Tips.CONTENT cont = Tips.CONTENT.NONE, Tips.EventCallback callback = null, bool nocheck = false)
		{
			this.content = cont;
			this.onEvent = callback;
			this.noCheck = nocheck;
		}

		public Tips.CONTENT content;

		public Tips.EventCallback onEvent;

		public bool noCheck;
	}

	public class TipsData
	{
		/// <summary>
		/// Each flag is true only when its value parses to 1. A missing key leaves the flag false
		/// and the asset name null. "pages" is read as an array of dictionaries, one PageData per
		/// element, kept in order.
		/// </summary>
		public TipsData(Tips.CONTENT cont, IDictionary<string, object> data)
		{
			this.content = cont;
			object obj;
			if (data.TryGetValue("enblcheck", out obj))
			{
				this.enableCheck = (int.Parse(obj.ToString()) == 1);
			}
			if (data.TryGetValue("checkstat", out obj))
			{
				this.checkStatus = (int.Parse(obj.ToString()) == 1);
			}
			if (data.TryGetValue("enblbtn", out obj))
			{
				this.enableButton = (int.Parse(obj.ToString()) == 1);
			}
			if (data.TryGetValue("asset", out obj))
			{
				this.assetName = obj.ToString();
			}
			if (data.TryGetValue("pages", out obj))
			{
				object[] array = obj as object[];
				foreach (object obj2 in array)
				{
					this.pages.Add(new Tips.PageData(obj2 as IDictionary<string, object>));
				}
			}
		}

		public Tips.CONTENT content;

		public bool enableCheck;

		public bool checkStatus;

		public bool enableButton;

		public string assetName;

		public List<Tips.PageData> pages = new List<Tips.PageData>();
	}

	public class PageData
	{
		/// <summary>
		/// A missing key leaves the field at its default: index 0, button type NONE, no name, x 0
		/// and y -360. btntype is cast straight from its integer.
		/// </summary>
		public PageData(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("idx", out obj))
			{
				this.index = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("btntype", out obj))
			{
				this.btnType = (Tips.BTNTYPE)int.Parse(obj.ToString());
			}
			if (data.TryGetValue("btnname", out obj))
			{
				this.btnName = obj.ToString();
			}
			if (data.TryGetValue("btnx", out obj))
			{
				this.btnX = float.Parse(obj.ToString());
			}
			if (data.TryGetValue("btny", out obj))
			{
				this.btnY = float.Parse(obj.ToString());
			}
		}

		public int index;

		public Tips.BTNTYPE btnType;

		public string btnName;

		public float btnX;

		public float btnY = -360f;
	}

	private delegate void OnFinishedSaveCallback();
}
