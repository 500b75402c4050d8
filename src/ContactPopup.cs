using UnityEngine;

/// <summary>
/// Popup showing one message from the operators (title and text); "yes" marks it read.
/// </summary>
public class ContactPopup : UIPopup
{
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel commentLabel;

	public void Show(string title, string comment, Callback callback)
	{
		titleLabel.text = title;
		commentLabel.text = comment;
		Show(callback);
	}

	public void OnClickYes()
	{
		Close("yes");
	}

	public void OnClickNo()
	{
		Close("no");
	}
}
