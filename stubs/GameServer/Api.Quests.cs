// Stand-in for the game server's quest urls: the world map, a chapter's areas and quests, a quest's detail, a quest run (start, restart, a lost boss's continue and retry), event quest unlocks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Quest ids this account cleared (a run started and finished), each with how many times.</summary>
		public readonly QuestClears questsCleared = new QuestClears();
		/// <summary>The quest run in progress (its qcid, qid, pid), null when none.</summary>
		public Dictionary<string, object> questRun;
		public int lastQuestPid = 1;
		/// <summary>Story scenarios this account has seen (story/ asked for them), in order.</summary>
		public readonly List<string> storiesSeen = new List<string>();
		/// <summary>Battle ship: entered (stage id, 0 = not yet), battles left, score and the battles fought (for the history).</summary>
		public int shipArea, shipRemain = 3, shipScore;
		public readonly List<Dictionary<string, object>> shipHistory = new List<Dictionary<string, object>>();
		/// <summary>Event quests unlocked with their item, event areas opened for a time (qaid -> until), and the area-unlock items held.</summary>
		public readonly HashSet<int> eventUnlocked = new HashSet<int>();
		public readonly Dictionary<int, long> eventOpenUntil = new Dictionary<int, long>();
		public int eventUnlockItems = 1;
		/// <summary>When (unix seconds) the quest point now coming back began to (the last request's time while full).</summary>
		public long qptTick;
	}

	/// <summary>The quests cleared: each one's count of clears (Add counts one more).</summary>
	public class QuestClears : IEnumerable<int>
	{
		readonly Dictionary<int, int> counts = new Dictionary<int, int>();
		public void Add(int qid) { counts[qid] = Times(qid) + 1; }
		public bool Contains(int qid) { return counts.ContainsKey(qid); }
		public int Times(int qid) { return counts.TryGetValue(qid, out var n) ? n : 0; }
		public int Count { get { return counts.Count; } }
		public void Clear() { counts.Clear(); }
		public IEnumerator<int> GetEnumerator() { return counts.Keys.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public partial class Api
	{
		/// <summary>The quests of the stand-in: chapter -> area -> quest ids (a quest costs 5 quest points per chapter number).</summary>
		static readonly int[][][] questMap =
		{
			new[] { new[] { 1001, 1002 }, new[] { 1003, 1004 } },
			new[] { new[] { 2001, 2002 } },
		};

		/// <summary>The event quests (quest/eventarea): chapter 9, one area, two quests.</summary>
		static readonly int[][][] eventMap = { new[] { new[] { 9001, 9002 } } };
		const int EventChapter = 9;

		static int QuestCost(int qid) { return qid / 1000 == EventChapter ? 5 : 5 * (qid / 1000); }

		/// <summary>Seconds for one quest point to come back (home's qpt_rec_sec, which the header counts by).</summary>
		const int QptRecSec = 300;

		/// <summary>Quest points spent come back one each QptRecSec, counted from qptTick; run before each request.</summary>
		static void QptRecover(Account a)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			if (a.qpt >= a.qptmax || a.qptTick == 0) { a.qptTick = now; return; }
			long n = (now - a.qptTick) / QptRecSec;
			if (n <= 0) return;
			a.qpt = (int)Math.Min(a.qptmax, a.qpt + n);
			a.qptTick = a.qpt >= a.qptmax ? now : a.qptTick + n * QptRecSec;
		}

		/// <summary>When (unix seconds) the quest points are full again, 0 when they are: the player's "rectime".</summary>
		static long QptRecTime(Account a)
		{
			return a.qpt >= a.qptmax ? 0 : a.qptTick + (long)(a.qptmax - a.qpt) * QptRecSec;
		}

		/// <summary>The run's helper (its uid, as quest/play/start had it) as the helper list offers it (quest/area's users), answered
		/// as "support"; none for no run, no helper ("0") or one not offered.</summary>
		void RunHelper(Account a, Dictionary<string, object> res)
		{
			var uid = a.questRun == null ? null : Str(a.questRun, "uid");
			var helper = string.IsNullOrEmpty(uid) || uid == "0" ? null : Helpers(a).Cast<Dictionary<string, object>>().FirstOrDefault(h => Str(h, "uid") == uid);
			if (helper != null) res["support"] = helper;
		}

		/// <summary>
		/// The run's party members' experience (card_info, one per slot, empty slots blank): each gains gain, kept with the level
		/// it reaches (master charalevel); card_info_friend: the same members' second bar, with no gain here.
		/// </summary>
		void CardResults(Account a, int pid, int gain, Dictionary<string, object> res)
		{
			var party = a.parties.FirstOrDefault(p => Int(p, "pid", 0) == pid) ?? a.parties.FirstOrDefault();
			object slots;
			var info = new List<object>();
			var friend = new List<object>();
			foreach (Dictionary<string, object> slot in ((System.Collections.IEnumerable)(party != null && PartyRow(a, party).TryGetValue("chars", out slots) ? slots : new object[0])).Cast<object>())
			{
				var c = a.chars.FirstOrDefault(x => x["cid"].ToString() == Str(slot, "cid"));
				if (c == null) { info.Add(new Dictionary<string, object>()); friend.Add(new Dictionary<string, object>()); continue; }
				int max = Int(c, "maxlevel", 1), before = Int(c, "exp", 0), after = before + gain;
				c["exp"] = after;
				c["level"] = LevelOf(after, max);
				Func<int, int, int, Dictionary<string, object>> row = (exp, exp2, got) =>
				{
					int lv = LevelOf(exp, max), lv2 = LevelOf(exp2, max);
					return new Dictionary<string, object> { { "max_level", max }, { "prev_level", lv }, { "next_level", lv2 }, { "get_exp", got },
						{ "prev_exp", exp - LevelExp(lv) }, { "prev_exp_max", LevelSpan(lv, max) }, { "next_exp", exp2 - LevelExp(lv2) }, { "next_exp_max", LevelSpan(lv2, max) } };
				};
				info.Add(row(before, after, gain));
				friend.Add(row(after, after, 0));
			}
			res["card_info"] = info.ToArray();
			res["card_info_friend"] = friend.ToArray();
			res["card_get_exp"] = gain;
		}

		/// <summary>The experience a level starts at (master charalevel), and what it takes to the next (0 at maxlevel or the table's end).</summary>
		static int LevelExp(int level)
		{
			return ((object[])master["charalevel"]).Cast<Dictionary<string, object>>().Where(r => Convert.ToInt32(r["level"]) <= level).Select(r => Convert.ToInt32(r["exp"])).DefaultIfEmpty(0).Max();
		}

		static int LevelSpan(int level, int maxlevel)
		{
			var next = ((object[])master["charalevel"]).Cast<Dictionary<string, object>>().FirstOrDefault(r => Convert.ToInt32(r["level"]) == level + 1);
			return level >= maxlevel || next == null ? 0 : Convert.ToInt32(next["exp"]) - LevelExp(level);
		}

		/// <summary>
		/// The quest master files of the CDN's bundle "data/master/quest" (entry name -> JSON text), from the quest map:
		/// worldmap.json (chapters by id) and chapterN.json (the chapter's areas and their quests, by id).
		/// </summary>
		public static Dictionary<string, string> QuestMasterFiles()
		{
			var files = new Dictionary<string, string>();
			var world = new Dictionary<string, object>();
			foreach (int c in Enumerable.Range(1, questMap.Length).Append(EventChapter))
			{
				var map = c == EventChapter ? eventMap[0] : questMap[c - 1];
				if (c != EventChapter) world[c.ToString()] = new Dictionary<string, object> { { "id", c }, { "no", c }, { "cname", "Chapter." + c.ToString("00") }, { "name", "Chapter " + c }, { "capt", "Chapter " + c }, { "posx", 200 * c }, { "posy", 300 } };
				var areas = new Dictionary<string, object>();
				int no = 1;
				for (int i = 0; i < map.Length; i++)
				{
					var quests = new Dictionary<string, object>();
					foreach (int q in map[i]) quests[q.ToString()] = new Dictionary<string, object> { { "id", q }, { "no", no++ }, { "name", "Quest " + q }, { "capt", "Quest " + q } };
					areas[(c * 100 + i + 1).ToString()] = new Dictionary<string, object> { { "id", c * 100 + i + 1 }, { "no", i + 1 }, { "name", "Area " + (i + 1) }, { "quest", quests } };
				}
				files["chapter" + c + ".json"] = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, object> { { "id", c }, { "no", c }, { "cname", "Chapter." + c.ToString("00") }, { "name", "Chapter " + c }, { "capt", "Chapter " + c }, { "mapid", c }, { "area", areas } });
			}
			files["worldmap.json"] = System.Text.Json.JsonSerializer.Serialize(world);
			return files;
		}

		/// <summary>A scenario name tells its chapter and area: "A" + 2-digit chapter + 2-digit area + ..., e.g. A0102001 is chapter 1 area 2 (defaults 1).</summary>
		static int StoryChapter(string name) { int n; return name.Length >= 3 && int.TryParse(name.Substring(1, 2), out n) && n > 0 ? n : 1; }
		static int StoryArea(string name) { int n; return name.Length >= 5 && int.TryParse(name.Substring(3, 2), out n) && n > 0 ? n : 1; }

		/// <summary>A short scenario: two lines of narration, each waiting for a tap.</summary>
		static Dictionary<string, object> Scenario(string name)
		{
			return new Dictionary<string, object>
			{
				{ "name", name }, { "character", new object[0] }, { "bgassets", new object[0] },
				{ "scenario", new object[]
					{
						new Dictionary<string, object> { { "command", "monowait" }, { "text", "Story " + name + ": the journey begins." } },
						new Dictionary<string, object> { { "command", "monowait" }, { "text", "Story " + name + ": to be continued." } },
					} },
			};
		}

		/// <summary>A quest's status: cleared, the next one to play (NEW), or locked until the one before is cleared.</summary>
		static int QuestStatus(Account a, int qid)
		{
			if (a.questsCleared.Contains(qid)) return 3;
			if (a.eventUnlocked.Contains(qid)) return 1;
			var all = (qid / 1000 == EventChapter ? eventMap : questMap).SelectMany(c => c.SelectMany(ar => ar)).ToList();
			int i = all.IndexOf(qid);
			return i == 0 || a.questsCleared.Contains(all[i - 1]) ? 1 : 0;
		}

		static Dictionary<string, object> QuestRecord(Account a, int qid, int no)
		{
			return new Dictionary<string, object> { { "qid", qid }, { "qno", no }, { "name", "Quest " + qid }, { "status", QuestStatus(a, qid) }, { "qpt", QuestCost(qid) }, { "bpt", 0 }, { "stamp", new object[0] } };
		}

		const int EventUnlockStones = 1, EventOpenMinutes = 60, RetryCoin = 10, RetryItem = 1;

		/// <summary>An event quest; a locked one names what unlocks it: EventUnlockStones Awakening Stones (item 4).</summary>
		static Dictionary<string, object> EventQuestRecord(Account a, int qid, int no)
		{
			var q = QuestRecord(a, qid, no);
			if (QuestStatus(a, qid) != 0) return q;
			q["unlock_necessary_item_info"] = new Dictionary<string, object> { { "item_mid", 4 }, { "item_name", "Awakening Stone" }, { "necessary_num", EventUnlockStones } };
			q["is_enable_unlock"] = 1;
			return q;
		}

		/// <summary>The boss of an area's last quest wins the run's first fight; a retry (or another quest's boss) is won.</summary>
		static bool BossWins(Account a, int qid)
		{
			var areas = (qid / 1000 == EventChapter ? eventMap : questMap).SelectMany(c => c);
			return areas.Any(ar => ar.Last() == qid) && a.questRun != null && !a.questRun.ContainsKey("retried");
		}

		/// <summary>What quest/play/start (and restart, for the run kept) answers: the run's quest, party, items, events and background.</summary>
		void PlayStart(Account a, int qid, int pid, Dictionary<string, object> res)
		{
			var party = a.parties.FirstOrDefault(p => Int(p, "pid", 0) == pid) ?? a.parties.FirstOrDefault();
			res["qcid"] = qid / 1000;
			res["qcno"] = qid / 1000;
			res["qid"] = qid;
			res["pid"] = pid;
			int c = qid / 1000 - 1, ai = c >= 0 && c < questMap.Length ? Array.FindIndex(questMap[c], ar => ar.Contains(qid)) : -1;
			res["qaid"] = (c + 1) * 100 + ai + 1;
			res["qano"] = ai + 1;
			res["items"] = new object[] { new Dictionary<string, object> { { "mid", 1 }, { "num", 2 } } };
			res["party"] = PartyRow(a, party);
			res["events"] = new object[]
			{
				new Dictionary<string, object> { { "type", 2 }, { "trigger", 0.3 }, { "mid", 5001 } },
				new Dictionary<string, object> { { "type", 1 }, { "trigger", 0.6 }, { "item", 1 } },
			};
			// The boss waits at the road's end.
			res["bossflg"] = 1;
			// The background's five layers scroll at these speeds relative to the ground (layer 2).
			res["layers"] = new[] { 0.2, 0.5, 1.0, 1.5, 2.0 }.Select(r => (object)new Dictionary<string, object> { { "rate", r } }).ToArray();
			RunHelper(a, res);
			res["player"] = PlayerData(a);
		}

		/// <summary>The leader of party pid (none: the account's first party) and a monster, as the two sides of a battle; the player's side: name, rank, titles and that party's power.</summary>
		Dictionary<string, object> BattleOf(Account a, long enemyMid, bool win, int pid = 0)
		{
			var p = a.parties.FirstOrDefault(x => Int(x, "pid", 0) == pid) ?? a.parties.FirstOrDefault();
			var party = p == null ? null : PartyRow(a, p);
			var first = party == null ? null : ((object[])party["chars"]).Cast<Dictionary<string, object>>().FirstOrDefault(c => c["cid"].ToString() != "0");
			long mid = first == null ? 1001 : Int(first, "mid", 1001);
			int hp = first == null ? 300 : Int(first, "hp", 300), enemyHp = 120;
			var player = new Dictionary<string, object> { { "party", 1 }, { "index", 1 }, { "mid", mid }, { "hp", hp }, { "mhp", hp }, { "rarity", 3 }, { "attr", 1 } };
			var enemy = new Dictionary<string, object> { { "party", 0 }, { "index", 1 }, { "mid", enemyMid }, { "hp", enemyHp }, { "mhp", enemyHp }, { "type", 2 } };
			// One blow: the player's for a win, the enemy's for a loss; its hit effect (effect/1) shows the damage.
			var hit = new Dictionary<string, object> { { "id", 1 }, { "spine", "1" }, { "anime", "hit" } };
			var target = win ? new Dictionary<string, object> { { "party", 0 }, { "index", 1 }, { "value", enemyHp }, { "type", 1 }, { "hp", 0 }, { "effect", hit } }
				: new Dictionary<string, object> { { "party", 1 }, { "index", 1 }, { "value", hp }, { "type", 1 }, { "hp", 0 }, { "effect", hit } };
			var action = new Dictionary<string, object> { { "party", win ? 1 : 0 }, { "src", 1 }, { "turn", 1 }, { "slot_no", -1 }, { "action", new Dictionary<string, object> { { "id", 0 }, { "move", 0 } } }, { "params", new object[] { new Dictionary<string, object> { { "effects", new object[] { target } } } } } };
			var info = new Dictionary<string, object> { { "uid", a.uid.ToString() }, { "name", a.name }, { "rank", a.level.ToString() }, { "bpt", party == null ? "0" : party["bpt"].ToString() }, { "title1", a.title1 }, { "title2", a.title2 } };
			return new Dictionary<string, object> { { "result", win ? 1 : 0 }, { "players", new object[] { player } }, { "enemies", new object[] { enemy } }, { "actions", new object[] { action } }, { "turnnum", 1 }, { "player_info", info } };
		}

		bool Quests(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			switch (url)
			{
				case "quest":
				case "tutorial/quest":
				{
					var chapters = new List<object>();
					for (int c = 0; c < questMap.Length; c++)
					{
						var ids = questMap[c].SelectMany(x => x).ToList();
						int comp = ids.Count(q => a.questsCleared.Contains(q));
						bool open = c == 0 || questMap[c - 1].SelectMany(x => x).All(q => a.questsCleared.Contains(q));
						if (!open) break;
						chapters.Add(new Dictionary<string, object> { { "id", c + 1 }, { "isnew", comp == 0 ? 1 : 0 }, { "clear", comp == ids.Count ? 1 : 0 }, { "comp", comp }, { "compmax", ids.Count }, { "posx", 200 * (c + 1) }, { "posy", 300 } });
					}
					res["chapters"] = chapters.ToArray();
					res["mapid"] = 1;
					res["islocked_event"] = 0;
					res["islocked_special"] = 1;
					return true;
				}
				case "quest/area":
				case "tutorial/quest/area":
				{
					int id = Int(req, "id", 1);
					if (id < 1 || id > questMap.Length) id = 1;
					var areas = new List<object>();
					int no = 1;
					for (int i = 0; i < questMap[id - 1].Length; i++)
					{
						var qs = questMap[id - 1][i].Select(q => (object)QuestRecord(a, q, no++)).ToArray();
						bool clear = questMap[id - 1][i].All(q => a.questsCleared.Contains(q));
						areas.Add(new Dictionary<string, object> { { "id", id * 100 + i + 1 }, { "ano", i + 1 }, { "type", 0 }, { "isnew", clear ? 0 : 1 }, { "isclear", clear ? 1 : 0 }, { "posx", 300 * i }, { "posy", 200 }, { "quests", qs } });
					}
					res["chapter"] = new Dictionary<string, object> { { "id", id }, { "mapid", id }, { "ncid", 1 }, { "ncoffset", 0 }, { "clear", 0 }, { "comp", 0 }, { "compmax", questMap[id - 1].Sum(x => x.Length) } };
					res["areas"] = areas.ToArray();
					res["users"] = Helpers(a);
					res["parties"] = a.parties.Select(p => (object)PartyRow(a, p)).ToArray();
					res["lastusepid"] = a.lastQuestPid;
					return true;
				}
				case "quest/eventarea":
				{
					// The event chapter's area and its quests (special quests: none), open for a week.
					long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					res["serverdate"] = now;
					res["areas"] = Int(req, "special", 0) == 1 ? new object[0] : eventMap[0].Select((qs, i) => (object)new Dictionary<string, object>
					{
						{ "id", EventChapter * 100 + i + 1 }, { "ano", i + 1 }, { "qcid", EventChapter }, { "isnew", qs.All(q => a.questsCleared.Contains(q)) ? 0 : 1 },
						{ "isclear", qs.All(q => a.questsCleared.Contains(q)) ? 1 : 0 }, { "releasedate", now - 86400 }, { "enddate", now + 7 * 86400 }, { "lock", "0" },
						{ "quests", qs.Select((q, n) => (object)EventQuestRecord(a, q, n + 1)).ToArray() },
					}).ToArray();
					res["unlock_item_num"] = a.eventUnlockItems;
					res["unlock_minutes"] = EventOpenMinutes;
					res["user_item_info_list"] = new object[] { new Dictionary<string, object> { { "item_mid", 4 }, { "user_item_num", Items(a).TryGetValue(4, out var stones) ? stones : 0 } } };
					res["users"] = Helpers(a);
					res["parties"] = a.parties.Select(p => (object)PartyRow(a, p)).ToArray();
					res["lastusepid"] = a.lastQuestPid;
					return true;
				}
				case "story":
				case "tutorial/story":
				{
					string name = Str(req, "name") ?? string.Empty;
					if (name.Length > 0 && !a.storiesSeen.Contains(name)) a.storiesSeen.Add(name);
					foreach (var kv in Scenario(name)) res[kv.Key] = kv.Value;
					return true;
				}
				case "story/checkskip":
				case "tutorial/story/checkskip":
					return true;
				case "book/story/caption":
				{
					// The chapters with a story seen (mode 1: main stories; 2: event stories, none here).
					var chapters = Int(req, "mode", 1) == 1 ? a.storiesSeen.Select(StoryChapter).Distinct().OrderBy(c => c).ToList() : new List<int>();
					res["captions"] = chapters.Select(c => (object)new Dictionary<string, object> { { "idname", c.ToString() }, { "name", "Chapter " + c }, { "qcid", c }, { "qaid", 0 } }).ToArray();
					res["num"] = chapters.Count;
					res["total"] = questMap.Length;
					return true;
				}
				case "book/story":
				{
					int chapter = Int(req, "id", 1);
					var stories = a.storiesSeen.Where(n => StoryChapter(n) == chapter).ToList();
					res["stories"] = stories.Select(n => (object)new Dictionary<string, object> { { "idname", n }, { "name", "Story " + n }, { "qaid", chapter * 100 + StoryArea(n) } }).ToArray();
					res["areas"] = stories.Select(n => chapter * 100 + StoryArea(n)).Distinct().Select(q => (object)new Dictionary<string, object> { { "qaid", q }, { "acapt", "Area " + (q % 100) }, { "aname", "Area " + (q % 100) } }).ToArray();
					res["num"] = stories.Count;
					res["total"] = questMap.Length > chapter - 1 && chapter >= 1 ? questMap[chapter - 1].Length : 0;
					res["cname"] = string.Format("Chapter.{0:00}", chapter);
					res["ccapt"] = "Chapter " + chapter;
					res["ctitle"] = "Chapter " + chapter;
					return true;
				}
				case "quest/area/lastcheck":
				{
					int qid = Int(req, "qid", 0);
					if (a.qpt < QuestCost(qid))
					{
						// Too few quest points: what recovers them (coin, 100 for a full refill; Stamina Potions, 10 points each).
						int potions = Items(a).TryGetValue(1, out var n) ? n : 0;
						res["shortage_qpt"] = QuestCost(qid) - a.qpt;
						res["coin_price"] = 100;
						res["qpt_recovery_items"] = new object[] { new Dictionary<string, object> { { "mid", 1 }, { "num", potions }, { "ef_val", 10 }, { "is_enable", potions > 0 ? 1 : 0 } } };
						res["player"] = PlayerData(a);
					}
					return true;
				}
				case "quest/area/recovery":
				{
					// mid -1: coin (consume_num of it) refills the quest points; mid 1: potions, 10 points each.
					// status 1 done, 2 already full; nothing is spent without enough coin or potions (is_enable 0).
					long mid = Int(req, "mid", -1);
					int num = Math.Max(1, Int(req, "consume_num", 1)), held = mid == -1 ? a.coin : (Items(a).TryGetValue(mid, out var h) ? h : 0);
					int status = a.qpt >= a.qptmax ? 2 : held < num || (mid != -1 && mid != 1) ? 0 : 1;
					if (status == 1)
					{
						if (mid == -1) { a.coin -= num; a.qpt = a.qptmax; }
						else { Items(a)[mid] = held - num; a.qpt = Math.Min(a.qptmax, a.qpt + 10 * num); }
						held -= num;
					}
					res["status"] = status;
					res["mid"] = mid;
					res["remains"] = held;
					res["is_enable"] = mid == -1 ? (held >= 100 ? 1 : 0) : (held > 0 ? 1 : 0);
					res["player"] = PlayerData(a);
					return true;
				}
				case "quest/play/event":
				case "tutorial/quest/play/event":
				{
					// Event evno of the run: the events quest/play/start named (1: a battle, won; 2: an item).
					if (a.questRun == null) { res["header"] = new Dictionary<string, object> { { "status", 1 } }; return true; }
					int evno = Int(req, "evno", 1);
					a.questRun["evno"] = evno;
					if (evno == 1) res["battle"] = BattleOf(a, 5001, true, Int(a.questRun, "pid", 1));
					else res["drop"] = new Dictionary<string, object> { { "mid", 1 }, { "name", "Stamina Potion" }, { "num", 1 } };
					a.gran += 10;
					res["quest_info"] = new Dictionary<string, object> { { "evno", evno + 1 }, { "turn", evno }, { "gran", 10 }, { "drop_num", evno - 1 } };
					res["player"] = PlayerData(a);
					return true;
				}
				case "quest/play/next":
					res["events"] = new object[0];
					res["bossflg"] = 1;
					return true;
				case "quest/play/boss":
				case "tutorial/quest/play/boss":
				{
					int qid = a.questRun == null ? 1001 : Int(a.questRun, "qid", 1001);
					res["qcid"] = qid / 1000; res["qcno"] = qid / 1000; res["qid"] = qid;
					bool lost = BossWins(a, qid);
					res["battle"] = BattleOf(a, 5003, !lost, a.questRun == null ? 0 : Int(a.questRun, "pid", 1));
					res["next"] = lost ? 2 : 0;
					return true;
				}
				case "quest/play/result":
				case "tutorial/quest/play/result":
				{
					// The run ends: its quest counts as cleared (unless retired), experience is given to the player (a rank up at
					// expmax) and to the run's party; the run's helper is named.
					if (a.questRun != null && Int(req, "retire", 0) == 0) a.questsCleared.Add(Int(a.questRun, "qid", 0));
					RunHelper(a, res);
					CardResults(a, a.questRun == null ? a.lastQuestPid : Int(a.questRun, "pid", 1), 30, res);
					a.questRun = null;
					var info = ColUserResult(a, 50);
					info["exp"] = 50;
					res["user_info"] = info;
					res["player"] = PlayerData(a);
					return true;
				}
				case "quest/play/retire":
					a.questRun = null;
					return true;
				case "quest/play/item":
				{
					// Quest items are the master's items; each use takes one of the two the run grants.
					if (a.questRun == null) { res["header"] = new Dictionary<string, object> { { "status", 1 } }; return true; }
					string key = "item" + Int(req, "mid", 0);
					int left = a.questRun.ContainsKey(key) ? (int)a.questRun[key] : 2;
					if (left <= 0) { res["header"] = new Dictionary<string, object> { { "status", 1 } }; return true; }
					a.questRun[key] = left - 1;
					res["items"] = new object[] { new Dictionary<string, object> { { "mid", Int(req, "mid", 0) }, { "num", left - 1 } } };
					return true;
				}
				case "battleship":
					res["state"] = 1;
					res["time_limit"] = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds();
					res["areas"] = new object[] { new Dictionary<string, object> { { "aid", 1 }, { "name", "Stage 1" } }, new Dictionary<string, object> { { "aid", 2 }, { "name", "Stage 2" } } };
					res["rankers"] = new object[] { new Dictionary<string, object> { { "uid", a.uid.ToString() }, { "name", a.name }, { "rank", 1 }, { "score", a.shipScore.ToString() }, { "unit", "pt" }, { "mid", 1001 } } };
					res["entered"] = a.shipArea != 0 ? 1 : 0;
					res["user"] = new Dictionary<string, object> { { "remain", a.shipRemain }, { "rank", 1 }, { "score", a.shipScore.ToString() }, { "unit", "pt" }, { "parties", a.parties.Cast<object>().ToArray() } };
					return true;
				case "battleship/entry":
					a.shipArea = Int(req, "aid", 1);
					return true;
				case "battleship/battle":
				{
					if (a.shipArea == 0 || a.shipRemain <= 0) { res["header"] = new Dictionary<string, object> { { "status", 1 } }; return true; }
					a.shipRemain--;
					a.shipScore += 100;
					var battle = BattleOf(a, 5002, true);
					a.shipHistory.Add(new Dictionary<string, object> { { "no", a.shipHistory.Count + 1 }, { "uid", a.uid.ToString() }, { "name", a.name }, { "score", "100" }, { "unit", "pt" }, { "result", 1 }, { "replayid", a.shipHistory.Count + 1 }, { "battle", battle } });
					res["battle"] = battle;
					return true;
				}
				case "battleship/replay":
				{
					var h = a.shipHistory.FirstOrDefault(x => Int(x, "replayid", 0) == Int(req, "id", 0));
					if (h == null) { res["header"] = new Dictionary<string, object> { { "status", 1 } }; return true; }
					res["battle"] = h["battle"];
					return true;
				}
				case "battleship/history":
					res["data"] = a.shipHistory.Select(h => (object)h.Where(kv => kv.Key != "battle").ToDictionary(kv => kv.Key, kv => kv.Value)).ToArray();
					return true;
				case "battleship/ranking":
					res["shownday"] = 1; res["lastday"] = 1;
					res["rankers"] = new object[] { new Dictionary<string, object> { { "uid", a.uid.ToString() }, { "name", a.name }, { "rank", 1 }, { "score", a.shipScore.ToString() }, { "unit", "pt" }, { "mid", 1001 } } };
					res["rank"] = 1; res["score"] = a.shipScore.ToString(); res["unit"] = "pt"; res["mid"] = 1001;
					return true;
				case "battleship/reward":
					res["rewards"] = new object[] { new Dictionary<string, object> { { "name", "1st" }, { "bonus_list", new object[] { new Dictionary<string, object> { { "category", 1 }, { "mid", 0 }, { "num", 1000 } } } } } };
					return true;
				case "quest/detail":
				{
					int qid = Int(req, "qid", 0);
					// The quest's chapter and area (as the master names them), and what its run meets: the road's battle (5001,
					// dropping the run's item), the boss (5003) after an area's last quest, and the item found on the road.
					int c = qid / 1000, ai = Array.FindIndex(c == EventChapter ? eventMap[0] : c >= 1 && c <= questMap.Length ? questMap[c - 1] : new int[0][], ar => ar.Contains(qid));
					res["quest_id"] = qid;
					res["qc_id"] = c;
					res["qc_no"] = "Chapter." + c.ToString("00");
					res["qc_capt"] = res["qc_name"] = "Chapter " + c;
					res["qa_id"] = c * 100 + ai + 1;
					res["qa_name"] = "Area " + (ai + 1);
					res["clear_num"] = a.questsCleared.Times(qid);
					var drop = new Dictionary<string, object> { { "category", 1 }, { "mid", 1 }, { "num", 1 }, { "name", "Stamina Potion" } };
					Func<long, object> enemy = mid => new Dictionary<string, object> { { "mid", mid }, { "attr", Record("monster", "id", mid)["attr"] }, { "acquired", a.questsCleared.Contains(qid) ? 1 : 0 }, { "drops", new object[] { drop } } };
					bool last = (c == EventChapter ? eventMap : questMap).SelectMany(x => x).Any(ar => ar.Last() == qid);
					res["enemies"] = new[] { enemy(5001) };
					res["boss"] = last ? new[] { enemy(5003) } : new object[0];
					res["drops"] = new object[] { drop };
					// Its rewards page (the drops, and how often it was cleared) is open to every quest.
					res["show_reward"] = 1;
					return true;
				}
				case "quest/play/start":
				case "tutorial/quest/play/start":
				{
					int qid = Int(req, "qid", 1001), pid = Int(req, "pid", 1);
					if (QuestStatus(a, qid) == 0 || a.qpt < QuestCost(qid))
					{
						// A locked quest, or not enough quest points: refused.
						res["header"] = new Dictionary<string, object> { { "status", 1 } };
						return true;
					}
					a.qpt -= QuestCost(qid);
					a.lastQuestPid = pid;
					a.questRun = new Dictionary<string, object> { { "qcid", qid / 1000 }, { "qid", qid }, { "pid", pid }, { "uid", Str(req, "uid") ?? "0" } };
					PlayStart(a, qid, pid, res);
					return true;
				}
				case "quest/play/restart":
				{
					// The run kept goes on where it was (no quest points spent again); none kept: refused.
					if (a.questRun == null) { res["header"] = new Dictionary<string, object> { { "status", 1 } }; return true; }
					PlayStart(a, Int(a.questRun, "qid", 1001), Int(a.questRun, "pid", 1), res);
					int evno = Int(a.questRun, "evno", 0);
					if (evno > 0) res["quest_info"] = new Dictionary<string, object> { { "evno", evno + 1 }, { "turn", evno }, { "gran", 0 }, { "drop_num", evno - 1 } };
					return true;
				}
				case "quest/play/continue":
				{
					// After a lost boss: a retry costs RetryCoin coin or RetryItem Stamina Potion (item 1); the drops so far stay.
					res["retrystatus"] = 1;
					res["item"] = Items(a).TryGetValue(1, out var n) ? n : 0;
					res["retry_item"] = RetryItem;
					res["retry_coin"] = RetryCoin;
					int drops = a.questRun == null ? 0 : Math.Max(0, Int(a.questRun, "evno", 1) - 1);
					res["drop_list"] = drops == 0 ? new object[0] : new object[] { new Dictionary<string, object> { { "mid", 1 }, { "rare", 1 }, { "num", drops } } };
					return true;
				}
				case "quest/play/retry":
				{
					// type 0: coin, 1: the item, 2: free (auto); too little of it: refused. The boss is fought again, and won.
					int type = Int(req, "type", 0), held = type == 0 ? a.coin : type == 1 ? (Items(a).TryGetValue(1, out var h) ? h : 0) : 0;
					int cost = type == 0 ? RetryCoin : type == 1 ? RetryItem : 0;
					if (a.questRun == null || held < cost) { res["header"] = new Dictionary<string, object> { { "status", 1 } }; return true; }
					if (type == 0) a.coin -= cost; else if (type == 1) Items(a)[1] = held - cost;
					a.questRun["retried"] = 1;
					res["battle"] = BattleOf(a, 5003, true, Int(a.questRun, "pid", 1));
					res["next"] = 0;
					res["player"] = PlayerData(a);
					return true;
				}
				case "quest/play/losesp":
				{
					// A special quest lost: the run ends uncleared, with what the result shows.
					int qid = a.questRun == null ? 1001 : Int(a.questRun, "qid", 1001);
					a.questRun = null;
					res["qcid"] = qid / 1000; res["qcno"] = qid / 1000; res["qid"] = qid;
					res["user_info"] = new Dictionary<string, object> { { "exp", 0 }, { "prev_level", a.level }, { "next_level", a.level }, { "prev_exp", (int)a.exp }, { "next_exp", (int)a.exp }, { "next_exp_max", (int)a.expmax }, { "prev_exp_max", (int)a.expmax } };
					res["card_get_exp"] = 0;
					res["player"] = PlayerData(a);
					return true;
				}
				case "quest/eventarea/unlockbyitem":
				{
					// A locked event quest opens for its item (status 0); too few items: 1; not an event quest or not locked: 3.
					int qid = Int(req, "qid", 0), num = EventUnlockStones, have = Items(a).TryGetValue(4, out var n) ? n : 0;
					int status = qid / 1000 != EventChapter || QuestStatus(a, qid) != 0 ? 3 : have < num ? 1 : 0;
					if (status == 0)
					{
						Items(a)[4] = have -= num;
						a.eventUnlocked.Add(qid);
					}
					res["status"] = status;
					res["quest_status"] = QuestStatus(a, qid);
					res["unlock_item_mid"] = 4;
					res["unlock_item_num"] = have;
					res["quest_openlimit"] = 0;
					return true;
				}
				case "quest/eventarea/unlocktemp":
				{
					// An event area opened for EventOpenMinutes for one unlock item: 0 done, 1 already open, 2 no item left.
					int qaid = Int(req, "qaid", 0);
					long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					bool open = a.eventOpenUntil.TryGetValue(qaid, out var until) && until > now;
					int status = open ? 1 : a.eventUnlockItems <= 0 ? 2 : 0;
					if (status == 0)
					{
						a.eventUnlockItems--;
						a.eventOpenUntil[qaid] = until = now + EventOpenMinutes * 60;
					}
					res["status"] = status;
					res["serverdate"] = now;
					res["releasedate"] = now - 86400;
					res["enddate"] = open || status == 0 ? until : now + 7 * 86400;
					res["unlock_item_num"] = a.eventUnlockItems;
					return true;
				}
			}
			return false;
		}
	}
}
