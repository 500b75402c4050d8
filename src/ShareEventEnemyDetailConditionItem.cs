/*
 * Displays one condition row of an enemy detail: its text and its progress as count/count_max, for
 * example "3/10".
 */
using UnityEngine;

internal class ShareEventEnemyDetailConditionItem : MonoBehaviour
{
	[SerializeField]
	private UILabel conditionLabel;

	[SerializeField]
	private UILabel countLabel;

	internal void Init(ShareEvent.EnemyCondInfo enemyCondInfo)
	{
		conditionLabel.text = enemyCondInfo.info;
		countLabel.text = string.Format("{0}/{1}", enemyCondInfo.count, enemyCondInfo.count_max);
	}
}
