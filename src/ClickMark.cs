/*
 * Shows a click marker by activating it and restarting every UITweener on it from the start;
 * hiding just deactivates it.
 */
using UnityEngine;

public class ClickMark : MonoBehaviour
{
    public virtual void Show(bool btn = false)
    {
        gameObject.SetActive(true);
        var uitweeners = GetComponents<UITweener>();
        foreach (var t in uitweeners)
        {
            t.ResetToBeginning();
            t.PlayForward();
        }
    }

    public virtual void OnHide()
    {
        gameObject.SetActive(false);
    }
}
