/*
 * Lists the friend requests the player has received and refreshes them after each decision. Show
 * asks the server for the list. The response builds FriendAppRecieveList, updates the parent's
 * counters and starts the asset loader. OnLoadAsset then fills the scroll container from the
 * stored list. Each row's approve and deny callbacks point back here, where the counters are
 * adjusted, the list is requested again and a result popup is shown.
 */
using UnityEngine;
using ProtocolService;
using System.Linq;
using System;

public class FriendApprovalView : FriendView {

	private FriendData.FriendAppRecieveList friendList;

	private CharacterIconAsset charIconAsset;

	public GameObject prefabItem;

	public AssetBundleLoader loader;

	public FriendApprovalPopup approvalPopup;
	public FriendDenyPopup denyPopup;

	public int status;

	public UIScrollContent container;

	public void Awake(){
	}

	public override void Show(){
		base.Show ();

		RequestApproval ();

		parent.SetActiveExtention (false);
	}

	private void RequestApproval(){
		DefaultService service = new DefaultService ();
		service.url = "friend/apprecvlist/";
		
		service.onRecieveResponse += OnReceiveApproval;

		// The automatic loading overlay is turned off because this view shows its own just below
		// and hides it in OnLoadAsset.
		service.isLoading = false;

		ProtocolManager.Request (service);
		
		MonoSingleton<SceneManager>.instance.ShowLoading (true,Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveApproval(ProtocolServiceBase service){
		var param = service.responseObject.param;
		object obj;

		if (param.TryGetValue ("status", out obj)) {
			status = int.Parse (obj.ToString ());
		}

		charIconAsset = new CharacterIconAsset (loader);
		friendList = new FriendData.FriendAppRecieveList (charIconAsset, param);

		parent.FriendMax = friendList.max;
		parent.ApprovalNum = friendList.appNum;

		loader.Load (true);
	}

	/// <summary>
	/// Reads friendList, so it must run after OnReceiveApproval has stored a list.
	/// </summary>
	public void OnLoadAsset() {
		MonoSingleton<SceneManager>.instance.HideLoading (0f, false);

		container.ResetAll ();
		container.onInitializeItem = OnInitializeItem;
		container.minIndex = 0;
		container.maxIndex = friendList.users.Count-1;

		// Only up to six rows are created and the container reuses them. For example, 10 requests
		// give six rows with maxIndex 9, while an empty list gives no rows and maxIndex -1.
		var num = Math.Min (friendList.users.Count, 6);

		for (var i = 0; i < num; i++) {
			var item = NGUITools.AddChild (container.gameObject, prefabItem);

			FriendApprovalItem friendItem = item.GetComponent<FriendApprovalItem> ();
			friendItem.onApproval = OnApproval;
			friendItem.onApprovalError = onApprovalError;
			friendItem.onDeny = OnDeny;
			friendItem.onDenyError = OnDenyError;

			// Passing i as realIdx fills each new row from the user at the same list position.
			OnInitializeItem (item, 0, i);
		}


		container.SortBasedOnScrollMovement ();
		
		container.GetComponent<UIScrollView> ().ResetPosition ();
	}

	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx) {

		FriendData.FriendUser user = friendList.users [realIdx];

		FriendApprovalItem friendItem = obj.GetComponent<FriendApprovalItem> ();
		friendItem.Init (user,charIconAsset);
	}

	/// <summary>
	/// The local counters change at once so the callback gets the new count. The list request that
	/// follows reloads the rows and takes the counts from the response.
	/// </summary>
	public void OnApproval(FriendData.FriendUser user){
		parent.FriendNum ++;
		parent.ApprovalNum --;
		RequestApproval ();
		approvalPopup.user = user;
		approvalPopup.status = 0;
		approvalPopup.Show ();
		if (parent.callbackAcceptFriendApproval != null) {
						parent.callbackAcceptFriendApproval (parent.ApprovalNum);
				}
	}
	
	public void onApprovalError(FriendData.FriendUser user,int status){
		RequestApproval ();
		approvalPopup.user = user;
		approvalPopup.status = status;
		approvalPopup.Show ();
	}

	public void OnDeny(FriendData.FriendUser user){
		parent.ApprovalNum --;
		RequestApproval ();
		denyPopup.user = user;
		denyPopup.status = 0;
		denyPopup.Show ();

		if (parent.callbackAcceptFriendApproval != null) {
						parent.callbackAcceptFriendApproval (parent.ApprovalNum);
				}
	}
	
	public void OnDenyError(FriendData.FriendUser user,int status){
		RequestApproval ();
		denyPopup.user = user;
		denyPopup.status = status;
		denyPopup.Show ();
	}
}
