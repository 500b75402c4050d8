/*
 * Fills a fixed set of ticket slots with ticket numbers in order and hides slots past the ticket
 * count. Tickets beyond the slot count are not shown; for example, 3 slots and 5 tickets show the
 * first 3.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreasureDrawListItem : MonoBehaviour
{
	[System.Serializable]
	public class TicketUI
	{
		public GameObject obj = null;
		public UILabel label = null;
	}
	[SerializeField] List<TicketUI> ticketUI = new List<TicketUI>();
	
	public void Init(List<TreasureDrawData.Ticket> tickets)
	{
		for(int i = 0; i < ticketUI.Count; i++)
		{
			TicketUI ui = ticketUI[i];
			if(i < tickets.Count)
			{
				ui.obj.SetActive(true);
				ui.label.text = tickets[i].number;
			}
			else
			{
				ui.obj.SetActive(false);
			}
		}
	}
}
