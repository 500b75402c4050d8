/*
 * Builds the tournament home screen from the current TournamentData. IsReady queues the
 * background, the navigator and the character icons, then returns false so the panel waits for the
 * load; OnLoadAsset resumes showing it through OnShowReady. OnActive then fills one of three
 * layouts from tdata: the results panel when view_type is 2, the final-round panel from day 6, or
 * the preliminary panel for days 1 to 5. The button handlers open popups or ask the parent to
 * switch content, and SetMessage turns the server's battle flag into a status line.
 */
using UnityEngine;
using Commons;
using System.Collections.Generic;

namespace Tournament
{
	public class TournamentHome : TournamentPanel
	{
		/// <summary>
		/// Shared by this panel, iconAsset and the schedule popup; IsReady clears and refills it on
		/// every show.
		/// </summary>
		[SerializeField] private AssetBundleLoader loader;

		[SerializeField] private UITexture bgTexture;
		[SerializeField] private SpineUtility naviChara;
		[SerializeField] private List<LongTap> battleButton;
		[SerializeField] private List<UILabel> battleButtonTitle;

		[SerializeField] private TournamentBattle battlePopup;
		[SerializeField] private Schedule schedulePopup;
		[SerializeField] private Reward rewardPopup;
		[SerializeField] private Help helpPopup;
		[SerializeField] private PastTitle pastTitlePopup;
		[SerializeField] private TournamentRanking rankingPopup;
		[SerializeField] private PastRanking pastRankingPopup;

		[SerializeField] private GameObject resultPrefab;
		[SerializeField] private UIGrid resultGrid;
		[SerializeField] private UISprite roundSprite;
		[SerializeField] private UISprite daySprite;
		[SerializeField] private UITable roundTable;

		[SerializeField] private UILabel areaLabel;
		[SerializeField] private UILabel pointLabel;
		[SerializeField] private UILabel statusLabel;

		[SerializeField] private GameObject normalPanel;

		[SerializeField] private GameObject finalPanel;
		[SerializeField] private GameObject resultPanel;
		[SerializeField] private UIGrid iconGrid;
		[SerializeField] private GameObject iconPrefab;
		[SerializeField] private UILabel finalPointLabel;
		[SerializeField] private UILabel finalStatusLabel;
		[SerializeField] private UILabel finalRankLabel;
		[SerializeField] private UILabel titleLabel;
		[SerializeField] private UILabel winLabel;
		[SerializeField] private UILabel loseLabel;
		[SerializeField] private UILabel countLabel;
		[SerializeField] private UILabel messageLabel;
		[SerializeField] private RankCharaIcon resultChara;

		[SerializeField] LongTap tipsButton;
		[SerializeField] private List<LongTap> tounamentButtons = new List<LongTap>();

		private static readonly int ROWCNT = 3;

		[SerializeField] private UIGrid buttonGrid;
		[SerializeField] private UILabel title;

		[SerializeField] private LongTap partyEditBtn;

		[SerializeField] private UILabel entryButtonLabel;

		public BattleResult battleResult;

		/// <summary>
		/// OnActive casts tdata.battle_flg straight to this enum, so flag 0 is NONE, 1 is OK, 2 is
		/// ENTRY, 3 is NOBATTLE and 4 is COLLECT.
		/// </summary>
		public enum MSGTYPE
		{
			NONE,
			OK,
			ENTRY,
			NOBATTLE,
			COLLECT
		}

		/// <summary>
		/// Created once on the first IsReady and reused afterwards; it collects the master ids of
		/// the player's favorite and of every finalist so their icons load with the other assets.
		/// </summary>
		private CharacterIconAsset iconAsset;

		/// <summary>
		/// Returning false keeps the base Show from calling OnShowReady right away. The loading
		/// indicator stays up until OnLoadAsset hides it and continues the show.
		/// </summary>
		public override bool IsReady()
		{
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			if (iconAsset == null)
			{
				iconAsset = new CharacterIconAsset(loader);
			}
			// Cleared first so that assets queued by an earlier show are not requested again.
			loader.Clear();
			loader.Add("common_bg/common_bg_7");
			loader.Add("quest/navi/navi_char_" + tdata.navi_id);
			schedulePopup.AddAsset(loader);
			// my_result or its favorite can be null, so the player's icon is queued only when
			// present; the finalists are read without such a check.
			if (tdata.my_result != null && tdata.my_result.favorite != null)
			{
				iconAsset.AddLoadMasterId(tdata.my_result.favorite.mid);
			}
			foreach (FinalistData finalist in tdata.finalists)
			{
				iconAsset.AddLoadMasterId(finalist.favorite.mid);
			}

			// partyBtnStatus 0 hides the button, a positive value shows it enabled and a negative
			// value shows it disabled.
			partyEditBtn.gameObject.SetActive(tdata.my_status.partyBtnStatus != 0);
			if (partyEditBtn.gameObject.activeSelf)
			{
				partyEditBtn.isEnabled = (0 < tdata.my_status.partyBtnStatus);
			}

			loader.Load(true);
			return false;
		}

		public void OnTapPartyEdit()
		{
			parent.TournamentPartyEdit(null, null);
		}

		/// <summary>
		/// Second half of the show sequence that IsReady deferred: it drops the loading indicator
		/// and hides the previous panel before this one activates.
		/// </summary>
		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			OnShowReady();
		}

		public override void OnActive()
		{
			MonoSingleton<SceneManager>.instance.ShowHeader(false);
			// Reads the texture from the same bundle path that IsReady queued, so it depends on
			// that load having finished.
			bgTexture.mainTexture = (loader.LoadObject("common_bg/common_bg_7", "bg") as Texture2D);
			// The spine character is built only on the first activation; later activations keep
			// the existing one and its animation.
			if (!naviChara.created)
			{
				naviChara.Create(new SpineUtility.SpineAssetDirect("quest/navi/navi_char_" + tdata.navi_id, "motion"), loader, .2f);
				if (naviChara.isValid)
				{
					naviChara.SetAnimation("001");
				}
				naviChara.sortingOrder = 1;
			}

			areaLabel.text = tdata.my_status.area.GetTitle();

			// 大会IDが設定されているならEVENT用の文言
			if (Tournament.tournamentID != 0)
			{
				title.text = Localization.Get("TNMT_EVENT_TOURNAMENT");
				tipsButton.gameObject.SetActive(false);
				foreach (var button in tounamentButtons)
				{
					button.gameObject.SetActive(false);
				}
			}
			else
			{
				title.text = Localization.Get("TNMT_TOURNAMENT");
				tipsButton.gameObject.SetActive(tdata.enableTips);
				foreach (var button in tounamentButtons)
				{
					button.gameObject.SetActive(true);
				}
			}
			// Repositioned after the buttons are toggled so the grid closes the gaps left by
			// hidden buttons.
			buttonGrid.Reposition();

			// view_type 2 selects the results layout. Any other value lets tdata.day choose
			// between the final and the preliminary layout.
			if (tdata.view_type == 2)
			{
				// 本戦結果発表期間終了後
				normalPanel.SetActive(false);
				finalPanel.SetActive(false);
				resultPanel.SetActive(true);

				SetMessage(MSGTYPE.NONE);

				roundSprite.spriteName = "tournament_text_result";
				roundSprite.MakePixelPerfect();
				daySprite.gameObject.SetActive(false);

				if (tdata.my_result != null && tdata.my_result.favorite != null)
				{
					resultChara.asset = iconAsset;
					resultChara.data = tdata.my_result;
				}

				// An empty entryButtonText falls back to the localized TNMT_ENTRY text.
				entryButtonLabel.text = (tdata.entryButtonText == string.Empty) ? Localization.Get("TNMT_ENTRY") : tdata.entryButtonText;
			}
			else
			{

				resultPanel.SetActive(false);

				// 本戦終了後フラグ
				bool isFinalFinished = false;
				// 本戦
				if (tdata.day >= 6)
				{

					// A rank of zero or below is shown as "--".
					finalStatusLabel.text = (tdata.my_status.rank <= 0) ? "--" : tdata.my_status.rank.ToString();
					finalPointLabel.text = tdata.my_status.score.ToString();

					// The day-6 win/lose record is shown only while battling is open (battle_flg
					// 1) and the player has not lost; otherwise the title label shows instead.
					if (tdata.battle_flg == 1 && tdata.my_status.lose_flg == 0)
					{
						HomeBattleHistoryData history = null;
						foreach (var data in tdata.battle_histories)
						{
							if (data.day == 6)
							{
								history = data;
								break;
							}
						}
						if (history != null)
						{
							titleLabel.gameObject.SetActive(false);
							winLabel.gameObject.SetActive(true);
							int win = 0;
							int lose = 0;
							// WIN and EXCELENT both count as wins, LOSE as a loss, and other types
							// in neither. For example, [WIN, EXCELENT, LOSE, NONE] gives 2 wins, 1
							// loss and a total of 4.
							foreach (ResultStar.TYPE iter in history.battle_list)
							{
								switch (iter)
								{
									case ResultStar.TYPE.WIN:
									case ResultStar.TYPE.EXCELENT:
										win = ++win;
										break;
									case ResultStar.TYPE.LOSE:
										lose = ++lose;
										break;
								}
							}
							winLabel.text = win.ToString();
							loseLabel.text = lose.ToString();
							countLabel.text = Localization.Format("TNMT_LOSE_TOTAL_GAME_FORMAT", new object[]
							{
								history.battle_list.Count
							});
						}
						else
						{
							titleLabel.gameObject.SetActive(true);
							winLabel.gameObject.SetActive(false);
						}
						finalRankLabel.text = Localization.Get("TNMT_YOUR_RANK");
					}
					else
					{
						titleLabel.gameObject.SetActive(true);
						winLabel.gameObject.SetActive(false);
						finalRankLabel.text = Localization.Get("TNMT_RANK_NOW");
					}
					normalPanel.SetActive(false);
					finalPanel.SetActive(true);
					daySprite.gameObject.SetActive(false);
					// decide_flg 1 shows the ranking text. Otherwise the sprite shows the final,
					// or the eliminated round when lose_flg is set.
					if (tdata.my_status.decide_flg == 1)
					{
						roundSprite.spriteName = "tournament_text_rank";
					}
					else
					{
						roundSprite.spriteName = ((tdata.my_status.lose_flg == 0) ? "tournament_text_final" : "tournament_text_round_lose");
					}
					roundSprite.MakePixelPerfect();
					// Old icons are destroyed first so that a repeated activation does not stack
					// duplicates in the grid.
					NGUITools.DestroyChildren(iconGrid.transform);
					bool hasUnfinished = false;
					foreach (FinalistData finalist in tdata.finalists)
					{
						GameObject iconObject = NGUITools.AddChild(iconGrid.gameObject, iconPrefab);
						FinalIcon icon = iconObject.GetComponent<FinalIcon>();
						icon.enableResult = (tdata.battle_flg == 1 && tdata.my_status.lose_flg == 0);
						icon.asset = iconAsset;
						icon.data = finalist;
						// One finalist with no result keeps the final unfinished. With an empty
						// finalists list the flag stays false, so isFinalFinished becomes true.
						if (finalist.result == RESULTTYPE.NONE)
						{
							hasUnfinished = true;
						}
					}
					// 本戦終了後フラグ
					isFinalFinished = !hasUnfinished;
					iconGrid.Reposition();
				}
				// 予選
				else
				{

					statusLabel.text = (tdata.my_status.rank <= 0) ? "--" : tdata.my_status.rank.ToString();
					pointLabel.text = tdata.my_status.score.ToString();
					normalPanel.SetActive(true);
					finalPanel.SetActive(false);
					daySprite.gameObject.SetActive(true);
					// Days 4 and 5 are the second round, shown as the repechage for CONSOLATION
					// entries, and the day sprite restarts from 1; day 5 gives
					// "tournament_text_day_2".
					if (tdata.day > 3)
					{
						roundSprite.spriteName = ((tdata.my_status.type != ENTRYTYPE.CONSOLATION) ? "tournament_text_round_2" : "tournament_text_repechage");
						daySprite.spriteName = "tournament_text_day_" + (tdata.day - 3);
					}
					else
					{
						roundSprite.spriteName = "tournament_text_round_1";
						daySprite.spriteName = "tournament_text_day_" + tdata.day;
					}
					roundSprite.MakePixelPerfect();
					daySprite.MakePixelPerfect();
					NGUITools.DestroyChildren(resultGrid.transform);
					// Only the current round's histories become rows: days 4 and 5 map to rows 1
					// and 2 with type 1, and days 1 to 3 keep their number with type 0.
					foreach (HomeBattleHistoryData history in tdata.battle_histories)
					{
						if (tdata.day > 3)
						{
							if (history.day >= 4 && history.day <= 5)
							{
								SetParam(NGUITools.AddChild(resultGrid.gameObject, resultPrefab).GetComponent<ResultItem>(), history, history.day - 3, 1);
							}
						}
						else
						{
							if (history.day >= 1 && history.day <= 3)
							{
								SetParam(NGUITools.AddChild(resultGrid.gameObject, resultPrefab).GetComponent<ResultItem>(), history, history.day, 0);
							}
						}
					}
					resultGrid.Reposition();
				}
				// The battle buttons are enabled only when battle_flg is exactly 1.
				if (tdata.battle_flg == 1)
				{
					foreach (LongTap button in this.battleButton)
					{
						button.isEnabled = true;
					}
				}
				else
				{
					foreach (LongTap button in this.battleButton)
					{
						button.isEnabled = false;
					}
				}
				foreach (UILabel label in this.battleButtonTitle)
				{
					// 負けの時は「順位は？」それ以外の時は本戦終了後フラグで分岐
					label.text = Localization.Get((tdata.my_status.lose_flg == 0) ? (isFinalFinished ? "TNMT_BATTLE_END" : "TNMT_GO_BATTLE") : "TNMT_LIVE_SCORE");
				}
				// Flag 1 (OK), and any value outside the enum, falls to the default case in
				// SetMessage, which hides the message.
				SetMessage((MSGTYPE)tdata.battle_flg);
			}

			{
				// The footer shows how many of today's battles are still NONE, that is unplayed.
				// It counts only while battle_flg is 1 and the player has not lost, otherwise 0;
				// today's list [WIN, NONE, NONE] shows "2".
				int count = 0;
				if (tdata.my_status.lose_flg == 0 && tdata.battle_flg == 1)
				{
					foreach (HomeBattleHistoryData data in tdata.battle_histories)
					{
						if (data.day == tdata.day)
						{
							foreach (ResultStar.TYPE iter in data.battle_list)
							{
								if (iter == ResultStar.TYPE.NONE)
								{
									++count;
								}
							}
							// Only the first history that matches today is counted.
							break;
						}
					}
				}
				MonoSingleton<SceneManager>.instance.GetFooter().tournamentBattleCount(count.ToString());
				roundTable.Reposition();
			}
		}

		/// <summary>
		/// Fills one result row: it tallies wins and losses as in the final panel, then marks the
		/// row enabled when its day has been reached and active when it is today.
		/// </summary>
		private void SetParam(ResultItem item, HomeBattleHistoryData data, int day, int type)
		{
			int win = 0;
			int lose = 0;
			foreach (ResultStar.TYPE iter in data.battle_list)
			{
				switch (iter)
				{
					case ResultStar.TYPE.WIN:
					case ResultStar.TYPE.EXCELENT:
						win = ++win;
						break;
					case ResultStar.TYPE.LOSE:
						lose = ++lose;
						break;
				}
			}
			// A row is enabled when neither day is 0 and data.day <= tdata.day. With tdata.day 2,
			// the day-1 row is enabled but inactive, the day-2 row is enabled and active, and the
			// day-3 row is disabled.
			item.isEnable = ((data.day == 0) ? false : ((tdata.day != 0) ? ((data.day <= tdata.day) ? true : false) : false));
			item.type = type;
			item.day = day;
			item.win = win;
			item.lose = lose;
			item.count = data.battle_list.Count;
			item.active = ((data.day == 0) ? false : ((tdata.day == 0) ? false : ((data.day == tdata.day) ? true : false)));
		}

		public void OnPressSchedule()
		{
			schedulePopup.Show(tdata, null);
		}

		public void OnPressTips()
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.TOURNAMENT));
		}

		public void OnPressReward()
		{
			rewardPopup.Show(tdata, null);
		}

		public void OnPressHelp()
		{
			helpPopup.Show(tdata, null, true);
		}

		public void OnPressHistory()
		{
			SetContent(CONTENT.HISTORY);
		}

		public override void OnBattleFinished()
		{
			MonoSingleton<SceneManager>.instance.ShowHeader(false);
			MonoSingleton<SceneManager>.instance.ShowFooter(false);
		}

		public void OnPressNextEntry()
		{
			SetContent(CONTENT.ENTRY);
		}

		public void OnPressResult()
		{
			string title = tdata.my_status.area.GetTitle();
			int aid = tdata.my_status.area.aid;
			int total_count = tdata.my_status.area.total_count;
			int local_count = tdata.my_status.area.local_count;
			pastRankingPopup.Show(title, aid, total_count, local_count, tdata, null);
		}

		public void OnPressPastRanking()
		{
			pastTitlePopup.Show(tdata, null);
		}

		public void OnPressCurrentRanking()
		{
			rankingPopup.Show(tdata, null);
		}

		/// <summary>
		/// Entries of type FINALROUND or DECIDE go to the SELECT content first; every other type
		/// goes straight to BATTLE.
		/// </summary>
		public void OnPressBattle()
		{
			if (tdata.my_status.area.type == ENTRYTYPE.FINALROUND || tdata.my_status.area.type == ENTRYTYPE.DECIDE)
			{
				SetContent(CONTENT.SELECT);
				return;
			}
			SetContent(CONTENT.BATTLE);
		}

		/// <summary>
		/// NONE and OK both fall to the default case and hide the message label.
		/// </summary>
		private void SetMessage(MSGTYPE type)
		{
			switch (type)
			{
				case MSGTYPE.ENTRY:
					messageLabel.gameObject.SetActive(true);
					messageLabel.text = Localization.Get("TNMT_ENTRY_MSG");
					break;
				case MSGTYPE.NOBATTLE:
					messageLabel.gameObject.SetActive(true);
					messageLabel.text = Localization.Get("TNMT_BATTLE_END_MSG");
					break;
				case MSGTYPE.COLLECT:
					messageLabel.gameObject.SetActive(true);
					messageLabel.text = Localization.Get("TNMT_AGGREGATING_MSG");
					break;
				default:
					messageLabel.gameObject.SetActive(false);
					break;
			}
		}
	}
}
