/*
 * Shows one top-ranker entry on the ranking top screen. Init sets the flag and title sprites and
 * the title label from the entry's category. It then resets the icon to untappable and, when the
 * entry has rank data, fills the icon, name, score, title and guild. It also turns on icon tapping
 * for a real user. isEnable ties the LongTap button's state to the icon's visibility, and
 * OnPressButton forwards this item to onTap.
 */
using System;
using UnityEngine;

namespace Ranking
{
	/// <summary>トップ画面のランキングアイテム</summary>
	public class RankingTopItem : MonoBehaviour
	{
		public delegate void OnTapButton(RankingTopItem item);

		public OnTapButton onTap;

		/// <summary>カテゴリ</summary>
		[SerializeField]
		public RANKCATEGORY category;

		[SerializeField]
		public CharacterIconBase icon;

		/// <summary>旗スプライト</summary>
		[SerializeField]
		UISprite flagSprite;

		/// <summary>タイトルスプライト(週間 or 月間)</summary>
		[SerializeField]
		UISprite titleSprite;

		/// <summary>タイトルラベル(日間)</summary>
		[SerializeField]
		UILabel titleLabel;

		/// <summary>名前ラベル</summary>
		[SerializeField]
		UILabel nameLabel;

		/// <summary>ユーザー名称</summary>
		[SerializeField]
		Commons.UserTitlePrefab titlePrefab;

		/// <summary>ポイントラベル</summary>
		[SerializeField]
		UILabel pointLabel;

		/// <summary>所属ギルド</summary>
		[SerializeField]
		UILabel guildLabel;

		[SerializeField]
		Commons.LongTap button;

		public void Init(WinnerData data, CharacterIconAsset iconAsset)
		{
			category = data.category;
			var categoryInfo = RankingUtil.GetCategoryInfo(category);

			// The flag and title sprites are optional. For example, a category whose flagName is X
			// uses the sprite ranking_title_ribbon_X_s.
			if (flagSprite != null)
			{
				flagSprite.spriteName = String.Format("ranking_title_ribbon_{0}_s", categoryInfo.flagName);
			}

			if (titleSprite != null)
			{
				titleSprite.spriteName = String.Format("ranking_text_{0}", categoryInfo.titleName);
				// MakePixelPerfect resizes the sprite widget to the chosen sprite's own size, so
				// title images of different widths are not stretched.
				titleSprite.MakePixelPerfect();
			}
			
			titleLabel.gradientBottom = categoryInfo.bottomColor;
			titleLabel.text = RankingUtil.ToEnumString(category, data.type);

			// The icon starts with no profile action and no collider. Both are turned on below
			// only for an entry with a user id.
			icon.profile = CharacterIconBase.PROFILE.NONE;
			icon.enbableCollider = false;

			// Without rankdata the labels keep their previous text and isEnable is not changed.
			if (data.rankdata != null)
			{
				// ランキングデータあり
				if (data.rankdata.favorite.mid != 0)
				{
					icon.Init(data.rankdata.favorite, iconAsset);
				}
				// A null or empty user name falls back to the not-aggregated text.
				nameLabel.text = !String.IsNullOrEmpty(data.rankdata.uname) ? data.rankdata.uname : Localization.Get("RKG_RANKING_NO_AGGREGATE");
				pointLabel.text = data.rankdata.score;
				
				// A uid of 0 leaves the icon untappable; any other uid is stored as its decimal
				// string for the profile tap.
				if (data.rankdata.uid != 0L)
				{
					icon.profile = CharacterIconBase.PROFILE.TAP;
					icon.userID = String.Format("{0}", data.rankdata.uid);
					icon.enbableCollider = true;
				}
				
				if (titlePrefab != null)
				{
					titlePrefab.Init(data.rankdata.title1, data.rankdata.title2);
				}
				
				if (guildLabel != null)
				{
					guildLabel.text = data.rankdata.gname;
				}
				
				isEnable = true;
			}
		}

		public void OnPressButton()
		{
			if (onTap != null) onTap(this);
		}

		public bool isEnable
		{
			get
			{
				// True only when a LongTap button is assigned and enabled. The setter still shows
				// or hides the icon when button is null.
				return button != null && button.isEnabled;
			}
			set
			{
				if (button != null) button.isEnabled = value;

				icon.gameObject.SetActive(value);
			}
		}
	}
}
