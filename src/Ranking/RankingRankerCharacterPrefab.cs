/*
 * Row for a character ranking entry: assigning a RankingUserData shows the favorite character
 * icon, a rank badge, the rank number from 4 on, the guild name, user name and score. Unlike the
 * user rows, the icon never opens a profile, since its collider is always turned off.
 */
using UnityEngine;

namespace Ranking
{
    public class RankingRankerCharacterPrefab : MonoBehaviour 
    {
        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("icon")] 
        private CharacterIconBase icon;//アイコン

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("rankSprite")] 
        private UISprite rankSprite;//順位のサプライト

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("rankLabel")] 
        private UILabel rankLabel;//順位のラベル・4位以下

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("nameLabel")] 
        private UILabel nameLabel;//ユーザー名

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("bywordLabel")] 
        private UILabel bywordLabel;//ギルド名

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("pointLabel")] 
        private UILabel pointLabel;//ポイント名

        /// <summary>
        /// Handed to the icon's Init on every assignment, so it must be set before data is.
        /// </summary>
        public CharacterIconAsset asset; //UI

        private RankingUserData _data;

        //発表中はgname
        public RankingUserData data {
            get {
                return _data;
            }
            set {
                _data = value;
                // A null assignment is stored but leaves the widgets showing the previous entry.
                if (_data != null) {
                //Iconの画像
                icon.Init(_data.favorite, asset, null);
                //リンクを無効
                icon.enbableCollider = false;
                // Ranks 1, 2 and 3 use badges a, b and c; any other rank, such as 5 or 0, uses
                // badge d.
                switch (_data.rank) {
                    case 1:
                        rankSprite.spriteName = "ranking_batch_a";
                        break;
                    case 2:
                        rankSprite.spriteName = "ranking_batch_b";
                        break;
                    case 3:
                        rankSprite.spriteName = "ranking_batch_c";
                        break;
                    default:
                        rankSprite.spriteName = "ranking_batch_d";
                        break;
                }
                //順位
                rankLabel.text = _data.rank.ToString();
                //四位以下のみ
                rankLabel.gameObject.SetActive (_data.rank > 3);
                //ギルドのタイトル
                bywordLabel.text = _data.gname;
                //ギルドメンバー名
                nameLabel.text = _data.uname;
                //ポイント
                pointLabel.text = _data.score;
                }
            }
        }
    }
}
