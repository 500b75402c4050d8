/*
 * Unity component that holds a single QuestData.PlayRetry value on its GameObject.
 */
using UnityEngine;

public class QuestRetryParam : MonoBehaviour {
	public QuestData.PlayRetry retry;
}
