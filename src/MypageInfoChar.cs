/*
 * Shows a character's name, level and stats on the my-page and builds its icon from a reused
 * CharacterIconBase.Data. UpdateParam later refreshes the rarity and level cap, but only for the
 * character that Set last displayed.
 */
using UnityEngine;

/// <summary>
/// マイページ時のキャラ情報表示モジュール
/// </summary>
public class MypageInfoChar : MonoBehaviour
{
	public UILabel		_namePrefix;
	public UILabel		_name;
	public CharacterIconBase _icon;
	public UILabel		_level;
	public UILabel		_levelMax;
	public UILabel		_hp;
	public UILabel		_atk;
	public UILabel		_def;
	public UILabel		_agi;

	CharacterIconBase.Data iconData = new CharacterIconBase.Data();

	public void Set( AssetBundleLoader loader, MypageData.Char data )
	{
		this._name.text			= data.master.name;
		this._namePrefix.text	= data.master.byword; 
		this._level.text		= data.level.ToString();
		this._levelMax.text		= "/" + data.levelmax.ToString();
		this._hp.text			= data.hp.ToString();
		this._atk.text			= data.atk.ToString();
		this._def.text			= data.def.ToString();
		this._agi.text			= data.agi.ToString();

		this.iconData.mid		= data.mid;
		this.iconData.cid		= data.cid;
		this.iconData.attr		= data.attr;
		this.iconData.rare		= data.rare;
		this.iconData.awake		= data.awake;
		this._icon.Init (this.iconData, null, loader);
		this._icon.enbableCollider = false;
	}

	MasterData.Skill GetSkill(System.Collections.Generic.List<MasterData.Skill> data, int idx)
	{
		try
		{
			// Any failure, such as index 3 on a two-element list or a null list, yields null
			// instead of throwing.
			return data[idx];
		}
		catch( System.Exception )
		{
			return null;
		}
	}

	public void UpdateParam(AssetBundleLoader loader, CharacterDetailData.Detail data)
	{
		// Detail data for another character is ignored, so Set must have run for the same cid
		// first.
		if (iconData.cid != data.cid)
		{
			return;
		}

		iconData.rare = data.rare;
		// The icon is rebuilt with the id fields stored by Set and only the new rarity.
		_icon.Init(iconData, null, loader);

		_levelMax.text		= "/" + data.maxlevel.ToString();
	}
}
