/*
 * Drives one event-area banner in a quest list. Init takes the area record, turns its Unix
 * timestamps into server, end and release times, and shows the banner art and area bonus.
 * SetLockStatus then sets the lock mask, the countdown labels and whether the tap collider is on.
 * Times are compared against the server time stored in the area record, not the device clock, so
 * the labels only change when UnlockUpdate reads new values from a response dictionary and reruns
 * SetLockStatus. Tap handlers pass the item to delegates set by the owner, gated on the area's
 * lock flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class EventQuestItem : MonoBehaviour
{
	/// <summary>
	/// Signature shared by all four callbacks; each receives the item so a handler can read its
	/// area.
	/// </summary>
	public delegate void OnTapEventQuestItem(EventQuestItem item);

	public OnTapEventQuestItem onTap;
    public OnTapEventQuestItem onTapUnlock;
    public OnTapEventQuestItem onUpLock;
    public OnTapEventQuestItem onDownLock;

	public EventQuestBannerPrefab banner;
	public UILabel endDateLabel;
	public GameObject endDateLabelBg;
	public UILabel releaseDateLabel;
	public GameObject lockMask;
	public EventQuestBannerPrefab lockMaskImage;
	public QuestAreaBonusPrefab areaBonus;


	[HideInInspector]
	public QuestData.EventArea area;

	AssetBundleLoader loader;
	DateTime serverDate;
	DateTime endDate;
	DateTime releaseDate;
	bool isReleased;
	float timeElapsed;

	public void Init(AssetBundleLoader loader, QuestData.EventArea _area)
	{
		// A null argument keeps the loader stored earlier, but the banners below are drawn only
		// when the argument itself is non-null.
		if (loader != null) this.loader = loader;
		area = _area;

		// Zero means the field is absent, so the previous DateTime is kept.
		if (area.serverdate != 0) {
			serverDate = UnixTime.FromUnixTime (area.serverdate);
		}

		// 終了時刻の設定
		if (area.enddate != 0) {
			endDate = UnixTime.FromUnixTime (area.enddate);
		} else {
			endDateLabel.text = string.Empty;
		}

		// 開催予定時刻の設定
		isReleased = (area.releasedate != 0);
		if (isReleased) {
			releaseDate = UnixTime.FromUnixTime (area.releasedate);
		}

		// ロックマスク・残り時間ラベルの表示設定
		lockMask.SetActive (area.isLock || isReleased);
		// The remaining-time background is shown only for areas that have an end date and no
		// scheduled release.
		endDateLabelBg.gameObject.SetActive (isReleased ? false : area.enddate != 0);

		areaBonus.Init(area.campaignData);

		// 状態更新
		isReleased = false;
		timeElapsed = 100f;
		if( loader != null){
			// バナー表示
			banner.Show(loader, area.chapterId, area.id);
			// ロックマスク表示
			lockMaskImage.Show (loader, area.chapterId, area.id);
		}
		SetLockStatus();
	}

	// ロック状態の設定
	void SetLockStatus()
	{
		// 終了時刻系
		if (area.enddate != 0) {
			// serverDate is a snapshot from the area record, so an area that ends while the screen
			// is open keeps its countdown until UnlockUpdate refreshes it.
			if (endDate < serverDate) {
				// 終了時刻を過ぎていたらロックマスクありを明示
				lockMask.SetActive(true);
				endDateLabelBg.gameObject.SetActive(!lockMask.activeSelf);
				releaseDateLabel.text = Localization.Get ("EQUEST_FINISHED");
			} else {
				// 終了時刻が過ぎていなかったら残り時間ラベルを更新
				TimeSpan span = endDate - serverDate;
				// The largest nonzero unit wins: 1 day 5 hours shows as 1 day, 3 hours 20 minutes
				// as 3 hours, and under a minute is raised to 1 minute.
				if (span.Days > 0) {
					endDateLabel.text = Localization.Format ("CMN_REMAIN_DAYS_FORMAT", span.Days);
				} else if (span.Hours > 0) {
					endDateLabel.text = Localization.Format ("CMN_REMAIN_HOURS_FORMAT", span.Hours);
				} else {
					endDateLabel.text = Localization.Format ("CMN_REMAIN_MINUTES_FORMAT", Math.Max(span.Minutes, 1));
				}
			}
		}

		// 開催予定時刻系
		bool isFinished = area.enddate != 0 && endDate < serverDate;
		// Once isReleased is set, later calls skip this branch, so the mask and label are no
		// longer derived from the release date.
		if (!isReleased && area.releasedate != 0) {
			if (releaseDate <= serverDate) {
				// 開催予定時刻を過ぎていたらロックマスクはずしを明示し開催予定ラベルを消去
				lockMask.SetActive(isFinished);
				endDateLabelBg.gameObject.SetActive(!lockMask.activeSelf);
				isReleased = true;
				// The release label also holds the finished text, so it is cleared only when the
				// area has not ended.
				if (!isFinished) releaseDateLabel.text = string.Empty;
			} else {
				// 開催予定時刻が過ぎていない場合、残り時間ラベルを更新
				TimeSpan span = releaseDate - serverDate;
				if (span.Days > 0) {
					releaseDateLabel.text = Localization.Format("EQUEST_OPEN_DAYS_FORMAT", span.Days);
				} else if(span.Hours > 0) {
					releaseDateLabel.text = Localization.Format("EQUEST_OPEN_HOURS_FORMAT", span.Hours);
				} else {
					releaseDateLabel.text = Localization.Format("EQUEST_OPEN_MINUTES_FORMAT", Math.Max(span.Minutes, 1));
				}
			}
		} else if (!isFinished) {
			releaseDateLabel.text = string.Empty;
		}

        // The lock flag overrides every time-based result above.
        if (area.isLock)
        {
            lockMask.SetActive(true);
        }

		// Taps reach this item only while no mask covers it.
		GetComponent<BoxCollider> ().enabled = !lockMask.activeSelf;
	}

	public void OnTap()
	{
		if (onTap != null)
			onTap(this);
	}

    public void OnTapLock()
    {
        // onTapUnlock fires only for areas that are not locked; the down and up handlers below
        // fire only for locked ones.
        if (!area.isLock)
        {
            if (onTapUnlock != null)
                onTapUnlock(this);
        }
    }

    public void OnDownLock()
    {
        if (area.isLock)
        {
            if (onDownLock != null)
                onDownLock(this);
        }
    }

    public void OnUpLock()
    {
        if (area.isLock)
        {
            if (onUpLock != null)
                onUpLock(this);
        }
    }

	public void UnlockUpdate(IDictionary<string, object> data)
	{
		object value;
		// エリア情報更新
		if (data.TryGetValue ("serverdate", out value)) 
		{
			// Values are parsed from their string form, so a non-numeric value throws
			// FormatException; keys that are absent keep the current fields.
			area.serverdate = long.Parse (value.ToString());
		}
		if (data.TryGetValue ("enddate", out value)) 
		{
			area.enddate = long.Parse (value.ToString());
		}
		if (data.TryGetValue ("releasedate", out value)) 
		{
			area.releasedate = long.Parse (value.ToString());
		}
			
		// 状態更新
		if (area.serverdate != 0)
		{
			serverDate = UnixTime.FromUnixTime (area.serverdate);
		}
		if (area.releasedate != 0) {
			releaseDate = UnixTime.FromUnixTime (area.releasedate);
		}
		if (area.enddate != 0) {
			endDate = UnixTime.FromUnixTime (area.enddate);
		}
		// isReleased keeps its value here, so an area already marked released is not checked again
		// against a new release date.
		SetLockStatus ();

	}
}
