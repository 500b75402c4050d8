/*
 * Shows the guild-internal ranking for one event. Show sets the toggle artwork, initializes the
 * pager and calls Reload, which requests the ranking by event id. OnReceiveProtocol either opens
 * an error popup for a non-zero status or queues icon and banner assets. OnLoadAsset then fills
 * the banner, the own-rank row and the scroll list from the stored response. A toggle change
 * repeats the request while the popup stays open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Commons;

namespace Ranking
{
	public class CommonRankingGuildInside : RankingPopup
	{
		[SerializeField]
		AssetBundleLoader loader;
		[SerializeField]
		ImageLoader imageLoader;

		[SerializeField]
		UISprite titleSprite;
		[SerializeField]
		UISprite flagSprite;
		[SerializeField]
		UILabel typeLabel;
		[SerializeField]
		GameObject typeLabelContainer;

		[SerializeField]
		UITexture bannerTexture;

		/// <summary>
		/// Each entry is named by its numeric index, which chooses its artwork in Show and its term
		/// in UpdateTermInfo.
		/// </summary>
		[SerializeField]
		List<ToggleInfo> toggles = new List<ToggleInfo>();

		[Serializable]
		class UserData
		{
			[SerializeField]
			GameObject panel;
			[SerializeField]
			CharacterIconBase icon;
			[SerializeField]
			UserTitlePrefab titlePrefab;
			[SerializeField]
			UILabel nameLabel;
			[SerializeField]
			UILabel pointLabel;
			[SerializeField]
			UILabel rankLabel;

			/// <summary>
			/// Null data leaves the row untouched. Rank 0 shows the not-aggregated text; any other
			/// rank shows its number plus the localized unit.
			/// </summary>
			public void Init(CharacterIconAsset iconAsset, RankingUserData data)
			{
				if (data == null)
				{
					return;
				}

				if (icon != null)
				{
					icon.Init(data.favorite, iconAsset, null);
					icon.userID = data.uid.ToString();
					icon.profile = CharacterIconBase.PROFILE.TAP;
				}

				if (titlePrefab != null)
				{
					titlePrefab.Init(data.title1, data.title2);
				}

				if (nameLabel != null)
				{
					nameLabel.text = data.uname;
				}
				if (pointLabel != null)
				{
					pointLabel.text = data.score;
				}
				if (rankLabel != null)
				{
					rankLabel.text = data.rank == 0 ? Localization.Get("RKG_NO_AGGREGATE") : data.rank.ToString() + Localization.Get("CMN_RANK_UNIT");
				}
			}

			public void SetActive(bool active)
			{
				if (panel != null)
				{
					panel.SetActive(active);
				}
			}
		}

		[SerializeField]
		UserData userData;
		[SerializeField]
		GameObject myRankPanel;
		[SerializeField]
		UIScrollView scrollView;
		[SerializeField]
		UIScrollBar slider;
		[SerializeField]
		GameObject userPrefab;
		[SerializeField]
		UITable toggleTable;
		[SerializeField]
		GameObject rewardPanel;
		[SerializeField]
		HelpButton rewardBtn;
		[SerializeField]
		GameObject historyPanel;

		[SerializeField]
		GameObject errorPop;
		[SerializeField]
		UILabel errorPopMsg;

		UIPopup.Callback callback;
		string eventId;
		CharacterIconAsset iconAsset;
		GuildInsideData detailData;
		TermInfoData termInfo = new TermInfoData(TERMTYPE.TOTAL, 0, 0, 0);
		int activeToggle;

		/// <summary>
		/// Copy of the response's user list, read by index in OnInitializeItem.
		/// </summary>
		List<RankingUserData> contents = new List<RankingUserData>();

		[Serializable]
		class ToggleInfo
		{
			public UIToggle toggle;
			public UISprite back;
			public UISprite check;
		}

		/// <summary>
		/// Only a newly selected index reloads, so switching on the toggle that matches
		/// activeToggle in OnLoadAsset starts no second request.
		/// </summary>
		public void OnValueChange(UIToggle toggle)
		{
			if (toggle.value)
			{
				var value = int.Parse(toggle.name);
				if(activeToggle!=value){
					activeToggle = value;
					Reload();
				}
			}
		}

		[System.Obsolete("cannot use this function.", true)]
		public override void Show(UIPopup.Callback callback){

		}

		/// <summary>
		/// Resets to toggle 0 and gives toggles 0 to 2 their own off and on sprites. Other names
		/// keep their sprites but are still resized. The table is repositioned after all resizing.
		/// </summary>
		public virtual void Show(string evId, List<DayInfoData> term_list, UIPopup.Callback callback){
			this.callback = callback;
			this.eventId = evId;

			activeToggle = 0;

			InitPager (term_list);
			foreach(ToggleInfo info in toggles){
				switch(int.Parse(info.toggle.name)){
				case 0:
					info.back.spriteName = "ranking_btn_main_01_off";
					info.check.spriteName = "ranking_btn_main_01_on";
					break;
				case 1:
					info.back.spriteName = "ranking_btn_main_02_off";
					info.check.spriteName = "ranking_btn_main_02_on";
					break;
				case 2:
					info.back.spriteName = "ranking_btn_main_03_off";
					info.check.spriteName = "ranking_btn_main_03_on";
					break;
				}
				info.back.MakePixelPerfect ();
				info.check.MakePixelPerfect ();
			}
			toggleTable.Reposition ();
			Reload ();
		}

		/// <summary>
		/// Toggle 0 takes year and month from firstDay, 1 is total with no date, and 2 uses
		/// currentDay. If no toggle carries activeToggle, the previous term stays.
		/// </summary>
		private void UpdateTermInfo(){
			foreach (ToggleInfo info in toggles) {
				if (activeToggle == int.Parse (info.toggle.name)) {
					switch (activeToggle) {
					case 0:
						SetTermInfo (TERMTYPE.MONTH, firstDay);
						break;
					case 1:
						SetTermInfo (TERMTYPE.TOTAL, null);
						break;
					case 2:
						SetTermInfo (TERMTYPE.MONTH, currentDay);
						break;
					}
					break;
				}
			}
		}
		private void SetTermInfo(TERMTYPE type, DayInfoData info){
			termInfo.term = type;
			if (info != null) {
				termInfo.year = info.year;
				termInfo.month = info.month;
			} else {
				termInfo.year = 0;
				termInfo.month = 0;
			}
		}

		protected override void Reload()
		{
			UpdateTermInfo ();

			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "ranking/guild/inside/";
			service.onRecieveResponse += OnReceiveProtocol;
			// The request carries only the event id.
			service.request.param.Add("evid", eventId);
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnCloseErrorPopup(){
			callback (this);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			detailData = new GuildInsideData(service.responseObject.param);
			// A non-zero status stops here: the loading overlay is hidden and the error popup is
			// shown, and no assets are loaded. The popup's existing message stays when no status
			// message arrives.
			if(detailData.status != 0){
				MonoSingleton<SceneManager>.instance.HideLoading(0, false);
				if (!string.IsNullOrEmpty (detailData.statusMsg)) {
					errorPopMsg.text = detailData.statusMsg;
				}

				errorPop.SetActive (true);
				return;
			}

			loader.Clear();
			if (iconAsset == null)
			{
				iconAsset = new CharacterIconAsset(loader);
			}
			if (detailData.my_data != null)
			{
				iconAsset.AddLoadMasterId(detailData.my_data.favorite.mid);
			}
			// Without a banner URL, the event's large banner bundle is queued. OnLoadAsset reads
			// it using the event id as the asset name, so eventId must parse as an int.
			if (string.IsNullOrEmpty (detailData.banner.url)) {
				loader.Add (AssetBundleNameUtility.GetEventLargeBanner (int.Parse (detailData.eventId), 0));
			}

			foreach (RankingUserData data in detailData.user_list)
			{
				iconAsset.AddLoadMasterId(data.favorite.mid);
			}
			loader.Load(true);
			
		}

		public void OnLoadAsset(){
			MonoSingleton<SceneManager>.instance.HideLoading(0, false);
			// Recorded before activation so base.Show runs only when the popup was inactive, not
			// on toggle reloads.
			bool activeState = gameObject.activeSelf;
			// Clears the texture left by a previous load before the new banner is set.
			bannerTexture.mainTexture = null;
			gameObject.SetActive(true);

			toggleTable.gameObject.SetActive (false);
			typeLabelContainer.SetActive (false);
			bannerTexture.gameObject.SetActive (true);

			if (string.IsNullOrEmpty (detailData.banner.url)) {
				bannerTexture.mainTexture = loader.LoadObject (AssetBundleNameUtility.GetEventLargeBanner (int.Parse (detailData.eventId), 0), detailData.eventId) as Texture2D;
				bannerTexture.MakePixelPerfect ();
			} else {
				imageLoader.LoadTexture(bannerTexture, detailData.banner.url, false);
			}
			rewardPanel.SetActive (false);
			titleSprite.MakePixelPerfect ();
			flagSprite.MakePixelPerfect ();

			if (detailData.my_data != null) {
				userData.SetActive (true);
				userData.Init (iconAsset, detailData.my_data);
				// The own-rank panel is shown for rank 0 or above and hidden for negative ranks.
				myRankPanel.SetActive (0 <= detailData.my_data.rank);
			} else {
				userData.SetActive (false);
			}

			contents.Clear ();
			foreach (RankingUserData data in detailData.user_list) {
				contents.Add (data);
			}
			{
				var script = scrollView.GetComponent<UIScrollContent> ();
				script.ResetAll ();
				scrollView.restrictWithinPanel = true;
				script.onInitializeItem = OnInitializeItem;
				script.minIndex = 0;
				// At most eight item objects are created for the first indexes. With 30 users,
				// maxIndex is 29 and items 0 to 7 are built. With none, no item is made.
				script.maxIndex = detailData.user_list.Count - 1;
				var initCount = Math.Min (contents.Count, 8);
				for (int i = 0; i < initCount; ++i) {
					var child = NGUITools.AddChild (scrollView.gameObject, userPrefab);
					OnInitializeItem (child, 0, i);

				}
				bool hasToogle = false;
				foreach (ToggleInfo info in toggles) {
					if (int.Parse (info.toggle.name) == activeToggle) {
						info.toggle.value = true;
						hasToogle = true;
						break;
					}
				}
				// With no toggle for activeToggle, the first entry is switched on instead.
				if (!hasToogle) {
					toggles [0].toggle.value = true;
				}
				if (!activeState) {
					base.Show (callback);
				}

				script.SortBasedOnScrollMovement ();
				scrollView.ResetPosition ();

				// Moves the scroll bar back to its start once the list is rebuilt.
				slider.value = 0;

				UpdatePager ();
			}
		}

		/// <summary>
		/// realIdx indexes contents, which OnLoadAsset fills from the response.
		/// </summary>
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var prefab = obj.GetComponent<RankingGuildInsideUserPrefab>();
			prefab.asset = iconAsset;
			prefab.data = contents [realIdx];
		}

		public void OnPressReward(){
		}
	}
}
