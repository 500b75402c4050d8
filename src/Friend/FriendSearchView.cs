/*
 * Search tab for adding friends. Show resets to the search panel and fetches the player's handover
 * id into userId. It also marks the view as not-yet-friend so the sort popup hides the record-date
 * option. A search sends the typed id, builds FriendSearchList from the response and loads assets
 * when there is a hit. OnLoadAsset then switches to the apply panel with the first result, and
 * FriendApplyItem reports back through OnApply and OnApplyError.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Friend.FriendData;
using ProtocolService;

namespace Friend
{
	public class FriendSearchView : FriendView
	{
		public UIInputEx searchId;
		[SerializeField]
		private UILabel searchIdLabel;
		public UIInputEx userId;
		private FriendSearchList searchList;
		private CharacterIconAsset charIconAsset;
		public AssetBundleLoader loader;
		public GameObject friendApp;
		public GameObject search;
		public FriendApplyItem applyItem;
		[SerializeField]
		private UITable buttonTable;
		[SerializeField]
		private GameObject sendButton;
		private bool isBest = false;
		
		public void Awake()
		{
			searchIdLabel.text = Localization.Get("FRND_SEARCH_BOX_INIT_STR");
			applyItem.onApply = OnApply;
			applyItem.onApplyError = OnApplyError;
		}
		
		internal override void Show()
		{
			isNotYetFriend = true;
			base.Show();
			NGUITools.SetActive(search, true);
			NGUITools.SetActive(friendApp, false);
			RequestHandOver();
			parent.SetActiveExtention(false);
			// Disabling the BoxCollider keeps the userId field from receiving NGUI touch input, so
			// it only displays the id.
			userId.gameObject.GetComponent<BoxCollider>().enabled = false;
			sendButton.SetActive(true);
			buttonTable.Reposition();
		}
		
		internal override void Hide()
		{
			base.Hide();
		}
		
		public void OnDestroy()
		{
		}
		
		public void RequestHandOver()
		{
			var service = new DefaultService();
			service.url = "home/handover/";
			service.onRecieveResponse += OnReceiveHandOver;
			ProtocolManager.Request(service);
		}
		
		public void OnReceiveHandOver(ProtocolServiceBase service)
		{
			var param = service.responseObject.param;
			object handoverId;
			if(param.TryGetValue("hoid", out handoverId))
			{
				userId.value = handoverId.ToString();
			}
			else{
				// With no hoid in the response the field is cleared rather than left holding an
				// earlier value.
				userId.value = string.Empty;
			}
		}

		public void OnSearch()
		{
			RequestSearch();
		}
		
		public void RequestSearch()
		{
			isBest = false;
			var service = new DefaultService();
			service.url = "friend/search/";
			service.onRecieveResponse += OnReceiveSearch;
			// The request takes a list of ids; only the single typed value is sent.
			service.request.param.Add("searchids", new List<string>{searchId.value});
			ProtocolManager.Request(service);
		}
		
		public void RequestSearch(string uid)
		{
		}
		
		public void OnReceiveSearch(ProtocolServiceBase service)
		{			
			var param = service.responseObject.param;
			// A new CharacterIconAsset is made per search, and OnLoadAsset reuses this same
			// instance for the apply item.
			charIconAsset = new CharacterIconAsset(loader);
			searchList = new FriendSearchList(charIconAsset, param);
			parent.FriendMax = searchList.max;
			Debug.LogWarning(searchList.users.Count);
			if(searchList.users.Count > 0)
			{
				loader.Load();
			}
			else
			{
				Alert.cautionDesc = Localization.Get("FRND_INVALID_ID");
				SceneManager.instance.AddScene(SceneId.Alert);
			}
		}

        public void OnLoadAsset()
		{
			NGUITools.SetActive(search, false);
			NGUITools.SetActive(friendApp, true);
			// Only the first result is shown; this expects searchList to hold at least one user.
			applyItem.Init(sort, searchList.users[0], charIconAsset);
		}
		
		public void OnApply(FriendUser user)
		{
            Alert.cautionDesc = searchList.users[0].name + Localization.Get("FRND_APPLY");
            SceneManager.instance.AddScene(SceneId.Alert);
		}
		
		public void OnApplyError(FriendUser user, int status)
		{
			string errorMessage = string.Empty;
			// Statuses 1 to 4 each get a specific message, and every other value, 0 included,
			// falls to FRND_APPLY_ERROR.
			switch(status)
			{
				case 1:
				errorMessage = Localization.Get("FRND_REGISTER_ALREADY");
				break;
				case 2:
				errorMessage = Localization.Get("FRND_MAX_MYSELF");
				break;
				case 3:
				errorMessage = Localization.Get("FRND_MAX_OTHER");
				break;
				case 4:
				errorMessage = Localization.Get("FRND_APPLY_PERIOD");
				break;
				default:
				errorMessage = Localization.Get("FRND_APPLY_ERROR");
				break;
			}
			Alert.cautionDesc = errorMessage;
			SceneManager.instance.AddScene(SceneId.Alert);
		}
		
		public void OnCopy()
		{
			ClipBoard.value = userId.value;
		}
		
		public void OnBack()
		{
			NGUITools.SetActive(this.search, true);
			NGUITools.SetActive(friendApp, false);
		}
		
		public void OnSendFriendCode()
		{
			// The shared text embeds the player's own id from userId, with the link taken from
			// localization.
			var message = Localization.Format("FRND_TRY_MSG_FORMAT", userId.value);
			var url = Localization.Get("FRND_GOOGLE_PLAYSTORE_URL");
			SocialConnector.Share(message, url);
		}
	}
}
