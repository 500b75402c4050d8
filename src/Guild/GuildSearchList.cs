/*
 * One row in a guild list. Init stores the SearchList and fills the icon and labels from it, and
 * the stored _data is what the detail popup receives when the row is tapped.
 */
using UnityEngine;

namespace Guild
{
	public class GuildSearchList : MonoBehaviour 
	{
		public OnClickCallback onClick;

		[SerializeField]
		private UILabel _guild_name;
		[SerializeField]
		private UILabel _average_rank;
		[SerializeField]
		private UILabel _policy;
		[SerializeField]
		private UILabel _master_name;
		[SerializeField]
		private UILabel _level;

		public CharacterIconBase charIcon;

		public GuildData.SearchList _data;

		public delegate void OnClickCallback(GuildSearchList guild);


		public void Init(BonusData.Loaders loaders , GuildData.SearchList data)
		{
			_data = data;
			charIcon.Init(_data.guildMaster, loaders.iconAsset);
			_guild_name.text = _data.guildName;
			_average_rank.text = _data.averageLevel.ToString();
			_policy.text = _data.policy.GetPolicyTensText();
			_master_name.text = _data.guildMaster.userName;
			_level.text = _data.guildLevel;
		}

		void OnClick()
		{
			if (onClick != null)
				onClick( this );
		}

		/// <summary>
		/// Resets the row's own scale to one while keeping the icon's local scale as it was before
		/// the reset.
		/// </summary>
		public void OnEnable ()
		{
			var pScale = charIcon.transform.localScale;
			transform.localScale = Vector3.one;
			charIcon.transform.localScale = pScale;
		}

	}
}
