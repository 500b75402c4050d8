/*
 * Passes non-empty input text to a callback and then clears the field, and shows either the send
 * button or a lock depending on whether any text is present.
 */
using UnityEngine;

public class MessageInputFieldBehaviour : MonoBehaviour {

	public delegate void onClick(string text);
	public onClick onClickSendBtn;
	[SerializeField] UIInput input;
	[SerializeField] GameObject sendBtn;
	[SerializeField] GameObject sendLock;

	public void OnClickSendBtn(){
		if(!string.IsNullOrEmpty(input.value)){
			if(onClickSendBtn != null) {
				onClickSendBtn(input.value);
			}
			// The field is cleared even when no callback is set.
			input.value = string.Empty;
		}
	}
	
	// 入力テキスト変更時の呼び出し
	public void OnChangeInputValue(){
		sendBtn.SetActive(!string.IsNullOrEmpty(input.value));
		sendLock.SetActive(string.IsNullOrEmpty(input.value));

		sendBtn.transform.localScale = Vector3.one;
	 }
}
