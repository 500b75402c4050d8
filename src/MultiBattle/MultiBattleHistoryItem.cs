/*
 * Fills one battle-history row from a MemberData in the same way as the friend row, and also shows
 * the guild name. Here the friend request is sent directly instead of being forwarded.
 * OnClickFriend posts the member's uid to "friend/appreq/". When the response arrives, it picks a
 * localized message from the returned status, stores it in Alert.cautionDesc and opens the Alert
 * scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ProtocolService;

namespace MultiBattle {

	/// <summary>
	/// 戦歴アイテム参照クラス
	/// </summary>
	public class MultiBattleHistoryItem : MonoBehaviour {

		[SerializeField] private CharacterIconBase icon;
		[SerializeField] private Commons.UserTitlePrefab title;
		[SerializeField] private UILabel nameLabel;
		[SerializeField] private UILabel gnameLabel;
		[SerializeField] private UILabel rankLabel;
		[SerializeField] private UILabel timeLabel;
		[SerializeField] private UISprite friendSprite;
		[SerializeField] private Commons.LongTap friendButton;

		public CharacterIconAsset asset;

		private MemberData _data;
		public MemberData data {
			get { return this._data; }
			set { this._data = value;
				if(this._data != null) {
					icon.Init(this._data.favorite, asset);
					icon.onClickCallback = this.OnClickIcon;

					title.Init(this._data.title1, this._data.title2);
					nameLabel.text = this._data.uname;
					// A null or empty guild name is replaced by the localized "not belonging"
					// text.
					gnameLabel.text = !string.IsNullOrEmpty(this._data.gname) ? this._data.gname : Localization.Get("GLD_NOT_BELONG");
					rankLabel.text = this._data.level.ToString();
					// Like the friend row, lastplay is shown as minutes below 60, whole hours
					// below 1440, and whole days otherwise.
					if(this._data.lastplay < 60) {
						timeLabel.text = this._data.lastplay.ToString() + Localization.Get("FRND_LASTPLAY_MINITES");
					}
					else if(this._data.lastplay < 1440) {
						timeLabel.text = (this._data.lastplay / 60).ToString() + Localization.Get("FRND_LASTPLAY_HOURS");
					}
					else {
						timeLabel.text = (this._data.lastplay / 1440).ToString() + Localization.Get("FRND_LASTPLAY_DAYS");
					}

					switch(this._data.friend) {
						case 2:
							this.friendSprite.spriteName = "user_data_friend_on";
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
					// A request can only be sent from this row when the friend value is 0.
					friendButton.isEnabled = ( this._data.friend == 0 );
				}
				else {
					icon.Init(null, asset);
					icon.onClickCallback = null;

					title.Init(0,0);
					nameLabel.text = string.Empty;
					gnameLabel.text = string.Empty;
					rankLabel.text = "-";
					timeLabel.text = string.Empty;
					friendSprite.spriteName = null;
					friendButton.isEnabled = false;
				}
			}
		}

		// アイコンクリック
		private void OnClickIcon(CharacterIconBase icon) {
			if(this._data != null && this._data.isEnable) {
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, _data.uid);
			}
		}

		// 申請ボタンクリック
		public void OnClickFriend() {
			// Rows without data or with a disabled member send nothing.
			if(this._data == null || !this._data.isEnable) { return; }
			DefaultService service = new DefaultService();
			service.url = "friend/appreq/";
			service.request.param.Add("friendid", this._data.uid);
			// The handler is attached before ProtocolManager.Request so it is in place when the
			// response is delivered.
			service.onRecieveResponse += (response) => {
					IDictionary<string, object> param = response.responseObject.param;
					// A response without a "status" key leaves status at 0 and so gets the case 0
					// message. A present value is parsed from its string form with int.Parse.
					int status = 0;
					object value;
					if(param.TryGetValue("status", out value)) {
						status = int.Parse(value.ToString());
					}

					// Statuses 1 to 4 each have their own message key, and every other value falls
					// to the generic error text.
					switch(status) {
						// The format receives the member's name and a platform newline as its two
						// arguments.
						case 0:	Alert.cautionDesc = Localization.Format("FRND_APPLY_FORMAT", this._data.uname, System.Environment.NewLine); break;
						case 1:	Alert.cautionDesc = Localization.Get("FRND_REGISTER_ALREADY");				break;
						case 2:	Alert.cautionDesc = Localization.Get("FRND_MAX_MYSELF");						break;
						case 3:	Alert.cautionDesc = Localization.Get("FRND_MAX_OTHER");						break;
						case 4:	Alert.cautionDesc = Localization.Get("FRND_APPLY_PERIOD");					break;
						default:	Alert.cautionDesc = Localization.Get("FRND_APPLY_ERROR");					break;
					}

					// cautionDesc is set before the Alert scene is added, whatever the status was.
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
				};
			ProtocolManager.Request(service);
		}
	}

}
