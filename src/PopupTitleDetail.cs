/*
 * Shows one owned title's details: number, rank, name, colour, owned count, type text, condition
 * text and two extra condition strings. The same title is written into two display blocks, title1
 * and title2, each with its own number label. The purchase handlers either hide the loading
 * indicator, or close the popup and ask the parent to reset its title data.
 */
using UnityEngine;

// 称号詳細ダイアログ
public class PopupTitleDetail : TitlePopup {
	// 数確認
	[SerializeField]
	UILabel titleNo1;
	[SerializeField]
	UILabel titleNo2;
	[SerializeField]
	UILabel titleCount;
	[SerializeField]
	UILabel titleType;
	// 条件
	[SerializeField]
	UILabel titleCond;
	[SerializeField]
	UILabel titleAdd1;
	[SerializeField]
	UILabel titleAdd2;

	[SerializeField]
	CharacterTitle.TitleInfo title1;
	[SerializeField]
	CharacterTitle.TitleInfo title2;
	
	// ダイアログデータ
	CharacterTitle parent;
	UIPopup.Callback callback;
	CharacterTitle.UserTitle userTitle;

	long playerMoney;
	
	public void Show(CharacterTitle _parent, UIPopup.Callback _callback, CharacterTitle.UserTitle _userTitle) {
		parent = _parent;
		callback = _callback;
		userTitle = _userTitle;
		
		titleNo1.text = userTitle.title.no.ToString();
		title1.rank = userTitle.title.rank;
		title1.title = userTitle.title.name;
		title1.color = userTitle.title.color;
		titleCount.text = userTitle.count.ToString();
		titleType.text = userTitle.GetTypeString();

		titleCond.text = userTitle.title.text;
		titleAdd1.text = userTitle.GetCnd1String();
		titleAdd2.text = userTitle.GetCnd2String();

		// Takes 0 when player data is absent, instead of reading gran from a null object.
		playerMoney = (MonoSingleton<DataManager>.instance.playerData == null)? 0: MonoSingleton<DataManager>.instance.playerData.gran;

		titleNo2.text = userTitle.title.no.ToString();
		title2.rank = userTitle.title.rank;
		title2.title = userTitle.title.name;
		title2.color = userTitle.title.color;

		base.Show(callback);
	}

	public override void OnTitleDataUpdate(){
	}
	
	public void OnButtonTap() {
		Hide(null);
	}

	public void OnReceivePurchase(ProtocolService.ProtocolServiceBase service) {
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}

	/// <summary>
	/// Hides first, then resets the parent's title data, where parent is whatever the last Show
	/// stored.
	/// </summary>
	public void PurchaseCallback(object obj) {
		Hide(null);
		parent.ResetTitleData();
	}
}
