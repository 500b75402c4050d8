/*
 * Lists the stories for the book's currentId in the current StoryBook mode. CreateRequest builds a
 * "book/story/" request only when the mode or id has changed. OnReceive fills the list, the area
 * maps, the counter and the boot parameters, then sets updated, and OnActive redraws the scroll
 * view. Picking a story opens the Story scene with the shared boot parameters.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ブックのストーリー一覧ビュー.
/// </summary>
public class StoryBookStoryView : StoryBookView
{
	public delegate void Callback();

	// ストーリー開始時のコールバック.
	public Callback onStartStory = null;
	// ストーリー終了時のコールバック.
	public Callback onFinishedStory = null;

	// スクロールビュー.
	[SerializeField] private UIScrollView scrollView = null;
	// アイテムプレハブ.
	[SerializeField] private GameObject itemPrefab = null;
	// ストーリーカウンター.
	[SerializeField] private GameObject counter = null;
	// ストーリー数.
	[SerializeField] private UILabel numCount = null;

	// 現在のストーリーID.
	[HideInInspector] public string currentId = null;
	// リストデータ.
	private List<BookData.Story> listData = new List<BookData.Story>();
	// エリア情報.
	private Dictionary<int, BookData.StoryArea> areaInfos = new Dictionary<int, BookData.StoryArea>();
	// ストーリー別エリアID紐付け
	private Dictionary<string, int> areaLinks = new Dictionary<string, int>();

	// 前回のモード.
	private StoryBook.MODE lastMode;
	// ストーリーモードの初期化用に保存。
	private string lastId;
	// リストが更新済みかどうか.
	private bool updated = false;
	// ストーリーの起動パラメータ.
	private StoryData.BootParam storyBootParam = new StoryData.BootParam(){ isNoNeedToCheckSkip = false };

	// リクエスト作成.
	public override ProtocolService.DefaultService CreateRequest()
	{
		// Returns null while the mode and id are unchanged, because the lists still hold that
		// data; otherwise the lists are cleared before the new request.
		if(this.lastMode == this.storyBook.Mode && this.lastId == this.currentId)
		{
			return null;
		}
		
		//ストーリー進行モードの保存。
		this.lastMode = this.storyBook.Mode;
		this.lastId = this.currentId;
		//リストの初期化。
		this.listData.Clear();
		this.areaInfos.Clear();
		this.areaLinks.Clear();
		
		// ブックリクエスト生成.
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url		   = "book/story/";
		service.request.param.Add("id", this.currentId);
		//ストーリーモードを送る。
		service.request.param.Add("mode", (int)this.storyBook.Mode);

		return service;
	}

	// データ受け取った際の動き.
	public override bool OnReceive(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		if (data != null)
		{
			object tmp;
			if (data.TryGetValue("stories", out tmp))
			{
				foreach (var cast in tmp as object[])
				{
					BookData.Story book = new BookData.Story(cast as IDictionary<string, object>);
					// A repeated story id in one reply would throw here, since Dictionary.Add
					// rejects duplicate keys.
					this.areaLinks.Add(book.id, book.qaid);
					this.listData.Add(book);
				}
			}

			int num = 0;
			int max = 0;
			if (data.TryGetValue("total", out tmp))
			{
				max = int.Parse(tmp.ToString());
			}

			if (data.TryGetValue("num", out tmp))
			{
				num = int.Parse(tmp.ToString());
			}

			// The counter is hidden when total is 0 or missing; num 3 with total 10 shows "3/10".
			this.SetCounter(num, max);

			// データがあればここで値を入れておく.
			if (data.TryGetValue("cname", out tmp))
			{
				// storyBootParam is reused across selections, so chapter fields missing from a
				// reply keep their earlier values.
				this.storyBootParam.chapterCName = tmp.ToString();
			}
			if (data.TryGetValue("ccapt", out tmp))
			{
				this.storyBootParam.chapterCaption = tmp.ToString();
			}
			if (data.TryGetValue("ctitle", out tmp))
			{
				this.storyBootParam.chapterTitle = tmp.ToString();
			}
			if(data.TryGetValue("areas", out tmp)){
				foreach (var cast in tmp as object[])
				{
					BookData.StoryArea area = new BookData.StoryArea(cast as IDictionary<string, object>);
					this.areaInfos.Add(area.qaid, area);
				}
			}

			this.updated = true;
		}

		return false;
	}

	// スクロール初期設定時にボタンの設定.
	private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		StoryBookButton sbb = obj.GetComponent<StoryBookButton>();

		BookData.Story data = this.listData[realIdx];

		// テキストだけのボタンにする.
		sbb.Init(data.id, data.name, null, null, null);

		// 現在のモードを設定.
		sbb.SetMode(this.storyBook.Mode);

		// ボタンに処理を設定.
		sbb.onClick = OnSelectStory;
	}

	// ストーリー選択時
	private void OnSelectStory(StoryBookButton btn)
	{
		// シナリオ名.
		this.storyBootParam.scenarioName  = btn.id;
		this.storyBootParam.onFinished = OnFinishedStory;
		this.storyBootParam.onStart    = OnStartStory;
		// Area text is filled only when the story has both an area link and that area's info;
		// otherwise it is set to empty so that a previous story's area does not carry over.
		if(this.areaLinks.ContainsKey(btn.id) && this.areaInfos.ContainsKey(areaLinks[btn.id])){
			BookData.StoryArea areaInfo = this.areaInfos[areaLinks[btn.id]];
			//エリア情報。
			this.storyBootParam.areaCaption = areaInfo.areaCaption;
			this.storyBootParam.areaName = areaInfo.areaName;
		} else {
			this.storyBootParam.areaCaption = string.Empty;
			this.storyBootParam.areaName = string.Empty;
		}

		// ストーリーのシーンを表示.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, this.storyBootParam);
	}

	// ストーリー開始時
	private void OnStartStory()
	{
		if (this.onStartStory != null)
		{
			this.onStartStory();
		}
	}

	// ストーリー終了時
	private void OnFinishedStory()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Story);

		if (this.onFinishedStory != null)
		{
			this.onFinishedStory();
		}
	}

	// 表示時.
	public override void OnActive()
	{
		// リストが更新されていた場合 再描画.
		if (this.updated)
		{
			// Redraws only after new data, so showing the view again without a new reply keeps the
			// list as it is.
			Commons.ScrollViewUtility.SetScrollView(
				this.scrollView, this.itemPrefab, this.listData, OnInitializeItem, 10);
			
			this.updated = false;
		}
	}

	// 閉じる時.
	public override bool OnClose()
	{
		// Closing goes back to the "Capt" view.
		this.storyBook.ChangeView("Capt");

		return true;
	}

	// カウントの設定.
	private void SetCounter(int num = 0, int max = 0)
	{
		if (max != 0)
		{
			this.counter.SetActive(true);
			this.numCount.text = string.Format("{0}/{1}", num, max);
		}
		else
		{
			this.counter.SetActive(false);
		}
	}
}
