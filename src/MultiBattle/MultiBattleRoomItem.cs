/*
 * Displays one room row in the room list and forwards taps on it. Assigning data refreshes the
 * labels, the level sprite and the favorite-character icon from that RoomData, using the asset the
 * list sets beforehand; assigning null changes nothing on screen. Row taps go through onClick to
 * the list's handler, and icon taps open the character profile scene.
 */
namespace MultiBattle
{
	using UnityEngine;
	/***********************************************************************************************************/
	/// <summary>
	/// 部屋アイテム
	/// </summary>
	public class MultiBattleRoomItem : MonoBehaviour
	{
		public delegate void OnClickItem(MultiBattleRoomItem item);
		/// <summary>
		/// Set by the room list; while null, row presses are ignored.
		/// </summary>
		public OnClickItem				onClick = null;

		/***********************************************************************************************************/
		[SerializeField]
		private UISprite				typeSprite;
		[SerializeField]
		private UILabel					areaLabel;
		[SerializeField]
		private UILabel					nameLabel;
		[SerializeField]
		private UILabel					ownerLabel;
		[SerializeField]
		private UILabel					memberNumLabel;
		[SerializeField]
		private CharacterIconBase		icon;
		public CharacterIconAsset		asset;
		/***********************************************************************************************************/
		private RoomData				_data;
		/***********************************************************************************************************/
		public RoomData data{
			get{ return _data; }
			set{
				_data = value;

				if(_data != null)
				{
					// レベルを色で表示
					typeSprite.spriteName = string.Format("multi_imgtxt_{0:00}", _data.level);
					// The sprite name comes from the level padded to two digits, so level 3 gives
					// multi_imgtxt_03, and MakePixelPerfect then resizes the sprite to match it.
					typeSprite.MakePixelPerfect();

					// 部屋名
					nameLabel.text = _data.name;

					// エリア
					areaLabel.text = _data.areaname;

					// 参加人数
					memberNumLabel.text = string.Format("{0}/{1}", _data.currentMemberNum, _data.maxMemberNum);

					// マスター情報
					var mst = MonoSingleton<DataManager>.instance.GetCharacter(data.favorite.mid);
					// When the favorite's master record is found, the icon shows that character
					// and answers taps; otherwise it is initialised with null and its tap callback
					// cleared, so a recycled row does not keep the previous room's icon handler.
					if(mst != null){
						// アイコンセット
						CharacterIconBase.Data iconData = new CharacterIconBase.Data{
							mid = this._data.favorite.mid,
							rare = this._data.favorite.rare,
							attr = _data.favorite.attr,
							awake = _data.favorite.awake,
						};
						icon.Init(iconData, this.asset);
						icon.onClickCallback = this.OnPressIcon;
					}
					else{
						icon.Init(null, this.asset);
						icon.onClickCallback = null;
					}

					// オーナー情報
					ownerLabel.text = _data.owner;
				}
			}
		}
		/***********************************************************************************************************/
		public void OnPressIcon(CharacterIconBase icon)
		{
			// Opens the profile only when a room is bound and its roomid is non-zero; the roomid
			// is passed as the scene argument.
			if(_data != null && _data.roomid != 0){
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, _data.roomid.ToString());
			}
		}
		/***********************************************************************************************************/
		public void OnPressButton()
		{
			if(onClick != null){ onClick(this); }
		}
		/***********************************************************************************************************/
	}
}
