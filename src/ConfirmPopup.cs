using System;

/// <summary>
/// A yes/no popup: Show opens it; the yes button runs onClickYes and closes the popup when that
/// returns true (a handler may keep it open by returning false); the no button only closes it.
/// </summary>
public class ConfirmPopup : UIPopup
{
	public Func<bool> onClickYes;

	public void OnClickYes()
	{
		if (onClickYes == null || onClickYes())
		{
			Close(true);
		}
	}

	public void OnClickNo()
	{
		Close(false);
	}
}
