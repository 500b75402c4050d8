/*
 * Simple dialog: Init sets the caption and message, and a tap runs every handler the caller put
 * into onOkBtn.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildMessageDialog : MonoBehaviour
{
    [SerializeField]
    public UILabel labelCaption;

    [SerializeField]
    public UILabel labelMessage;

    [HideInInspector]
    public List<EventDelegate> onOkBtn = new List<EventDelegate>();

    public void Init(string caption, string msg)
    {
        labelCaption.text = caption;
        labelMessage.text = msg;
    }

    public void OnTap()
    {
        EventDelegate.Execute(onOkBtn);
    }
}
