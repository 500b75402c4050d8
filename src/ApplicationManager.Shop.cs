/// <summary>The application manager's shop popup.</summary>
public partial class ApplicationManager
{
	/// <summary>The popup that offers to go to the shop when something costs more than the player has.</summary>
	public GotoShopConfirmPopup gotoShopPopup;
}
