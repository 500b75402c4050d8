/*
 * Shows one tournament title entry as a formatted label plus a trophy icon, and reports presses
 * through onClick with the item itself as the argument.
 */
namespace Tournament
{
	using System;
	using UnityEngine;

	//---------------------------------------------------------
	// TitleItem
	//---------------------------------------------------------
	public class TitleItem : MonoBehaviour
	{
		public class ItemInfo
		{
			public string	name = String.Empty;	// 表示文字列
			public int		aid = 0;
			public int		total = 0;				// 合計
			public int		local = 0;
			public int		trophy = 0;				// トロフィー番号
		}

		public delegate void OnEventCallback(TitleItem item);

		[SerializeField] private UILabel titleLabel;
		[SerializeField] private UISprite itemSprite;
		public OnEventCallback onClick;

		ItemInfo	_data;
		public ItemInfo data {
			get {
				return _data;
			}
			// Assigning null leaves the label and sprite unchanged. Otherwise the label shows name
			// and total through the ordinal format. Trophy values 1, 2 and 3 pick the sprites
			// ending in _3, _2 and _1, and any other value clears the icon.
			set {
				_data = value;
				if (_data != null) {
					titleLabel.text = _data.name;
					titleLabel.text = Localization.Format("TNMT_ORDINAL_FORMAT", _data.name, _data.total);
					switch (_data.trophy) {
					case 1:
						itemSprite.spriteName = "common_icon_trophy_3";	// 金
						break;
					case 2:
						itemSprite.spriteName = "common_icon_trophy_2";	// 銀
						break;
					case 3:
						itemSprite.spriteName = "common_icon_trophy_1";	// 銅
						break;
					default:
						itemSprite.spriteName = String.Empty;
						break;
					}
				}
			}
		}

		public void OnPressButton()
		{
			if (onClick != null) {
				onClick(this);
			}
		}
	}
}
