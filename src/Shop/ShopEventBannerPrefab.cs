/*
 * Shows one event banner: it loads the banner image into both the texture and the lock mask, shows
 * the time left until the end, and passes the banner's evid to the select callback on click unless
 * the banner is locked.
 */
using System;
using Commons;
using UnityEngine;

namespace Shop{
	public class ShopEventBannerPrefab : MonoBehaviour {
		[SerializeField] private UITexture texture;
		[SerializeField] private UITexture mask;
		[SerializeField] private GameObject lockObject;
		[SerializeField] private GameObject endTimePlate;
		[SerializeField] private UILabel endTimeLabel;

		private DateTime endDate;

		ImageLoader loader;
		ShopData.ShopEventData.EventBanner data;
		private Action<int> onSelectEvent;

		internal void Init(ImageLoader loader, ShopData.ShopEventData.EventBanner data, Action<int> onSelectEvent ){
			this.loader = loader;
			this.data = data;
			this.onSelectEvent = onSelectEvent;

			if(loader!=null){
				loader.LoadTexture( texture, data.url );
				loader.LoadTexture( mask, data.url );
			}

			// The end-time plate is shown only for unlocked banners with a non-zero endtime.
			endTimePlate.SetActive( !data.locked && data.endtime != 0 );
			if(data.endtime != 0){
				endDate = UnixTime.FromUnixTime (data.endtime);
				var now = DateTime.Now;
				if(endDate < now) {
					endTimeLabel.text = Localization.Get("CMN_FINISHED");  
				} else{
					var disp = endDate - now;
					// The largest whole unit is shown: 2 days 3 hours shows days, 5 hours shows
					// hours, and 30 seconds shows 1 minute because the minutes have a floor of 1.
					if (disp.Days > 0) {       
						endTimeLabel.text = Localization.Format ("CMN_REMAIN_DAYS_FORMAT", disp.Days); 
					} else if (disp.Hours > 0) {
						endTimeLabel.text = Localization.Format ("CMN_REMAIN_HOURS_FORMAT", disp.Hours);      
					} else {
						endTimeLabel.text = Localization.Format ("CMN_REMAIN_MINUTES_FORMAT", disp.Minutes > 0 ? disp.Minutes : 1);
					}
				}
			}

			lockObject.SetActive(data.locked);
			mask.gameObject.SetActive(data.locked);
		}

		public void OnClickEventBanner(){
			// Locked banners ignore clicks.
			if(onSelectEvent!=null && !data.locked){
				onSelectEvent(data.evid);
			}
		}
	}
}
