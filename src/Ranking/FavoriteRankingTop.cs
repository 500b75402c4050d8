/*
 * Shows the character favorite ranking: a featured first-place entry plus a scrolling list of the
 * others, with three toggles choosing the term. Show and toggle changes set activeToggle and call
 * Reload, which turns the toggle into term parameters and sends the request. OnReceiveProtocol
 * stores the parsed response, sets up the pager once from the term list, and queues icon and
 * cut-in assets on the loader. OnLoadAsset then builds the list and winner panel from that stored
 * response, re-selects the matching toggle and opens the popup if it was hidden. The calls must
 * run in that order, because each one reads state the previous one wrote.
 */
namespace Ranking
{
	using System;
	using System.Linq;
	using UnityEngine;
	using System.Collections.Generic;

	public class FavoriteRankingTop : RankingPopup
	{
		[SerializeField] AssetBundleLoader loader            = null;
		[SerializeField] UIScrollView      scrollView        = null;
		[SerializeField] GameObject        itemPrefab        = null;
		[SerializeField] UISlider          slider            = null;
		[SerializeField] GameObject        historyPanel      = null;
		[SerializeField] GameObject        winnerPanel       = null;
		[SerializeField] UITexture         kingTexture       = null;
		[SerializeField] UILabel           kingBywordLabel   = null;
		[SerializeField] UILabel           kingNameLabel     = null;
		[SerializeField] UILabel           kingScoreLabel    = null;

		/// <summary>
		/// Each toggle's GameObject name is parsed as an integer view index (0, 1 or 2) and
		/// compared with activeToggle, so a name that is not a number throws FormatException.
		/// </summary>
		[SerializeField] List<UIToggle>    toggles           = new List<UIToggle>();

		private UIPopup.Callback callback                    = null;               // callback
		private CharacterIconAsset iconAsset                 = null;               // character icon asset class
		private CategoryDetailData detailData                = null;               // received data from server
		private List<RankingUserData> contents               = new List<RankingUserData>();
		/// <summary>
		/// Reused for every request; UpdateTermInfo overwrites term, year and month before each
		/// Reload sends them.
		/// </summary>
		private TermInfoData termInfo                        = new TermInfoData(TERMTYPE.TOTAL, 0, 0, 0); // request parameter data

		/// <summary>
		/// Index of the selected view; beforeToggle keeps the previous one so OnLoadAsset can tell
		/// whether the view changed and the winner display needs refreshing.
		/// </summary>
		private int activeToggle                             = 0;
		private int beforeToggle                             = 0;
		/// <summary>
		/// Makes InitPager run only for the first response, so later term switches keep the first
		/// term list.
		/// </summary>
		private bool pagerInited                             = false;


		public void OnValueChange(UIToggle toggle)
		{
			// Toggle groups report both the deselected and the selected toggle; ignoring the false
			// event means a switch from 0 to 2 causes one reload, not two.
			if (toggle.value == false) { return; }

			var value = int.Parse(toggle.name);

			// Re-selecting the current view does nothing, so no duplicate request is sent.
			if (activeToggle != value)
			{
				beforeToggle = activeToggle;
				activeToggle = value;
				Reload();
			}
		}

		/// <summary>
		/// With the error flag set, any call to this overload fails to compile, so callers must use
		/// the overload that takes a param.
		/// </summary>
		[Obsolete("cannot use this function.", true)]
		public override void Show(UIPopup.Callback callback)
		{
		}

		/// <summary>
		/// The param argument is not read; the popup always opens on view 0, and the old active
		/// index goes into beforeToggle so that reopening from view 2 counts as a change.
		/// </summary>
		public virtual void Show(CommonRanking.Param param, UIPopup.Callback callback)
		{
			this.callback = callback;

			beforeToggle = activeToggle;
			activeToggle = 0;
			Reload();
		}

		/// <summary>
		/// Only runs the switch when some toggle's name matches activeToggle; otherwise termInfo
		/// keeps its previous values. View 0 uses firstDay's year and month, view 1 the all-time
		/// total with zeros, and view 2 currentDay; a null day sends 0 for year and month.
		/// </summary>
		private void UpdateTermInfo()
		{
			foreach (var toggle in toggles)
			{
				if (activeToggle != int.Parse(toggle.name)) { continue; }

				switch (activeToggle)
				{
					case 0:
						termInfo.term  = TERMTYPE.MONTH;
						termInfo.year  = firstDay == null ? 0 : firstDay.year;
						termInfo.month = firstDay == null ? 0 : firstDay.month;
						break;

					case 1:
						termInfo.term  = TERMTYPE.TOTAL;
						termInfo.year  = 0;
						termInfo.month = 0;
						break;

					case 2:
						termInfo.term  = TERMTYPE.MONTH;
						termInfo.year  = currentDay == null ? 0 : currentDay.year;
						termInfo.month = currentDay == null ? 0 : currentDay.month;
						break;
				}
				break;
			}
		}

		protected override void Reload()
		{
			UpdateTermInfo();

			var service = new ProtocolService.DefaultService()
			{
				url = "ranking/category/detail/",
			};
			// The response goes to OnReceiveProtocol, which queues assets for OnLoadAsset.
			service.onRecieveResponse += OnReceiveProtocol;
			service.request.param.Add("category", ((int)RANKCATEGORY.CHARACTER).ToString());            // category
			service.request.param.Add("type",      "0");                                                 // type
			service.request.param.Add("subtype",   "0");                                                 // sub type
			service.request.param.Add("term",       ((int)termInfo.term).ToString());                     // term
			service.request.param.Add("year",       termInfo.year.ToString());                            // year
			service.request.param.Add("month",      termInfo.month.ToString());                           // month
			// The day is fixed at 1 because the term is chosen only by year and month.
			service.request.param.Add("day",        "1");                                                 // day
			service.isLoading = false;
			ProtocolManager.Request(service);
			// This connect indicator stays up until OnLoadAsset hides it.
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// Replaced on every response; OnLoadAsset reads this field, not the service.
			detailData = new CategoryDetailData(service.responseObject.param);
			if (!pagerInited)
			{
				InitPager(detailData.term_list);
				pagerInited = true;
			}

			// Drops the assets queued for the previous term before the new ones are queued.
			loader.Clear();

			// Created once and bound to the same loader, so later responses only add master ids to
			// it.
			if (iconAsset == null)
			{
				iconAsset = new CharacterIconAsset(loader);
			}

			foreach (var data in detailData.user_list)
			{
				iconAsset.AddLoadMasterId(data.favorite.mid);
				// Only rank 1 entries get a cut-in texture queued; OnLoadAsset loads the winner's
				// texture from that same path.
				if (data.rank == 1)
				{
					loader.Add("cutin_char/" + data.favorite.mid);
				}
			}

			loader.Load(true);
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

			// Captured before activation, so base.Show runs only when the popup was hidden, not on
			// every reload.
			var isAlreadyActive = gameObject.activeSelf;
			gameObject.SetActive(true);

			// The history panel is shown only for view 2.
			historyPanel.SetActive(activeToggle == 2);

			contents.Clear();
			// Every rank 1 entry is left out of contents; if several exist, the last one becomes
			// the winner.
			RankingUserData winner = null;
			foreach (var data in detailData.user_list)
			{
				if (data.rank == 1)
				{
					winner = data;
				}
				else
				{
					contents.Add(data);
				}
			}

			var content = scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();

			scrollView.restrictWithinPanel = true;
			content.onInitializeItem = (OnInitializeItem);
			content.minIndex = 0;
			// An empty list gives maxIndex -1.
			content.maxIndex = contents.Count - 1;

			// At most six item objects are created below; entries past them are reached through
			// the onInitializeItem hook set above.
			var count = Math.Min(contents.Count, 6);
			winnerPanel.gameObject.SetActive(winner != null);
			if (winner != null)
			{
				// The winner display is rebuilt only when there is no texture yet or the view
				// changed. Reopening on view 0 while already on view 0 sets both indices to 0, so
				// an existing texture and its labels are kept.
				if (kingTexture.mainTexture == null || beforeToggle != activeToggle)
				{
					kingTexture.mainTexture = loader.LoadObject("cutin_char/" + winner.favorite.mid, "char.png") as Texture2D;
					kingNameLabel.text      = winner.uname;
					kingBywordLabel.text    = winner.gname;
					kingScoreLabel.text     = winner.score;
				}
			}

					for (var i = 0; i < count; i++)
					{
						var obj    = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
						var prefab = obj.GetComponent<RankingRankerCharacterPrefab>();
						prefab.asset = iconAsset;
						// wrapIdx is passed as 0 because OnInitializeItem only uses realIdx.
						OnInitializeItem(obj, 0, i);
					}
					content.SortBasedOnScrollMovement();
					scrollView.ResetPosition();
			slider.value = 0;


							// Selects the toggle whose name matches activeToggle, or the first
							// toggle if none matches.
							var isMatch = false;
							foreach (var toggle in toggles)
							{
								if (int.Parse(toggle.name) == activeToggle)
								{
									toggle.value = true;
									isMatch      = true;
									break;
								}
							}

							if (!isMatch)
							{
								toggles[0].value = true;
							}

							if (!isAlreadyActive)
							{
								base.Show(callback);
							}
							UpdatePager();
		}

		/// <summary>
		/// realIdx indexes contents, which excludes the winner, so index 0 is the first ranked
		/// entry below first place.
		/// </summary>
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var ranker = obj.GetComponent<RankingRankerCharacterPrefab>();
			ranker.data = contents[realIdx];
		}
	}
}
