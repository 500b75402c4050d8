/*
 * Displays one colosseum battle history row with both users, damage, turns, elapsed time and tower
 * group. The type setter picks the play or replay label. The data setter fills or hides the row
 * using the current type and asset, so both must be set before data. UserInfo groups one side's
 * widgets, and its status setter switches the winner lights, win mark and loser mask.
 */
using UnityEngine;

public class ColosseumHistoryItem : MonoBehaviour
{
	public delegate void OnClick(ColosseumHistoryItem item);

	[SerializeField]
	private GameObject container;
	[SerializeField]
	private UserInfo left;
	[SerializeField]
	private UserInfo right;
	[SerializeField]
	private UILabel buttonLabel;
	[SerializeField]
	private UILabel groupLabel;
	[SerializeField]
	private UILabel damageLabel;
    [SerializeField]
    private UILabel countLabel;
    [SerializeField]
	private UILabel timeLabel;
	[SerializeField]
	private UISprite towerSprite;
	[SerializeField]
	private UISprite pickupSprite;
	[SerializeField]
	private Commons.LongTap button;
	[SerializeField]
	private UISprite shinouSprite;

	[HideInInspector]
	public ColosseumBattleList.TYPE _type;
	[HideInInspector]
	public CharacterIconAsset asset;

	private ColosseumData.HistoryData _data;
	public OnClick onClick;

	public ColosseumBattleList.TYPE type
	{
		get
		{
			return _type;
		}
		set
		{
			_type = value;
			// MOVIE shows the play label; every other type shows replay.
			buttonLabel.text = Localization.Get( _type == ColosseumBattleList.TYPE.MOVIE ? "BTL_PLAY" : "BTL_REPLAY" );
		}
	}

	public void OnPressButton()
	{
		if (onClick != null)
			onClick(this);
	}

	public ColosseumData.HistoryData data
	{
		get
		{
			return _data;
		}
		set
		{
			_data = value;
			// Null or spacer entries keep the row object but hide its content.
			if (_data != null && !_data.spacer)
			{
				this.container.gameObject.SetActive(true);

				this.left.icon.Init(_data.left, asset, null);
				// In MOVIE mode the left side is labelled as the player instead of by name.
				this.left.name.text = (_type == ColosseumBattleList.TYPE.MOVIE) ? Localization.Get("CMN_MYSELF") : _data.left.name;
				this.left.rank.text = _data.left.rank.ToString();
				this.left.titlePrefab.Init(_data.left.title1, _data.left.title2);
				this.left.icon.profile = CharacterIconBase.PROFILE.TAP;
				this.left.icon.userID = _data.left.uid.ToString();

				this.right.icon.Init(_data.right, asset, null);
				this.right.name.text = _data.right.name;
				this.right.rank.text = _data.right.rank.ToString();
				this.right.titlePrefab.Init(_data.right.title1, _data.right.title2);
				this.right.icon.profile = CharacterIconBase.PROFILE.TAP;
				this.right.icon.userID = _data.right.uid.ToString();

				if (_type == ColosseumBattleList.TYPE.MOVIE)
				{
					// A non-zero win makes the left user the winner and the right the loser; for
					// other types both sides stay neutral and only the pickup mark may show.
					if (_data.win != 0)
					{
						this.left.status = 1;
						this.right.status = 2;
					}
					else
					{
						this.left.status = 2;
						this.right.status = 1;
					}
					this.pickupSprite.gameObject.SetActive(false);
				}
				else
				{
					this.left.status = 0;
					this.right.status = 0;
					this.pickupSprite.gameObject.SetActive(_data.pickup != 0);
				}

				this.damageLabel.text = data.total_damage.ToString();
				this.countLabel.text = data.total_turn.ToString();
				// rectime is split as minutes: 1505 gives 1505/60/24 = 1 day, 25 % 24 = 1 hour and
				// 1505 % 60 = 5 minutes. Zero parts are skipped, so 0 shows only the
				// CMN_TIME_BEFORE text.
				int day = _data.rectime / 60 / 24;
				int hour = (_data.rectime / 60) % 24;
				int minute = _data.rectime % 60;
				string timeText = string.Empty;
				if (day > 0)
				{
					timeText += Localization.Format("CMN_DAYS_UNIT_FORMAT", day);
				}
				if (hour > 0)
				{
					timeText += Localization.Format("CMN_HOURS_UNIT_FORMAT", hour);
				}
				if (minute > 0)
				{
					timeText += Localization.Format("CMN_MINUTES_UNIT_FORMAT", minute);
				}
				timeText += Localization.Get("CMN_TIME_BEFORE");
				timeLabel.text = timeText;

				// SHINOU mode shows its own mark instead of the tower plate and group label.
				if (Colosseum.bootParam.mode == ColosseumData.MODE.SHINOU)
				{
					shinouSprite.gameObject.SetActive(true);
					this.towerSprite.gameObject.SetActive(false);
					this.groupLabel.gameObject.SetActive(false);
				}
				else
				{
					this.shinouSprite.gameObject.SetActive(false);
					this.towerSprite.gameObject.SetActive(true);
					this.groupLabel.gameObject.SetActive(true);
					this.towerSprite.spriteName = ColosseumData.TowerNamePlate.SpriteName(_data.group_name);
					this.groupLabel.text = Localization.Get("CMN_GROUP") + _data.group_name;
				}
			}
			else
			{
				this.container.gameObject.SetActive(false);
			}

		}
	}

	[System.Serializable]
	public class UserInfo
	{
		public CharacterIconBase icon;
		public UILabel name;
		public UILabel rank;
		[SerializeField]
		internal Commons.UserTitlePrefab titlePrefab;
		public TweenAlpha lights;
		public UISprite win;
		public GameObject mask;

		public int status
		{
			set
			{
				// A status of 1 marks a winner with pulsing lights, whose duration is randomized
				// between 1.2 and 2.0 seconds on each set. A status of 2 marks a loser with the
				// mask, and any other value clears all three.
				if (value == 1)
				{
					this.lights.gameObject.SetActive(true);
					this.lights.duration = Random.Range(1.2f, 2.0f);
					this.lights.ResetToBeginning();
					this.lights.PlayForward();
					win.gameObject.SetActive(true);
					mask.gameObject.SetActive(false);
				}
				else if (value == 2)
				{
					this.lights.gameObject.SetActive(false);
					win.gameObject.SetActive(false);
					mask.gameObject.SetActive(true);
				}
				else
				{
					this.lights.gameObject.SetActive(false);
					win.gameObject.SetActive(false);
					mask.gameObject.SetActive(false);
				}
			}
		}
	}
}
