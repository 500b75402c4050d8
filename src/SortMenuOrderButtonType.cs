/*
 * Gives a button a sort menu order type as its setting.
 */
using UnityEngine;

public class SortMenuOrderButtonType : MonoBehaviour
{
	public SortMenu.ORDER_TYPE type;
}
