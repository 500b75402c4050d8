/*
 * Popup that lists the tournament's areas in a scroll view built from tdata.area_list. Each row is
 * a banner; tapping one passes its AreaData to the delegate given to Init. Init must run before
 * Show so the rows get their loaders.
 */
using UnityEngine;
using System;
using Commons;

namespace Tournament
{
	public class AreaSelect : TournamentPopup {
		[SerializeField] UIScrollView scrollView;
		[SerializeField] GameObject itemPrefab;
		[SerializeField] UISlider slider;

		AssetBundleLoader loader;
		ImageLoader imgLoader;
		System.Action<AreaData> onSelectedDelegate;

		public void Init(AssetBundleLoader loader, ImageLoader imgLoader, System.Action<AreaData> selectedDelegate ) {
			this.loader = loader;
			this.imgLoader = imgLoader;
			this.onSelectedDelegate = selectedDelegate;
		}

		public override void Show (TournamentData data, UIPopup.Callback callback)
		{
			this.tdata = data;
			base.Show (this.tdata, callback);

			ScrollViewUtility.SetScrollView<AreaData> (scrollView, itemPrefab, tdata.area_list, OnInitializeItem, 50);
			slider.value = 0f;
		}

		/// <summary>
		/// realIdx indexes area_list directly. The selection delegate is read at tap time, so a
		/// null delegate makes the tap do nothing.
		/// </summary>
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx) {
			var script = obj.GetComponent<AreaSelectBannerPrefab>();
			script.Init (loader, imgLoader, tdata.area_list[realIdx], (AreaData areaData) => {
				if (this.onSelectedDelegate != null) {
					this.onSelectedDelegate(areaData);
				}
			});

		}

		public void OnPressClose(){
			this.gameObject.SetActive(false);
		}

	}
}
