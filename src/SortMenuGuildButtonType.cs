/*
 * Attaches a SortMenu guild sort key to a GameObject, set in the Inspector.
 */
using UnityEngine;

public class SortMenuGuildButtonType : MonoBehaviour
{
	public SortMenu.GUILD_TYPE type;
}
