/*
 * Lists the rooms the player is invited to. Show requests the invite list, OnReceiveProtocol
 * builds RoomData entries and queues each room's favorite character icon on the shared loader, and
 * OnLoadAsset fills a scroll list backed by a limited pool of item objects. Tapping a room changes
 * to the multi-battle scene's battle-ready content for that room id. The cancel button sends a
 * refusal, clears the scene manager's multiAlert flag and closes the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Commons;

namespace MultiBattle {

	/// <summary>
	/// 招待ルーム一覧PANEL
	/// </summary>
	public class MultiBattlePopupInvite : MultiBattlePopupBase {

		/// <summary>
		/// 起動時パラメータ
		/// </summary>
		public class Param {
		}

		/// <summary>
		/// ローダー
		/// </summary>
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private GameObject itemPrefab;

		[SerializeField]
		private UISlider slider;

		/// <summary>
		/// 初期化用
		/// </summary>
		private Param bootParam;

		/// <summary>
		/// アイコン
		/// </summary>
		private CharacterIconAsset iconAsset = null;

		/// <summary>
		/// 表示内容
		/// </summary>
		private List<RoomData> contents = new List<RoomData>();

		/// <summary>
		/// 起動
		/// </summary>
		public override void Show(object param, UIPopup.Callback callback) {
			onClose = callback;
			bootParam = param as Param;
			// Param holds no data, but a Param instance is still required; anything else closes
			// the popup with null.
			if (bootParam == null) {
				Close(null);
				return;
			}

			// ルーム情報取得
			var service = new ProtocolService.DefaultService();
			service.url = "multibattle/invite/list/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		/// <summary>
		/// 情報を取得
		/// </summary>
		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service) {
			if (iconAsset == null) {
				iconAsset = new CharacterIconAsset(loader);
			}
			// Cleared before queueing so only this response's icons load.
			loader.Clear();

			contents.Clear();
			if (service.responseObject.param.TryGetValue("rooms", out object obj)) {
				object[] array = obj as object[];
				foreach (object tmp in array) {
					IDictionary<string, object> data = tmp as IDictionary<string, object>;
					var temp = new RoomData(data);
					// A room whose favorite has mid 0 loads no icon but is still listed.
					if (temp.favorite.mid != 0) {
						iconAsset.AddLoadMasterId(temp.favorite.mid);
					}
					contents.Add(temp);
				}
			}

			// リソースのロード
			loader.Load(true);
		}

		/// <summary>
		/// ロード完了通知を受ける
		/// </summary>
		public void OnLoadAsset() {
			MonoSingleton<SceneManager>.instance.HideLoading(0f);
			gameObject.SetActive(true);

			UpdateList();
		}

		/// <summary>
		/// リスト更新
		/// </summary>
		private void UpdateList() {
			UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();

			scrollView.restrictWithinPanel = true;
			content.onInitializeItem = OnInitializeItem;
			content.minIndex = 0;
			// With no rooms, maxIndex becomes -1.
			content.maxIndex = contents.Count - 1;
			// At most 16 row objects are made. Rooms beyond those are reached through
			// onInitializeItem calls whose realIdx runs from minIndex to maxIndex; for example, 40
			// rooms still use 16 children.
			int count = Math.Min(contents.Count, 16);
			for (int i = 0; i < count; i++) {
				var child = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				var script = child.GetComponent<MultiBattleInviteRoomItem>();
				script.asset = iconAsset;
				script.onClick = OnClickItem;
				// Each starting child i is filled with room i directly.
				OnInitializeItem(child, 0, i);
			}
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value = 0f;

			base.Show(onClose);
		}

		/// <summary>
		/// 項目表示初期化
		/// </summary>
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx) {
			var item = obj.GetComponent<MultiBattleInviteRoomItem>();
			// realIdx indexes contents directly, so it must stay within the minIndex..maxIndex
			// range set in UpdateList.
			item.data = contents[realIdx];
		}

		/// <summary>
		/// 項目タップ
		/// </summary>
		private void OnClickItem(MultiBattleInviteRoomItem item) {
			// A row with no data does nothing when tapped.
			if (item.data != null) {
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MultiBattle, new BootParam(MultiBattlePanel.CONTENT.BATTLEREADY, item.data.roomid.ToString()));
			}
		}

		/// <summary>
		/// 辞退ボタン押下
		/// </summary>
		public void OnPressCancel() {
			var service = new ProtocolService.DefaultService();
			service.url = "multibattle/invite/refuse/";
			service.onRecieveResponse += OnReceiveCancel;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		/// <summary>
		/// 辞退を受け取る
		/// </summary>
		public void OnReceiveCancel(ProtocolService.ProtocolServiceBase service) {
			MonoSingleton<SceneManager>.instance.HideLoading(0f);
			// Clears multiAlert only after the server answers the refusal, then closes with an
			// empty string.
			MonoSingleton<SceneManager>.instance.multiAlert = false;
			Close(string.Empty);
		}

		/// <summary>
		/// 閉じるボタン押下
		/// </summary>
		public void OnPressClose() {
			Close(string.Empty);
		}
	}
}
