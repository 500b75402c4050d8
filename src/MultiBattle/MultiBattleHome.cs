/*
 * Home panel of the multi-battle screens, run through the MultiBattlePanel callbacks. IsReady
 * decides whether the panel can be shown at once. A "reload" parameter makes the parent re-request
 * battle data, and a first-time tutorial starts an asset load whose completion reaches OnShowReady
 * via OnLoadAsset. OnActive configures the buttons from battleData, then runs the tutorial or goes
 * straight to the queued level-up popups. Those popups drain battleData.levelups one entry per
 * popup. Button presses are routed by GameObject name.
 */
using UnityEngine;
using System;
using UniRx;

namespace MultiBattle {
	/// <summary>
	/// Home画面の管理クラス
	/// </summary>
	public class MultiBattleHome : MultiBattlePanel {

		[SerializeField] private AssetBundleLoader loader;
		[SerializeField] private Commons.LongTap anyButton;
		[SerializeField] private UILabel anyLabel;
		[SerializeField] private Commons.LongTap friendButton;
		[SerializeField] private Commons.LongTap skillButton;
		[SerializeField] private UILabel friendLabel;
		[SerializeField] private UIPopup levelUpPopup;
		[SerializeField] private UILabel prevLevel;
		[SerializeField] private UILabel nextLevel;
		[SerializeField] private TutorialGuide tutorialGuide;

		//****************************************
		// パネルに関する通知
		//****************************************
		// ロード完了
		public override bool IsReady() {
			// A non-string fparam becomes null here, so only the exact string "reload" takes the
			// reload path.
			string param = this.fparam as string;
			if(param == "reload") {
				// 再読み込み
				parent.RequestMultiBattle();
				// Returning false keeps the panel from showing while the parent re-requests the
				// data.
				return false;
			}

			// The loader is emptied before ParseFirstGuide so only the guide's assets are queued.
			loader.Clear();

			tutorialGuide.ParseFirstGuide(loader, battleData.data);
			if(tutorialGuide.isFirstGuide) {
				// 初回チュートリアル
				loader.Load(true);
				// The panel is shown later, when the load completes and OnLoadAsset calls
				// OnShowReady.
				return false;
			}

			return true;
		}

		public override void OnLoadAsset() {
			this.OnShowReady();
		}

		// パネルを開けた時
		public override void OnActive() {
			MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);

			// 特殊能力の非表示
			skillButton.gameObject.SetActive( !battleData.disableSkills );

			// 誰でも闘技場
			if(battleData.isany) {
				// The public-room button works only while isany is set. Otherwise anyinfo, when
				// present, is shown as the schedule text, and the label is hidden when it is
				// empty.
				anyButton.isEnabled = true;
				anyLabel.gameObject.SetActive(false);
			}
			else {
				anyButton.isEnabled = false;
				if(!string.IsNullOrEmpty(battleData.anyinfo)) {
					// 開催予定
					anyLabel.gameObject.SetActive(true);
					anyLabel.text = battleData.anyinfo;
				}
				else {
					// 開催なし
					anyLabel.gameObject.SetActive(false);
				}
			}

			if(tutorialGuide.isFirstGuide) {
				// 初回チュートリアル
				tutorialGuide.OnLoadFirstGuide(loader, false);
				// ShowLevelupPopup is passed as the tutorial's completion callback, so level-up
				// popups follow the guide.
				tutorialGuide.StartFirstGuide(0, false, this.ShowLevelupPopup);
			}
			else {
				// レベルアップポップアップ開始
				this.ShowLevelupPopup();
			}
		}

		// レベルアップポップアップ表示
		private void ShowLevelupPopup() {
			// Loading is hidden here because OnCloseLevelupPopup shows it before scheduling the
			// next popup.
			MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);

			// The first entry is removed before it is shown, so each entry is handled once; an
			// empty list does nothing.
			if(battleData.levelups.Count > 0) {
				MasterData.MultiSkill befor = MonoSingleton<DataManager>.instance.GetMultiMaster( battleData.levelups[0].before );
				MasterData.MultiSkill after = MonoSingleton<DataManager>.instance.GetMultiMaster( battleData.levelups[0].after );
				battleData.levelups.RemoveAt(0);

				if(befor != null && after != null) {
					prevLevel.text = befor.name;
					nextLevel.text = after.name;

					levelUpPopup.Show(this.OnCloseLevelupPopup);
				}
				else {
					// If either master entry is missing, the entry is skipped by calling the close
					// handler on the next frame, which moves on to the remaining entries.
					Observable.NextFrame().Subscribe( _ => {
						this.OnCloseLevelupPopup(null);
					});
				}
			}
		}

		// レベルアップポップアップ終了
		private void OnCloseLevelupPopup(object obj) {
			if(battleData.levelups.Count > 0) {
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
				// Invoke finds the method by its name string, so renaming ShowLevelupPopup breaks
				// this chain; the next popup appears after 0.2 seconds.
				Invoke("ShowLevelupPopup", 0.2f);
			}
		}

		// ボタンを押した
		public void OnPressButton(GameObject go) {
			// Unknown names are ignored. "any" and "friend" set the public or private room type
			// before moving to room selection.
			switch(go.name) {
				case "any":
					roomType = ROOMTYPE.PUBLIC;
					SetContent(CONTENT.ROOMSELECT, null);
					break;

				case "friend":
					roomType = ROOMTYPE.PRIVATE;
					SetContent(CONTENT.ROOMSELECT, null);
					break;

				case "history":
					MultiBattlePopup.ShowHistory(null);
					break;

				case "ability":
					MultiBattlePopup.ShowAbility(null);
					break;

				case "help":
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.MULTIBATTLE, null, false));
					break;
			}
		}

		// パネルを閉じた時
		public override void OnInActive() {
		}
	}

}
