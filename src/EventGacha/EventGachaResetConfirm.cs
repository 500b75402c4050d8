/*
 * Reset confirmation popup. It shows two server-supplied messages and activates exactly one of two
 * layouts according to isResetable, then opens through the base popup.
 */
using Commons;
using UnityEngine;

namespace EventGacha {
public class EventGachaResetConfirm : UIPopup
{
    [SerializeField] UILabel msgLabel1 = null;
    [SerializeField] UILabel msgLabel2 = null;
    [SerializeField] GameObject enableResetPattern = null;
    [SerializeField] GameObject disableResetPattern = null;

    public void Show(Callback callback, string msg1, string msg2, bool isResetable) {
        msgLabel1.text = msg1;
        msgLabel2.text = msg2;
        enableResetPattern.SetActive(isResetable);
        disableResetPattern.SetActive(!isResetable);
        base.Show(callback);
    }
}
}
