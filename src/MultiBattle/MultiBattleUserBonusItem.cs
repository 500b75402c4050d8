using UnityEngine;

namespace MultiBattle
{
	/// <summary>A member's row of the result's bonuses: the member (favourite, name) and each bonus they brought, one a line.</summary>
	public class MultiBattleUserBonusItem : MonoBehaviour
	{
		[SerializeField] CharacterIconBase icon;
		[SerializeField] UILabel nameLabel;
		[SerializeField] UILabel bonusLabel;

		public BonusData.Loaders loaders;

		UserBonus _data;

		public UserBonus data
		{
			get { return _data; }
			set
			{
				_data = value;
				icon.Init(_data == null ? null : _data.user.favorite, loaders == null ? null : loaders.iconAsset);
				nameLabel.text = _data == null ? string.Empty : _data.user.uname;
				var sb = new System.Text.StringBuilder();
				if (_data != null)
				{
					foreach (BattleBonus b in _data.bonuses)
					{
						if (sb.Length > 0) sb.Append('\n');
						sb.Append(b.title);
						if (b.bonus != null) sb.Append(Localization.Get("CMN_CROSS")).Append(b.bonus.num);
					}
				}
				bonusLabel.text = sb.ToString();
			}
		}
	}
}
