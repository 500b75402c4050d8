/*
 * Lists sent friend requests. Show requests "friend/appreqlist/" and shows the loading indicator
 * itself. The response builds the request list, updates the parent's limit and approval count and
 * starts the asset loader. OnLoadAsset hides the indicator and fills a scroll list. Cancelling a
 * row opens the cancel popup, whose onCancel reloads the list with the same request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendAppView : FriendView
{
	private FriendData.FriendAppRequestList friendList;
	private CharacterIconAsset charIconAsset;

	public GameObject prefabItem;
	public AssetBundleLoader loader;
	public UIScrollContent container;
	public FriendCancelPopup cancelPopup;

  public void Awake() {
		cancelPopup.onCancel = OnCancel;
	}

	public override void Show()
	{
		base.Show();

		RequestApp();

    parent.SetActiveExtention(true);
	}

	private void RequestApp()
	{
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "friend/appreqlist/";
		request.onRecieveResponse += OnReceiveApp;
		// The request's own loading display is off because ShowLoading below stays up through the
		// request and the asset load, until OnLoadAsset hides it.
		request.isLoading = false;
		ProtocolManager.Request(request);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveApp(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> dic = service.responseObject.param;

		charIconAsset = new CharacterIconAsset(loader);
		friendList = new FriendData.FriendAppRequestList(charIconAsset, dic);
		parent.FriendMax = friendList.max;
		parent.ApprovalNum = friendList.appNum;

    loader.Load();
	}

	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0, false);

		container.ResetAll();
		container.onInitializeItem = OnInitializeItem;

		container.minIndex = 0;
		// An empty list gives maxIndex -1 and no rows; at most six row objects are created, and
		// each is bound to a user through OnInitializeItem by its real index.
		container.maxIndex = friendList.users.Count - 1;

		int num = Mathf.Min(friendList.users.Count, 6);

		for (int i = 0; i < num; ++i)
		{
			GameObject gameObj = NGUITools.AddChild(container.gameObject, prefabItem);
			FriendAppItem item = gameObj.GetComponent<FriendAppItem>();
			item.onCancel = OnCancelRequest;

			OnInitializeItem(gameObj, 0, i);
		}

		container.SortBasedOnScrollMovement();
		container.GetComponent<UIScrollView>().ResetPosition();
	}

	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		FriendData.FriendUser user = friendList.users[realIdx];
    FriendAppItem item = obj.GetComponent<FriendAppItem>();
		item.Init(user, charIconAsset);
	}

	public void OnCancelRequest(FriendData.FriendUser user)
	{
		cancelPopup.user = user;
		cancelPopup.Show();
	}

	public void OnCancel()
	{
		RequestApp();
	}
}
