/*
 * One row of a guild list. Init keeps the entry and copies its guild name, average level, tension
 * policy text, master name and guild level into the labels. It also sets up the master's icon from
 * the loaders' icon asset.
 */
using UnityEngine;

public class GuildSearchList : MonoBehaviour
{
	public delegate void OnClickCallback( GuildSearchList guild );
	public OnClickCallback onClick;

	[SerializeField] private UILabel _guild_name;
	[SerializeField] private UILabel _average_rank;
	[SerializeField] private UILabel _policy;
	[SerializeField] private UILabel _master_name;
	[SerializeField] private UILabel _level;

	public CharacterIconBase charIcon;

	/// <summary>
	/// Kept so the list can pass this entry to the detail view when the row is tapped.
	/// </summary>
	public GuildData.SearchList _data;

	public void Init( BonusData.Loaders loaders, GuildData.SearchList data )
	{
		_data = data;
		charIcon.Init( _data.guildMaster, loaders.iconAsset );
		_guild_name.text = _data.guildName;
		_average_rank.text = _data.averageLevel.ToString();
		_policy.text = _data.policy.GetPolicyTensText();
		_master_name.text = _data.guildMaster.userName;
		_level.text = _data.guildLevel;
	}


	/// <summary>
	/// Invokes onClick with this row, but only when a callback is assigned.
	/// </summary>
	private void OnClick()
	{
		if (onClick != null)
		{
			onClick(this);
		}
	}

	/// <summary>
	/// Saves the icon's local scale, resets this row's scale to one, and then writes the saved
	/// value back to the icon.
	/// </summary>
	public void OnEnable()
	{
		Vector3 s = charIcon.transform.localScale;
		transform.localScale = Vector3.one;
		charIcon.transform.localScale = s;
	}
}
