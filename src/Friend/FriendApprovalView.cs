/*
 * Lists the friend requests the player has received and wires each row's approve and deny results
 * into the parent screen. RequestApproval loads the list from the server, updates the limit and
 * pending count and queues icons; once the loader finishes, it sorts and rebuilds the scroll view.
 * Every approve or deny result, success or error, calls it again so the list matches the server.
 * Successful actions also adjust the counters locally, show an alert and pass the new pending
 * count to the callback from the parent's boot parameter.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Friend
{
	public class FriendApprovalView : FriendView
	{
		[SerializeField]
		private AssetBundleLoader	loader			= null;

		[SerializeField]
		private UIScrollView		scrollView		= null;

		[SerializeField]
		private GameObject			prefabItem		= null;

		/// <summary>
		/// Holds the last status read from the list response; it keeps its previous value when a
		/// response has no status key.
		/// </summary>
		internal int				status			= 0;

		FriendData.FriendAppRecieveList		friendList	= null;
		CharacterIconAsset					charIconAsset;
		EventDelegate						onLoadAsset;

		void Awake()
		{
			charIconAsset = new CharacterIconAsset(loader);

			onLoadAsset = new EventDelegate (()=>{
				loader.onLoad.Clear();
				MonoSingleton<SceneManager>.instance.HideLoading ();
				SortExecute ();
			});
		}

		internal override void Show()
		{
			isNotYetFriend = true;

			base.Show();
			RequestApproval ();

			// 친구 신청 갯수 확장 숨기기
			parent.SetActiveExtention(false);
		}

		void RequestApproval()
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "friend/apprecvlist/";
			service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
			{
				Dictionary<string, object> dic = response.responseObject.param;
				object tempObj;
				if (dic.TryGetValue("status", out tempObj))
				{
					status = int.Parse(tempObj.ToString());
				}

				friendList = new FriendData.FriendAppRecieveList(charIconAsset, dic);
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
			FriendApprovalItem friend = obj.GetComponent<FriendApprovalItem>();
			friend.Init(sort, sortedList[realIdx], charIconAsset);

			friend.onApproval = (FriendData.FriendUser user) =>
			{
				// The local counters change at once so the footer and badge update before the
				// reload; the reload's response then overwrites FriendMax and ApprovalNum with
				// server values.
				parent.FriendNum += 1;
				parent.ApprovalNum -= 1;

				RequestApproval();

				Alert.cautionDesc = user.name + Localization.Get("FRND_APPROVAL");
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);

				// 친구 신청 갯수를 알려준다.
				if(null != parent.callbackAcceptFriendApproval)
				{
					parent.callbackAcceptFriendApproval(parent.ApprovalNum);
				}
			};

			friend.onApprovalError = (FriendData.FriendUser user, int status) =>
			{
				RequestApproval();

				string message = string.Empty;
				// Codes 2, 3 and 4 have their own messages; for example, status 3 shows
				// FRND_MAX_OTHER, and any other code falls back to FRND_APPLY_ERROR.
				switch(status)
				{
				case 2:
					message = Localization.Get("FRND_MAX_MYSELF");
					break;
					
				case 3:
					message = Localization.Get("FRND_MAX_OTHER");
					break;
					
				case 4:
					message = Localization.Get("FRND_APPLY_PERIOD");
					break;
					
				default:
					message = Localization.Get("FRND_APPLY_ERROR");
					break;
				}

				Alert.cautionDesc = message;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
			};

			friend.onDeny = (FriendData.FriendUser user) =>
			{
				// Denying lowers only the pending count; FriendNum is left unchanged.
				parent.ApprovalNum -= 1;
				RequestApproval();
				
				Alert.cautionDesc = user.name + Localization.Get("FRND_APPLY_DENY");
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);

				// 친구 신청 갯수를 알려준다.
				if(null != parent.callbackAcceptFriendApproval)
				{
					parent.callbackAcceptFriendApproval(parent.ApprovalNum);
				}
			};

			friend.onDenyError = (FriendData.FriendUser user, int status) =>
			{
				RequestApproval();
				
				string message = string.Empty;
				// Uses the same code-to-message mapping as the approval error handler.
				switch(status)
				{
				case 2:
					message = Localization.Get("FRND_MAX_MYSELF");
					break;

				case 3:
					message = Localization.Get("FRND_MAX_OTHER");
					break;
					
				case 4:
					message = Localization.Get("FRND_APPLY_PERIOD");
					break;
					
				default:
					message = Localization.Get("FRND_APPLY_ERROR");
					break;
				}
				
				Alert.cautionDesc = message;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
			};
		}
	}
}
