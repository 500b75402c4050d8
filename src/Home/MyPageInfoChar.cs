/*
 * Fills a character info panel from one MypageData.Char record. Set copies the name, title and
 * stats into labels, feeds the icon a reused CharacterIconBase.Data, and takes the illustration,
 * attribute and background textures from the given loader, so that loader must already hold those
 * bundles.
 */
using MypageData;
using System;
using UnityEngine;

namespace Home
{
	internal class MypageInfoChar : MonoBehaviour
	{
		[SerializeField]
		internal UILabel _namePrefix;

		[SerializeField]
		internal UILabel _name;

		[SerializeField]
		internal CharacterIconBase _icon;

		[SerializeField]
		internal UILabel _level;

		[SerializeField]
		internal UILabel _levelMax;

		[SerializeField]
		internal UILabel _hp;

		[SerializeField]
		internal UILabel _atk;

		[SerializeField]
		internal UILabel _def;

		[SerializeField]
		internal UILabel _agi;

		[SerializeField]
		internal UITexture _backTexture;

		[SerializeField]
		internal UITexture _attrTexture;

		[SerializeField]
		internal UITexture _charTexture;

		/// <summary>
		/// Reused by every Set call; the icon is re-initialised from this one instance each time
		/// rather than from a new one.
		/// </summary>
		private CharacterIconBase.Data iconData = new CharacterIconBase.Data();

		internal void Set(AssetBundleLoader loader, MypageData.Char data)
		{
			this._name.text = data.master.name;
			this._namePrefix.text = data.master.byword;
			this._level.text = data.level.ToString();
			// Prefixed with a slash so the pair reads as a fraction; for example, level 12 and max
			// 50 show as 12 and /50.
			this._levelMax.text = "/" + data.levelmax.ToString();
			this._hp.text = data.hp.ToString();
			this._atk.text = data.atk.ToString();
			this._def.text = data.def.ToString();
			this._agi.text = data.agi.ToString();
			this.iconData.mid = data.mid;
			this.iconData.cid = data.cid;
			this.iconData.attr = data.attr;
			this.iconData.rare = data.rare;
			this.iconData.awake = data.awake;
			this._icon.Init(this.iconData, null, loader);
			this._icon.enbableCollider = false;
			this._charTexture.mainTexture = data.LoadIllustTexture(loader);
			this._attrTexture.mainTexture = data.LoadAttrTexture(loader);
			this._backTexture.mainTexture = data.LoadBackTexture(loader);
		}
	}
}
