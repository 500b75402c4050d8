/*
 * Panel listing shared enemies fetched from the server. IsReady sends a request to "share/", shows
 * the connect loading indicator and returns false, so the base class does not open the panel yet.
 * The response replaces eventData.shares, queues monster icons for entries with a nonzero eid and
 * starts the asset loader. OnActive then builds up to eight reusable rows over contents, and
 * tapping a row switches to the battle scene with that row's entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ShareEvent
{
	public class ShareEventGuild : ShareEventPanel
	{
		[SerializeField]
		private GameObject itemPrefab;

		[SerializeField]
		private UILabel noShare;

		private List<EnemyDetailInfo> contents = new List<EnemyDetailInfo>();

		private MonsterIconAsset iconAsset;

		public override string title { get { return Localization.Get("ESHARE_GUILD_SHARE"); } }

		public override bool IsReady()
		{
			var service = new ProtocolService.DefaultService();
			service.url = "share/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.isLoading = false;
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			ProtocolManager.Request(service);
			return false;
		}

		private void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// The loader is cleared before the response's bonus loaders and the icon asset queue
			// new work into it.
			loader.Clear();
			var data = new ShareEventData(service.responseObject.param, new BonusData.Loaders(loader));
			eventData.shares = data.shares;
			if (iconAsset == null) {
				iconAsset = new MonsterIconAsset(loader);
			}
			contents.Clear();
			for (int i=0; i<eventData.shares.Count; i++) {
				EnemyDetailInfo dat = eventData.shares[i];
				// Entries with eid 0 are still listed but get no icon load.
				if (dat.eid != 0) {
					iconAsset.AddLoadMasterId(dat.eid);
				}
				contents.Add(dat);
			}
			loader.Load(true);
		}

		public override void OnActive()
		{
			var uiContent = scrollView.GetComponent<UIScrollContent>();
			uiContent.ResetAll();
			scrollView.restrictWithinPanel = true;
			uiContent.onInitializeItem = new UIScrollContent.OnInitializeItem(OnInitializeItem);
			uiContent.minIndex = 0;
			// With no shares maxIndex becomes -1, the loop below creates no rows, and the noShare
			// label is shown instead.
			uiContent.maxIndex = contents.Count - 1;
			// Only up to eight row objects are created; UIScrollContent reuses them through
			// OnInitializeItem as the view scrolls, so realIdx indexes contents directly.
			for (int i = 0, max = Mathf.Min(contents.Count, 8); i < max; i++) {
				var child = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				var item = child.GetComponent<GuildShareItem>();
				item.asset = iconAsset;
				item.onItemTap = OnTapItem;
				OnInitializeItem(child, 0, i);
			}
			uiContent.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			scrollBar.value = 0f;
			noShare.gameObject.SetActive(contents.Count <= 0);
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var comp = obj.GetComponent<GuildShareItem>();
			comp.data = contents[realIdx];
		}

		public void OnTapItem(GuildShareItem item)
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShareEventBattle, new ShareEventBattle.BootParam(item.data, false));
		}

		public override void OnHide()
		{
			var uiContent = scrollView.GetComponent<UIScrollContent>();
			uiContent.ResetAll();
		}
	}
}
