/*
 * A caption-and-message dialog whose OK tap runs every delegate in `onOkBtn`. Callers add their
 * handlers to that list before showing the dialog.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Guild
{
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
      this.labelCaption.text = caption;
      this.labelMessage.text = msg;
    }

    public void OnTap()
    {
      EventDelegate.Execute(this.onOkBtn);
    }
  }
}
