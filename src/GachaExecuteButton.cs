/*
 * Sets up one gacha purchase button from a GachaTable. It loads the pay item image into each coin
 * texture, picks the sprite and price position for multi draws, shows the current price with an
 * optional second price and a corner label, and enables the button while the draw limit allows. A
 * press hands the stored table to onExecute.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaExecuteButton : MonoBehaviour {

	public delegate void OnClickGachaExecute(GachaData.GachaTable data);
	public OnClickGachaExecute onExecute;

	[SerializeField]
	private Commons.LongTap button = null;
	[SerializeField]
	private UISprite buttonSprite = null;
	[SerializeField]
	private List<UITexture> coinTexture = null;
	[SerializeField]
	private UILabel defaultPrice = null;
	[SerializeField]
	private UILabel specialPrice = null;
	[SerializeField]
	private UIGrid priceGrid = null;
	[SerializeField]
	private UILabel countLabel = null;

	private GachaData.GachaTable data;

	public void Init(GachaData.GachaTable data, ImageLoader imageLoader) {
		// A null table hides the button and keeps any earlier data.
		if (data == null) {
			gameObject.SetActive(false);
			return;
		}
		this.data = data;
		foreach (var coin in coinTexture) {
			imageLoader.LoadTexture(coin, data.payItemUrl);
		}

		//ボタンの位置調整
		switch (data.gachaType) {
			//10連
			case (GachaData.GACHATYPE.MULTI):
				//コインは画像が違う
				if (data.payType == GachaData.PAYTYPE.COIN) {
					buttonSprite.spriteName = "gacga_btn_l";
				}
				else {
					//ボタンは画像が特殊なので個別設定
					buttonSprite.spriteName = "gacha_btn_10ren";
					buttonSprite.MakePixelPerfect();

					//値段表示の位置も調整
					var pos = priceGrid.transform.localPosition;
					priceGrid.transform.localPosition = new Vector3(pos.x, -66, pos.z);
				}
				break;
			//1連
			default:
				break;
		}

		//値段表示
		var suffix = data.isTicket ? "枚" : "個";
		// diff_price is shown only when it is non-zero and differs from the current price. With
		// 3000 and 2500, both "3000個" and "2500個" appear.
		if (data.diff_price != 0 && data.diff_price != data.priceNow) {
			//割引上乗せがあると表示する
			defaultPrice.gameObject.SetActive(true);
			defaultPrice.text = string.Format("{0}{1}", data.diff_price, suffix);
		}
		else {
			defaultPrice.gameObject.SetActive(false);
		}
		specialPrice.text = string.Format("{0}{1}", data.priceNow, suffix);
		priceGrid.Reposition();

		//10連ボタンの右上の数字
		if (!string.IsNullOrEmpty(data.popup_text)) {
			countLabel.gameObject.SetActive(true);
			countLabel.text = data.popup_text;
		}
		else {
			countLabel.gameObject.SetActive(false);
		}

		//回数を超えた表示
		button.isEnabled = data.limitNum == 0 || data.count <= data.limitNum;
	}

	public void OnPressGacha() {
		if (onExecute != null) {
			onExecute(data);
		}
	}
	
	public void OnEnable() {
	}
}
