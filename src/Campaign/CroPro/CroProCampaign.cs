/*
 * Loads a list of campaign events from the server, shows each event's banner, and lets the player
 * open an event to enter it, check its missions and claim mission rewards. OnStartScene requests
 * "cropro/list/" and builds EventData objects, each of which registers its asset bundle on the
 * shared loader. The list view appears only after the loader reports the bundles are loaded.
 * Picking a banner calls ReloadDetail, which fetches "cropro/top/", merges the reply into the same
 * EventData and shows the detail view. Tapping a mission's button there calls GetReward.
 * currentEventData holds the event now open and is null while the list is showing.
 */
using UnityEngine;
using System.Linq;

namespace Campaign.CroPro
{
	/// <summary>
	/// Holds one event parsed from a server dictionary; the constructor only calls Reload, so first
	/// parsing and later refreshes use the same rules.
	/// </summary>
	internal class EventData
	{
		internal EventData(BonusData.Loaders loaders, System.Collections.Generic.IDictionary<string, object> data)
		{
			Reload(loaders, data);
		}

		internal string appKey;
		
		internal bool isEntryEnd;

		internal bool isUserStarted;

		internal string announceUrl;

		internal string storeUrl;

		internal string campaignCode;

		internal System.Collections.Generic.List<MissionData> missions = new System.Collections.Generic.List<MissionData>();

		/// <summary>
		/// Bundle path derived from appKey: an appKey of "abc" gives "collabo/cropro/abc", and
		/// assetObjName below gives "abc.png" inside it; banners load their texture with this pair.
		/// </summary>
		internal string assetBundleName
		{
			get
			{
				return string.Format("collabo/cropro/{0}", appKey);
			}
		}
		
		internal string assetObjName
		{
			get
			{
				return string.Format("{0}.png", appKey);
			}
		}

		/// <summary>
		/// Only keys present in data overwrite fields, and absent keys keep their previous values,
		/// so a later "cropro/top/" reply merges onto what the list reply set.
		/// </summary>
		internal void Reload(BonusData.Loaders loaders, System.Collections.Generic.IDictionary<string, object> data)
		{
			object tmp;
			if (data.TryGetValue("app_key", out tmp))
			{
				this.appKey = tmp.ToString();

				// Adding the bundle name here only queues it; it is fetched on the next
				// loader.Load(), which the response handlers call after parsing.
				loaders.loader.Add(this.assetBundleName);
			}
			if (data.TryGetValue("end", out tmp))
			{
				// Flags arrive as integers: 1 means true, and any other integer means false.
				this.isEntryEnd = int.Parse(tmp.ToString()) == 1;
			}
			if (data.TryGetValue("started", out tmp))
			{
				this.isUserStarted = int.Parse(tmp.ToString()) == 1;
			}
			if (data.TryGetValue("announce_url", out tmp))
			{
				this.announceUrl = tmp.ToString();
			}
			if (data.TryGetValue("store_url", out tmp))
			{
				this.storeUrl = tmp.ToString();
			}
			if (data.TryGetValue("cpn", out tmp))
			{
				this.campaignCode = tmp.ToString();
			}
			if (data.TryGetValue("mission", out tmp))
			{
				// When "mission" is present the whole list is replaced, not merged; each element
				// is parsed by MissionData with the same loaders.
				this.missions.Clear();
				this.missions.AddRange((tmp as object[])
					.Select(o => new MissionData(loaders, o as System.Collections.Generic.IDictionary<string, object>)));
			}
		}
	}

	/// <summary>
	/// One mission of an event; fields whose keys are missing stay at their defaults (null or
	/// false), and "bonus" becomes a BonusData.Item built with the shared loaders.
	/// </summary>
	internal class MissionData
	{
		internal MissionData(BonusData.Loaders loaders, System.Collections.Generic.IDictionary<string, object> data)
		{
			object tmp;
			if (data.TryGetValue("trigger_id", out tmp))
			{
				this.triggerId = tmp.ToString();
			}
			if (data.TryGetValue("desc", out tmp))
			{
				this.missionDesc = tmp.ToString();
			}
			if (data.TryGetValue("bonus", out tmp))
			{
				this.rewardData = new BonusData.Item(loaders, tmp as System.Collections.Generic.IDictionary<string, object>);
			}
			if (data.TryGetValue("cleared", out tmp))
			{
				this.isCleared = int.Parse(tmp.ToString()) == 1;
			}
			if (data.TryGetValue("rewarded", out tmp))
			{
				this.isRewarded = int.Parse(tmp.ToString()) == 1;
			}
		}

		internal string triggerId;
		
		internal string missionDesc;
		
		internal BonusData.Item rewardData;

		internal bool isCleared;

		internal bool isRewarded;
	}

	/// <summary>
	/// Scene controller; main stays hidden from Awake until the first list reply and its bundles
	/// have loaded.
	/// </summary>
	internal class CroProCampaign : MonoBehaviour
	{
		[SerializeField]
		private GameObject main;

		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private ListView listView;

		[SerializeField]
		private Detailview detailView;

		[SerializeField]
		private RewardPopup rewardPopup;

		[SerializeField]
		private ForOtherGamePopup forOtherGamePopup;

		private void Awake()
		{
			this.main.SetActive(false);

			// Wraps the serialized loader so that EventData, MissionData and BonusData.Item can
			// register their assets on it; this has to exist before any response is parsed.
			this.loaders = new BonusData.Loaders(this.loader);
		}

		private BonusData.Loaders loaders;

		private System.Collections.Generic.List<EventData> events = new System.Collections.Generic.List<EventData>();

		/// <summary>
		/// Event whose detail view or popup is open; null means the list screen, which
		/// OnTapReturnButton uses to decide between going back and closing the scene.
		/// </summary>
		private EventData currentEventData = null;

		private void OnStartScene(object bootParam)
		{
			var request = new ProtocolService.DefaultService();
			request.url = "cropro/list/";

			// On reply, the event list is rebuilt, then drawing waits until the loader has fetched
			// the bundles those events queued.
			request.onRecieveResponse += (response) =>
			{
				object tmp;

				var data = response.responseObject.param;

				if (data.TryGetValue("events", out tmp))
				{
					this.events.Clear();
					this.events.AddRange((tmp as object[])
						.Select(o => new EventData(this.loaders, o as System.Collections.Generic.IDictionary<string, object>)));
				}

				this.loader.onLoad.Add(new EventDelegate(() =>
				{
					// The handler removes itself first so that later Load calls, such as the one
					// in ReloadDetail, do not run this list setup again.
					this.loader.onLoad.Clear();

					this.main.SetActive(true);

					// Passing true hides events whose entry has ended.
					this.listView.Init(this.loader, true, this.events, ReloadDetail);

					this.detailView.Hide();

					// シーン開始時にローディングを閉じる.
					MonoSingleton<SceneManager>.instance.HideLoading();
				}));

				this.loader.Load();
			};

			request.isLoading = false;

			// The loading display opens here and is closed inside the loader callback, so it stays
			// up until the assets are ready, not just until the reply arrives.
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

			ProtocolManager.Request(request);
		}

		/// <summary>
		/// Fetches the latest state of one event, merges it into that same EventData and shows the
		/// detail view with GetReward as the mission callback. Banner taps, the update button,
		/// closing the reward popup and closing the entry alert all come here.
		/// </summary>
		private void ReloadDetail(EventData eventData)
		{
			this.currentEventData = eventData;

			var request = new ProtocolService.DefaultService();
			request.url = "cropro/top/";

			request.request.param.Add("app_key", this.currentEventData.appKey);

			request.onRecieveResponse += (response) =>
			{
				// Reload changes the instance that is also held in events, so the list sees the
				// new flags too.
				this.currentEventData.Reload(this.loaders, response.responseObject.param);

				this.loader.onLoad.Add(new EventDelegate(() =>
				{
					this.loader.onLoad.Clear();

					this.listView.Hide();

					this.detailView.Show(this.loaders, this.currentEventData, GetReward);

					// ローディングを閉じる.
					MonoSingleton<SceneManager>.instance.HideLoading();
				}));

				this.loader.Load();
			};

			request.isLoading = false;

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

			ProtocolManager.Request(request);
		}

		/// <summary>
		/// Sends the event's app_key and the mission's trigger_id; if the reply has "bonus" the
		/// reward popup is shown, and the detail view is refreshed only when that popup is closed.
		/// </summary>
		private void GetReward(MissionData missionData)
		{
			var request = new ProtocolService.DefaultService();
			request.url = "cropro/reward/";

			request.request.param.Add("app_key", this.currentEventData.appKey);
			request.request.param.Add("trigger_id", missionData.triggerId);

			request.onRecieveResponse += (response) =>
			{
				object tmp;

				if (response.responseObject.param.TryGetValue("bonus", out tmp))
				{
					this.rewardPopup.Show(this.loaders, new BonusData.Item(this.loaders, tmp as System.Collections.Generic.IDictionary<string, object>));
				}

				// ローディングを閉じる.
				MonoSingleton<SceneManager>.instance.HideLoading();
			};

			request.isLoading = false;

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

			ProtocolManager.Request(request);
		}

		[System.Serializable]
		private class ListView
		{
			[SerializeField]
			private GameObject baseObject;

			[SerializeField]
			private UIScrollView scrollView;

			[SerializeField]
			private GameObject prefab;

			private AssetBundleLoader loader;

			private System.Collections.Generic.IEnumerable<EventData> events;

			private System.Action<EventData> callback;

			internal void Init(AssetBundleLoader loader, bool isForAlchro, System.Collections.Generic.List<EventData> original, System.Action<EventData> callback)
			{
				this.Show();

				this.loader = loader;

				this.callback = callback;

				// The filter is lazy and is rerun on each ElementAt: with isForAlchro true, an
				// event with isEntryEnd true is dropped; with false, every event is kept.
				this.events = original.Where(e => !isForAlchro || !e.isEntryEnd);

				Commons.ScrollViewUtility.SetScrollView(this.scrollView, this.prefab, this.events, OnInitializeItem, 10);
			}

			internal void Show()
			{
				this.baseObject.SetActive(true);
			}

			internal void Hide()
			{
				this.baseObject.SetActive(false);
			}

			private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
			{
				// realIndex is the position within the filtered sequence, not within the original
				// list.
				go.GetComponent<CroProCampaignBannerPrefab>().Init(this.loader, this.events.ElementAt(realIndex), this.callback);
			}
		}
		
		[System.Serializable]
		private class Detailview
		{
			internal void Show(BonusData.Loaders loaders, EventData data, System.Action<MissionData> callback)
			{
				this.loaders = loaders;

				this.data = data;

				this.callback = callback;

				this.baseObject.SetActive(true);

				// Reads the texture from a bundle that should already be loaded; ReloadDetail
				// calls Show only from the loader's onLoad callback.
				this.banner.mainTexture = this.loaders.loader.LoadObject(data.assetBundleName, data.assetObjName) as Texture2D;

				Commons.ScrollViewUtility.SetScrollView(this.scrollView, this.prefab, data.missions, OnInitializeItem, 6);
				// isUserStarted chooses both labels, and OnTapUpdateButton branches on the same
				// flag.
				this.statusLabel.text = Localization.Get(data.isUserStarted ? "CRPR_ENTRY_ALREADY" : "CRPR_ENTRY_YET");
				this.updateButtonLabel.text = Localization.Get(data.isUserStarted ? "CRPR_UPDATE" : "CRPR_ENTRY");
			}

			internal void Hide()
			{
				this.baseObject.SetActive(false);
			}

			private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
			{
				go.GetComponent<CroProCampaignMissionPrefab>().Init(this.loaders, this.data.missions[realIndex], this.callback);
			}

			[SerializeField]
			private GameObject baseObject;

			[SerializeField]
			private UITexture banner;

			[SerializeField]
			private UILabel statusLabel;

			[SerializeField]
			private UIScrollView scrollView;

			[SerializeField]
			private GameObject prefab;

			[SerializeField]
			private UILabel updateButtonLabel;

			private BonusData.Loaders loaders;

			private EventData data;

			private System.Action<MissionData> callback;
		}

		[System.Serializable]
		private class RewardPopup
		{
			[SerializeField]
			private GameObject baseObject;

			[SerializeField]
			private MultiTypeIcon icon;

			[SerializeField]
			private UILabel rewardLabel;

			internal void Show(BonusData.Loaders loaders, BonusData.Item data)
			{
				this.baseObject.SetActive(true);

				this.icon.Init(loaders, data,false);

				// Shows the reward as name and count, so a name "A" with num 3 reads "A×3".
				this.rewardLabel.text = string.Format("{0}×{1}", data.name, data.num);
			}

			internal void Hide()
			{
				this.baseObject.SetActive(false);
			}
		}

		[System.Serializable]
		private class ForOtherGamePopup
		{
			[SerializeField]
			private GameObject baseObject;

			[SerializeField]
			private UITexture banner;

			internal void Show(BonusData.Loaders loaders, EventData data)
			{
				this.baseObject.SetActive(true);

				this.banner.mainTexture = loaders.loader.LoadObject(data.assetBundleName, data.assetObjName) as Texture2D;
			}

			internal void Hide()
			{
				this.baseObject.SetActive(false);
			}
		}

		/// <summary>
		/// Event names sent to AppsFlyer: OnTapUpdateButton sends the first and OnTapRecordButton
		/// the second.
		/// </summary>
		private const string trackingEventNameForAlchro = "cropro_from_alchro";

		private const string trackingEventNameForOthers = "cropro_from_otherapp";

		/// <summary>
		/// Rebuilds the list without ended events; a banner tap opens the detail view.
		/// </summary>
		public void OnTapForAlchroButton()
		{
			this.listView.Init(this.loader, true, this.events, ReloadDetail);
		}

		/// <summary>
		/// Rebuilds the list with all events; a banner tap fetches "cropro/top/" and opens the
		/// popup instead of the detail view.
		/// </summary>
		public void OnTapForOtherGameButton()
		{
			this.listView.Init(this.loader, false, this.events, (eventData) =>
			{
				this.currentEventData = eventData;

				var request = new ProtocolService.DefaultService();
				request.url = "cropro/top/";

				request.request.param.Add("app_key", this.currentEventData.appKey);

				request.onRecieveResponse += (response) =>
				{
					this.currentEventData.Reload(this.loaders, response.responseObject.param);

					this.forOtherGamePopup.Show(this.loaders, this.currentEventData);

					// ローディングを閉じる.
					MonoSingleton<SceneManager>.instance.HideLoading();
				};

				request.isLoading = false;

				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

				ProtocolManager.Request(request);
			});
		}

		/// <summary>
		/// If the player has already entered, this only refreshes the detail view. Otherwise it
		/// sends the entry request, and the detail view is refreshed only when the reply carries a
		/// "message" and that alert is closed.
		/// </summary>
		public void OnTapUpdateButton()
		{
			if (this.currentEventData.isUserStarted)
			{
				// 通常時, 更新ボタンを押すと最新の情報を取得しなおす.
				this.ReloadDetail(this.currentEventData);
			}
			else
			{
				// AppsFlyerによる仮のトラッキング.
				var trackingEventValue = new System.Collections.Generic.Dictionary<string, string>();
				trackingEventValue.Add("cpn", this.currentEventData.campaignCode);
				trackingEventValue.Add("pid", MonoSingleton<DataManager>.instance.playerData.uid);
				AppsFlyer.trackRichEvent(CroProCampaign.trackingEventNameForAlchro, trackingEventValue);

				var request = new ProtocolService.DefaultService();
				request.url = "cropro/entry/";

				request.request.param.Add("app_key", this.currentEventData.appKey);

				request.onRecieveResponse += (response) =>
				{
					object tmp;

					if (response.responseObject.param.TryGetValue("message", out tmp))
					{
						Alert.cautionDesc = tmp.ToString();

						Alert.onCloseCaution = () =>
						{
							this.ReloadDetail(this.currentEventData);
						};

						MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
					}

					// ローディングを閉じる.
					MonoSingleton<SceneManager>.instance.HideLoading();
				};

				request.isLoading = false;

				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

				ProtocolManager.Request(request);
			}
		}

		/// <summary>
		/// Does nothing when the event has no announce URL.
		/// </summary>
		public void OnTapAnnounceButton()
		{
			if (!string.IsNullOrEmpty(this.currentEventData.announceUrl))
			{
				var announceWebViewBootParam = new AnnounceWebView.BootParam();
				announceWebViewBootParam.url = this.currentEventData.announceUrl;

				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, announceWebViewBootParam);
			}
		}

		public void OnTapStoreButton()
		{
			if (!string.IsNullOrEmpty(this.currentEventData.storeUrl))
			{
				Application.OpenURL(this.currentEventData.storeUrl);
			}
		}

		public void OnTapCloseRewardPopupButton()
		{
			this.rewardPopup.Hide();
			// Refreshes the detail view so the claimed mission shows its new state.
			this.ReloadDetail(this.currentEventData);
		}

		/// <summary>
		/// Entry from the popup for other games: it sends tracking and the entry request, and
		/// closing the reply's alert hides the popup.
		/// </summary>
		public void OnTapRecordButton()
		{
			// AppsFlyerによる仮のトラッキング.
			var trackingEventValue = new System.Collections.Generic.Dictionary<string, string>();
			trackingEventValue.Add("cpn", this.currentEventData.campaignCode);
			trackingEventValue.Add("pid", MonoSingleton<DataManager>.instance.playerData.uid);
			AppsFlyer.trackRichEvent(CroProCampaign.trackingEventNameForOthers, trackingEventValue);

			var request = new ProtocolService.DefaultService();
			request.url = "cropro/entry/";

			request.request.param.Add("app_key", this.currentEventData.appKey);

			request.onRecieveResponse += (response) =>
			{
				object tmp;

				if (response.responseObject.param.TryGetValue("message", out tmp))
				{
					Alert.cautionDesc = tmp.ToString();

					Alert.onCloseCaution = () =>
					{
						this.forOtherGamePopup.Hide();
					};

					MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
				}

				// ローディングを閉じる.
				MonoSingleton<SceneManager>.instance.HideLoading();
			};

			request.isLoading = false;

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

			ProtocolManager.Request(request);
		}

		public void OnTapFOGPopupCloseButton()
		{
			// Clearing the event makes the next return tap close the scene.
			this.currentEventData = null;
			this.forOtherGamePopup.Hide();
		}

		public void OnTapReturnButton()
		{
			if (this.currentEventData == null)
			{
				this.OnTapCloseButton();
			}
			else
			{
				this.currentEventData = null;
				this.detailView.Hide();
				this.listView.Show();
			}
		}

		public void OnTapCloseButton()
		{
			// Removes this scene by the id on its own SceneRoot.
			MonoSingleton<SceneManager>.instance.RemoveScene(this.gameObject.GetComponent<SceneRoot>().sceneId);
		}
	}

	internal class CroProCampaignBannerPrefab : MonoBehaviour
	{
		[SerializeField]
		private UITexture texture;

		private System.Action<EventData> callback;

		private EventData data;

		/// <summary>
		/// Stores the event and callback that a tap will pass on, and sizes the banner to its
		/// texture.
		/// </summary>
		internal void Init(AssetBundleLoader loader, EventData data, System.Action<EventData> callback)
		{
			this.data = data;
			this.callback = callback;

			this.texture.mainTexture = loader.LoadObject(data.assetBundleName, data.assetObjName) as Texture2D;
			this.texture.MakePixelPerfect();
		}

		public void OnTapThis()
		{
			if (this.callback != null)
			{
				this.callback(this.data);
			}
		}
	}

	internal class CroProCampaignMissionPrefab : MonoBehaviour
	{
		[SerializeField]
		private MultiTypeIcon icon;

		[SerializeField]
		private UILabel missionLabel;

		[SerializeField]
		private UILabel rewardLabel;

		[SerializeField]
		private Commons.LongTap recieveButton;

		[SerializeField]
		private UILabel recieveButtonLabel;

		private MissionData data;

		private System.Action<MissionData> callback;

		internal void Init(BonusData.Loaders loaders, MissionData data, System.Action<MissionData> callback)
		{
			this.data = data;
			this.callback = callback;

			this.icon.Init(loaders, this.data.rewardData,false);
			this.icon.AddOnTapToShowDetail(false);
			this.missionLabel.text = this.data.missionDesc;
			this.rewardLabel.text = string.Format("{0}×{1}", this.data.rewardData.name, this.data.rewardData.num);
			// The button works only for a mission that is cleared and not yet rewarded; for the
			// label, rewarded takes priority over cleared.
			this.recieveButton.isEnabled = !this.data.isRewarded && this.data.isCleared;

			if (this.data.isRewarded)
			{
				this.recieveButtonLabel.text = Localization.Get("CRPR_MISSION_RECEIVED_REWARD");
			}
			else if (this.data.isCleared)
			{
				this.recieveButtonLabel.text = Localization.Get("CRPR_MISSION_ACHIEVED");
			}
			else
			{
				this.recieveButtonLabel.text = Localization.Get("CRPR_MISSION_NOT_ACHIEVED");
			}
		}

		public void OnTapReceiveButton()
		{
			if (this.callback != null)
			{
				this.callback(this.data);
			}
		}
	}
}
