/*
 * Shows the player's current friends. Show requests the friend list, and the response fills
 * FriendList and the parent's counters and starts the asset loader. The loader's completion
 * handler sorts the users and feeds them to the scroll view. Rows call back into this view for
 * messaging, comeback calls and removal. Removal goes through FriendRemovePopup, whose onRemove
 * re-fetches the list.
 */
using UnityEngine;
using Friend.FriendData;
using ProtocolService;
using Commons;

namespace Friend
{
	public class FriendListView : FriendView
	{
		[SerializeField]
		private AssetBundleLoader loader;
		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private GameObject prefabItem;
		[SerializeField]
		private FriendRemovePopup popup;
		private FriendList friendList;
		private CharacterIconAsset charIconAsset;
		private EventDelegate onLoadAsset;
		
		private void Awake()
		{
			// After a removal the whole list is requested again rather than edited locally.
			popup.onRemove = RequestFriend;
			charIconAsset = new CharacterIconAsset(loader);
			onLoadAsset = new EventDelegate(() =>
			{
				// Clearing here leaves onLoad empty, so the Add in the next response registers
				// this handler only once.
				loader.onLoad.Clear();
				SceneManager.instance.HideLoading();
				SortExecute();
			});
		}
		
		internal override void Show()
		{
			isNotYetFriend = false;
			base.Show();
			RequestFriend();
			parent.SetActiveExtention(true);
		}

		private void RequestFriend()
		{
			var service = new DefaultService();
			service.url = "friend/";
			service.onRecieveResponse += response =>
			{
				var param = response.responseObject.param;
				friendList = new FriendList(charIconAsset, param);
				parent.FriendNum = friendList.users.Count;
				parent.FriendMax = friendList.max;
				parent.ApprovalNum = friendList.appNum;
				parent.ExpandPrice = friendList.maxPlusNeed;
				parent.ExpandNum = friendList.maxPlusNum;
				loader.onLoad.Add(onLoadAsset);
				loader.Load();
			};
			service.isLoading = false;
			ProtocolManager.Request(service);
			// The loading overlay stays up until onLoadAsset hides it after the assets are loaded.
			SceneManager.instance.ShowLoading();
		}

		protected override void SortExecute()
		{
			SortFriends(friendList.users);
			scrollView.SetScrollView(prefabItem, sortedList, OnInitializeItem);
		}

		private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var friendListItem = obj.GetComponent<FriendListItem>();
			// realIdx indexes sortedList; the callbacks are reassigned with = on every call,
			// replacing whatever an earlier use of the same object held.
			friendListItem.Init(sort, sortedList[realIdx], charIconAsset);
			friendListItem.onMessage = OnMessage;
			friendListItem.onCallComeback = OnCallComeback;
			friendListItem.onRemoveRequest = user =>
			{
				popup.user = user;
				popup.Show();
			};
		}
		
		private void OnMessage(FriendUser user)
		{
			var param = new MessageRoomData.MessageRoomBootParam();
			param.uid = user.uid;
			SceneManager.instance.AddScene(SceneId.MessageRoom, param);
			SceneManager.instance.RemoveScene(SceneId.Friend);
		}

		private void OnCallComeback(FriendUser userData)
		{
			var service = new DefaultService();
			service.url = "friend/callcomeback/";
			service.request.param.Add("target", userData.uid);
			service.onRecieveResponse += response =>
			{
				object message;
				// An alert appears only when the response carries a result value, and its text is
				// that value's string form.
				if(response.responseObject.param.TryGetValue("result", out message))
				{
					Alert.cautionDesc = message.ToString();
					SceneManager.instance.AddScene(SceneId.Alert);
				}
			};
			ProtocolManager.Request(service);
		}
	}
}
