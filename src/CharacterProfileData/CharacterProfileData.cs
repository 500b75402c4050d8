/*
 * Parses profile response dictionaries into plain objects: Char for one character, Party for a
 * team with its Char list, Guild for guild control values, plus a Parties list wrapper and a User
 * record. Each constructor reads keys with TryGetValue, so absent keys keep field defaults.
 * Present values go through int.Parse or long.Parse and throw if they are not numeric.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using MasterData;

namespace CharacterProfileData
{
	public class Char : CharacterIconBase.Data
	{
		public string cname = string.Empty;

		public Char(IDictionary<string, object> data) : base()
		{
			object obj;

			// mid is read first because the master lookup at the end needs it.
			if (data.TryGetValue("mid", out obj) == true)
			{
				mid = long.Parse(obj.ToString());
			}

			if (data.TryGetValue("cid", out obj) == true)
			{
				cid = obj.ToString();
			}

			if (data.TryGetValue("attr", out obj) == true)
			{
				attr = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("awake", out obj) == true)
			{
				awake = int.Parse(obj.ToString());
			}

			// When present, "awake_cnt" overwrites the value read from "awake".
			if (data.TryGetValue("awake_cnt", out obj) == true)
			{
				awake = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("rare", out obj) == true)
			{
				rare = int.Parse(obj.ToString());
			}

			var mCharacter = MonoSingleton<DataManager>.instance.GetCharacter(mid);
			// cname stays empty when the master data has no entry for mid.
			if (mCharacter != null)
			{
				cname = mCharacter.name;
			}
		}
	}

	public class Party
	{
		public int pid;
		public string name;
		public long bpt;
		public List<Char> chars = new List<Char>();

		public Party(IDictionary<string, object> data)
		{
			object obj;

			if (data.TryGetValue("pid", out obj) == true)
			{
				pid = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("name", out obj) == true)
			{
				name = obj.ToString();
			}

			if (data.TryGetValue("bpt", out obj) == true)
			{
				bpt = long.Parse(obj.ToString());
			}

			if (data.TryGetValue("chars", out obj) == true)
			{
				var json = obj as object[];
				foreach (var one in json)
				{
					chars.Add(new Char(one as IDictionary<string, object>));
				}
			}
		}

		public bool is_empty
		{
			get
			{
				return chars.Count > 0;
			}
		}
	}

	public class Parties
	{
		private List<Party> parties = new List<Party>();
		public Parties()
		{			
		}

		public void Add(IDictionary<string, object> data)
		{
			parties.Add(new Party(data));
		}

		/// <summary>
		/// An out-of-range index is caught and returns null instead of throwing.
		/// </summary>
		public Party Get(int idx)
		{
			try
			{
				return parties[idx];
			}
			catch(Exception)
			{
				return null;
			}
		}
	}

	public class User
	{
		public string userID;
		public string userName;
		public int userRank;
		public TitleData userTitle;

		public User(string id, string name, int rank, TitleData t)
		{
			userID = id;
			userName = name;
			userRank = rank;
			userTitle = t;
		}
	}

	public class Guild
	{
		public int ctrlType;
		public int profHP;
		public int profAtk;
		public int profDef;
		public int profSpd;
		public int bookMark;

		public Guild(IDictionary<string, object> data)
		{
			// A missing "ctrl" leaves ctrlType 0, which CharacterProfile treats as hiding the
			// guild button.
			ctrlType	= 0;
			profHP		= 0;
			profAtk		= 0;
			profDef		= 0;
			profSpd		= 0;
			bookMark	= 0;

			object obj;

			if (data.TryGetValue("ctrl", out obj) == true)
			{
				ctrlType = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("hp", out obj) == true)
			{
				profHP = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("atk", out obj) == true)
			{
				profAtk = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("def", out obj) == true)
			{
				profDef = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("spd", out obj) == true)
			{
				profSpd = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("bookmark", out obj) == true)
			{
				bookMark = int.Parse(obj.ToString());
			}
		}
	}
}
