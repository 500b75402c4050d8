/*
 * Caption-and-message panel whose OK tap runs every delegate in onOkBtn; its owners fill it with
 * Init and add or clear those delegates themselves.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupMessageDialog : MonoBehaviour{
	[SerializeField]
	public UILabel labelCaption;
	[SerializeField]
	public UILabel labelMessage;

	[HideInInspector]
	public List<EventDelegate> onOkBtn = new List<EventDelegate>();

	public void Init(string caption, string msg){
		labelCaption.text = caption;
		labelMessage.text = msg;
	}

	public void OnTap(){
		EventDelegate.Execute(onOkBtn);
	}
}
