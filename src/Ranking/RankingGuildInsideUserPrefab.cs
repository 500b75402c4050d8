/*
 * Row in the guild-internal ranking list: assigning a RankingUserData fills the character icon,
 * rank badge, rank number, optional title, name and score. The icon opens a profile on tap only
 * for entries with a non-zero user id.
 */
using UnityEngine;

namespace Ranking
{
    public class RankingGuildInsideUserPrefab : MonoBehaviour
    {
        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("icon")] 
        private CharacterIconBase icon;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("rankSprite")] 
        private UISprite rankSprite;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("rankLabel")] 
        private UILabel rankLabel;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("titlePrefab")] 
        private Commons.UserTitlePrefab titlePrefab;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("nameLabel")] 
        private UILabel nameLabel;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("pointLabel")] 
        private UILabel pointLabel;

        public CharacterIconAsset asset;

        private RankingUserData _data;

        public RankingUserData data
        {
            get
            {
                return this._data;
            }
            set
            {
                this._data = value;

                // Assigning null stores null but leaves every widget showing the previous entry.
                if (this._data != null)
                {
                    this.icon.Init(this._data.favorite, this.asset, null);
                    // A uid of 0 marks an entry with no user behind it, so the icon gets no
                    // profile link and no collider.
                    if (this._data.uid != 0L)
                    {
                        this.icon.userID = this._data.uid.ToString();
                        this.icon.profile = CharacterIconBase.PROFILE.TAP;
                        this.icon.enbableCollider = true;
                    }
                    else
                    {
                        this.icon.profile = CharacterIconBase.PROFILE.NONE;
                        this.icon.enbableCollider = false;
                    }

                    // Ranks 1 to 3 get their own badge; every other value, including 0 or
                    // negatives, uses the fourth badge.
                    switch (this._data.rank)
                    {
                        case 1:
                            this.rankSprite.spriteName = "ranking_batch_a";
                            break;
                        case 2:
                            this.rankSprite.spriteName = "ranking_batch_b";
                            break;
                        case 3:
                            this.rankSprite.spriteName = "ranking_batch_c";
                            break;
                        default:
                            this.rankSprite.spriteName = "ranking_batch_d";
                            break;
                    }

                    this.rankLabel.text = this._data.rank.ToString();
                    // The number is shown only from rank 4 on, where the generic badge alone
                    // cannot tell ranks apart; e.g. rank 2 shows only badge b, while rank 7 shows
                    // badge d plus "7".
                    this.rankLabel.gameObject.SetActive(this._data.rank > 3);
                    // The title widget is optional in the prefab and skipped when not assigned.
                    if(this.titlePrefab != null)
                    {
                        this.titlePrefab.Init(this._data.title1, this._data.title2);
                    }
                    this.nameLabel.text = this._data.uname;
                    this.pointLabel.text = this._data.score;
                }
            }
        }
    }
}
