/*
 * Runs the guild menu panel. ShowAndInit fills in the guild name and rank, shows the master-menu
 * button only to the master or sub-master, sets the applicant badge and hides the sibling panels.
 * Buttons then hand control to the info panel, the master menu, the free-battle scene or back to
 * the guild top. Leaving the guild goes from the confirm dialog to a server request, then to a
 * result dialog whose OK either closes it or moves to guild entry. The history button fetches
 * tournament reward data until the popup is initialized, loads its assets and shows the reward
 * popup.
 */
using UnityEngine;
using GuildData;
using Commons;
using System.Collections.Generic;

namespace Guild
{
	public class GuildHomeMenu : MonoBehaviour
	{
		[SerializeField] private GuildHomeTop guildHome = null;		// ギルドTOP参照
		[SerializeField] private GuildHomeInfomation guildInfo = null;// ギルド情報
		[SerializeField] private GuildHomeMasterMenu masterMenu = null;	// ギルドマスターメニュー
		[SerializeField] private LongTap masterMenuBtn;				// ギルドマスターメニューボタン

		[SerializeField] private NoticeNumPrefab menuApplyNoticeNumPrefab = null;	// 「ギルドマスターメニューを見る」の通知数更新用
		[SerializeField] private UILabel guildName;
		[SerializeField] private UILabel guildRank;
		[SerializeField] private GuildConfirmDialog confirmDialog;	// 確認ダイアログ
		[SerializeField] private GuildMessageDialog msgDialog;		// 通知ダイアログ

		[SerializeField] private AssetBundleLoader historyLoader = null;
		[SerializeField] private GuildTournamentRewardsPopup tournamentRewardPopup = null;
		/// <summary>
		/// Built from historyLoader when history data arrives and rebuilt on each successful fetch.
		/// </summary>
		private BonusData.Loaders historyLoaders = null;
		private BonusData.Loaders loaders = null;
		private GuildHomeData homeData;


		public void ShowAndInit(BonusData.Loaders loaders, GuildHomeData data)
		{
			this.loaders = loaders;
			this.homeData = data;

			guildName.text = data.guildName;
			guildRank.text = data.guildRank.ToString();
			this.gameObject.SetActive(true);
			// Visible for master or sub-master; OnClickGuildMasterMenu checks the same two flags
			// again.
			masterMenuBtn.gameObject.SetActive(data.isGuildMaster || data.isGuildMasterSub);
			if (data != null)
			{
				menuApplyNoticeNumPrefab.Init(data.GetApplyCount());
			}

			// 各パネルの初期化
			guildHome.gameObject.SetActive(false);
			// The top panel, info panel and master menu all start hidden, so only this menu shows.
			guildInfo.SetActiveGuildInfo(false);
			masterMenu.SetActiveMasterMenu(false, null, null);
		}

		//////////////////////////////////////////////////////////////////////////////////////////////
		//	ページ遷移
		//////////////////////////////////////////////////////////////////////////////////////////////
		// ボタン、または直接による、機能呼び出し
		public void OnClickGuildInformationBtn()
		{
			this.gameObject.SetActive(false);
			guildInfo.Init(homeData);
			guildInfo.SetActiveGuildInfo(true);
		}

		// スパーリング画面へ飛ぶ
		public void OnClickSparringBtn()
		{
			FreeBattle.BootParam param = new FreeBattle.BootParam();
			param.content = FreeBattle.BattlePanel.CONTENT.GUILD;
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.FreeBattle, param);
		}

		// 脱退確認ダイアログ
		public void OnClickLeaveGuildBtn()
		{
			// Both lists are cleared before adding, so reopening the dialog does not stack
			// handlers; EventDelegate binds by method-name string, so renaming OnRequestLeaveGuild
			// or OnClickConfirmCancel breaks these buttons.
			this.confirmDialog.onYesBtn.Clear();
			this.confirmDialog.onNoBtn.Clear();

			EventDelegate method = new EventDelegate(this, "OnRequestLeaveGuild");
			confirmDialog.onYesBtn.Add(method);
			method = new EventDelegate(this, "OnClickConfirmCancel");
			confirmDialog.onNoBtn.Add(method);

			confirmDialog.Init(Localization.Get("GLD_LEAVE"), Localization.Get("GLD_LEAVE_CONFIRM"));
			confirmDialog.gameObject.SetActive(true);
		}

		public void OnClickGuildMasterMenu()
		{
			// Repeats the button's visibility rule, so a call from elsewhere does nothing for
			// ordinary members.
			if (!homeData.isGuildMaster && !homeData.isGuildMasterSub)
				return;
			this.gameObject.SetActive(false);
			masterMenu.SetActiveMasterMenu(true, loaders, homeData);
		}

		// ギルド脱退要求
		public void OnRequestLeaveGuild()
		{
			this.confirmDialog.gameObject.SetActive(false);

			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "guild/deletemember/";
			service.request.param.Add("uid", 0);
			service.onRecieveResponse += OnReceiveLeaveGuild;
			// With isLoading off, the overlay is shown by hand here and OnReceiveLeaveGuild hides
			// it.
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		/// <summary>
		/// status defaults to 0 and permstatus to -1 when absent, both parsed from their text. A
		/// nonzero status or permstatus 0 counts as left, and OK then goes to guild entry.
		/// Otherwise OK only closes the dialog; the text is guildlock's message when locked, else
		/// GLD_CANT_LEAVE_MASTER for permstatus 3, else GLD_ERROR. Example: status 0, permstatus 3
		/// and no lock give the GLD_CANT_LEAVE_MASTER text.
		/// </summary>
		public void OnReceiveLeaveGuild(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

			// Cleared so that only the one handler added below runs on OK.
			msgDialog.onOkBtn.Clear();

			IDictionary<string, object> dic = service.responseObject.param;
			object val;
			EventDelegate method;

			// ギルド脱退完了
			int status = 0;
			if (dic.TryGetValue("status", out val))
			{
				status = int.Parse(val.ToString());
			}

			// パーミッションステータス
			int permStatus = -1;
			if (dic.TryGetValue("permstatus", out val))
			{
				permStatus = int.Parse(val.ToString());
			}

			if (status != 0 || permStatus == 0)
			{
				method = new EventDelegate(this, "OnClickDialogOkToEntry");
				msgDialog.onOkBtn.Add(method);
				msgDialog.Init(Localization.Get("GLD_LEAVE"), Localization.Get("GLD_LEFT"));
			}
			else
			{
				method = new EventDelegate(this, "OnClickDialogOk");
				msgDialog.onOkBtn.Add(method);
				var locked = false;
				if (dic.TryGetValue("guildlock", out val))
				{
					var lockStatus = new LockStatus(val as IDictionary<string, object>);
					if (lockStatus.locked)
					{
						msgDialog.Init(Localization.Get("GLD_LEAVE"), lockStatus.message);
						locked = true;
					}
				}

				if (!locked)
				{
					switch (permStatus)
					{
					case 3:
						msgDialog.Init(Localization.Get("GLD_LEAVE"), Localization.Get("GLD_CANT_LEAVE_MASTER"));
						break;
					default:
						msgDialog.Init(Localization.Get("GLD_LEAVE"), Localization.Get("GLD_ERROR"));
						break;
					}
				}
			}
			msgDialog.gameObject.SetActive(true);
		}

		// 確認取り消し
		public void OnClickConfirmCancel()
		{
			this.confirmDialog.gameObject.SetActive(false);
		}

		// ギルド脱退通知Okボタン処理
		public void OnClickDialogOk()
		{
			this.msgDialog.gameObject.SetActive(false);
		}

		// ギルド脱退通知　ギルド入る管理セレクトへ
		public void OnClickDialogOkToEntry()
		{
			this.msgDialog.gameObject.SetActive(false);
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
		}

		public void OnClickReturn()
		{
			guildHome.UpdateInfo();
			guildHome.gameObject.SetActive(true);

			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// Puts every child LongTap back at unit scale each time the panel is enabled.
		/// </summary>
		private void OnEnable()
		{
			foreach (var longTap in this.GetComponentsInChildren<LongTap>())
			{
				longTap.transform.localScale = Vector3.one;
			}
		}

		/// <summary>
		/// Requests history only while the popup is not initialized; after that the popup is shown
		/// from the data it already holds.
		/// </summary>
		public void OnClickHistoryBtn()
		{
			// 一度は通信を行い先月のデータがあるかどうか確認する
			if (!this.tournamentRewardPopup.isInitialized)
			{
				var service = new ProtocolService.DefaultService();
				service.onRecieveResponse += this.OnReceiveHistory;
				service.url = "guild/tournamenthistory/";
				service.isLoading = false;
				ProtocolManager.Request(service);
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			}
			else
			{
				OnLoadAssetHistory();
			}
		}

		/// <summary>
		/// With bonus_list present, this resets the loader, initializes the popup and sets onLoad
		/// to OnLoadAssetHistory, replacing earlier handlers, then starts loading; the overlay
		/// stays up until that callback. Without bonus_list only the overlay is hidden and no popup
		/// appears.
		/// </summary>
		private void OnReceiveHistory(ProtocolService.ProtocolServiceBase service)
		{
			object val;
			if (service.responseObject.param.TryGetValue("bonus_list", out val))
			{
				this.historyLoader.Clear();
				this.historyLoaders = new BonusData.Loaders(historyLoader);
				this.tournamentRewardPopup.Init(this.historyLoaders, val);
				EventDelegate.Set(this.historyLoader.onLoad, this.OnLoadAssetHistory);
				this.historyLoader.Load();
			}
			else
			{
				MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
				// 先月のデータが取れなかった
				// 表示しない
			}
		}

		/// <summary>
		/// Shared end of both paths; on the cached path the overlay was never shown, so hiding it
		/// does nothing visible.
		/// </summary>
		private void OnLoadAssetHistory()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			this.tournamentRewardPopup.Show();
		}
	}
}
