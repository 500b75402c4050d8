/*
 * Base for colosseum popups: each button handler forwards to its assignable callback and does
 * nothing when none is set.
 */
using UnityEngine;

/// <summary>
/// コロシアム戦績.
/// </summary>
public class ColosseumPopup : MonoBehaviour
{
    public delegate void OnDetailCallback();

    public OnDetailCallback onClickCancel;
    public OnDetailCallback onClickReturn;

    public void OnClickCancel()
    {
        if (onClickCancel != null)
        {
            onClickCancel();
        }
    }

    public void OnClickReturn()
    {
        if (onClickReturn != null)
        {
            onClickReturn();
        }
    }
}
