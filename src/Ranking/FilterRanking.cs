/*
 * Popup that lets the user pick a year and month from a term list and closes with the chosen
 * DayInfoData. Show builds the label list and a label-to-term map, and OnPressOk looks up the
 * selected label in that map.
 */
namespace Ranking
{
	using System;
	using UnityEngine;
	using System.Collections.Generic;


	public class FilterRanking : RankingPopup
	{
		[SerializeField] UIScrollablePopupList popupList;
		private Dictionary<string, DayInfoData> infodata = new Dictionary<string, DayInfoData>();

		[Obsolete("cannot use this function.", true)]
		public override void Show(UIPopup.Callback callback)
		{
		}

		public virtual void Show(List<DayInfoData> term_list, UIPopup.Callback callback)
		{
			infodata.Clear();
			var list = new List<string>() {};
			foreach (var term in term_list)
			{
				var label = Localization.Format("CMN_YEAR_MONTH_FORMAT", term.year, term.month);
				// When two terms give the same label, only the first is kept.
				if (list.IndexOf(label) < 0)
				{
					list.Add(label);
					infodata[label] = term;
				}
			}

			popupList.items = list;
			// An empty term list leaves an empty selection, which OnPressOk turns into null.
			popupList.value = list.Count > 0 ? list[0] : string.Empty;

			base.Show(callback);
		}

		public void OnPressOk()
		{
			DayInfoData info = null;

			// If the selected label is not in the map, the lookup throws and the popup closes with
			// null.
			try
			{
				info = infodata[popupList.value];
			}
			catch (Exception)
			{
				info = null;
			}

			Close(info);
		}
	}
}
