/*
 * A purchase confirmation popup built on ShopConfirmPopup: IconInitPopup fills the title, message,
 * coin counts and item icon, then shows the popup, and a Yes press is handed to onClickYes.
 */
using UnityEngine;

/// <summary>
/// キャラ閲覧時の購入確認ポップアップ
/// </summary>
public class CharacterDetailBrankBookBuyConfirmPopup : ShopConfirmPopup {

	/// <summary>
	/// YesボタンのIDを呼び出し先に
	/// </summary>
	public OnClickCallback onClickYes;

	[SerializeField]
	private GameObject unitSprite;
	[SerializeField]
	private GameObject unitTexture;

	private string defaultColor;

	/// <summary>
	/// アセットを登録
	/// </summary>
	/// <param name="loader">Loader.</param>
	public void AddAssets(AssetBundleLoader loader) {
	}

	/// <summary>
	/// ラベル、所持数などの初期化
	/// </summary>
	public void IconInitPopup(BonusData.Loaders loaders, BonusData.Item data, int price, int num = 1) {
		// The item name comes from master data looked up by the item's mid, and the unit is always
		// coins.
		MasterData.Item itemMasterData = MonoSingleton<DataManager>.instance.getItemData (data.mid);
		string unit = Localization.Get("CMN_COIN");

		confirmTitle.text = Localization.Get("CHR_DETAIL_BUY_TITLE");
		// A num of 1 or less picks the single-item format and larger counts pick the multi-item
		// one. Both receive name, newline, unit, price and count.
		confirmMessage.text = Localization.Format(num <= 1 ? "CHR_DETAIL_BUY_CONFIRM_FORMAT" : "CHR_DETAIL_BUY_CONFIRM_FORMAT_ANY", itemMasterData.name, System.Environment.NewLine, unit, price, num);
		afterLabel.text = Localization.Get ("CHR_DETAIL_BUY_COUNT");

		//なぜか直らないので応急処置
		Vector2 pos = unitSprite.transform.localPosition;
		pos.y = -50.0f;
		unitSprite.transform.localPosition = pos;
		unitTexture.transform.localPosition = pos;

		messageAdjust.Reposition ();

		// 所持数
		beforeOwn.num = MonoSingleton<DataManager>.instance.playerData.coin;
		// 所持数
		afterOwn.num = MonoSingleton<DataManager>.instance.playerData.coin - price;

		// 表示するラベルを決める
		SetContentsLabel ();

		// アイコン作成
		icon.Init(loaders, data, false);

		// The coin counts above show current coins and coins minus price, so 500 coins and a price
		// of 120 give 380. The popup is shown only after all of this is set.
		gameObject.SetActive(true);
	}

	/// <summary>
	/// 購入ボタン
	/// </summary>
	public override void OnClickYes() {
		// Replaces the base Yes behaviour with the callback alone, so nothing happens when none is
		// set.
		if(onClickYes != null) {
			onClickYes();
		}
	}
}
