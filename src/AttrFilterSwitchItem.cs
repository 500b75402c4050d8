/*
 * Exposes one attribute value and its toggle's state; setting Selected writes the toggle directly.
 */
using UnityEngine;

public class AttrFilterSwitchItem : MonoBehaviour
{
    [SerializeField]
    UIToggle toggle;
    [SerializeField]
    Definition.ATTR attr;

    internal bool Selected { set { toggle.value = value; } get { return toggle.value; } }
    internal Definition.ATTR Attr { get { return attr; } }
}
