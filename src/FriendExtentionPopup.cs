/*
 * Asks the player to confirm a paid friend-slot expansion and sends it. Show fills the text from
 * the parent's price and slot count, and shows the coin balance before and after paying that
 * price.
 */
using UnityEngine;
using ProtocolService;
using System;

public class FriendExtentionPopup : FriendPopup {

	public Friend parent;

	[SerializeField]
	private UILabel descLabel;

	[SerializeField]
	private UILabel beforeStoneNum;

	[SerializeField]
	private UILabel afterStoneNum;

	public override void Show(){
		base.Show ();

		// {0:#,0} adds group separators, so 1500 shows as 1,500; {2} puts a line break before the
		// slot count.
		descLabel.text = string.Format ("[4E3129FF]因果石を[FF0000]{0:#,0}個[-]を消費してフレンド枠を{2}{1:#,0}枠拡張します。よろしいですか?[-]",parent.ExpandPrice,parent.ExpandNum,Environment.NewLine);

		var playerCoin = MonoSingleton<DataManager>.instance.playerData.coin;

		beforeStoneNum.text = playerCoin.ToString("#,0");
		afterStoneNum.text = (playerCoin - parent.ExpandPrice).ToString("#,0");
	}

	public void OnExtention(){
		DefaultService service = new DefaultService ();
		service.url = "friend/maxplus/";

		service.onRecieveResponse += OnReceiveExtention;

		ProtocolManager.Request (service);
	}

	public void OnReceiveExtention(ProtocolServiceBase service){
		var param = service.responseObject.param;
		object obj;
		
		int status = 0;
		if (param.TryGetValue ("status", out obj)) {
			status = int.Parse (obj.ToString ());
		}


		// Status 0 stores the new friendmax on the parent, 1 reports that the cap is reached, and
		// 2 opens the shop popup; other values just close the popup.
		switch (status) {
		case 0:
			if (param.TryGetValue ("friendmax", out obj)) {
				parent.FriendMax = int.Parse (obj.ToString ());
			}
			break;

		case 1:
			Alert.cautionDesc = string.Format ("フレンド枠が上限に達したため、{0}フレンド数拡張を行えません。", Environment.NewLine);
			MonoSingleton<SceneManager>.instance.AddScene (SceneId.Alert, null);
			break;

		case 2:
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show (string.Empty);
			break;
		}

		Hide ();
	}
}
