/*
 * Binds a toggle to one filter value set in the inspector. Set turns the toggle on only when the
 * given filter equals that value, and does nothing when no toggle is assigned.
 */
using UnityEngine;

public class PresentFilterType : MonoBehaviour
{
    public enum FILTER
    {
        ALL, 
        CHARACTER,
        BOOK,
        ACCESSORY,
        ITEM,
        BATTLETICKET,
        OTHER,
        NONE = 10000,
    }

    [SerializeField]
    private FILTER _value;
    public FILTER Value { get { return _value; } private set { _value = value; } }

    [SerializeField]
    private UIToggle toggle;


    public void Set(FILTER filter)
    {
        if (toggle)
        {
            toggle.Set(filter == Value);
        }
    }
}
