/*
 * Shows a ticket count, and turns on the label gradient when the count is 99999 or more.
 */
using UnityEngine;

public class ColosseumTicketInfo : MonoBehaviour 
{
	public UILabel _ticket_count;

	public void Init(int count)
	{
		_ticket_count.text = count.ToString();
		_ticket_count.applyGradient = count >= 99999;
	}
}
