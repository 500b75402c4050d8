/*
 * Edits the profile comment. Show preloads the current comment, and OnPressOk checks it against
 * the NG word list and a 40-character limit before posting it. OnReceiveProfileComment closes the
 * popup on an "ok" status and otherwise shows an alert. The pressed button is kept between the
 * request and the response so that Hide receives it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupProfileCommentEdit : UIPopup {
	[SerializeField]
	UIInputEx commentInput;
	
	CharacterProfile parent;
	UIPopup.Callback callback;
	[HideInInspector]
	public string comment;
	
	GameObject buttonObject;

	public void Show(CharacterProfile _parent, UIPopup.Callback _callback, string _cmt) {
		parent = _parent;
		callback = _callback;
		commentInput.value = _cmt;
		comment = string.Empty;

		base.Show(callback);
	}

	// OKボタンが押された場合の処理
	public void OnPressOk(GameObject obj) {
		buttonObject = obj;
		comment = commentInput.value;

		// The checks run in order, NG words first and then length; either one shows an alert scene
		// and sends nothing. Example: a 41-character comment with no NG word gets the length
		// alert. Length counts UTF-16 chars.
		if (MonoSingleton<DataManager>.instance.FindNGWord(comment) == true) {
			Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
			return ;
		}

		// コメントが40文字を超えるならアラート
		if( commentInput.value.Length > 40){
			Alert.cautionDesc = Localization.Get("CHR_PROFILE_COMMENT_WITHIN");
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
			return;
		}

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "home/profile/comment/";
		service.onRecieveResponse += OnReceiveProfileComment;
		service.request.param.Add("comment", comment);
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
		// Any other status, including a missing one, shows the NG-word alert and leaves the popup
		// open.
		if(stStatus.Equals("ok") == true){
			Hide(buttonObject);
		}else{
			Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
		}
	}
}
