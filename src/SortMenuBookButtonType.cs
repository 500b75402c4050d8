/*
 * Attaches a SortMenu BOO_KTYPE value to a GameObject, set in the Inspector.
 */
using UnityEngine;

public class SortMenuBookButtonType : MonoBehaviour
{
	public SortMenu.BOO_KTYPE type;
}
