/*
 * Lists past tournament titles behind a filter dropdown. Show requests the history.
 * OnReceiveProtocol builds the dropdown from an entry-only label plus each distinct area name.
 * UpdateContents then rebuilds the scroll list for the chosen filter. The ENTRY filter keeps only
 * rankings where the player placed (my_rank above zero); an AREA filter keeps every ranking of
 * areas with that name. Tapping a row opens the PastRanking popup for that area and count.
 * historyData, listItems and currentFilter are shared, so OnReceiveProtocol must run before
 * OnValueChange.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tournament
{
	public class PastTitle : TournamentPopup
	{
		public enum FILTERTYPE
		{
			ENTRY,
			AREA,
		}

		[SerializeField] private PastRanking rankingPopup = null;
		[SerializeField] private UIScrollablePopupList popupList = null;
		[SerializeField] private UIScrollView scrollView = null;
		[SerializeField] private GameObject itemPrefab = null;
		[SerializeField] private UISlider slider = null;

		private UIPopup.Callback callback = null;
		private PastHistoryData historyData = null;
		private List<TitleItem.ItemInfo> contents = new List<TitleItem.ItemInfo>();

		/// <summary>
		/// Keys are display strings, so an area whose name matches the entry-filter label or
		/// another area's name is not added again.
		/// </summary>
		private Dictionary<string, FILTERTYPE> listItems = new Dictionary<string, FILTERTYPE>();
		private string currentFilter = string.Empty;

		public override void Show(TournamentData data, UIPopup.Callback callback)
		{
			tdata = data;
			this.callback = callback;

			var service = new ProtocolService.DefaultService();
			service.url = "tournament/legend/history/";
			service.onRecieveResponse += this.OnReceiveProtocol;

			service.request.param.Add("tid", Tournament.tournamentID);
			service.isLoading = false;

			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
            historyData = new PastHistoryData(service.responseObject.param);

			gameObject.SetActive(true);

			listItems.Clear();

            // The starting filter is the entry-only label, which is also the first key added, so
            // the first list shown is entry-only.
            currentFilter = Localization.Get("TNMT_ENTRY_RECORD_ONLY");
			listItems.Add(Localization.Get("TNMT_ENTRY_RECORD_ONLY"), FILTERTYPE.ENTRY);
			foreach (PastHistoryAreaData area in historyData.area_list)
			{
				if (!listItems.ContainsKey(area.name))
				{
					listItems.Add(area.name, FILTERTYPE.AREA);
				}
			}
			popupList.items = new List<string>(listItems.Keys);
			popupList.value = popupList.items[0];
            UpdateContents();
		}

        private void UpdateContents()
        {
            FILTERTYPE filter;
            // A filter string that is not a key falls back to ENTRY.
            if (!listItems.TryGetValue(currentFilter, out filter))
            {
                filter = FILTERTYPE.ENTRY;
            }

            contents.Clear();
            var count = 0;
            // Areas are matched by name. Several areas that share a name collapse into one
            // dropdown key, and they all appear together under it.
            foreach (PastHistoryAreaData area in historyData.area_list)
            {
                if (filter == FILTERTYPE.AREA)
                {
                    if (area.name != currentFilter)
                    {
                        continue;
                    }
                }
                else if (filter == FILTERTYPE.ENTRY)
                {
                    // In ENTRY mode, an area where no ranking has my_rank above zero is skipped
                    // entirely.
                    var isContinue = true;
                    foreach(PastRankingListData rank in area.ranking_list)
                    {
                        if (rank.my_rank > 0)
                        {
                            isContinue = false;
                            break;
                        }
                    }
                    if (isContinue)
                    {
                        continue;
                    }
                }

                // In ENTRY mode, each ranking with my_rank of 0 or below is dropped. For example,
                // rankings with my_rank 0, 3 and 0 give one row with trophy 3.
                foreach(PastRankingListData rank in area.ranking_list)
                {
                    if (filter == FILTERTYPE.ENTRY)
                    {
                        if (rank.my_rank <= 0)
                        {
                            continue;
                        }
                    }
                    var info = new TitleItem.ItemInfo();
                    info.aid = area.aid;
                    info.name = area.name;
                    info.total = rank.total_count;
                    info.local = rank.local_count;
                    // trophy holds the player's rank. In AREA mode it can be 0 or below.
                    info.trophy = rank.my_rank;
                    contents.Add(info);
                }
                ++count;
            }

            var content = scrollView.GetComponent<UIScrollContent>();
            content.ResetAll();

            scrollView.restrictWithinPanel = true;

            content.onInitializeItem = OnInitializeItem;
            content.minIndex = 0;
            content.maxIndex = contents.Count - 1;

            // At most 16 row objects are created, each wired to OnPressItem once. Rows beyond that
            // are bound later by index.
            count = System.Math.Min(contents.Count, 16);
            for (int i = 0; i < count; ++i)
            {
                var item = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
                var script = item.GetComponent<TitleItem>();
                script.onClick = OnPressItem;

                OnInitializeItem(item, 0, i);
            }

            content.SortBasedOnScrollMovement();
            scrollView.ResetPosition();
            slider.value = 0.0f;

            // base.Show runs on every filter change, not only on the first load.
            base.Show(tdata, callback);
        }

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			obj.GetComponent<TitleItem>().data = contents[realIdx];
		}

        /// <summary>
        /// Rebuilds only when the dropdown value differs from the current filter, so reselecting
        /// the same item does nothing.
        /// </summary>
        public void OnValueChange()
        {
            if (currentFilter != popupList.value)
			{
				currentFilter = popupList.value;
				UpdateContents();
			}
        }

		private void OnPressItem(TitleItem item)
		{
			// The ranking popup title is formatted from the area name and total count. The ranking
			// popup is opened with a null callback.
			var legendTitle = Localization.Format("TNMT_AREA_ORDINAL_FORMAT", item.data.name, item.data.total);
			rankingPopup.Show(legendTitle, item.data.aid, item.data.total, item.data.local, tdata, null);
		}
	}
}
