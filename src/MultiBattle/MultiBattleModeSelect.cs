/*
 * Mode-selection panel shown through the MultiBattlePanel callbacks. IsReady always returns false.
 * It shows the connecting indicator, queues the banner bundle of the first event area if one
 * exists, and starts loading, and OnLoadAsset then calls OnShowReady. OnActive enables the
 * main-story button when normal areas exist and shows the first event's banner and remaining time.
 * It also picks the title sprite from roomType. Button presses set battleMode before area
 * selection or return to room selection, and OnInActive drops the banner texture.
 */
using UnityEngine;
using UniRx;

namespace MultiBattle {
	/// <summary>
	/// モード選択画面の管理クラス
	/// </summary>
	public class MultiBattleModeSelect : MultiBattlePanel {

		[SerializeField] private AssetBundleLoader loader;
		[SerializeField] private UISprite titleSprite;
		[SerializeField] private Commons.LongTap mainButton;
		[SerializeField] private Commons.LongTap eventButton;
		[SerializeField] private UITexture eventTexture;
		[SerializeField] private UILabel remainLabel;

		//****************************************
		// パネルに関する通知
		//****************************************
		// ロード完了
		public override bool IsReady() {
			loader.Clear();
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);

			// Only the first event area gets a banner loaded; later events are not shown.
			if(battleData.events.Count > 0) {
				loader.Add("multibattle/banner/" + battleData.events[0].areaid);
			}

			// Load is called even when no banner was queued.
			loader.Load(true);
			return false;
		}

		public override void OnLoadAsset() {
			this.OnShowReady();
		}

		// パネルを開けた時
		public override void OnActive() {
			MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);

			// 本篇ボタン
			mainButton.isEnabled = battleData.normals.Count > 0;

			// イベントボタン
			if(battleData.events.Count > 0) {
				AreaData data = battleData.events[0];
				eventButton.isEnabled = true;
				eventTexture.gameObject.SetActive(true);
				// The path must match the one queued in IsReady; the result is null if the loaded
				// object is not a Texture2D.
				eventTexture.mainTexture = loader.LoadObject("multibattle/banner/" + data.areaid, "N") as Texture2D;

				// The remaining-time text is appended to the localized prefix, and the label is
				// hidden when remain is empty.
				if(!string.IsNullOrEmpty(data.remain)) {
					remainLabel.gameObject.SetActive(true);
					remainLabel.text = Localization.Get("MULTI_BTL_REMAIN") + data.remain;
				}
				else {
					remainLabel.gameObject.SetActive(false);
				}
			}
			else {
				eventButton.isEnabled = false;
				eventTexture.gameObject.SetActive(false);
				remainLabel.gameObject.SetActive(false);
			}

			// タイトルスプライトの更新
			if(roomType == ROOMTYPE.PRIVATE) {
				titleSprite.spriteName = "multi_btn_friend";
			}
			else {
				titleSprite.spriteName = "multi_btn_other";
			}
		}

		// ボタンを押した
		public void OnPressButton(GameObject go) {
			// Unknown button names are ignored.
			switch(go.name) {
				case "normal":
					battleMode = BATTLEMODE.NORMAL;
					SetContent(CONTENT.AREASELECT, null);
					break;

				case "event":
					battleMode = BATTLEMODE.EVENT;
					SetContent(CONTENT.AREASELECT, null);
					break;

				case "return":
					SetContent(CONTENT.ROOMSELECT, null);
					break;
			}
		}

		// パネルを閉じた時
		public override void OnInActive() {
			// The banner reference is released when the panel closes, and OnActive sets it again
			// on the next opening.
			eventTexture.mainTexture = null;
		}
	}

}
