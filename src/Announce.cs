/*
 * Shows notices from the server as a paged list filtered by genre, with an optional queue of
 * full-screen banners shown first. OnStartScene requests page 1. OnReceive stores the response as
 * a TopicList, updates the unread counters for each genre and the caller's total badge, and syncs
 * the genre toggles. It then either queues banners and waits for the image loader, or goes
 * straight to ShowPopup. Banners are shown one per tap until the queue is empty, and then the list
 * appears. Opening a WEBVIEW topic marks it read on the server, and the server's reply refreshes
 * the counters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using AnnounceData;

namespace Announce
{
/// <summary>
/// お知らせ.
/// </summary>
public class Announce : MonoBehaviour
{
	/// <summary>
	/// 画像ローダー.
	/// </summary>
	[SerializeField]
	private ImageLoader loader;


	/// <summary>
	/// メイン要素.
	/// </summary>
	[SerializeField]
	private GameObject main;

	/// <summary>
	/// スクロールビュー.
	/// </summary>
	[SerializeField]
	private UIScrollView scrollView;

	/// <summary>
	/// アイテムテーブル.
	/// </summary>
	[SerializeField]
	private UITable itemTable;

	/// <summary>
	/// アイテムプレハブ.
	/// </summary>
	[SerializeField]
	private GameObject itemPrefab;

	/// <summary>
	/// 画像アイテムプレハブ.
	/// </summary>
	[SerializeField]
	private GameObject itemImagePrefab;

	/// <summary>
	/// ジャンルの未読数.
	/// </summary>
	[SerializeField]
	private NoticeNumPrefab UnreadNum_Announce;


	/// <summary>
	/// 遊び方の未読数.
	/// </summary>
	[SerializeField]
	private NoticeNumPrefab UnreadNum_PlayGuide;

	/// <summary>
	/// メンテナンス情報の未読数.
	/// </summary>
	[SerializeField]
	private NoticeNumPrefab UnreadNum_Mainte;

	/// <summary>
	/// ページャー.
	/// </summary>
	[SerializeField]
	private Pager pager;



	/// <summary>
	/// 大型ページTexture.
	/// </summary>
	[SerializeField]
	private UITexture	bigEventBannerTexture;

    /// <summary>
    /// Links one genre toggle's root object to its genre and label. OnChangeGenre finds an entry by
    /// its root, and the label colour and UIToggle state follow selectedGenre.
    /// </summary>
    [System.Serializable]
    public class ToggleButtonUI
    {
        public GameObject root;
        public GENRE      genre;
        public UILabel    label;
    }

    /// <summary>
    /// If two entries share a root, FirstOrDefault in OnChangeGenre picks the first one.
    /// </summary>
    [SerializeField]
    List<ToggleButtonUI> toggles = new List<ToggleButtonUI>();

    /// <summary>
    /// お知らせリスト.
    /// </summary>
    private TopicList		topicList;

	/// <summary>
	/// 未読お知らせ数.
	/// </summary>
	private NoticeNumPrefab unreadAnnounceNum;



	/// <summary>
	/// 頭出し済みフラグ.
	/// </summary>
	private bool isInited;

	/// <summary>
	/// ジャンルデータ
	/// </summary>
	private GENRE selectedGenre;
	
	/// <summary>
	/// 大型バナー情報キュー
	/// </summary>
	private Queue<EventBigBanner> bigBanners = new Queue<EventBigBanner>();
	/// <summary>
	/// 大型バナー削除待機判定
	/// </summary>
	private bool			isEnableToClose_BigEventBanner = true;
	/// <summary>
	/// 大型ページ Gameobject
	/// </summary>
	[SerializeField]
	private GameObject		bigEventBannerBase;
	/// <summary>
	/// The list and the banner stay hidden until a response arrives. Every pager selection goes
	/// through PageRequest, so each page change sends a new server request.
	/// </summary>
	void Awake()
	{
		this.main.SetActive(false);
		this.bigEventBannerBase.SetActive(false);
		this.pager.onSelect = this.PageRequest;
		this.scrollView.restrictWithinPanel = true;
		this.scrollView.disableDragIfFits = true;
		this.isEnableToClose_BigEventBanner = true;
		// While this is false, PageRequest sends is_first instead of a genre.
		this.isInited = false;
	}

	/// <summary>
	/// The badge is taken from param with a cast. If param is null or another type,
	/// unreadAnnounceNum stays null and the total is never pushed.
	/// </summary>
	public void OnStartScene(object param)
	{
		this.unreadAnnounceNum = param as NoticeNumPrefab;
		this.PageRequest(1);
	}

	/// <summary>
	/// ページリクエスト.
	/// </summary>
	/// <param name="page">ページ.</param>
	private void PageRequest(int page)
	{
		// DestroyImmediate removes each child right away, so childCount falls and the loop ends. A
		// deferred Destroy would leave childCount unchanged, and the loop would not finish.
		while (this.itemTable.gameObject.transform.childCount != 0)
		{
			Transform child = this.itemTable.gameObject.transform.GetChild(0);
			DestroyImmediate(child.gameObject);
		}
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url                                      =  "announce/";
		service.request.param.Add("page", page);

		// Before the first response, the server picks the genre and may return it under "genre".
		// After that, the selected genre is sent.
		if ( !this.isInited ) { service.request.param.Add("is_first", 1); }
		else                  { service.request.param.Add("genre",    (int)this.selectedGenre); }
		service.onRecieveResponse += this.OnReceive;
		service.isLoading = false;
		ProtocolManager.Request(service);
		// The overlay shown here is hidden by ShowPopup. When banners arrive, the loader's onLoad
		// callback hides it instead.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}


	/// <summary>
	/// ジャンルが変更された
	/// </summary>
	/// <param name="root"></param>
	public void OnChangeGenre(GameObject root)
	{
		// If no toggle entry matches root, the genre falls back to ANNOUNCEMENT.
		ToggleButtonUI toggle = toggles.FirstOrDefault(t => t.root.Equals(root));
		this.selectedGenre = (toggle != null) ? toggle.genre : GENRE.ANNOUNCEMENT;
        UpdateToggleButtonStatus();
		// Changing genre always goes back to page 1.
		this.PageRequest(1);
	}

    void UpdateToggleButtonStatus()
    {
        foreach (var t in toggles)
        {
            // The selected genre's label is white and every other label is gray.
            t.label.color = t.genre == selectedGenre ? Color.white : Color.gray;
        }
    }

	/// <summary>
	/// 受信完了.
	/// </summary>
	/// <param name="service">レスポンス.</param>
	public void OnReceive(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;

		// The stored list is replaced on each response. ShowPopup reads it later, even after the
		// banners have been shown.
		this.topicList = new TopicList(param);

		object items;
		
		// 未読数を受け取る.
		if(param.TryGetValue("unread_announce", out items))
		{
			//お知らせ
			this.UnreadNum_Announce.Init(int.Parse(items.ToString()));
		}
		
		if(param.TryGetValue("unread_mainte", out items))
		{
			//メンテナンス
			this.UnreadNum_Mainte.Init(int.Parse(items.ToString()));
		}

		
		if(param.TryGetValue("unread_guide", out items))
		{
			//遊び方
			this.UnreadNum_PlayGuide.Init(int.Parse(items.ToString()));
		}

		// お知らせボタンに表示するために足しておく
		if(this.unreadAnnounceNum != null)
		{
			// 全ジャンルなのでジャンルごとに未読件数を加算してボタンに渡す
			this.unreadAnnounceNum.Init(this.UnreadNum_Announce.Num + this.UnreadNum_Mainte.Num + this.UnreadNum_PlayGuide.Num);
		}
				
		// ジャンルが送られてきたら
		if(param.TryGetValue("genre", out items))
		{
			// 選択中のジャンルを設定し直す.
			selectedGenre = (GENRE)int.Parse(items.ToString());
			// Setting each UIToggle value directly makes the toggle visuals match a genre chosen
			// by the server, such as the one sent back for an is_first request.
			foreach (var t in toggles)
			{
				t.root.GetComponent<UIToggle>().value = (t.genre == selectedGenre);
			}
            UpdateToggleButtonStatus();
		}

		if ( param.TryGetValue("banners", out items) )
		{
			// The banners value is read as an array of dictionaries, and each entry becomes one
			// queued EventBigBanner built with the shared loader.
			foreach ( object banner in items as object[] )
			{
				bigBanners.Enqueue( new EventBigBanner(loader, banner as IDictionary<string, object> ) );
			}
			// 大型ページ画像の読み込み
			loader.onLoad.Add( new EventDelegate(()=>{MonoSingleton<SceneManager>.instance.HideLoading(0f, false); ShowBigBanner(); }));
			loader.Load();
		}
		else
		{
			// 一覧の表示
			ShowPopup();
		}
		// This is set after the first response, so every later PageRequest sends the selected
		// genre.
		isInited=true;
	}

	/// <summary>
	/// 大型お知らせを表示
	/// </summary>
	private void ShowBigBanner()
	{
		// An empty queue goes straight to the list.
		if ( bigBanners.Count == 0 )
		{
			ShowPopup();
		}
		else
		{
			// Taps are ignored until the banner's wait time has passed.
			isEnableToClose_BigEventBanner = false;
			EventBigBanner banner = bigBanners.Dequeue();
			bigEventBannerBase.SetActive(true);
			loader.LoadTexture(bigEventBannerTexture,banner.url,true);
			bigEventBannerTexture.MakePixelPerfect();
			// A wait of zero or less allows closing at once. Otherwise Invoke calls
			// finishCloseWaittime by its name after close_waittime seconds, so that method name
			// must stay as it is.
			if ( banner.close_waittime <= 0f ) { finishCloseWaittime(); }
			else                               { Invoke("finishCloseWaittime",banner.close_waittime); }
		}
	}

	/// <summary>
	/// 閉じるまでの待機時間を消化した
	/// </summary>
	private	void	finishCloseWaittime()
	{
		this.isEnableToClose_BigEventBanner = true;
	}

	/// <summary>
	/// 大型バナーがタップされた
	/// </summary>
	public	void	OnCloseBigEventBannerPopup()
	{
		// A tap during the wait period does nothing.
		if ( !isEnableToClose_BigEventBanner ) { return; }
		// After the last banner, the connect overlay is shown and the banner is hidden. ShowPopup
		// then builds the list and hides the overlay.
		if ( bigBanners.Count == 0 )
		{
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			this.bigEventBannerBase.SetActive(false);
			ShowPopup();
		}
		else
		{
			// More banners remain, so the next one replaces the current image.
			ShowBigBanner();
		}
	}

	/// <summary>
	/// 一覧表示
	/// </summary>
	private	void	ShowPopup()
	{
		// 表示するアイテムが１件の場合は詳細をその場で表示.
		if(this.topicList.firstTopic != null)
		{
			// A non-null firstTopic opens its detail at once, then removes this scene without
			// building the list.
			this.OnShowAnnounce(this.topicList.firstTopic);
			this.OnClickCancel();
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			return;
		}

		// 新規にオープンした場合とジャンル切り替えの場合を考慮して.
		this.loader.SetUrlPrefix(this.topicList.imgUrlPrefix);
		
		// メイン要素を表示.
		this.main.SetActive(true);
		
		// アイテムを描画する.
		foreach (Topic item in this.topicList.topics)
		{
			// Topics without an image URL use the plain row prefab, and topics with one use the
			// image row prefab.
			GameObject prefab = (string.IsNullOrEmpty(item.imgUrl)) ? this.itemPrefab : this.itemImagePrefab;
			GameObject go = NGUITools.AddChild(this.itemTable.gameObject, prefab);
			AnnounceItem comp = go.GetComponent<AnnounceItem>();
			comp.Init(this.loader, item);
			// A row tap goes to OnClickItem, which opens that row's topic.
			comp.onClick = this.OnClickItem;
		}
		
		this.itemTable.Reposition();
		this.scrollView.ResetPosition();
		// The pager's onSelect was set in Awake, so choosing another page sends PageRequest with
		// that page.
		this.pager.Setup(this.topicList.page, this.topicList.pageMax);
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}

	/// <summary>
	/// アイテムがクリックされた.
	/// </summary>
	/// <param name="item"></param>
	public void OnClickItem(AnnounceItem item)
	{
		this.OnShowAnnounce(item.Data);
	}

	/// <summary>
	/// 詳細を開く.
	/// </summary>
	/// <param name="topic"></param>
	private void OnShowAnnounce(Topic topic)
	{
		// Only WEBVIEW topics are handled. Any other type opens nothing and is not marked read.
		switch(topic.type)
		{
		case TYPE.WEBVIEW :
			// When browser is true, the filtered topic.id opens in the external browser. Otherwise
			// topic.id is used as the URL for the in-app web view scene.
			if ( topic.browser )
			{
				Application.OpenURL( CommonURL.Filter( topic.id ) );
			}
			else
			{
				AnnounceWebView.BootParam param = new AnnounceWebView.BootParam();
				param.url = topic.id;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, param);
			}
			ReadCheck(topic);
			break;
		}
	}

	/// <summary>
	/// topicの開封管理
	/// </summary>
	/// <param name="topic"></param>
	private	void	ReadCheck(Topic topic)
	{
		// A read request is sent only for a topic that is unread and has a non-empty nid.
		if ( ( topic.isRead == false )&&
		     ( !string.IsNullOrEmpty(topic.nid) == true ) )
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url		= "announce/read/";
			service.request.param.Add("nid", topic.nid);
			service.isLoading = false;
			service.onRecieveResponse +=
				(ProtocolService.ProtocolServiceBase response) =>
			{
				// 該当のtopicを開封済みにする
				topic.isRead = true;
				IDictionary<string, object> param = service.responseObject.param;
				
				// 未読数を受け取る.
				object items;
				// Each counter is updated only when its key is present and the counter is
				// assigned. The total is pushed only when the badge and all three counters exist.
				if(param.TryGetValue("unread_announce", out items) &&
				   this.UnreadNum_Announce != null)
				{
					//お知らせ
					this.UnreadNum_Announce.Init(int.Parse(items.ToString()));
				}
				
				if(param.TryGetValue("unread_mainte", out items) &&
				   this.UnreadNum_Mainte != null)
				{
					//メンテナンス
					this.UnreadNum_Mainte.Init(int.Parse(items.ToString()));
				}
				
				
				if(param.TryGetValue("unread_guide", out items) &&
				   this.UnreadNum_PlayGuide != null)
				{
					//遊び方
					this.UnreadNum_PlayGuide.Init(int.Parse(items.ToString()));
				}
				
				// お知らせボタンに表示するために足しておく
				if(this.unreadAnnounceNum != null &&
				   this.UnreadNum_Announce != null &&
				   this.UnreadNum_Mainte != null &&
				   this.UnreadNum_PlayGuide != null)
				{
					// 全ジャンルなのでジャンルごとに未読件数を加算してボタンに渡す
					this.unreadAnnounceNum.Init(this.UnreadNum_Announce.Num + this.UnreadNum_Mainte.Num + this.UnreadNum_PlayGuide.Num);
				}
			};
			ProtocolManager.Request( service );
		}
	}

	/// <summary>
	/// 外部ページ読み込み完了時に呼び出される.
	/// </summary>
	public void OnLoad()
	{
		// Shows the list and hides the loading overlay.
		this.main.gameObject.SetActive(true);
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}

	/// <summary>
	/// 閉じるボタンが押された.
	/// </summary>
	public void OnClickCancel()
	{
		// Every scene is told about this scene's SceneRoot before this scene removes itself by its
		// own sceneId.
		MonoSingleton<SceneManager>.instance.SendMessageAll("OnCloseAddedScene", this.GetComponent<SceneRoot>());
		
		SceneId sceneId = this.GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(sceneId);
	}
}
}
