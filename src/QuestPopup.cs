using UnityEngine;

/// <summary>
/// One page of the quest area's sliding popups (area list, quest select, support select, confirm):
/// linked to the previous and next page; Ready builds the page, then calls onFinishedInit with the
/// page it replaces, itself and the direction, so the scene slides them.
/// </summary>
public class QuestPopup : MonoBehaviour
{
	public delegate void OnFinishedInit(QuestPopup hide, QuestPopup show, bool next);

	public QuestPopup prev;
	public QuestPopup next;
	[System.NonSerialized] public bool nextFlag;
	[System.NonSerialized] public OnFinishedInit onFinishedInit;

	public virtual void Ready()
	{
		if (onFinishedInit != null)
			onFinishedInit(nextFlag ? prev : next, this, nextFlag);
	}
}
