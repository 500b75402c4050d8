/*
 * Lists the player's past tournament battles, grouped by entry type with one tab per type. IsReady
 * requests the history, OnReceiveBattleList parses it into listData and queues icons and
 * background, and OnActive shows only the tabs that have entries. UpdateList copies the selected
 * type's histories into histories, padded by an empty row at each end, and fills a scrolling grid
 * from it. Tapping a row replays that battle.
 */
namespace Tournament
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	//---------------------------------------------------------
	// TournamentBattleHistory
	//---------------------------------------------------------
	public class TournamentBattleHistory : TournamentPanel
	{
		/// <summary>
		/// Upper bound on item objects created for the grid; rows beyond it are filled through
		/// onInitializeItem.
		/// </summary>
		private static int CACHECOUNT = 8;

		[Serializable]
		public class ButtonInfo
		{
			public Commons.LongTap	button;
			public UISprite			mask;
		}

		[SerializeField] private AssetBundleLoader loader;
		[SerializeField] private List<Commons.LongTap> buttons = new List<Commons.LongTap>();
		[SerializeField] private UITexture bgTexture;
		[SerializeField] private UIScrollView scrollView;
		[SerializeField] private UIGrid grid;
		[SerializeField] private UISlider slider;
		[SerializeField] private GameObject historyItemPrefab;
		[SerializeField] private UITable buttonTable;

		private EventDelegate.Callback callback;
		private List<HistoryData> listData = new List<HistoryData>();
		private List<HistoryListData> histories = new List<HistoryListData>();
		private Vector3	defaultPos;
		private ENTRYTYPE entryType = ENTRYTYPE.NOENTRY;
		private CharacterIconAsset iconAsset;

		//-------------------------------------------------------------
		/*!
		* @brief	inherit from MonoBehaviour
		*/
		private void Awake()
		{
			// Saved so each list rebuild can return the scroll view to its starting position.
			defaultPos = scrollView.transform.localPosition;
			scrollView.restrictWithinPanel = true;
			scrollView.disableDragIfFits = true;
		}

		public override bool IsReady()
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "tournament/battle/history/";
			// The reply to this request arrives in OnReceiveBattleList.
			service.request.param.Add("total_count", tdata.my_status.area.total_count.ToString());
			service.request.param.Add("tid", Tournament.tournamentID);
			service.onRecieveResponse += OnReceiveBattleList;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			return false;
		}

		public void OnReceiveBattleList(ProtocolService.ProtocolServiceBase service)
		{
			if (iconAsset == null) {
				iconAsset = new CharacterIconAsset(loader);
			}
			loader.Clear();
			listData.Clear();
			object obj;
			if (service.responseObject.param.TryGetValue("battle_list", out obj)) {
				// A missing battle_list leaves listData empty, so every tab is hidden later.
				foreach (var item in obj as object[]) {
					listData.Add(new HistoryData(item as IDictionary<string, object>));
				}
			}
			foreach (var data in listData) {
				foreach (var history in data.history_list) {
					foreach (var user in history.user_list) {
						// Icons are requested for every user in every history across all types, so
						// switching tabs needs no further loading.
						iconAsset.AddLoadMasterId(user.mid);
					}
				}
			}
			loader.Add("common_bg/common_bg_7");
			loader.Load();
		}

		public void OnLoadAsset()
		{
            MonoSingleton<SceneManager>.instance.HideLoading();
			OnShowReady();
		}

		public override void OnActive()
		{
			// BGの設定
			bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_7", "bg") as Texture2D;

			// タブの設定
			entryType = ENTRYTYPE.NOENTRY;
			foreach (var button in buttons) {
				// Each tab button's GameObject name must be an integer ENTRYTYPE value; int.Parse
				// throws otherwise.
				ENTRYTYPE	buttonId = (ENTRYTYPE)(int.Parse(button.name));
				bool isActive = false;
				foreach (var data in listData) {
					if (data.type == buttonId && data.history_list.Count > 0) {
						// entryType becomes the first non-NOENTRY type, in button order, that has
						// entries. When none has any, it stays NOENTRY and the list holds only the
						// two empty rows.
						if (buttonId != ENTRYTYPE.NOENTRY && entryType == ENTRYTYPE.NOENTRY) {
							entryType = buttonId;
						}
						isActive = true;
						break;
					}
				}
				button.gameObject.SetActive(isActive);
			}
			buttonTable.Reposition();
			UpdateButton();
			UpdateList();
		}

		public void OnPressTab(Commons.LongTap obj)
		{
			ENTRYTYPE	type = (ENTRYTYPE)(int.Parse(obj.name));
			// Tapping the current tab does nothing, which avoids rebuilding the list.
			if (entryType == type) {
				return;
			}
			entryType = type;
			UpdateButton();
			UpdateList();
		}

		private void UpdateButton()
		{
			foreach (var button in buttons) {
				// 表示するければ背景が変わる
				if (button.gameObject.activeSelf) {
					ENTRYTYPE	buttonId = (ENTRYTYPE)(int.Parse(button.name));
					// The selected tab has all its children hidden while the others show theirs;
					// inactive buttons are left as they are.
					if (buttonId == entryType) {
						for (int j=0; j<button.transform.childCount; j++) {
							button.transform.GetChild(j).gameObject.SetActive(false);
						}
					} else {
						for (int j=0; j<button.transform.childCount; j++) {
							button.transform.GetChild(j).gameObject.SetActive(true);
						}
					}
				}
			}
		}

		private void UpdateList()
		{
			histories.Clear();
			// An empty row before and after the entries pads the list, so even an empty type has
			// two rows.
			histories.Add(new HistoryListData(null));
			foreach (var data in listData) {
				if (data.type != entryType) {
					continue;
				}
				foreach (var history in data.history_list) {
					histories.Add(history);
				}
			}
			histories.Add(new HistoryListData(null));

			scrollView.transform.localPosition = defaultPos;
			UIScrollContent content = grid.GetComponent<UIScrollContent>();
			content.ResetAll();
			content.onInitializeItem = OnInitializeItem;
			content.minIndex = 0;
			// realIndex runs from 0 to histories.Count - 1 and indexes histories directly in
			// OnInitializeItem.
			content.maxIndex = histories.Count <= 0 ? 0 : histories.Count - 1;

			int Length = Math.Min(histories.Count, CACHECOUNT);
			for (int i=0; i<Length; i++) {
				GameObject obj = NGUITools.AddChild(grid.gameObject, historyItemPrefab);
				TournamentHistoryItem item = obj.GetComponent<TournamentHistoryItem>();
				item.asset = iconAsset;
				item.onClick = OnReplayBattle;
				OnInitializeItem(obj, 0, i);
			}
			content.SortBasedOnScrollMovement();
			scrollView.enabled = true; // 無効になっていたら有効にしないとSetDraggery動かない
			scrollView.ResetPosition();
			// スライダー処理
			if (Length > 5) {
				slider.gameObject.SetActive(true);
				slider.value = 0;
			} else {
				slider.gameObject.SetActive(false);
				scrollView.enabled = false;
			}
		}

		public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
		{
			TournamentHistoryItem item = obj.GetComponent<TournamentHistoryItem>();
			item.data = histories[realIndex];
		}

		private void OnReplayBattle(TournamentHistoryItem item)
		{
			if (item == null) {
				return;
			}
			// Replays the battle identified by the row's no value.
			ReplayBattle(item.data.no);
		}

		public override void OnBattleFinished()
		{
			// Only the header and footer are restored; the list is left as it was built.
			MonoSingleton<SceneManager>.instance.ShowHeader();
			MonoSingleton<SceneManager>.instance.ShowFooter();
		}

		public void OnPressReturn()
		{
			SetContent(CONTENT.HOME);
		}
	}
}
