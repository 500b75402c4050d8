/*
 * Confirms unlocking one quest by spending an item, then sends the request and shows the outcome.
 * Show fills the text, the before and after counts and the images from the quest data.
 * OnClickExecuteUnlockByItem posts the quest and item ids. OnReceiveUnlockByItem updates the
 * tapped item, refreshes the item count in the select popup and picks a result message by status.
 * Closing the result also hides the confirmation and restores the top popup.
 */
using Commons;
using UnityEngine;

public class EventQuestUnlockByItemConfirmPopup : MonoBehaviour
{
	[SerializeField] PopupEventQuestSelect selectPopup;
	[SerializeField] GameObject mask;
	[SerializeField] GameObject popupTop;
	[SerializeField] UILabel descLabel;
	[SerializeField] UILabel beforeNumLabel;
	[SerializeField] UILabel afterNumLabel;
	[SerializeField] UITexture itemIconBeforeNum;
	[SerializeField] UITexture itemIconAfterNum;
	[SerializeField] LongTap useButton;

	[SerializeField] UITexture itemIllust;
	[SerializeField] UILabel itemNameLabel;

	[SerializeField] GameObject resultPopup;
	[SerializeField] UILabel resultDesc;

	QuestSelectItem unlockTarget;
	QuestData.Quest questData;

	ImageLoader imageLoader;
	AssetBundleLoader loader;

	public void Show(ImageLoader imgLoader, AssetBundleLoader loaders, QuestSelectItem item, QuestData.Quest QuestData)
	{
		imageLoader = imgLoader;
		loader = loaders;
		questData = QuestData;
		unlockTarget = item;
		gameObject.SetActive(true);
		mask.SetActive(true);
		popupTop.SetActive(false);
		int beforeNum = selectPopup.getUserItemNumFromListInParent(questData.necessaryItemMid);
		int sumNum = questData.necessaryItemNum;
		descLabel.text = Localization.Format("EQUEST_UNLOCK_BY_ITEM_CONFIRM_FORMAT",
			questData.necessaryItemName,
			System.Environment.NewLine,
			sumNum.ToString(),
			questData.name);
		beforeNumLabel.text = beforeNum.ToString("#,0");
		// The after count floors at 0. Holding 3 with 5 needed shows 0, holding 8 shows 3, and
		// holding exactly 5 also shows 0.
		if (beforeNum > sumNum)
			afterNumLabel.text = (beforeNum - sumNum).ToString("#,0");
		else
			afterNumLabel.text = "0";

		itemNameLabel.text = questData.necessaryItemName;

		if (!string.IsNullOrEmpty(questData.necessaryItemIconURL))
		{
			imageLoader.LoadTexture(itemIconBeforeNum, questData.necessaryItemIconURL, false);
			imageLoader.LoadTexture(itemIconAfterNum, questData.necessaryItemIconURL, false);
		}

		// Without an illustration URL, the image comes from bundle item_illust/{mid}, asset N.png.
		// Set replaces any earlier onLoad handler, so only this one runs.
		if (!string.IsNullOrEmpty(questData.necessaryItemIllustURL))
		{
			imageLoader.LoadTexture(itemIllust, questData.necessaryItemIllustURL, false);
		}
		else
		{
			loader.Add(string.Format("item_illust/{0}", questData.necessaryItemMid));
			EventDelegate.Set(loader.onLoad, new EventDelegate(() =>
			{
				itemIllust.mainTexture = loader.LoadObject(string.Format("item_illust/{0}", questData.necessaryItemMid), "N.png") as Texture2D;
			}));
			loader.Load(true);
		}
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

	public void OnClickExecuteUnlockByItem()
	{
		//リクエスト
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "quest/eventarea/unlockbyitem/";
		service.onRecieveResponse += OnReceiveUnlockByItem;
		service.request.param.Add("qid", questData.questId);
		service.request.param.Add("necessary_item_mid", questData.necessaryItemMid);
		service.request.param.Add("necessary_item_num", questData.necessaryItemNum);
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveUnlockByItem(ProtocolService.ProtocolServiceBase service)
	{
		var res = service.responseObject.param;
		// The tapped item is updated from the raw response before the status is read.
		unlockTarget.UnlockByItemUpdate(res, selectPopup);

		int status = 0;
		int tmpItemMid = 0;
		// Starts at -1 so that a missing count can be told apart from a real 0.
		int tmpItemNum = -1;
		int tmpQuestOpenLimit = 0;

		object obj;
		if (res.TryGetValue("status", out obj))
		{
			status = int.Parse(obj.ToString());
		}
		if (res.TryGetValue("unlock_item_mid", out obj))
		{
			tmpItemMid = int.Parse(obj.ToString());
		}
		if (res.TryGetValue("unlock_item_num", out obj))
		{
			tmpItemNum = int.Parse(obj.ToString());
		}
		if (res.TryGetValue("quest_openlimit", out obj))
		{
			tmpQuestOpenLimit = int.Parse(obj.ToString());
		}

		// Updates only when both the id and the count came back; a count of 0 is still a valid
		// update.
		if (tmpItemMid != 0 && tmpItemNum >= 0)
		{
			//表示を更新する
			selectPopup.UpdateNecessaryItemNum(tmpItemMid, tmpItemNum);
		}

		// Only the confirmation hides here; the mask stays up behind the result until
		// OnCloseTempUnlockResult calls Hide.
		gameObject.SetActive(false);

		//0なら成功
		//1ならアイテム不足
		//2ならすでに終了済み
		//それ以外は使用不可
		switch (status)
		{
			case 0:

				//期間限定の場合だけ制限を表示
				if (tmpQuestOpenLimit > 0)
				{
					resultDesc.text = Localization.Format("EQUEST_UNLOCK_QUEST_BY_ITEM_WITH_LIMIT", tmpQuestOpenLimit.ToString());
				}
				else
				{
					resultDesc.text = Localization.Get("EQUEST_UNLOCK_QUEST_BY_ITEM");
				}

				break;
			case 1:
				resultDesc.text = Localization.Get("EQUEST_UNLOCK_BY_ITEM_NOT_ENOUGH");
				break;
			case 2:
				resultDesc.text = Localization.Get("EQUEST_FINISH_ALREADY");
				break;
			default:
				resultDesc.text = Localization.Get("EQUEST_UNLOCK_BY_ITEM_CANT_USE");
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
