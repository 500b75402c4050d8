/*
 * Fills one row of the recruiting-room list with the room level's sprite, name, area, owner and
 * the owner's favorite character icon. Row presses go to onClick, and icon clicks open the profile
 * scene with the room id as text. Assigning null leaves the previous display unchanged.
 */
using UnityEngine;

namespace MultiBattle {
	/// <summary>
	/// 募集ルームアイテム参照クラス
	/// </summary>
	public class MultiBattleInviteRoomItem : MonoBehaviour {

		public delegate void OnClickItem(MultiBattleInviteRoomItem item);
		public OnClickItem onClick;

		[SerializeField] private UISprite typeSprite;
		[SerializeField] private UILabel areaLabel;
		[SerializeField] private UILabel nameLabel;
		[SerializeField] private UILabel ownerLabel;
		[SerializeField] private CharacterIconBase icon;

		public CharacterIconAsset asset;

		private RoomData _data;
		public RoomData data {
			get { return this._data; }
			set { this._data = value;
				if(this._data != null) {
					// The level is zero-padded to two digits, so level 3 gives "multi_imgtxt_03".
					typeSprite.spriteName = string.Format("multi_imgtxt_{0:00}", _data.level);
					typeSprite.MakePixelPerfect();
					nameLabel.text = this._data.name;
					areaLabel.text = this._data.areaname;
					// The icon is built only when the character exists in master data; otherwise
					// it is cleared and loses its click handler.
					MasterData.Character chara = MonoSingleton<DataManager>.instance.GetCharacter(this._data.favorite.mid);
					if(chara != null) {
						// Only mid, rare, attr and awake are copied from the room's favorite into
						// the icon data.
						CharacterIconBase.Data d = new CharacterIconBase.Data{ mid=this._data.favorite.mid, rare=this._data.favorite.rare, attr=this._data.favorite.attr, awake=this._data.favorite.awake };
						icon.Init(d, asset);
						icon.onClickCallback = this.OnClickIcon;
					}
					else {
						icon.Init(null, asset);
						icon.onClickCallback = null;
					}
					ownerLabel.text = this._data.owner;
				}
			}
		}

		// アイコンクリック
		private void OnClickIcon(CharacterIconBase icon) {
			// A room id of 0 opens nothing.
			if(_data != null && _data.roomid != 0) {
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, _data.roomid.ToString());
			}
		}

		// ボタン押下
		public void OnPressButton() {
			if(this.onClick != null) { this.onClick(this); }
		}
	}

}
