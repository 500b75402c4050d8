/*
 * Turns tournament server responses, given as string-keyed dictionaries, into plain data objects.
 * Each constructor returns early on null and keeps its field defaults; HistoryListData instead
 * marks itself as a spacer. A field is read only when its key exists, and numbers go through
 * int.Parse or long.Parse of the value's ToString, so a non-numeric value throws FormatException.
 * Nested dictionaries and object[] arrays are handed to the matching child constructor, so one
 * response builds a whole tree, for example BattleConfirmData to BattlePartyData to
 * BattleCharaData. Round labels for ENTRYTYPE values come from Utils.GetRound through Localization
 * keys.
 */
using System;
using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// Maps round types to localized labels. Any type without a case, such as NOENTRY, gives
	/// string.Empty.
	/// </summary>
	public class Utils
	{
		public static string GetRound (ENTRYTYPE type)
		{
			switch (type)
			{
			case ENTRYTYPE.FIRSTROUND:  return Localization.Get("TNMT_FIRST_PRE_ROUND");
			case ENTRYTYPE.SECONDROUND: return Localization.Get("TNMT_SECOND_PRE_ROUND");
			case ENTRYTYPE.CONSOLATION: return Localization.Get("TNMT_CONSOLATION_GAME");
			case ENTRYTYPE.FINALROUND:  return Localization.Get("TNMT_MAIN_BATTLE");
			case ENTRYTYPE.DECIDE:      return Localization.Get("TNMT_RANKING_GAME");
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// Result of one tournament battle, with several point fields, the area name and the rank.
	/// Missing keys leave res as LOSE and type as NOENTRY.
	/// </summary>
	public class TournamentInfoData
	{
		public RESULTTYPE res = RESULTTYPE.LOSE;
		public int result_pt = 0;
		public int live_pt = 0;
		public int hp_pt = 0;
		public int turn_pt = 0;
		public int get_pt = 0;
		public ENTRYTYPE type = ENTRYTYPE.NOENTRY;
		public int total_pt = 0;
		public string area_name = string.Empty;
		public int rank = 0;

		public TournamentInfoData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			// The parsed integer is cast to the enum without a range check. A number with no named
			// member is kept as is, and GetRound then returns an empty string for it.
			if (data.TryGetValue("res", out val))
				res = (RESULTTYPE)int.Parse(val.ToString());
			if (data.TryGetValue("result_pt", out val))
				result_pt = int.Parse(val.ToString());
			if (data.TryGetValue("live_pt", out val))
				live_pt = int.Parse(val.ToString());
			if (data.TryGetValue("hp_pt", out val))
				hp_pt = int.Parse(val.ToString());
			if (data.TryGetValue("turn_pt", out val))
				turn_pt = int.Parse(val.ToString());
			if (data.TryGetValue("get_pt", out val))
				get_pt = int.Parse(val.ToString());
			if (data.TryGetValue("type", out val))
				type = (ENTRYTYPE)int.Parse(val.ToString());
			if (data.TryGetValue("total_pt", out val))
				total_pt = int.Parse(val.ToString());
			if (data.TryGetValue("area_name", out val))
				area_name = val.ToString();
			if (data.TryGetValue("rank", out val))
				rank = int.Parse(val.ToString());
		}

		public string GetRound ()
		{
			return Utils.GetRound(type);
		}
	}

	/// <summary>
	/// result and userInfo stay null unless their keys are present. card_info adds one
	/// CharResultInfoData per array element, in array order.
	/// </summary>
	public class ResultInfoData
	{
		public int win = 0;
		public TournamentInfoData result = null;
		public UserResultInfoData userInfo = null;
		public List<CharResultInfoData> charaInfos = new List<CharResultInfoData>();

		public ResultInfoData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("win", out val))
				win = int.Parse(val.ToString());
			if (data.TryGetValue("tournament_info", out val))
				result = new TournamentInfoData(val as IDictionary<string, object>);
			if (data.TryGetValue("user_info", out val))
				userInfo = new UserResultInfoData(val as IDictionary<string, object>);
			// An element that is not a dictionary becomes null through "as", and the child
			// constructor then leaves all its defaults.
			if (data.TryGetValue("card_info", out val))
				foreach (object o in (val as object[]))
					charaInfos.Add(new CharResultInfoData(o as IDictionary<string, object>));
		}
	}

	/// <summary>
	/// Server keys before_* and after_* are mapped onto the prev_* and next_* fields. For example,
	/// before_lv 4 and after_lv 5 give prev_level 4 and next_level 5.
	/// </summary>
	public class CharResultInfoData
	{
		public int max_level = 0;
		public int prev_level = 0;
		public int prev_exp = 0;
		public int prev_exp_max = 0;
		public int next_level = 0;
		public int next_exp = 0;
		public int next_exp_max = 0;

		public CharResultInfoData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("max_level", out val))
				max_level = int.Parse(val.ToString());
			if (data.TryGetValue("before_lv", out val))
				prev_level = int.Parse(val.ToString());
			if (data.TryGetValue("before_exp", out val))
				prev_exp = int.Parse(val.ToString());
			if (data.TryGetValue("before_exp_max", out val))
				prev_exp_max = int.Parse(val.ToString());
			if (data.TryGetValue("after_lv", out val))
				next_level = int.Parse(val.ToString());
			if (data.TryGetValue("after_exp", out val))
				next_exp = int.Parse(val.ToString());
			if (data.TryGetValue("after_exp_max", out val))
				next_exp_max = int.Parse(val.ToString());
		}
	}

	/// <summary>
	/// Level values are parsed as int, while the experience values are parsed as long. The key
	/// "gran" fills money.
	/// </summary>
	public class UserResultInfoData
	{
		public int money = 0;

		public int exp = 0;
		public int prev_level = 0;
		public long prev_exp = 0;
		public long prev_exp_max = 0;
		public int next_level = 0;
		public long next_exp = 0;
		public long next_exp_max = 0;

		public int before_qptmax = 0;
		public int after_qptmax = 0;
		public int before_friendmax = 0;
		public int after_friendmax = 0;
		public int before_charamax = 0;
		public int after_charamax = 0;

		public UserResultInfoData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			// The response key differs from the field name here.
			if (data.TryGetValue("gran", out val))
				money = int.Parse(val.ToString());
			if (data.TryGetValue("exp", out val))
				exp = int.Parse(val.ToString());
			if (data.TryGetValue("before_lv", out val))
				prev_level = int.Parse(val.ToString());
			if (data.TryGetValue("before_exp", out val))
				prev_exp = long.Parse(val.ToString());
			if (data.TryGetValue("before_exp_max", out val))
				prev_exp_max = long.Parse(val.ToString());
			if (data.TryGetValue("after_lv", out val))
				next_level = int.Parse(val.ToString());
			if (data.TryGetValue("after_exp", out val))
				next_exp = long.Parse(val.ToString());
			if (data.TryGetValue("after_exp_max", out val))
				next_exp_max = long.Parse(val.ToString());
			if (data.TryGetValue("before_qptmax", out val))
				before_qptmax = int.Parse(val.ToString());
			if (data.TryGetValue("after_qptmax", out val))
				after_qptmax = int.Parse(val.ToString());
			if (data.TryGetValue("before_friendmax", out val))
				before_friendmax = int.Parse(val.ToString());
			if (data.TryGetValue("after_friendmax", out val))
				after_friendmax = int.Parse(val.ToString());
			if (data.TryGetValue("before_charamax", out val))
				before_charamax = int.Parse(val.ToString());
			if (data.TryGetValue("after_charamax", out val))
				after_charamax = int.Parse(val.ToString());
		}
	}

	/// <summary>
	/// cid, mid, attr, awake and rare are fields inherited from CharacterIconBase.Data. This
	/// constructor fills them alongside the level and stat fields declared here.
	/// </summary>
	public class BattleCharaData : CharacterIconBase.Data
	{
		public int level = 0;
		public int levelmax = 0;
		public int hp = 0;
		public int offense = 0;
		public int defense = 0;
		public int agility = 0;

		public BattleCharaData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("cid", out val))
				cid = val.ToString();
			if (data.TryGetValue("mid", out val))
				mid = long.Parse(val.ToString());
			if (data.TryGetValue("attr", out val))
				attr = int.Parse(val.ToString());
			if (data.TryGetValue("awake", out val))
				awake = int.Parse(val.ToString());
			if (data.TryGetValue("rare", out val))
				rare = int.Parse(val.ToString());
			if (data.TryGetValue("level", out val))
				level = int.Parse(val.ToString());
			if (data.TryGetValue("levelmax", out val))
				levelmax = int.Parse(val.ToString());
			if (data.TryGetValue("hp", out val))
				hp = int.Parse(val.ToString());
			if (data.TryGetValue("offense", out val))
				offense = int.Parse(val.ToString());
			if (data.TryGetValue("defense", out val))
				defense = int.Parse(val.ToString());
			if (data.TryGetValue("agility", out val))
				agility = int.Parse(val.ToString());
		}
	}

	/// <summary>
	/// A selectable party. Its charas list follows the order of the "chars" array.
	/// </summary>
	public class BattlePartyData
	{
		public long pid = 0;
		public string name = string.Empty;
		public int bpt = 0;
		public List<BattleCharaData> charas = new List<BattleCharaData>();

		public BattlePartyData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("pid", out val))
				pid = long.Parse(val.ToString());
			if (data.TryGetValue("name", out val))
				name = val.ToString();
			if (data.TryGetValue("bpt", out val))
				bpt = int.Parse(val.ToString());
			if (data.TryGetValue("chars", out val))
				foreach (object o in (val as object[]))
					charas.Add(new BattleCharaData(o as IDictionary<string, object>));
		}

		/// <summary>
		/// The index must be non-negative. An index equal to or past the count returns null; for
		/// example, index 3 on a three-character party gives null.
		/// </summary>
		public BattleCharaData GetChara (int index)
		{
			if (index < charas.Count)
				return charas[index];
			return null;
		}
	}

	/// <summary>
	/// Parses exactly as CurrentRankingData does, through the base constructor.
	/// </summary>
	public class PastRankingData : CurrentRankingData
	{
		public PastRankingData (IDictionary<string, object> data) : base(data) {}
	}

	/// <summary>
	/// Counts and the player's own rank for one past ranking entry. Each value is 0 when its key is
	/// absent.
	/// </summary>
	public class PastRankingListData
	{
		public int total_count = 0;
		public int local_count = 0;
		public int my_rank = 0;

		public PastRankingListData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("total_count", out val))
				total_count = int.Parse(val.ToString());
			if (data.TryGetValue("local_count", out val))
				local_count = int.Parse(val.ToString());
			if (data.TryGetValue("my_rank", out val))
				my_rank = int.Parse(val.ToString());
		}
	}

	/// <summary>
	/// One area of past results, with its ranking_list entries kept in response order.
	/// </summary>
	public class PastHistoryAreaData
	{
		public int aid = 0;
		public string name = string.Empty;
		public List<PastRankingListData> ranking_list = new List<PastRankingListData>();

		public PastHistoryAreaData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("aid", out val))
				aid = int.Parse(val.ToString());
			if (data.TryGetValue("name", out val))
				name = val.ToString();
			if (data.TryGetValue("ranking_list", out val))
				foreach (object o in (val as object[]))
					ranking_list.Add(new PastRankingListData(o as IDictionary<string, object>));
		}
	}

	/// <summary>
	/// Top of the past-history tree: area_list, then ranking_list, then the counts.
	/// </summary>
	public class PastHistoryData
	{
		public List<PastHistoryAreaData> area_list = new List<PastHistoryAreaData>();

		public PastHistoryData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("area_list", out val))
				foreach (object o in (val as object[]))
					area_list.Add(new PastHistoryAreaData(o as IDictionary<string, object>));
		}
	}

	/// <summary>
	/// Unlike FavoriteData, rare here is read straight from the response.
	/// </summary>
	public class BattleUserData : CharacterIconBase.Data
	{
		public string uid = string.Empty;
		public int type = 0;
		public int title1 = 0;
		public int title2 = 0;
		public string name = string.Empty;
		public int rank = 0;

		public BattleUserData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("uid", out val))
				uid = val.ToString();
			if (data.TryGetValue("type", out val))
				type = int.Parse(val.ToString());
			if (data.TryGetValue("title1", out val))
				title1 = int.Parse(val.ToString());
			if (data.TryGetValue("title2", out val))
				title2 = int.Parse(val.ToString());
			if (data.TryGetValue("name", out val))
				name = val.ToString();
			if (data.TryGetValue("rank", out val))
				rank = int.Parse(val.ToString());
			if (data.TryGetValue("mid", out val))
				mid = long.Parse(val.ToString());
			if (data.TryGetValue("attr", out val))
				attr = int.Parse(val.ToString());
			if (data.TryGetValue("rare", out val))
				rare = int.Parse(val.ToString());
			if (data.TryGetValue("awake", out val))
				awake = int.Parse(val.ToString());
		}
	}

	/// <summary>
	/// Null data marks the entry as a spacer instead of a parsed row. No other path sets spacer to
	/// true.
	/// </summary>
	public class HistoryListData
	{
		public bool spacer = false;
		public long no = 0;
		public long rectime = 0;
		public int win = 0;
		public int battle_no = 0;
		public int score = 0;
		public List<BattleUserData> user_list = new List<BattleUserData>();

		public HistoryListData (IDictionary<string, object> data)
		{
			if (data == null)
			{
				spacer = true;
				return;
			}

			object val;
			if (data.TryGetValue("no", out val))
				no = long.Parse(val.ToString());
			if (data.TryGetValue("rectime", out val))
				rectime = long.Parse(val.ToString());
			if (data.TryGetValue("win", out val))
				win = int.Parse(val.ToString());
			if (data.TryGetValue("battle_no", out val))
				battle_no = int.Parse(val.ToString());
			if (data.TryGetValue("score", out val))
				score = int.Parse(val.ToString());
			if (data.TryGetValue("user_list", out val))
				foreach (object o in (val as object[]))
					user_list.Add(new BattleUserData(o as IDictionary<string, object>));
		}
	}

	public class HistoryData
	{
		public ENTRYTYPE type = ENTRYTYPE.NOENTRY;
		public List<HistoryListData> history_list = new List<HistoryListData>();

		/// <summary>
		/// A history_list element that is not a dictionary becomes null through "as", so it turns
		/// into a spacer entry.
		/// </summary>
		public HistoryData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("type", out val))
				type = (ENTRYTYPE)int.Parse(val.ToString());
			if (data.TryGetValue("history_list", out val))
				foreach (object o in (val as object[]))
					history_list.Add(new HistoryListData(o as IDictionary<string, object>));
		}
	}

	/// <summary>
	/// battle stays null when the key is missing.
	/// </summary>
	public class BattleReplayData
	{
		public BattleData.BattleDirection battle = null;

		public BattleReplayData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("battle", out val))
				battle = new BattleData.BattleDirection(val as IDictionary<string, object>);
		}
	}

	/// <summary>
	/// status starts at 1, so a null or status-less response never reads as 0.
	/// </summary>
	public class BattleExecData
	{
		public int status = 1;
		public BattleData.BattleDirection battle = null;
		public ResultInfoData result = null;
		public ColosseumResultEventPopup.Data evbonus = null;

		public BattleExecData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("status", out val))
				status = int.Parse(val.ToString());
			if (data.TryGetValue("battle", out val))
				battle = new BattleData.BattleDirection(val as IDictionary<string, object>);
			if (data.TryGetValue("result", out val))
				result = new ResultInfoData(val as IDictionary<string, object>);
			if (data.TryGetValue("evbonus", out val))
				evbonus = new ColosseumResultEventPopup.Data(val as IDictionary<string, object>);
		}
	}

	/// <summary>
	/// status starts at 1 here too. lastPartyIndex indexes into parties.
	/// </summary>
	public class BattleConfirmData
	{
		public int status = 1;
		public AreaData area = null;
		public List<BattlePartyData> parties = new List<BattlePartyData>();
		public List<BattleCharaData> enemies = new List<BattleCharaData>();
		public int lastPartyIndex = 0;

		public BattleConfirmData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("status", out val))
				status = int.Parse(val.ToString());
			if (data.TryGetValue("area", out val))
				area = new AreaData(val as IDictionary<string, object>);

			// init_pid is parsed as int and compared with each party's long pid.
			int init_pid = 0;
			if (data.TryGetValue("init_pid", out val))
				init_pid = int.Parse(val.ToString());

			if (data.TryGetValue("parties", out val))
			    foreach (object o in (val as object[]))
				{
					BattlePartyData temp = new BattlePartyData(o as IDictionary<string, object>);
					// lastPartyIndex ends up at the position of the matching party. For pids 10,
					// 20, 30 and init_pid 20 it is 1. With no match it stays 0, and with several
					// matches the last one wins.
					if (temp.pid == init_pid)
						lastPartyIndex = parties.Count;
					parties.Add(temp);
				}
			if (data.TryGetValue("enemies", out val))
				foreach (object o in (val as object[]))
					enemies.Add(new BattleCharaData(o as IDictionary<string, object>));
		}
	}

	/// <summary>
	/// Only uid, mid, attr and awake come from the response.
	/// </summary>
	public class FavoriteData : CharacterIconBase.Data
	{
		public string uid = string.Empty;

		public FavoriteData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("uid", out val))
				uid = val.ToString();
			if (data.TryGetValue("mid", out val))
				mid = long.Parse(val.ToString());
			if (data.TryGetValue("attr", out val))
				attr = int.Parse(val.ToString());
			if (data.TryGetValue("awake", out val))
				awake = int.Parse(val.ToString());

			// rare is looked up by mid from DataManager's character data after mid is parsed. If
			// no character is found, rare keeps its inherited value.
			MasterData.Character chara = MonoSingleton<DataManager>.instance.GetCharacter(mid);
			if (chara != null)
				rare = chara.rare;
		}
	}

	/// <summary>
	/// favorite stays null when the response has no favorite key.
	/// </summary>
	public class RankingUserData
	{
		public string uname = string.Empty;
		public string guildname = string.Empty;
		public int title1 = 0;
		public int title2 = 0;
		public int level = 0;
		public FavoriteData favorite = null;
		public int score = 0;
		public int rank = 0;
		public int rest_battle = 0;
		public bool enableLastType = false;
		public string lasttype = string.Empty;

		public RankingUserData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("uname", out val))
				uname = val.ToString();
			if (data.TryGetValue("guildname", out val))
				guildname = val.ToString();
			if (data.TryGetValue("title1", out val))
				title1 = int.Parse(val.ToString());
			if (data.TryGetValue("title2", out val))
				title2 = int.Parse(val.ToString());
			if (data.TryGetValue("level", out val))
				level = int.Parse(val.ToString());
			if (data.TryGetValue("favorite", out val))
				favorite = new FavoriteData(val as IDictionary<string, object>);
			if (data.TryGetValue("score", out val))
				score = int.Parse(val.ToString());
			if (data.TryGetValue("rank", out val))
				rank = int.Parse(val.ToString());
			if (data.TryGetValue("last_type", out val))
				lasttype = val.ToString();
		}
	}

	/// <summary>
	/// The base constructor parses the shared ranking fields first, then party and type are added.
	/// </summary>
	public class RankingMyData : RankingUserData
	{
		/// <summary>
		/// Without an initializer, a missing type key leaves the enum's zero value, which is not
		/// necessarily NOENTRY.
		/// </summary>
		public ENTRYTYPE type;
		public List<int> party = new List<int>();

		public RankingMyData (IDictionary<string, object> data) : base(data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("party", out val))
				foreach (object o in (val as object[]))
					party.Add(int.Parse(o.ToString()));
			if (data.TryGetValue("type", out val))
				type = (ENTRYTYPE)int.Parse(val.ToString());
		}

		public string GetRound ()
		{
			return Utils.GetRound(type);
		}
	}

	/// <summary>
	/// area and my_data stay null when their keys are missing, and user_list keeps the response
	/// order.
	/// </summary>
	public class CurrentRankingData
	{
		public AreaData area = null;
		public RankingMyData my_data = null;
		public List<RankingUserData> user_list = new List<RankingUserData>();

		public CurrentRankingData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("area", out val))
				area = new AreaData(val as IDictionary<string, object>);
			if (data.TryGetValue("my_data", out val))
				my_data = new RankingMyData(val as IDictionary<string, object>);
			if (data.TryGetValue("user_list", out val))
				foreach (object o in (val as object[]))
					user_list.Add(new RankingUserData(o as IDictionary<string, object>));
		}
	}

	/// <summary>
	/// The same loaders object is passed down to every BonusData.Item, through the chain
	/// RewardInfoData, RewardData, RewardBonusData, Item.
	/// </summary>
	public class RewardBonusData
	{
		public List<BonusData.Item> item_list = new List<BonusData.Item>();

		public RewardBonusData (BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("item_list", out val))
				foreach (object o in (val as object[]))
					item_list.Add(new BonusData.Item(loaders, o as IDictionary<string, object>));
		}
	}

	public class RewardData
	{
		public string name = string.Empty;
		public List<RewardBonusData> bonus_list = new List<RewardBonusData>();
		public int fontsize = 0;

		public RewardData (BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("name", out val))
				name = val.ToString();
			if (data.TryGetValue("bonus_list", out val))
				foreach (object o in (val as object[]))
					bonus_list.Add(new RewardBonusData(loaders, o as IDictionary<string, object>));
			if (data.TryGetValue("fontsize", out val))
				fontsize = int.Parse(val.ToString());
		}
	}

	public class RewardInfoData
	{
		public int local_count = 0;
		public string area_name = string.Empty;
		public List<RewardData> reward_list = new List<RewardData>();

		public RewardInfoData (BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("local_count", out val))
				local_count = int.Parse(val.ToString());
			if (data.TryGetValue("area_name", out val))
				area_name = val.ToString();
			if (data.TryGetValue("reward_list", out val))
				foreach (object o in (val as object[]))
					reward_list.Add(new RewardData(loaders, o as IDictionary<string, object>));
		}
	}

	/// <summary>
	/// start and end are kept as raw strings without parsing.
	/// </summary>
	public class ScheduleData
	{
		public string start = string.Empty;
		public string end = string.Empty;

		public ScheduleData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("start", out val))
				start = val.ToString();
			if (data.TryGetValue("end", out val))
				end = val.ToString();
		}
	}

	public class HomeBattleHistoryData
	{
		public int day { get { return _day; } }
		/// <summary>
		/// Days 1 to 3 format with the day itself. Days 4 and 5 format with day minus 3, so day 4
		/// gives 1 and day 5 gives 2. Day 6 uses the main-battle label, and any other day gives
		/// string.Empty.
		/// </summary>
		public string day_string
		{
			get
			{
				switch (_day)
				{
				case 1:
				case 2:
				case 3:
					return Localization.Format("TNMT_1ST_ROUND_DAYS_FORMAT", day);
				case 4:
				case 5:
					return Localization.Format("TNMT_2ND_ROUND_DAYS_FORMAT", day - 3);
				case 6:
					return Localization.Get("TNMT_MAIN_BATTLE");
				}
				return string.Empty;
			}
		}
		public List<ResultStar.TYPE> battle_list = new List<ResultStar.TYPE>();

		int _day = 0;

		public HomeBattleHistoryData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("day", out val))
				_day = int.Parse(val.ToString());
			if (data.TryGetValue("battle_list", out val))
				foreach (object o in (val as object[]))
					battle_list.Add((ResultStar.TYPE)int.Parse(o.ToString()));
		}
	}

	/// <summary>
	/// Area description with banner asset fields; every string stays empty when its key is missing.
	/// </summary>
	public class AreaData
	{
		public int aid = 0;
		public string name = string.Empty;
		public string banner_asset_path = string.Empty;
		public string banner_asset_name = string.Empty;
		public string banner_img_url = string.Empty;

		public AreaData (IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("aid", out val))
				aid = int.Parse(val.ToString());
			if (data.TryGetValue("name", out val))
				name = val.ToString();
			if (data.TryGetValue("banner_asset_path", out val))
				banner_asset_path = val.ToString();
			if (data.TryGetValue("banner_asset_name", out val))
				banner_asset_name = val.ToString();
			if (data.TryGetValue("banner_img_url", out val))
				banner_img_url = val.ToString();
		}
	}

	/// <summary>
	/// aid and name are declared again here, hiding the base fields. The base constructor fills
	/// AreaData's copies and this one fills its own from the same keys, so both copies hold the
	/// same values whichever type they are read through.
	/// </summary>
	public class AreaInfoData : AreaData
	{
		public int aid = 0;
		public int total_count = 0;
		public int local_count = 0;
		public string name = string.Empty;
		public ENTRYTYPE type = ENTRYTYPE.NOENTRY;
		public int num = 0;

		public AreaInfoData (IDictionary<string, object> data) : base(data)
		{
			if (data == null)
				return;

			object val;
			if (data.TryGetValue("aid", out val))
				aid = int.Parse(val.ToString());
			if (data.TryGetValue("name", out val))
				name = val.ToString();
			if (data.TryGetValue("total_count", out val))
				total_count = int.Parse(val.ToString());
			if (data.TryGetValue("local_count", out val))
				local_count = int.Parse(val.ToString());
			if (data.TryGetValue("type", out val))
				type = (ENTRYTYPE)int.Parse(val.ToString());
			if (data.TryGetValue("num", out val))
				num = int.Parse(val.ToString());
		}

		/// <summary>
		/// Uses this class's name and local_count.
		/// </summary>
		public string GetTitle ()
		{
			return Localization.Format("TNMT_AREA_ORDINAL_FORMAT", name, local_count);
		}

		public string GetRound ()
		{
			return Utils.GetRound(type);
		}

		/// <summary>
		/// Formats num into the round label.
		/// </summary>
		public string GetStage ()
		{
			return Localization.Format("TNMT_ROUND_FORMAT", num);
		}
	}
}
