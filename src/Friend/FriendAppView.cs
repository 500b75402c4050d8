/*
 * Lists the friend requests the player has sent. Show fetches the list from the server, pushes the
 * limit and pending count to the parent screen and queues character icons for loading. Only after
 * the loader reports completion does it hide the loading overlay and fill the scroll view. Each
 * row's cancel opens the shared cancel popup, whose confirmation runs RequestApp again so the list
 * refreshes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Friend
{
	public class FriendAppView : FriendView
	{
		[SerializeField]
		private AssetBundleLoader	loader			= null;

		[SerializeField]
		private UIScrollView		scrollView		= null;

		[SerializeField]
		private GameObject			prefabItem		= null;

		[SerializeField]
		private FriendCancelPopup	cancelPopup		= null;

		FriendData.FriendAppRequestList	friendList	= null;
		CharacterIconAsset				charIconAsset;
		EventDelegate					onLoadAsset;

		void Awake()
		{
			cancelPopup.onCancel = RequestApp;

			charIconAsset = new CharacterIconAsset(loader);

			onLoadAsset = new EventDelegate (()=>{
				// Clearing the loader's listeners inside the handler makes it fire once per load;
				// RequestApp adds it again before every Load.
				loader.onLoad.Clear();
				MonoSingleton<SceneManager>.instance.HideLoading ();
				SortExecute ();
			});
		}

		internal override void Show()
		{
			// 무조건 친구가 없다고 처리되어야함. onSelect호출을 위해.
			isNotYetFriend = true;
			
			base.Show();
			RequestApp ();

			// 친구 신청 갯수 확장 보이기
			parent.SetActiveExtention(true);
		}

		void RequestApp()
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "friend/appreqlist/";
			service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
			{
				IDictionary<string, object> dic = service.responseObject.param;

				friendList = new FriendData.FriendAppRequestList(charIconAsset, dic);
				parent.FriendMax = friendList.max;
				parent.ApprovalNum = friendList.appNum;

				SortFriends(friendList.users);

				loader.onLoad.Add(onLoadAsset);
				loader.Load(true);
			};
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
		}
		
		protected override void SortExecute()
		{
			SortFriends(friendList.users);
			Commons.ScrollViewUtility.SetScrollView<FriendData.FriendUser>(scrollView, prefabItem, sortedList, OnInitializeItem, 6);
		}
		
		void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			FriendAppItem friend = obj.GetComponent<FriendAppItem>();
			// realIdx indexes sortedList, so rows follow the current sort order, and the cancel
			// handler is assigned again each time a row object is initialized.
			friend.Init(sort, sortedList[realIdx], charIconAsset);

			friend.onCancel = (FriendData.FriendUser user) =>
			{
				cancelPopup.user = user;
				cancelPopup.Show();
			};
		}
	}
}
