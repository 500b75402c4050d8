/*
 * Lets the player choose a gift recipient. Show stores the item and count and requests
 * "item/sendlist/"; the response becomes SendUser entries sorted by last play time, and their
 * character icons are loaded. OnLoadAsset then fills the scroll view. Picking a user opens a
 * confirmation, "yes" posts "item/sendexe/", and the result message's button name is forwarded to
 * onSendDone. itemData, itemCount and selectUser carry state across these asynchronous steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ItemList {
	//プレゼント送付先選択
	public class ItemSelectUserPopup : MonoBehaviour {
		public delegate void OnSendDone(object obj);
		public ItemSelectUserPopup.OnSendDone onSendDone;
		[SerializeField] private AssetBundleLoader   loader;
		[SerializeField] private UIScrollView        scrollView;
		[SerializeField] private UISlider            slider;
		[SerializeField] private GameObject          itemPrefab;
		[SerializeField] private ItemMessagePopup    messagePopup;
		[SerializeField] private UILabel             countLabel;

		private List<ItemListData.SendUser> items = new List<ItemListData.SendUser>();
		private CharacterIconAsset    iconAsset;
		private ItemListData.Item     itemData;
		private int                   itemCount;
		private ItemListData.SendUser selectUser;

		internal void Show(ItemListData.Item item, int count) {
			// Created once on first use and reused on later openings.
			if(iconAsset == null) {
				iconAsset = new CharacterIconAsset(loader);
			}
			itemData  = item;
			itemCount = count;
			//通信処理実装
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "item/sendlist/";
			service.onRecieveResponse += OnReceiveUserListResponse;
			// Ids and counts are sent as strings here.
			service.request.param.Add("mid", itemData.mid.ToString());
			service.request.param.Add("consume_num", itemCount.ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(show:true, loadingType:Loading.TYPE.CONNECT);
		}

		//送付先候補受信
		public void OnReceiveUserListResponse(ProtocolService.ProtocolServiceBase service) {
			items.Clear();
			IDictionary<string, object> bootParam = service.responseObject.param;
			object val;
			if(bootParam.TryGetValue("send_users", out val)) {
				foreach(var item in val as object[]) {
					items.Add(new ItemListData.SendUser(item as IDictionary<string, object>));
				}
			}
			//最終プレイ時間順に並び替える
			items.Sort((a, b) => Math.Sign(b.lastplay - a.lastplay));

			//アセットダウンロード
			loader.Clear();
			foreach(ItemListData.SendUser user in items) {
				// A mid of 0 requests no character icon.
				if(user.mid != 0) {
					iconAsset.AddLoadMasterId(user.mid);
				}
			}
			// The connect overlay stays up until OnLoadAsset hides it.
			loader.Load(true);
		}

		//アセットのロードが完了した時点で呼ばれる
		public void OnLoadAsset() {
			MonoSingleton<SceneManager>.instance.HideLoading();
			gameObject.SetActive(true);
			countLabel.text = Localization.Format("ITEM_MEMBER_FORMAT", items.Count);
			UIScrollContent script = scrollView.GetComponent<UIScrollContent>();
			script.ResetAll();
			script.onInitializeItem = OnInitializeItem;
			script.minIndex = 0;
			script.maxIndex = items.Count - 1;
			// At most 16 rows are created. With 40 users there are 16 rows and maxIndex is 39;
			// other indices are bound through OnInitializeItem by real index.
			int end = Math.Min(items.Count, 16);
			for(int i = 0; i < end; ++i) {
				GameObject obj = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				var itemObj = obj.GetComponent<ItemSendUser>();
				// The asset and tap callback are set before data is assigned.
				itemObj.asset = iconAsset;
				itemObj.onTapUser = OnClickSendUser;
				OnInitializeItem(obj, 0, i);
			}
			script.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx) {
			// Only assigns the data; ItemSendUser handles display.
			obj.GetComponent<ItemSendUser>().data = items[realIdx];
		}

		public void OnClickCancel() {
			gameObject.SetActive(false);
		}

		//送付先を選択したら確認ダイアログ
		public void OnClickSendUser(ItemSendUser user) {
			selectUser = user.data;
			// Rows without data are ignored.
			if(selectUser != null) {
				messagePopup.onClickButton = OnConfirm;
				messagePopup.Show(ItemMessagePopup.TYPE.CONFIRM, itemData, selectUser, itemCount);
			}
		}

		private void OnConfirm(object obj) {
			// Only the "yes" button sends, and only if a user is selected.
			if(obj.ToString() == "yes" && selectUser != null) {
				//送付する
				//通信処理実装
				ProtocolService.DefaultService service = new ProtocolService.DefaultService();
				service.url = "item/sendexe/";
				service.onRecieveResponse += OnReceiveExecResponse;
				service.request.param.Add("send_uid", selectUser.uid);
				service.request.param.Add("mid", itemData.mid.ToString());
				service.request.param.Add("consume_num", itemCount.ToString());
				service.isLoading = false;
				ProtocolManager.Request(service);
				MonoSingleton<SceneManager>.instance.ShowLoading(show:true, loadingType:Loading.TYPE.CONNECT);
			}
		}

		//送付結果
		public void OnReceiveExecResponse(ProtocolService.ProtocolServiceBase service) {
			MonoSingleton<SceneManager>.instance.HideLoading();
			messagePopup.onClickButton = OnResult;
			// The result message is shown without checking the response contents.
			messagePopup.Show(ItemMessagePopup.TYPE.RESULT, itemData, selectUser, itemCount);
		}

		private void OnResult(object obj) {
			if(onSendDone != null) {
				// Forwards the button name, which ItemList reloads on when it is "ok".
				onSendDone(obj);
			}
		}
	}

}
