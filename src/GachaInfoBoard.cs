///<summary>
///ガチャお知らせボード
///</summary>
using UnityEngine;

public class GachaInfoBoard : MonoBehaviour {
	
	[SerializeField]
	private UITexture texture = null;
	[SerializeField]
	private UITexture coinTexture = null;
	[SerializeField]
	private UILabel topLabel = null;
	[SerializeField]
	private UILabel bonusRank = null;
	[SerializeField]
	private UILabel nextLabel = null;
	[SerializeField]
	private UILabel nextNum = null;
	[SerializeField]
	private UILabel middleLabel = null;
	[SerializeField]
	private UILabel prevCoin = null;
	[SerializeField]
	private UILabel aftrCoin = null;
	[SerializeField]
	private UILabel bottomLabel = null;

	/// <summary>
	/// Activates the board, loads the board image and pay item image, and fills the labels from
	/// data.
	/// </summary>
	public void Show(GachaData.BonusGacha data, ImageLoader imageLoader, string payItemUrl) {
		gameObject.SetActive(true);

		imageLoader.LoadTexture(texture, data.imgUrl);
		imageLoader.LoadTexture(coinTexture, payItemUrl);

		topLabel.text = data.topTxt;
		// A next value of 0 shows the rank as "MAX" and hides the next-rank labels; otherwise the
		// rank number and nextText are shown.
		if (data.next == 0) {
			bonusRank.text = "MAX";
			nextLabel.gameObject.SetActive(false);
			nextNum.gameObject.SetActive(false);
		}
		else {
			bonusRank.text = data.rank.ToString();
			nextLabel.gameObject.SetActive(true);
			nextNum.gameObject.SetActive(true);
			nextNum.text = data.nextText;
		}
		middleLabel.text = data.midTxt;
		// Both counts get the 個 suffix; prev 10 gives "10個".
		prevCoin.text = data.prev.ToString() + "個";
		aftrCoin.text = data.aftr.ToString() + "個";
		bottomLabel.text = data.btmTxt;
	}

	/// <summary>
	/// Only deactivates the board; Show turns it on again.
	/// </summary>
	public void OnClose() {
		gameObject.SetActive(false);
	}
}
