/*
 * Fills one row of a rate battle history list from a history record, showing both players' icon,
 * name, rank, titles and stage, plus the rate change and how long ago the battle was recorded. All
 * layout happens in the data setter, which reads _type and asset, so type and asset should be
 * assigned before data for the win marks, rate label and icons to match. A null or spacer record
 * hides the row's content. Pressing the button passes the row itself to onClick.
 */
using UnityEngine;

namespace RateBattle
{
public class RateBattleHistoryItem : MonoBehaviour
{
	[System.Serializable]
	public class UserInfo
	{
		public CharacterIconBase icon;
		public UILabel name;
		public UILabel rank;
		[SerializeField]internal Commons.UserTitlePrefab titlePrefab;
		public TweenAlpha lights;
		public UISprite win;
		public GameObject mask;
		public UISprite stageSprite;
		public UILabel stageLabel;

		/// <summary>
		/// Write-only switch for the win/lose look. A value of 1 marks the winner: it restarts the
		/// lights tween with a new random duration between 1.2 and 2.0 seconds and shows the win
		/// sprite. A value of 2 marks the loser and shows only the mask. Any other value hides all
		/// three.
		/// </summary>
		public int status {
			set {
				if( value == 1 ) {
					lights.gameObject.SetActive(true);
					lights.duration = Random.Range(1.2f, 2.0f);
					lights.ResetToBeginning();
					lights.PlayForward();
					win.gameObject.SetActive(true);
					mask.gameObject.SetActive(false);
				} else if( value == 2 ) {
					lights.gameObject.SetActive(false);
					win.gameObject.SetActive(false);
					mask.gameObject.SetActive(true);
				} else {
					lights.gameObject.SetActive(false);
					win.gameObject.SetActive(false);
					mask.gameObject.SetActive(false);
				}
			}
		}
	}

	[SerializeField]GameObject container;
	[SerializeField]UserInfo left;
	[SerializeField]UserInfo right;
	[SerializeField]UILabel buttonLabel;
	[SerializeField]UILabel rateLabel;
	[SerializeField]UILabel timeLabel;
	[SerializeField]Commons.LongTap button;
	[HideInInspector]public ColosseumBattleList.TYPE _type;
	[HideInInspector]public CharacterIconAsset asset;

	/// <summary>
	/// Besides storing the value, the setter relabels the button: MOVIE gets BTL_PLAY and every
	/// other type gets BTL_REPLAY. It does not redraw an already assigned record.
	/// </summary>
	public ColosseumBattleList.TYPE type {
		get { return _type; }
		set {
			_type = value;
			buttonLabel.text = Localization.Get(_type == ColosseumBattleList.TYPE.MOVIE ? "BTL_PLAY" : "BTL_REPLAY");
		}
	}

	public delegate void OnClick( RateBattleHistoryItem item );
	public OnClick onClick;

	/// <summary>
	/// Does nothing when no handler is attached.
	/// </summary>
	public void OnPressButton()
	{
		if( onClick != null ) {
			onClick( this );
		}
	}

	ColosseumData.HistoryData _data;

	public ColosseumData.HistoryData data {
		get {
			return _data;
		}
		set {
			_data = value;
			// Spacer records keep their slot in the list but show nothing.
			if( _data != null && !_data.spacer ) {
				container.gameObject.SetActive(true);
				left.icon.Init(_data.left, asset);
				left.name.text = _data.left.name;
				left.rank.text = _data.left.rank.ToString();
				left.titlePrefab.Init( _data.left.title1, _data.left.title2);
				left.icon.profile = CharacterIconBase.PROFILE.TAP;
				left.icon.userID = _data.left.uid.ToString();
				left.stageSprite.spriteName = RankItem.GetStageSpriteName(_data.left.stage);
				// Stage 0 leaves the label empty, though the sprite name is still taken from
				// GetStageSpriteName(0).
				left.stageLabel.text = _data.left.stage == 0 ? string.Empty : RankItem.GetStage(_data.left.stage);
				right.icon.Init(_data.right, asset);
				right.name.text = _data.right.name;
				right.rank.text = _data.right.rank.ToString();
				right.titlePrefab.Init( _data.right.title1, _data.right.title2);
				right.icon.profile = CharacterIconBase.PROFILE.TAP;
				right.icon.userID = _data.right.uid.ToString();
				right.stageSprite.spriteName = RankItem.GetStageSpriteName(_data.right.stage);
				right.stageLabel.text = _data.right.stage == 0 ? string.Empty : RankItem.GetStage(_data.right.stage);
				// In MOVIE lists a nonzero win makes the left player the winner and zero makes the
				// right player the winner. Other types show neither.
				if( _type == ColosseumBattleList.TYPE.MOVIE ) {
					if( _data.win != 0 ) {
						left.status = 1;
						right.status = 2;
					} else {
						left.status = 2;
						right.status = 1;
					}
				} else {
					left.status = 0;
					right.status = 0;
				}
				if( _type == ColosseumBattleList.TYPE.MOVIE ) {
					rateLabel.gameObject.SetActive( true );
					// NGUI colour tags wrap the value. Zero or more is shown in blue with a plus
					// sign, e.g. 15 becomes "+15". A negative value keeps its own minus sign and
					// is shown in red, e.g. -8 becomes "-8".
					if( _data.rate >= 0 ) {
						rateLabel.text = string.Format("[0000bb]+{0}[-]", _data.rate );
					} else {
						rateLabel.text = string.Format("[880000]{0}[-]", _data.rate );
					}
				} else {
					rateLabel.gameObject.SetActive( false );
				}
				// rectime is split as minutes, e.g. 1505 gives day 1, hour (1505 % 1440) / 60 = 1
				// and minute 5. Zero parts are skipped, so 0 yields only the "before" suffix.
				int time = _data.rectime;
				int day = time / 1440;
				int hour = ( time % 1440 ) / 60;
				int minute = time % 60;
				string result = string.Empty;
				if( day > 0 ) {
					result += Localization.Format("CMN_DAYS_UNIT_FORMAT", day );
				}
				if( hour > 0 ) {
					result += Localization.Format("CMN_HOURS_UNIT_FORMAT", hour );
				}
				if( minute > 0 ) {
					result += Localization.Format("CMN_MINUTES_UNIT_FORMAT", minute );
				}
				result += Localization.Get("CMN_TIME_BEFORE");
				timeLabel.text = result;
			} else {
				container.gameObject.SetActive(false);
			}
		}
	}
}
}
