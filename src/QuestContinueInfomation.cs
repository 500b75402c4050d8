/*
 * Shows a localized notice built from a_pid when the server orders an automatic retry; when the
 * animation ends, it asks the parent for a no-cost retry.
 */
using UnityEngine;

public class QuestContinueInfomation : MonoBehaviour
{
	[SerializeField]
	private UILabel secondInfo;

	private QuestContinue parent;

	public void Init(QuestContinue _parent, string b_pid, string a_pid)
	{
		this.parent = _parent;
		this.gameObject.SetActive(true);

		this.secondInfo.text = Localization.Format("QST_CHANGE_ARMY_FORMAT", a_pid);
		this.secondInfo.gameObject.SetActive(true);
	}

	public void OnFinishedInfoAnimation()
	{
		this.secondInfo.gameObject.SetActive(false);
		if (parent != null)
		{
			parent.RequestContinue("2");
		}
		this.gameObject.SetActive(false);
	}
}
