/*
 * Shows the daily guild gift popup. With receiveFlag set it displays the gift icon, name and count
 * and plays a spine effect; otherwise it only swaps to the not-received panel. The loaders and
 * home data passed to Show are kept so the gift list button can open GuildHomeGiftList, which
 * reactivates this popup when closed.
 */
using UnityEngine;

public class GuildHomeDailyGiftPopup : MonoBehaviour {

	/* ■変数宣言 ------------------------------------------------------------------------------------ */
	[SerializeField]
	private MultiTypeIcon	giftIcon;
	[SerializeField]
	private UILabel	giftName;		// 景品名
	[SerializeField]
	private GameObject	giftEnable;		// 受取時表示
	[SerializeField]
	private GameObject	giftDisable;		// 未受取時表示
	[SerializeField]
	private GuildHomeGiftList	giftList;		// 景品リスト

	[SerializeField]
	private SpineUtility	spine;

	private	BonusData.Loaders	loaders;
	private GuildData.GuildHomeData	homeData;


	/* ■メソッド テンプレ ------------------------------------------------------------------------------------ */

	/*
	更新処理
	 */
	public void Show(BonusData.Loaders loaders, GuildData.GuildHomeData _data, bool receiveFlag) 
	{
		homeData = _data;
		this.loaders = loaders;

		this.gameObject.SetActive(true);
		if(receiveFlag){
			giftIcon.Init(this.loaders, _data.dailyGift, false);
			// A gift named X with num 3 renders as 『X』×3個獲得！.
			this.giftName.text = string.Format("『{0}』×{1}個獲得！", _data.dailyGift.name, _data.dailyGift.num);
			giftEnable.SetActive(true);
			giftDisable.SetActive(false);

			// The radiation animation is loaded from the quest result asset path through the
			// stored loader.
			this.spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("quest/result/first_bonus", "radiation"), this.loaders.loader), "radiation", null, -1);
		}else{
			giftEnable.SetActive(false);
			giftDisable.SetActive(true);
		}

	}

	/*
	閉じる
	*/
	public void OnClickOKBtn()
	{
		this.gameObject.SetActive(false);
	}

	/*
	景品リスト表示
	 */
	public void OnClickGiftListBtn() {
		this.gameObject.SetActive(false);
		// Passing this lets the list bring the popup back on cancel.
		giftList.Init(this, loaders, homeData);
	}

} // end GuildHomeDailyGiftPopup
