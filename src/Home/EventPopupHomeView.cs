/*
 * Builds an auto-advancing banner carousel from a list of event summaries. Setup must run before
 * Init: it stores the list and loader, picks the advance interval and registers each banner bundle
 * with the loader. Init rebuilds the grid, names each item by its index and turns on position
 * checking only when there are at least two items. Update restarts a countdown whenever the scroll
 * view moves horizontally. Once the view has been still longer than expireTime, it centers on the
 * next item. The centering callbacks restart the timer and re-arm checking.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Home {
	public class EventPopupHomeView : MonoBehaviour {
		[SerializeField] private UIScrollView scrollView;
		[SerializeField] private UIGrid grid;
		[SerializeField] private GameObject prefab;

		List<Transform> items = new List<Transform>();
		List<EventSummary> summary;
		AssetBundleLoader loader;
		UICenterOnChild centerOnChild;
		bool checkPosition = false;
		Vector3 prevPosition = Vector3.zero;
		/// <summary>
		/// Seconds without horizontal movement before advancing to the next banner.
		/// </summary>
		float expireTime = EXPIRETIME;
		float prevTime = 0f;

		static float EXPIRELIMIT = 1f;
		static float EXPIRETIME  = 4f;

		void Awake() {
			gameObject.SetActive(false);

			centerOnChild = grid.GetComponent<UICenterOnChild>();
			centerOnChild.onCenter = new UICenterOnChild.OnCenterCallback(OnCenter);
			centerOnChild.onFinished = new SpringPanel.OnFinished(OnFinished);
		}

		public void Setup(List<EventSummary> summary, AssetBundleLoader loader, float expire = 0f) {
			this.summary = summary;
			this.loader  = loader;
			// Values under EXPIRELIMIT, including the default 0, fall back to 4 seconds: 0.5 gives
			// 4, while 6 stays 6.
			if(expire < EXPIRELIMIT) {
				expireTime = EXPIRETIME;
			}
			else {
				expireTime = expire;
			}

			// アセットを登録
			foreach(EventSummary data in summary) {
				// Only events with both an asset and a banner name register a bundle, the same
				// test each item applies before loading its texture.
				if(!string.IsNullOrEmpty(data.banner_asset) && !string.IsNullOrEmpty(data.banner_name)) {
					loader.Add(data.banner_asset);
				}
			}
		}

		public void Init() {
			NGUITools.DestroyChildren(grid.transform);

			if(summary.Count <= 0) {
				// 表示するものがない場合は非表示で終了
				gameObject.SetActive(false);
				return;
			}

			gameObject.SetActive(true);
			scrollView.enabled = true;

			items.Clear();
			for(int i = 0;i < summary.Count;++i) {
				EventSummary data = summary[i];
				EventPopupHomeItem item = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<EventPopupHomeItem>();
				// The index stored as the name is parsed back in Update to find the next item.
				item.gameObject.name = i.ToString();
				item.loader          = loader;
				item.onPress         = OnPressItem;
				item.data            = data;
				items.Add(item.transform);
			}

			grid.Reposition();
			scrollView.ResetPosition();

			if(items.Count > 1) {
				checkPosition = true;
			}
			else {
				// つまんで動かしたくないので強制不可にしておく
				checkPosition = false;
				scrollView.enabled = false;
			}
			prevPosition = scrollView.transform.localPosition;
		}

		void Update() {
			if(!checkPosition)	return;

			// 動いてたら時間を更新
			if(prevPosition.x != scrollView.transform.localPosition.x) {
				prevPosition = scrollView.transform.localPosition;
				prevTime     = Time.time;
			}

			// 時間を確認
			if((Time.time - prevTime) > expireTime) {
				prevTime = Time.time;
				if(centerOnChild.centeredObject != null) {
					// For example, with three items and "2" centered, index becomes 3 and wraps to
					// 0.
					int   index  = int.Parse(centerOnChild.centeredObject.name) + 1;
					if(index >= items.Count) {
						index = 0;
					}
					// Checking stays off during the centering animation until OnFinished turns it
					// back on.
					checkPosition     = false;
					centerOnChild.CenterOn(items[index]);
				}
			}
		}

		public void OnFinished() {
			prevTime     = Time.time;
			checkPosition = true;
		}

		private void OnCenter(GameObject obj) {
			prevTime = Time.time;
		}

		void OnPressItem(EventPopupHomeItem item) {
			EventPopup.JumpScene(item.data);
		}
	}
}
