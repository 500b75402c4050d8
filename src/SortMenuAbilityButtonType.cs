/*
 * Attaches a SortMenu ability type to a GameObject, set in the Inspector.
 */
using UnityEngine;

public class SortMenuAbilityButtonType : MonoBehaviour
{
	public SortMenu.ABILITY_TYPE type;
}
