/*
 * Base popup that shows or hides itself together with its background object.
 */
using UnityEngine;

public class FriendPopup : MonoBehaviour {

	public GameObject Bg;

	public int status;

	public virtual void Show(){
		NGUITools.SetActive (gameObject, true);
		NGUITools.SetActive (Bg, true);
	}

	public virtual void Hide(){
		NGUITools.SetActive (gameObject, false);
		NGUITools.SetActive (Bg, false);
	}

	public string ErrorMassage(string srctext){
		var text = srctext;

		// Status 2, 3 and 4 each get their own message, any other nonzero status gets a generic
		// one, and 0 keeps srctext.
		if (status == 2) {
			text = "自分のフレンドがいっぱいです";
		} else if (status == 3) {
			text = "相手のフレンドがいっぱいです";
		} else if (status == 4) {
			text = "申請の期限が切れています";
		} else if (status != 0) {
			text = "エラーが発生しました";
		}

		return text;
	}
}
