/*
 * Hosts the story book popup and switches among the top, caption and story views. Every switch
 * runs the same chain. StartChangeView stores the views and sends the new view's request.
 * OnReceive passes the response to the view, which may queue assets. ActivateCurrentView then
 * hides the previous view and shows the new one. A view that returns no request skips the network
 * and goes straight to OnReceive(null). currentView and hideView carry the state through this
 * chain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoryBook : PopupParentInterface
{
	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private GameObject main;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private StoryBookTopView topView;
	[SerializeField] private StoryBookCaptionView captionView;
	[SerializeField] private StoryBookStoryView storyView;

	// フィールド
	private PopupParentInterface popupParent;
	/// <summary>
	/// The view being shown, or being prepared by an ongoing change.
	/// </summary>
	private StoryBookView currentView;
	/// <summary>
	/// The view to hide once the new one is ready. It is null on the first display, and in that
	/// case the book frame is shown instead.
	/// </summary>
	private StoryBookView hideView;
	private MODE currentMode = MODE.MAINSTORY;

	// プロパティ
	public MODE Mode { get { return currentMode; } }

    /// <summary>
    /// 初期化
    /// </summary>
	private void Awake()
	{
		// The book frame stays hidden until the first view has its data and is activated.
		main.gameObject.SetActive(false);
		storyView.onStartStory = OnStartStory;
		storyView.onFinishedStory = OnFinishedStory;
	}

    /// <summary>
    /// シーン開始時の受け取り
    /// </summary>
	public void OnStartScene(object param)
	{
		popupParent = param as PopupParentInterface;
		// トップは最初から用意されているので、通知のみ
		currentView = topView;
		// The hide argument is null, so ActivateCurrentView will turn the frame on.
		StartChangeView(null, currentView);
	}

    /// <summary>
    /// リクエスト作成
    /// </summary>
	private void SendRequest(ProtocolService.DefaultService service)
	{
		// A null service means the view has nothing to fetch. Its OnReceive is then given null
		// data.
		if (service == null)
		{
			OnReceive(null);
			return;
		}
		service.onRecieveResponse += OnReceive;
		service.isLoading = false;
		ProtocolManager.Request(service);
		// The loading indicator shown here is hidden in ActivateCurrentView.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
	}

    /// <summary>
    /// リクエストの受け取り
    /// </summary>
	private void OnReceive(ProtocolService.ProtocolServiceBase service)
	{
		// パラメータ取得
		IDictionary<string, object> param = null;
		if (service != null)
		{
			param = service.responseObject.param;
		}
		// A true result means the view queued assets on loader, which must finish loading before
		// the view is shown.
		bool hasAsset = currentView.OnReceive(loader, param);
		// 共通アセットの読み込み処理
		if (hasAsset)
		{
			// EventDelegate.Set replaces earlier handlers, so repeated view changes do not stack
			// OnLoadAsset calls.
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);
		}
		else
		{
			ActivateCurrentView();
		}
	}

    /// <summary>
    /// アセットの受け取り
    /// </summary>
	private void OnLoadAsset()
	{
		currentView.OnLoadAsset(loader);
		ActivateCurrentView();
	}

    /// <summary>
    /// 本のビューを起動
    /// </summary>
	private void ActivateCurrentView()
	{
		if (hideView != null)
		{
			hideView.gameObject.SetActive(false);
		}
		else
		{
			main.gameObject.SetActive(true);
		}
		titleLabel.text = currentView.viewTitle;
		currentView.gameObject.SetActive(true);
		currentView.OnActive();
		MonoSingleton<SceneManager>.instance.HideLoading(0, false);
	}

    /// <summary>
    /// ビュー変更
    /// </summary>
	private void StartChangeView(StoryBookView hide, StoryBookView show)
	{
		hideView = hide;
		currentView = show;
		SendRequest(currentView.CreateRequest());
    }

    /// <summary>
    /// キャンセルボタン
    /// </summary>
	public void OnClickCancel()
	{
        if (popupParent != null)
        {
            popupParent.OnCancelPopup();
        }

		// 親の表示を戻してからシーン削除
		SceneId sceneId = GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(sceneId);
	}

    /// <summary>
    /// 戻るボタン
    /// </summary>
	public void OnClickReturn()
	{
		// A true result from OnClose means the view handled the return itself, so the popup stays
		// open.
		if (currentView.OnClose())
		{
			return;
		}

        if (popupParent != null)
        {
            popupParent.OnClosePopup();
        }
		SceneId sceneId = GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(sceneId);
	}

	// キャプション表示
	public void ShowCaptionView(MODE mode)
	{
		// The mode is set before the change because the caption view's CreateRequest reads Mode.
		currentMode = mode;
		StartChangeView(currentView, captionView);
	}
	// ストーリー表示
	public void ShowStoryView(string id, string name)
	{
		// The title and id are set before StartChangeView, which calls storyView.CreateRequest.
		storyView.viewTitle = name;
		storyView.currentId = id;
		StartChangeView(currentView, storyView);
	}

    /// <summary>
    /// ビュー変更
    /// </summary>
	public void ChangeView(string name)
	{
		StoryBookView nextView = null;
		// Only "Top" and "Capt" are recognised. Any other name leaves the current view in place.
		switch (name)
		{
            case "Top": nextView = topView; break;
            case "Capt": nextView = captionView; break;
		}
		if (nextView != null)
		{
			StartChangeView(currentView, nextView);
		}
	}

    /// <summary>
    /// ストーリー開始の受け取り
    /// </summary>
	private void OnStartStory()
	{
		// Story playback hides the book frame, and OnFinishedStory shows it again.
		main.gameObject.SetActive(false);
	}

    /// <summary>
    /// ストーリー終了の受け取り
    /// </summary>
	private void OnFinishedStory()
	{
		main.gameObject.SetActive(true);
	}

	/// <summary>
	/// Enum
	/// </summary>
	public enum MODE
	{
		NONE,
		MAINSTORY,
		EVENTSTORY,
	}
}
