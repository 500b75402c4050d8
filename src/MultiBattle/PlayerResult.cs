/*
 * Shows one player's entry on a multi-battle result screen. Assigning data rebuilds the whole
 * entry from it, or shows a NO PLAYER placeholder for null, so asset and myUID must be set before
 * data. Pressing the button passes this entry to onPressFriend, and tapping the icon opens that
 * user's profile.
 */
using Commons;
using UnityEngine;

namespace MultiBattle
{
	public class PlayerResult : MonoBehaviour
	{
		public delegate void OnPressFriend(PlayerResult item);

		public OnPressFriend onPressFriend;

		[SerializeField] private CharacterIconBase icon;

		[SerializeField] private UserTitlePrefab title;

		[SerializeField] private UISprite bgSprite;

		[SerializeField] private UISprite nameBgSprite;

		[SerializeField] private UILabel nameLabel;

		[SerializeField] private UISprite lightsSprite;

		[SerializeField] private UISprite resultSprite;

		[SerializeField] private LongTap button;

		[HideInInspector] public CharacterIconAsset asset;

		[HideInInspector] public string myUID = string.Empty;

		private ResultData _data;

		public ResultData data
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
					icon.Init(_data.user.favorite, asset);
					icon.onClickCallback = OnClickIcon;
					title.Init(_data.user.title1, _data.user.title2);
					nameLabel.text = _data.user.uname;
					// DIAMOND, MASTER and LEGEND get their own plate and name background; every
					// other stage uses the default pair.
					switch (_data.user.stage)
					{
					case Definition.RateBattleStage.DIAMOND:
						bgSprite.spriteName = "plate_common_user_diamond";
						nameBgSprite.spriteName = "malti_user_name_diamond";
						break;
					case Definition.RateBattleStage.MASTER:
						bgSprite.spriteName = "plate_common_user_master";
						nameBgSprite.spriteName = "malti_user_name_master";
						break;
					case Definition.RateBattleStage.LEGEND:
						bgSprite.spriteName = "plate_common_user_legend";
						nameBgSprite.spriteName = "malti_user_name_legend";
						break;
					default:
						bgSprite.spriteName = "plate_common_user_type01";
						nameBgSprite.spriteName = "user_data_name_plate";
						break;
					}
					resultSprite.gameObject.SetActive(true);
					// Winners get the lights sprite and the win text, losers the lose text without
					// lights; MakePixelPerfect then resizes the sprite to whichever text image was
					// chosen.
					if (_data.win)
					{
						lightsSprite.gameObject.SetActive(true);
						resultSprite.spriteName = "text_battlelog_win";
					}
					else
					{
						lightsSprite.gameObject.SetActive(false);
						resultSprite.spriteName = "text_battlelog_lose";
					}
					resultSprite.MakePixelPerfect();
					// The button is shown only for enabled users and is disabled on the viewer's
					// own entry, found by comparing uid with myUID.
					if (_data.user.isEnable)
					{
						button.gameObject.SetActive(true);
						button.isEnabled = (_data.user.uid != myUID);
					}
					else
					{
						button.gameObject.SetActive(false);
					}
				}
				else
				{
					icon.Init(null, asset);
					icon.onClickCallback = null;
					title.Clear();
					nameLabel.text = "NO PLAYER";
					resultSprite.gameObject.SetActive(false);
					lightsSprite.gameObject.SetActive(false);
					button.gameObject.SetActive(false);
				}
			}
		}

		public void OnPressButton()
		{
			if (onPressFriend != null)
			{
				onPressFriend(this);
			}
		}

		public void OnClickIcon(CharacterIconBase icon)
		{
			// Only an enabled user with data opens the profile scene, passing the uid.
			if (_data != null && _data.user.isEnable)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, _data.user.uid);
			}
		}

		public void OnClickAbility()
		{
		}
	}
}
