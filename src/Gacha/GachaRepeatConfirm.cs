/*
 * Fills and shows a panel confirming a repeat gacha draw from a gacha table entry: held count,
 * single price, ten times that price, and unit labels picked by whether payment is a ticket. Show
 * keeps the table so callers can read it back through Data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gacha
{
	internal class GachaRepeatConfirm : MonoBehaviour
	{
		[SerializeField] private UILabel descLabel;
		[SerializeField] private UILabel ticketLabel;
		[SerializeField] private UILabel ticket_x1_Label;
		[SerializeField] private UILabel ticket_x10_Label;
		[SerializeField] private List<UILabel> unitLabels = new List<UILabel>();

		private GachaData.GachaTable _data;
		internal GachaData.GachaTable Data { get { return _data; } }
		
		internal void Show(GachaData.GachaTable data)
		{
			_data = data;

			gameObject.SetActive(true);
			descLabel.text = Localization.Format("GACHA_REPEAT_CONFIRM_FORMAT",
				data.payName, Environment.NewLine);
			// The "#,0" format groups thousands, so 12345 shows as 12,345.
			ticketLabel.text = data.have_num.ToString("#,0");
			ticket_x1_Label.text = data.priceNow.ToString();
			ticket_x10_Label.text = (data.priceNow * 10).ToString();
			this.unitLabels.ForEach(unit =>
			{
				unit.text = Localization.Get(data.isTicket ? "CMN_CARD_UNIT" : "CMN_ITEM_UNIT");
			});
		}

		internal void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
