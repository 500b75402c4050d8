/*
 * Shows a detailed ranking popup for colosseum and rookie categories, switching between four
 * prepared views. Show picks the view and starting toggle from the boot parameter, then Reload
 * turns the active toggle into a term and sends a category detail request. OnReceiveProtocol
 * stores the response in detailData and queues icon and banner assets. OnLoadAsset relies on that
 * stored data to fill the labels, the own-rank row and the scroll list. A toggle change runs the
 * request cycle again while the popup stays open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Commons;

namespace Ranking
{
	public class CommonRankingDetail : RankingPopup
	{
		[Serializable]
		class View
		{
			public GameObject root;
			public UILabel typeLabel;
			public UITexture banner;
			public UIScrollView scrollView;
			public List<UIToggle> toggles = new List<UIToggle>();
		}

		[SerializeField]
		AssetBundleLoader loader;
		[SerializeField]
		ImageLoader imageLoader;

		[SerializeField]
		UISprite titleSprite;
		[SerializeField]
		UISprite flagSprite;

		[SerializeField]
		View colosseumView;
		[SerializeField]
		View rookieView;
		[SerializeField]
		View rookieHistoryView;
		[SerializeField]
		View maniacView;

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
			[SerializeField]
			UILabel guildLabel;

			/// <summary>
			/// Null data leaves the row untouched. Rank 0 shows the not-aggregated text; any other
			/// rank, such as 5, shows "5" followed by the localized rank unit. An empty guild name
			/// also shows the not-aggregated text.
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
				if (guildLabel != null)
				{
					guildLabel.text = !string.IsNullOrEmpty(data.gname) ? data.gname : Localization.Get("RKG_NO_AGGREGATE");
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
		GameObject userPrefab;
		[SerializeField]
		GameObject historyPanel;

		UIPopup.Callback callback;

		/// <summary>
		/// Starts as total with zero year and month; UpdateTermInfo overwrites it before every
		/// request.
		/// </summary>
		TermInfoData termInfo = new TermInfoData(TERMTYPE.TOTAL, 0, 0, 0);
		CharacterIconAsset iconAsset;
		CategoryDetailData detailData;
		int activeToggle;
		/// <summary>
		/// Week index read from the selected rookie-history toggle name; Reload sends it plus one
		/// as weekday.
		/// </summary>
		int rookie_week;
		View currentView;
		CommonRanking.Param bootParam;
		/// <summary>
		/// Set after the first response, so the pager is built once from that response's term list
		/// and later reloads keep it.
		/// </summary>
		bool isInitedPager;

		/// <summary>
		/// Toggle names are their numeric index. Only a newly selected index triggers Reload, so
		/// switching on the toggle that matches activeToggle, as Show and OnLoadAsset do, cannot
		/// start a second request.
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
		/// All four views are hidden first so only the one chosen below is visible. Monthly, weekly
		/// and daily colosseum start on toggles 0, 1 and 2; every other category starts on 0.
		/// Maniac and unlisted categories show the own-rank row, while both rookie views hide it.
		/// </summary>
		public virtual void Show(CommonRanking.Param param, UIPopup.Callback callback, bool isGuild=false){
			colosseumView.root.SetActive(false);
			rookieView.root.SetActive (false);
			rookieHistoryView.root.SetActive (false);
			maniacView.root.SetActive(false);

			this.callback = callback;
			bootParam = param;
			activeToggle = 0;
			switch (bootParam.category) {
			case AddSceneParam.COLOSSEUM_MONTHLY:
				activeToggle = 0;
				break;
			case AddSceneParam.COLOSSEUM_WEEKLY:
				activeToggle = 1;
				break;
			case AddSceneParam.COLOSSEUM_DAILY:
				activeToggle = 2;
				break;
			}
			switch (bootParam.category) {
			case AddSceneParam.COLOSSEUM_MANIAC:
				currentView = maniacView;
				userData.SetActive(true);
				break;

			case AddSceneParam.ROOKIE_REALTIME:
				currentView = rookieView;
				userData.SetActive(false);
				break;

			case AddSceneParam.ROOKIE_HISTORY:
				currentView = rookieHistoryView;
				userData.SetActive(false);
				break;

			case AddSceneParam.COLOSSEUM_MONTHLY:
			case AddSceneParam.COLOSSEUM_WEEKLY:
			case AddSceneParam.COLOSSEUM_DAILY:
			default:
				currentView = colosseumView;
				userData.SetActive(true);
				break;
			}

			currentView.root.SetActive(true);
			// The starting toggle is set only when the view has enough toggles to hold that index.
			if (currentView.toggles != null && currentView.toggles.Count > activeToggle) {
				currentView.toggles [activeToggle].value = true;
			}
			titleSprite.spriteName = "ranking_text_" + RankingUtil.GetTitleName (bootParam.category.convertToRankCategoryFrom());
			titleSprite.MakePixelPerfect ();
			flagSprite.spriteName = "ranking_title_ribbon_" + RankingUtil.GetFlagName (bootParam.category.convertToRankCategoryFrom());
			flagSprite.MakePixelPerfect ();

			Reload ();
		}

		/// <summary>
		/// Realtime rookie uses the default term with no date. History also clears the date and
		/// reads the week from whichever toggle is on; rookie_week stays 0 when no toggle is on or
		/// its name is not a number.
		/// </summary>
		private void UpdateTermInfo(){
			if (bootParam.category == AddSceneParam.ROOKIE_REALTIME) {
				SetTermInfo (default(TERMTYPE), null);
				return;
			} else if (bootParam.category == AddSceneParam.ROOKIE_HISTORY) {
				SetTermInfo (default(TERMTYPE), null);
				var toggle = currentView.toggles.FirstOrDefault (s => s.value);
				rookie_week = 0;
				if (toggle != null) {
					if(int.TryParse (toggle.name, out rookie_week)){
						return;
					}
				}
				return;
			}

			// The term changes only when a toggle named after activeToggle exists: 0 is month, 1
			// weekly, 2 today, 3 total, and 4 month with year and month from currentDay. Otherwise
			// termInfo keeps its previous value.
			foreach (UIToggle toggle in currentView.toggles) {
				if (activeToggle == int.Parse (toggle.name)) {
					switch (activeToggle) {
					case 0:
						SetTermInfo (TERMTYPE.MONTH, null);
						break;
					case 1:
						SetTermInfo (TERMTYPE.WEEKLY, null);
						break;
					case 2:
						SetTermInfo (TERMTYPE.TODAY, null);
						break;
					case 3:
						SetTermInfo (TERMTYPE.TOTAL, null);
						break;
					case 4:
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
			int postSubType=0;
			// A missing or non-numeric sub_type is sent as 0.
			int.TryParse (bootParam.sub_type, out postSubType);
			service.url = "ranking/category/detail/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.request.param.Add("category", ((int)bootParam.category.convertToRankCategoryFrom()).ToString());
			service.request.param.Add("type", ((int)bootParam.type).ToString());
			service.request.param.Add("sub_type", ((int)postSubType).ToString());
			// The toggle-driven term is sent only when the boot type is 13; any other type asks
			// for the monthly term.
			service.request.param.Add("term", ((int)(bootParam.type == 13 ? termInfo.term : TERMTYPE.MONTH)).ToString());
			service.request.param.Add("year", termInfo.year.ToString());
			service.request.param.Add("month", termInfo.month.ToString());
			service.request.param.Add("day", ((int)1).ToString());
			// History sends the week index plus one, so a toggle named 2 sends weekday 3. Realtime
			// always sends 0, and other categories send no weekday.
			if (bootParam.category == AddSceneParam.ROOKIE_HISTORY) {
				service.request.param.Add ("weekday", (rookie_week+1).ToString ());
			} else if (bootParam.category == AddSceneParam.ROOKIE_REALTIME) {
				service.request.param.Add ("weekday", ((int)0).ToString ());
			}
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			detailData = new CategoryDetailData(service.responseObject.param);
			if (!isInitedPager) {
				InitPager (detailData.term_list);
				isInitedPager = true;
			}

			// Assets from the previous response are cleared before this response's assets are
			// queued. The icon asset is created once and keeps using the same loader.
			loader.Clear();
			if (iconAsset == null)
			{
				iconAsset = new CharacterIconAsset(loader);
			}
			if (detailData.my_data.favorite != null)
			{
				iconAsset.AddLoadMasterId(detailData.my_data.favorite.mid);
			}
			if (currentView.banner != null)
			{
				bool isRookie = (bootParam.category == AddSceneParam.ROOKIE_REALTIME);
				// A server banner URL is loaded directly. Realtime rookie without a URL queues a
				// bundled banner, which OnLoadAsset assigns later. With neither, the banner is
				// hidden.
				if (!string.IsNullOrEmpty(detailData.banner.url))
				{
					imageLoader.LoadTexture(currentView.banner, detailData.banner.url, true);
				}
				else if (isRookie)
				{
					loader.Add("common/notice/rookie_ranking_banner");
				}
				currentView.banner.gameObject.SetActive(!string.IsNullOrEmpty(detailData.banner.url) || isRookie);
			}
			foreach (RankingUserData data in detailData.user_list)
			{
				iconAsset.AddLoadMasterId(data.favorite.mid);
			}
			loader.Load(true);

		}

		public void OnLoadAsset(){
			MonoSingleton<SceneManager>.instance.HideLoading(0, false);
			// Recorded before activation so that base.Show opens the popup only when it was
			// inactive; reloads from toggles just refresh it.
			bool activeState = gameObject.activeSelf;
			gameObject.SetActive(true);

			// The history panel appears only for colosseum rankings on toggle 4.
			historyPanel.SetActive (bootParam.category.convertToRankCategoryFrom () == RANKCATEGORY.COLOSSEUM && activeToggle == 4);
			bool isRookie = bootParam.category == AddSceneParam.ROOKIE_REALTIME;

			if (currentView != null) {
				if (currentView.typeLabel != null) {
					if (isRookie) {
						if (!string.IsNullOrEmpty (detailData.rookieTerm)) {
							currentView.typeLabel.text = detailData.rookieTerm;
						}
					} else {
						// Non-rookie views show the sub name followed by the category and type
						// text. Rookie keeps the previous label when no term text arrives.
						currentView.typeLabel.text = string.Format ("{0}{1}", detailData.sub_name, RankingUtil.ToEnumString(detailData.category, detailData.type));
					}
				}

				if (currentView.banner != null)
				{
					if(isRookie && string.IsNullOrEmpty(detailData.banner.url))
					{
						currentView.banner.mainTexture = loader.LoadObject ("common/notice/rookie_ranking_banner", "rookie_ranking_banner.png") as Texture2D;
						currentView.banner.MakePixelPerfect();
					}
				}

				userData.Init(iconAsset, detailData.my_data);

				var script = currentView.scrollView.GetComponent<UIScrollContent>();
				script.ResetAll();
				currentView.scrollView.restrictWithinPanel = true;
				script.onInitializeItem = OnInitializeItem;
				script.minIndex = 0;
				// The index range covers every user, but at most six item objects are created
				// here. With 20 users, indexes run 0 to 19 and items 0 to 5 are built. With no
				// users, maxIndex is -1 and no item is made.
				script.maxIndex = detailData.user_list.Count - 1;
				var initCount = System.Math.Min(detailData.user_list.Count, 6);
				for (int i = 0; i < initCount; ++i)
				{
					var child = NGUITools.AddChild(currentView.scrollView.gameObject, userPrefab);
					OnInitializeItem(child, 0, i);
				}
				script.SortBasedOnScrollMovement();
				currentView.scrollView.ResetPosition();

				UpdatePager ();
			}

			// Switches on the toggle for activeToggle, or the first toggle when none carries that
			// index.
			bool hasToogle = false;
			foreach (UIToggle toggle in currentView.toggles)
			{
				if (int.Parse(toggle.name) == activeToggle)
				{
					toggle.value = true;
					hasToogle = true;
					break;
				}
			}
			if (!hasToogle) {
				if (currentView.toggles.Count > 0) {
					currentView.toggles [0].value = true;
				}
			}
			if (!activeState)
			{
				base.Show(callback);
			}
		}

		/// <summary>
		/// realIdx indexes detailData.user_list, so it must stay within the minIndex and maxIndex
		/// set in OnLoadAsset.
		/// </summary>
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var prefab = obj.GetComponent<RankingRankerUserPrefab>();
			prefab.asset = iconAsset;
			prefab.data = detailData.user_list[realIdx];
		}

		public void OnClickRookieBanner(){
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.ROOKIE_RANKING));
		}
	}
}
