/*
 * Confirms temporarily unlocking an event area for one unlock item, then sends the area's chapter
 * and area ids and shows the outcome. The remaining count in the reply is written into the shared
 * quest data and the top popup's label is refreshed. A reply with no status counts as success.
 */
using Commons;
using UnityEngine;

public class EventQuestUnlockConfirmPopup : MonoBehaviour
{
	[SerializeField] EventQuestTopPopup topPopup;
	[SerializeField] GameObject mask;
	[SerializeField] GameObject popupTop;
	[SerializeField] UILabel descLabel;
	[SerializeField] UILabel beforeNumLabel;
	[SerializeField] UILabel afterNumLabel;
	[SerializeField] LongTap useButton;

	[SerializeField] GameObject resultPopup;
	[SerializeField] UILabel resultDesc;

	EventQuestItem unlockTarget;
	QuestData.EventQuestData evQuestData;

	public void Show(EventQuestItem item, QuestData.EventQuestData evQuestData)
	{
		this.evQuestData = evQuestData;
		unlockTarget = item;
		gameObject.SetActive(true);
		mask.SetActive(true);
		popupTop.SetActive(false);
		int beforeNum = evQuestData.unlock_item_num;
		// Each temporary unlock costs exactly one item. With 4 held the after count reads 3; with
		// 1 or 0 it reads 0.
		int sumNum = 1;
		descLabel.text = Localization.Format("EQUEST_UNLOCK_CONFIRM_FORMAT",
			System.Environment.NewLine,
			sumNum.ToString(),
			item.area.name,
			evQuestData.unlock_minutes.ToString());
		beforeNumLabel.text = evQuestData.unlock_item_num.ToString("#,0");
		if (beforeNum > sumNum)
			afterNumLabel.text = (evQuestData.unlock_item_num - sumNum).ToString("#,0");
		else
			afterNumLabel.text = "0";
	}
	public void Hide()
	{
		gameObject.SetActive(false);
		mask.SetActive(false);
		popupTop.SetActive(true);
	}

	public void OnClickCancel()
	{
		Hide();
	}

	public void OnClickExecuteUnlock()
	{
		//リクエスト
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "quest/eventarea/unlocktemp/";
		service.onRecieveResponse += OnReceiveTemporaryUnlock;
		service.request.param.Add("qcid", unlockTarget.area.chapterId);
		service.request.param.Add("qaid", unlockTarget.area.id);
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveTemporaryUnlock(ProtocolService.ProtocolServiceBase service)
	{
		var res = service.responseObject.param;
		// The tapped area item is updated from the raw response before anything else is read.
		unlockTarget.UnlockUpdate(res);

		int status = 0;
		object obj;
		if (res.TryGetValue("status", out obj))
		{
			status = int.Parse(obj.ToString());
		}
		// Without unlock_item_num in the reply, the stored count and its label stay unchanged.
		if (res.TryGetValue("unlock_item_num", out obj))
		{
			evQuestData.unlock_item_num = int.Parse(obj.ToString());
			topPopup.UpdateUnlockItemNum();
		}

		// The mask remains while the result shows; OnCloseTempUnlockResult hides it along with the
		// confirmation.
		gameObject.SetActive(false);
		//0なら成功
		//1ならすでに期間限定化済み
		//2ならアイテム不足
		//3ならすでに終了済み
		switch (status) {
			case 0:
				resultDesc.text = Localization.Get("EQUEST_CAN_CHALLENGE");
				break;
			case 1:
				resultDesc.text = Localization.Get("EQUEST_CAN_CHALLENGE_ALREADY");
				break;
			case 2:
				resultDesc.text = Localization.Get("EQUEST_UNLOCK_NOT_ENOUGH_ITEM");
				break;
			case 3:
				resultDesc.text = Localization.Get("EQUEST_FINISH_ALREADY");
				break;
			default:
				resultDesc.text = Localization.Get("EQUEST_CANT_USE_ITEM");
				break;
		}
		resultPopup.SetActive(true);
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}

	public void OnCloseTempUnlockResult()
	{
		resultPopup.SetActive(false);
		Hide();
	}
}
