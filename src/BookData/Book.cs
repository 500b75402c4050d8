/*
 * Defines data models for characters and skill books. Char fills CharacterIcon.Data with random
 * values for a given cid. CharList holds a list of characters and a capacity. SkillBook parses one
 * skill entry from a response dictionary, using its key as the group.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BookData;

namespace BookData
{
	/// <summary>
	/// キャラクター
	/// </summary>
	public class Char:CharacterIcon.Data
	{
		public Char(string cid)
		{
			this.cid    = cid;
			mid			= MonoSingleton<DataManager>.instance.DebugRandomCharacterMId();
			// Unity's int RandomRange excludes its upper bound. So attr is 1 to 4, rare is 10 to
			// 70 in steps of 10, awake is 0 to 3, flock is 0 or 1, and price is 0 to 9999.
			attr        = UnityEngine.Random.RandomRange(1,5);
			rare		= UnityEngine.Random.RandomRange(1,8)*10;
			awake       = UnityEngine.Random.RandomRange(0,4);
			flock       = UnityEngine.Random.RandomRange(0,2);
			price		= UnityEngine.Random.RandomRange(0,10000);
		}
	}


	public	class	CharList
	{
		//! 所持上限
		public	int		maxChar;
		public 	List<Char>	charList = new List<Char>();
	}

	// スキル書
	public	class	SkillBook
	{
		/// <summary>
		/// The constructor never sets this, so it stays false unless changed elsewhere.
		/// </summary>
		public	bool	disable = false;

		public	int		type;
		public	int		category;

		public	int		id;		//!< スキルID
		public	int		attr;	//!< 属性
		public	int		rare;	//!< レア度
		public	int		group;	//!< グループ
		public	string	name;	//!< スキル名

		
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="key">グループ.</param>
		/// <param name="data">レスポンス.</param>
		public SkillBook(string key,IDictionary<string, object> data)
		{
			object items;
			// A missing key leaves its field at the default, 0 or null. A present but non-numeric
			// value throws FormatException.
			if(data.TryGetValue("def_skillid", out items)){ id = int.Parse(items.ToString()); }
			if(data.TryGetValue("attr", out items))       { attr = int.Parse(items.ToString()); }
			if(data.TryGetValue("rarity", out items))     { rare = int.Parse(items.ToString()); }
			if(data.TryGetValue("name", out items))       { name = items.ToString(); }

			if(data.TryGetValue("type", out items))       { type = int.Parse(items.ToString()); }
			if(data.TryGetValue("category", out items))   { category = int.Parse(items.ToString()); }

			// The key is parsed without a check, so a key that is not a number throws
			// FormatException.
			group = int.Parse(key);
		}
	}
}
