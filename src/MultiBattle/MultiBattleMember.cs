/*
 * One member slot of a battle room. The room screen sets asset, isOwner, isEnablePlay, roomType,
 * disableSkills and myUID, then assigns data. The setter shows either the user panel, with stage
 * plates, party icons, titles, the ready mark and the ability name, or the empty panel with
 * owner-only invite and ready controls. Ready toggles are reported through onChangeState, and
 * change and invite presses through their own delegates. An ability chosen in the popup is written
 * into the current MemberData and reapplied through the data setter.
 */
using UnityEngine;
using System;

namespace MultiBattle {
	public class MultiBattleMember : MonoBehaviour {

		public delegate void OnChangeState(MultiBattleMember member);
		public OnChangeState onChangeState;
		public OnChangeState onClickChangeButton;
		public OnChangeState onClickInviteButton;

		[SerializeField] private GameObject userPanel;
		[SerializeField] private GameObject emptyPanel;
		[SerializeField] private CharacterIconBase icon;
		[SerializeField] private Commons.UserTitlePrefab title;
		[SerializeField] private UISprite bgSprite;
		[SerializeField] private UISprite nameBgSprite;
		[SerializeField] private UILabel nameLabel;
		[SerializeField] private UILabel rankLabel;
		[SerializeField] private Commons.LongTap readyButton;
		[SerializeField] private UILabel msgLabel;
		[SerializeField] private UILabel buttonLabel;
		[SerializeField] private UILabel readyLabel;
		[SerializeField] private Commons.LongTap inviteButton;
		[SerializeField] private Commons.LongTap changeButton;
		[SerializeField] private Commons.LongTap abilityButton;
		[SerializeField] private UILabel skillLabel;
		[SerializeField] private System.Collections.Generic.List<CharacterIconBase> party = new System.Collections.Generic.List<CharacterIconBase>();

		[HideInInspector] public CharacterIconAsset asset;
		[HideInInspector] public bool isEnablePlay = false;
		[HideInInspector] public bool isReady = false;
		[HideInInspector] public bool isOwner = false;
		[HideInInspector] public ROOMTYPE roomType = ROOMTYPE.PUBLIC;
		[HideInInspector] public bool disableSkills;
		[HideInInspector] public string myUID = string.Empty;
		private bool _enableButtons = true;
		/// <summary>
		/// The icon collider follows this flag only while the slot holds an enabled member;
		/// otherwise it stays off.
		/// </summary>
		public bool enableButtons {
			get { return this._enableButtons; }
			set { this._enableButtons = value;
				if(this._data != null && this._data.isEnable) {
					icon.enbableCollider = this._enableButtons;
				}
				else {
					icon.enbableCollider = false;
				}
			}
		}

		/// <summary>
		/// Data, roomType, disableSkills and enableButtons are left as they are.
		/// </summary>
		public void Clear() {
			this.asset = null;
			this.isEnablePlay = false;
			this.isReady = false;
			this.isOwner = false;
			this.myUID = string.Empty;
		}

		/// <summary>
		/// True only when the slot holds data whose uid equals myUID.
		/// </summary>
		public bool isMyData {
			get { return _data != null && _data.uid == myUID; }
		}

		private MemberData _data;
		public MemberData data {
			get { return this._data; }
			set {
				// Set only when a filled slot is emptied with null. A disabled but non-null member
				// therefore keeps the current isReady.
				bool clearFlag = (this._data != null && value == null);

				// The ability button's visibility is refreshed from disableSkills on every
				// assignment, so that flag must be set beforehand.
				abilityButton.gameObject.SetActive(!disableSkills);
				this._data = value;
				if(this._data!=null && this._data.isEnable) {
					userPanel.SetActive(true);
					emptyPanel.SetActive(false);

					// For a shown member, the local ready state mirrors the server flag.
					this.isReady = this._data.ready;
					icon.Init(this._data.favorite, asset);
					icon.onClickCallback = this.OnClickIcon;
					icon.enbableCollider = this._enableButtons;

					// DIAMOND, MASTER and LEGEND get their own plates; every other stage uses the
					// default pair.
					switch(this._data.stage) {
						case Definition.RateBattleStage.DIAMOND:
							this.bgSprite.spriteName = "plate_common_user_diamond";
							this.nameBgSprite.spriteName = "malti_user_name_diamond";
							break;
						case Definition.RateBattleStage.MASTER:
							this.bgSprite.spriteName = "plate_common_user_master" ;
							this.nameBgSprite.spriteName = "malti_user_name_master";
							break;
						case Definition.RateBattleStage.LEGEND:
							this.bgSprite.spriteName = "plate_common_user_legend";
							this.nameBgSprite.spriteName = "malti_user_name_legend";
							break;
						default:
							this.bgSprite.spriteName = "plate_common_user_type01";
							this.nameBgSprite.spriteName = "user_data_name_plate";
							break;
					}

					// Slots beyond the member's characters are cleared, and characters beyond the
					// slots are not shown; three slots with two characters clear the third.
					for(int i=0; i<party.Count; i++) {
						if(i < this._data.chars.Count) {
							this.party[i].Init(this._data.chars[i], asset);
						}
						else {
							this.party[i].Init(null, asset);
						}
					}

					title.Init(this._data.title1, this._data.title2);
					nameLabel.text = this._data.uname;
					rankLabel.text = this._data.level.ToString();
					readyLabel.gameObject.SetActive(this._data.ready);

					// 募集ボタン
					inviteButton.gameObject.SetActive(false);

					// 変更・アビリティボタン
					if(this._data.uid == this.myUID && !this._data.ready) {
						changeButton.isEnabled = true;
						abilityButton.isEnabled = true;
					}
					else {
						changeButton.isEnabled = false;
						abilityButton.isEnabled = false;
					}

					// Without a master ability the localized "no ability" text is shown.
					skillLabel.text = ( this._data.master == null ) ? Localization.Get("MULTI_BTL_NOABILITY") : this._data.master.name;
				}
				else {
					userPanel.SetActive(false);
					emptyPanel.SetActive(true);

					if(clearFlag) { this.isReady = false; }
					icon.Init(null, asset);
					icon.onClickCallback = null;
					icon.enbableCollider = false;

					for(int i=0; i<party.Count; i++) {
						party[i].Init(null, asset);
					}

					title.Clear();
					nameLabel.text = string.Empty;
					rankLabel.text = string.Empty;

					// Buttons are refreshed only for the empty panel, which is where the invite
					// and ready controls are shown.
					this.UpdateButtons();
				}
			}
		}

		// ボタン類更新
		private void UpdateButtons() {
			// The owner sees the invite button in an empty slot, and everyone else sees the
			// waiting message.
			if(this.isOwner) {
				this.msgLabel.gameObject.SetActive(false);
				this.inviteButton.gameObject.SetActive(true);
				this.inviteButton.isEnabled = true;	// 常に募集可能
			}
			else {
				msgLabel.gameObject.SetActive(true);
				this.inviteButton.gameObject.SetActive(false);
			}

			// The ready button works only for the owner when play is allowed. Once ready, its
			// label changes and inviting is disabled.
			if(this.isEnablePlay && this.isOwner) {
				readyButton.isEnabled = true;
				if(this.isReady) {
					buttonLabel.text = Localization.Get("MULTI_BTL_BATTLE_BATTLE_READY");
					this.inviteButton.isEnabled = false;
				}
				else {
					buttonLabel.text = Localization.Get("MULTI_BTL_BATTLE_MEMBER_PLAY");
					this.inviteButton.isEnabled = true; // 常に募集可能
				}
			}
			else {
				// Otherwise the ready button is disabled and the waiting text is shown.
				readyButton.isEnabled = false;
				msgLabel.text = Localization.Get("MULTI_BTL_BATTLE_MEMBER_WAIT");
				buttonLabel.text = Localization.Get("MULTI_BTL_BATTLE_MEMBER_PLAY");
			}
		}

		// アイコンクリック
		public void OnClickIcon(CharacterIconBase icon) {
			if(this._data != null && this._data.isEnable) {
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, _data.uid);
			}
		}

		// ステータス変更通知
		private void ChangeState() {
			if(onChangeState != null) { this.onChangeState(this); }
		}

		// メンバー変更ボタン
		public void OnClickChange() {
			if(this.onClickChangeButton != null) { this.onClickChangeButton(this); }
		}

		// メンバー募集ボタン
		public void OnClickInvite() {
			if(this.onClickInviteButton != null) { this.onClickInviteButton(this); }
		}

		// 準備ボタン
		public void OnClickReady() {
			// The flag is flipped and the buttons redrawn before listeners are notified, so they
			// read the new isReady.
			this.isReady = !this.isReady;
			this.UpdateButtons();
			this.ChangeState();
		}

		// アビリティボタン
		public void OnClickAbility() {
			MultiBattlePopup.ShowAbility(this.OnCloseAbilityPopup);
		}

		// アビリティポップアップクローズ
		private void OnCloseAbilityPopup(object obj) {
			// The popup result is read through ToString. A null or empty result, or an empty slot,
			// changes nothing, while non-numeric text makes long.Parse throw.
			string msid = (obj == null) ? string.Empty : obj.ToString();
			if(string.IsNullOrEmpty(msid) || this._data == null) { return; }

			long id = long.Parse(msid);
			// The ability is cleared first, so an id of 0 or an id missing from master data leaves
			// the member with none.
			this._data.msid = 0;
			this._data.master = null;

			// 特殊能力解除以外
			if(id != 0) {
				MasterData.MultiSkill skill = MonoSingleton<DataManager>.instance.GetMultiMaster(id);
				if(skill != null) {
					this._data.msid = id;
					this._data.master = skill;
				}
			}

			// Reassigning the same object redraws the slot; clearFlag stays false because the
			// value is not null.
			this.data = this._data;
		}
	}
}
