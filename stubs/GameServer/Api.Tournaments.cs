// Stand-in for the game server's tournament urls: the tournament's data, the entry, battles (confirm,
// execute, replay), the battle list, histories, the current and past rankings, rewards and closed (guild) tournaments.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	/// <summary>One player's state in one tournament (by tid): the area entered, the points and the day's battles.</summary>
	public class TournamentState
	{
		public int aid;
		public int score;
		/// <summary>The rival the last confirm showed (the next battle is against them), -1 none.</summary>
		public int next = -1;
		/// <summary>The day's battles, one per rival: 0 not fought yet, 1 lost, 2 won (the client's RESULTTYPE).</summary>
		public int[] results = new int[3];
		/// <summary>Battles fought: no, rival index, win, points, rectime, the battle.</summary>
		public readonly List<Dictionary<string, object>> history = new List<Dictionary<string, object>>();
	}

	public partial class Account
	{
		public readonly Dictionary<int, TournamentState> tournaments = new Dictionary<int, TournamentState>();
		/// <summary>The closed (guild) tournament joined by code, "" when none.</summary>
		public string tnClosedId = string.Empty;
	}

	public partial class Api
	{
		/// <summary>The areas: aid, name, the player level an entry needs, the round played there (1 first round on day 1, 4 the final on day 6).</summary>
		static readonly object[][] tnAreas =
		{
			new object[] { 1, "East Area", 1, 1 }, new object[] { 2, "West Area", 1, 1 }, new object[] { 3, "Masters", 30, 1 }, new object[] { 4, "Grand Final", 1, 4 },
		};
		/// <summary>The rivals (of the first round's day, or the finalists): uid, name, level, the favourite's mid, battle points, tournament score.</summary>
		static readonly object[][] tnRivals =
		{
			new object[] { 300001L, "Rival A", 12, 1002L, 100, 150 },
			new object[] { 300002L, "Rival B", 25, 1003L, 400, 90 },
			new object[] { 300003L, "Rival C", 60, 1005L, 5000, 40 },
		};

		static long TnNow() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

		static Dictionary<string, object> TnArea(object[] ar, TournamentState s)
		{
			return new Dictionary<string, object> { { "aid", ar[0] }, { "name", ar[1] }, { "banner_asset_path", string.Empty }, { "banner_img_url", string.Empty },
				{ "total_count", 1 }, { "local_count", 1 }, { "type", s != null && s.aid == (int)ar[0] ? ar[3] : -1 }, { "num", 1 } };
		}

		static int TnType(TournamentState s)
		{
			var area = tnAreas.FirstOrDefault(ar => (int)ar[0] == s.aid);
			return area == null ? -1 : (int)area[3];
		}

		static Dictionary<string, object> TnFavorite(long uid, long mid)
		{
			var m = Record("character", "id", mid);
			return new Dictionary<string, object> { { "uid", uid.ToString() }, { "mid", mid }, { "attr", m["attr"] }, { "awake", 0 } };
		}

		Dictionary<string, object> TnSelfFavorite(Account a)
		{
			var fav = a.chars.FirstOrDefault(c => c["cid"].ToString() == a.favcid) ?? a.chars.First();
			return TnFavorite(a.uid, Convert.ToInt64(fav["mid"]));
		}

		/// <summary>The players of the entered area by score (the rivals and the player): the ranking's user_list rows.</summary>
		List<Dictionary<string, object>> TnRanking(Account a, TournamentState s)
		{
			var rows = tnRivals.Select(r => new Dictionary<string, object> { { "uname", r[1] }, { "guildname", string.Empty }, { "title1", 1 }, { "title2", 0 },
				{ "level", r[2] }, { "favorite", TnFavorite((long)r[0], (long)r[3]) }, { "score", r[5] }, { "uid", r[0] } }).ToList();
			rows.Add(new Dictionary<string, object> { { "uname", a.name }, { "guildname", string.Empty }, { "title1", a.title1 }, { "title2", a.title2 },
				{ "level", a.level }, { "favorite", TnSelfFavorite(a) }, { "score", s.score }, { "uid", a.uid } });
			rows = rows.OrderByDescending(r => Convert.ToInt32(r["score"])).ThenBy(r => Convert.ToInt64(r["uid"]) == a.uid ? 0 : 1).ToList();
			for (int i = 0; i < rows.Count; i++) rows[i]["rank"] = i + 1;
			return rows;
		}

		int TnRank(Account a, TournamentState s)
		{
			return Convert.ToInt32(TnRanking(a, s).First(r => Convert.ToInt64(r["uid"]) == a.uid)["rank"]);
		}

		TournamentState TnState(Account a, Dictionary<string, object> req)
		{
			int tid = Int(req, "tid", 0);
			TournamentState s;
			if (!a.tournaments.TryGetValue(tid, out s)) a.tournaments[tid] = s = new TournamentState();
			return s;
		}

		/// <summary>The tournament's data as the client's TournamentData reads it; my_status only once entered.</summary>
		void TnData(Account a, TournamentState s, Dictionary<string, object> res)
		{
			res["view_type"] = 1;
			res["area_list"] = tnAreas.Select(ar => (object)TnArea(ar, null)).ToArray();
			res["starttime"] = TnNow() + 2 * 3600 + 30;
			res["navi_id"] = a.naviid;
			var today = DateTime.UtcNow.Date;
			res["schedule"] = new Dictionary<string, object> { { "start", today.ToString("MM/dd") }, { "end", today.AddDays(6).ToString("MM/dd") } };
			res["enable_tips"] = 1;
			res["finalists"] = new object[0];
			if (s.aid == 0) return;
			var area = tnAreas.First(ar => (int)ar[0] == s.aid);
			int type = (int)area[3], day = type == 4 ? 6 : 1;
			res["my_status"] = new Dictionary<string, object> { { "area", TnArea(area, s) }, { "score", s.score }, { "rank", TnRank(a, s) }, { "type", type },
				{ "lose_flg", 0 }, { "partybtn", 1 }, { "decide_flg", 0 } };
			res["day"] = day;
			// A finalist's result is theirs: won against the player who lost to them.
			if (type == 4) res["finalists"] = tnRivals.Select((r, i) => (object)new Dictionary<string, object> { { "favorite", TnFavorite((long)r[0], (long)r[3]) }, { "result", s.results[i] == 0 ? 0 : 3 - s.results[i] } }).ToArray();
			res["battle_flg"] = s.results.Contains(0) ? 1 : 3;
			res["battle_histories"] = new object[] { new Dictionary<string, object> { { "day", day }, { "battle_list", s.results.Cast<object>().ToArray() } } };
			res["first_history_flg"] = s.history.Count > 0 ? 1 : 0;
		}

		/// <summary>The rival a battle is against: vs_uid when given, else the first not fought; -1 when none is left.</summary>
		static int TnRival(TournamentState s, Dictionary<string, object> req)
		{
			string vs = Str(req, "vs_uid");
			int i = string.IsNullOrEmpty(vs) ? Array.IndexOf(s.results, 0) : Array.FindIndex(tnRivals, r => r[0].ToString() == vs);
			return i >= 0 && s.results[i] == 0 ? i : -1;
		}

		static Dictionary<string, object> TnRivalChar(object[] r)
		{
			var m = Record("character", "id", (long)r[3]);
			return new Dictionary<string, object> { { "cid", "0" }, { "mid", r[3] }, { "attr", m["attr"] }, { "awake", 0 }, { "rare", m["rare"] }, { "level", r[2] },
				{ "levelmax", m["mlv"] }, { "hp", m["hp"] }, { "offense", m["atk"] }, { "defense", m["def"] }, { "agility", m["agi"] } };
		}

		Dictionary<string, object> TnHistoryRow(Account a, TournamentState s, Dictionary<string, object> h)
		{
			var r = tnRivals[(int)h["rival"]];
			var me = new Dictionary<string, object>(TnSelfFavorite(a)) { { "type", 0 }, { "title1", a.title1 }, { "title2", a.title2 }, { "name", a.name }, { "rank", TnRank(a, s) } };
			var m = Record("character", "id", (long)r[3]);
			var rival = new Dictionary<string, object>(TnFavorite((long)r[0], (long)r[3])) { { "type", 0 }, { "title1", 1 }, { "title2", 0 }, { "name", r[1] }, { "rank", r[2] }, { "rare", m["rare"] } };
			return new Dictionary<string, object> { { "no", h["no"] }, { "rectime", h["rectime"] }, { "win", h["win"] }, { "battle_no", h["no"] }, { "score", h["pt"] },
				{ "user_list", new object[] { me, rival } } };
		}

		Dictionary<string, object> TnCurrentRanking(Account a, TournamentState s, int aid)
		{
			var rows = TnRanking(a, s);
			var area = tnAreas.FirstOrDefault(ar => (int)ar[0] == aid) ?? tnAreas[0];
			var me = new Dictionary<string, object>(rows.First(r => Convert.ToInt64(r["uid"]) == a.uid));
			me["type"] = TnType(s);
			me["party"] = a.chars.Select(c => (object)Convert.ToInt32(c["mid"])).ToArray();
			return new Dictionary<string, object> { { "area", TnArea(area, s) }, { "my_data", me }, { "user_list", rows.Cast<object>().ToArray() } };
		}

		bool Tournaments(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			if (!url.StartsWith("tournament")) return false;
			var s = TnState(a, req);
			switch (url)
			{
				case "tournament":
					TnData(a, s, res);
					return true;
				case "tournament/entry":
				{
					// An area the player's level doesn't reach answers view_type 0 with the reason (the client's reject popup).
					var area = tnAreas.FirstOrDefault(ar => (int)ar[0] == Int(req, "aid", 0));
					TnData(a, s, res);
					if (area == null || a.level < (int)area[2])
					{
						res["view_type"] = 0;
						res["ng_reason"] = area == null ? "No such area" : "Player level " + area[2] + " or higher";
						return true;
					}
					s.aid = (int)area[0];
					TnData(a, s, res);
					return true;
				}
				case "tournament/battle/confirm":
				{
					// Not entered, or no battle left today: status 1 (the client reloads the tournament).
					int i = s.aid == 0 ? -1 : TnRival(s, req);
					s.next = i;
					res["status"] = i < 0 ? 1 : 0;
					if (i < 0) return true;
					res["area"] = TnArea(tnAreas.First(ar => (int)ar[0] == s.aid), s);
					res["init_pid"] = Convert.ToInt32(a.parties.First(p => Convert.ToInt32(p["main"]) == 1)["pid"]);
					res["parties"] = a.parties.Select(p => (object)PartyRow(a, p)).ToArray();
					res["enemies"] = new object[] { TnRivalChar(tnRivals[i]) };
					return true;
				}
				case "tournament/battle/execute":
				{
					// The battle is against the rival the confirm showed.
					int i = s.aid == 0 || s.next < 0 || s.results[s.next] != 0 ? -1 : s.next;
					var party = a.parties.FirstOrDefault(p => p["pid"].ToString() == Str(req, "pid"));
					res["status"] = i < 0 || party == null ? 1 : 0;
					if (i < 0 || party == null) return true;
					var r = tnRivals[i];
					// The party with at least the rival's battle points wins.
					int bpt = Convert.ToInt32(PartyRow(a, party)["bpt"]);
					bool win = bpt >= (int)r[4];
					int resultPt = win ? 100 : 0, livePt = win ? 30 : 10, hpPt = bpt / 100, turnPt = 5, pt = resultPt + livePt + hpPt + turnPt;
					s.score += pt;
					s.results[i] = win ? 2 : 1;
					var enemy = new Dictionary<string, object> { { "uid", r[0] }, { "name", r[1] }, { "rank", r[2] }, { "bpt", r[4] } };
					var battle = ColBattle(a, enemy, win);
					s.history.Add(new Dictionary<string, object> { { "no", s.history.Count + 1 }, { "rival", i }, { "win", win ? 1 : 0 }, { "pt", pt }, { "rectime", TnNow() }, { "battle", battle } });
					int gran = win ? 200 : 50, exp = win ? 20 : 5;
					long before = a.exp;
					a.gran += gran;
					a.exp = Math.Min(a.exp + exp, a.expmax);
					res["battle"] = battle;
					res["result"] = new Dictionary<string, object>
					{
						{ "win", win ? 1 : 0 },
						{ "tournament_info", new Dictionary<string, object> { { "res", win ? 2 : 1 }, { "result_pt", resultPt }, { "live_pt", livePt }, { "hp_pt", hpPt },
							{ "turn_pt", turnPt }, { "get_pt", pt }, { "type", TnType(s) }, { "total_pt", s.score }, { "area_name", tnAreas.First(ar => (int)ar[0] == s.aid)[1] }, { "rank", TnRank(a, s) } } },
						{ "user_info", new Dictionary<string, object> { { "gran", gran }, { "exp", exp }, { "before_lv", a.level }, { "before_exp", before }, { "before_exp_max", a.expmax },
							{ "after_lv", a.level }, { "after_exp", a.exp }, { "after_exp_max", a.expmax } } },
						{ "card_info", new object[0] },
					};
					return true;
				}
				case "tournament/battle/replay":
				{
					var h = s.history.FirstOrDefault(x => x["no"].ToString() == Str(req, "no"));
					if (h != null) res["battle"] = h["battle"];
					return true;
				}
				case "tournament/battle/list":
				{
					res["status"] = s.aid == 0 ? 1 : 0;
					if (s.aid == 0) return true;
					res["view_type"] = 1;
					var ranking = TnRanking(a, s);
					res["battle_list"] = tnRivals.Select((r, i) =>
					{
						var h = s.history.LastOrDefault(x => (int)x["rival"] == i);
						return (object)new Dictionary<string, object> { { "uname", r[1] }, { "title1", 1 }, { "title2", 0 }, { "level", r[2] }, { "favorite", TnFavorite((long)r[0], (long)r[3]) },
							{ "total_score", r[5] }, { "score", r[5] }, { "rank", ranking.First(x => x["uid"].Equals(r[0]))["rank"] }, { "result", s.results[i] },
							{ "rectime", h == null ? string.Empty : h["rectime"].ToString() }, { "replayid", h == null ? 0 : h["no"] },
							{ "win", s.results[i] == 2 ? 1 : 0 }, { "lose", s.results[i] == 1 ? 1 : 0 }, { "rest", s.results[i] == 0 ? 1 : 0 } };
					}).ToArray();
					return true;
				}
				case "tournament/battle/history":
					res["battle_list"] = new object[] { new Dictionary<string, object> { { "type", TnType(s) }, { "history_list", s.history.Select(h => (object)TnHistoryRow(a, s, h)).ToArray() } } };
					return true;
				case "tournament/battle/ranking":
					foreach (var kv in TnCurrentRanking(a, s, s.aid)) res[kv.Key] = kv.Value;
					return true;
				case "tournament/legend/ranking":
					foreach (var kv in TnCurrentRanking(a, s, Int(req, "aid", s.aid))) res[kv.Key] = kv.Value;
					return true;
				case "tournament/legend/history":
					res["area_list"] = tnAreas.Select(ar => (object)new Dictionary<string, object> { { "aid", ar[0] }, { "name", ar[1] }, { "ranking_list", new object[] {
						new Dictionary<string, object> { { "total_count", 1 }, { "local_count", 1 }, { "my_rank", s.aid == (int)ar[0] ? TnRank(a, s) : 0 } } } } }).ToArray();
					return true;
				case "tournament/reward":
				{
					var area = tnAreas.FirstOrDefault(ar => (int)ar[0] == Int(req, "aid", 0)) ?? tnAreas[0];
					res["local_count"] = 1;
					res["area_name"] = area[1];
					res["reward_list"] = new[] { 1000, 500, 100 }.Select((coin, i) => (object)new Dictionary<string, object> { { "name", "Rank " + (i + 1) }, { "fontsize", 0 },
						{ "bonus_list", new object[] { new Dictionary<string, object> { { "item_list", new object[] { new Dictionary<string, object> {
							{ "category", 4 }, { "type", 0 }, { "mid", 0 }, { "num", coin }, { "name", "Coin" } } } } } } } }).ToArray();
					return true;
				}
				case "tournament/closed":
				{
					// A code is a closed tournament's id; 0 is none.
					long id;
					if (long.TryParse(Str(req, "id"), out id) && id > 0)
					{
						a.tnClosedId = id.ToString();
						res["status"] = "1";
						res["tid"] = a.tnClosedId;
					}
					else
					{
						res["status"] = "0";
						res["msg"] = "No tournament has that code";
					}
					return true;
				}
			}
			return false;
		}
	}
}
