/*
 * Popup that shows a message text; the inherited parameterless Show is made a compile error, so
 * callers must pass the message that sets the label.
 */
using UnityEngine;

namespace FreeBattle
{
    public class ErrorPopup : UIPopup
    {
        [SerializeField]
        private UILabel msgLabel;


        [System.Obsolete("cannot use this function.", true)]
        public override void Show(Callback callback)
        {
        }
        
        public virtual void Show(string msg, Callback callback = null)
        {
            msgLabel.text = msg;
            base.Show(callback);
        }
    }
}
