/*
 * Drives the link-field screen. Init requests the party endpoint, stores the returned status in
 * the shared LinkFieldData and queues assets on the shared AssetBundleLoader; once the loader
 * fires onLoad, it reloads the grid, effects and history and marks the view ready. Update then
 * polls the status endpoint every data.interval seconds while no popup or sub-view is open,
 * throttles the manual reload button, and counts down the ticket recovery timer locally. Tapping a
 * grid cell stores it in selectGrid and opens the battle confirm view, whose callback sends the
 * battle request and starts the battle after its assets load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LinkField;

namespace LinkField
{
	/// <summary>
	/// LinkField用のView
	/// LinkFieldPrefabは必要数だけ生成し使いまわす
	/// </summary>
	public class LinkFieldMainView : MonoBehaviour
	{
		// クラス外から参照
		internal bool isInited //読み込みが完了しているかどうか
		{
			// Lets other classes skip work until Init's first asset-load callback has finished.
			get { return _isInited; }
		}

		/// <summary>
		/// Set to true only at the end of the init load callback and never reset in this class.
		/// </summary>
		private bool _isInited;
		/// <summary>
		/// Set when a status request is sent and cleared in its response handler, so OnReload
		/// ignores calls while a request is in flight.
		/// </summary>
		private bool isReloadingNow; //データをリロード中かどうか

		// 各コンポーネント
		[SerializeField]
		private LinkFieldFirstView firstView;
		[SerializeField]
		internal BattleLoader battleLoader;
		[SerializeField]
		private LinkFieldBattleConfirm battleConfirmView;
		[SerializeField]
		private LinkFieldBattleResult battleResultView;
		[SerializeField]
		private LinkFieldBgSprites bgSprites;
		[SerializeField]
		private LinkFieldHeader header;
		[SerializeField]
		private LinkFieldHistoryListView historyListView;
		[SerializeField]
		private LinkFieldChatView chatView;

		// チケット関連の情報
		[SerializeField]
		private GameObject ticketExistGroup; //チケット所持している場合のゲームオブジェクト
		[SerializeField]
		private GameObject ticketNoneGroup; //チケット未所持の場合のゲームオブジェクト
		[SerializeField]
		private UILabel ticketNumLabel;
		[SerializeField]
		private UILabel ticketRecoveryTimeLabel;

		// ボタンなど
		[SerializeField]
		private Commons.LongTap reloadButton; //リロードのボタン
		[SerializeField]
		private UIWidget reloadButtonChildA; //リロードボタンの不透明度があるオブジェクター1
		[SerializeField]
		private UIWidget reloadButtonChildB; //リロードボタンの不透明度があるオブジェクター2

		// メイングリッド
		[SerializeField]
		private LinkFieldGridParent mainField;

		// 新Sparkを落とした際のエフェクト管理オブジェクト
		[SerializeField]
		private LinkFieldEffectSpineManager effectSpineManager;

		// 受け取ったAssetBundleLoader
		private AssetBundleLoader loader;
		// 受け取ったLinkFIeldData
		private LinkFieldData data;

		// ボス撃破時の音声
		private AudioClip cpBossVoice;

		/// <summary>
		/// 再読込できるまでのインターバル
		/// </summary>
		private float clickInterval;

		/// <summary>
		/// 最新情報を参照・反映させるまでの経過時間を保存
		/// </summary>
		private float timeElapsed;

		/// <summary>
		/// チケットリカバリーまでの秒数
		/// </summary>
		private double ticketRecoverySecond;

		/// <summary>
		/// 選択したグリッド
		/// </summary>
		private LinkFieldGridChildPrefab selectGrid;

		#region 初期化.再読込・返信ボタンを押下

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="loader">AssetBundleLoader</param>
		/// <param name="data">受け取るLinkFieldのデータ</param>
		internal void Init(AssetBundleLoader loader, LinkFieldData data)
		{
			// The reload and battle handlers below reuse this same loader and data instance, and
			// ReloadStatus updates data in place.
			this.loader = loader;
			this.data = data;

			// ボスや探索地点の新Spark演出が完了した時のイベント関数を登録
			effectSpineManager.onFinishSparkFall = (effect) =>
			{
				// Runs when a falling spark animation ends: the bonus spark is hidden and only the
				// affected cell is redrawn, not the whole field.
				mainField.HideBonusSparkObject();
				mainField.UpdateSingleGrid(effect, data);
			};

			// 新Sparkの演出を再生可能かの確認が完了したイベント関数を登録
			effectSpineManager.onReloadMainView = () =>
			{
				// Once the response code is FINISHED, the grid is reloaded without a tap handler,
				// so cells can no longer open the battle confirm view.
				if (data.rCode == LinkFieldData.RESPONSE_CODE.FINISHED)
				{
					mainField.Reload(data.status.nowField, data.status);
				}
				else
				{
					mainField.Reload(data.status.nowField, data.status, OnTapLinkFieldPrefab);
				}

				bgSprites.Reload(loader, data);
				header.Reload(data);
				ticketNumLabel.text = data.status.ticketNum.ToString();
				// The history list is given nowField - 1, e.g. field 3 passes 2.
				historyListView.Reload(data.status.nowField - 1);
			};

			// 通信中
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

			//初期化
			var service = new ProtocolService.DefaultService();
			service.url = "linkfield/party/";
			service.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response)
			{
				// The status is refreshed first so the AddAsset calls below queue assets from the
				// new data.
				data.ReloadStatus(response.responseObject.param);

				mainField.AddAsset(loader, data);
				battleConfirmView.Init(loader, response.responseObject.param);
				battleConfirmView.onExecuteBattle = OnExecuteBattle;
				effectSpineManager.AddAsset(loader, data);
				chatView.AddAsset(loader, data);
				
				// 画像読み込み終了処理
				loader.onLoad.Add(new EventDelegate(delegate ()
				{
					chatView.OnLoadAsset();
					// Clearing the list inside the callback keeps this init handler from running
					// again when OnReload or a battle calls loader.Load later.
					loader.onLoad.Clear();
					mainField.OnLoadAsset();
					// Here the grid gets no tap handler; cells receive OnTapLinkFieldPrefab only
					// through the onReloadMainView callback registered above.
					mainField.Reload(data.status.nowField, data.status);
					effectSpineManager.OnLoadAsset();
					Reload(data);
					historyListView.Init(data.status.nowField - 1, () =>
					{
						historyListView.HideReloadButtonGroup();
						Reload(data); // myFieldから来た場合
					});
					// Update does nothing until this flag is set, so polling and timers start only
					// after the first load completes.
					_isInited = true;
					firstView.Hide();
					MonoSingleton<SceneManager>.instance.HideLoading();
				}));
				// The completion handler is registered before Load so it is in place when loading
				// finishes.
				loader.Load();
			};
			ProtocolManager.Request(service);
		}

		/// <summary>
		/// 新Sparkを通常のSpark用の値で再リロードする
		/// </summary>
		/// <param name="data"></param>
		internal void Reload(LinkFieldData data)
		{ // ここでは反映後のレスポンスは反映しない
			// Only forwards to the effect manager; the grid and header refresh through its
			// onReloadMainView callback.
			effectSpineManager.Reload(data);
		}

		#endregion

		#region 返信ボタン

		internal delegate void OnTapDelegate();

		/// <summary>
		/// Set by the owner; OnTapReturnButton calls it only when it is not null.
		/// </summary>
		internal OnTapDelegate onTapReturnButton;

		/// <summary>
		/// 返信ボタンをタップした時
		/// </summary>
		public void OnTapReturnButton()
		{
			if (onTapReturnButton != null)
			{
				onTapReturnButton();
			}

			// The effect object is deactivated after the callback so spark animations stop when
			// leaving the screen.
			effectSpineManager.gameObject.SetActive(false);
		}

		#endregion

		#region 再読込
		/// <summary>
		/// リロードボタンをタップした時
		/// </summary>
		public void OnTapReloadButton()
		{
			// A manual reload is allowed only when no overlay is open; otherwise, if the history
			// list shows an older field, the tap goes to the history list instead.
			if (isEnableReload)
			{
				// clickInterval works as a cooldown set to data.update seconds and counted down in
				// Update; e.g. update 5 blocks taps and dims the button for about 5 seconds.
				if (clickInterval > 0) return;
				clickInterval = data.update;
				OnReload();
			} else if (historyListView.isShownOldField)
			{
				historyListView.OnTapReloadButton();
			}
		}
		/// <summary>
		/// リロードする(※カウントは消費しない)
		/// </summary>
		internal void OnReload()
		{
			if (isReloadingNow) return;

			// Resetting here, on response and after the load restarts the automatic poll timer, so
			// the next poll is measured from when the new data appears.
			timeElapsed = 0;
			var service = new ProtocolService.DefaultService();
			service.url = "linkfield/status/";
			service.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response)
			{
				timeElapsed = 0;
				data.ReloadStatus(response.responseObject.param);
				loader.onLoad.Add(new EventDelegate(delegate ()
				{
					timeElapsed = 0;
					loader.onLoad.Clear();
					Reload(data);
				}));
				loader.Load();
				// Cleared as soon as the response arrives, before its assets finish loading.
				isReloadingNow = false;
			};
			ProtocolManager.Request(service);
			// Set after Request is sent; until the response handler clears it, further calls from
			// Update or the button are ignored.
			isReloadingNow = true;
		}
		#endregion

		/// <summary>
		/// リロードできる状態かどうかを取得
		/// </summary>
		private bool isEnableReload
		{
			// Each term is an overlay or sub-view; both manual and automatic reloads need all of
			// them to be closed or inactive.
			get { return !chatView.isActivatedLogPopup && !historyListView.isOpened && !historyListView.isShownOldField && !battleConfirmView.gameObject.activeSelf && !battleResultView.gameObject.activeSelf && !firstView.gameObject.activeSelf; }
		}

		void Update()
		{
			if (!isInited) return;

			// 最新情報を参照する処理
			if (isInited && data.interval > 0)
			{
				// Accumulates only while data.interval is positive, so an interval of 0 disables
				// polling; time keeps growing while an overlay is open, so a poll fires on the
				// first frame after it closes.
				timeElapsed += Time.deltaTime;
				if (isEnableReload && timeElapsed >= data.interval)
				{
					OnReload();
				}
			}

			// リロード可能になるまでの処理
			if (clickInterval > 0) clickInterval -= Time.deltaTime;
			reloadButton.isEnabled = clickInterval <= 0;
			// Both child widgets show 50% alpha while the cooldown runs and full alpha when
			// enabled.
			reloadButtonChildA.alpha = reloadButtonChildB.alpha = reloadButton.isEnabled ? 1.0f : 0.5f;

			// チケットがまだあるかどうかで表示を切り替え
			if (data.status.ticketNum == 0)
			{
				if (ticketExistGroup.activeSelf) ticketExistGroup.SetActive(false);
				if (!ticketNoneGroup.activeSelf) ticketNoneGroup.SetActive(true);

				// Zero marks the countdown as not started: the first frame with no tickets copies
				// the server's remaining seconds and skips the rest of that frame.
				if (ticketRecoverySecond == 0)
				{
					ticketRecoverySecond = data.status.ticketRecoverySecond;
					return;
				}

				ticketRecoverySecond -= Time.deltaTime;
				if (ticketRecoverySecond <= 0)
				{
					// When the countdown ends, the label shows 1 and SetDummyTicketNum changes the
					// local status without a server request; resetting to 0 makes the next
					// zero-ticket period reload the server value.
					ticketNumLabel.text = "1";
					data.status.SetDummyTicketNum();
					ticketRecoverySecond = 0;
				}
				else
				{
					ticketRecoveryTimeLabel.text = Utility.ConvertToTextFromSecond(ticketRecoverySecond > 0 ? ticketRecoverySecond : 0);
				}
			}
			else
			{
				if (!ticketExistGroup.activeSelf) ticketExistGroup.SetActive(true);
				if (ticketNoneGroup.activeSelf) ticketNoneGroup.SetActive(false);
			}
		}

		/// <summary>
		/// バトル実行する
		/// </summary>
		/// <param name="selectPartyId"></param>
		/// <param name="playBossEffectCallback"></param>
		private void OnExecuteBattle(int selectPartyId, Action<Action> playBossEffectCallback)
		{
			// Sends the chosen party, the current field and the grid number stored by the last
			// OnTapLinkFieldPrefab.
			var service = new ProtocolService.DefaultService();
			service.url = "linkfield/battle/";
			service.requestObject.param.Add("pid", selectPartyId);
			service.requestObject.param.Add("field", data.status.nowField);
			service.requestObject.param.Add("grid", selectGrid.no);

			service.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response)
			{
				var res = response.responseObject.param;
				mainField.HideBonusSparkObject();
				data.ReloadStatus(res);

				// バトルができない場合は、Alertで警告を出しリロードさせる
				if (data.rCode != LinkFieldData.RESPONSE_CODE.OK)
				{
					string cautionDesc = string.Empty;

					switch (data.rCode)
					{
						case LinkFieldData.RESPONSE_CODE.FINISHED:	// バトル終了
							battleConfirmView.Hide();
							OnReload();
							return;
						case LinkFieldData.RESPONSE_CODE.FIELD_RELOAD: // 服装変更・クエストクリア
							cautionDesc = Localization.Get("LF_UPDATED_FIELD");
							break;
						case LinkFieldData.RESPONSE_CODE.DISMATCH_DEFEATED: // Spark変更
							cautionDesc = Localization.Get("LF_SMASHED_ALREADY");
							break;
					}

					if (!string.IsNullOrEmpty(cautionDesc))
					{
						Alert.cautionDesc = cautionDesc;
						Alert.onCloseCaution = delegate ()
						{
							battleConfirmView.Hide();
							OnReload();
						};
						MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
					}

					return;
				}

				object obj;
				// バトルの勝敗とスパーク演出データ 
				LinkFieldButtleResultData resultData = null;
				if (res.TryGetValue("result", out obj))
				{
					resultData = new LinkFieldButtleResultData(selectGrid.no, obj as IDictionary<string, object>);

					// No battle screen is shown: the confirm view closes, a stun is flagged to the
					// effect manager before the reload, and the reload shows the new state.
					if (resultData.isNoBattle)
					{
						battleConfirmView.Hide();
						if (resultData.isStun)
						{
							effectSpineManager.isJustStun = true;
						}
						OnReload();
						return;
					}
					else
					{
						// On a boss win, a spark effect is built that changes the cell from
						// UNKNOWN to BOSS_DEFEATED with the player's uid and is passed straight to
						// onFinishSparkFall, so the cell updates as if a spark had landed.
						if (resultData.isBoss)
						{
							var data = new Dictionary<string, object>();
							data.Add("grid", selectGrid.no.ToString());
							data.Add("sts", ((int)Grid.STATUS.UNKNOWN).ToString());
							data.Add("newsts", ((int)Grid.STATUS.BOSS_DEFEATED).ToString());
							data.Add("opt", MonoSingleton<DataManager>.instance.playerData.uid);
							// Sparkを落としたように見せる
							effectSpineManager.onFinishSparkFall(new Spark.Effect(data));
						}
					}
				}

				// バトルデータの用意
				BattleData.BattleDirection battleData = null;
				// バトル
				if (res.TryGetValue("battle", out obj))
				{
					// Queues the enemy leader's icon and a result asset: a result of 0 picks the
					// lose asset, any other value the win asset.
					battleData = new BattleData.BattleDirection(obj as IDictionary<string, object>);
					var chIconAsset = new CharacterIconAsset(loader);
					chIconAsset.AddLoadMasterId(battleData.enemyInfo.leader_data.mid);
					loader.Add(battleData.result == 0 ? "battle/result/lose_2" : "battle/result/win_2");
				}

				loader.onLoad.Add(new EventDelegate(delegate ()
				{
					loader.onLoad.Clear();

					if (resultData.isBoss)
					{
						// The campaign boss voice is loaded on the first boss win and cached;
						// later boss wins replay the cached clip.
						if (cpBossVoice == null)
						{
							cpBossVoice = LinkField.PlayCampaignVoice(loader, "boss");
						}
						else
						{
							MonoSingleton<SoundManager>.instance.PlaySE(cpBossVoice);
						}

						// The confirm view receives this continuation, so the battle starts only
						// when it calls it after the boss effect.
						playBossEffectCallback(delegate ()
						{ // ボス撃破時のみ、演出終了後にバトル開始
							battleLoader.BattleStart(battleData);
							battleResultView.Init(loader, resultData, battleData);
						});
					}
					else
					{ // ボス撃破時以外はそのまま開始
						battleLoader.BattleStart(battleData);
						battleResultView.Init(loader, resultData, battleData);
					}
				}));
				loader.Load();
			};
			ProtocolManager.Request(service);
		}

		/// <summary>
		/// LinkFieldPrefabを押下した時
		/// </summary>
		/// <param name="gridItem"></param>
		private void OnTapLinkFieldPrefab(LinkFieldGridChildPrefab gridItem)
		{
			// Stored even when no tickets remain; OnExecuteBattle reads its number as the grid
			// parameter.
			selectGrid = gridItem;
			if (data.status.ticketNum > 0) // 余力がある場合
			{
				battleConfirmView.Show(data, gridItem);
			}
			else
			{
				Alert.cautionDesc = Localization.Get("LF_CANT_ATTACK_NO_COUNT");
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
			}
		}

		/// <summary>
		/// Hides the confirm view and shows the result view that OnExecuteBattle initialized.
		/// </summary>
		public void OnFinishBattle()
		{
			battleConfirmView.Hide();
			battleResultView.Show();
		}
	}
}
