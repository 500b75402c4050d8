/*
 * Activates itself and shows the given name on its label.
 */
using UnityEngine;

public class ShareEventEnemyDetailQuestItem : MonoBehaviour
{
	[SerializeField]
	private UILabel label;

	public void Init(string name)
	{
		gameObject.SetActive(true);
		label.text = name;
	}
}
