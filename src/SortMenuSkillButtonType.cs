/*
 * Gives a button a sort menu skill type as its setting.
 */
using UnityEngine;

public class SortMenuSkillButtonType : MonoBehaviour
{
	public SortMenu.SKILL_TYPE type;
}
