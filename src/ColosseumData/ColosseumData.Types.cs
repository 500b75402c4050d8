using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The colosseum's data: what colosseum/top, colosseum/entry/*, the battle lists and the results
/// send, read from the server's maps by the callers' names (a missing key keeps the default).
/// </summary>
namespace ColosseumData
{
	static class Read
	{
		public static int Int(IDictionary<string, object> d, string key, int def = 0)
		{
			object v;
			return d != null && d.TryGetValue(key, out v) && v != null ? int.Parse(v.ToString()) : def;
		}

		public static long Long(IDictionary<string, object> d, string key)
		{
			object v;
			return d != null && d.TryGetValue(key, out v) && v != null ? long.Parse(v.ToString()) : 0;
		}

		public static float Float(IDictionary<string, object> d, string key)
		{
			object v;
			return d != null && d.TryGetValue(key, out v) && v != null ? float.Parse(v.ToString(), System.Globalization.CultureInfo.InvariantCulture) : 0f;
		}

		public static bool Bool(IDictionary<string, object> d, string key)
		{
			object v;
			if (d == null || !d.TryGetValue(key, out v) || v == null) return false;
			if (v is bool) return (bool)v;
			int i;
			return int.TryParse(v.ToString(), out i) ? i != 0 : v.ToString().ToLower() == "true";
		}

		public static string Str(IDictionary<string, object> d, string key, string def = "")
		{
			object v;
			return d != null && d.TryGetValue(key, out v) && v != null ? v.ToString() : def;
		}

		public static IDictionary<string, object> Map(IDictionary<string, object> d, string key)
		{
			object v;
			return d != null && d.TryGetValue(key, out v) ? v as IDictionary<string, object> : null;
		}

		public static IEnumerable<IDictionary<string, object>> List(IDictionary<string, object> d, string key)
		{
			object v;
			if (d == null || !d.TryGetValue(key, out v) || !(v is object[])) return Enumerable.Empty<IDictionary<string, object>>();
			return ((object[])v).Select(o => o as IDictionary<string, object>).Where(o => o != null);
		}
	}

	/// <summary>A navigator's line: the voice it speaks and the animations played with it (first while speaking, second after).</summary>
	public class NaviAction
	{
		public string voice = string.Empty;
		public List<string> anims = new List<string>();

		public NaviAction()
		{
		}

		public NaviAction(IDictionary<string, object> data)
		{
			voice = Read.Str(data, "voice");
			object v;
			if (data != null && data.TryGetValue("anims", out v) && v != null)
			{
				if (v is object[]) anims.AddRange(((object[])v).Select(o => o.ToString()));
				else anims.AddRange(v.ToString().Split(',').Where(s => s.Length > 0));
			}
		}
	}

	/// <summary>A voice named by the server ("voice" map: key -> voice id); clip is set once its bundle "voice/ID" is loaded.</summary>
	public class VoiceData
	{
		public string id;
		public AudioClip clip;

		public VoiceData(string id)
		{
			this.id = id;
		}
	}

	/// <summary>The Colosseum scene's boot parameter: mode, event and the scene to return to.</summary>
	public class ColosseumBootParam
	{
		public MODE mode;
		public int eventID;
		public SceneId sceneID;
		/// <summary>The SHINOU leader to challenge (0: none).</summary>
		public long uid;
		public int eventType;
		public string eventSubtype = string.Empty;

		public ColosseumBootParam(MODE mode, int eventID, SceneId sceneID)
		{
			this.mode = mode;
			this.eventID = eventID;
			this.sceneID = sceneID;
		}
	}

	/// <summary>The entry scene's parameter: how the opponent is chosen, whether it continues a run, the tickets used and the background.</summary>
	public class EntryBootParam
	{
		public ENTRYTYPE type;
		public bool retry;
		public int useTotal;
		public int backgroundID;

		public EntryBootParam(ENTRYTYPE type, bool retry, int useTotal = 1, int backgroundID = 7)
		{
			this.type = type;
			this.retry = retry;
			this.useTotal = useTotal;
			this.backgroundID = backgroundID;
		}
	}

	/// <summary>A party member (its icon data and stats).</summary>
	public class Char : CharacterIcon.Data
	{
		public int hp;
		public int atk;
		public int def;
		public int agi;
		public int price;
		public bool select;
		public bool disable;
		public int acce;
		public int acce_awake;
		public List<int> skills = new List<int>();
		public List<int> pskills = new List<int>();

		public Char()
		{
		}

		public Char(IDictionary<string, object> data) : base(data)
		{
			hp = Read.Int(data, "hp");
			atk = Read.Int(data, "atk");
			def = Read.Int(data, "def");
			agi = Read.Int(data, "agi");
			acce = Read.Int(data, "acce");
			acce_awake = Read.Int(data, "acce_awake");
			skills = Ids(data, "skills");
			pskills = Ids(data, "pskills");
		}

		static List<int> Ids(IDictionary<string, object> data, string key)
		{
			object v;
			if (data == null || !data.TryGetValue(key, out v) || !(v is object[])) return new List<int>();
			return ((object[])v).Select(o => int.Parse(o.ToString())).ToList();
		}
	}

	/// <summary>A party: pid, name, battle point and its characters.</summary>
	public class Party
	{
		public int pid;
		public string name = string.Empty;
		public int bpt;
		public List<Char> chars = new List<Char>();

		public Party()
		{
		}

		public Party(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			pid = Read.Int(data, "pid");
			name = Read.Str(data, "name");
			bpt = Read.Int(data, "bpt");
			foreach (var c in Read.List(data, "chars"))
			{
				var ch = new Char(c);
				chars.Add(ch);
				if (iconAsset != null && ch.mid != 0) iconAsset.AddLoadMasterId(ch.mid);
			}
		}

		/// <summary>The character in slot index, or null past the end.</summary>
		public Char GetChar(int index)
		{
			return index >= 0 && index < chars.Count ? chars[index] : null;
		}

		/// <summary>The party's name, or its number when it has none.</summary>
		public string GetName()
		{
			return string.IsNullOrEmpty(name) ? Localization.Get("CMN_PARTY") + pid : name;
		}
	}

	/// <summary>An opponent (or one side of a battle record): its leader card and profile.</summary>
	public class User : CharacterIconBase.Data
	{
		public long uid;
		public string name = string.Empty;
		public int rank;
		public int title1;
		public int title2;
		public int friend;
		public int bpt;
		public int type;
		public int mainpid;
		public int stage;

		public User()
		{
		}

		public User(IDictionary<string, object> data) : base(Read.Map(data, "card") ?? data)
		{
			uid = Read.Long(data, "uid");
			name = Read.Str(data, "name");
			rank = Read.Int(data, "rank");
			title1 = Read.Int(data, "title1");
			title2 = Read.Int(data, "title2");
			friend = Read.Int(data, "friend");
			bpt = Read.Int(data, "bpt");
			type = Read.Int(data, "type");
			mainpid = Read.Int(data, "mainpid");
			stage = Read.Int(data, "stage");
		}
	}

	/// <summary>A ranked player: rank, profile and the value ranked (wins or damage).</summary>
	public class RankUser : CharacterIconBase.Data
	{
		public int rank;
		public string uid = string.Empty;
		public string name = string.Empty;
		public int title1;
		public int title2;
		public long value;

		public RankUser(IDictionary<string, object> data) : base(Read.Map(data, "card") ?? data)
		{
			rank = Read.Int(data, "rank");
			uid = Read.Str(data, "uid");
			name = Read.Str(data, "name");
			title1 = Read.Int(data, "title1");
			title2 = Read.Int(data, "title2");
			value = Read.Long(data, "value");
		}
	}

	/// <summary>The opponent list of colosseum/entry/select: opponents, own parties, tickets and energy.</summary>
	public class SelectData
	{
		public List<User> users = new List<User>();
		public List<Party> parties = new List<Party>();
		public int lastPartyIndex;
		public int ticket;
		public int energy;
		public bool energy_flg;
		public string message;

		public SelectData(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			foreach (var u in Read.List(data, "users"))
			{
				var user = new User(u);
				users.Add(user);
				if (iconAsset != null && user.mid != 0) iconAsset.AddLoadMasterId(user.mid);
			}
			foreach (var p in Read.List(data, "parties")) parties.Add(new Party(iconAsset, p));
			// The server names the last used party by pid; the selector wants its index.
			int pid = Read.Int(data, "pid");
			lastPartyIndex = System.Math.Max(0, parties.FindIndex(p => p.pid == pid));
			ticket = Read.Int(data, "ticket_num");
			energy = Read.Int(data, "energy");
			energy_flg = Read.Bool(data, "energy_flg");
			message = Read.Str(data, "message", null);
		}

		/// <summary>The party at index, the first one when out of range, or an empty one when there is none.</summary>
		public Party GetParty(int index)
		{
			if (index >= 0 && index < parties.Count) return parties[index];
			return parties.Count > 0 ? parties[0] : new Party();
		}
	}

	/// <summary>A tower class: group (F..S) and class in it.</summary>
	public class ClassInfo
	{
		public int group_id;
		public string group_name = string.Empty;
		public int class_id;
		public string class_name = string.Empty;
		public string tower_name = string.Empty;

		public ClassInfo(IDictionary<string, object> data)
		{
			group_id = Read.Int(data, "group_id");
			group_name = Read.Str(data, "group_name");
			class_id = Read.Int(data, "class_id");
			class_name = Read.Str(data, "class_name");
			tower_name = Read.Str(data, "tower_name");
		}
	}

	/// <summary>The tower name plate's sprite for a group ("F" -> "text_tower_f").</summary>
	public static class TowerNamePlate
	{
		public static string SpriteName(string groupName)
		{
			return "text_tower_" + (groupName ?? string.Empty).ToLower();
		}
	}

	/// <summary>Where the colosseum bonus list opens (in a browser or in the app).</summary>
	public class BonusListInfo
	{
		public string url = string.Empty;
		public bool browser;
	}

	/// <summary>The player's colosseum state from colosseum/top: class, points, tickets, energy and the navigator.</summary>
	public class MyData
	{
		public int group_id;
		public string group_name = string.Empty;
		public int class_id;
		public string class_name = string.Empty;
		public int now_pt;
		public int need_pt;
		public int win;
		public float win_rate;
		public int swins;
		public int random_pt;
		public int select_pt;
		public int energy;
		public bool energy_flg;
		public int ticket_num;
		public int ticket_price;
		public bool isFavoriteMax;
		public string treasureBannerUrl = string.Empty;
		public BonusData.Item rankup_bonus;
		public BonusListInfo bonusListInfo;
		public int navi_id;
		public string navi_pos;
		public List<NaviAction> naviActions = new List<NaviAction>();
		public Dictionary<string, VoiceData> voice = new Dictionary<string, VoiceData>();

		protected MyData()
		{
		}

		public MyData(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			group_id = Read.Int(data, "group_id");
			group_name = Read.Str(data, "group_name");
			class_id = Read.Int(data, "class_id");
			class_name = Read.Str(data, "class_name");
			now_pt = Read.Int(data, "now_pt");
			need_pt = Read.Int(data, "need_pt");
			win = Read.Int(data, "win");
			win_rate = Read.Float(data, "win_rate");
			swins = Read.Int(data, "swins");
			random_pt = Read.Int(data, "random_pt");
			select_pt = Read.Int(data, "select_pt");
			energy = Read.Int(data, "energy");
			energy_flg = Read.Bool(data, "energy_flg");
			ticket_num = Read.Int(data, "ticket_num");
			ticket_price = Read.Int(data, "ticket_price");
			isFavoriteMax = Read.Bool(data, "favorite_max");
			treasureBannerUrl = Read.Str(data, "treasure_banner");
			var bonus = Read.Map(data, "rankup_bonus");
			if (bonus != null) rankup_bonus = new BonusData.Item(loaders, bonus);
			var list = Read.Map(data, "bonus_list");
			if (list != null) bonusListInfo = new BonusListInfo { url = Read.Str(list, "url"), browser = Read.Bool(list, "browser") };
			navi_id = Read.Int(data, "navi_id");
			navi_pos = Read.Str(data, "navi_pos", null);
			foreach (var a in Read.List(data, "naviact")) naviActions.Add(new NaviAction(a));
			var voices = Read.Map(data, "voice");
			if (voices != null)
			{
				foreach (var v in voices)
				{
					voice[v.Key] = new VoiceData(v.Value.ToString());
					if (loaders != null) loaders.loader.Add("voice/" + v.Value);
				}
			}
		}

		/// <summary>Takes the voice clips from their loaded bundles.</summary>
		public void LoadVoiceData(AssetBundleLoader loader)
		{
			foreach (var v in voice.Values)
			{
				v.clip = loader.LoadObject("voice/" + v.id, v.id) as AudioClip;
			}
		}
	}

	/// <summary>The SHINOU event's state: round, term, the player's points and rank, and the leader.</summary>
	public class ShinouData
	{
		public int ev_num;
		public string ev_period = string.Empty;
		public int ev_point;
		public int ev_rank;
		public int ev_type;
		public string ev_subtype = string.Empty;
		public string evgname = string.Empty;
		public TopUser top_user;

		public ShinouData(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			ev_num = Read.Int(data, "ev_num");
			ev_period = Read.Str(data, "ev_period");
			ev_point = Read.Int(data, "ev_point");
			ev_rank = Read.Int(data, "ev_rank");
			ev_type = Read.Int(data, "ev_type");
			ev_subtype = Read.Str(data, "ev_subtype");
			evgname = Read.Str(data, "evgname");
			var top = Read.Map(data, "top_user");
			if (top != null) top_user = new TopUser(loaders, top);
		}
	}

	/// <summary>The SHINOU leader: its favourite card and profile, and the challenges left.</summary>
	public class TopUser
	{
		public string uid = string.Empty;
		public string name = string.Empty;
		public int rank;
		public int title1;
		public int title2;
		public string gname = string.Empty;
		public int point;
		public int count;
		public CharacterIconBase.Data favcard;

		public TopUser(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			uid = Read.Str(data, "uid");
			name = Read.Str(data, "name");
			rank = Read.Int(data, "rank");
			title1 = Read.Int(data, "title1");
			title2 = Read.Int(data, "title2");
			gname = Read.Str(data, "gname");
			point = Read.Int(data, "point");
			count = Read.Int(data, "count");
			var card = Read.Map(data, "favcard");
			if (card != null)
			{
				favcard = new CharacterIconBase.Data(card);
				if (loaders != null && favcard.mid != 0) loaders.iconAsset.AddLoadMasterId(favcard.mid);
			}
		}
	}

	/// <summary>One battle record; a null map makes a spacer row.</summary>
	public class HistoryData
	{
		public bool spacer;
		public int no;
		public int pickup;
		public int win;
		public int rate;
		public int total_damage;
		public int total_turn;
		/// <summary>Minutes since the battle.</summary>
		public int rectime;
		public string group_name = string.Empty;
		public User left;
		public User right;

		public HistoryData(IDictionary<string, object> data)
		{
			spacer = data == null;
			if (spacer) return;
			no = Read.Int(data, "no");
			pickup = Read.Int(data, "pickup");
			win = Read.Int(data, "win");
			rate = Read.Int(data, "rate");
			total_damage = Read.Int(data, "total_damage");
			total_turn = Read.Int(data, "total_turn");
			rectime = Read.Int(data, "rectime");
			group_name = Read.Str(data, "group_name");
			var l = Read.Map(data, "left");
			if (l != null) left = new User(l);
			var r = Read.Map(data, "right");
			if (r != null) right = new User(r);
		}
	}

	/// <summary>A battle list answer: its records ("history").</summary>
	public class BattleListData
	{
		public List<HistoryData> history = new List<HistoryData>();

		public BattleListData(IDictionary<string, object> data)
		{
			foreach (var h in Read.List(data, "history")) history.Add(new HistoryData(h));
		}
	}

	/// <summary>A character's experience after a battle (levels and experience before and after).</summary>
	public class CharResultInfo
	{
		public int max_level;
		public int prev_level;
		public int next_level;
		public int get_exp;
		public int prev_exp;
		public int prev_exp_max;
		public int next_exp;
		public int next_exp_max;

		public CharResultInfo(IDictionary<string, object> data)
		{
			max_level = Read.Int(data, "max_level");
			prev_level = Read.Int(data, "prev_level");
			next_level = Read.Int(data, "next_level");
			get_exp = Read.Int(data, "get_exp");
			prev_exp = Read.Int(data, "prev_exp");
			prev_exp_max = Read.Int(data, "prev_exp_max");
			next_exp = Read.Int(data, "next_exp");
			next_exp_max = Read.Int(data, "next_exp_max");
		}
	}

	/// <summary>A character shown on the result's experience view.</summary>
	public class CharExpInfo
	{
		public int mid;
		public bool fmax;

		public CharExpInfo(IDictionary<string, object> data)
		{
			mid = Read.Int(data, "mid");
			fmax = Read.Bool(data, "fmax");
		}
	}

	/// <summary>The player's rank and money after a battle, with the limits raised by a rank up.</summary>
	public class UserResultInfo
	{
		public int money;
		public int prev_level;
		public int next_level;
		public long prev_exp;
		public long prev_exp_max;
		public long next_exp;
		public long next_exp_max;
		public int before_qptmax;
		public int after_qptmax;
		public int before_friendmax;
		public int after_friendmax;
		public int before_charamax;
		public int after_charamax;

		public UserResultInfo(IDictionary<string, object> data)
		{
			money = Read.Int(data, "money");
			prev_level = Read.Int(data, "prev_level");
			next_level = Read.Int(data, "next_level");
			prev_exp = Read.Long(data, "prev_exp");
			prev_exp_max = Read.Long(data, "prev_exp_max");
			next_exp = Read.Long(data, "next_exp");
			next_exp_max = Read.Long(data, "next_exp_max");
			before_qptmax = Read.Int(data, "before_qptmax");
			after_qptmax = Read.Int(data, "after_qptmax");
			before_friendmax = Read.Int(data, "before_friendmax");
			after_friendmax = Read.Int(data, "after_friendmax");
			before_charamax = Read.Int(data, "before_charamax");
			after_charamax = Read.Int(data, "after_charamax");
		}
	}

	/// <summary>The class points after a battle, the class before and after, and the class-up bonus.</summary>
	public class ClassResultInfo
	{
		public int point_get;
		public int point_current;
		public int point_max;
		public ClassInfo info_before;
		public ClassInfo info_after;
		public BonusData.Item classup_bonus;

		public ClassResultInfo(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			point_get = Read.Int(data, "point_get");
			point_current = Read.Int(data, "point_current");
			point_max = Read.Int(data, "point_max");
			info_before = new ClassInfo(Read.Map(data, "info_before"));
			info_after = new ClassInfo(Read.Map(data, "info_after"));
			var bonus = Read.Map(data, "classup_bonus");
			if (bonus != null) classup_bonus = new BonusData.Item(loaders, bonus);
		}
	}
}
