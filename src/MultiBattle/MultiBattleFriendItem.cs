/*
 * Fills one friend-list row from a MemberData: character icon, titles, name, level, a coarse
 * last-play time and a friendship marker. Assigning null resets every widget instead. The row also
 * tracks whether this member has been invited, which swaps the request button for a mask panel.
 * Request-button presses go to whoever subscribed to onCkickInvite, and icon clicks open the
 * member's profile scene.
 */
using UnityEngine;

namespace MultiBattle {
	/// <summary>
	/// フレンドアイテム参照クラス
	/// </summary>
	public class MultiBattleFriendItem : MonoBehaviour {

		public delegate void OnClickInvite(MultiBattleFriendItem item);
		public OnClickInvite onCkickInvite;

		[SerializeField] private CharacterIconBase icon;
		[SerializeField] private Commons.UserTitlePrefab title;
		[SerializeField] private UILabel nameLabel;
		[SerializeField] private UILabel rankLabel;
		[SerializeField] private UILabel timeLabel;
		[SerializeField] private UISprite friendSprite;
		[SerializeField] private Commons.LongTap friendButton;
		[SerializeField] private GameObject maskPanel;

		public CharacterIconAsset asset;

		// 招待したか
		private bool _invited = false;
		/// <summary>
		/// The button and the mask are always set to opposite visibility, so an invited row hides
		/// its request button.
		/// </summary>
		public bool invited {
			get { return this._invited; }
			set { 
				this._invited = value;
				friendButton.gameObject.SetActive(!this._invited);
				maskPanel.SetActive( this._invited );
			}
		}

		private MemberData _data;
		public MemberData data {
			get { return this._data; }
			set { 
				this._data = value;
				if(this._data != null) {
					icon.Init(this._data.favorite, asset);
					icon.onClickCallback = this.OnClickIcon;

					title.Init(this._data.title1, this._data.title2);
					nameLabel.text = this._data.uname;
					rankLabel.text = this._data.level.ToString();
					// The thresholds treat lastplay as minutes. Values under 60 are shown as
					// minutes and values under 1440 as whole hours by integer division (150 gives
					// 2). Anything larger is shown as whole days (3000 gives 2).
					if(this._data.lastplay < 60) {
						timeLabel.text = this._data.lastplay.ToString() + Localization.Get("FRND_LASTPLAY_MINITES");
					}
					else if(this._data.lastplay < 1440) {
						timeLabel.text = (this._data.lastplay / 60).ToString() + Localization.Get("FRND_LASTPLAY_HOURS");
					}
					else {
						timeLabel.text = (this._data.lastplay / 1440).ToString() + Localization.Get("FRND_LASTPLAY_DAYS");
					}

					// A friend value of 2 or 1 selects one of the two marker sprites and resizes
					// it to that sprite; any other value clears the sprite.
					switch(this._data.friend) {
						case 2:
							friendSprite.spriteName = "user_data_friend_on";
							friendSprite.MakePixelPerfect();
							break;
						case 1:
							friendSprite.spriteName = "user_data_friend_on_light";
							friendSprite.MakePixelPerfect();
							break;
						default:
							friendSprite.spriteName = null;
							break;
					}
					// Only a member whose friend value is 0 can receive a request from this row.
					friendButton.isEnabled = ( this._data.friend == 0 );

					// Going through the property rather than the field keeps the button and mask
					// in step with the data's invited flag.
					this.invited = data.invited;
				}
				else {
					// Without data the icon gets no click handler, and the request button is
					// disabled and cleared of invite state.
					icon.Init(null, asset);
					icon.onClickCallback = null;

					title.Init(0,0);
					nameLabel.text = string.Empty;
					rankLabel.text = "-";
					timeLabel.text = string.Empty;
					friendSprite.spriteName = null;
					friendButton.isEnabled = false;

					this.invited = false;
				}
			}
		}

		// アイコンクリック
		private void OnClickIcon(CharacterIconBase icon) {
			// Disabled members are ignored; the uid is handed to the profile scene as its
			// parameter.
			if(_data != null && _data.isEnable) {
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, _data.uid);
			}
		}

		// 申請ボタンクリック
		public void OnClickFriend() {
			if(onCkickInvite != null) { this.onCkickInvite(this); }
		}
	}

}
