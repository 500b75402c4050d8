/*
 * Shows a caption and a message set through Init, and on a yes or no tap runs every EventDelegate
 * that callers have added to onYesBtn or onNoBtn.
 */
using System.Collections.Generic;
using UnityEngine;
public class GuildConfirmDialog : MonoBehaviour
{
	[SerializeField]
	public UILabel labelCaption;

	[SerializeField]
	public UILabel labelMessage;

	[HideInInspector]
	public List<EventDelegate> onYesBtn = new List<EventDelegate>();

	[HideInInspector]
	public List<EventDelegate> onNoBtn = new List<EventDelegate>();

	public void Init(string caption, string msg)
	{
		labelCaption.text = caption;
		labelMessage.text = msg;
	}

	public void OnTapYes()
	{
		EventDelegate.Execute(onYesBtn);
	}

	public void OnTapNo()
	{
		EventDelegate.Execute(onNoBtn);
	}
}
