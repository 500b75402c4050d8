/*
 * Lets the player find a user by id and send a friend request. Show returns to the search pane and
 * fetches the id returned by home/handover/ for display. A search, by typed id or by a uid
 * received over Bluetooth, posts one id. A non-empty result loads assets, and then OnLoadAsset
 * shows the first match in the apply pane. Applying opens applyPopup, and errors from applyItem
 * become messages in popup.
 */
using UnityEngine;
using ProtocolService;
using System.Collections.Generic;
using System.Linq;
using System;

public class FriendSearchView : FriendView {


	public UIInputEx searchId;
	public UIInputEx userId;
	
	private FriendData.FriendSearchList searchList;

	private CharacterIconAsset charIconAsset;
	
	public AssetBundleLoader loader;

	public FriendMessagePopup popup;

	public GameObject friendApp;
	public GameObject search;

	public FriendApplyItem applyItem;
	public FriendApplyPopup applyPopup;

	private bool isBest;

	public void Awake(){
		applyItem.onApply = OnApply;
		applyItem.onApplyError = OnApplyError;
	}

	public override void Show(){
		base.Show ();

		NGUITools.SetActive (search, true);
		NGUITools.SetActive (friendApp, false);

		RequestHandOver ();

		parent.SetActiveExtention (false);

		// Disabling the collider stops the displayed id field from taking touches; OnCopy can
		// still copy its value.
		userId.GetComponent<BoxCollider> ().enabled = false;
	}

	public override void Hide(){
		base.Hide ();

		MonoSingleton<BluetoothPlugin>.instance.StopSearch ();
	}

	public void OnDestroy(){

	}

	public void RequestHandOver(){
		DefaultService service = new DefaultService ();
		service.url = "home/handover/";
		
		service.onRecieveResponse += OnReceiveHandOver;
		
		ProtocolManager.Request (service);
	}

	public void OnReceiveHandOver(ProtocolServiceBase service){
		var param = service.responseObject.param;
		object obj;


		if (param.TryGetValue ("hoid", out obj)) {
			userId.value = obj.ToString();
		} else {
			// Without hoid the field is cleared, so no id from an earlier response stays on
			// screen.
			userId.value = string.Empty;
		}
	}
	

	public void OnSearch(){
		RequestSearch ();
	}

	public void RequestSearch(){
		// isBest records whether the search came from the input field (false) or from a Bluetooth
		// uid (true); OnLoadAsset passes it on to applyItem.
		isBest = false;

		DefaultService service = new DefaultService ();
		service.url = "friend/search/";

		service.onRecieveResponse += OnReceiveSearch;

		service.request.param.Add ("searchids",new List<string>{searchId.value});

		ProtocolManager.Request (service);
	}

	public void RequestSearch(string uid){
		isBest = true;

		DefaultService service = new DefaultService ();
		service.url = "friend/search/";
		
		service.onRecieveResponse += OnReceiveSearch;
		
		service.request.param.Add ("searchids",new List<string>{uid});
		
		ProtocolManager.Request (service);
	}

	public void OnReceiveSearch(ProtocolServiceBase service){
		var param = service.responseObject.param;

		charIconAsset = new CharacterIconAsset (loader);
		searchList = new FriendData.FriendSearchList (charIconAsset,param);

		parent.FriendMax = searchList.max;

		Debug.LogWarning ( searchList.users.Count);

		// Only a non-empty result starts the loader; an empty one shows the not-found message and
		// stays on the search pane.
		if (searchList.users.Count > 0) {
			loader.Load (true);
		} else{
			popup.Show("該当IDが見つかりませんでした");
		}
	}

	public void OnLoadAsset(){
		NGUITools.SetActive (search, false);
		NGUITools.SetActive (friendApp, true);

		applyItem.isBest = isBest;
		applyItem.Init (searchList.users [0], charIconAsset);
	}

	public void OnApply(FriendData.FriendUser user){
		// The popup takes the first search result, which is the user shown in applyItem.
		applyPopup.user = searchList.users [0];
		applyPopup.Show ();
	}

	public void OnApplyError(FriendData.FriendUser user,int status){

		if (status == 1) {
			popup.Show ("既に登録済みです。");
		} else if (status == 2) {
			popup.Show (string.Format ("自分のフレンドがいっぱいです"));
		} else if (status == 3) {
			popup.Show (string.Format ("相手のフレンドがいっぱいです"));
		} else if (status == 4) {
			popup.Show (string.Format ("申請の期限が切れています"));
		} else {
			popup.Show (string.Format ("エラーが発生しました"));
		}
	}


	public void OnCopy(){
		ClipBoard.value = userId.value;
	}

	public void OnBluetoothSearch() {
	}

	public void OnReciveUid(string uid){
		MonoSingleton<SceneManager>.instance.HideLoading (0f, false);

		// Cancelling any pending StopSearch invoke keeps the not-found popup from appearing after
		// a uid has arrived.
		CancelInvoke ("StopSearch");
		MonoSingleton<BluetoothPlugin>.instance.StopSearch ();
		RequestSearch(uid);
	}

	public void StopSearch(){
		MonoSingleton<SceneManager>.instance.HideLoading (0f, false);
		MonoSingleton<BluetoothPlugin>.instance.StopSearch ();

		popup.Show ("近くに友達は見つかりませんでした");
	}

	public void OnBack(){
		NGUITools.SetActive (search, true);
		NGUITools.SetActive (friendApp, false);
	}
}
