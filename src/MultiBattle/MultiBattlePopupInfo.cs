/*
 * Shows an enemy party lineup for a multi-battle room. Show sends the room id to the server,
 * OnReceiveProtocol turns the returned "parties" array into EnemyData entries and queues each
 * character's or monster's icon on the shared loader, and OnLoadAsset hides the loading screen and
 * draws the party chosen by the boot parameter. Two indexes hold the selection: partyIndex is the
 * party shown and currentIndex is the character slot in the centre. The slot icons, the centring
 * grid and the arrow buttons all read or update currentIndex, and items maps slots to the grid
 * children made for non-empty characters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Commons;

namespace MultiBattle {

	/// <summary>
	/// 情報PANEL
	/// </summary>
	public class MultiBattlePopupInfo : MultiBattlePopupBase {

		/// <summary>
		/// ローダー
		/// </summary>
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private UIGrid grid;
		[SerializeField]
		private GameObject itemPrefab;

		/// <summary>
		/// Slot icons; each GameObject name must parse as an int slot number, because OnClickIcon
		/// and UpdateSelectIcon call int.Parse on it.
		/// </summary>
		[SerializeField]
		private List<MultiCharaIcon> icons = new List<MultiCharaIcon>();

		/// <summary>
		/// One entry per party tab; entry i is enabled only when party i was returned, and its mask
		/// marks the party on show.
		/// </summary>
		[SerializeField]
		private List<ButtonInfo> buttons = new List<ButtonInfo>();

		[SerializeField]
		private ArrowButton leftButton;
		[SerializeField]
		private ArrowButton rightButton;

		[SerializeField]
		private UISprite numSprite;

		/// <summary>
		/// 初期化用
		/// </summary>
		private Param bootParam;

		/// <summary>
		/// 表示内容
		/// </summary>
		private List<EnemyData> contents = new List<EnemyData>();

		/// <summary>
		/// ScrollView内のキャラ情報
		/// </summary>
		private List<MultiBattleInfoItem> items = new List<MultiBattleInfoItem>();

		/// <summary>
		/// UICenterOnChild
		/// </summary>
		private UICenterOnChild centerOnChild;

		/// <summary>
		/// 中央に表示中のインデックス
		/// </summary>
		private int currentIndex;

		/// <summary>
		/// キャラアイコン
		/// </summary>
		private CharacterIconAsset charaAsset;

		/// <summary>
		/// モンスターアイコン
		/// </summary>
		private MonsterIconAsset monsterAsset;

		/// <summary>
		/// 表示中の編成インデックス
		/// </summary>
		private int partyIndex;

		/// <summary>
		/// 表示するキャラのID
		/// </summary>
		private List<int> mids = new List<int> { 610001560, 610001280, 211000030, 211000040 };

		/// <summary>
		/// 起動時パラメータ
		/// </summary>
		public class Param {

			/// <summary> ルームID </summary>
			public long roomid;

			/// <summary> パーティNo </summary>
			public int index;

			public Param(long roomid, int index) {
				this.roomid = roomid;
				this.index = index;
			}
		}

		private void Awake() {
			// Wired once here, so centre notifications and icon taps both feed currentIndex for
			// every party shown later.
			centerOnChild = grid.GetComponent<UICenterOnChild>();
			centerOnChild.onCenter = OnCenterCallback;
			foreach (var icon in icons) {
				icon.onClickCallback = OnClickIcon;
			}
		}

		/// <summary>
		/// 起動
		/// </summary>
		public override void Show(object param, UIPopup.Callback callback) {
			onClose = callback;
			// Any param that is not a Param closes the popup with a null result before a request
			// is sent.
			bootParam = param as Param;
			if (bootParam == null) {
				Close(null);
				return;
			}

			// 敵編成情報取得
			var service = new ProtocolService.DefaultService();
			service.url = "multibattle/enemyparty/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.request.param.Add("roomid", bootParam.roomid.ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		/// <summary>
		/// 情報を取得
		/// </summary>
		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service) {
			// Cleared first so a repeated response replaces the parties instead of appending. If
			// "parties" is missing, contents stays empty and every tab button ends up disabled.
			contents.Clear();
			if (service.responseObject.param.TryGetValue("parties", out object obj)) {
				object[] array = obj as object[];
				foreach (object tmp in array) {
					IDictionary<string, object> data = tmp as IDictionary<string, object>;
					contents.Add(new EnemyData(data));
				}
			}
			// 敵のアイコンを読み込む
			if (charaAsset == null) {
				charaAsset = new CharacterIconAsset(loader);
			}
			if (monsterAsset == null) {
				monsterAsset = new MonsterIconAsset(loader);
			}
			loader.Clear();
			foreach (var d in contents) {
				foreach (var c in d.chars) {
					// A slot with no character or with mid 0 loads nothing, but it still counts as
					// a slot in d.chars.
					if (c.chara == null || c.chara.mid == 0) {
						continue;
					}
					if (c.chara.isMonster) {
						monsterAsset.AddLoadMasterId(c.chara.mid);
					}
					else {
						charaAsset.AddLoadMasterId(c.chara.mid);
					}
				}
			}
			loader.Load(true);
		}

		/// <summary>
		/// ロード完了通知を受ける
		/// </summary>
		public void OnLoadAsset() {
			MonoSingleton<SceneManager>.instance.HideLoading(0f);
			gameObject.SetActive(true);

			// The selection restarts at the first item, while the party comes from Param.index,
			// which need not be 0.
			currentIndex = 0;
			partyIndex = bootParam.index;

			// ボタンの有効無効
			for (int i = 0; i < buttons.Count; i++) {
				// Example: with 4 buttons and 2 parties returned, buttons 0 and 1 are enabled and
				// buttons 2 and 3 are disabled.
				buttons[i].button.isEnabled = i < contents.Count;
			}

			// 先頭編成を表示
			SetParty(partyIndex);

			// Called after SetParty, so the popup opens with its content already filled in.
			base.Show(onClose);
		}

		/// <summary>
		/// 項目表示更新
		/// </summary>
		private void UpdateItems(EnemyData enemy) {
			// Grid children and the items list are rebuilt from scratch on every party change.
			items.Clear();
			NGUITools.DestroyChildren(grid.transform);

			// アイコン
			if (enemy != null) {
				// Icon i shows enemy.chars[i]. Icons past the end of chars are set up empty with
				// no collider, so they cannot be tapped.
				for (int i = 0; i < icons.Count; i++) {
					var icon = icons[i];
					if (i < enemy.chars.Count) {
						var chara = enemy.chars[i];
						icon.Init(chara.chara, charaAsset, monsterAsset);
						icon.enableCollider = true;
						// A grid item is made only for a real character, so an item's position can
						// differ from its slot. Example: if slot 1 is empty, slots 0, 2 and 3 get
						// items at positions 0, 1 and 2.
						if (chara.chara != null && chara.chara.mid != 0) {
							// スキル・アクセ
							var skill = NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<MultiBattleInfoItem>();
							skill.index = i;
							skill.chAsset = charaAsset;
							skill.mnAsset = monsterAsset;
							skill.data = chara;
							skill.onClickSkill = OnPressSkill;
							items.Add(skill);
						}
					}
					else {
						// キャラなしアイコン
						icon.Init(null, charaAsset, monsterAsset);
						icon.enableCollider = false;
					}
				}
				// With no characters the arrows are hidden here; otherwise OnCenterCallback sets
				// them.
				if (enemy.chars.Count == 0) {
					leftButton.SetActive(false);
					rightButton.SetActive(false);
				}
			}
			else {
				leftButton.SetActive(false);
				rightButton.SetActive(false);
			}

			// 非表示の項目を並び替え
			grid.Reposition();
			scrollView.ResetPosition();
		}

		/// <summary>
		/// スキルボタン押下
		/// </summary>
		private void OnPressSkill(MasterData.Skill2 skill) {
			// スキル詳細を表示
			var param = new SkillBookDetail.Param(skill.id, null, false, false);
			// Opens skill detail in master-data mode with no action button; OnRemovePopup removes
			// that scene when the popup goes away.
			param.useButton = false;
			param.isMaster = true;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, param);
		}

		/// <summary>
		/// 編成を表示
		/// </summary>
		private void SetParty(int index) {
			// An index past the parties shows an empty lineup and clears the number sprite instead
			// of throwing.
			if (index < contents.Count) {
				UpdateItems(contents[index]);
				for (int i = 0; i < buttons.Count; i++) {
					buttons[i].mask.gameObject.SetActive(i == index);
				}
				// The number is 1-based: party index 0 gives "common_text_1".
				numSprite.spriteName = "common_text_" + (index + 1).ToString();
			}
			else {
				UpdateItems(null);
				numSprite.spriteName = string.Empty;
			}
		}

		/// <summary>
		/// キャラアイコン押下
		/// </summary>
		private void OnClickIcon(MultiCharaIcon icon) {
			// The icon's name is the character slot, which is mapped to its position in the
			// items list.
			CenterOn(ItemPosition(int.Parse(icon.name)));
		}

		/// <summary>
		/// Position in the items list of the item for the given character slot, or -1.
		/// </summary>
		private int ItemPosition(int slot) {
			// Linear search by slot; CenterOn ignores the -1 that an empty slot yields.
			return items.FindIndex(x => x.index == slot);
		}

		/// <summary>
		/// ボタン押下
		/// </summary>
		public void OnClickButton(GameObject go) {
			currentIndex = 0;
			// The button's GameObject name must parse as the party index.
			partyIndex = int.Parse(go.name);
			SetParty(partyIndex);
			// currentIndex 0 is used here as an item position, so the first item is centred even
			// when slot 0 is empty; the centre callback then sets the real slot.
			CenterOn(currentIndex);
		}


		/// <summary>
		/// 中央に来た項目の通知を受ける
		/// </summary>
		public void OnCenterCallback(GameObject obj) {
			if (obj != null) {
				// A centred object without a MultiBattleInfoItem leaves currentIndex as it was,
				// but the icons and arrows are still refreshed.
				var item = obj.GetComponent<MultiBattleInfoItem>();
				if (item != null) {
					currentIndex = item.index;
				}
				UpdateSelectIcon();
				int pos = ItemPosition(currentIndex);
				// The arrows follow the item position, not the slot. Example: with 3 items,
				// position 0 hides left and shows right, and position 2 shows left and hides
				// right.
				leftButton.SetActive(pos > 0);
				rightButton.SetActive(pos < items.Count - 1);
			}
		}

		/// <summary>
		/// アイコン上の選択表示を更新
		/// </summary>
		private void UpdateSelectIcon() {
			// Only icons that hold data take part in the highlight, and only when the slot is
			// within the icon count.
			if (currentIndex >= 0 && currentIndex < icons.Count) {
				foreach (var icon in icons) {
					if (icon.data != null) {
						icon.SetSelect(int.Parse(icon.name) == currentIndex);
					}
				}
			}
		}

		/// <summary>
		/// 矢印ボタン押下
		/// </summary>
		public void OnPressArrow(GameObject go) {
			// The arrows step through item positions, so empty slots are skipped.
			int pos = ItemPosition(currentIndex);
			if (go.name == "right") {
				CenterOn(pos + 1);
			}
			else if (go.name == "left") {
				CenterOn(pos - 1);
			}
		}

		/// <summary>
		/// 表示を中央に持ってくる
		/// </summary>
		private void CenterOn(int index) {
			// This range check turns -1 from ItemPosition, and steps past either end, into no-ops.
			if (index >= 0 && index < items.Count) {
				centerOnChild.CenterOn(items[index].transform);
			}
		}

		/// <summary>
		/// Popup削除時に呼ばれる
		/// </summary>
		public override void OnRemovePopup() {
			// スキル詳細のSceneを削除
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SkillBookDetail);
		}

		/// <summary>
		/// 閉じるボタン押下
		/// </summary>
		public void OnPressClose() {
			// Closes with an empty-string result; a bad boot parameter closes with null instead.
			Close(string.Empty);
		}

		/// <summary>
		/// ボタンなどの情報
		/// </summary>
		[Serializable]
		public class ButtonInfo {
			/// <summary> 対象 </summary>
			public LongTap button;
			/// <summary> マスク </summary>
			public UISprite mask;
		}
	}
}
