/*
 * Shows the player's friend list and handles removing and messaging. Show requests the list. The
 * response builds FriendList, copies the counts, limit and expansion price and size to the parent,
 * then starts the asset loader, after which OnLoadAsset fills the scroll container. A completed
 * removal reports back through the popup's onRemove, which requests the list again.
 */
using UnityEngine;
using ProtocolService;
using System.Linq;
using System;

public class FriendListView : FriendView {

	private FriendData.FriendList friendList;
	
	private CharacterIconAsset charIconAsset;
	
	public GameObject prefabItem;
	
	public AssetBundleLoader loader;
	
	public FriendRemovePopup popup;

	public UIScrollContent container;

	public void Awake(){
		// Wired once in Awake so that each confirmed removal reloads the list through OnRemove.
		popup.onRemove = OnRemove;
	}

	public override void Show(){
		base.Show ();

		RequestFriend ();

		parent.SetActiveExtention (true);
	}

	private void RequestFriend(){
		DefaultService service = new DefaultService ();
		service.url = "friend/";
		
		service.onRecieveResponse += OnReceiveFriendData;

		service.isLoading = false;

		ProtocolManager.Request (service);
		
		MonoSingleton<SceneManager>.instance.ShowLoading (true,Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveFriendData(ProtocolServiceBase service){
		var param = service.responseObject.param;

		charIconAsset = new CharacterIconAsset (loader);
		friendList = new FriendData.FriendList (charIconAsset, param);

		// FriendNum comes from the number of users returned, not from a header field.
		parent.FriendNum = friendList.users.Count;
		parent.FriendMax = friendList.max;
		parent.ApprovalNum = friendList.appNum;
		parent.ExpandPrice = friendList.maxPlusNeed;
		parent.ExpandNum = friendList.maxPlusNum;

		loader.Load (true);
	}

	public void OnLoadAsset() {
		MonoSingleton<SceneManager>.instance.HideLoading (0f, false);

		container.ResetAll ();
		container.onInitializeItem = OnInitializeItem;
		container.minIndex = 0;
		container.maxIndex = friendList.users.Count - 1;

		// At most six rows are built; the container then reuses them as it scrolls, with realIdx
		// picking the user for each.
		var num = Math.Min (friendList.users.Count, 6);
		
		for (var i = 0; i < num; i++) {
			var item = NGUITools.AddChild (container.gameObject, prefabItem);

			FriendListItem friendItem = item.GetComponent<FriendListItem> ();
			// onMessage opens the chat; onRemoveRequest opens the removal popup.
			friendItem.onMessage = OnMessage;
			friendItem.onRemoveRequest = OnRemoveRequest;
			
			OnInitializeItem (item, 0, i);
		}

		container.SortBasedOnScrollMovement ();

		container.GetComponent<UIScrollView> ().ResetPosition ();
	}

	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx) {
		
		FriendData.FriendUser user = friendList.users [realIdx];

		FriendListItem friendItem = obj.GetComponent<FriendListItem> ();
		friendItem.Init (user,charIconAsset);
	}

	public void OnRemoveRequest(FriendData.FriendUser user){
		popup.user = user;
		popup.Show ();
	}

	public void OnMessage(FriendData.FriendUser user){
		MessageRoomData.MessageRoomBootParam param = new MessageRoomData.MessageRoomBootParam ();
		param.uid = user.uid;

		// The message room is added before the friend scene is removed, with the friend's uid in
		// the boot parameter.
		MonoSingleton<SceneManager>.instance.AddScene (SceneId.MessageRoom, param);
		MonoSingleton<SceneManager>.instance.RemoveScene (SceneId.Friend);
	}
	public void OnRemove(){
		Debug.LogError ("OnRemove");
		RequestFriend ();
	}
}
