/*
 * Lists the event areas in a scroll view and forwards taps to the scene controller. An area tap
 * stores that area as current and moves to the next popup, an unlock tap opens the unlock
 * confirmation, and pressing a locked area shows its lock reasons until release. Init must run
 * before Ready, which reads the quest data.
 */
using UnityEngine;

public class EventQuestTopPopup : QuestPopup
{
	public EventQuestArea parent;

	[SerializeField] UIScrollView scrollView;
	[SerializeField] GameObject prefab;
	[SerializeField] UIScrollBar slider;
	[SerializeField] UILabel unlockItemNum;
	[SerializeField] UILabel unlockDesc;

	AssetBundleLoader loader;
	QuestData.EventQuestData evQuestData;

	public void Init(AssetBundleLoader loader, QuestData.EventQuestData evQuestData)
	{
		this.loader = loader;
		this.evQuestData = evQuestData;
		unlockDesc.text = Localization.Format("EQUEST_UNLOCK_NOTE_FORMAT", new string[]{
			System.Environment.NewLine,
			evQuestData.unlock_minutes.ToString()
		});

	}
	public override void Ready()
	{
		unlockItemNum.text = evQuestData.unlock_item_num.ToString("#,0");
		// Refills the list, then reports completion. When arriving forward, prev is the popup to
		// hide; otherwise it is next.
		Commons.ScrollViewUtility.SetScrollView(scrollView, prefab, evQuestData.areas, OnInitializeItem, 6);
		if (onFinishedInit != null)
			onFinishedInit(nextFlag ? prev : next, this, nextFlag);
	}

	/// <summary>
	/// Returns false when data is missing or no area matches both ids. On a match, the area becomes
	/// current and the next popup opens.
	/// </summary>
	public bool SetSelected(int qcid, int qaid)
	{
		bool success = false;
		if (evQuestData == null || evQuestData.areas == null)
			return success;

		foreach (var area in evQuestData.areas)
		{
			if (area.chapterId == qcid && area.id == qaid)
			{
				parent.currentAreaData = area;
				parent.NextPopup(this);
				success = true;
				break;
			}
		}
		return success;
	}

	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		var item = obj.GetComponent<EventQuestItem>();
		item.Init(loader, evQuestData.areas[realIdx]);
		item.onTap = OnClickArea;
		item.onTapUnlock = OnClickEventUnlock;
		item.onDownLock = OnOpenLockInfo;
		item.onUpLock = OnCloseLockInfo;
	}

	public void OnClickArea(EventQuestItem item)
	{
		// ポップアップ切り替え
		parent.currentAreaData = item.area;
		parent.NextPopup(this);

	}
	public void OnClickEventUnlock(EventQuestItem item)
	{
		// 特別任務はタップ解放ができないようガード
		if (!parent.isSpecialQuest)
		{
			parent.ShowUnlockConfirmPopup(item);
		}
	}
	void OnOpenLockInfo(EventQuestItem item)
	{
		parent.ShowLockInfo(item.area.lockReasons);
	}
	void OnCloseLockInfo(EventQuestItem item)
	{
		parent.HideLockInfo();
	}

	public void UpdateUnlockItemNum()
	{
		unlockItemNum.text = evQuestData.unlock_item_num.ToString("#,0");
	}
}
