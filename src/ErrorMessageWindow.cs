/*
 * Shows a popup window whose label displays a string message.
 */
using UnityEngine;

public class ErrorMessageWindow : PopupWindow
{
	public UILabel text;
	
	public override void Show(object msg)
	{
		this.text.text = msg as string;
		
		base.Show(null);
	}
}
