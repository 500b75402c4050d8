// Stand-in for the game server's multi battle and free battle urls: areas, rooms made, listed, joined and left.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>The multi battle room this player is in (0: none) and the party it takes there.</summary>
		public long mbRoom;
		public int mbParty = 1;
		/// <summary>The multi battle abilities (master "multiskill") the player owns (a new player the first) and the one set (0: none).</summary>
		public List<long> mbSkills;
		public long mbSkill;
		/// <summary>The player's free battles (guild duels), the latest last: opponent, win, the battle to replay.</summary>
		public readonly List<Dictionary<string, object>> freeHistory = new List<Dictionary<string, object>>();
		/// <summary>The battalion (party group) last sent to a battalion battle.</summary>
		public int freeBattalionPgid = 1;
	}

	/// <summary>One multi battle room: its owner's settings and the players in it (the owner first).</summary>
	public class MultiRoom
	{
		public long roomid, owner;
		public int type, areaid, level, status;
		public string name;
		public readonly List<long> members = new List<long>();
		public readonly HashSet<long> ready = new HashSet<long>();
		/// <summary>The opponents matched to the members, in the members' order (monster masters' ids).</summary>
		public readonly List<long> npcs = new List<long>();
		public long matchedAt;
	}

	public partial class Api
	{
		public const int MultiRoomMax = 3, MultiRoomNameMax = 20, MultiWaitSeconds = 30;
		/// <summary>The areas rooms are made in: id, name and its levels.</summary>
		static readonly (int id, string name, int levels)[] multiAreas = { (1, "Plains", 2), (2, "Forest", 3) };
		readonly Dictionary<long, MultiRoom> multiRooms = new Dictionary<long, MultiRoom>();
		long nextRoomId = 1;

		/// <summary>Two public rooms of other players, so that a player has rooms to find: one open, one full.</summary>
		void SeedRooms()
		{
			if (multiRooms.Count > 0) return;
			string[] names = { "Open room", "Full room" };
			for (int i = 0; i < names.Length; i++)
			{
				var room = new MultiRoom { roomid = nextRoomId++, type = 2, areaid = 1, level = 1, name = names[i] };
				for (int n = 0; n < (i == 0 ? 1 : MultiRoomMax); n++)
				{
					var bot = new Account { uid = nextUid++, acc = "MULTIBOT" + room.roomid + "_" + n, name = "Host " + room.roomid + "-" + (n + 1), level = 5 };
					NewPlayer(bot);
					accounts[bot.acc] = bot;
					room.members.Add(bot.uid);
					bot.mbRoom = room.roomid;
				}
				room.owner = room.members[0];
				multiRooms[room.roomid] = room;
			}
		}

		/// <summary>Each player's (uid) multi battle companions: their uid to the time of the last result fought together.</summary>
		readonly Dictionary<long, Dictionary<long, long>> multiMet = new Dictionary<long, Dictionary<long, long>>();

		Dictionary<string, object> MultiMember(Account me, Account u, MultiRoom r)
		{
			if (u == null) return new Dictionary<string, object> { { "uid", "0" } };
			var fav = FavCard(u);
			var party = u.chars.Select(c => (object)new Dictionary<string, object> { { "cid", c["cid"] }, { "mid", c["mid"] }, { "rare", c["rare"] }, { "attr", c["attr"] }, { "awake", c["awake"] }, { "level", c["level"] } }).ToArray();
			return new Dictionary<string, object>
			{
				{ "uid", u.uid.ToString() }, { "level", u.level }, { "uname", u.name }, { "title1", u.title1 }, { "title2", u.title2 },
				{ "bpt", party.Length * 100 }, { "ready", r.ready.Contains(u.uid) ? 1 : 0 }, { "msid", u.mbSkill }, { "isuser", 1 }, { "isfriend", 0 },
				{ "favorite", new Dictionary<string, object> { { "mid", fav["mid"] }, { "rare", fav["rare"] }, { "attr", fav["attr"] }, { "awake", fav["awake"] } } },
				{ "party", new Dictionary<string, object> { { "pid", u.mbParty }, { "chars", party } } },
			};
		}

		Dictionary<string, object> MultiStatus(Account a, MultiRoom r)
		{
			var area = multiAreas.First(x => x.id == r.areaid);
			var members = new List<object>();
			for (int i = 0; i < MultiRoomMax; i++) members.Add(MultiMember(a, i < r.members.Count ? GuildUser(r.members[i]) : null, r));
			return new Dictionary<string, object>
			{
				{ "name", r.name }, { "roomsts", r.status }, { "roomid", r.roomid }, { "type", r.type }, { "areaid", r.areaid }, { "areaname", area.name },
				{ "level", r.level }, { "remain", r.status == 1 ? Math.Max(0, MultiWaitSeconds - (Now() - r.matchedAt)) : 0 }, { "members", members.ToArray() },
				{ "npcs", r.npcs.Select((mid, i) => (object)MultiNpc(mid, i, r.level)).ToArray() },
				// The chat stamps (master "chatstamp") the player may send in the room, and their atlases.
				{ "atlases", ((object[])master["chatstamp"]).Select(x => ((Dictionary<string, object>)x)["atlas"]).Distinct().ToArray() },
				{ "mystamps", ((object[])master["chatstamp"]).Select(x => ((Dictionary<string, object>)x)["mid"]).ToArray() },
			};
		}

		/// <summary>An opponent of the room's level: a monster (master "monster") as its favourite and its party.</summary>
		static Dictionary<string, object> MultiNpc(long mid, int index, int level)
		{
			var m = Record("monster", "id", mid);
			var card = new Dictionary<string, object> { { "mid", mid }, { "ismonster", 1 }, { "rare", m["rare"] }, { "attr", m["attr"] }, { "level", level } };
			return new Dictionary<string, object>
			{
				{ "uid", "npc" + (index + 1) }, { "uname", m["name"] }, { "level", level }, { "isuser", 0 }, { "favorite", card },
				{ "party", new Dictionary<string, object> { { "pid", 1 }, { "chars", new object[] { card } } } },
			};
		}

		/// <summary>The result of a started room: each member fights the opponent matched to them (the member's first party
		/// against the monster, as a quest battle); the room wins when most of its members win.</summary>
		Dictionary<string, object> MultiResult(Account a, MultiRoom r)
		{
			var results = new List<object>();
			int wins = 0;
			for (int i = 0; i < r.members.Count && i < r.npcs.Count; i++)
			{
				var u = GuildUser(r.members[i]);
				var m = Record("monster", "id", r.npcs[i]);
				int power = FreeParties(u).First()["bpt"] is int bpt ? bpt : 0;
				bool win = power >= Convert.ToInt32(m["hp"]) / 10 + Convert.ToInt32(m["atk"]) + Convert.ToInt32(m["def"]) + Convert.ToInt32(m["agi"]);
				if (win) wins++;
				results.Add(new Dictionary<string, object> { { "isfriend", 0 }, { "win", win ? 1 : 0 }, { "replay", BattleOf(u, r.npcs[i], win) }, { "user", MultiMember(a, u, r) }, { "npc", MultiNpc(r.npcs[i], i, r.level) } });
			}
			return new Dictionary<string, object>
			{
				{ "areaid", r.areaid }, { "level", r.level }, { "win", wins * 2 > results.Count ? 1 : 0 }, { "background", r.areaid }, { "bgm", 0 }, { "naviid", a.naviid },
				{ "is_enough", 1 }, { "message", string.Empty }, { "tickets", new object[0] }, { "results", results.ToArray() },
			};
		}

		/// <summary>A room answer: rcode (0 ok, 1 no room, 2 full), err_info and the room's status when the player is in it.</summary>
		void RoomAnswer(Account a, MultiRoom r, int rcode, string err, Dictionary<string, object> res)
		{
			res["rcode"] = rcode;
			res["err_info"] = err ?? string.Empty;
			if (r != null && r.members.Contains(a.uid)) res["status"] = MultiStatus(a, r);
		}

		void LeaveRoom(Account a)
		{
			MultiRoom r;
			if (a.mbRoom != 0 && multiRooms.TryGetValue(a.mbRoom, out r))
			{
				r.members.Remove(a.uid);
				r.ready.Remove(a.uid);
				// A room goes with its owner.
				if (r.owner == a.uid || r.members.Count == 0)
				{
					foreach (var u in r.members.Select(GuildUser).Where(u => u != null)) u.mbRoom = 0;
					multiRooms.Remove(r.roomid);
				}
			}
			a.mbRoom = 0;
		}

		/// <summary>The account's parties as free battles read them (pid, name, bpt, chars with their numbers).</summary>
		List<Dictionary<string, object>> FreeParties(Account u)
		{
			var home = new Dictionary<string, object>();
			Home(u, home);
			return ((object[])home["parties"]).Cast<Dictionary<string, object>>().Select(p => new Dictionary<string, object>
			{
				{ "pid", p["pid"] }, { "name", p["name"] }, { "bpt", p["bpt"] },
				{ "chars", ((object[])p["chars"]).Cast<Dictionary<string, object>>().Where(c => Convert.ToInt64(c["mid"]) != 0).Select(c => (object)new Dictionary<string, object>
				{
					{ "cid", c["cid"] }, { "mid", c["mid"] }, { "attr", c["attr"] }, { "awake_cnt", c["awake"] }, { "rare", c["rare"] }, { "level", c["level"] },
					{ "levelmax", c["levelmax"] }, { "hp", c["hp"] }, { "offense", c["offense"] }, { "defense", c["defense"] }, { "agility", c["agility"] },
				}).ToArray() },
			}).ToList();
		}

		Dictionary<string, object> FreeUser(Account u)
		{
			var fav = FavCard(u);
			return new Dictionary<string, object>
			{
				{ "uid", u.uid.ToString() }, { "uname", u.name }, { "guildname", GuildOf(u)?.name ?? string.Empty }, { "title1", u.title1 }, { "title2", u.title2 }, { "level", u.level },
				{ "favorite", new Dictionary<string, object> { { "uid", u.uid.ToString() }, { "mid", fav["mid"] }, { "attr", fav["attr"] }, { "awake", fav["awake"] } } },
			};
		}

		/// <summary>A duel of two parties: the one of more power (hp/10 + attack + defence + agility of its characters) wins with one blow.</summary>
		static Dictionary<string, object> FreeDuel(Dictionary<string, object> mine, Dictionary<string, object> theirs)
		{
			var left = ((object[])mine["chars"]).Cast<Dictionary<string, object>>().ToList();
			var right = ((object[])theirs["chars"]).Cast<Dictionary<string, object>>().ToList();
			Func<Dictionary<string, object>, int> power = c => Convert.ToInt32(c["hp"]) / 10 + Convert.ToInt32(c["offense"]) + Convert.ToInt32(c["defense"]) + Convert.ToInt32(c["agility"]);
			bool win = left.Sum(power) >= right.Sum(power);
			Func<List<Dictionary<string, object>>, int, object[]> side = (l, party) => l.Select((c, i) => (object)new Dictionary<string, object>
				{ { "party", party }, { "index", i + 1 }, { "mid", c["mid"] }, { "hp", c["hp"] }, { "mhp", c["hp"] }, { "rarity", c["rare"] }, { "attr", c["attr"] } }).ToArray();
			var loser = win ? right : left;
			var effects = loser.Select((c, i) => (object)new Dictionary<string, object> { { "party", win ? 0 : 1 }, { "index", i + 1 }, { "value", c["hp"] }, { "type", 1 }, { "hp", 0 }, { "effect", new Dictionary<string, object> { { "id", 1 } } } }).ToArray();
			var action = new Dictionary<string, object> { { "party", win ? 1 : 0 }, { "src", 1 }, { "turn", 1 }, { "slot_no", -1 }, { "action", new Dictionary<string, object> { { "id", 0 }, { "move", 0 } } }, { "params", new object[] { new Dictionary<string, object> { { "effects", effects } } } } };
			return new Dictionary<string, object> { { "result", win ? 1 : 0 }, { "players", side(left, 1) }, { "enemies", side(right, 0) }, { "actions", new object[] { action } }, { "turnnum", 1 } };
		}

		/// <summary>The account's battalion (party group 1) as party/battalion answers it.</summary>
		Dictionary<string, object> BattalionOf(Account u)
		{
			var r = new Dictionary<string, object>();
			Parties("party/battalion", u, new Dictionary<string, object>(), r);
			return (Dictionary<string, object>)((object[])r["bnparties"])[0];
		}

		/// <summary>The battalion's platoons that hold characters (empty slots dropped); a battalion of empty platoons fights
		/// with the account's first party.</summary>
		List<Dictionary<string, object>> Platoons(Account u)
		{
			var list = ((object[])BattalionOf(u)["parties"]).Cast<Dictionary<string, object>>()
				.Select(p => new Dictionary<string, object> { { "chars", ((object[])p["chars"]).Cast<Dictionary<string, object>>().Where(c => Convert.ToInt64(c["mid"]) != 0).Select(c => (object)c).ToArray() } })
				.Where(p => ((object[])p["chars"]).Length > 0).ToList();
			return list.Count > 0 ? list : FreeParties(u).Take(1).ToList();
		}

		/// <summary>A rival for a player with no guild mates: made once.</summary>
		Account SeedRival()
		{
			Account bot;
			if (accounts.TryGetValue("FREEBOT", out bot)) return bot;
			bot = new Account { uid = nextUid++, acc = "FREEBOT", name = "Rival", level = 8 };
			NewPlayer(bot);
			accounts[bot.acc] = bot;
			return bot;
		}

		/// <summary>Free battles in the player's guild: its members, one member's parties, a duel of two parties.</summary>
		bool FreeBattle(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			var g = GuildOf(a);
			var user = GuildUser(GLong(req, url == "freebattle/guild/battle" ? "uid2" : "uid"));
			bool member = user != null && g != null && g.members.Contains(user.uid) && user != a;
			switch (url)
			{
				case "freebattle":
					res["my_party_list"] = FreeParties(a).ToArray();
					res["battalion_flg"] = 0;
					if (g != null)
					{
						var master = GuildUser(g.master);
						var fav = FavCard(master);
						var levels = g.members.Select(GuildUser).Where(u => u != null).Select(u => u.level).ToList();
						res["my_guild"] = new Dictionary<string, object>
						{
							{ "gname", g.name }, { "glv", g.level }, { "avglv", levels.Count == 0 ? 0 : (int)levels.Average() }, { "policybtl", g.policy[1] },
							{ "gmaster", new Dictionary<string, object> { { "mname", master.name }, { "mcard", new Dictionary<string, object> { { "uid", master.uid.ToString() }, { "mid", fav["mid"] }, { "attr", fav["attr"] }, { "awake_cnt", fav["awake"] } } } } },
						};
					}
					return true;
				case "freebattle/guild/member":
					res["status"] = g == null ? 1 : 0;
					res["member"] = g == null ? new object[0] : g.members.Where(uid => uid != a.uid).Select(GuildUser).Where(u => u != null).Select(u => (object)GuildMemberMap(a, u, g)).ToArray();
					return true;
				case "freebattle/guild/user":
					// Status 3: that player is not (or no longer) in the guild.
					res["status"] = member ? 0 : 3;
					if (!member) return true;
					res["my_user_info"] = FreeUser(a);
					res["vs_user_info"] = FreeUser(user);
					res["vs_party_list"] = FreeParties(user).ToArray();
					return true;
				case "freebattle/guild/battle":
					var mine = FreeParties(a).FirstOrDefault(p => p["pid"].ToString() == Str(req, "pid1"));
					var theirs = member ? FreeParties(user).FirstOrDefault(p => p["pid"].ToString() == Str(req, "pid2")) : null;
					res["status"] = mine == null || theirs == null ? 3 : 0;
					if (mine != null && theirs != null)
					{
						var duel = FreeDuel(mine, theirs);
						res["battle"] = duel;
						a.freeHistory.Add(new Dictionary<string, object> { { "no", a.freeHistory.Count + 1 }, { "uid", user.uid }, { "win", duel["result"] }, { "battle", duel }, { "rectime", Now() } });
					}
					return true;
				case "freebattle/battalion":
					res["navi_id"] = a.naviid;
					res["naviact"] = new object[0];
					res["voice"] = new Dictionary<string, object>();
					return true;
				case "freebattle/battalion/entry":
					Parties("party/battalion", a, req, res);
					res["lastusepgid"] = a.freeBattalionPgid;
					return true;
				case "freebattle/battalion/battle":
				{
					// The battalion's platoons, each against the same platoon of a rival (a guild member, else a colosseum-style
					// bot): one duel each; the battalion wins on a majority.
					a.freeBattalionPgid = Int(req, "pgid", 1);
					var rival = (g == null ? null : g.members.Where(x => x != a.uid).Select(GuildUser).FirstOrDefault(x => x != null)) ?? SeedRival();
					var mineBn = Platoons(a);
					var theirsBn = Platoons(rival);
					var list = new List<object>();
					int wins = 0;
					for (int i = 0; i < mineBn.Count && i < theirsBn.Count; i++)
					{
						var duel = FreeDuel(mineBn[i], theirsBn[i]);
						if ((int)duel["result"] == 1) wins++;
						duel["result_type"] = 1;
						var lead = FavCard(rival);
						duel["enemy_info"] = new Dictionary<string, object>
						{
							{ "uid", rival.uid.ToString() }, { "name", rival.name }, { "guild_name", GuildOf(rival)?.name ?? string.Empty }, { "rank", rival.level.ToString() },
							{ "bpt", theirsBn[i]["chars"] is object[] cs ? cs.Length * 100 : 0 }, { "title1", rival.title1 }, { "title2", rival.title2 }, { "friend", 0 },
							{ "leader", new Dictionary<string, object> { { "mid", lead["mid"] }, { "rare", lead["rare"] }, { "attr", lead["attr"] }, { "awake", lead["awake"] } } },
						};
						list.Add(duel);
					}
					bool won = wins * 2 > list.Count;
					res["battle_list"] = list.ToArray();
					res["result"] = new Dictionary<string, object> { { "win", won ? 1 : 0 }, { "result_type", 1 }, { "navi_id", a.naviid }, { "detail", string.Format("{0}/{1}", wins, list.Count) } };
					res["naviact"] = new object[0];
					return true;
				}
				case "freebattle/choice/history":
					// The latest first, in the colosseum's history rows (left: the player, right: the opponent; rectime: minutes ago).
					res["history"] = Enumerable.Reverse(a.freeHistory).Select(h => (object)new Dictionary<string, object>
					{
						{ "no", h["no"] }, { "win", h["win"] }, { "pickup", 0 }, { "rate", 0 }, { "total_damage", 0 }, { "total_turn", 1 }, { "rectime", (Now() - (long)h["rectime"]) / 60 },
						{ "group_name", string.Empty }, { "left", ColSelf(a) }, { "right", ColSelf(GuildUser((long)h["uid"])) },
					}).ToArray();
					return true;
				case "freebattle/choice/history/replay":
					var rec = a.freeHistory.FirstOrDefault(h => h["no"].ToString() == Str(req, "no"));
					res["status"] = rec == null ? 1 : 0;
					if (rec != null) res["battle"] = rec["battle"];
					return true;
			}
			return false;
		}

		bool MultiAndFreeBattles(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			if (url == "freebattle" || url.StartsWith("freebattle/", StringComparison.Ordinal)) return FreeBattle(url, a, req, res);
			if (url != "multibattle" && !url.StartsWith("multibattle/", StringComparison.Ordinal)) return false;
			SeedRooms();
			MultiRoom room;
			multiRooms.TryGetValue(GLong(req, "roomid", a.mbRoom), out room);
			switch (url)
			{
				case "multibattle":
					res["rcode"] = 0;
					res["interval"] = 15;
					res["defaultname"] = a.name;
					res["isany"] = 1;
					res["tickets"] = new object[0];
					res["levelups"] = new object[0];
					res["areas"] = new Dictionary<string, object>
					{
						{ "normal", multiAreas.Select(x => (object)new Dictionary<string, object> { { "areaid", x.id }, { "remain", string.Empty },
							{ "levels", Enumerable.Range(1, x.levels).Select(l => (object)new Dictionary<string, object> { { "level", l }, { "recommend", 1000 * l }, { "ticketid", 0 }, { "ticket", 0 } }).ToArray() } }).ToArray() },
						{ "event", new object[0] },
					};
					return true;
				case "multibattle/room":
					int type = Int(req, "type", 2);
					res["rcode"] = 0;
					res["type"] = type;
					res["wait"] = 3;
					res["rooms"] = multiRooms.Values.Where(r => r.type == type && !r.members.Contains(a.uid)).Select(r => (object)new Dictionary<string, object>
					{
						{ "area", r.areaid }, { "level", r.level }, { "roomid", r.roomid }, { "name", r.name }, { "areaname", multiAreas.First(x => x.id == r.areaid).name },
						{ "num", r.members.Count }, { "maxnum", MultiRoomMax }, { "owner", GuildUser(r.owner)?.name ?? string.Empty },
						{ "favorite", MultiMember(a, GuildUser(r.owner), r)["favorite"] },
					}).ToArray();
					return true;
				case "multibattle/room/create":
					string name = (Str(req, "name") ?? string.Empty).Trim();
					int areaid = Int(req, "areaid", 0), level = Int(req, "level", 1);
					if (name.Length == 0 || name.Length > MultiRoomNameMax || FindNGWord(name) != null || !multiAreas.Any(x => x.id == areaid))
					{
						RoomAnswer(a, null, 100, "MULTI_BTL_CANT_CREATE", res);
						return true;
					}
					LeaveRoom(a);
					room = new MultiRoom { roomid = nextRoomId++, owner = a.uid, type = Int(req, "type", 1), areaid = areaid, level = level, name = name };
					room.members.Add(a.uid);
					multiRooms[room.roomid] = room;
					a.mbRoom = room.roomid;
					RoomAnswer(a, room, 0, null, res);
					return true;
				case "multibattle/room/entry":
					if (room == null) RoomAnswer(a, null, 1, "MULTI_BTL_NO_ROOM", res);
					else if (!room.members.Contains(a.uid) && room.members.Count >= MultiRoomMax) RoomAnswer(a, null, 2, "MULTI_BTL_ROOM_FULL", res);
					else
					{
						if (!room.members.Contains(a.uid))
						{
							LeaveRoom(a);
							room.members.Add(a.uid);
							a.mbRoom = room.roomid;
						}
						RoomAnswer(a, room, 0, null, res);
					}
					return true;
				case "multibattle/room/status":
				case "multibattle/ready":
				case "multibattle/party/change":
					if (room == null || !room.members.Contains(a.uid))
					{
						RoomAnswer(a, null, 1, "MULTI_BTL_NO_ROOM", res);
						return true;
					}
					if (url == "multibattle/ready") room.ready.Add(a.uid);
					if (url == "multibattle/party/change") a.mbParty = Int(req, "pid", a.mbParty);
					RoomAnswer(a, room, 0, null, res);
					return true;
				case "multibattle/matching":
				case "multibattle/order":
				case "multibattle/start":
				case "multibattle/result":
					// Only the room's owner matches, orders and starts it (rcode 100 otherwise).
					if (room == null || (url != "multibattle/result" && room.owner != a.uid) || (url != "multibattle/matching" && room.status == 0))
					{
						RoomAnswer(a, room, room == null ? 1 : 100, "MULTI_BTL_CANT_START", res);
						return true;
					}
					if (url == "multibattle/matching")
					{
						// One opponent per member, from the monsters, stronger with the room's level.
						var monsters = ((object[])master["monster"]).Cast<Dictionary<string, object>>().Select(x => Convert.ToInt64(x["id"])).ToList();
						room.npcs.Clear();
						for (int i = 0; i < room.members.Count; i++) room.npcs.Add(monsters[Math.Min(monsters.Count - 1, room.level - 1 + i) % monsters.Count]);
						room.status = 1;
						room.matchedAt = Now();
					}
					else if (url == "multibattle/order")
					{
						int before = Int(req, "before", 0) - 1, after = Int(req, "after", 0) - 1;
						if (before >= 0 && after >= 0 && before < room.members.Count && after < room.members.Count)
						{
							var m = room.members[before];
							room.members[before] = room.members[after];
							room.members[after] = m;
						}
					}
					else if (url == "multibattle/start") room.status = 2;
					else
					{
						if (!multiMet.ContainsKey(a.uid)) multiMet[a.uid] = new Dictionary<long, long>();
						foreach (var m in room.members.Where(m => m != a.uid)) multiMet[a.uid][m] = Now();
						res["rcode"] = 0;
						res["result"] = MultiResult(a, room);
						return true;
					}
					RoomAnswer(a, room, 0, null, res);
					return true;
				case "multibattle/skill":
				case "multibattle/skill/set":
				{
					// Every ability of the master, marked owned and set; setting one not owned (or none, msid 0) keeps none set.
					var all = ((object[])master["multiskill"]).Cast<Dictionary<string, object>>().Select(x => Convert.ToInt64(x["msid"])).ToList();
					if (a.mbSkills == null) a.mbSkills = all.Take(1).ToList();
					if (url == "multibattle/skill/set")
					{
						long msid = GLong(req, "msid");
						a.mbSkill = a.mbSkills.Contains(msid) ? msid : 0;
						res["msid"] = a.mbSkill;
						return true;
					}
					res["msnum"] = a.mbSkills.Count;
					res["msmax"] = all.Count;
					res["skills"] = all.Select(id => (object)new Dictionary<string, object> { { "msid", id }, { "isowned", a.mbSkills.Contains(id) ? 1 : 0 }, { "isset", id == a.mbSkill ? 1 : 0 } }).ToArray();
					return true;
				}
				case "multibattle/history":
				{
					// The players fought beside, the latest first, with the minutes since.
					Dictionary<long, long> met;
					multiMet.TryGetValue(a.uid, out met);
					res["users"] = (met ?? new Dictionary<long, long>()).OrderByDescending(m => m.Value).Select(m =>
					{
						var u = MultiMember(a, GuildUser(m.Key), new MultiRoom());
						u["lastplay"] = (Now() - m.Value) / 60;
						return (object)u;
					}).ToArray();
					return true;
				}
				case "multibattle/room/leave":
					LeaveRoom(a);
					res["rcode"] = 0;
					return true;
			}
			return false;
		}
	}
}
