/*
 * Turns string-keyed dictionaries from a decoded response into the ranking screen models: a
 * category selection, a category detail page, a guild-internal ranking, a category list bound to a
 * scene parameter, and the top-level ranking summary. Each constructor keeps its field defaults
 * when given null and reads each key only if present. Nested dictionaries and arrays go to
 * DayInfoData, RankingUserData, TypeListData, EventTypeListData, WinnerData or BannerData. Numbers
 * pass through ToString and int.Parse, so both 3 and "3" give 3, while non-integer text throws
 * FormatException. Arrays must arrive as object[]; any other value under a list key becomes null
 * and the loop or Select over it throws.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ranking 
{
	//### カテゴリー選択データ
	public class CategoryMyData
	{
		/// <summary>
		/// Kept when the dictionary is null or lacks "category".
		/// </summary>
		public RANKCATEGORY category = RANKCATEGORY.COLOSSEUM;
		public DayInfoData today;
		public DayInfoData select_day;
		public List<TypeListData> type_list = new List<TypeListData>();
		public List<TypeListData> rookie_type_list = new List<TypeListData>();
		public List<DayInfoData> term_list = new List<DayInfoData>();
		public RankingUserData my_data;

		public CategoryMyData(IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object obj;
			// The parsed integer is cast to RANKCATEGORY without a range check, so a number with
			// no matching member still yields that numeric enum value.
			if (data.TryGetValue ("category", out obj))
				category = (RANKCATEGORY)int.Parse (obj.ToString());

			if (data.TryGetValue ("today", out obj))
				today = new DayInfoData (obj as IDictionary<string, object>);

			if (data.TryGetValue ("select_day", out obj))
				select_day = new DayInfoData (obj as IDictionary<string, object>);

			if (data.TryGetValue ("my_data", out obj))
				my_data = new RankingUserData (obj as IDictionary<string, object>);

			// Entries are appended one by one; an element that is not a dictionary reaches
			// TypeListData as null.
			if (data.TryGetValue ("type_list", out obj))
				foreach (var d in (obj as object[]))
					type_list.Add (new TypeListData(d as IDictionary<string, object>));

			if (data.TryGetValue ("rookie_type_list", out obj))
				foreach (var d in (obj as object[]))
					rookie_type_list.Add (new TypeListData(d as IDictionary<string, object>));

			if (data.TryGetValue ("term_list", out obj))
				term_list = (obj as object[]).Select(p => new DayInfoData(p as IDictionary<string, object>)).ToList();;
		}
	}

	//### カテゴリーデータ
	public class CategoryDetailData
	{
		public RANKCATEGORY category = RANKCATEGORY.COLOSSEUM;
		public int type = 0;
		public int sub_type = 0;
		public string sub_name = string.Empty;
		public DayInfoData today;
		public DayInfoData select_day;
		public List<RankingUserData> user_list = new List<RankingUserData>();
		public List<DayInfoData> term_list = new List<DayInfoData>();
		public RankingUserData my_data;
		public BannerData banner;
		public string bonusUrl;
		public string rookieTerm;

		public CategoryDetailData(IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object obj;
			if (data.TryGetValue ("category", out obj))
				category = (RANKCATEGORY)int.Parse (obj.ToString());

			if (data.TryGetValue ("type", out obj))
				type = int.Parse (obj.ToString());

			if (data.TryGetValue ("sub_type", out obj))
				sub_type = int.Parse (obj.ToString());

			if (data.TryGetValue ("sub_name", out obj))
				sub_name = obj.ToString ();

			if (data.TryGetValue ("today", out obj))
				today = new DayInfoData (obj as IDictionary<string, object>);

			if (data.TryGetValue ("select_day", out obj))
				select_day = new DayInfoData (obj as IDictionary<string, object>);

			if (data.TryGetValue ("my_data", out obj))
				my_data = new RankingUserData (obj as IDictionary<string, object>);

			if (data.TryGetValue ("user_list", out obj))
				foreach (var d in (obj as object[]))
					user_list.Add (new RankingUserData(d as IDictionary<string, object>));
			
			// Only a concrete Dictionary passes the as-cast; any other IDictionary implementation
			// reaches BannerData as null.
			if (data.TryGetValue ("banner", out obj))
				banner = new BannerData (obj as Dictionary<string, object>);

			// The key is all lower case although the field is camel-cased.
			if (data.TryGetValue ("bonusurl", out obj))
				bonusUrl = obj.ToString ();

			if (data.TryGetValue ("term_list", out obj))
				term_list = (obj as object[]).Select(p => new DayInfoData(p as IDictionary<string, object>)).ToList();;

			if (data.TryGetValue ("rookie_term", out obj))
				rookieTerm = obj.ToString();
		}
	}

	public class GuildInsideData
	{
		public int status;
		public string statusMsg;
		public string eventId;
		public RankingUserData my_data;
		public List<RankingUserData> user_list = new List<RankingUserData>();
		public BannerData banner;

		public GuildInsideData(IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object obj;
			if (data.TryGetValue ("status", out obj))
				status = int.Parse (obj.ToString());

			// A non-zero status stops parsing after the message, so eventId, my_data and banner
			// stay null and user_list stays empty. A missing "status" key leaves it at 0, so the
			// rest is read as for a success.
			if (status != 0) {
				if (data.TryGetValue ("stsmsg", out obj))
					statusMsg = obj.ToString();
				return;
			}

			if (data.TryGetValue ("evid", out obj))
				eventId = obj.ToString();

			if (data.TryGetValue ("my_data", out obj))
				my_data = new RankingUserData (obj as IDictionary<string, object>);

			if (data.TryGetValue ("user_list", out obj))
				foreach (var d in (obj as object[]))
					user_list.Add (new RankingUserData(d as IDictionary<string, object>));

			if (data.TryGetValue ("banner", out obj))
				banner = new BannerData (obj as Dictionary<string, object>);
		}
	}

	//### カテゴリーデータ
	public class CategoryData
	{
		/// <summary>
		/// Overwritten by the constructor even when the dictionary is null, because that assignment
		/// comes before the null check.
		/// </summary>
		public AddSceneParam sceneParam = AddSceneParam.COLOSSEUM_MONTHLY;
		public List<DayInfoData> term_list = new List<DayInfoData>();
		public List<TypeListData> type_list = new List<TypeListData>();
		public List<EventTypeListData> event_list = new List<EventTypeListData>();
		public RankingUserData my_data;
		/// <summary>
		/// Derived from sceneParam on every read rather than stored, so it always follows the
		/// current sceneParam.
		/// </summary>
		public RANKCATEGORY category {
			get {
				return this.sceneParam.convertToRankCategoryFrom();
			}
		}

		public CategoryData(AddSceneParam sceneParam, IDictionary<string, object> data)
		{
			this.sceneParam = sceneParam;

			if (data == null)
				return;
			
			object obj;

			if (data.TryGetValue ("term_list", out obj))
				foreach (var d in (obj as object[]))
					term_list.Add (new DayInfoData (d as IDictionary<string, object>));

			if (data.TryGetValue ("type_list", out obj))
				foreach (var d in (obj as object[]))
					type_list.Add (new TypeListData (d as IDictionary<string, object>));

			if (data.TryGetValue ("event_list", out obj))
				foreach (var d in (obj as object[]))
					event_list.Add (new EventTypeListData (d as IDictionary<string, object>));


			if (data.TryGetValue ("my_data", out obj))
				my_data = new RankingUserData(obj as IDictionary<string, object>);

		}
	}

	//### ランキングデータ
	class RankingData 
	{
		/// <summary>
		/// These readonly fields are set only in the constructor. The list fields start empty, so
		/// they are non-null when their keys are missing or data is null, while the single rankers
		/// stay null.
		/// </summary>
		readonly internal List<RankingUserData> monthlyRankerList = new List<RankingUserData>();
		readonly internal RankingUserData weeklyTopRanker;
		readonly internal RankingUserData dailyTopRanker;
		readonly internal WinnerData maniacTopRanker;
		readonly internal RankingUserData rookieTopRanker;
		readonly internal List<EventTypeListData> eventList = new List<EventTypeListData>();
		readonly internal List<EventTypeListData> eventGuildList = new List<EventTypeListData>();
		readonly internal bool flgShowSkill;
		readonly internal bool flgShowAbility;
		readonly internal bool isEnabledRookieBattleShip;

		internal RankingData(IDictionary<string, object> data)
		{
			if (data == null)
				return;
			
			object obj;
			if (data.TryGetValue ("mcplist", out obj))
				monthlyRankerList = (obj as object[]).Select(p => new RankingUserData(p as IDictionary<string, object>)).ToList();;

			if (data.TryGetValue ("wcpuser", out obj))
				weeklyTopRanker = new RankingUserData (obj as IDictionary<string, object>);

			if (data.TryGetValue ("dcpuser", out obj))
				dailyTopRanker = new RankingUserData (obj as IDictionary<string, object>);

			if (data.TryGetValue ("mtopuser", out obj))
				maniacTopRanker = new WinnerData (obj as IDictionary<string, object>);

			if (data.TryGetValue ("ruser", out obj))
				rookieTopRanker = new RankingUserData (obj as IDictionary<string, object>);

			if (data.TryGetValue ("elist", out obj))
				eventList = (obj as object[]).Select(p => new EventTypeListData(p as IDictionary<string, object>)).ToList();;

			if (data.TryGetValue ("eglist", out obj))
				eventGuildList = (obj as object[]).Select(p => new EventTypeListData(p as IDictionary<string, object>)).ToList();;

			// Only the value 1 counts as on; 0, 2 or any other integer gives false.
			if (data.TryGetValue ("flg_sk", out obj))
				flgShowSkill = int.Parse(obj.ToString()) == 1;

			if (data.TryGetValue ("flg_av", out obj))
				flgShowAbility = int.Parse(obj.ToString()) == 1;

			if (data.TryGetValue ("flg_rbs", out obj))
				isEnabledRookieBattleShip = int.Parse(obj.ToString()) == 1;

		}
	}

	public class TermInfoData : DayInfoData
	{
		public TERMTYPE term;

		/// <summary>
		/// Stores the term type and passes year and month to the DayInfoData base constructor.
		/// </summary>
		public TermInfoData(TERMTYPE term, int year, int month, int day) : base(year, month)
		{
			this.term = term;
		}
	}

}
