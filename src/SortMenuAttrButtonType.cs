/*
 * Attaches a SortMenu attribute value to a GameObject, set in the Inspector.
 */
using UnityEngine;

public class SortMenuAttrButtonType : MonoBehaviour
{
	public SortMenu.ATTR attr;
}
