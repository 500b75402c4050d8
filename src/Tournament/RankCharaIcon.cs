/*
 * Shows one ranking row for a RankingUserData. All the work is in the data setter, which fills the
 * rank badge or label, character icon, titles, name, score and guild. asset has to be set before
 * data because the setter passes it to the icon's Init. Assigning null only stores it and leaves
 * the widgets showing the previous row.
 */
using UnityEngine;
using Commons;

namespace Tournament
{
    public class RankCharaIcon : MonoBehaviour
    {
        [SerializeField] private UISprite rankSprite = null;
        [SerializeField] private UILabel rankLabel = null;
        [SerializeField] private CharacterIconBase icon = null;
        [SerializeField] private UserTitlePrefab titlePrefab = null;
        [SerializeField] private UILabel nameLabel = null;
        [SerializeField] private UILabel pointLabel = null;
        [SerializeField] private UILabel guildLabel = null;
        [HideInInspector] public CharacterIconAsset asset;

        private RankingUserData _data = null;

        public RankingUserData data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;

                if (_data != null)
                {
                    // With a rank sprite, ranks 1 to 3 get their own badge and an empty label. Any
                    // other rank, including 0 or negatives, gets the plain badge with the number.
                    // Without a sprite, the label shows the localized rank, with "--" for 0 or
                    // below.
                    if (rankSprite != null)
                    {
                        switch (_data.rank)
                        {
                            case 1:
                                rankSprite.spriteName = "ranking_batch_a";
                                rankLabel.text = string.Empty;
                                break;

                            case 2:
                                rankSprite.spriteName = "ranking_batch_b";
                                rankLabel.text = string.Empty;
                                break;

                            case 3:
                                rankSprite.spriteName = "ranking_batch_c";
                                rankLabel.text = string.Empty;
                                break;

                            default:
                                rankSprite.spriteName = "ranking_batch_d";
                                rankLabel.text = _data.rank.ToString();
                                break;
                        }
                    }
                    else
                    {
                        rankLabel.text = Localization.Format("CMN_RANK_UNIT_FORMAT", _data.rank <= 0 ? "--" : _data.rank.ToString());
                    }

                    icon.Init(_data.favorite, asset, null);
                    icon.profile = CharacterIconBase.PROFILE.TAP;
                    icon.userID = _data.favorite.uid;
                    titlePrefab.Init(_data.title1, _data.title2);
                    nameLabel.text = _data.uname;
                    // The lasttype prefix appears only when enableLastType is set and lasttype is
                    // non-empty, for example "B 340BP". Otherwise the text is just the score, such
                    // as "340BP".
                    if (_data.enableLastType && !string.IsNullOrEmpty(_data.lasttype))
                    {
                        pointLabel.text = string.Format("{0} {1}BP", _data.lasttype, _data.score);
                    }
                    else
                    {
                        pointLabel.text = string.Format("{0}BP", _data.score);
                    }
                    // A null or empty guild name shows the localized no-guild text.
                    guildLabel.text = !string.IsNullOrEmpty(_data.guildname) ? _data.guildname : Localization.Get("GLD_NOT_BELONG");
                }
            }
        }
    }
}
