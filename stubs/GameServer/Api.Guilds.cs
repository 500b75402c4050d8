// Stand-in for the game server's guild urls: guilds made, searched, applied to, scouted, run by their master.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>The guild this player belongs to (0: none).</summary>
		public long gid;
		public readonly List<long> guildApplied = new List<long>();
		public readonly List<long> guildFavorites = new List<long>();
		/// <summary>Players this one bookmarked as guild candidates.</summary>
		public readonly List<long> guildBookmarks = new List<long>();
		public long guildGiftDay = -1, guildJoined;
		public bool guildScoutSeeded;
	}

	/// <summary>One guild: its name, policies, notice, master, sub masters, members, applicants and scouted players.</summary>
	public class GuildRoom
	{
		public long gid, master, created, msgTime;
		public string code, name, msg = string.Empty;
		public int level = 1, exp = 0;
		public int[] policy = new int[4];
		public readonly List<long> subs = new List<long>(), members = new List<long>(), applicants = new List<long>(), scouts = new List<long>();
		public readonly List<Dictionary<string, object>> chat = new List<Dictionary<string, object>>();
		/// <summary>How many of the chat's messages each member had when the member last read it ("g reset unread").</summary>
		public readonly Dictionary<long, int> read = new Dictionary<long, int>();
	}

	public partial class Api
	{
		public const int GuildMemberMax = 20, GuildSubMax = 2, GuildApplyMax = 3, GuildFavoriteMax = 5, GuildInviteMax = 10, GuildBookmarkMax = 10, GuildCreateCost = 300;
		readonly Dictionary<long, GuildRoom> guilds = new Dictionary<long, GuildRoom>();
		long nextGid = 1;
		static readonly HashSet<string> guildUrls = new HashSet<string> { "guild/chatlog", "guild/member", "guild/approval", "guild/invite", "guild/bookmark", "guild/delete", "guild/delegateauth", "guild/submaster",
			"guild/deletemember", "guild/modifyname", "guild/modifymsg", "guild/modifyinfo", "guild/receivegift", "guild/event", "guild/tournamenthistory", "guild/tournamentreward" };

		static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

		long GLong(Dictionary<string, object> d, string key, long fallback = 0)
		{
			long n;
			return long.TryParse(Str(d, key), out n) ? n : fallback;
		}

		Account GuildUser(long uid) { return accounts.Values.FirstOrDefault(x => x.uid == uid); }

		GuildRoom GuildOf(Account a) { GuildRoom g; return a != null && guilds.TryGetValue(a.gid, out g) ? g : null; }

		GuildRoom NewGuild(Account master, string name, int[] policy)
		{
			var g = new GuildRoom { gid = nextGid++, master = master.uid, name = name, created = Now(), msgTime = Now() };
			g.code = "G" + (100000 + g.gid);
			Array.Copy(policy, g.policy, 4);
			g.members.Add(master.uid);
			guilds[g.gid] = g;
			master.gid = g.gid;
			master.guildJoined = Now();
			master.guildApplied.Clear();
			return g;
		}

		/// <summary>Two guilds of other players, so that a new player has guilds to search, and one of them scouts the player;
		/// a third player is in no guild.</summary>
		void SeedGuilds(Account a)
		{
			if (guilds.Count == 0)
			{
				string[] names = { "Crimson", "Azure" };
				for (int i = 0; i < names.Length; i++)
				{
					var bot = new Account { uid = nextUid++, acc = "GUILDBOT" + (i + 1), name = names[i] + " Master", level = 10 + i };
					NewPlayer(bot);
					accounts[bot.acc] = bot;
					NewGuild(bot, names[i], new[] { 0, i, 0, i }).msg = "Welcome to " + names[i];
				}
				// And a player in no guild, for a master to find and scout.
				var free = new Account { uid = nextUid++, acc = "GUILDBOT3", name = "Kai", level = 5 };
				NewPlayer(free);
				accounts[free.acc] = free;
			}
			if (!a.guildScoutSeeded && a.gid == 0)
			{
				a.guildScoutSeeded = true;
				var g = guilds.Values.FirstOrDefault(x => GuildUser(x.master) != null && GuildUser(x.master).acc == "GUILDBOT2");
				if (g != null && !g.scouts.Contains(a.uid)) g.scouts.Add(a.uid);
			}
		}

		int Position(GuildRoom g, long uid) { return g.master == uid ? 1 : g.subs.Contains(uid) ? 2 : 0; }

		bool CanManage(Account a, GuildRoom g) { return g != null && Position(g, a.uid) != 0; }

		Dictionary<string, object> FavCard(Account u)
		{
			var c = u.chars.FirstOrDefault(x => x["cid"].ToString() == u.favcid) ?? u.chars.FirstOrDefault();
			if (c == null) return new Dictionary<string, object> { { "cid", "0" }, { "mid", 0 }, { "attr", 0 }, { "rare", 0 }, { "awake", 0 }, { "hp", 0 }, { "atk", 0 }, { "def", 0 }, { "spd", 0 } };
			return new Dictionary<string, object> { { "cid", c["cid"] }, { "mid", c["mid"] }, { "attr", c["attr"] }, { "rare", c["rare"] }, { "awake", c["awake"] }, { "hp", c["hp"] }, { "atk", c["offense"] }, { "def", c["defense"] }, { "spd", c["agility"] } };
		}

		Dictionary<string, object> GuildMemberMap(Account me, Account u, GuildRoom g)
		{
			return new Dictionary<string, object>
			{
				{ "uid", u.uid.ToString() }, { "name", u.name }, { "level", u.level }, { "title1", u.title1 }, { "title2", u.title2 },
				{ "mstatus", 0 }, { "position", g == null ? 0 : Position(g, u.uid) }, { "gran", 0 }, { "bpt", 0 }, { "friend", 0 },
				{ "bookmark", me.guildBookmarks.Contains(u.uid) ? 1 : 0 }, { "joindt", u.guildJoined }, { "lastlogin", Now() },
				{ "callable", 0 }, { "favcard", FavCard(u) },
			};
		}

		Dictionary<string, object> GuildInfo(Account a, GuildRoom g)
		{
			var master = GuildUser(g.master);
			var fav = FavCard(master);
			var members = g.members.Select(GuildUser).Where(u => u != null).ToList();
			return new Dictionary<string, object>
			{
				{ "gid", g.gid.ToString() }, { "gcode", g.code }, { "glv", g.level }, { "exp", g.exp }, { "nextlv", 100 * g.level }, { "gname", g.name },
				{ "created", g.created }, { "policyprm", g.policy[0] }, { "policybtl", g.policy[1] }, { "policytens", g.policy[2] }, { "policychat", g.policy[3] },
				{ "membermax", GuildMemberMax }, { "apply_cnt", g.applicants.Count }, { "msg", g.msg }, { "msgtime", g.msgTime }, { "chat_cnt", g.chat.Count - g.read.GetValueOrDefault(a.uid) },
				{ "gmaster", new Dictionary<string, object> { { "mname", master.name }, { "mid", fav["mid"] }, { "uid", master.uid.ToString() } } },
				{ "favcard", members.Select(u => (object)GuildMemberMap(a, u, g)).ToArray() },
				{ "member", members.Select(u => (object)GuildMemberMap(a, u, g)).ToArray() },
				{ "bonusstatus", a.guildGiftDay == Now() / 86400 ? 2 : 1 },
				{ "position", Position(g, a.uid) },
				{ "battle_info", new Dictionary<string, object> { { "win_cnt", 0 }, { "lose_cnt", 0 }, { "winstreak", 0 }, { "winstreakmax", 0 } } },
				{ "leaved", new object[0] },
			};
		}

		Dictionary<string, object> SearchMap(Account a, GuildRoom g)
		{
			var master = GuildUser(g.master);
			var fav = FavCard(master);
			var members = g.members.Select(GuildUser).Where(u => u != null).ToList();
			return new Dictionary<string, object>
			{
				{ "gid", g.gid }, { "gname", g.name }, { "glv", g.level }, { "app_flg", a.guildApplied.Contains(g.gid) ? 1 : 0 }, { "fav_flg", a.guildFavorites.Contains(g.gid) ? 1 : 0 },
				{ "gmaster", new Dictionary<string, object> { { "mname", master.name }, { "mcard", new Dictionary<string, object> { { "mid", fav["mid"] }, { "attr", fav["attr"] }, { "rare", fav["rare"] }, { "awake_cnt", fav["awake"] } } } } },
				{ "avglv", members.Count == 0 ? 0 : (int)members.Average(u => u.level) }, { "member_cnt", members.Count }, { "member_max", GuildMemberMax },
				{ "policyprm", g.policy[0] }, { "policybtl", g.policy[1] }, { "policytens", g.policy[2] }, { "policychat", g.policy[3] },
			};
		}

		/// <summary>The guild button of OWNER's profile seen by VIEWER (home/profile's guildinfo "ctrl"): 2 approve an applicant,
		/// 4 cancel a scout, 3 drop a member (a sub master only by the master), 1 invite a player in no guild; 0 none.
		/// Only a master or a sub master of a guild gets one.</summary>
		public int GuildProfileCtrl(Account viewer, Account owner)
		{
			var g = GuildOf(viewer);
			if (owner == viewer || !CanManage(viewer, g)) return 0;
			if (g.applicants.Contains(owner.uid)) return 2;
			if (g.scouts.Contains(owner.uid)) return 4;
			if (owner.gid == g.gid) return owner.uid == g.master || (g.subs.Contains(owner.uid) && g.master != viewer.uid) ? 0 : 3;
			return owner.gid == 0 ? 1 : 0;
		}

		/// <summary>The answer of a url opened from guild entry when the player is in a guild after all: status 1 and the guild.</summary>
		bool Joined(Account a, Dictionary<string, object> res)
		{
			var g = GuildOf(a);
			res["status"] = g == null ? 0 : 1;
			if (g == null) return false;
			res["gid"] = g.gid;
			res["gname"] = g.name;
			return true;
		}

		void Join(Account u, GuildRoom g)
		{
			foreach (var other in guilds.Values)
			{
				other.applicants.Remove(u.uid);
				other.scouts.Remove(u.uid);
			}
			u.guildApplied.Clear();
			g.members.Add(u.uid);
			u.gid = g.gid;
			u.guildJoined = Now();
		}

		void Leave(Account u, GuildRoom g)
		{
			g.members.Remove(u.uid);
			g.subs.Remove(u.uid);
			u.gid = 0;
		}

		/// <summary>Kept in the guild's log by the chat room (room "g:GID"), for guild/chatlog.</summary>
		public void OnGuildChat(string room, Dictionary<string, string> msg)
		{
			long gid;
			if (room == null || !room.StartsWith("g:", StringComparison.Ordinal) || !long.TryParse(room.Substring(2), out gid)) return;
			lock (gate)
			{
				GuildRoom g;
				if (!guilds.TryGetValue(gid, out g)) return;
				string text, date, uid;
				msg.TryGetValue("text", out text);
				msg.TryGetValue("date", out date);
				msg.TryGetValue("uid", out uid);
				g.chat.Add(new Dictionary<string, object> { { "uid", long.Parse(uid ?? "0") }, { "msg", text ?? string.Empty }, { "date", date ?? string.Empty } });
			}
		}

		/// <summary>The member uid has read the guild's chat (room "g:GID") up to its last message.</summary>
		public void OnGuildChatRead(string room, string uid)
		{
			long gid, u;
			if (room == null || !room.StartsWith("g:", StringComparison.Ordinal) || !long.TryParse(room.Substring(2), out gid) || !long.TryParse(uid, out u)) return;
			lock (gate)
			{
				GuildRoom g;
				if (guilds.TryGetValue(gid, out g)) g.read[u] = g.chat.Count;
			}
		}

		bool Guilds(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			if (url != "guild" && !url.StartsWith("guild/", StringComparison.Ordinal)) return false;
			SeedGuilds(a);
			var g = GuildOf(a);
			int ctrl = Int(req, "ctrl_flg", 1);
			long uid = GLong(req, "uid");
			var user = GuildUser(uid);
			switch (url)
			{
				case "guild":
					if (g != null)
					{
						res["status"] = 1;
						res["guildinfo"] = GuildInfo(a, g);
						res["event"] = 1;
						return true;
					}
					res["status"] = 0;
					res["navi_id"] = a.naviid;
					res["naviact"] = new object[] { new Dictionary<string, object> { { "voice", a.naviid + "_710" }, { "anims", new object[] { "001" } } } };
					res["scout_cnt"] = guilds.Values.Count(x => x.scouts.Contains(a.uid));
					return true;
				case "guild/search":
				{
					if (Joined(a, res)) return true;
					int fav = Int(req, "fav_flg", 0);
					string code = Str(req, "gcode");
					IEnumerable<GuildRoom> list = guilds.Values;
					if (fav == 1) list = list.Where(x => a.guildFavorites.Contains(x.gid));
					else if (fav == 2) list = list.Where(x => x.scouts.Contains(a.uid));
					else if (!string.IsNullOrEmpty(code)) list = list.Where(x => x.code == code);
					else if (req.ContainsKey("policyparam"))
					{
						var p = new[] { Int(req, "policyparam", 0), Int(req, "policybtl", 0), Int(req, "policytens", 0), Int(req, "policychat", 0) };
						list = list.Where(x => x.policy.SequenceEqual(p));
					}
					res["guild_list"] = list.Select(x => (object)SearchMap(a, x)).ToArray();
					return true;
				}
				case "guild/create":
				{
					if (Joined(a, res)) return true;
					string name = (Str(req, "name") ?? string.Empty).Trim();
					if (name.Length == 0 || FindNGWord(name) != null) res["insstatus"] = 1;
					else if (a.gran < GuildCreateCost) res["insstatus"] = 2;
					else if (guilds.Values.Any(x => x.name == name)) res["insstatus"] = 3;
					else
					{
						a.gran -= GuildCreateCost;
						NewGuild(a, name, new[] { Int(req, "policyparam", 0), Int(req, "policybtl", 0), Int(req, "policytens", 0), Int(req, "policychat", 0) });
						res["insstatus"] = 0;
					}
					return true;
				}
				case "guild/favorite":
				{
					if (Joined(a, res)) return true;
					long gid = GLong(req, "gid");
					if (!guilds.ContainsKey(gid)) res["favstatus"] = 1;
					else if (ctrl == 0) { a.guildFavorites.Remove(gid); res["favstatus"] = 0; }
					else if (a.guildFavorites.Contains(gid)) res["favstatus"] = 3;
					else if (a.guildFavorites.Count >= GuildFavoriteMax) res["favstatus"] = 4;
					else { a.guildFavorites.Add(gid); res["favstatus"] = 0; }
					return true;
				}
				case "guild/apply":
				{
					if (Joined(a, res)) return true;
					GuildRoom target;
					if (!guilds.TryGetValue(GLong(req, "gid"), out target)) res["applystatus"] = 1;
					else if (ctrl == 0) { a.guildApplied.Remove(target.gid); target.applicants.Remove(a.uid); res["applystatus"] = 0; }
					else if (a.guildApplied.Contains(target.gid)) res["applystatus"] = 3;
					else if (a.guildApplied.Count >= GuildApplyMax) res["applystatus"] = 4;
					else if (target.members.Count >= GuildMemberMax) res["applystatus"] = 5;
					else if (target.scouts.Contains(a.uid)) res["applystatus"] = 6;
					else { a.guildApplied.Add(target.gid); target.applicants.Add(a.uid); res["applystatus"] = 0; }
					return true;
				}
				case "guild/approvaluser":
				{
					if (Joined(a, res)) return true;
					GuildRoom target;
					if (!guilds.TryGetValue(GLong(req, "gid"), out target)) res["applystatus"] = 3;
					else if (!target.scouts.Contains(a.uid)) res["applystatus"] = 1;
					else if (ctrl == 0) { target.scouts.Remove(a.uid); res["applystatus"] = 0; }
					else if (target.members.Count >= GuildMemberMax) res["applystatus"] = 2;
					else { Join(a, target); res["applystatus"] = 0; }
					return true;
				}
			}
			if (!guildUrls.Contains(url)) return false;
			// The urls below are the guild's own: status 1 when the player is in no guild any more.
			res["status"] = g == null ? 1 : 0;
			if (g == null) return true;
			switch (url)
			{
				case "guild/chatlog":
					res["messages"] = g.chat.Cast<object>().ToArray();
					return true;
				case "guild/member":
				{
					int type = Int(req, "type", 0);
					IEnumerable<Account> list;
					if (type == 2) list = g.applicants.Select(GuildUser);
					else if (type == 4)
					{
						int min = Int(req, "lvmin", 0), max = Int(req, "lvmax", 0);
						list = accounts.Values.Where(u => u.gid == 0 && u.uid != a.uid && (max == 0 || (u.level >= min && u.level <= max)));
					}
					else if (type == 5) list = a.guildBookmarks.Select(GuildUser).Where(u => u != null && u.gid == 0);
					else list = g.members.Select(GuildUser);
					res["member"] = list.Where(u => u != null).Select(u => (object)GuildMemberMap(a, u, type == 0 ? g : GuildOf(u))).ToArray();
					return true;
				}
				case "guild/approval":
					if (!CanManage(a, g)) res["appstatus"] = 1;
					else if (user == null) res["appstatus"] = 6;
					else if (!g.applicants.Contains(uid)) res["appstatus"] = 2;
					else if (user.gid == g.gid) { g.applicants.Remove(uid); res["appstatus"] = 3; }
					else if (user.gid != 0) { g.applicants.Remove(uid); res["appstatus"] = 4; }
					else if (ctrl == 0) { g.applicants.Remove(uid); user.guildApplied.Remove(g.gid); res["appstatus"] = 0; }
					else if (g.members.Count >= GuildMemberMax) res["appstatus"] = 5;
					else { Join(user, g); res["appstatus"] = 0; }
					return true;
				case "guild/invite":
					if (!CanManage(a, g)) res["invstatus"] = 1;
					else if (user == null) res["invstatus"] = 8;
					else if (ctrl == 0) { g.scouts.Remove(uid); res["invstatus"] = 0; }
					else if (g.scouts.Contains(uid)) res["invstatus"] = 2;
					else if (g.applicants.Contains(uid)) res["invstatus"] = 3;
					else if (user.gid == g.gid) res["invstatus"] = 4;
					else if (user.gid != 0) res["invstatus"] = 5;
					else if (g.members.Count >= GuildMemberMax) res["invstatus"] = 6;
					else if (g.scouts.Count >= GuildInviteMax) res["invstatus"] = 7;
					else { g.scouts.Add(uid); res["invstatus"] = 0; }
					return true;
				case "guild/bookmark":
					if (!CanManage(a, g)) res["favstatus"] = 1;
					else if (user == null) res["favstatus"] = 6;
					else if (ctrl == 0) { a.guildBookmarks.Remove(uid); res["favstatus"] = 0; }
					else if (user.gid == g.gid) res["favstatus"] = 2;
					else if (user.gid != 0) res["favstatus"] = 3;
					else if (a.guildBookmarks.Contains(uid)) res["favstatus"] = 4;
					else if (a.guildBookmarks.Count >= GuildBookmarkMax) res["favstatus"] = 5;
					else { a.guildBookmarks.Add(uid); res["favstatus"] = 0; }
					return true;
				case "guild/delete":
					if (g.master != a.uid) res["delstatus"] = 1;
					else if (g.members.Count > 1) res["delstatus"] = 2;
					else
					{
						Leave(a, g);
						guilds.Remove(g.gid);
						res["delstatus"] = 0;
					}
					return true;
				case "guild/delegateauth":
					if (g.master != a.uid) res["permstatus"] = 1;
					else if (user == null || !g.members.Contains(uid) || uid == a.uid) res["permstatus"] = 2;
					else
					{
						g.subs.Remove(uid);
						g.master = uid;
						res["permstatus"] = 0;
					}
					return true;
				case "guild/submaster":
					if (g.master != a.uid) res["permstatus"] = 1;
					else if (user == null || !g.members.Contains(uid)) res["permstatus"] = 6;
					else if (uid == g.master) res["permstatus"] = 3;
					else if (ctrl == 0)
					{
						res["permstatus"] = g.subs.Remove(uid) ? 0 : 5;
					}
					else if (g.subs.Contains(uid)) res["permstatus"] = 4;
					else if (g.subs.Count >= GuildSubMax) res["permstatus"] = 2;
					else { g.subs.Add(uid); res["permstatus"] = 0; }
					return true;
				case "guild/deletemember":
					// uid 0: the player leaves; otherwise the master or a sub master drops that member.
					if (uid == 0 || uid == a.uid)
					{
						if (g.master == a.uid) res["permstatus"] = 3;
						else { Leave(a, g); res["permstatus"] = 0; }
					}
					else if (!CanManage(a, g) || uid == g.master || (g.subs.Contains(uid) && g.master != a.uid)) res["permstatus"] = 1;
					else if (user == null || !g.members.Contains(uid)) res["permstatus"] = 2;
					else { Leave(user, g); res["permstatus"] = 0; }
					return true;
				case "guild/modifyname":
				{
					string name = (Str(req, "name") ?? string.Empty).Trim();
					if (g.master != a.uid) res["permstatus"] = 1;
					else if (guilds.Values.Any(x => x != g && x.name == name)) res["permstatus"] = 2;
					else if (name.Length == 0 || FindNGWord(name) != null) res["permstatus"] = 3;
					else { g.name = name; res["permstatus"] = 0; }
					res["gname"] = g.name;
					return true;
				}
				case "guild/modifymsg":
				{
					string msg = Str(req, "msg") ?? string.Empty;
					if (!CanManage(a, g)) res["permstatus"] = 1;
					else if (FindNGWord(msg) != null) res["permstatus"] = 2;
					else { g.msg = msg; g.msgTime = Now(); res["permstatus"] = 0; }
					res["msg"] = g.msg;
					res["updated"] = g.msgTime;
					return true;
				}
				case "guild/modifyinfo":
					if (!CanManage(a, g)) res["permstatus"] = 1;
					else
					{
						g.policy = new[] { Int(req, "policyparam", g.policy[0]), Int(req, "policybtl", g.policy[1]), Int(req, "policytens", g.policy[2]), Int(req, "policychat", g.policy[3]) };
						res["permstatus"] = 0;
					}
					res["policyprm"] = g.policy[0];
					res["policybtl"] = g.policy[1];
					res["policytens"] = g.policy[2];
					res["policychat"] = g.policy[3];
					return true;
				case "guild/receivegift":
				{
					// The daily gift: 100 gran, once a day (recvstatus 0 on the first take, 1 after).
					var gift = new Dictionary<string, object> { { "category", 3 }, { "type", 0 }, { "mid", 0 }, { "num", 100 }, { "name", "Gran" } };
					long day = Now() / 86400;
					if (a.guildGiftDay != day)
					{
						a.guildGiftDay = day;
						a.gran += 100;
						res["recvstatus"] = 0;
					}
					else res["recvstatus"] = 1;
					res["bonus"] = gift;
					res["bonus_list"] = new object[] { gift };
					return true;
				}
				case "guild/event":
					res["events"] = new object[] { new Dictionary<string, object> { { "evid", 1 }, { "imgurl", string.Empty }, { "imgtapurl", string.Empty }, { "evact", 0 }, { "rankact", 0 }, { "subids", new object[0] } } };
					res["mission"] = 1;
					return true;
				case "guild/tournamenthistory":
					res["bonus_list"] = new object[0];
					return true;
				case "guild/tournamentreward":
					res["messages"] = string.Empty;
					return true;
			}
			return false;
		}
	}
}
