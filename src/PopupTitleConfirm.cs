/*
 * Confirms a change to the title formed from a front and a back title ID. Show looks up that
 * combined title and displays its rank and name. A button named "yes" posts both IDs to the
 * server, and any other button closes the popup.
 */
using UnityEngine;

// 称号変更の確認ダイアログ
public class PopupTitleConfirm : TitlePopup {
	[SerializeField]
	CharacterTitle.TitleInfo nextTitle;
	
	CharacterTitle parent;
	UIPopup.Callback callback;
	
	// 切り替え先のタイトル識別
	int frontTid;
	int backTid;

	GameObject buttonObject;
	
	public void Show(CharacterTitle _parent, UIPopup.Callback _callback, int _front, int _back) {
		parent = _parent;
		callback = _callback;
		
		frontTid = _front;
		backTid = _back;
		
		TitleData title = TitleData.GetTitle(frontTid, backTid);
		nextTitle.rank = title.rank;
		nextTitle.title = title.name;

		base.Show(callback);
	}
	
	public void OnPressButton(GameObject obj) {
		buttonObject = obj;
		// The choice rests on the GameObject's name, so a renamed yes button in the scene would
		// act as a close button.
		if(buttonObject.name == "yes")
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "home/title/select/";
            service.onRecieveResponse += OnReceiveSelect;
			service.request.param.Add("front", frontTid.ToString());
			service.request.param.Add("back", backTid.ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}else{
			Hide(buttonObject);
		}
	}
	
	/// <summary>
	/// After any response the popup closes with the yes button; the response content is not read.
	/// </summary>
	public void OnReceiveSelect(ProtocolService.ProtocolServiceBase service) {
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

		Hide(buttonObject);		
	}

	public override void OnTitleDataUpdate(){
	}
}
