/*
 * Panel for creating a multi-battle room. IsReady starts loading the area banner and returns
 * false, OnLoadAsset reports readiness through OnShowReady, and OnActive fills in the banner, the
 * level title and the saved room name. The create button checks the name for NG words and for a
 * 20-character limit, then sends a create request with the room type, area and level. On success
 * the room status is stored and the panel switches to battle-ready content; on failure the
 * server's error is shown and the panel stays.
 */
using UnityEngine;
using Commons;

namespace MultiBattle {
	/// <summary>
	/// ルーム作成PANEL
	/// </summary>
	public class MultiBattleRoomCreate : MultiBattlePanel {

		/// <summary>
		/// ローダー
		/// </summary>
		[SerializeField]
		private AssetBundleLoader loader;

		/// <summary>
		/// バナー画像
		/// </summary>
		[SerializeField]
		private UITexture texture;

		/// <summary>
		/// タイトル画像
		/// </summary>
		[SerializeField]
		private UISprite titleSprite;

		/// <summary>
		/// 部屋名
		/// </summary>
		[SerializeField]
		private UIInputEx nameInput;

		/// <summary>
		/// 作成ボタン
		/// </summary>
		[SerializeField]
		private LongTap execButton;

		/// <summary>
		/// ロードチェック
		/// </summary>
		public override bool IsReady() {
			loader.Clear();

			// バナー画像読み込み
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			// The banner path depends on the area id; OnActive reads the same path with the "L"
			// key once loading is done.
			loader.Add("multibattle/banner/" + areaData.areaid.ToString());

			// リソースのロード
			loader.Load(true);
			// Always false here; readiness comes later through OnLoadAsset.
			return false;
		}

		/// <summary>
		/// ロード完了通知を受ける
		/// </summary>
		public override void OnLoadAsset() {
			OnShowReady();
		}

		/// <summary>
		/// 入力イベント
		/// </summary>
		public void OnChangeName() {
			roomName = nameInput.value;
			// Create is enabled only for a non-empty name; the content checks run when it is
			// pressed.
			execButton.isEnabled = roomName.Length > 0;
		}

		/// <summary>
		/// 表示時のコールバック
		/// </summary>
		public override void OnActive() {
			MonoSingleton<SceneManager>.instance.HideLoading(0f);

			texture.mainTexture = loader.LoadObject("multibattle/banner/" + areaData.areaid.ToString(), "L") as Texture2D;
			// "{0:00}" pads the level to two digits: level 3 gives "multi_imgtxt_03", and no
			// battleLevel gives "multi_imgtxt_00".
			titleSprite.spriteName = string.Format("multi_imgtxt_{0:00}", battleLevel == null ? 0 : battleLevel.level);
			titleSprite.MakePixelPerfect();
			// Restores the name already held in roomName when the panel shows again.
			nameInput.value = roomName;
			execButton.isEnabled = roomName.Length > 0;
		}

		/// <summary>
		/// 作成ボタン押下
		/// </summary>
		public void OnPressButton(GameObject go) {
			// Buttons are told apart by GameObject name; any name other than "return" acts as
			// create.
			switch (go.name) {
				case "return": {
						SetContent(CONTENT.TYPESELECT);
					}
					break;
				default: {
						roomName = nameInput.value;
						if (!string.IsNullOrEmpty(roomName)) {
							//NGワードのチェック
							if (MonoSingleton<DataManager>.instance.FindNGWord(roomName)) {
								Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
								MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
								return;
							}
							//文字数チェック
							if (roomName.Length > 20) {
								Alert.cautionDesc = Localization.Get("MULTI_BTL_NAME_WITHIN");
								MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
								return;
							}
						}

						// An empty name sends nothing and shows no alert.
						if (roomName.Length > 0) {
							var service = new ProtocolService.DefaultService();
							service.url = "multibattle/room/create/";
							service.onRecieveResponse += OnReceiveProtocol;
							service.request.param.Add("type", ((int)roomType).ToString());
							service.request.param.Add("areaid", areaData.areaid.ToString());
							// With no battleLevel, level is sent as an empty string.
							service.request.param.Add("level", battleLevel == null ? string.Empty : battleLevel.level.ToString());
							service.request.param.Add("name", roomName);
							service.isLoading = false;
							ProtocolManager.Request(service);

							MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
						}
					}
					break;
			}
		}

		/// <summary>
		/// 作成通知を受ける
		/// </summary>
		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service) {
			MonoSingleton<SceneManager>.instance.HideLoading(0f);

			var roomInfo = new MultiBattle.RoomInfo(service.responseObject.param);
			// Only SUCCESS moves on to battle-ready; any other code shows err_info and keeps this
			// panel.
			if (roomInfo.rcode == MasterDataTable.BattleMutiRoomCode.SUCCESS) {
				roomStatus = roomInfo.status;
				SetContent(CONTENT.BATTLEREADY);
			}
			else {
				// エラー表示
				MultiBattlePopup.ShowAlert(roomInfo.err_info, null);
			}
		}

		/// <summary>
		/// 非表示時のコールバック
		/// </summary>
		public override void OnInActive() {
			// Drops the banner texture when the panel is hidden; OnActive assigns it again from
			// the loader.
			texture.mainTexture = null;
		}
	}
}
