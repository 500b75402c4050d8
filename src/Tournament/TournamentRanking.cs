/*
 * Shows the current ranking popup in three steps. Show requests the ranking and puts up a loading
 * indicator. OnReceiveProtocol parses the response and queues icons for the player and each listed
 * user. OnLoadAsset fills a recycling scroll list and only then opens the popup through the base
 * Show.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Tournament
{
	public class TournamentRanking : TournamentPopup
	{
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private UIScrollView scrollView;

		[SerializeField]
		private GameObject itemPrefab;

		[SerializeField]
		private UISlider slider;

		[SerializeField]
		private UILabel titleLabel;

		[SerializeField]
		private RankCharaIcon myChara;

		private UIPopup.Callback callback;

		private CurrentRankingData rankingData;

		private CharacterIconAsset iconAsset;

		private List<RankingUserData> contents = new List<RankingUserData>();

		/// <summary>
		/// tdata and callback are stored here because base.Show runs only at the end of
		/// OnLoadAsset.
		/// </summary>
		public override void Show(TournamentData data, UIPopup.Callback callback)
		{
			this.tdata = data;
			this.callback = callback;
			ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
			defaultService.url = "tournament/battle/ranking/";
			defaultService.onRecieveResponse += new ProtocolService.ProtocolServiceBase.OnRecieveResponse(this.OnReceiveProtocol);
			defaultService.request.param.Add("tid", Tournament.tournamentID);
			defaultService.isLoading = false;
			ProtocolManager.Request(defaultService);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			this.rankingData = new CurrentRankingData(service.responseObject.param);
			if (this.iconAsset == null)
			{
				this.iconAsset = new CharacterIconAsset(this.loader);
			}
			this.loader.Clear();
			// my_data can be null; OnLoadAsset then hides myChara instead of filling it.
			if (this.rankingData.my_data != null)
			{
				this.iconAsset.AddLoadMasterId(this.rankingData.my_data.favorite.mid);
			}
			foreach (RankingUserData user in this.rankingData.user_list)
			{
				this.iconAsset.AddLoadMasterId(user.favorite.mid);
			}
			this.loader.Load(true);
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			base.gameObject.SetActive(true);
			this.titleLabel.text = this.tdata.my_status.area.GetTitle();
			this.contents.Clear();
			foreach (RankingUserData user in this.rankingData.user_list)
			{
				this.contents.Add(user);
			}
			if (this.rankingData.my_data != null)
			{
				this.myChara.gameObject.SetActive(true);
				this.myChara.asset = this.iconAsset;
				this.myChara.data = this.rankingData.my_data;
			}
			else
			{
				this.myChara.gameObject.SetActive(false);
			}
			UIScrollContent scrollContent = this.scrollView.gameObject.GetComponent<UIScrollContent>();
			// Previous rows are reset before new ones are added, so reopening does not pile up
			// items.
			scrollContent.ResetAll();
			this.scrollView.restrictWithinPanel = true;
			scrollContent.onInitializeItem = new UIScrollContent.OnInitializeItem(this.OnInitializeItem);
			scrollContent.minIndex = 0;
			// The index range covers every entry; an empty list gives maxIndex -1 and creates no
			// rows.
			scrollContent.maxIndex = this.contents.Count - 1;
			// At most 16 row objects are created. The scroll content reuses them while scrolling
			// and calls OnInitializeItem with the real index of the entry to show.
			int itemCount = Math.Min(this.contents.Count, 16);
			for (int i = 0; i < itemCount; i++)
			{
				GameObject item = NGUITools.AddChild(this.scrollView.gameObject, this.itemPrefab);
				item.GetComponent<RankCharaIcon>().asset = this.iconAsset;
				this.OnInitializeItem(item, 0, i);
			}
			scrollContent.SortBasedOnScrollMovement();
			this.scrollView.ResetPosition();
			this.slider.value = 0f;
			base.Show(this.tdata, this.callback);
		}

		/// <summary>
		/// Only realIdx selects the data; wrapIdx is not used.
		/// </summary>
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			RankCharaIcon icon = obj.GetComponent<RankCharaIcon>();
			icon.data = this.contents[realIdx];
		}
	}
}
