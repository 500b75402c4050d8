/*
 * Runs the ranking top popup. Show stores the callback, requests ranking/ and shows a connect
 * loading screen. OnReceiveProtocol parses the response, queues ranker icons, missing event
 * banners and tutorial guide data into one loader, and starts it. OnLoadAsset then hides the
 * loading screen, fills the colosseum tab and opens the popup. ShowColloseumRanking and
 * ShowEventRanking switch between the two list panels using the stored rankingData, so they depend
 * on a response having arrived.
 */
using System;
using UnityEngine;

namespace Ranking
{
	public class RankingTop : RankingPopup, IRankingScene
	{
		//--------------------------------------------------------------------------
		// Colosseum

		[SerializeField]
		AssetBundleLoader loader;

		[SerializeField]
		ImageLoader imageLoader;
		
		[SerializeField]
		GameObject colosseumListPanel;

		[SerializeField]
		UIScrollView c_scrollView;
		
		[SerializeField]
		RankingTopColosseumList colosseumList;

		//--------------------------------------------------------------------------
		// Event

		[SerializeField]
		GameObject eventListPanel;
		
		[SerializeField]
		UIScrollView e_scrollView;
		
		[SerializeField]
		UITable e_table;

		[SerializeField]
		RankingTopEventList eventList;

		//--------------------------------------------------------------------------
		// Favorite

		[Serializable]
		class RankingTopFavoriteList
		{
			[SerializeField]
			UITable table;
			
			[SerializeField]
			GameObject eventList;

			[SerializeField]
			GameObject headerBorder;

			[SerializeField]
			GameObject skillButton;

			[SerializeField]
			GameObject abilityButton;

			/// <summary>
			/// The header border follows whether the event list object is active, and the skill and
			/// ability buttons follow the flags. The table is then repositioned to lay out the
			/// changed rows.
			/// </summary>
			public void Init(bool isSkill, bool isAbility)
			{
				headerBorder.SetActive(eventList.activeSelf);
				skillButton.SetActive(isSkill);
				abilityButton.SetActive(isAbility);

				table.Reposition();
			}
		}

		[SerializeField]
		RankingTopFavoriteList favoriteList;

		//--------------------------------------------------------------------------
		// Other

		[SerializeField]
		RankingOpenButton rookieRankingButton;
		
		[SerializeField]
		TutorialGuide tutorialGuide;

		Callback callback;

		RankingData rankingData;

		CharacterIconAsset iconAsset;
		
		//--------------------------------------------------------------------------

		public override void Show(Callback callback)
		{
			this.callback = callback;

			// プロトコル送信
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "ranking/";
			service.onRecieveResponse += OnReceiveProtocol;
			// The service's own loading flag is off while this popup shows its connect loading
			// itself; OnLoadAsset hides it.
			service.isLoading = false;
			ProtocolManager.Request(service);

			// ローディング開始
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// データをParse
			this.rankingData = new RankingData(service.responseObject.param);

			// アセット登録
			loader.Clear();
			// A new icon asset is made for each response. It collects the favourite master id of
			// every monthly ranker and of the weekly, daily, maniac and rookie top rankers.
			iconAsset = new CharacterIconAsset(loader);

			foreach (var tra in rankingData.monthlyRankerList)
			{
				iconAsset.AddLoadMasterId(tra.favorite.mid);
			}
			iconAsset.AddLoadMasterId(rankingData.weeklyTopRanker.favorite.mid);
			iconAsset.AddLoadMasterId(rankingData.dailyTopRanker.favorite.mid);
			iconAsset.AddLoadMasterId(rankingData.maniacTopRanker.rankdata.favorite.mid);
			iconAsset.AddLoadMasterId(rankingData.rookieTopRanker.favorite.mid);

			foreach (var eve in rankingData.eventList)
			{
				// Only events with an empty banner url get a large banner bundle queued, named
				// from sub_type. Int32.Parse throws if sub_type is not an integer.
				if (String.IsNullOrEmpty(eve.banner.url))
				{
					loader.Add(Commons.AssetBundleNameUtility.GetEventLargeBanner(Int32.Parse(eve.sub_type), 0));
				}
			}

			foreach (var eve in rankingData.eventGuildList)
			{
				if (String.IsNullOrEmpty(eve.banner.url))
				{
					loader.Add(Commons.AssetBundleNameUtility.GetEventLargeBanner(Int32.Parse(eve.sub_type), 0));
				}
			}

			// The rookie ranking button is set to the open or close form depending on the rookie
			// flag in the data.
			rookieRankingButton.show = rankingData.isEnabledRookieBattleShip ? AddSceneParam.ROOKIE_RANKING_OPEN_BUTTON : AddSceneParam.ROOKIE_RANKING_CLOSE_BUTTON;

			// The tutorial guide is given the loader before Load, so any data it adds joins the
			// same load.
			tutorialGuide.ParseFirstGuide(loader, service.responseObject.param);

			loader.Load();
		}

		//--------------------------------------------------------------------------

		public void OnLoadAsset()
		{
			// Order matters: guide data is finished first, the loading screen is hidden, the
			// colosseum tab is filled, the popup opens, and only then does the first guide start
			// over it.
			tutorialGuide.OnLoadFirstGuide(loader, false);
			
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

			ShowColloseumRanking();

			base.Show(callback);

			if (tutorialGuide.isFirstGuide)
			{
				tutorialGuide.StartFirstGuide(0, false, null);
			}
		}

		public void ShowColloseumRanking()
		{
			eventListPanel.SetActive(false);
			colosseumListPanel.SetActive(true);
			// Switching to this tab hides the event panel and passes the loader and stored
			// rankingData to the colosseum list before the scroll view is reset.
			colosseumList.Init(loader, rankingData);

			c_scrollView.ResetPosition();
		}

		public void ShowEventRanking()
		{
			colosseumListPanel.SetActive(false);
			eventListPanel.SetActive(true);
			eventList.Init(loader, imageLoader, rankingData);
			// The skill and ability buttons follow the flags in rankingData. The table is
			// repositioned after the lists change, then the scroll view is reset.
			favoriteList.Init(rankingData.flgShowSkill, rankingData.flgShowAbility);

			e_table.Reposition();
			e_scrollView.ResetPosition();
		}

		public void OnRemoveRankingScene(object param)
		{
			// Only a parameter whose string form is "close" closes the popup; null and other
			// values are ignored.
			if (param != null && param.ToString() == "close")
			{
				Close("close");
			}
		}
	}
}
