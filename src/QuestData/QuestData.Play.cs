using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QuestData
{
	/// <summary>Small readers for the server's maps: a missing key keeps the default.</summary>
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

		public static float Float(IDictionary<string, object> d, string key, float def = 0f)
		{
			object v;
			return d != null && d.TryGetValue(key, out v) && v != null ? float.Parse(v.ToString(), System.Globalization.CultureInfo.InvariantCulture) : def;
		}

		public static string Str(IDictionary<string, object> d, string key, string def = "")
		{
			object v;
			return d != null && d.TryGetValue(key, out v) && v != null ? v.ToString() : def;
		}

		public static List<int> Ints(IDictionary<string, object> d, string key)
		{
			object v;
			if (d == null || !d.TryGetValue(key, out v) || !(v is object[])) return new List<int>();
			return ((object[])v).Select(o => int.Parse(o.ToString())).ToList();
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
			return ((object[])v).Select(o => o as IDictionary<string, object>);
		}
	}

	/// <summary>A character in a quest party: its icon data, hp (current) and accessory.</summary>
	public class CharBase : CharacterIcon.Data
	{
		public int hp;
		public int acce;
		public int acceAwake;

		public CharBase(Loaders loaders, IDictionary<string, object> data) : base(data)
		{
			hp = Read.Int(data, "hp");
			acce = Read.Int(data, "acce");
			acceAwake = Read.Int(data, "acce_awake");
			if (loaders != null && mid != 0) loaders.iconAsset.AddLoadMasterId(mid);
		}
	}

	/// <summary>A party member with its stats, as the party slot labels show them.</summary>
	public class Char : CharBase
	{
		public int atk;
		public int def;
		public int agi;
		public int levelmax;
		public int skslot;
		public new bool select;
		public List<int> skills = new List<int>();
		public List<int> pskills = new List<int>();

		public Char(Loaders loaders, IDictionary<string, object> data) : base(loaders, data)
		{
			atk = Read.Int(data, "atk");
			def = Read.Int(data, "def");
			agi = Read.Int(data, "agi");
			levelmax = Read.Int(data, "levelmax");
			skslot = Read.Int(data, "skslot");
			skills = Read.Ints(data, "skills");
			pskills = Read.Ints(data, "pskills");
		}
	}

	/// <summary>A party taken into a quest (pid, name, battle point and its characters).</summary>
	public class Party
	{
		public int pid;
		public string name = string.Empty;
		public int bpt;
		public List<Char> chars = new List<Char>();

		public Party(Loaders loaders, IDictionary<string, object> data)
		{
			pid = Read.Int(data, "pid");
			name = Read.Str(data, "name");
			bpt = Read.Int(data, "bpt");
			chars = Read.List(data, "chars").Select(c => new Char(loaders, c)).ToList();
		}

		/// <summary>The character in slot index, or null past the end.</summary>
		public Char GetChar(int index)
		{
			return index >= 0 && index < chars.Count ? chars[index] : null;
		}

		/// <summary>The party's name, or "Party N" when it has none.</summary>
		public string GetName()
		{
			return string.IsNullOrEmpty(name) ? "Party " + pid : name;
		}
	}

	/// <summary>A helper player offered for a quest: the leader card (its icon data and stats) and the player's profile.</summary>
	public class SupportUser : CharBase
	{
		public string uid = string.Empty;
		public string name = string.Empty;
		public int rank;
		public int title1;
		public int title2;
		public int cardlv;
		public int atk, def, agi;
		public int friend;
		public int isguild;
		internal Definition.RateBattleStage stage;

		public SupportUser(Loaders loaders, IDictionary<string, object> data) : base(loaders, Read.Map(data, "card") ?? data)
		{
			uid = Read.Str(data, "uid");
			name = Read.Str(data, "name");
			rank = Read.Int(data, "rank");
			title1 = Read.Int(data, "title1");
			title2 = Read.Int(data, "title2");
			var card = Read.Map(data, "card") ?? data;
			cardlv = Read.Int(card, "level");
			atk = Read.Int(card, "atk");
			def = Read.Int(card, "def");
			agi = Read.Int(card, "agi");
			friend = Read.Int(data, "friend");
			isguild = Read.Int(data, "isguild");
			stage = (Definition.RateBattleStage)Read.Int(data, "stage");
		}
	}

	/// <summary>A quest's stamp mission: its kind, condition value, name and whether it is cleared.</summary>
	public class Stamp
	{
		public enum TYPE
		{
			NONE = 0,
			MONSTER,
			ALLRARITY,
			ALLATTR,
			NUMCLEAR,
		}

		public TYPE type;
		public int cond;
		public string name = string.Empty;
		public bool clear;

		public Stamp(IDictionary<string, object> data)
		{
			type = (TYPE)Read.Int(data, "type");
			cond = Read.Int(data, "cond");
			name = Read.Str(data, "name");
			clear = Read.Int(data, "clear") == 1;
		}
	}

	/// <summary>An enemy of a quest: master id, attribute, whether it was ever defeated and its drops.</summary>
	public class Monster
	{
		public long mid;
		public int attr;
		public bool acquired;
		public List<BonusData.Item> drops = new List<BonusData.Item>();

		public Monster(Loaders loaders, IDictionary<string, object> data)
		{
			mid = Read.Long(data, "mid");
			attr = Read.Int(data, "attr");
			acquired = Read.Int(data, "acquired") == 1;
			drops = Read.List(data, "drops").Select(d => new BonusData.Item(new BonusData.Loaders(loaders.loader), d)).ToList();
			if (mid != 0) loaders.monsterIconAsset.AddLoadMasterId(mid);
		}
	}

	/// <summary>A quest's boss (a monster shown apart).</summary>
	public class Boss : Monster
	{
		public Boss(Loaders loaders, IDictionary<string, object> data) : base(loaders, data)
		{
		}
	}

	/// <summary>The event ranking shown during a quest: enabled, points and rank.</summary>
	public class EventInfo
	{
		public bool enable;
		public long point;
		public int ranking;

		public EventInfo(IDictionary<string, object> data)
		{
			enable = Read.Int(data, "enable", 1) == 1;
			point = Read.Long(data, "point");
			ranking = Read.Int(data, "ranking");
		}
	}

	/// <summary>An item picked up in the quest so far (rarity and count).</summary>
	public class DropItem
	{
		public int rare;
		public int num;

		public DropItem(IDictionary<string, object> data)
		{
			rare = Read.Int(data, "rare");
			num = Read.Int(data, "num", 1);
		}
	}

	/// <summary>The run's state after an event: event number, turn, gran gained, drops, party hp, leader.</summary>
	public class QuestInfo
	{
		public int evno;
		public int turn;
		public int gran;
		public int dropNum;
		public long leaderMid;
		public List<int> hpList = new List<int>();
		public List<DropItem> dropList = new List<DropItem>();
		public EventInfo eventInfo;

		public QuestInfo(IDictionary<string, object> data)
		{
			evno = Read.Int(data, "evno");
			turn = Read.Int(data, "turn");
			gran = Read.Int(data, "gran");
			leaderMid = Read.Long(data, "leader_mid");
			hpList = Read.Ints(data, "hp_list");
			dropList = Read.List(data, "drop_list").Select(d => new DropItem(d)).ToList();
			dropNum = data.ContainsKey("drop_num") ? Read.Int(data, "drop_num") : dropList.Sum(d => d.num);
			var ev = Read.Map(data, "event_info");
			if (ev != null) eventInfo = new EventInfo(ev);
		}
	}

	/// <summary>How a quest resumes after a lost battle.</summary>
	public class RetryInfo
	{
		/// <summary>The retry states that the background asks about (same numbers as RETRYTYPE).</summary>
		public static class RETRYSTATUS
		{
			public const RETRYTYPE CONTINUE = RETRYTYPE.BEGIN_NEXT;
		}

		public RETRYTYPE retrystatus;
		public int a_pid;

		public RetryInfo(IDictionary<string, object> data)
		{
			retrystatus = (RETRYTYPE)Read.Int(data, "retrystatus");
			a_pid = Read.Int(data, "a_pid");
		}
	}

	/// <summary>What the server answers to a retry after a lost boss battle.</summary>
	public class PlayRetry
	{
		public BattleData.BattleDirection battleData;
		public string bossStory = string.Empty;
		public RESULTTYPE next;
		public bool isRetire;

		public PlayRetry(IDictionary<string, object> data)
		{
			var battle = Read.Map(data, "battle");
			if (battle != null) battleData = new BattleData.BattleDirection(battle);
			bossStory = Read.Str(data, "bossstory");
			next = (RESULTTYPE)Read.Int(data, "next");
			isRetire = Read.Int(data, "retire") == 1 || next == RESULTTYPE.LOSE_RETIRE;
		}
	}

	/// <summary>A background layer's scroll speed (relative to the ground).</summary>
	public class LayerInfo
	{
		public float speedRate = 1f;

		public LayerInfo(IDictionary<string, object> data)
		{
			speedRate = Read.Float(data, "rate", 1f);
		}
	}

	/// <summary>An object placed on a background layer: sprite name, layer, position (0..1 of the run).</summary>
	public class LayerObject
	{
		public enum TYPE
		{
			SCROLL = 0,
			STATIC = 1,
		}

		public TYPE type;
		public int layer;
		public string objname = string.Empty;
		public float xpos;

		public LayerObject(IDictionary<string, object> data)
		{
			type = (TYPE)Read.Int(data, "type");
			layer = Read.Int(data, "layer");
			objname = Read.Str(data, "name");
			xpos = Read.Float(data, "xpos");
		}
	}

	/// <summary>One event of a quest run: a battle, a treasure box or nothing, met at trigger (0..1 of the run).</summary>
	public class PlayEvent
	{
		public int id;
		public EVENTTYPE type;
		public float trigger;
		public long monsterMid;
		public int item;
		public bool changedItem;
		public int nextPid;
		public QuestInfo info;
		public List<string> cids;
		public QuestPlayEventObject evo;
		public IDictionary<string, object> data;

		public PlayEvent()
		{
		}

		public PlayEvent(Loaders loaders, IDictionary<string, object> data, int id)
		{
			this.id = id;
			this.data = data;
			type = (EVENTTYPE)Read.Int(data, "type");
			trigger = Read.Float(data, "trigger");
			monsterMid = Read.Long(data, "mid");
			item = Read.Int(data, "item");
			changedItem = Read.Int(data, "changed_item") == 1;
			nextPid = Read.Int(data, "next_pid");
			var qi = Read.Map(data, "quest_info");
			if (qi != null) info = new QuestInfo(qi);
		}

		/// <summary>The battle's monster bundle, e.g. mid 5001 gives "monster/5001".</summary>
		public string MonsterAssetName()
		{
			return "monster/" + monsterMid;
		}
	}

	/// <summary>A quest run as the server starts (or restarts) it: where, with whom, its events and background.</summary>
	public class Play
	{
		public int chapterId, chapterNo, areaId, areaNo, questId;
		public int partyGid, partyId;
		public QUESTTYPE qType;
		public bool isSpecial;
		public int groundId = 1;
		public int bgmId;
		public bool flip;
		public int bossflg;
		public RESULTTYPE bossnext;
		public float eventRange = 1f;
		public long leaderMid;
		public Party party;
		public BattalionData battalionData;
		public SupportUser support;
		public QuestInfo questInfo;
		public RetryInfo retryInfo;
		public EventInfo eventInfo;
		public List<PlayEvent> events = new List<PlayEvent>();
		public List<LayerInfo> layerInfos = new List<LayerInfo>();
		public List<LayerObject> layerObjects = new List<LayerObject>();
		public ChapterMaster master;
		/// <summary>Items the player may use in the run (heal, power-up), by master id: how many are held.</summary>
		public Dictionary<long, int> items = new Dictionary<long, int>();
		/// <summary>Power-up items in effect for the run.</summary>
		public List<long> buffs = new List<long>();

		public Play(Loaders loaders, IDictionary<string, object> data)
		{
			chapterId = Read.Int(data, "qcid");
			chapterNo = Read.Int(data, "qcno");
			areaId = Read.Int(data, "qaid");
			areaNo = Read.Int(data, "qano");
			questId = Read.Int(data, "qid");
			partyGid = Read.Int(data, "pgid");
			partyId = Read.Int(data, "pid");
			qType = (QUESTTYPE)Read.Int(data, "qtype");
			isSpecial = qType == QUESTTYPE.SPECIAL || Read.Int(data, "is_special") == 1;
			groundId = Read.Int(data, "gid", 1);
			bgmId = Read.Int(data, "bgm");
			flip = Read.Int(data, "flip") == 1;
			bossflg = Read.Int(data, "bossflg");
			bossnext = (RESULTTYPE)Read.Int(data, "bossnext");
			eventRange = Read.Float(data, "evrange", 1f);
			var p = Read.Map(data, "party");
			party = p != null ? new Party(loaders, p) : new Party(loaders, new Dictionary<string, object>());
			leaderMid = Read.Long(data, "leader_mid");
			if (leaderMid == 0 && party.chars.Count > 0) leaderMid = party.chars[0].mid;
			var bn = Read.Map(data, "battalion");
			if (bn != null) battalionData = new BattalionData(loaders, bn);
			var s = Read.Map(data, "support");
			if (s != null) support = new SupportUser(loaders, s);
			var qi = Read.Map(data, "quest_info");
			if (qi != null) questInfo = new QuestInfo(qi);
			var ri = Read.Map(data, "retry_info");
			if (ri != null) retryInfo = new RetryInfo(ri);
			var ei = Read.Map(data, "event_info");
			if (ei != null) eventInfo = new EventInfo(ei);
			foreach (var e in Read.List(data, "events")) events.Add(new PlayEvent(loaders, e, events.Count));
			layerInfos = Read.List(data, "layers").Select(l => new LayerInfo(l)).ToList();
			layerObjects = Read.List(data, "layer_objects").Select(l => new LayerObject(l)).ToList();
			UpdateItems(data);
		}

		/// <summary>Takes the held items ("items": [{mid, num}]) and the power-ups in effect ("buffs": [mid]) when the answer has them.</summary>
		public void UpdateItems(IDictionary<string, object> data)
		{
			if (data.ContainsKey("items")) items = Read.List(data, "items").ToDictionary(i => Read.Long(i, "mid"), i => Read.Int(i, "num"));
			if (data.ContainsKey("buffs")) buffs = Read.Ints(data, "buffs").Select(b => (long)b).ToList();
		}

		public void SetMaster(ChapterMaster master)
		{
			this.master = master;
		}
	}

	/// <summary>What the server answers when a quest is cleared: party, support, experience gained.</summary>
	public class PlayClear
	{
		public Party party;
		public SupportUser support;
		public UserResultInfo userInfo;
		public List<ColosseumData.CharResultInfo> cardInfo = new List<ColosseumData.CharResultInfo>();
		public List<ColosseumData.CharResultInfo> cardInfoFriend = new List<ColosseumData.CharResultInfo>();
		public int cardGetExp;
		public int friendPlus;

		public PlayClear(Loaders loaders, IDictionary<string, object> data)
		{
			var p = Read.Map(data, "party");
			if (p != null) party = new Party(loaders, p);
			var s = Read.Map(data, "support");
			if (s != null) support = new SupportUser(loaders, s);
			var u = Read.Map(data, "user_info");
			userInfo = new UserResultInfo(u ?? new Dictionary<string, object>());
			cardInfo = Read.List(data, "card_info").Select(c => new ColosseumData.CharResultInfo(c)).ToList();
			cardInfoFriend = Read.List(data, "card_info_friend").Select(c => new ColosseumData.CharResultInfo(c)).ToList();
			cardGetExp = Read.Int(data, "card_get_exp");
			friendPlus = Read.Int(data, "friend_plus");
		}
	}
}
