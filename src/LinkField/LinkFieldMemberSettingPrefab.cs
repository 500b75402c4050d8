/*
 * Displays one member row in link field member setup, with buttons to make the member a boss or a
 * regular member. Init stores the SettingMember, fills in the icon, name, titles, level and battle
 * points, then lets UpdateStatus paint the two buttons from the member's position. Button taps
 * only raise onTapSetBossButton or onTapSetMemberButton with this row. SetPositionType changes the
 * stored position and repaints.
 */
using System;
using Commons;
using UnityEngine;

namespace LinkField {
	public class LinkFieldMemberSettingPrefab : MonoBehaviour {
		/// <summary>
		/// The row itself is passed, so one handler can serve every row and read its data.
		/// </summary>
		internal Action<LinkFieldMemberSettingPrefab> onTapSetBossButton;
		internal Action<LinkFieldMemberSettingPrefab> onTapSetMemberButton;
		[SerializeField] CharacterIconBase	userIcon;
		[SerializeField] UILabel			userNameLabel;
		[SerializeField] UILabel			userRankLabel;
		[SerializeField] UILabel			userBattlePtLabel;
		[SerializeField] UserTitlePrefab	titlePrefab;
		// 幹部設定ボタン
		[SerializeField] UISprite			setBossButton;
		[SerializeField] UISprite			setMemberButton;
		// 表示テキスト
		[SerializeField] UILabel			setBossButtonLabel;
		[SerializeField] UILabel			setMemberButtonLabel;
		internal SettingMember data { get; private set; }
		// ボタンを表示状態にするかどうか
		internal bool isShownButton { get; private set; }
		/// <summary>
		/// データを入れてくアイコンや名前などを一通り初期化する
		/// </summary>
		/// <param name="data"></param>
		/// <param name="iconAsset"></param>
		/// <param name="isShownButton">ボタンを表示状態にするかどうか</param>
		internal void Init (SettingMember data, CharacterIconAsset iconAsset, bool isShownButton) {
			this.data = data;
			// ボタンを表示状態にするか
			this.isShownButton = isShownButton;
			userIcon.Init(data.charData, iconAsset);
			userIcon.enbableCollider = false;
			userNameLabel.text		 = data.name;
			titlePrefab.Init(data.title1, data.title2);
			userRankLabel.text		 = data.level.ToString();
			userBattlePtLabel.text	 = data.bpt.ToString(); ;
			// 状態を更新
			UpdateStatus();
		}

		/// <summary>
		/// When buttons are hidden, the sprites and labels are left as the prefab set them.
		/// </summary>
		private void UpdateStatus () {
			// ボタンを表示状態にしないなら処理を終了
			if (!isShownButton) return;
			// 幹部ボタンの表示状態を更新
			setBossButton.spriteName   = string.Format("common_btn_type06_pink_{0}", data.posType == SettingMember.PositionType.BOSS   ? "on" : "off");
			setMemberButton.spriteName = string.Format("common_btn_type06_blue_{0}", data.posType == SettingMember.PositionType.MEMBER ? "on" : "off");
			setBossButtonLabel.alpha   = data.posType == SettingMember.PositionType.BOSS   ? 1.0f : 0.5f;
			setMemberButtonLabel.alpha = data.posType == SettingMember.PositionType.MEMBER ? 1.0f : 0.5f;
		}

		/// <summary>
		/// 幹部に設定するボタンを押下した時の処理
		/// </summary>
		public void OnTapSetBossButton () {
			if (onTapSetBossButton != null) onTapSetBossButton(this);
		}

		/// <summary>
		/// 団員に戻すボタンを押下した時の処理
		/// </summary>
		public void OnTapSetMemberButton () {
			if (onTapSetMemberButton != null) onTapSetMemberButton(this);
		}

		/// <summary>
		/// ポジションの状態を変える
		/// </summary>
		internal void SetPositionType (SettingMember.PositionType posType) {
			// The position is stored in data before repainting so the buttons reflect it; if
			// buttons are hidden, only the data changes.
			data.UpdatePosType(posType);
			UpdateStatus();
		}
	}
}
