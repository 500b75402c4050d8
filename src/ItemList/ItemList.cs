/*
 * Runs the item list screen. On scene start it clears loaded assets and requests "item/". Each
 * entry of the response's "items" array becomes an Item, the items are sorted by master sort
 * value, and each item's illustration bundle is queued. When the loader reports completion,
 * OnLoadItemAsset builds one row per item. A tapped row opens the gift popup, the announcement web
 * view scene or the detail popup, in that order of precedence. Using an item posts "item/use/" and
 * writes the returned flag and remaining count into the matching Item and its row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ItemList {
	public class ItemList : MonoBehaviour {
		[SerializeField] private AssetBundleLoader      loader;
		[SerializeField] private GameObject             main;
		[SerializeField] private GameObject             itemPrefab;
		[SerializeField] private GameObject             listBase;
		[SerializeField] private UIScrollView           scrollView;
		[SerializeField] private UILabel                numLabel;
		[SerializeField] private ItemListDetailPopup    detailPopup;
		[SerializeField] private ItemGiftDetailPopup    giftPopup;

		private BonusData.Loaders         loaders;
		private List<ItemListData.Item>   items = new List<ItemListData.Item>();

		private void Awake() {
			// Kept hidden until the queued assets finish loading; OnLoadItemAsset turns it back
			// on.
			main.gameObject.SetActive(false);
			loaders = new BonusData.Loaders(loader);
			// The detail popup's use button ends up in OnClickUseItem here, which sends the use
			// request.
			detailPopup.onClickUseItem = OnClickUseItem;
			detailPopup.gameObject.SetActive(false);
			giftPopup.gameObject.SetActive(false);
		}

		public void OnStartScene(object param) {
			ReloadList();
		}

		//リスト再読込
		private void ReloadList() {
			//アセット解放
			loader.Clear();
			//通信処理実装
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "item/";
			// The list stays hidden while the request and the downloads run; OnLoadItemAsset shows
			// it again.
			listBase.SetActive(false);
			service.onRecieveResponse += OnReceiveResponse;
			service.isLoading = false;
			ProtocolManager.Request(service);
			// The connect overlay is not hidden on response but only in OnLoadItemAsset, so it
			// covers both the request and the asset download.
			MonoSingleton<SceneManager>.instance.ShowLoading(show:true, loadingType:Loading.TYPE.CONNECT);
		}

		//通信結果受信
		public void OnReceiveResponse(ProtocolService.ProtocolServiceBase service) {
			IDictionary<string, object> bootParam = service.responseObject.param;

			//アイテムリスト作成＆ソート
			items.Clear();
			object val;
			// Without an "items" key the list stays empty, but the loader still runs, so the
			// screen opens with a count of 0.
			if(bootParam.TryGetValue("items", out val)) {
				//全アイテムデータを列挙
				List<ItemListData.Item> all = new List<ItemListData.Item>();
				foreach(var item in val as object[]) {
					// Each Item constructor also registers its icon with loaders.itemAsset, so
					// parsing must finish before loader.Load.
					all.Add(new ItemListData.Item(loaders, item as IDictionary<string, object>));
				}
				//ソートして新しいリストに追加
				foreach(var x in all.OrderBy(i => i.sort)) {
					// OrderBy is a stable sort, so items with equal sort values keep the server's
					// order.
					items.Add(x);
					// A mid of 12 queues "item_illust/12"; the detail popup later reads "N.png"
					// from this same bundle.
					loader.Add("item_illust/" + (int)x.mid);
				}
			}

			// EventDelegate.Set replaces earlier callbacks, so repeated reloads do not stack
			// OnLoadItemAsset handlers.
			EventDelegate.Set(loader.onLoad, OnLoadItemAsset);
			loader.Load(true);
		}

		//アセットダウンロード完了.
		public void OnLoadItemAsset() {
			main.gameObject.SetActive(true);
			UIScrollContent script = scrollView.GetComponent<UIScrollContent>();
			script.ResetAll();
			script.onInitializeItem = OnInitializeItem;
			script.minIndex = 0;
			// With no items this becomes -1, leaving the scroll content an empty index range.
			script.maxIndex = items.Count - 1;
			// One row is created per item, with no cap, and bound through the same delegate the
			// scroll content uses.
			for(int i = 0; i < items.Count; ++i) {
			GameObject obj = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
			OnInitializeItem(obj, 0, i);
			}
			listBase.SetActive(true);
			// Called only after all rows exist, so the ordering covers every row.
			script.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			numLabel.text = items.Count.ToString();
			MonoSingleton<SceneManager>.instance.HideLoading();
		}

		//ScrollViewのデリゲート
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx) {
			// realIdx indexes items directly and must lie in 0..Count-1.
			ItemListData.Item data = items[realIdx];
			ItemListPrefab prefab = obj.GetComponent<ItemListPrefab>();
			prefab.Init(loaders, data);
			prefab.onClick = OnClickPresent;
		}

		//各アイテムタップ時
		internal void OnClickPresent(ItemListData.Item data) {
			// The gift flag is checked first, so a gift item with an announce URL still opens the
			// gift popup.
			if(data.is_gift) {
				//プレゼント用
				giftPopup.onSendDone = OnSendDone;
				giftPopup.Show(loaders, data);
				return;
			}

			//お知らせ画面用
			if(!string.IsNullOrEmpty(data.announceUrl)) {
				SceneManager manager = MonoSingleton<SceneManager>.instance;
				SceneId sceneId = (SceneId)SceneIdDefinition.SceneId.SCENE_ID_ANNOUNCE_WEB_VIEW;
				AnnounceWebView.BootParam param = new AnnounceWebView.BootParam();
				param.url = data.announceUrl;
				// The announcement scene is added on top of this one, so the list stays behind it.
				manager.AddScene(sceneId, param);
				return;
			}

			//それ以外のアイテム用
			detailPopup.Init(loaders, data);
		}

		public void OnSendDone(object obj) {
			// Only the exact result "ok" reloads; any other result leaves the list as it is.
			if(obj.ToString() == "ok") {
				ReloadList();
			}
		}

		//詳細ポップアップを閉じる処理
		public void OnClickDetailPopup() {
			detailPopup.gameObject.SetActive(false);
		}

		public void OnClickCancel() {
			// Removes this screen by the scene id on its own SceneRoot; OnClickReturn does the
			// same.
			SceneId    sceneId = this.GetComponent<SceneRoot>().sceneId;
			MonoSingleton<SceneManager>.instance.RemoveScene(sceneId);
		}

		public void OnClickReturn() {
			OnClickCancel();
		}

		//使用ボタンタップ時
		internal void OnClickUseItem(ItemListData.Item data) {
			//通信処理実装
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "item/use/";
			service.request.param.Add("mid", data.mid);
			// Every use consumes exactly one, which the confirm view's before/after counts also
			// assume.
			service.request.param.Add("consume_num", 1);
			service.onRecieveResponse += OnReceiveUsedResponse;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(show:true, loadingType:Loading.TYPE.CONNECT);
		}

		//使用後の通信結果受信
		public void OnReceiveUsedResponse(ProtocolService.ProtocolServiceBase service) {
			SceneManager sceneManager = MonoSingleton<SceneManager>.instance;
			sceneManager.HideLoading();
			IDictionary<string, object> bootParam = service.responseObject.param;
			object  val;
			bool is_enable = false;
			int  remains = 0;
			if(bootParam.TryGetValue("is_enable", out val)) {
				// Only the value 1 counts as enabled.
				is_enable = int.Parse(val.ToString()) == 1;
			}
			if(bootParam.TryGetValue("remains", out val)) {
				remains = int.Parse(val.ToString());
			}
			// The result is applied only when the response echoes "mid"; otherwise the detail
			// popup gets no result view.
			if(bootParam.TryGetValue("mid", out val)) {
				long mid = long.Parse(val.ToString());
				//詳細ポップアップに結果を表示
				detailPopup.ShowResult(is_enable, remains);
				//ローカルデータにも結果を保存する
				Func<ItemListData.Item, bool> pred = (target) => target.mid == mid;
				// Every item with this mid is updated, not only the first.
				var result = items.Where(pred).ToList();
				foreach(var x in result) {
					x.is_enable = is_enable;
					x.num = remains;
					//リストにも結果を反映
					foreach(var obj in scrollView.GetComponentsInChildren<ItemListPrefab>()) {
						if(obj.EqualMid(mid)) {
							obj.Init(loaders, x);
							break;
						}
					}
				}
			}
		}
	}

}
