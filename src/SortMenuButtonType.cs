/*
 * Attaches a SortMenu sort key to a GameObject, set in the Inspector.
 */
using UnityEngine;

public class SortMenuButtonType : MonoBehaviour
{
	public SortMenu.TYPE type;
}
