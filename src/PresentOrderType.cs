/*
 * Binds a toggle to one sort order set in the inspector. Set turns the toggle on only when the
 * given order matches, and skips the call when no toggle is assigned.
 */
using UnityEngine;

public class PresentOrderType : MonoBehaviour
{
    public enum ORDER
    {
        DESC,
        ACC,
    }

    [SerializeField]
    private ORDER _value;
    public ORDER Value { get { return _value; } private set { _value = value; } }

    [SerializeField]
    private UIToggle toggle;


    public void Set(ORDER order)
    {
        if (toggle)
        {
            toggle.Set(order == Value);
        }
    }
}
