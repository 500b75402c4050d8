/*
 * Serializable bundle of a special-quest flag and three selected id values.
 */
using UnityEngine;

[System.Serializable]
public class EventQuestBootParam
{
	public bool isSpecialQuest;

	public int qcidSelected;

	public int qaidSelected;

	public int qidSelected;
}
