/*
 * Panel showing slain enemies in rows of three. IsReady splits eventData.slains into chunks of at
 * most three, queues a thumbnail bundle per enemy and returns false while the loader runs.
 * OnActive then attaches each enemy's thumb.png texture and fills up to eight reusable rows.
 * Tapping an enemy opens the detail popup for its eid.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ShareEvent
{
	public class ShareEventList : ShareEventPanel
	{
		[SerializeField]
		private ShareEventEnemyDetail detailPopup;

		[SerializeField]
		private GameObject itemPrefab;

		private List<List<EnemyDetailInfo>> contents = new List<List<EnemyDetailInfo>>();

		public override string title { get { return Localization.Get("ESHARE_ENEMY_LIST"); } }

		public override bool IsReady()
		{
			contents.Clear();
			loader.Clear();
			List<EnemyDetailInfo> sub = null;
			// For five slains the chunks are [0,1,2] and [3,4]: a chunk is closed once it holds
			// three entries or the last index is reached.
			for (int i=0; i<eventData.slains.Count; i++) {
				loader.Add("event/share/" + eventData.slains[i].eid);
				if (sub == null) {
					sub = new List<EnemyDetailInfo>();
				}
				if (sub.Count < 3) {
					sub.Add(eventData.slains[i]);
				}
				if (sub.Count >= 3 || (i == eventData.slains.Count - 1)) {
					contents.Add(sub);
					sub = null;
				}
			}
			loader.Load(true);
			return false;
		}

		public override void OnActive()
		{
			// Textures are looked up by the same paths queued in IsReady, so those bundles must be
			// loaded before OnActive runs.
			for (int i = 0; i < eventData.slains.Count; i++) {
				eventData.slains[i].texture = loader.LoadObject("event/share/" + eventData.slains[i].eid, "thumb.png") as Texture2D;
			}
			var uiContent = scrollView.GetComponent<UIScrollContent>();
			uiContent.ResetAll();
			scrollView.restrictWithinPanel = true;
			uiContent.onInitializeItem = new UIScrollContent.OnInitializeItem(OnInitializeItem);
			uiContent.minIndex = 0;
			uiContent.maxIndex = contents.Count - 1;
			// Up to eight rows are created and then recycled by UIScrollContent, as in the guild
			// panel.
			for (int i = 0, max = Mathf.Min(contents.Count, 8); i < max; i++) {
				var child = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				var item = child.GetComponent<EnemyListItem>();
				item.noUnit = eventData.noUnit;
				item.onItemTap = OnTapItem;
				OnInitializeItem(child, 0, i);
			}
			uiContent.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			scrollBar.value = 0f;
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var comp = obj.GetComponent<EnemyListItem>();
			comp.data = contents[realIdx];
		}

		public override void OnHide()
		{
			var uiContent = scrollView.GetComponent<UIScrollContent>();
			uiContent.ResetAll();
		}

		public void OnTapItem(EnemyListItem item, EnemyDetailInfo info)
		{
			detailPopup.Show(info.eid);
		}
	}
}
