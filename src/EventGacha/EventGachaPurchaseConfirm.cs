/*
 * Confirmation popup for a draw. It shows the localized message with the item name and cost, the
 * owned count before and after, and the same icon on both sides, then opens through the base popup
 * with the callback.
 */
using Commons;
using UnityEngine;

namespace EventGacha {
public class EventGachaPurchaseConfirm : UIPopup
{
    [SerializeField] UILabel msgLabel = null;
    [SerializeField] UILabel prevLabel = null;
    [SerializeField] UILabel nextLabel = null;
    [SerializeField] UITexture prevTex = null;
    [SerializeField] UITexture nextTex = null;

    public void Show(Callback callback, string name, int count, int prev, int next, Texture2D tex) {
        msgLabel.text = Localization.Format("EVGACHA_PURCHASE1", name, count.ToString());
        prevLabel.text = string.Format("{0}", prev);
        nextLabel.text = string.Format("{0}", next);
        prevTex.mainTexture = tex;
        nextTex.mainTexture = tex;
        base.Show(callback);
    }
}
}
