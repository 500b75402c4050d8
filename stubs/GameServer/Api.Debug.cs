// Stand-in for the game server's debug urls (the debug menu of My Page and the debug scenes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Api
	{
		/// <summary>
		/// A debug server: home/ and tutorial/util/ carry "debug", which turns on the client's debug mode (the debug
		/// menu of My Page's sub menu). Set by tests, or at start by GAME_SERVER_DEBUG=1.
		/// </summary>
		public bool debug = Environment.GetEnvironmentVariable("GAME_SERVER_DEBUG") == "1";

		/// <summary>The background ids the debug screen offers for a quest, a battle and a story.</summary>
		public static readonly int[] debugBackgrounds = { 1, 2, 3 };

		/// <summary>The debug screen's quest (DebugScene.OnPlayQuest): outside the quest map, open to every player, free.</summary>
		const int DebugQuest = 1010100;

		bool Debug(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			switch (url)
			{
				case "quest/play/start":
				{
					// Only the debug quest; the others are the quest map's (Quests, Api.Quests.cs).
					if (Int(req, "qid", 0) != DebugQuest) return false;
					// Its chapter is the one the debug screen names (qcid), and it plays on the background picked (gid).
					int pid = Int(req, "pid", 1), qcid = Int(req, "qcid", 1);
					a.questRun = new Dictionary<string, object> { { "qcid", qcid }, { "qid", DebugQuest }, { "pid", pid }, { "uid", Str(req, "uid") ?? "0" } };
					PlayStart(a, DebugQuest, pid, res);
					res["qcid"] = res["qcno"] = qcid;
					res["gid"] = Int(req, "gid", 1);
					return true;
				}
				case "colosseum/practice/execute":
					// The debug screen's practice battle (party pid1): the player's party against a monster, won.
					foreach (var kv in BattleOf(a, 5001, true)) res[kv.Key] = kv.Value;
					return true;
				case "book/accessory":
					// The accessory book: the master ids of the accessories the player owns.
					res["own_ids"] = Equipments(a).Select(e => Convert.ToInt64(e["mid"])).Distinct().Select(m => (object)m).ToArray();
					return true;
				case "debug/backgrounds":
					res["quest"] = debugBackgrounds.Cast<object>().ToArray();
					res["battle"] = debugBackgrounds.Cast<object>().ToArray();
					res["story"] = debugBackgrounds.Cast<object>().ToArray();
					return true;
				case "debug/charlist":
					res["chars"] = ((object[])master["character"]).Cast<Dictionary<string, object>>().Select(c => (object)c["id"].ToString()).ToArray();
					return true;
				case "debug/scenario":
					// The scenarios of every quest area (as the story screen names them), those this player has seen, and a
					// sample the debug screen leaves out.
					var names = new List<string>();
					for (int c = 0; c < questMap.Length; c++)
						for (int ar = 0; ar < questMap[c].Length; ar++) names.Add(string.Format("A{0:00}{1:00}001", c + 1, ar + 1));
					names.AddRange(a.storiesSeen);
					names.Add("sample_short");
					res["scenario"] = names.Distinct().Select(n => (object)new Dictionary<string, object> { { "name", n }, { "title", "Story " + n } }).ToArray();
					return true;
				case "debug/storyspine":
					res["list"] = new object[0];
					return true;
				case "debug/reset/quest":
					a.questsCleared.Clear();
					a.questRun = null;
					return true;
				case "debug/open/quest/area":
					// Every quest counts as cleared, so every area is open.
					foreach (int qid in questMap.SelectMany(c => c.SelectMany(ar => ar))) if (!a.questsCleared.Contains(qid)) a.questsCleared.Add(qid);
					return true;
			}
			return false;
		}
	}
}
