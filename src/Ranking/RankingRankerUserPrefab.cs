/*
 * Row for a user ranking entry: assigning a RankingUserData shows the favorite character icon,
 * rank badge and number, title, user name, score and guild name. The icon links to the user's
 * profile only when uid is non-zero. Rank badge, rank label and title are optional in the prefab
 * and skipped when unassigned, while the icon, name, score and guild labels must be set.
 */
using UnityEngine;

namespace Ranking
{
    public class RankingRankerUserPrefab : MonoBehaviour 
    {
        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("icon")] 
        private CharacterIconBase icon;//アイコン

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("rankSprite")] 
        private UISprite rankSprite;//順位のサプライト

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("rankLabel")] 
        private UILabel rankLabel;//順位のラベル・4位以下

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("titlePrefab")] 
        private Commons.UserTitlePrefab titlePrefab;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("nameLabel")] 
        private UILabel nameLabel;//ユーザー名

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("pointLabel")] 
        private UILabel pointLabel;//ポイント名

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("guildLabel")] 
        private UILabel guildLabel;//ギルド名

        /// <summary>
        /// Passed to the icon on every assignment, so it should be set before data.
        /// </summary>
        public CharacterIconAsset asset; //UI

        private RankingUserData _data;

        //発表中はgname
        public RankingUserData data {
          get {
            return this._data;
          }
          set {
            this._data = value;
              // Assigning null stores null and leaves the widgets showing the previous entry.
              if (this._data != null) {
                //Iconの画像
                this.icon.Init (this._data.favorite, this.asset, null);
                // uid 0 means no user is linked, so tapping the icon does nothing; any other uid
                // becomes the icon's userID string for the profile link.
                if (this._data.uid != 0L) {
                    this.icon.userID = this._data.uid.ToString();
                    this.icon.profile = CharacterIconBase.PROFILE.TAP;
                    this.icon.enbableCollider = true;
                } else {
                    this.icon.profile = CharacterIconBase.PROFILE.NONE;
                    this.icon.enbableCollider = false;
                }

                // セッティングによってはランキング用の小さい王冠画像がない
                if (rankSprite != null)
                {
                // Ranks 1 to 3 map to badges a to c, and every other value maps to badge d.
                switch (this._data.rank) {
                    case 1:
                        this.rankSprite.spriteName= "ranking_batch_a";
                        break;
                    case 2:
                        this.rankSprite.spriteName= "ranking_batch_b";
                        break;
                    case 3:
                        this.rankSprite.spriteName= "ranking_batch_c";
                        break;
                    default:
                        this.rankSprite.spriteName= "ranking_batch_d";
                        break;
                }
                }

                // セッティングによってはランキング用の順位が無い場合もある
                if (this.rankLabel != null)
                {
                //順位
                this.rankLabel.text = this._data.rank.ToString();
                // Top-three ranks rely on the badge alone; from rank 4 on the number is shown,
                // e.g. rank 12 shows badge d and "12".
                this.rankLabel.gameObject.SetActive (this._data.rank > 3);
                }

                //称号
               if(this.titlePrefab != null)
               {
                   this.titlePrefab.Init (this._data.title1, this._data.title2);
               }

                //ギルドメンバー名
                this.nameLabel.text = this._data.uname;
                //ポイント
                this.pointLabel.text = this._data.score;
                //ギルド名
                this.guildLabel.text = this._data.gname;
              }
            }
        }
    }
}
