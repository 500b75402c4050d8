/*
 * Popup for renaming a party. Show fills the input and stores the party and group ids, and
 * OnChange enables the submit button for 1 to 6 characters, so "abcdef" enables it and "abcdefg"
 * disables it. OnPressOk checks for banned words and length before posting to "party/setname/". A
 * reply with status "ok" closes the popup with the pressed button; any other reply shows the
 * banned-word alert, and pname keeps the submitted name for the caller.
 */
using UnityEngine;

public class PartyNameEdit : UIPopup
{
	[SerializeField] UIInputEx nameInput;
	[SerializeField] Commons.LongTap submitButton;

	[HideInInspector] public string pname;
	[HideInInspector] public int partyId;
	[HideInInspector] public int partyGid;
	
	UIPopup.Callback callback;
	GameObject buttonObject;

	public void Show(UIPopup.Callback _callback, int pid, string _cmt, int pgid=0)
	{
		//切り替わる前のコールバック関数を保存
		callback = _callback;

		//名前の設定
		nameInput.value = _cmt;

		//pidの入力
		partyId = pid;
		partyGid = pgid;
		// Cleared so that a caller reading pname after a cancel sees an empty string rather than
		// the last submitted name.
		pname = string.Empty;

		//表示
		base.Show(callback);
	}
	
	//変更が行われたら
	public void OnChange()
	{
		//名前の数によってボタンの状態を変える
		submitButton.isEnabled = nameInput.value.Length > 0 && !(nameInput.value.Length > 6);
	}

	//決定ボタン
	public void OnPressOk(GameObject obj)
	{
		//どのボタンが押されたか
		buttonObject = obj;
		
		//文字列の取得
		pname = nameInput.value;

		//NGワードチェック
		if(MonoSingleton<DataManager>.instance.FindNGWord(pname))
		{
			Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");		//NGワードが入っていたら
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
			return;
		}

		//文字数が多すぎたら
		if(pname.Length > 8)
		{
			// This check rejects only names over 8 characters, which is looser than the button's
			// 6-character limit, so a 7-character name passes here.
			Alert.cautionDesc = Localization.Get("GLD_NAME_WITHIN");
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
			return;
		}

		// パーティ名登録
		var service = new ProtocolService.DefaultService();
		service.url = "party/setname/";
		service.onRecieveResponse += OnReceivePartySetName;
		service.request.param.Add("pgid", partyGid);
		service.request.param.Add("pid", partyId);
		service.request.param.Add("name", pname);
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	//パーティ名登録受け取り
	public void OnReceivePartySetName(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		//受け取ったデータの取得.
		var param = service.responseObject.param;

		//ステータス取り出し
		string status = string.Empty;
		object statusObj;
		// A missing status leaves the empty string, which is handled like a rejection.
		if (param.TryGetValue("status", out statusObj)) {
			status = statusObj.ToString();
		}
		//NGワードが入っていない場合
		if(status.Equals("ok")) {
			// Hide gets the button recorded in OnPressOk, so the popup closes as if that button
			// had been pressed.
			Hide(buttonObject);
		}else {
			Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");		//NGワードが入っていたら
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
		}
	}
}
