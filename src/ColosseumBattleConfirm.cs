using UnityEngine;

/// <summary>
/// Asks before a colosseum battle: how many tickets (or energy) it uses. With multi on, the
/// player picks how many battles to run in a row (up to what tickets and energy allow). Closes
/// with "yes" or "no".
/// </summary>
public class ColosseumBattleConfirm : UIPopup
{
	[SerializeField] private UILabel messageLabel;
	[SerializeField] private UILabel ticketLabel;
	[SerializeField] private UILabel energyLabel;
	[SerializeField] private UILabel countLabel;
	[SerializeField] private GameObject multiRoot;
	[SerializeField] private GameObject energyRoot;
	[SerializeField] private GameObject shortageLabel;

	private int ticket;
	private int energy;
	private int maxTotal;

	/// <summary>How many battles the player chose (1 unless multi).</summary>
	public int useTotal { get; private set; }

	public void Show(bool multi, int useTotal, int ticket, string message, Callback callback)
	{
		Open(multi, useTotal, 0, ticket, message, false, callback);
	}

	public void Show(bool multi, int useTotal, int energy, int ticket, string message, Callback callback)
	{
		Open(multi, useTotal, energy, ticket, message, true, callback);
	}

	private void Open(bool multi, int total, int energy, int ticket, string message, bool useEnergy, Callback callback)
	{
		this.ticket = ticket;
		this.energy = useEnergy ? energy : 0;
		maxTotal = multi ? Mathf.Max(1, this.ticket + this.energy) : 1;
		useTotal = Mathf.Clamp(total, 1, maxTotal);
		messageLabel.text = string.IsNullOrEmpty(message) ? Localization.Get("CLSM_BATTLE_CONFIRM") : message;
		ticketLabel.text = ticket.ToString();
		energyRoot.SetActive(useEnergy);
		energyLabel.text = energy.ToString();
		multiRoot.SetActive(multi);
		Redraw();
		base.Show(callback);
	}

	private void Redraw()
	{
		countLabel.text = useTotal.ToString();
		shortageLabel.SetActive(!HasEnough());
	}

	/// <summary>One battle uses a ticket, or energy when tickets are gone.</summary>
	private bool HasEnough()
	{
		return ticket + energy >= useTotal;
	}

	public void OnClickPlus()
	{
		useTotal = Mathf.Min(useTotal + 1, maxTotal);
		Redraw();
	}

	public void OnClickMinus()
	{
		useTotal = Mathf.Max(useTotal - 1, 1);
		Redraw();
	}

	public void OnClickYes()
	{
		if (!HasEnough()) return;
		Close("yes");
	}

	public void OnClickNo()
	{
		Close("no");
	}
}
