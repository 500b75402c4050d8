namespace Pd
{
	/// <summary>
	/// The path some tournament popups name the popup base by: Pd.UIPopupManager.UIPopup. It is the game's one
	/// popup base (global UIPopup): its Callback is UIPopup.Callback itself, so overrides written with either
	/// name match.
	/// </summary>
	public static class UIPopupManager
	{
		public abstract class UIPopup : global::UIPopup
		{
		}
	}
}
