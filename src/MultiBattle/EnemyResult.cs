using UnityEngine;

namespace MultiBattle
{
	/// <summary>
	/// Result card of the opponent a member fought: its favourite, name and its side of the result; the replay button shows
	/// when the result holds the battle (onPressReplay plays it).
	/// </summary>
	public class EnemyResult : MonoBehaviour
	{
		public delegate void OnPressReplay(EnemyResult item);

		public OnPressReplay onPressReplay;

		[SerializeField] MultiCharaIcon icon;
		[SerializeField] UILabel nameLabel;
		[SerializeField] UISprite resultSprite;
		[SerializeField] GameObject replayButton;

		[HideInInspector] public CharacterIconAsset chAsset;
		[HideInInspector] public MonsterIconAsset mnAsset;

		ResultData _data;

		public ResultData data
		{
			get { return _data; }
			set
			{
				_data = value;
				icon.Init(_data == null ? null : _data.npc.favorite, chAsset, mnAsset);
				nameLabel.text = _data == null ? string.Empty : _data.npc.uname;
				resultSprite.gameObject.SetActive(_data != null);
				if (_data != null) resultSprite.spriteName = _data.win ? "text_battlelog_lose" : "text_battlelog_win";
				replayButton.SetActive(_data != null && _data.direct != null);
			}
		}

		public void OnPressButton()
		{
			if (onPressReplay != null && _data != null) onPressReplay(this);
		}
	}
}
