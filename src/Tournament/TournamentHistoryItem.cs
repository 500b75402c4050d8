/*
 * Shows one tournament history row with two opponents. Assigning data fills the left panel from
 * the first user in user_list and the right panel from the second. It picks winner and loser
 * visuals from the win field and sets the round, points and elapsed-time labels. Null or spacer
 * data hides the container instead. A press is forwarded through the onClick delegate with this
 * item.
 */
using UnityEngine;

namespace Tournament {
	public class TournamentHistoryItem : MonoBehaviour {
		[System.Serializable]
		public class UserInfo {
			public CharacterIconBase icon;
			public UILabel name;
			public UILabel rank;
			[SerializeField] internal Commons.UserTitlePrefab title;
			public TweenAlpha lights;
			public UISprite win;
			public GameObject mask;

			/// <summary>
			/// Value 1 shows the winner lights and win sprite and hides the mask; 2 shows only the
			/// mask; any other value hides all three. Each assignment of 1 picks a new random tween
			/// duration between 1.2 and 2.0 seconds and restarts the tween.
			/// </summary>
			public int status {
				set {
					if (value == 1) {
						lights.gameObject.SetActive(true);
						lights.duration = UnityEngine.Random.Range(1.2f, 2.0f);
						lights.ResetToBeginning();
						lights.PlayForward();
						win.gameObject.SetActive(true);
						mask.gameObject.SetActive(false);
					}
					else if (value == 2) {
						lights.gameObject.SetActive(false);
						win.gameObject.SetActive(false);
						mask.gameObject.SetActive(true);
					}
					else {
						lights.gameObject.SetActive(false);
						win.gameObject.SetActive(false);
						mask.gameObject.SetActive(false);
					}
				}
			}
		}

		public delegate void OnClick(TournamentHistoryItem item);

		[SerializeField]
		GameObject container;

		[SerializeField]
		UserInfo left;

		[SerializeField]
		UserInfo right;
		
		[SerializeField]
		UILabel roundLabel;

		[SerializeField]
		UILabel pointLabel;

		[SerializeField]
		UILabel timeLabel;

        [SerializeField]
        Commons.LongTap button;

        /// <summary>
        /// Assign this before data, because the data setter passes it to both icon Init calls at
        /// once.
        /// </summary>
        [HideInInspector]
		public CharacterIconAsset asset;

		public OnClick onClick;

		public void OnPressButton() {
			if (onClick != null) {
				onClick(this);
			}
		}

		HistoryListData _data;
		public HistoryListData data { 
			get { return _data; }
			set {
				_data = value;
				if (_data != null && !_data.spacer) {
					container.gameObject.SetActive(true);
					// user_list must hold at least two entries, or indexing throws.
					BattleUserData a = _data.user_list[0];
					BattleUserData b = _data.user_list[1];
					left.icon.Init(a, asset);
					left.name.text = a.name;
					left.rank.text = a.rank.ToString();
					left.title.Init(a.title1, a.title2);
					left.icon.profile = CharacterIconBase.PROFILE.TAP;
					left.icon.userID = a.uid.ToString();

					right.icon.Init(b, asset);
					right.name.text = b.name;
					right.rank.text = b.rank.ToString();
					right.title.Init(b.title1, b.title2);
					right.icon.profile = CharacterIconBase.PROFILE.TAP;
                    right.icon.userID = b.uid.ToString();
                    // A non-zero win marks the left user as winner; zero marks the right user.
                    if (_data.win != 0) {
						left.status = 1;
						right.status = 2;
					}
					else {
						left.status = 2;
						right.status = 1;
					}

					roundLabel.text = Localization.Format("TNMT_BATTLE_COUNT_FORMAT", _data.battle_no);
					pointLabel.text = string.Format("{0}BP", _data.score);
					timeLabel.text = Commons.Util.GetPastString(_data.rectime);
				}
				else {
					container.gameObject.SetActive(false);
				}
			}
		}
	}
}
