// Stand-in for the game server's guild battle and link field urls: guilds' points, chains, effects and
// parties' cool times kept for the session; the link field's grid, battles, results and member settings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Guild battle: the time each party (pid) may fight again, items held (mid to count), wins and points.</summary>
		public readonly Dictionary<int, long> gbCool = new Dictionary<int, long>();
		public readonly Dictionary<int, int> gbItems = new Dictionary<int, int> { { 1, 2 }, { 2, 1 } };
		public int gbWins;
		public long gbPoint;
		/// <summary>Guild battle log lines this player has been sent.</summary>
		public int gbLogSeen;
		/// <summary>Link field: the player's guild entered, battle tickets, the field reached, its 25 grid cells
		/// (status, enemies beaten, option: the beater's uid), the last cell fought, points and battles won.</summary>
		public bool lfEntried;
		public int lfTickets = LinkFieldTickets, lfField = 1, lfLastGrid, lfPoint, lfWins;
		public int[] lfSts = new int[25], lfAtk = new int[25];
		public string[] lfOpt = new string[25];
		public const int LinkFieldTickets = 3;
	}

	/// <summary>One guild's state in the guild battle: points, chain and its end, running effect and its end, MP by attribute.</summary>
	public class GbGuild
	{
		public long gid;
		public int point, chain, efid;
		public long chainEnd, efEnd;
		public readonly Dictionary<int, long> mps = new Dictionary<int, long> { { 1, 3000 }, { 2, 2000 }, { 3, 1000 } };
	}

	public partial class Api
	{
		public const int GbCoolTime = 20, GbChainTime = 300, GbEffectTime = 600, GbSession = 3600, GbMaxMp = 10000;
		/// <summary>The guild battle's effects: id, name, description and MP cost per attribute.</summary>
		static readonly (int id, string name, string desc, int[] mp)[] gbEffects =
		{
			(1, "Shield", "Halves the points taken from the guild.", new[] { 1000, 0, 0 }),
			(2, "Rally", "Doubles the points of the guild's wins.", new[] { 2000, 2000, 2000 }),
		};
		readonly Dictionary<long, GbGuild> gbGuilds = new Dictionary<long, GbGuild>();
		readonly List<string> gbLog = new List<string>();
		readonly List<long[]> gbMoves = new List<long[]>();
		long gbEnd;

		GbGuild Gb(long gid)
		{
			GbGuild g;
			if (!gbGuilds.TryGetValue(gid, out g)) gbGuilds[gid] = g = new GbGuild { gid = gid };
			return g;
		}

		/// <summary>The guilds in the player's battle: the player's own first, then up to four others.</summary>
		List<GuildRoom> GbRooms(Account a)
		{
			var mine = GuildOf(a);
			var list = new List<GuildRoom> { mine };
			list.AddRange(guilds.Values.Where(g => g != mine).OrderBy(g => g.gid).Take(4));
			return list;
		}

		object[] GbGuildRows(Account a)
		{
			var rooms = GbRooms(a);
			var ranked = rooms.OrderByDescending(g => Gb(g.gid).point).ThenBy(g => g.gid).ToList();
			return rooms.Select(g =>
			{
				var s = Gb(g.gid);
				return (object)new Dictionary<string, object> { { "gid", g.gid }, { "name", g.name }, { "point", s.point }, { "anim", s.efid != 0 ? 2 : 3 },
					{ "efid", s.efEnd > Now() ? s.efid : 0 }, { "rank", ranked.IndexOf(g) + 1 }, { "chain", s.chainEnd > Now() ? s.chain : 0 } };
			}).ToArray();
		}

		object[] GbParties(Account a)
		{
			return a.parties.Select(p =>
			{
				int pid = Convert.ToInt32(p["pid"]);
				long end;
				a.gbCool.TryGetValue(pid, out end);
				return (object)new Dictionary<string, object> { { "pid", pid }, { "ctime", Math.Max(0, end - Now()) }, { "cmax", GbCoolTime } };
			}).ToArray();
		}

		Dictionary<string, object> GbStatus(Account a, bool log)
		{
			var st = new Dictionary<string, object> { { "remain", Math.Max(0, gbEnd - Now()) }, { "guild", GbGuildRows(a) }, { "party", GbParties(a) },
				{ "move", gbMoves.Select(m => (object)new Dictionary<string, object> { { "from", m[0] }, { "to", m[1] } }).ToArray() } };
			gbMoves.Clear();
			if (log) st["logs"] = gbLog.Skip(a.gbLogSeen).Cast<object>().ToArray();
			a.gbLogSeen = gbLog.Count;
			return st;
		}

		void GbAddLog(string text)
		{
			gbLog.Add(DateTime.UtcNow.ToString("HH:mm") + " " + text);
		}

		static object[] GbMps(Dictionary<int, long> mps)
		{
			return mps.Select(m => (object)new Dictionary<string, object> { { "attr", m.Key }, { "mp", m.Value } }).ToArray();
		}

		object[] GbChars(Account a)
		{
			return a.chars.Take(PartySlots).Select(c => (object)new Dictionary<string, object> { { "mid", c["mid"] }, { "attr", c["attr"] }, { "rare", c["rare"] }, { "awake", c["awake"] } }).ToArray();
		}

		bool GuildBattles(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			if (url.StartsWith("guildbattle/", StringComparison.Ordinal)) return GuildBattle(url, a, req, res);
			if (url.StartsWith("linkfield/", StringComparison.Ordinal)) return LinkField(url, a, req, res);
			return false;
		}

		bool GuildBattle(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			SeedGuilds(a);
			var mine = GuildOf(a);
			// Every guild battle url needs a guild (rcode 1: none) and a battle still running (rcode 2: over), but the result.
			if (url != "guildbattle/result")
			{
				if (gbEnd == 0) gbEnd = Now() + GbSession;
				res["rcode"] = mine == null ? 1 : gbEnd <= Now() ? 2 : 0;
				if (mine == null || gbEnd <= Now()) return true;
			}
			switch (url)
			{
				case "guildbattle/entry":
					res["gid"] = mine.gid;
					res["guild"] = GbGuildRows(a);
					res["party"] = GbChars(a);
					res["interval"] = 5;
					res["status"] = GbStatus(a, false);
					return true;
				case "guildbattle/status":
					res["status"] = GbStatus(a, Str(req, "log") == "1");
					return true;
				case "guildbattle/log":
					res["logs"] = gbLog.Cast<object>().ToArray();
					a.gbLogSeen = gbLog.Count;
					return true;
				case "guildbattle/guild":
				{
					long gid = GLong(req, "gid");
					var room = GbRooms(a).FirstOrDefault(g => g.gid == gid);
					if (room == null)
					{
						res["rcode"] = 3;
						return true;
					}
					var s = Gb(gid);
					res["gid"] = gid;
					res["name"] = room.name;
					res["anim"] = 3;
					if (s.efEnd > Now())
					{
						var e = gbEffects.First(x => x.id == s.efid);
						res["effect"] = new Dictionary<string, object> { { "efid", s.efid }, { "remain", s.efEnd - Now() }, { "name", e.name }, { "desc", e.desc } };
					}
					res["chain"] = s.chainEnd > Now() ? s.chain : 0;
					res["chainrem"] = Math.Max(0, s.chainEnd - Now());
					res["mine"] = new Dictionary<string, object> { { "nentry", room.members.Count }, { "point", s.point }, { "master", room.master == a.uid ? 1 : 0 },
						{ "maxmp", GbMaxMp }, { "mps", GbMps(s.mps) } };
					return true;
				}
				case "guildbattle/party":
					res["parties"] = a.parties.Select(p => (object)PartyRow(a, p)).ToArray();
					return true;
				case "guildbattle/battle":
				case "guildbattle/chain":
				{
					long gid = GLong(req, "gid");
					int pid = Int(req, "pid", 0);
					var room = GbRooms(a).FirstOrDefault(g => g.gid == gid && g != mine);
					long cool;
					a.gbCool.TryGetValue(pid, out cool);
					// Rcode 3: no such rival; 4: no such party; 5: the party is still cooling down.
					if (room == null || !a.parties.Any(p => Convert.ToInt32(p["pid"]) == pid) || cool > Now())
					{
						res["rcode"] = room == null ? 3 : cool > Now() ? 5 : 4;
						return true;
					}
					a.gbCool[pid] = Now() + GbCoolTime;
					var target = Gb(gid);
					if (url == "guildbattle/chain")
					{
						// The slot stops on one of eight places: the first five hold the chain's bonus slots.
						target.chain = target.chainEnd > Now() ? target.chain + 1 : 1;
						target.chainEnd = Now() + GbChainTime;
						int index = (int)(target.chain * 3 % 8);
						res["extend"] = 1;
						res["chain"] = target.chain;
						res["chainrem"] = GbChainTime;
						res["index"] = index;
						res["slots"] = new object[] { "Point Up", "Cool Down", "MP Up", "Chain Up", "Bonus" };
						res["bonus"] = new Dictionary<string, object> { { "category", 4 }, { "mid", 0 }, { "num", 10 * target.chain }, { "name", "Coins" }, { "comment", "Chain bonus" } };
						res["delay"] = 0;
						a.coin += 10 * target.chain;
						GbAddLog(a.name + " chained " + room.name + " (" + target.chain + " CHAIN)");
						return true;
					}
					// Wins while the party's first character is stronger than the rival's points in hundreds.
					bool win = a.chars.Count > 0 && Convert.ToInt32(a.chars[0]["hp"]) / 10 >= target.point / 100;
					var my = Gb(mine.gid);
					int gain = win ? 100 + 10 * (target.chainEnd > Now() ? target.chain : 0) : 10;
					if (my.efEnd > Now() && my.efid == 2) gain *= 2;
					int taken = Math.Min(target.point, target.efEnd > Now() && target.efid == 1 ? gain / 2 : gain);
					my.point += gain;
					target.point -= win ? taken : 0;
					foreach (var m in my.mps.Keys.ToList()) my.mps[m] = Math.Min(GbMaxMp, my.mps[m] + (win ? 100 : 10));
					if (win) gbMoves.Add(new[] { gid, mine.gid });
					a.gbWins += win ? 1 : 0;
					a.gbPoint += gain;
					res["battle"] = BattleOf(a, 5001, win);
					res["result"] = new Dictionary<string, object> { { "point", gain }, { "restype", win ? 2 : 1 }, { "restypept", win ? 100 : 10 }, { "remainpt", 0 }, { "hppt", 0 },
						{ "turnpt", 0 }, { "chain", target.chainEnd > Now() ? target.chain : 0 }, { "chainbonus", 1.0 }, { "navi_id", 0 }, { "naviact", new object[0] } };
					GbAddLog(a.name + (win ? " beat " : " lost to ") + room.name + " (+" + gain + "pt)");
					return true;
				}
				case "guildbattle/effect":
					res["effects"] = gbEffects.Select(e => (object)new Dictionary<string, object> { { "efid", e.id }, { "name", e.name }, { "desc", e.desc },
						{ "mps", e.mp.Select((v, i) => (object)new Dictionary<string, object> { { "attr", i + 1 }, { "mp", v } }).ToArray() } }).ToArray();
					res["mps"] = GbMps(Gb(mine.gid).mps);
					return true;
				case "guildbattle/effect/start":
				{
					int efid = Int(req, "efid", 0);
					var e = gbEffects.FirstOrDefault(x => x.id == efid);
					var my = Gb(mine.gid);
					// Rcode 3: only the master starts one; 4: no such effect, one running, or too little MP.
					if (mine.master != a.uid) { res["rcode"] = 3; return true; }
					if (e.mp == null || my.efEnd > Now() || e.mp.Where((v, i) => my.mps[i + 1] < v).Any()) { res["rcode"] = 4; return true; }
					for (int i = 0; i < e.mp.Length; i++) my.mps[i + 1] -= e.mp[i];
					my.efid = efid;
					my.efEnd = Now() + GbEffectTime;
					GbAddLog(mine.name + " started " + e.name);
					return true;
				}
				case "guildbattle/member":
					res["gid"] = mine.gid;
					res["name"] = mine.name;
					res["nentry"] = mine.members.Count;
					res["member"] = mine.members.Select(GuildUser).Where(u => u != null).Select(u => (object)new Dictionary<string, object> { { "uid", u.uid.ToString() }, { "name", u.name },
						{ "joindt", u.guildJoined }, { "entry", u.gbPoint > 0 ? 1 : 0 }, { "wins", u.gbWins }, { "point", u.gbPoint }, { "party", GbChars(u) } }).ToArray();
					return true;
				case "guildbattle/item":
					res["items"] = a.gbItems.Select(i => (object)new Dictionary<string, object> { { "category", 1 }, { "type", 1 }, { "mid", i.Key }, { "num", i.Value } }).ToArray();
					return true;
				case "guildbattle/item/use":
				{
					int mid = Int(req, "mid", 0), num;
					// Rcode 3: none of that item left. An item ends every party's cool time.
					if (!a.gbItems.TryGetValue(mid, out num) || num <= 0) { res["rcode"] = 3; return true; }
					a.gbItems[mid] = num - 1;
					a.gbCool.Clear();
					res["party"] = GbParties(a);
					return true;
				}
				case "guildbattle/result":
				{
					var rooms = mine == null ? new List<GuildRoom>() : GbRooms(a);
					var ranked = rooms.OrderByDescending(g => Gb(g.gid).point).ThenBy(g => g.gid).ToList();
					res["rank"] = mine == null ? 5 : ranked.IndexOf(mine) + 1;
					res["point"] = mine == null ? 0 : Gb(mine.gid).point;
					res["fame"] = a.gbWins * 10;
					res["chars"] = GbChars(a);
					return true;
				}
			}
			return false;
		}

		const int LfVsPoint = 300, LfCenter = 13;
		/// <summary>Each guild's (gid) link field positions: member uid to 1 (member) or 2 (boss).</summary>
		readonly Dictionary<long, Dictionary<long, int>> lfPositions = new Dictionary<long, Dictionary<long, int>>();

		/// <summary>The field's state for the top: no guild: none; not entered: entry only; entered: in session, or a
		/// break (breakTime) right after the entry; the next battle starts a second on.</summary>
		Dictionary<string, object> LfTop(Account a, bool breakTime = false)
		{
			var g = GuildOf(a);
			int st = g == null ? 0 : !a.lfEntried ? 1 : breakTime ? 2 : 3;
			return new Dictionary<string, object> { { "gid", g == null ? 0 : g.gid }, { "isregist", a.lfEntried ? 1 : 0 }, { "ismaster", g != null && g.master == a.uid ? 1 : 0 },
				{ "stcode", st }, { "nexttime", string.Empty }, { "nextsec", 1 }, { "prizeurl", string.Empty }, { "evid", 1 }, { "collabo", 0 }, { "bgid", 1 } };
		}

		GuildRoom LfRival(Account a)
		{
			var mine = GuildOf(a);
			return guilds.Values.Where(g => g != mine).OrderBy(g => g.gid).FirstOrDefault() ?? mine;
		}

		Dictionary<string, object> LfChar(Account u)
		{
			var c = FavCard(u);
			return new Dictionary<string, object> { { "mid", c["mid"] }, { "attr", c["attr"] }, { "rare", c["rare"] }, { "rarity", c["rare"] }, { "awake", c["awake"] } };
		}

		Dictionary<string, object> LfStatus(Account a)
		{
			var grid = new object[25];
			for (int i = 0; i < 25; i++) grid[i] = new Dictionary<string, object> { { "atk", a.lfAtk[i] }, { "sts", a.lfSts[i] }, { "opt", a.lfOpt[i] ?? string.Empty } };
			return new Dictionary<string, object> { { "field", a.lfField }, { "spark", new object[0] }, { "remain", 3600 }, { "ticket", a.lfTickets }, { "tickettm", 600 },
				{ "mypoint", a.lfPoint }, { "vspoint", LfVsPoint }, { "grid", grid }, { "lastgrid", a.lfLastGrid }, { "stun", 0 },
				{ "numenemy", a.lfSts.Count(x => x == 0) }, { "maxenemy", 25 }, { "trapping", 0 } };
		}

		object[] LfMembers(Account a, bool setting)
		{
			var g = GuildOf(a);
			return g.members.Select(GuildUser).Where(u => u != null).Select(u =>
			{
				int pos = 0;
				if (lfPositions.TryGetValue(g.gid, out var set)) set.TryGetValue(u.uid, out pos);
				var row = new Dictionary<string, object> { { "uid", u.uid.ToString() }, { "name", u.name }, { "char", LfChar(u) } };
				if (setting) { row["type"] = pos; row["level"] = u.level; row["title1"] = u.title1; row["title2"] = u.title2; row["bpt"] = 100 * u.level; }
				else row["position"] = g.master == u.uid ? 1 : g.subs.Contains(u.uid) ? 2 : 0;
				return (object)row;
			}).ToArray();
		}

		bool LinkField(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			SeedGuilds(a);
			var mine = GuildOf(a);
			if (url == "linkfield/top")
			{
				foreach (var kv in LfTop(a)) res[kv.Key] = kv.Value;
				return true;
			}
			// Every other url needs a guild: rcode 1 without one (guild entry: the field is then shown disabled).
			res["rcode"] = mine == null ? 1 : 0;
			if (mine == null) return true;
			switch (url)
			{
				case "linkfield/guildentry":
					// Only the guild's master enters it (rcode 2).
					if (mine.master != a.uid) { res["rcode"] = 2; return true; }
					foreach (var u in mine.members.Select(GuildUser).Where(u => u != null)) u.lfEntried = true;
					res["linkfield"] = LfTop(a, true);
					return true;
				case "linkfield/entry":
				{
					var rival = LfRival(a);
					res["round"] = 1;
					res["interval"] = 0;
					res["update"] = 3;
					res["first"] = a.lfPoint == 0 ? 1 : 0;
					res["myguild"] = new Dictionary<string, object> { { "gid", mine.gid }, { "name", mine.name }, { "mid", LfChar(a)["mid"] } };
					res["vsguild"] = new Dictionary<string, object> { { "gid", rival.gid }, { "name", rival.name }, { "mid", 1001 } };
					res["mbrs"] = LfMembers(a, false);
					res["collabo"] = 0;
					res["atlasno"] = 1;
					res["status"] = LfStatus(a);
					return true;
				}
				case "linkfield/status":
					res["status"] = LfStatus(a);
					return true;
				case "linkfield/party":
					res["pid"] = 1;
					res["parties"] = ColParties(a).ToArray();
					res["status"] = LfStatus(a);
					return true;
				case "linkfield/battle":
				{
					int grid = Int(req, "grid", 0), cell = grid - 1;
					// Rcode 20: no ticket left or another field (the field is reloaded); 21: the cell is beaten already.
					if (a.lfTickets <= 0 || Int(req, "field", 0) != a.lfField || cell < 0 || cell >= 25) res["rcode"] = 20;
					else if (a.lfSts[cell] != 0) res["rcode"] = 21;
					if ((int)res["rcode"] != 0)
					{
						res["status"] = LfStatus(a);
						return true;
					}
					a.lfTickets--;
					bool boss = grid == LfCenter;
					int point = boss ? 300 : 100;
					a.lfAtk[cell]++;
					a.lfSts[cell] = boss ? 2 : 1;
					a.lfOpt[cell] = a.uid.ToString();
					a.lfLastGrid = grid;
					a.lfPoint += point;
					a.lfWins++;
					res["result"] = new Dictionary<string, object> { { "point", point }, { "totalpt", a.lfPoint }, { "restype", 2 }, { "stun", 0 }, { "nobattle", 0 }, { "boss", boss ? 1 : 0 },
						{ "battlept", point / 2 }, { "winpt", point / 2 }, { "repelpt", 0 }, { "fieldpt", 0 } };
					// The cell's enemy: the rival guild's master.
					var rival = LfRival(a);
					var foe = GuildUser(rival.master) ?? a;
					var battle = BattleOf(a, boss ? 5003 : 5001, true);
					battle["enemy_info"] = new Dictionary<string, object> { { "uid", foe.uid.ToString() }, { "name", foe.name }, { "guild_name", rival.name }, { "rank", foe.level.ToString() },
						{ "bpt", (100 * foe.level).ToString() }, { "title1", foe.title1 }, { "title2", foe.title2 }, { "leader", LfChar(foe) } };
					res["battle"] = battle;
					// A field with every cell beaten opens the next one.
					if (a.lfSts.All(x => x != 0))
					{
						a.lfField++;
						a.lfSts = new int[25];
						a.lfAtk = new int[25];
						a.lfOpt = new string[25];
						a.lfLastGrid = 0;
					}
					res["status"] = LfStatus(a);
					return true;
				}
				case "linkfield/grid":
				{
					// A past field: every cell beaten by the player.
					int field = Int(req, "sfield", 1);
					var grid = Enumerable.Range(0, 25).Select(i => (object)new Dictionary<string, object> { { "atk", 1 }, { "sts", field < a.lfField ? 1 : a.lfSts[i] },
						{ "opt", field < a.lfField ? a.uid.ToString() : a.lfOpt[i] ?? string.Empty } }).ToArray();
					res["fields"] = new object[] { new Dictionary<string, object> { { "field", field }, { "grid", grid } } };
					return true;
				}
				case "linkfield/result":
				{
					var rival = LfRival(a);
					res["insession"] = 1;
					res["result"] = new object[] { new Dictionary<string, object> { { "round", 1 }, { "gid", rival.gid }, { "name", rival.name }, { "mypoint", a.lfPoint },
						{ "vspoint", LfVsPoint }, { "result", 0 } } };
					return true;
				}
				case "linkfield/result/ranking":
				{
					var ranked = mine.members.Select(GuildUser).Where(u => u != null).OrderByDescending(u => u.lfPoint).ToList();
					Func<Func<Account, int>, object[]> rows = val => ranked.Select((u, i) => (object)new Dictionary<string, object> { { "rank", i + 1 }, { "uid", u.uid.ToString() },
						{ "name", u.name }, { "title1", u.title1 }, { "title2", u.title2 }, { "char", LfChar(u) }, { "val", val(u) } }).ToArray();
					res["breaker"] = rows(u => u.lfWins);
					res["pointgetter"] = rows(u => u.lfPoint);
					res["sparker"] = rows(u => 0);
					res["stanner"] = rows(u => 0);
					return true;
				}
				case "linkfield/member":
					// Rcode 2: only the master may change positions (the list is shown either way).
					res["rcode"] = mine.master == a.uid ? 0 : 2;
					res["member"] = LfMembers(a, true);
					return true;
				case "linkfield/member/setting":
				{
					var rows = (req.TryGetValue("member", out var m) ? m as object[] : null) ?? new object[0];
					var set = rows.OfType<Dictionary<string, object>>().Select(d => new { uid = GLong(d, "uid"), type = Int(d, "type", 0) }).ToList();
					// Rcode 2: not the master; 3: a player not in the guild, an unknown position or more than one boss.
					if (mine.master != a.uid) res["rcode"] = 2;
					else if (set.Any(x => !mine.members.Contains(x.uid) || x.type < 0 || x.type > 2) || set.Count(x => x.type == 2) > 1) res["rcode"] = 3;
					else
					{
						lfPositions[mine.gid] = set.GroupBy(x => x.uid).ToDictionary(x => x.Key, x => x.Last().type);
					}
					res["member"] = LfMembers(a, true);
					return true;
				}
			}
			return false;
		}
	}
}
