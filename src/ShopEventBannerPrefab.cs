/*
 * One event banner. Init loads the banner image when a loader is given and writes the time left
 * before endtime. A click reports the banner's evid through onSelectEvent.
 */
using UnityEngine;
using System;

public class ShopEventBannerPrefab : MonoBehaviour {

	public delegate void OnSelectEvent(int evid);
	public OnSelectEvent onSelectEvent;

	[SerializeField]
	private UITexture texture;
	[SerializeField]
	private UILabel endTimeLabel;

	private DateTime endDate;
	private ImageLoader loader;
	ShopData.ShopEventData.EventBanner data;

	public void Init(ImageLoader loader, ShopData.ShopEventData.EventBanner data)
	{
		this.loader = loader;

		this.data = data;
		if (this.loader != null) {
			this.loader.LoadTexture (this.texture, data.url);
		}

		// An endtime of 0 means no deadline, so the label is left untouched.
		if (data.endtime != 0) {
			this.endDate = UnixTime.FromUnixTime (data.endtime);
			var now = System.DateTime.Now;
			// Past the end date, the label shows the fixed ended text.
			if (this.endDate < now) {
				this.endTimeLabel.text = "終了しました";
			} else {
				var span = this.endDate - now;
				// Only the largest non-zero unit is shown. For example, 2 days 5 hours shows 2
				// days, 3 hours 20 minutes shows 3 hours, and anything under a minute shows 1
				// minute rather than 0.
				if (span.Days > 0) {
					this.endTimeLabel.text = string.Format ("あと{0}日", span.Days);
				} else if (span.Hours > 0) {
					this.endTimeLabel.text = string.Format ("あと{0}時間", span.Hours);
				} else {
					this.endTimeLabel.text = string.Format ("あと{0}分", span.Minutes > 0 ? span.Minutes : 1);
				}
			}
		}
	}

	public void OnClickEventBanner()
	{
		if(this.onSelectEvent != null)
		{
			this.onSelectEvent(this.data.evid);
		}
	}
}
