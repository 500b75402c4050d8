/*
 * Runs the gacha screen. It fetches the gacha list from the server, builds a wrapping carousel of
 * list items with matching page toggles, and loads the background, spine and sound assets. A draw
 * moves through these steps in order: ShowGachaConfirm, which may first check with the server;
 * OnClickGachaExecute; OnReceiveGachaDone, which queues the result assets; OnLoadGachaResultAsset;
 * OnTapMask, which builds the effect; OnFinishedGachaEffect; and OnFinishedGachaResult, which
 * unloads everything and calls Init again. One AssetBundleLoader is shared by every stage, so it
 * is cleared, refilled and given a new onLoad callback each time. GachaConfirm holds the chosen
 * table from confirmation to execution, and EffectAction carries effect settings from the execute
 * response to OnTapMask.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections;
using System.Collections.Generic;

public class Gacha : MonoBehaviour
{
	[SerializeField]
	private AssetBundleLoader loader;
	[SerializeField]
	private ImageLoader imageLoader;
	[SerializeField]
	private GameObject main;
	/// <summary>
	/// One toggle per carousel slot, rebuilt in Init. OnCenter indexes it by an item's DataIndex.
	/// </summary>
	private List<UIToggle> pageToggles = new List<UIToggle>();
	[SerializeField]
	private UITexture bgTexture;
	[SerializeField]
	private SpineUtility spine;
	[SerializeField]
	private GameObject itemPrefab;
	[SerializeField]
	private GameObject popupBase;
	[SerializeField]
	private GameObject topView;
	[SerializeField]
	private GameObject topUI;
	[SerializeField]
	private GameObject tapMask;
	[SerializeField]
	private GachaAction actionView;
	[SerializeField]
	private GachaResult resultView;
	[SerializeField]
	private GachaRate rateView;
	[SerializeField]
	private GachaStamp stampView;
	[SerializeField]
	private GameObject errorPopup;
	[SerializeField]
	private UILabel errorMsg;
	[SerializeField]
	private GameObject gachaEffectObject;
	/// <summary>
	/// Not null only while an effect is built and playing. OnTapMask checks for null so repeated
	/// taps build it only once.
	/// </summary>
	private GachaEffect gachaEffect;
	[SerializeField]
	private GameObject touchMark;
	[SerializeField]
	private GameObject iconPrefab;
	[SerializeField]
	private GameObject accePrefab;
	[SerializeField]
	private TutorialGuide tutorialGuide;
	[SerializeField]
	private ArrowButton leftArrow;
	[SerializeField]
	private ArrowButton rightArrow;
	[SerializeField]
	private GameObject pageToggleObject;
	[SerializeField]
	private UIGrid pagingGrid;
	[SerializeField]
	private GameObject viewPrefab;
	[SerializeField]
	private GameObject viewParent;
	[SerializeField]
	private Commons.LongTap effectSkip;
	[SerializeField]
	private GachaConfirm gachaConfirm;
	[SerializeField]
	private SingleMaintenauncePopup maintePopup;
	[SerializeField]
	private GameObject selectErrorPopup;
	/// <summary>
	/// The single popup that ShowPopup keeps open. HidePopup clears it.
	/// </summary>
	private GameObject currentPopup;
	private GachaData.GachaTopData gachaData;
	/// <summary>
	/// Item most recently centered by UICenterOnChild. The prev/next buttons and the result flow
	/// read it, and the buttons do nothing while it is null.
	/// </summary>
	private GachaListItem centerItem;
	/// <summary>
	/// Set when centering settles. OnClickGachaExecute only proceeds when the confirm table's gid
	/// equals this item's Data.gid.
	/// </summary>
	private GachaListItem currentGacha;
	private GachaData.BootParam bootParam;
	private SpineUtility.SpineAsset spineAsset;
	private List<GachaListItem> gachaItems = new List<GachaListItem> ();
	/// <summary>
	/// The gid that Init rotates into slot 0. It comes from the boot param, and after a successful
	/// draw it becomes the drawn gid, or nextgid when that is positive.
	/// </summary>
	private int defaultGachaId;
	/// <summary>
	/// Sound effect ids queued as "se/&lt;id&gt;" bundles on every Init and cached into seClips by
	/// OnLoadAsset.
	/// </summary>
	private readonly List<int> effectSoundIds = new List<int>( new int[] { 
			25, 124, 514,
			515,
			600, 601, 602, 603, 604, 605, 606, 607, 608, 609, 610, 10002 } );
	/// <summary>
	/// Id-to-clip cache used by OnPlaySE. Ids from effectSoundIds are added only once, while ids
	/// from a draw's extendSoundIds are overwritten on each draw.
	/// </summary>
	private Dictionary<int, AudioClip> seClips = new Dictionary<int, AudioClip>();
	/// <summary>
	/// Wraps the same loader. The result view and the effect icons take their assets from it, and
	/// its cache is cleared after every result.
	/// </summary>
	private BonusData.Loaders loaders;
	/// <summary>
	/// Set by the STS_CHANGE_TABLE status. OnClickErrorClose consumes it to fetch the list again.
	/// </summary>
	private bool isReload;
	/// <summary>
	/// Instance of viewPrefab holding the carousel. It is destroyed and recreated by every Init.
	/// </summary>
	private GameObject gachaListContainer;
	private UICenterOnChild centerOnChild;
	private EffectAction effectAction = new EffectAction();
	private CampaignVoice campaignVoice;
	/// <summary>
	/// Once true, later OnReceive calls no longer create a CampaignVoice, so the campaign voice
	/// plays at most once for this component.
	/// </summary>
	private bool isPlayedCampaignVoice;

	/// <summary>
	/// The main view stays hidden until OnLoadAsset has applied the loaded assets.
	/// </summary>
	void Awake()
	{
		this.loaders = new BonusData.Loaders(this.loader);
		main.gameObject.SetActive (false);
	}

	public void OnStartScene(object param)
	{
		// A null param or one of another type falls back to defaultId 0. With 0, Init keeps slot 0
		// on the first list entry unless some gacha has gid 0.
		bootParam = param as GachaData.BootParam;
		if (bootParam == null) {
			bootParam = new GachaData.BootParam(0);
			bootParam.defaultId = 0;
		}
		defaultGachaId = bootParam.defaultId;

		//お知らせのフッターのゲーム本編ボタンからの遷移なのでフッターを表示する
		MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton(Footer.TYPE.GACHA);

		// The response goes to OnReceive, which ends in Init. The connect indicator shown here is
		// hidden in OnLoadAsset once assets are ready.
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "gacha/";
		service.onRecieveResponse += OnReceive;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}
	
	public void OnReceive(ProtocolService.ProtocolServiceBase service)
	{
		// Replaces gachaData on every response, so a reload discards the previous list.
		IDictionary<string, object> dic = service.responseObject.param;
		gachaData = new GachaData.GachaTopData();
		
		// ガチャリスト
		object obj;
		if (dic.TryGetValue ("gacha_list", out obj)) {

			GachaData.Gacha addItem;
			// Each entry gets a 1-based position: the first gets 1, the third gets 3.
			int num = 1;
			foreach (object item in obj as object[]) {
				addItem = new GachaData.Gacha(num, item as IDictionary<string, object>);
				gachaData.gachaList.Add (addItem);
				num++;
			}
		}

		//初回ガチャチュートリアル
		this.tutorialGuide.ParseFirstGuide(this.loader, dic);

		// A campaign voice is built only when no first-time tutorial runs, no voice has played yet
		// and the response carries "cpvoice". Otherwise it is cleared, so Init and OnLoadAsset
		// skip it.
		if (!tutorialGuide.isFirstGuide && !isPlayedCampaignVoice && dic.TryGetValue("cpvoice", out obj)) {
			campaignVoice = new CampaignVoice(Footer.TYPE.GACHA, obj as IDictionary<string, object>, null);
		} else {
			campaignVoice = null;
		}

		Init ();
	}
	
	/// <summary>
	/// Sends the same list request as OnStartScene without touching bootParam or the footer.
	/// OnClickErrorClose uses it after a table-change error.
	/// </summary>
	public void OnRelodeGacha()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "gacha/";
		service.onRecieveResponse += OnReceive;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}
	
	private void Init(List<GachaData.Gacha> list = null)
	{
		// A non-null list (the post-draw list) replaces the current data. Null keeps what
		// OnReceive built.
		if (list != null) {
			gachaData.gachaList = list;
		}

		//Assets

		// 背景用画像
		loader.Clear ();
		// Clearing first drops names queued by an earlier stage, since the loader is shared.
		loader.Add ("common_bg/common_bg_13");
		loader.Add ("common_bg/common_bg_4");
		loader.Add ("gacha/backeffect");
		// Tutorial navigation assets and campaign voice assets are never queued together, and the
		// tutorial takes precedence.
		if (tutorialGuide.isFirstGuide) {
			this.tutorialGuide.AddNaviAsset(this.loader);
		} else if(campaignVoice != null) {
			campaignVoice.AddAsset(loader);
		}

		if (gachaListContainer != null) {
			// Destroyed immediately so the old carousel items are gone before new children are
			// added under viewParent.
			DestroyImmediate (gachaListContainer);
		}

		gachaListContainer = NGUITools.AddChild (viewParent, viewPrefab);
		centerOnChild = gachaListContainer.GetComponentInChildren<UICenterOnChild> ();

		// wrapの設定
		UIWrapContent wrap = centerOnChild.GetComponent<UIWrapContent> ();
		// With equal min and max, NGUI's UIWrapContent wraps the content without an index limit.
		wrap.minIndex = 0;								// 最小値
		wrap.maxIndex = 0;								// 最大値
		// OnCenter fires on each centering. OnFinished runs after the spring settles and records
		// the current gacha.
		centerOnChild.onCenter = OnCenter;
		centerOnChild.onFinished = OnFinished;
		
		//ガチャリスト項目作成
		NGUITools.DestroyChildren(pagingGrid.transform);
		gachaItems.Clear ();
		pageToggles.Clear ();

		// Finds the position of defaultGachaId. If no gid matches, slot 0 keeps the first entry.
		int baseIdx = 0;
		for (int i=0; i < gachaData.gachaList.Count; i++) {
			if (gachaData.gachaList [i].gid == defaultGachaId) {
				baseIdx = i;
				break;
			}
		}
		// Rotates the list so slot 0 shows the default gacha. For example, with four entries and
		// the default at index 2, slots 0 to 3 get entries 2, 3, 0 and 1. Each toggle is named
		// after its slot number, which OnClickItemToggle parses back.
		for (int i = 0; i < gachaData.gachaList.Count; i++) {
			GachaData.Gacha gacha = gachaData.gachaList [baseIdx];
			GameObject toggle = NGUITools.AddChild (pagingGrid.gameObject, pageToggleObject);
			toggle.name = i.ToString ();
			UIToggle toggleComp = toggle.GetComponent<UIToggle> ();
			pageToggles.Add (toggleComp);

			GameObject obj = NGUITools.AddChild (centerOnChild.gameObject, itemPrefab);
			GachaListItem item = obj.GetComponent<GachaListItem> ();
			item.Init (i, baseIdx, gacha, OnClickImage, ShowGachaConfirm, imageLoader, loader);
			item.onClickStamp = OnClickStamp;
			gachaItems.Add (item);
			// Modulo wraps the index back to the list start after the last entry.
			baseIdx = (baseIdx + 1) % gachaData.gachaList.Count;
		}
		// Starts the image requests the list items queued during their Init.
		imageLoader.Load ();
		
		
		// Sound bundles join the same queue, so one Load call covers the background, the items and
		// the sounds.
		foreach( int id in this.effectSoundIds ) {
			this.loader.Add("se/" + id.ToString());
		}
		// Set replaces any earlier callback, for example OnLoadGachaResultAsset from a previous
		// draw.
		EventDelegate.Set(this.loader.onLoad, this.OnLoadAsset);
		this.loader.Load(true);
	}
	
	public void OnLoadAsset()
	{
		// Background
		bgTexture.mainTexture = this.loader.LoadObject( "common_bg/common_bg_13", "bg.png" ) as Texture2D;
		
		foreach (GachaListItem item in gachaItems) {
			item.OnLoadAsset (loader, imageLoader);
		}

		this.tutorialGuide.OnLoadFirstGuide(loader, false);

		//表示
		main.gameObject.SetActive(true);

		//ガチャ項目を中央に
		UIWrapContent wrapContent = centerOnChild.GetComponent<UIWrapContent> ();
		// After new children are added, sorting and wrapping place them in carousel order before
		// both grids reposition.
		wrapContent.SortBasedOnScrollMovement ();
		wrapContent.WrapContent ();
		pagingGrid.Reposition ();
		centerOnChild.GetComponent<UIGrid> ().Reposition ();
		// Resets the swipe sound's index to 0 to match the rotated slot 0.
		gachaListContainer.GetComponentInChildren<SwipeSound>().StartIndex = 0;

		// Spine
		if( !this.spine.created )
		{
			SpineUtility.SpineAssetDirect info = new SpineUtility.SpineAssetDirect( "gacha/backeffect", "motion" );
			this.spineAsset = SpineUtility.Load( info, loader );
			this.spine.Create( this.spineAsset, "gacha_back" );
		}
	
		foreach( int id in this.effectSoundIds )
		{
			// Already cached clips are kept. A clip missing from its bundle is not added, so
			// OnPlaySE later skips that id.
			if( !this.seClips.ContainsKey( id ) )
			{
				AudioClip clip = this.loader.LoadObject( "se/" + id.ToString(), id.ToString() ) as AudioClip;
				if( clip != null )
				{
					this.seClips.Add( id, clip );
					if( id == 514 ) // プレミアムフレンドガチャ待機SEはBGM扱いにして切り替えない
						MonoSingleton<SoundManager>.instance.RegistBGM( id.ToString(), clip, false );
				}
			}
		}
		
		// Hides the connect indicator shown by OnStartScene or OnRelodeGacha.
		MonoSingleton<SceneManager>.instance.HideLoading(0, false);
		
		//チュートリアル表示
		if (this.tutorialGuide.isFirstGuide) {
			this.tutorialGuide.StartFirstGuide(0, false);
		} else if(campaignVoice != null) {
			campaignVoice.OnLoadAsset(loader, true);
			isPlayedCampaignVoice = true;
		}
	}

	public void OnRemoveScene()
	{
		// Releases the BGM registration that OnLoadAsset made for the clip under "514".
		MonoSingleton<SoundManager>.instance.UnRegistBGM( "514" );
	}
	
	void OnClickImage(GachaData.Gacha data)
	{
		// Gachas without an announcement do nothing. Only WEBVIEW announcements open a scene, and
		// other types are ignored.
		if(data.announce == null)
		{
			return;
		}
		
		AnnounceData.TYPE type = data.announce.type;
		if(type == AnnounceData.TYPE.WEBVIEW)
		{
			AnnounceWebView.BootParam param = new AnnounceWebView.BootParam();
			param.url = data.announce.url;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, param);
		}
	}
	
	void OnClickStamp(GachaData.Gacha data)
	{
		stampView.Show(data);
	}

	public void ShowPopup(GameObject popup)
	{
		
		//他のポップアップは消しておく
		if (currentPopup != null) {
			currentPopup.SetActive (false);
		} 
		
		popupBase.SetActive (true);
		popup.SetActive (true);
		
		currentPopup = popup;
		
	}
	
	public void HidePopup()
	{
		
		popupBase.SetActive (false);
		if (currentPopup != null) {
			currentPopup.SetActive (false);
			currentPopup = null;
		} 
		
	}
	
	public void OnClickReturn()
	{
		
	}
	
	public void OnCenter(GameObject obj)
	{
		// Null is ignored. Otherwise it records the centered item and turns on the toggle at its
		// DataIndex.
		if (obj != null) {
			GachaListItem item = obj.GetComponent<GachaListItem> ();
			centerItem = item;
			pageToggles [item.DataIndex].value = true;
		}
	}
	
	public void OnFinished()
	{
		if (centerItem != null) {
			SetCurrentGachaInfo ( centerItem );
		}
	}
	
	public void OnClickPrevButton()
	{
		if (centerItem != null) {
			// Wraps from the first item to the last. For example, with five items, Index 0 moves
			// to index 4.
			int idx = centerItem.Index - 1;
			if(idx < 0) {
				idx = gachaItems.Count - 1;
			}
			centerOnChild.CenterOn(gachaItems[idx].gameObject.transform);
		}
	}
	
	public void OnClickNextButton()
	{
		if (centerItem != null) {
			// Wraps from the last item back to index 0.
			int idx = centerItem.Index + 1;
			if(idx >= gachaItems.Count) {
				idx = 0;
			}
			centerOnChild.CenterOn(gachaItems[idx].gameObject.transform);
		}
	}
	
	public void OnClickItemToggle(GameObject obj)
	{
		
		// The toggle name is the slot number set in Init. A name that isn't numeric makes
		// int.Parse throw.
		int index = int.Parse (obj.name);
		
		foreach (GachaListItem item in gachaItems) {
			if (index == item.DataIndex) {
				centerOnChild.CenterOn(item.gameObject.transform);
				break;
			}
		}
	}

	//現在のガチャ内容をセットする
	void SetCurrentGachaInfo(GachaListItem item, bool updateFlg = false) {
		// Only records the item as currentGacha, which OnClickGachaExecute compares against.
		currentGacha = item;
	}

	void DisableCollider(GameObject obj) {
		BoxCollider collider = obj.GetComponent<BoxCollider> ();
		collider.enabled = false;
	}

	//ガチャ確認ポップアップ
	public void ShowGachaConfirm(GachaData.GachaTable data) {
		// A select gacha with no chosen icon opens the selection error popup and stops.
		if (data.gacha.selectGacha != null && data.gacha.selectGacha.iconData == null) {
			this.selectErrorPopup.SetActive(true);
			return;
		}

		if (data.gacha.isPreConfirm) {
			// The table is stored before the request because OnReceiveGachaConfirm reads it back
			// through GetData.
			this.gachaConfirm.SetData( data );

			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "gacha/execute/confirm/";
			service.request.param.Add("gid", data.gid);
			service.onRecieveResponse += OnReceiveGachaConfirm;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		} else {
			this.gachaConfirm.Show (data, imageLoader);
		}
	}

	private void OnReceiveGachaConfirm(ProtocolService.ProtocolServiceBase service)
	{
		// If the reply has "errurl", a web view opens with an optional title and no confirm is
		// shown. Otherwise the stored table is shown.
		IDictionary<string, object> dic = service.responseObject.param;
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

		object obj;
		if (dic.TryGetValue ("errurl", out obj)) {
			CommonWebView.BootParam param = new CommonWebView.BootParam(CommonWebView.TYPE.NONE, 0, 0, null, null);
			param.directUrl = obj.ToString();
			if( dic.TryGetValue ("title", out obj) )
			{
				param.title = obj.ToString();
			}
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CommonWebView, param);
		}  else {
			GachaData.GachaTable data = this.gachaConfirm.GetData();
			this.gachaConfirm.Show (data, imageLoader);
		}
	}

	public void CloseGachaConfirm() {
		this.gachaConfirm.Hide ();
	}
	
	public void OnClickGachaExecute ()
	{
		GachaData.GachaTable data = this.gachaConfirm.GetData();
		// Returns with the popup still open when nothing is stored or the stored gid differs from
		// the centered gacha's gid.
		if(data == null || data.gid != currentGacha.Data.gid)
		{
			return;
		}
		
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "gacha/execute/";
		service.request.param.Add("gid", data.gid);
		service.request.param.Add("gacha_type", (int)data.gachaType);
		service.onRecieveResponse += OnReceiveGachaDone;

		//連続起動防止
		if (data.limitNum == 0 || data.count <= data.limitNum) {
			service.request.param.Add ("tid", data.tid);
			service.request.param.Add ("cost_category", (int)data.payType);
			service.request.param.Add ("cost_id", data.payId);
			service.request.param.Add ("cost_num", data.priceNow);
			// 選択ガチャの場合 
			if(data.gacha.selectGacha != null) {
				// The selected mid is sent only for select gachas.
				service.request.param.Add ("selmid", data.gacha.selectGacha.mid);
			}

			service.isLoading = false;
			ProtocolManager.Request (service);
			MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
		}

		CloseGachaConfirm ();
	}

	public void CloseSelectErrorPopup() {
		this.selectErrorPopup.SetActive (false);
	}
	
	/// <summary>
	/// The list that Init rebuilds from after the result. Null makes Init keep the current data.
	/// </summary>
	List<GachaData.Gacha> nextGachaList = null;
	public void OnReceiveGachaDone(ProtocolService.ProtocolServiceBase service)
	{
		// Reset first so a failed draw leaves no stale list and a default of 0.
		this.nextGachaList = null;
		this.defaultGachaId = 0;
		
		IDictionary<string, object> dic = service.responseObject.param;
		object obj;
		GachaData.EXESTATUS status = GachaData.EXESTATUS.STS_NOSTATUS;
		//ガチャ成功チェック
		if (dic.TryGetValue ("status", out obj)) {
			// The status is parsed from its string form. If it is missing, STS_NOSTATUS matches no
			// case and falls to the default error message.
			status = (GachaData.EXESTATUS)int.Parse (obj.ToString ());
		}
		// Clears the queue before the result assets are queued, including on failure.
		this.loader.Clear();
		if ((int)status == (int)GachaData.EXESTATUS.STS_OK) {

			GachaData.GachaTable data = this.gachaConfirm.GetData ();
			this.defaultGachaId = data.gid;

			//次回表示用ガチャリスト
			if (dic.TryGetValue ("param", out obj) && centerItem != null) {
				IDictionary<string, object> param = obj as IDictionary<string, object>;
				if (param.TryGetValue ("gacha_list", out obj)) {
					this.nextGachaList = new List<GachaData.Gacha>();
					int num = 1;
					foreach (object item in obj as object[]) {
						this.nextGachaList.Add(new GachaData.Gacha(num, item as IDictionary<string, object>));
						num++;
					}
				}
				//デフォルト選択ガチャ
				if (param.TryGetValue ("nextgid", out obj)) {
					int nextGid = int.Parse (obj.ToString ());
					if (0 < nextGid) {
						this.defaultGachaId = nextGid;
					}
				}
			}

			// 演出パラメータ処理
			this.effectAction.Set(dic);
			foreach( int id in this.effectAction.extendSoundIds ) {
				this.loader.Add("se/" + id.ToString());
			}

			// The result view fills dataList from the response. Each entry then queues an
			// accessory or character illustration bundle by category.
			resultView.AddAssets (data.gachaType, this.loaders, dic);
			foreach (GachaCharIcon.Data item in this.resultView.dataList) {
				//装備情報
				if (item.category == BonusData.ITEMCATEGORY.EQUIPMENT) {
					this.loader.Add("accs_illust/" + item.mid );
				}
				//キャラ情報
				else {
					this.loader.Add("char_illust/" + item.mid );
				}
			}

			// Replaces the OnLoadAsset callback so this load finishes in the result path.
			EventDelegate.Set(this.loader.onLoad, this.OnLoadGachaResultAsset);
			this.loader.Load(true);

			//成功したらリストをリロードする
			//成功時は特に表示しない
		} else {

			// NOCOIN and MAINTENANCE return without the error popup, each hiding the loading
			// indicator itself. Every other status sets a message and shows errorPopup.
			switch (status) {
			case GachaData.EXESTATUS.STS_NOGRAN:
				errorMsg.text = Localization.Get ("GHA_ERR_NOGRAN");
				break;		
			case GachaData.EXESTATUS.STS_NOCOIN:
				MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show (string.Empty);
				MonoSingleton<SceneManager>.instance.HideLoading (0f, false);
				return;
			case GachaData.EXESTATUS.STS_NOITEM:
				errorMsg.text = Localization.Get ("GHA_ERR_NOITEM");
				break;
			case GachaData.EXESTATUS.STS_TIMEERROR:
				errorMsg.text = Localization.Get ("GHA_ERR_TIMEERROR");
				break;
			case GachaData.EXESTATUS.STS_MAINTENANCE:
				if (dic.TryGetValue ("mainte", out obj)) {
					this.maintePopup.Show (obj as IDictionary<string, object>);
				} else {
					ProtocolService.DefaultService errorSrv = new ProtocolService.DefaultService ();
					errorSrv.resultCode = ProtocolResultCode.None;
					errorSrv.errorCode = ErrorCode.GACHA_NODATA_MAINTENANCE.ToText();
					MonoSingleton<SceneManager>.instance.AddScene (SceneId.Alert, errorSrv);
				}
				MonoSingleton<SceneManager>.instance.HideLoading (0f, false);
				return;
			case GachaData.EXESTATUS.STS_CHANGE_TABLE:
				errorMsg.text = Localization.Get ("GHA_ERR_CHANGE_TABLE");
				// Flags a reload so that closing the error popup fetches the list again.
				isReload = true;
				break;
			default:
				errorMsg.text = Localization.Get ("GHA_ERR_DEF");
				break;
			}
			errorPopup.gameObject.SetActive (true);
			MonoSingleton<SceneManager>.instance.HideLoading (0f, false);
		}
	}
	
	public void OnLoadGachaResultAsset()
	{
		this.resultView.OnLoadAssets(this.loaders);
		// Extra sound clips overwrite existing entries, and a clip that failed to load is stored
		// as null.
		foreach( int id in this.effectAction.extendSoundIds )
		{
			AudioClip clip = this.loader.LoadObject( "se/" + id.ToString(), id.ToString() ) as AudioClip;
			if( this.seClips.ContainsKey( id ) )
			{
				this.seClips[ id ] = clip;
			}
			else
			{
				this.seClips.Add( id, clip );
			}
		}
		
		
		topUI.gameObject.SetActive (false);
		spine.gameObject.SetActive (false);
		
		// フッター非表示が終了したら演出に進む
		UIPlayAnimation footerAnim = MonoSingleton<SceneManager>.instance.GetFooter()._anim;
		// Waits for the footer hide animation. The handler clears onFinished so it runs once and
		// doesn't stack on later draws, then shows the tap mask, fades out the BGM and hides
		// loading.
		EventDelegate.Add(footerAnim.onFinished, ()=>{
			footerAnim.onFinished.Clear();
			tapMask.gameObject.SetActive (true);
			touchMark.gameObject.SetActive (true);
			MonoSingleton<SoundManager>.instance.StopBGM( true, 1 );
			MonoSingleton<SceneManager>.instance.HideLoading (0.0f, false);
		});
		MonoSingleton<SceneManager>.instance.HideHeader(true);
		MonoSingleton<SceneManager>.instance.HideFooter(true);
	}
	
	public void OnTapMask()
	{
		// Builds the effect only on the first tap while none exists.
		if (gachaEffect == null) {
			topView.SetActive (false);
			touchMark.SetActive (false);
			
			gachaEffect = NGUITools.AddChild (this.gameObject, gachaEffectObject).GetComponent<GachaEffect> ();
			
			gachaEffect._gachaTypeList = new List<GachaEffect.GachaType>();
			gachaEffect._gachaRarityList = new List<GachaEffect.GachaRarity>();
			gachaEffect._seedTypeList = new List<GachaEffect.SeedType>();
			gachaEffect._frameTypeList = new List<GachaEffect.FrameType>();
			
			// Each result entry adds one illustration, one inactive icon and one item to each of
			// the four parallel type, rarity, seed and frame lists, all in dataList order.
			foreach (GachaCharIcon.Data item in resultView.dataList) {
				if (item.category == BonusData.ITEMCATEGORY.EQUIPMENT) {
					Texture2D illustTexture = this.loader.LoadObject("accs_illust/" + item.mid, "N.png") as Texture2D;
					gachaEffect.characterIllust.Add (illustTexture);
					
					AccessoryIconBase acceIcon = NGUITools.AddChild (gachaEffect._basePanel.gameObject, accePrefab).GetComponent<
						AccessoryIconBase> ();
					AccessoryIconBase.Data data = new AccessoryIconBase.Data ();
					data.mid = item.mid;
					data.rare = item.rare;
					data.awake = 0;
					acceIcon.Init (data, loaders.accsAsset);
					acceIcon.gameObject.SetActive(false);
					gachaEffect.characterIcon.Add (acceIcon.gameObject);
					gachaEffect._gachaTypeList.Add (GachaEffect.GachaType.Accessary);
					
				} else {
					Texture2D illustTexture = this.loader.LoadObject("char_illust/" + item.mid, "N.png") as Texture2D;
					gachaEffect.characterIllust.Add (illustTexture);
					
					PlainCharacterIcon charIcon = NGUITools.AddChild (gachaEffect._basePanel.gameObject, iconPrefab).GetComponent<
						PlainCharacterIcon> ();
					charIcon.Init (item, loaders.iconAsset);
					charIcon.gameObject.SetActive(false);
					gachaEffect.characterIcon.Add (charIcon.gameObject);
					gachaEffect._gachaTypeList.Add (GachaEffect.GachaType.Character);
				}
				gachaEffect._gachaRarityList.Add (ConvertRarity (item.rare));
				gachaEffect._seedTypeList.Add (ConvertSeed (item.seed));
				gachaEffect._frameTypeList.Add (ConvertFrame (item.frame));
			}
			
			gachaEffect.onFinished = OnFinishedGachaEffect;
			gachaEffect.onPlayBGM = this.OnPlayBGM;
			gachaEffect.onPlaySE = this.OnPlaySE;
			
			gachaEffect._count = resultView.dataList.Count;
			
			// 演出パターン取得
			if(effectAction.monoType != 0) {
				gachaEffect._playType = ConvertPlayType ((int)effectAction.monoType);
			}
			if(effectAction.chargeType != 0) {
				gachaEffect._chargeType = ConvertChargeType ((int)effectAction.chargeType);
			}
			// ピックアップ演出
			gachaEffect._isAuge = effectAction.revive;
			if (effectAction.revive) {
				gachaEffect._revivalType = ConvertReviveType( effectAction.reviveType );
			}
			// The pickup index is applied only when it is 0 or more and seedChange is positive.
			if( 0 <= effectAction.pickupIdx && 0 < effectAction.seedChange ) {
				gachaEffect._augeSeedNum = effectAction.pickupIdx;
			}
			gachaEffect._isMonolithVoice = effectAction.monoVoice;
			gachaEffect._isMonolithCutIn = effectAction.monoCutin;
			gachaEffect._isSeedVoice = effectAction.seedVoice;

			gachaEffect.gameObject.SetActive (true);

			// スキップボタン表示
			effectSkip.gameObject.SetActive(true);
		} else {
		}
	}
	
	public void OnEffectSkip()
	{
		// Skipping goes straight to the finish path, which destroys the effect and shows the
		// result.
		OnFinishedGachaEffect();
	}
	
	private GachaEffect.GachaRarity ConvertRarity (int rarity)
	{
		// Maps the rarity name from CharRarityName. Unknown names fall back to N.
		string rareStr = CommonAtlasSprite.CharRarityName( rarity );
		switch (rareStr) {
		case "N":
			return GachaEffect.GachaRarity.N;
		case "HN":
			return GachaEffect.GachaRarity.HN;
		case "R":
			return GachaEffect.GachaRarity.R;
		case "UR":
			return GachaEffect.GachaRarity.UR;
		case "GOD":
			return GachaEffect.GachaRarity.GOD;
		default:
			return GachaEffect.GachaRarity.N;
		}
	}
	
	private GachaEffect.PlayType ConvertPlayType ( int monoType )
	{
		// Values 1 to 3 map to colors. Any other value falls back to Blue, though OnTapMask never
		// passes 0.
		switch (monoType) {
		case 1:
			return GachaEffect.PlayType.Blue;
		case 2:
			return GachaEffect.PlayType.Red;
		case 3:
			return GachaEffect.PlayType.Rainbow;
		default:
			return GachaEffect.PlayType.Blue;
		}
	}
	
	private GachaEffect.ChargeType ConvertChargeType ( int chargeType )
	{
		// Values 1 to 5 map to charge levels. Any other value falls back to Low.
		switch (chargeType) {
		case 1:
			return GachaEffect.ChargeType.Low;
		case 2:
			return GachaEffect.ChargeType.Blue;
		case 3:
			return GachaEffect.ChargeType.Yellow;
		case 4:
			return GachaEffect.ChargeType.Red;
		case 5:
			return GachaEffect.ChargeType.Rainbow;
		default:
			return GachaEffect.ChargeType.Low;
		}
	}
	
	private GachaEffect.SeedType ConvertSeed (int seed)
	{
		// Values 1 to 4 map to seed types. Any other value falls back to Default.
		switch (seed) {
		case 1:
			return GachaEffect.SeedType.Default;
		case 2:
			return GachaEffect.SeedType.Silver;
		case 3:
			return GachaEffect.SeedType.Gold;
		case 4:
			return GachaEffect.SeedType.Rainbow;
		default:
			return GachaEffect.SeedType.Default;
		}
	}

	private GachaEffect.FrameType ConvertFrame (int frame)
	{
		// Only the value 1 gives the Rainbow frame.
		if( frame == 1 )
		{
			return GachaEffect.FrameType.Rainbow;
		}
		return GachaEffect.FrameType.Default;
	}

	private GachaEffect.RevivalType ConvertReviveType (int type)
	{
		// Only the value 1 gives Miku. Every other value gives Auge.
		if( type == 1 )
		{
			return GachaEffect.RevivalType.Miku;
		}
		return GachaEffect.RevivalType.Auge;
	}

	private void OnPlayBGM( int id )
	{
		// The id is used as a string key, which matches the registration name OnLoadAsset gives
		// clip 514.
		MonoSingleton<SoundManager>.instance.PlayBGM( id.ToString(), false, 0.0f );
	}
	
	private void OnPlaySE( int id ) 
	{
		// Ids with no cached clip are silently ignored.
		if( this.seClips.ContainsKey( id ) )
		{
			MonoSingleton<SoundManager>.instance.PlaySE( this.seClips[ id ] );
		}
		else
		{
		}
	}

	public void OnFinishedGachaEffect()
	{
		// Restores the top UI, destroys the effect and nulls the field so the next OnTapMask can
		// build a new one.
		tapMask.SetActive (false);
		topUI.SetActive (true);
		spine.gameObject.SetActive (true);

		effectSkip.gameObject.SetActive(false);
		
		gachaEffect.gameObject.SetActive (false);
		DestroyImmediate (gachaEffect.gameObject);
		gachaEffect = null;
		
		SceneRoot sceneRoot = GetComponentInParent<SceneRoot>();
		// Restores the scene's BGM unless it is Stop or None.
		if( sceneRoot != null && sceneRoot.bgmId != BgmId.Stop && sceneRoot.bgmId != BgmId.None )
		{
			MonoSingleton<SoundManager>.instance.PlayBGM( sceneRoot.bgmId, true, 1.0f );
		}
		MonoSingleton<SoundManager>.instance.StopSE();
		
		//結果表示処理へ
		OnGachaResult();
	}
	
	public void OnGachaResult()
	{
		actionView.Hide ();
		// OnFinishedGachaResult runs when the result view closes.
		resultView.onFinished = OnFinishedGachaResult;
		resultView.Show ();
	}
	
	public void OnFinishedGachaResult()
	{
		resultView.Hide ();
		GachaListItem nextItem = null;
		// Picks the item whose Data.id equals the centered item's Index plus one and records it as
		// current.
		foreach (GachaListItem item in gachaItems) {
			if (item.Data.id == (centerItem.Index + 1)) {
				nextItem = item;
			}
		}
		if (nextItem != null) {
			SetCurrentGachaInfo ( nextItem, true);
		}

		main.gameObject.SetActive (false);
		// Bundles are unloaded and the cache is cleared before Init queues and loads assets again.
		loader.Unload ();
		this.loaders.ClearCache();

		this.ShowTopView();

		// Rebuilds from the post-draw list, centered on the defaultGachaId set in
		// OnReceiveGachaDone.
		Init( this.nextGachaList );
	}
	
	public void ShowTopView()
	{
		topView.gameObject.SetActive(true);
		MonoSingleton<SceneManager>.instance.ShowFooter(true);
	}
	
	public void HideTopView()
	{
		topView.gameObject.SetActive(false);
		MonoSingleton<SceneManager>.instance.HideFooter(false);
	}
	
	public void OnGachaRate()
	{
		rateView.Show (null);
	}
	
	public void OnClickErrorClose()
	{
		errorPopup.gameObject.SetActive (false);
		// The flag is cleared after the reload request is sent.
		if (isReload) {
			OnRelodeGacha();
			isReload = false;
		}
	}
	
	public void OnBackKey()
	{
		//マイページへ戻る
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
	}

	/// <summary>
	/// 購入時にポップアップを表示する
	/// </summary>
	[System.Serializable]
	private class GachaConfirm
	{
		[SerializeField]
		private GameObject baseObject;
		[SerializeField]
		private UILabel descLabel;
		[SerializeField]
		private UILabel beforeLabel;
		[SerializeField]
		private UILabel afterLabel;
		[SerializeField]
		private UITexture beforeTexture;
		[SerializeField]
		private UITexture aftertexture;
		/// <summary>
		/// Holds the table from Show or SetData until GetData. It stays set after Hide.
		/// </summary>
		private GachaData.GachaTable data;
		
		public void Show (GachaData.GachaTable data, ImageLoader imageLoader)
		{
			this.data = data;
			
			this.baseObject.SetActive (true);
			
			// Builds the message with NGUI color tags, the price formatted with thousands
			// separators (1500 becomes "1,500") and a line break. MULTI tables get a fixed prefix
			// before gname.
			this.descLabel.text = string.Format ("[321300FF]{0}[A80000FF]{1}個[-]を消費して、{2}{3}を実行します。"
			                                     , data.payName
			                                     , data.priceNow.ToString ("#,0")
			                                     , System.Environment.NewLine
			                                     , (data.gachaType == GachaData.GACHATYPE.MULTI ? "10連" : string.Empty) + data.gname
			                                     );
			Color col = new Color ();
			
			// Coin tables compute the balance from the player's coin total, and other tables from
			// have_num. The after-label turns yellow when the balance stays at or above zero and
			// red otherwise: coin 100 with price 150 shows "-50" in red.
			if (data.payType == GachaData.PAYTYPE.COIN) {
				beforeLabel.text = MonoSingleton<DataManager>.instance.playerData.coin.ToString ("#,0");
				afterLabel.text = (MonoSingleton<DataManager>.instance.playerData.coin - data.priceNow).ToString ("#,0");
				
				if (ColorUtility.TryParseHtmlString (MonoSingleton<DataManager>.instance.playerData.coin - data.priceNow > -1 ? "#FFFF00" : "#FF0000", out col)) {
					this.afterLabel.color = col;
				}
			} else {
				beforeLabel.text = data.have_num.ToString ("#,0");
				afterLabel.text = (data.have_num - data.priceNow).ToString ("#,0");
				
				if (ColorUtility.TryParseHtmlString (data.have_num - data.priceNow > -1 ? "#FFFF00" : "#FF0000", out col)) {
					this.afterLabel.color = col;
				}
				
			}
			
			// Both textures load from the same pay item URL.
			imageLoader.LoadTexture (beforeTexture, data.payItemUrl, false);
			imageLoader.LoadTexture (aftertexture, data.payItemUrl, false);

		}
		
		public void Hide ()
		{
			this.baseObject.SetActive (false);
		}
		
		public GachaData.GachaTable GetData ()
		{
			return this.data;
		}
		
		public void SetData (GachaData.GachaTable d)
		{
			this.data = d;
		}
	}

	/// <summary>
	/// 演出誘導登録
	/// </summary>
	private class EffectAction
	{
		/// <summary>
		/// 0 means no mono effect type, and OnTapMask then keeps the effect's default.
		/// </summary>
		public int monoType;

		public int chargeType;
		
		/// <summary>
		/// -1 means no pickup index was given.
		/// </summary>
		public int pickupIdx = -1;

		public int seedChange;

		public bool revive;
		
		public int reviveType;
		
		public bool monoVoice;

		public bool monoCutin;

		public bool seedVoice;

		public List<int> extendSoundIds = new List<int>();

		/// <summary>
		/// Resets the fields to their defaults before reading the "effect" dictionary. Keys that
		/// are absent keep those defaults, and each boolean becomes true only when its value parses
		/// to 1.
		/// </summary>
		public void Set(IDictionary<string, object> data) {

			this.monoType = 0;
			this.chargeType = 0;
			this.pickupIdx = -1;
			this.revive = false;
			this.reviveType = 0;
			this.monoVoice = false;
			this.monoCutin = false;
			this.seedVoice = false;
			extendSoundIds.Clear();

			object obj;
			if( data.TryGetValue( "effect", out obj ) )
			{
				IDictionary<string, object> dic = obj as IDictionary<string, object>;
				if( dic.TryGetValue( "mtype", out obj ) ) monoType = int.Parse( obj.ToString() );
				if( dic.TryGetValue( "ctype", out obj ) ) chargeType = int.Parse( obj.ToString() );
				if( dic.TryGetValue( "pickup", out obj ) ) pickupIdx = int.Parse( obj.ToString() );
				if( dic.TryGetValue( "seedchg", out obj ) ) seedChange = int.Parse( obj.ToString() );
				if( dic.TryGetValue( "revive", out obj ) ) revive = int.Parse( obj.ToString() ) == 1 ? true : false;
				if( dic.TryGetValue( "revivetype", out obj ) ) reviveType = int.Parse( obj.ToString() );
				if( dic.TryGetValue( "mvoice", out obj ) ) monoVoice = int.Parse( obj.ToString() ) == 1 ? true : false;
				if( dic.TryGetValue( "mcutin", out obj ) ) monoCutin = int.Parse(obj.ToString()) == 1 ? true : false;
				if( dic.TryGetValue( "seedvoice", out obj ) ) seedVoice = int.Parse(obj.ToString()) == 1 ? true : false;
				// "seids" is an array of sound ids. They are queued and loaded by the result path.
				if( dic.TryGetValue( "seids", out obj ) ) {
					foreach (object item in obj as object[]) {
						extendSoundIds.Add (int.Parse( item.ToString() ) );
					}
				}
			}
		}
		
	}

}
