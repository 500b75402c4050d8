/*
 * Shows one tournament history entry and opens a profile when its icon is tapped. Assigning data
 * switches to REPLAY mode, which shows the win or lose flag and the elapsed-time label and swaps
 * the battle button for the replay button. The labels and icon are filled from the second element
 * of user_list, with the score taken from the entry itself. A tap opens that user's profile only
 * when their uid is non-empty.
 */
using UnityEngine;

namespace Tournament
{
	public class HistoryCharaIcon : MonoBehaviour
	{
        [SerializeField]
        private CharacterIconBase icon;
		[SerializeField]
		private UISprite flagSprite;
		[SerializeField]
		private UILabel dataLabel;
		[SerializeField]
		private UILabel titleLabel;
		[SerializeField]
		private UILabel rankLabel;
		[SerializeField]
		private UILabel nameLabel;
		[SerializeField]
		private UILabel pointLabel;
		[SerializeField]
		public Commons.LongTap battleButton;
		[SerializeField]
		public Commons.LongTap replayButton;

		[HideInInspector]
		public string uid;

        [HideInInspector]
        public CharacterIconAsset asset;

        private MODE _mode;
		private HistoryListData _data;

		public enum MODE
		{
			BATTLE,
			REPLAY,
		}

		public MODE mode
		{
			get { return _mode; }
			set 
			{
				_mode = value; 
				// BATTLE and REPLAY toggle the same four objects in opposite ways.
				switch(_mode)
				{
				case MODE.BATTLE:
					flagSprite.gameObject.SetActive(false);
					dataLabel.gameObject.SetActive(false);
					battleButton.gameObject.SetActive(true);
					replayButton.gameObject.SetActive(false);
					break;

				case MODE.REPLAY:
					flagSprite.gameObject.SetActive(true);
					dataLabel.gameObject.SetActive(true);
					battleButton.gameObject.SetActive(false);
					replayButton.gameObject.SetActive(true);
					break;
				}
			}
		}

		public HistoryListData data
		{
			get { return _data; }
			set 
			{
				_data = value;

				if(_data != null)
				{
					mode = MODE.REPLAY;
					// Any non-zero win value counts as a win.
					if(_data.win != 0)
					{
						flagSprite.spriteName = "common_icon_win";
					}
					else
					{
						flagSprite.spriteName = "common_icon_lose";
					}
					dataLabel.text = Commons.Util.GetPastString(_data.rectime);

					// Index 1 is read without a bounds check, so user_list needs at least two
					// elements.
					BattleUserData res = _data.user_list[1];
                    icon.Init(res, asset);
					titleLabel.text = TitleData.GetTitle(res.title1, res.title2).name;
					rankLabel.text = res.rank.ToString();
					nameLabel.text = res.name;
					pointLabel.text = _data.score.ToString();

                    // Plain assignment replaces any earlier handler instead of adding another one.
                    icon.onClickCallback = OnTap;
				}
			}
		}

        void OnTap(CharacterIconBase icon)
        {
            // _data is read at tap time, so the profile belongs to the most recently assigned
            // entry.
            if (_data != null && !string.IsNullOrEmpty(_data.user_list[1].uid))
            {
                SceneManager.instance.AddScene(SceneId.CharacterProfile, _data.user_list[1].uid);
            }
        }
	}
}
