/*
 * Data classes built from response dictionaries. Each constructor returns early on a null
 * dictionary and reads only the keys present, so missing keys keep the field defaults. Numbers are
 * parsed from the value's string form, so a malformed number throws FormatException. Nested
 * objects are built the same way: TypeListData holds SubTypeListData, which holds a
 * RankingUserData, which holds a CharaInfoData.
 */
namespace Ranking
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Character summary; rare comes from the master data for mid rather than from the response.
	/// </summary>
	public class CharaInfoData : CharacterIconBase.Data
	{
		public CharaInfoData(IDictionary<string, System.Object> data)
		{
			// A null dictionary returns before the master lookup, so rare is also left unset.
			if (data == null) { return; }
			object value;
			if (data.TryGetValue("mid", out value))
			{
				mid = long.Parse(value.ToString());
			}
			if (data.TryGetValue("attr", out value))
			{
				attr = int.Parse(value.ToString());
			}
			if (data.TryGetValue("awake", out value))
			{
				awake = int.Parse(value.ToString());
			}
			// The lookup runs even when "mid" is missing, using mid's inherited value.
			var character = MonoSingleton<DataManager>.instance.GetCharacter(mid);
			if (character != null)
			{
				rare = character.rare;
			}
		}
	}

	public class RankingUserData
	{
		/// <summary>
		/// FavoriteSkillRanking uses this as a skill id rather than a user id.
		/// </summary>
		public long          uid     = 0;
		public string        uname   = string.Empty;
		/// <summary>
		/// Kept as text and displayed unchanged.
		/// </summary>
		public string        score   = string.Empty;
		public int           title1  = 0;
		public int           title2  = 0;
		public int           level   = 0;
		public string        gname   = string.Empty;
		public CharaInfoData favorite = null;
		/// <summary>
		/// 1 marks the winner in FavoriteRankingTop; FavoriteSkillRanking overwrites it with the
		/// filtered position.
		/// </summary>
		public int           rank    = 0;
		public string        pt_name = string.Empty;

		public RankingUserData(IDictionary<string, System.Object> data)
		{
			if (data == null) { return; }
			object value;
			if (data.TryGetValue("uid", out value))
			{
				uid = long.Parse(value.ToString());
			}
			if (data.TryGetValue("uname", out value))
			{
				uname = value.ToString();
			}
			if (data.TryGetValue("title1", out value))
			{
				title1 = int.Parse(value.ToString());
			}
			if (data.TryGetValue("title2", out value))
			{
				title2 = int.Parse(value.ToString());
			}
			if (data.TryGetValue("level", out value))
			{
				level = int.Parse(value.ToString());
			}
			if (data.TryGetValue("favorite", out value))
			{
				// If the value is not a dictionary, the cast gives null and favorite becomes a
				// CharaInfoData with defaults, not null.
				favorite = new CharaInfoData(value as IDictionary<string, System.Object>);
			}
			if (data.TryGetValue("score", out value))
			{
				score = value.ToString();
			}
			if (data.TryGetValue("rank", out value))
			{
				rank = int.Parse(value.ToString());
			}
			if (data.TryGetValue("gname", out value))
			{
				gname = value.ToString();
			}
			if (data.TryGetValue("pt_name", out value))
			{
				pt_name = value.ToString();
			}
		}
	}

	public class DayInfoData
	{
		public int year  = 0;
		public int month = 0;
		/// <summary>
		/// Neither constructor sets label.
		/// </summary>
		public string label = string.Empty;

		public DayInfoData(int year, int month)
		{
			this.year  = year;
			this.month = month;
		}

		public DayInfoData(IDictionary<string, System.Object> data)
		{
			if (data == null) { return; }
			object value;
			if (data.TryGetValue("year", out value))
			{
				year = int.Parse(value.ToString());
			}
			if (data.TryGetValue("month", out value))
			{
				month = int.Parse(value.ToString());
			}
		}
	}

	public class SubTypeListData
	{
		public string        sub_type = string.Empty;
		public string        title    = string.Empty;
		public string        point    = string.Empty;
		/// <summary>
		/// 0 is shown as a hyphen by MyRankItem.
		/// </summary>
		public int           rank     = 0;
		public RankingUserData top_ranker = null;

		public SubTypeListData(IDictionary<string, System.Object> data)
		{
			if (data == null) { return; }
			object value;
			if (data.TryGetValue("sub_type", out value))
			{
				sub_type = value.ToString();
			}
			if (data.TryGetValue("title", out value))
			{
				title = value.ToString();
			}
			if (data.TryGetValue("point", out value))
			{
				point = value.ToString();
			}
			if (data.TryGetValue("rank", out value))
			{
				rank = int.Parse(value.ToString());
			}
			// The "top_data" key fills top_ranker.
			if (data.TryGetValue("top_data", out value))
			{
				top_ranker = new RankingUserData(value as IDictionary<string, System.Object>);
			}
		}
	}

	public class TypeListData
	{
		public int           type         = 0;
		public RankingUserData top_ranker = null;
		public List<SubTypeListData> sub_type_list = new List<SubTypeListData>();

		public TypeListData(IDictionary<string, System.Object> data)
		{
			if (data == null) { return; }
			object value;
			if (data.TryGetValue("type", out value))
			{
				type = int.Parse(value.ToString());
			}
			if (data.TryGetValue("sub_type_list", out value))
			{
				// Expects an object[]; any element that is not an IDictionary yields a
				// SubTypeListData with defaults.
				foreach (var val in value as object[])
				{
					sub_type_list.Add(new SubTypeListData(val as IDictionary<string, System.Object>));
				}
			}
			if (data.TryGetValue("top_data", out value))
			{
				top_ranker = new RankingUserData(value as IDictionary<string, System.Object>);
			}
		}
	}

	public class BannerData
	{
		/// <summary>
		/// Defaults to the enum value 0 when "type" is missing.
		/// </summary>
		public TRANSITIONID type = 0;
		public string url  = string.Empty;
		public string jump = string.Empty;

		public BannerData(IDictionary<string, System.Object> data)
		{
			if (data == null) { return; }
			object value;
			if (data.TryGetValue("type", out value))
			{
				type = (TRANSITIONID)int.Parse(value.ToString());
			}
			if (data.TryGetValue("url", out value))
			{
				url = value.ToString();
			}
			if (data.TryGetValue("jump", out value))
			{
				jump = value.ToString();
			}
		}
	}

	public class EventTypeListData
	{
		public int type = 0;
		public string sub_type = string.Empty;
		public BannerData banner = null;
		public EventTypeListData(IDictionary<string, System.Object> data)
		{
			if (data == null) { return; }
			object value;
			if (data.TryGetValue("type", out value))
			{
				type = int.Parse(value.ToString());
			}
			if (data.TryGetValue("sub_type", out value))
			{
				sub_type = value.ToString();
			}
			if (data.TryGetValue("banner", out value))
			{
				// The cast is to the concrete Dictionary type, so any other dictionary type also
				// gives a default banner. With the else branch below, banner is set whenever the
				// dictionary itself is not null.
				banner = new BannerData(value as Dictionary<string, System.Object>);
			}
			else
			{
				banner = new BannerData(null);
			}
		}
	}

	public class WinnerData
	{
		/// <summary>
		/// Stays COLOSSEUM when "category" is missing.
		/// </summary>
		public RANKCATEGORY category = RANKCATEGORY.COLOSSEUM;
		public int type = 0;
		/// <summary>
		/// Left null when "data" is missing.
		/// </summary>
		public RankingUserData rankdata;

		public WinnerData(IDictionary<string, System.Object> data)
		{
			if (data == null) { return; }
			object value;
			if (data.TryGetValue("category", out value))
			{
				category = (RANKCATEGORY)int.Parse(value.ToString());
			}
			if (data.TryGetValue("type", out value))
			{
				type = int.Parse(value.ToString());
			}
			if (data.TryGetValue("data", out value))
			{
				rankdata = new RankingUserData(value as IDictionary<string, System.Object>);
			}
		}
	}
}
