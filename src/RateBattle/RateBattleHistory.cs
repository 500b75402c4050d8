/*
 * Lists rate battle histories and replays one when tapped; fparam "top" shows the top battles,
 * anything else the player's own. IsReady picks the endpoint and title, sends the list request and
 * shows the loading screen. OnReceiveBattleList pads and stores the entries, queues character
 * icons and loads the background asset, and OnLoadAsset then hides loading and calls OnShowReady.
 * OnActive builds a recycled list of at most eight items. StartBattle fetches a replay by history
 * number, or reuses the one already fetched for the same item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace RateBattle
{
	public class RateBattleHistory : BattlePanel
	{
		public enum REPLAYMODE
		{
			NONE,
            NORMAL = 2,
		}

		[SerializeField]
		AssetBundleLoader loader;
		[SerializeField]
		UIScrollView scrollView;
		[SerializeField]
		UIGrid grid;
		[SerializeField]
		UISlider slider;
		[SerializeField]
		GameObject historyItemPrefab;
		[SerializeField]
		GameObject listPanel;
		[SerializeField]
		UILabel titleLabel;
        [SerializeField]
        SpineUtility spineEffect;

		private Vector3 defaultPos;
		/// <summary>
		/// Upper bound on the item objects OnActive creates, whatever the number of entries.
		/// </summary>
		private static int CACHECOUNT = 8;
		private CharacterIconAsset iconAsset;
		private RateBattleHistoryItem currentItem;
		private ColosseumData.HistoryData currentHistory;

		[Serializable]
		public class ButtonInfo
		{
			public Commons.LongTap button;
			public UISprite mask;
		}

		private BattleData.BattleDirection battleDirection;

		private REPLAYMODE replayMode;

		private ColosseumBattleList.TYPE itemtype;

		private ColosseumData.MyData myData;
		private List<ColosseumData.HistoryData> histories = new List<ColosseumData.HistoryData>();

		void Awake()
		{
			//スクロールバーを消すと端によるので、使用しない.
			this.scrollView.restrictWithinPanel = true;
			this.scrollView.disableDragIfFits = true;
		}

		/// <summary>
		/// Always returns false; setup continues in OnReceiveBattleList once the server answers.
		/// </summary>
		public override bool IsReady()
		{
            string type = this.fparam as string;
            string param;
            if (type == "top")
            {
                this.titleLabel.text = Localization.Get("RATE_BTL_TOPBATTLE");
                this.itemtype = ColosseumBattleList.TYPE.TOP;
                param = "rate/tophistory/";
            }
            else
            {
                this.titleLabel.text = Localization.Get("RATE_BTL_HISTORY");
                this.itemtype = ColosseumBattleList.TYPE.HISTORY;
                param = "rate/history/";
            }

			// The icon asset and the scroll view's resting position are set up only on the first
			// call. Later calls reuse them, and OnActive restores the position recorded then.
			if(this.iconAsset == null)
			{
				this.defaultPos = this.scrollView.transform.localPosition;

				this.iconAsset = new CharacterIconAsset(loader);
			}

			this.listPanel.gameObject.SetActive(true);

			var service = new ProtocolService.DefaultService();
			service.url = param;
			service.onRecieveResponse += this.OnReceiveBattleList;
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			return false;
		}

		public void OnReceiveBattleList(ProtocolService.ProtocolServiceBase service)
		{
			// Clearing the loader and the list first keeps entries and queued assets from an
			// earlier response from carrying over.
			this.loader.Clear();
			this.histories.Clear();

			object obj;
			if(service.responseObject.param.TryGetValue("hists", out obj))
			{
				//Historyのスクロールの為、先頭と最後に空データを入れる.ItemはNullの時には何も表示しない事に注意.
				this.histories.Add(new ColosseumData.HistoryData(null));
				foreach(var p in obj as object[])
				{
					var history = new ColosseumData.HistoryData(p as IDictionary<string, object>);

					if(history.left != null)
					{
						this.iconAsset.AddLoadMasterId(history.left.mid);
					}
					if(history.right != null)
					{
						this.iconAsset.AddLoadMasterId(history.right.mid);
					}

					this.histories.Add(history);
				}
				// Three received histories therefore give five entries; without a "hists" key the
				// list stays empty.
				this.histories.Add(new ColosseumData.HistoryData(null));
			}

			this.loader.Add("ratebattle/bghome");

			this.loader.Load(true);
		}

		public override void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0.0f);
			this.OnShowReady();
		}

		public override void OnActive()
		{
			this.gameObject.SetActive (true);
			this.replayMode = REPLAYMODE.NORMAL;
			this.currentItem = null;
			this.battleDirection = null;

            spineEffect.Create(
                SpineUtility.Load(new SpineUtility.SpineAssetDirect("ratebattle/bghome", "motion"), this.loader)
                , string.Empty);
            this.spineEffect.SetAnimation("UIback", true);
            this.spineEffect.sortingOrder = 1;
			this.scrollView.transform.localPosition = this.defaultPos;

			var content = grid.GetComponent<UIScrollContent>();
			content.ResetAll();
			content.onInitializeItem = this.OnInitializeItem;
			content.minIndex = 0;
			// maxIndex is the last entry index, or 0 when the list is empty.
			content.maxIndex = this.histories.Count <= 0 ? 0 : this.histories.Count - 1;

			// Three histories plus padding make five items, which hides the slider and disables
			// scrolling; only more than five items turn the slider on.
			var count = Math.Min(this.histories.Count, CACHECOUNT);
			for(var i=0;i<count;i++)
			{
				var obj = NGUITools.AddChild(this.grid.gameObject, this.historyItemPrefab);
				var item = obj.GetComponent<RateBattleHistoryItem>();

				item.asset = this.iconAsset;
				item.onClick = this.StartBattle;

				this.OnInitializeItem(obj, 0, i);
			}

			content.SortBasedOnScrollMovement();
			this.scrollView.enabled = true;

			this.scrollView.ResetPosition();

			if(count > 5)
			{
				this.slider.gameObject.SetActive(true);
				this.slider.value = 0.0f;
			}
			else
			{
				this.slider.gameObject.SetActive(false);
				this.scrollView.enabled = false;
			}
		}

		/// <summary>
		/// realIndex indexes histories directly, so index 0 and the last index are the padding
		/// entries.
		/// </summary>
		public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
		{
			var item = obj.GetComponent<RateBattleHistoryItem>();
			item.type = this.itemtype;
			item.data = this.histories[realIndex];
		}

		/// <summary>
		/// A repeat tap on the same item with the same history replays the cached direction without
		/// a request. Any other tap resets the cache and asks the server for the replay by its
		/// history number.
		/// </summary>
		private void StartBattle(RateBattleHistoryItem item)
		{
			if(item == null) return;

			//再度再生で詳細を造る
			if(this.currentItem == item && this.currentHistory == item.data && this.battleDirection != null)
			{
				this.ExecuteBattle(this.battleDirection);
			}
			else
			{
				this.currentItem = item;
				this.currentHistory = item.data;
				this.battleDirection = null;

				var service = new ProtocolService.DefaultService();
				service.url = "rate/replay/";
				service.request.param.Add("no", item.data.no.ToString());
				service.onRecieveResponse += this.OnReceiveBattleData;
				ProtocolManager.Request(service);
			}
		}

		public void OnReceiveBattleData(ProtocolService.ProtocolServiceBase service)
		{
			object obj;
			// The replay runs only when status is "0" and a battle is present. Otherwise nothing
			// happens and battleDirection stays null, so the next tap requests it again.
			if(service.responseObject.param.TryGetValue("status", out obj) && obj.ToString() == "0")
			{
				if(service.responseObject.param.TryGetValue("battle", out obj))
				{
					this.battleDirection = new BattleData.BattleDirection(obj as IDictionary<string, object>);
					this.ExecuteBattle(this.battleDirection);
				}
			}
		}

        /// <summary>
        /// After a replay the header and footer stay hidden.
        /// </summary>
        public override void OnBattleFinished()
        {
            MonoSingleton<SceneManager>.instance.ShowHeader(false);
            MonoSingleton<SceneManager>.instance.ShowFooter(false);
        }

		public void OnPressReturn()
		{
			this.SetContent(CONTENT.HOME);
		}
	}
}
