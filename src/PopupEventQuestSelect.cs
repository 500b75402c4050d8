/*
 * Lists the quests of one event area and hands the choice to the next popup. Init picks the
 * following popup for special or ordinary event quests and stores the loaders. Ready copies the
 * quests into contents while counting stamps, fills a recycling scroll list, builds the rotating
 * necessary-item display, shows the clear rate and banner, and reports through onFinishedInit.
 * Choosing a quest stores it as selectedQuest before parent.NextPopup; locked rows open lock info
 * or the unlock-by-item confirmation instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PopupEventQuestSelect : QuestPopup {
    public EventQuestArea parent;
    [SerializeField] QuestPopup nextWhenEvent;
    [SerializeField] QuestPopup nextWhenSpecial;
    [SerializeField] EventQuestItem banner;
    [SerializeField] GameObject stampStatusGroup;
    [SerializeField] UISprite stampClearRateGauge;
    [SerializeField] UILabel stampClearRate;
    [SerializeField] UIScrollView scrollView;
    [SerializeField] GameObject listPrefab;
    [SerializeField] UIScrollBar slider;
    [SerializeField] GameObject eventInfo;
    [SerializeField] UILabel eventPoint;
    [SerializeField] GameObject necessaryItemArea;
    [SerializeField] UILabel necessaryItemName;
    [SerializeField] UILabel necessaryItemNum;
    [SerializeField] UITexture necessaryItemIcon;
    [SerializeField] TweenAlpha tweenalpha;
    /// <summary>
    /// Row data read by real index in OnInitializeItem; CreateUserList rebuilds it.
    /// </summary>
    List<QuestData.Quest> contents = new List<QuestData.Quest> ();
    /// <summary>
    /// One entry per distinct necessary item, holding string values under four fixed keys.
    /// </summary>
    List<Dictionary<string,string>> necessaryItemInfoList = new List<Dictionary<string,string>>();
    int currentItemIconNum;
    int stamp_clear_num;
    int stamp_num;
    /// <summary>
    /// Fade timing: an item stays shown for secondShowing, fades over secondTween, and after a swap
    /// waits secondHiding before fading back in.
    /// </summary>
    const float alphaShowing = 1f;
    const float alphaHiding = 0.01f;
    const float secondTween= 0.2f;
    const float secondShowing = 3f;
    const float secondHiding = 1f;
    AssetBundleLoader loader;
    ImageLoader imageLoader;
    /// <summary>
    /// Tells OnFinishedTweenAlpha which half of the cycle has just ended.
    /// </summary>
    bool isHidingNow;

    public void Init(bool isSpecial, AssetBundleLoader loader, ImageLoader imgLoader) {
        next = isSpecial ? nextWhenSpecial : nextWhenEvent;
        this.loader = loader;
        imageLoader = imgLoader;
    }

    public override void Ready() {
		var areaData = parent.GetAreaData();
		// The counters are reset here because CreateUserList only adds to them.
		stamp_clear_num = 0;
		stamp_num = 0;
		CreateUserList(areaData);
		InsertIntoScrollView(areaData);
		InitNecessaryItemArea(areaData);

		stampStatusGroup.SetActive(!parent.isSpecialQuest);

		// For example, 3 cleared of 8 stamps gives 0.375, a gauge 101 pixels wide out of 270, and
		// 37%; with no stamps the rate is 0.
		float rate = stamp_num == 0 ? 0 : (float)stamp_clear_num / stamp_num;
		stampClearRateGauge.width = (int)(270 * rate);
		stampClearRate.text = string.Format("{0}%", (int)(rate * 100));

		banner.Init (loader, areaData);
		banner.onTap = OnTapBanner;

        if (onFinishedInit != null) {
            onFinishedInit(nextFlag ? prev : next, this, nextFlag);
        }
	}

    public void SetSelected(int qid) {
        var data = parent.GetAreaData();
        // Selects the first quest with this id; an unknown id changes nothing.
        if (data == null || data.quests == null)
            return;
        foreach (var item in data.quests) {
            if (item.questId == qid) {
                data.selectedQuest = item;
                parent.NextPopup(this);
                break;
            }
        }
    }

    void OnTapBanner(EventQuestItem item)
    {
        if (!string.IsNullOrEmpty(item.area.announceUrl))
        {
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, new AnnounceWebView.BootParam { url = item.area.announceUrl });
        }
    }
	
	void CreateUserList(QuestData.EventArea area) {
		contents.Clear ();
		foreach (var quest in area.quests) {
			contents.Add (quest);
			// Every stamp counts toward the total, and cleared stamps also count toward the
			// cleared number.
			stamp_num += quest.stamp.Count;
			foreach (var stamp in quest.stamp)
				if (stamp.clear)
					stamp_clear_num++;
		}
	}
	
	void InsertIntoScrollView(QuestData.EventArea area) {
		UIScrollContent scrollView = this.scrollView.GetComponent<UIScrollContent>();
		scrollView.ResetAll();
        this.scrollView.restrictWithinPanel = true;

		scrollView.onInitializeItem = OnInitializeItem;
		scrollView.minIndex = 0;
		// maxIndex limits the indices the scroll content asks for to the range of contents.
		scrollView.maxIndex = area.quests.Count - 1;
        // At most seven rows are created; UIScrollContent reuses them through onInitializeItem as
        // the list scrolls.
        for (int i = 0, size = System.Math.Min(contents.Count, 7); i < size; i++)
        {
            var obj = NGUITools.AddChild(this.scrollView.gameObject, listPrefab);
            OnInitializeItem(obj, 0, i);
        }
		scrollView.SortBasedOnScrollMovement ();
		this.scrollView.ResetPosition ();
		slider.value = 0;

        if (area.eventInfo != null && area.eventInfo.enable)
        {
            // Group separators with no decimals: 12345 shows as 12,345pt.
            eventPoint.text = string.Format("{0:#,0}pt", area.eventInfo.point);
            eventInfo.SetActive(true);
        }
        else
        {
            eventInfo.SetActive(false);
        }
	}
		
	void InitNecessaryItemArea(QuestData.EventArea area)
	{
		necessaryItemInfoList.Clear();
		List<int> itemMids = new List<int>();
		foreach (var quest in area.quests)
		{
			// Quests with a zero item mid or count are skipped, and each item mid is listed once
			// even when several quests need it.
			if (quest.necessaryItemMid != 0 && quest.necessaryItemNum != 0 && !itemMids.Contains(quest.necessaryItemMid))
			{
				itemMids.Add(quest.necessaryItemMid);
				var questInfo = new Dictionary<string, string>
				{
					{"necessaryItemMid", quest.necessaryItemMid.ToString() },
					{"necessaryItemName", quest.necessaryItemName},
					{"userItemNum", parent.getUserItemNumFromList(quest.necessaryItemMid).ToString()},
					{"necessaryItemIconUrl", quest.necessaryItemIconURL}
				};
				necessaryItemInfoList.Add(questInfo);
			}
		}
        itemMids.Clear();
		if (necessaryItemInfoList.Count > 0)
		{
			necessaryItemArea.SetActive (true);
			// Starts at the last index so the first changeNecessaryItem call wraps to 0.
			currentItemIconNum = necessaryItemInfoList.Count - 1;
			changeNecessaryItem ();
			tweenalpha.enabled = true;
			// Set replaces any earlier handler, so repeated calls do not stack callbacks.
			EventDelegate.Set (tweenalpha.onFinished, new EventDelegate(OnFinishedTweenAlpha));

			// With two or more items the fade loop starts; a single item stays fully visible with
			// the tween stopped.
			if (necessaryItemInfoList.Count > 1)
			{
				tweenalpha.duration = secondTween;
				StartHiding();
			}
			else
			{
				tweenalpha.from = 1f;
				tweenalpha.ResetToBeginning();
				tweenalpha.enabled = false;
			}
		}
		else
		{
			necessaryItemArea.SetActive (false);
		}
	}

	public void OnInitializeItem (GameObject obj, int wrapIdx, int realIdx) {
		QuestData.Quest data = contents [realIdx];
		QuestSelectItem item = obj.GetComponent<QuestSelectItem> ();
		// The row can hide this popup and later show it again through these callbacks.
		item.Init (data, () => {
			gameObject.SetActive (false);
		}
		, () => {
			gameObject.SetActive (true);
		}, false);
		// Only unlocked rows get selection and long tap. A locked row offers item unlock when
		// allowed, otherwise lock terms when there are any, and no handler otherwise.
		if(data.status != QuestData.Quest.STATUS.LOCKED) {
			item.onClick = OnSelectQuest;
			item.GetComponent<Commons.LongTap> ().enabled = true;
		} else if (data.isEnableUnlock) {
            item.onClickLock = OnClickUnlockByItem;
        }
        else if (data.terms.Count > 0) {
			item.onClickLock = OnClickLock;
			item.onClickOther = OnCloseLockInfo;
		}
	}
	
	public void OnClickLock(QuestSelectItem item) {
		parent.ShowLockInfo (item.Data.terms);
	}
	
	public void OnCloseLockInfo(QuestSelectItem item) {
		parent.HideLockInfo ();
	}
	
	public void OnSelectQuest(QuestSelectItem item) {
		var areaData = parent.GetAreaData();
		areaData.selectedQuest = item.Data;
		parent.NextPopup(this);
	}

	public void OnClickUnlockByItem(QuestSelectItem item)
	{
        parent.ShowUnlockByItemConfirmPopup (item, item.Data);
	}

	public int getUserItemNumFromListInParent(int itemMid)
	{
		return parent.getUserItemNumFromList (itemMid);
	}

	public void UpdateNecessaryItemNum(int necessaryItemMid, int necessaryItemNum)
	{
		parent.updateUserItemNumInList (necessaryItemMid, necessaryItemNum);
		// Rebuilding restarts the display at the first item and restarts the fade loop.
		InitNecessaryItemArea (parent.GetAreaData ());
	}

	void changeNecessaryItem()
	{
		if (necessaryItemInfoList.Count > 1) {
			// Wraps around: with three items, index 2 moves to 0.
			currentItemIconNum = ((currentItemIconNum + 1) % necessaryItemInfoList.Count);
		} else {
			currentItemIconNum = 0;
		}
		necessaryItemName.text = necessaryItemInfoList [currentItemIconNum] ["necessaryItemName"];
		necessaryItemNum.text = necessaryItemInfoList [currentItemIconNum] ["userItemNum"];
		// Without an icon URL, the texture loaded before stays.
		if (!string.IsNullOrEmpty(necessaryItemInfoList [currentItemIconNum] ["necessaryItemIconUrl"]))
		{
			imageLoader.LoadTexture (necessaryItemIcon, necessaryItemInfoList [currentItemIconNum] ["necessaryItemIconUrl"], false);
		}
	}

	public void OnTapNeccesaryItemArea()
	{
		// A tap advances at once and restarts the wait before the next fade-out.
		changeNecessaryItem ();
		StartHiding ();
	}

	void StartShowing()
	{
		isHidingNow = false;
		tweenalpha.delay = secondHiding;
		tweenalpha.from = alphaHiding;
		tweenalpha.to = alphaShowing;
		tweenalpha.ResetToBeginning();
		tweenalpha.PlayForward();
	}

	void StartHiding()
	{
		isHidingNow = true;
		tweenalpha.delay = secondShowing;
		tweenalpha.from = alphaShowing;
		tweenalpha.to = alphaHiding;
		tweenalpha.ResetToBeginning();
		tweenalpha.PlayForward();
	}

	void OnFinishedTweenAlpha()
	{
		// When a fade-out ends, the item is swapped while nearly invisible and then faded in; when
		// a fade-in ends, the next fade-out starts.
		if (isHidingNow)
		{
			changeNecessaryItem();
			StartShowing();
		}
		else
		{
			StartHiding();
		}
	}
}
