/*
 * Shows or hides the gacha result effect object, and a press-down on it calls onFinished (if set)
 * so a tap can skip the effect.
 */
using UnityEngine;

///<summary>
///ガチャ排出演出実行
///</summary>
public class GachaAction : MonoBehaviour {

	public delegate void OnFinishedCallback();
	public OnFinishedCallback onFinished;

	public void Show() {
		gameObject.SetActive(true);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	//タップしたらスキップ
	private void OnPress(bool isDown) {
		if (isDown && onFinished != null) {
			onFinished();
		}
	}
}
