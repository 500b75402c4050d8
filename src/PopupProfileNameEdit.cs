/*
 * Edits the profile user name and is built like the comment editor. Show preloads the current
 * name, and OnChange enables the submit button only for 1 to 8 characters. OnPressOk checks NG
 * words and the 8-character limit again before posting the name. The response handler closes the
 * popup on an "ok" status and otherwise shows the NG-word alert.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupProfileNameEdit : UIPopup {
	[SerializeField]
	UIInputEx nameInput;
	
	[SerializeField]
	Commons.LongTap submitButton;

	CharacterProfile parent;
	UIPopup.Callback callback;
	[HideInInspector]
	public string uname;
	
	GameObject buttonObject;

	public void Show(CharacterProfile _parent, UIPopup.Callback _callback, string _cmt) {
		parent = _parent;
		callback = _callback;
		nameInput.value = _cmt;
		uname = string.Empty;

		base.Show(callback);
	}

	// 入力文字の判定
	public void OnChange(){
		// Example: empty input or 9 characters disables the button, while 1 to 8 characters
		// enables it. The input is not trimmed, so spaces count.
		submitButton.isEnabled = nameInput.value.Length > 0 && nameInput.value.Length <= 8;
	}
	
	// OKボタンが押された場合の処理
	public void OnPressOk(GameObject obj) {
		buttonObject = obj;
		uname = nameInput.value;

		// OnPressOk itself rejects only NG words and names over 8 characters; an empty name passes
		// both checks here.
		if (MonoSingleton<DataManager>.instance.FindNGWord(uname) == true) {
			Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
			return ;
		}

		// 名前が8文字を超えるならアラート
		if( uname.Length > 8){
			Alert.cautionDesc = Localization.Get("CHR_PROFILE_USERNAME_WITHIN");
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
			return;
		}

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "home/profile/name/";
		service.onRecieveResponse += OnReceiveProfileComment;
		service.request.param.Add("name", uname);
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}
	
	public void OnReceiveProfileComment(ProtocolService.ProtocolServiceBase service) {
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

		IDictionary<string, object> param = service.responseObject.param;

		System.Object obj;
		string stStatus = string.Empty;
		if(param.TryGetValue("status", out obj)){
			stStatus = obj.ToString();
		}
		// Any status other than "ok", including a missing one, keeps the popup open and shows the
		// NG-word alert.
		if(stStatus.Equals("ok") == true){
			Hide(buttonObject);
		}else{
			Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
		}
	}
}
