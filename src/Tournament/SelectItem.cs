/*
 * Renders one battle-select row from a BattleListData through the data setter. A null or spacer
 * entry hides the container. Any other entry sets the rank badge and then fills either the self
 * panel, for the player's own row, or the normal panel, for an opponent. In SELECT mode the normal
 * panel shows a battle button for an unplayed opponent, or a replay button with win or lose text.
 * In other modes it shows an info panel with the win-loss record and remaining games. mode and
 * asset are read by the setter, so they must be set before data.
 */
using UnityEngine;
using Commons;

namespace Tournament
{
    public class SelectItem : MonoBehaviour
    {
        /// <summary>
        /// Widgets for one variant of the row. The self branch fills only the panel, icon, title,
        /// name, level and total-point fields.
        /// </summary>
        [System.Serializable]
        public class ItenInfo
        {
            public GameObject panel = null;
            public CharacterIconBase icon = null;
            [SerializeField] internal UserTitlePrefab title = null;
            public UILabel name = null;
            public UILabel level = null;
            public UILabel totalPoint = null;
            public UILabel point = null;
            public UILabel rectime = null;
            public UISprite resultSprite = null;
            public UILabel result = null;
            public UILabel remain = null;
            public LongTap battleBtn = null;
            public LongTap replayBtn = null;
            public GameObject battlePanel = null;
            public GameObject replayPanel = null;
            public GameObject infoPanel = null;
        }

        [SerializeField] private GameObject container = null;
        [SerializeField] private UISprite bgSprite = null;
        [SerializeField] private UISprite rankSprite = null;
        [SerializeField] private UILabel rankLabel = null;
        [SerializeField] private ItenInfo normalPanel = null;
        [SerializeField] private ItenInfo selfPanel = null;
        [HideInInspector] public CharacterIconAsset asset;

        private BattleListData _data = null;
        [HideInInspector] public TournamentBattleSelect.MODE mode = TournamentBattleSelect.MODE.SELECT;

        /// <summary>
        /// Both buttons come from the normal panel only. The self panel's buttons are not exposed.
        /// </summary>
        public LongTap battleButton { get { return normalPanel.battleBtn; } }
        public LongTap replayButton { get { return normalPanel.replayBtn; } }

        public BattleListData data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;

                if (_data != null && !_data.spacer)
                {
                    container.SetActive(true);

                    // Rank 0 clears both the sprite and the label, so no badge shows. Ranks 4 and
                    // up get the plain badge with the number.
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

                        case 0:
                            rankSprite.spriteName = string.Empty;
                            rankLabel.text = string.Empty;
                            break;

                        default:
                            rankSprite.spriteName = "ranking_batch_d";
                            rankLabel.text = _data.rank.ToString();
                            break;
                    }

                    // SELF picks the self panel. Every other result picks the normal panel, and
                    // the inactive panel is switched off so a reused row shows only one.
                    if (_data.result != RESULTTYPE.SELF)
                    {
                        normalPanel.panel.SetActive(true);
                        selfPanel.panel.SetActive(false);

                        if (mode == TournamentBattleSelect.MODE.SELECT)
                        {
                            if (_data.result == RESULTTYPE.NONE)
                            {
                                normalPanel.battlePanel.SetActive(true);
                                normalPanel.replayPanel.SetActive(false);
                            }
                            else
                            {
                                normalPanel.battlePanel.SetActive(false);
                                normalPanel.replayPanel.SetActive(true);
                                // Any result other than NONE or LOSE reaching here shows the win
                                // text.
                                normalPanel.resultSprite.spriteName = _data.result == RESULTTYPE.LOSE ? "tournament_text_lose_l" : "tournament_text_win_l";
                                normalPanel.resultSprite.MakePixelPerfect();
                            }
                            normalPanel.infoPanel.SetActive(false);
                        }
                        else
                        {
                            normalPanel.battlePanel.SetActive(false);
                            normalPanel.replayPanel.SetActive(false);
                            normalPanel.infoPanel.SetActive(true);
                            normalPanel.result.text = Localization.Format("TNMT_WIN_LOSE_FORMAT", _data.win, _data.lose);
                            normalPanel.remain.text = Localization.Format("TNMT_REST_GAME_FORMAT", _data.rest);
                        }

                        bgSprite.spriteName = "user_data_bg2";
                        normalPanel.icon.Init(_data.favorite, asset, null);
                        // Profile tapping is enabled only when the favorite has a uid. Otherwise
                        // the profile is set to NONE so an empty id is never used.
                        if (!string.IsNullOrEmpty(_data.favorite.uid))
                        {
                            normalPanel.icon.profile = CharacterIconBase.PROFILE.TAP;
                            normalPanel.icon.userID = _data.favorite.uid;
                        }
                        else
                        {
                            normalPanel.icon.profile = CharacterIconBase.PROFILE.NONE;
                        }
                        normalPanel.title.Init(_data.title1, _data.title2);
                        normalPanel.name.text = _data.uname;
                        normalPanel.level.text = _data.level.ToString();
                        normalPanel.totalPoint.text = _data.total_score.ToString();
                        // A score of 15 shows as "+15pt". rectime is shown through
                        // Util.GetPastString.
                        normalPanel.point.text = string.Format("+{0}pt", _data.score);
                        normalPanel.rectime.text = Util.GetPastString(_data.rectime);
                    }
                    else
                    {
                        normalPanel.panel.SetActive(false);
                        selfPanel.panel.SetActive(true);

                        // The self row uses a different background. MakePixelPerfect after both
                        // branches resizes whichever background was chosen.
                        bgSprite.spriteName = "user_data_bg";
                        selfPanel.icon.Init(_data.favorite, asset, null);
                        if (!string.IsNullOrEmpty(_data.favorite.uid))
                        {
                            selfPanel.icon.profile = CharacterIconBase.PROFILE.TAP;
                            selfPanel.icon.userID = _data.favorite.uid;
                        }
                        else
                        {
                            selfPanel.icon.profile = CharacterIconBase.PROFILE.NONE;
                        }
                        selfPanel.title.Init(_data.title1, _data.title2);
                        selfPanel.name.text = _data.uname;
                        selfPanel.level.text = _data.level.ToString();
                        selfPanel.totalPoint.text = _data.total_score.ToString();
                    }
                    bgSprite.MakePixelPerfect();
                }
                else
                {
                    container.SetActive(false);
                }
            }
        }
    }
}
