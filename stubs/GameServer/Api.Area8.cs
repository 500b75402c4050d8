// Stand-in for the game server's quest urls (area 8): the world map, a chapter's areas and quests, a quest's detail, a quest run's start.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Quest ids this account cleared (a run started and finished).</summary>
		public readonly HashSet<int> questsCleared = new HashSet<int>();
		/// <summary>The quest run in progress (its qcid, qid, pid), null when none.</summary>
		public Dictionary<string, object> questRun;
		public int lastQuestPid = 1;
		/// <summary>Story scenarios this account has seen (story/ asked for them), in order.</summary>
		public readonly List<string> storiesSeen = new List<string>();
	}

	public partial class Api
	{
		/// <summary>The quests of the stand-in: chapter -> area -> quest ids (a quest costs 5 quest points per chapter number).</summary>
		static readonly int[][][] questMap =
		{
			new[] { new[] { 1001, 1002 }, new[] { 1003, 1004 } },
			new[] { new[] { 2001, 2002 } },
		};

		static int QuestCost(int qid) { return 5 * (qid / 1000); }

		/// <summary>A scenario name tells its chapter and area: "A" + 2-digit chapter + 2-digit area + ..., e.g. A10105002 is chapter 1 area 1 (defaults 1).</summary>
		static int StoryChapter(string name) { int n; return name.Length >= 5 && int.TryParse(name.Substring(2, 2), out n) && n > 0 ? n : 1; }
		static int StoryArea(string name) { int n; return name.Length >= 7 && int.TryParse(name.Substring(4, 2), out n) && n > 0 ? n : 1; }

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
			var all = questMap.SelectMany(c => c.SelectMany(ar => ar)).ToList();
			int i = all.IndexOf(qid);
			return i == 0 || a.questsCleared.Contains(all[i - 1]) ? 1 : 0;
		}

		static Dictionary<string, object> QuestRecord(Account a, int qid, int no)
		{
			return new Dictionary<string, object> { { "qid", qid }, { "qno", no }, { "name", "Quest " + qid }, { "status", QuestStatus(a, qid) }, { "qpt", QuestCost(qid) }, { "bpt", 0 }, { "stamp", new object[0] } };
		}

		bool Area8(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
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
					res["islocked_event"] = 1;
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
					res["users"] = new object[0];
					res["parties"] = a.parties.Cast<object>().ToArray();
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
					// The chapters with a story seen (main stories; event stories: none here).
					var chapters = Int(req, "mode", 0) == 0 ? a.storiesSeen.Select(StoryChapter).Distinct().OrderBy(c => c).ToList() : new List<int>();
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
				case "quest/detail":
				{
					int qid = Int(req, "qid", 0);
					res["quest_id"] = qid;
					res["qc_id"] = qid / 1000;
					res["clear_num"] = a.questsCleared.Contains(qid) ? 1 : 0;
					res["enemies"] = new object[] { new Dictionary<string, object> { { "mid", 5001 }, { "attr", 1 }, { "acquired", 0 }, { "drops", new object[0] } } };
					res["boss"] = new object[0];
					res["drops"] = new object[0];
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
					var party = a.parties.FirstOrDefault(p => Int(p, "pid", 0) == pid) ?? a.parties.FirstOrDefault();
					a.questRun = new Dictionary<string, object> { { "qcid", qid / 1000 }, { "qid", qid }, { "pid", pid } };
					res["qcid"] = qid / 1000;
					res["qid"] = qid;
					res["pid"] = pid;
					res["party"] = party;
					res["events"] = new object[]
					{
						new Dictionary<string, object> { { "type", 2 }, { "trigger", 0.3 }, { "mid", 5001 } },
						new Dictionary<string, object> { { "type", 1 }, { "trigger", 0.6 }, { "item", 1 } },
					};
					res["quest_info"] = new Dictionary<string, object> { { "evno", 1 }, { "turn", 0 }, { "gran", 0 }, { "drop_num", 0 } };
					res["player"] = PlayerData(a);
					return true;
				}
			}
			return false;
		}
	}
}
