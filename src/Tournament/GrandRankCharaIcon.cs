/*
 * Fills one ranking row from a RankingUserData. Assigning data first sets rank, which shows a
 * medal sprite for ranks 1 to 3 and a text label otherwise. It then initialises the character icon
 * with the favourite character and asset, and fills the title, level, name, score and
 * remaining-battle labels. asset is passed to the icon only at the moment data is assigned, so
 * assigning asset later does not change the current icon.
 */
using UnityEngine;

namespace Tournament{
public class GrandRankCharaIcon : MonoBehaviour
	{
        [SerializeField]
        private CharacterIconBase icon;
		[SerializeField]
		private UISprite rankSprite;
		[SerializeField]
		private UILabel rankLabel;
		[SerializeField]
		private UILabel titleLabel;
		[SerializeField]
		private UILabel levelLabel;
		[SerializeField]
		private UILabel nameLabel;
		[SerializeField]
		private UILabel pointLabel;
		[SerializeField]
		private UILabel remainLabel;

        [HideInInspector]
        public CharacterIconAsset asset;

		private int _rank = 0;
		private RankingUserData _data;

		public int rank
		{
			get { return _rank;	}
			set 
			{
				_rank = value;

				switch(_rank)
				{
					case 1:
					rankSprite.gameObject.SetActive(true);
					rankLabel.gameObject.SetActive(false);
					rankSprite.spriteName = "common_icon_champion";
					// Resizes the widget to match the sprite just chosen.
					rankSprite.MakePixelPerfect();
					break;

					case 2:
					rankSprite.gameObject.SetActive(true);
					rankLabel.gameObject.SetActive(false);
					rankSprite.spriteName = "common_icon_2nd";
					rankSprite.MakePixelPerfect();
					break;

					case 3:
					rankSprite.gameObject.SetActive(true);
					rankLabel.gameObject.SetActive(false);
					rankSprite.spriteName = "common_icon_3rd";
					rankSprite.MakePixelPerfect();
					break;

					default:
					rankSprite.gameObject.SetActive(false);
					rankLabel.gameObject.SetActive(true);
					// Ranks outside 1 to 3, including 0 and negative values, show as text: rank 12
					// gives "12位".
					rankLabel.text = _rank.ToString() + "位";
					break;
				}
			}
		}

		public RankingUserData data
		{
			get { return _data;	}
			set 
			{
                _data = value;

				// Assigning null stores null but leaves the previous labels and icon unchanged.
				if(_data != null)
				{
					rank = _data.rank;

                    icon.Init(_data.favorite, asset);

					titleLabel.text = TitleData.GetTitle(_data.title1, _data.title2).name;
					levelLabel.text = _data.level.ToString();
					nameLabel.text = _data.uname;
					pointLabel.text = _data.score.ToString();
					remainLabel.text = _data.rest_battle.ToString();
				}
			}
		}
	}
}
