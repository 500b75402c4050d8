/*
 * Fills a popup with before and after values for level and three capacity limits plus the exp to
 * the next level, then shows it with its mask; a click reports through onFinished, and hiding is
 * left to Hide.
 */
using UnityEngine;

public class QuestResultRankup : MonoBehaviour {
	public delegate void OnFinishedCallback();
	public OnFinishedCallback	onFinished;

	[SerializeField]
	private UISprite			popupMask;
	public UILabel prevLevel, nextLevel;
	public UILabel prevQptMax, nextQptMax;
	public UILabel prevFriendMax, nextFriendMax;
	public UILabel prevCharMax, nextCharMax;
	public UILabel nextExp;

	public void Show(QuestData.UserResultInfo info) {
		prevLevel.text = info.prev_level.ToString();
		nextLevel.text = info.next_level.ToString();
		prevQptMax.text = info.before_qptmax.ToString();
		nextQptMax.text = info.after_qptmax.ToString();		
		prevFriendMax.text = info.before_friendmax.ToString();
		nextFriendMax.text = info.after_friendmax.ToString();		
		prevCharMax.text = info.before_charamax.ToString();
		nextCharMax.text = info.after_charamax.ToString();
		nextExp.text = info.next_exp.ToString();

		// popupMask is used here and in Hide without a null check, so it must be assigned.
		popupMask.gameObject.SetActive(true);
		gameObject.SetActive(true);
	}

	public void Hide() {
		popupMask.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	void OnClick() {
		if (onFinished!=null) onFinished();
	}
}
