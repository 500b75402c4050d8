/*
 * The caption list for the story book's current mode. CreateRequest contacts the server only when
 * the mode has changed since the last fetch. OnReceive fills the captions and the read counter and
 * marks the list as updated. In event mode it also queues each caption's asset and returns true so
 * that StoryBook loads them. OnActive rebuilds the scroll list only after an update, and selecting
 * a caption opens the story view.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoryBookCaptionView : StoryBookView
{
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private GameObject itemPrefab;
	[SerializeField] private GameObject eventItemPrefab;
	[SerializeField] private ImageLoader imgLoader;
	[SerializeField] private GameObject counter;
	[SerializeField] private UILabel numCount;

	// フィールド
	private AssetBundleLoader loader;
	/// <summary>
	/// The mode starts at NONE, the enum's default, so the first request is always sent because
	/// StoryBook starts in MAINSTORY.
	/// </summary>
	private StoryBook.MODE mode;
	private bool updated;
	List<BookData.StoryCaption> listData = new List<BookData.StoryCaption>();

	/// <summary>
	/// リクエスト作成
	/// </summary>
	public override ProtocolService.DefaultService CreateRequest()
	{
		// Returning null makes StoryBook call OnReceive with null data, which keeps the current
		// list.
		if (mode == storyBook.Mode)
		{
			return null;
		}

        mode = storyBook.Mode;
        listData.Clear();
        // Every mode other than MAINSTORY uses the event story title.
        viewTitle = Localization.Get(storyBook.Mode != StoryBook.MODE.MAINSTORY ? "BOOK_EVENT_STORY" : "BOOK_MAIN_STORY");
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "book/story/caption/";
		service.request.param.Add("mode", (int)mode);
		return service;
	}

	/// <summary>
	/// リクエストの受け取り
	/// </summary>
	public override bool OnReceive(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		// アセットローダーを保存
		this.loader = loader;
		if (data != null)
		{
			object obj;
			if (data.TryGetValue("captions", out obj))
			{
				foreach (object captObj in obj as object[])
				{
					listData.Add(new BookData.StoryCaption(captObj as IDictionary<string, object>));
				}
			}
			int numCnt = 0;
			int maxCnt = 0;
			if (data.TryGetValue("num", out obj))
			{
				numCnt = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("total", out obj))
			{
				maxCnt = int.Parse(obj.ToString());
			}
			SetCounter(numCnt, maxCnt);
			updated = true;
			// 特別ストーリー
			if (storyBook.Mode == StoryBook.MODE.EVENTSTORY)
			{
				// テクスチャ
				foreach (BookData.StoryCaption stData in listData)
				{
					loader.Add(stData.assetName);
				}
			}
		}
		// The result depends only on the mode, so event mode triggers an asset load even when no
		// data arrived.
		return (storyBook.Mode == StoryBook.MODE.EVENTSTORY);
	}

	/// <summary>
	/// キャプションを選択
	/// </summary>
	private void OnSelectCaption(StoryBookButton btn)
	{
		storyBook.ShowStoryView(btn.id, btn.name);
	}

    /// <summary>
    /// ボタンの生成
    /// </summary>
	private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		StoryBookButton capt = obj.GetComponent<StoryBookButton>();
		// realIdx is the caption's position in listData, and wrapIdx is not used.
		BookData.StoryCaption data = listData[realIdx];
		capt.Init(data.id, data.name, loader, data, imgLoader);
		capt.onClick = OnSelectCaption;
	}

    /// <summary>
    /// アクティベート時に呼ばれる
    /// </summary>
	public override void OnActive()
	{
		if (updated)
		{
			GameObject targetPrefab = mode != StoryBook.MODE.MAINSTORY ? eventItemPrefab : itemPrefab;
			Commons.ScrollViewUtility.SetScrollView(scrollView, targetPrefab, listData, OnInitializeItem, 10);
			updated = false;
		}
	}

	/// <summary>
	/// 表示終了
	/// </summary>
	public override bool OnClose()
	{
		// Return always goes back to the top view, and returning true keeps the popup open.
		storyBook.ChangeView("Top");
		return true;
	}

	/// <summary>
	/// 表示カウンター
	/// </summary>
	private void SetCounter(int num = 0, int max = 0)
	{
		// A total of 0 hides the counter. Example: num 4 and total 20 show "4/20".
		if (max != 0)
		{
			counter.SetActive(true);
			numCount.text = string.Format("{0}/{1}", num, max);
		}
		else
		{
			counter.SetActive(false);
		}
	}
}
