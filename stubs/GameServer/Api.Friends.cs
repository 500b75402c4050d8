// Stand-in for the game server's friend, message, present, invitation and item-gift urls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		public readonly List<long> friends = new List<long>();
		/// <summary>Friend applications this account sent, waiting for the other's answer.</summary>
		public readonly List<long> applied = new List<long>();
		public long created = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), lastPlay = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		public readonly List<Dictionary<string, object>> presents = new List<Dictionary<string, object>>();
		public readonly List<Dictionary<string, object>> presentHistory = new List<Dictionary<string, object>>();
		public bool presentsGiven, friendAppsSeeded;
		/// <summary>Messages not yet read, by sender uid.</summary>
		public readonly Dictionary<long, int> unread = new Dictionary<long, int>();
	}

	public partial class Api
	{
		/// <summary>Personal chat logs by room key ("p:uidA-uidB"), filled by the chat room.</summary>
		readonly Dictionary<string, List<Dictionary<string, object>>> chatLogs = new Dictionary<string, List<Dictionary<string, object>>>();
		int nextPresentId = 1;
		public const int FriendApplyMax = 10;

		/// <summary>The chat room hands each message on here: kept in the room's log, unread for the other member.</summary>
		public void OnChatMessage(string room, Dictionary<string, string> msg)
		{
			if (room == null || !room.StartsWith("p:", StringComparison.Ordinal)) return;
			lock (gate)
			{
				List<Dictionary<string, object>> log;
				if (!chatLogs.TryGetValue(room, out log)) chatLogs[room] = log = new List<Dictionary<string, object>>();
				string text, stamp;
				msg.TryGetValue("text", out text);
				msg.TryGetValue("stamp", out stamp);
				long from = long.Parse(msg["uid"]);
				log.Add(new Dictionary<string, object> { { "uid", from }, { "msg", text ?? string.Empty }, { "date", msg["date"] }, { "stamp", stamp ?? "0" }, { "time", DateTimeOffset.UtcNow.ToUnixTimeSeconds() } });
				foreach (var id in room.Substring(2).Split('-'))
				{
					var to = ByUid(long.Parse(id));
					if (to == null || to.uid == from) continue;
					int n;
					to.unread.TryGetValue(from, out n);
					to.unread[from] = n + 1;
				}
			}
		}

		/// <summary>Friend applications waiting for this player's answer (My Page's badge).</summary>
		internal int FriendApprovalNum(Account a)
		{
			return accounts.Values.Count(x => x.applied.Contains(a.uid));
		}

		/// <summary>Personal messages not yet read (My Page's badge).</summary>
		internal int MessageUnreadNum(Account a)
		{
			return a.unread.Values.Sum();
		}

		static string RoomKey(long a, long b)
		{
			string x = a.ToString(), y = b.ToString();
			return "p:" + (string.CompareOrdinal(x, y) < 0 ? x + "-" + y : y + "-" + x);
		}

		Account ByUid(long uid)
		{
			return accounts.Values.FirstOrDefault(x => x.uid == uid);
		}

		long Long(Dictionary<string, object> d, string key)
		{
			long n;
			return long.TryParse(Str(d, key), out n) ? n : 0;
		}

		/// <summary>A user as the friend lists, message lists and gift lists read one: the player and its favourite character
		/// ("lastplay" in minutes since the last play, as the friend lists show it).</summary>
		static Dictionary<string, object> UserEntry(Account u, Account viewer)
		{
			var fav = u.chars.FirstOrDefault(c => c["cid"].ToString() == u.favcid) ?? u.chars.FirstOrDefault();
			bool friend = viewer.friends.Contains(u.uid);
			var d = new Dictionary<string, object>
			{
				{ "uid", u.uid }, { "name", u.name }, { "level", u.level }, { "rank", u.level }, { "title1", u.title1 }, { "title2", u.title2 },
				{ "lastplay", (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - u.lastPlay) / 60 }, { "created", u.created }, { "recorded", u.created }, { "friendtype", 1 }, { "callable", 0 },
				{ "isfriend", friend ? 1 : 0 }, { "relation", friend ? 2 : viewer.applied.Contains(u.uid) ? 1 : 0 },
			};
			if (fav != null)
			{
				foreach (var k in new[] { "cid", "mid", "rare", "attr", "awake" }) d[k] = fav[k];
			}
			return d;
		}

		void FriendCounts(Account a, Dictionary<string, object> res)
		{
			res["friendappnum"] = FriendApprovalNum(a);
			res["friendmax"] = a.friendLimit;
			res["maxplusneed"] = 1;
			res["maxplusnum"] = 5;
			res["ismax"] = a.friends.Count >= a.friendLimit ? 1 : 0;
		}

		object[] Users(IEnumerable<long> uids, Account viewer)
		{
			return uids.Select(ByUid).Where(u => u != null).Select(u => (object)UserEntry(u, viewer)).ToArray();
		}

		static string Time(long unix)
		{
			return DateTimeOffset.FromUnixTimeSeconds(unix).ToLocalTime().ToString("yyyy/MM/dd HH:mm");
		}

		/// <summary>A present in the box: the item and where it came from.</summary>
		Dictionary<string, object> Present(int category, long mid, int num, string name, string comment, int price)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			return new Dictionary<string, object>
			{
				{ "id", nextPresentId++ }, { "category", category }, { "type", 0 }, { "mid", mid }, { "num", num }, { "name", name },
				{ "comment", comment }, { "rarity", 1 }, { "open", 1 }, { "sndtime", Time(now) }, { "limtime", Time(now + 30 * 86400) },
				{ "disable", 0 }, { "price", price }, { "cid", string.Empty }, { "level", 1 },
			};
		}

		bool Friends(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			a.lastPlay = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			if (!a.friendAppsSeeded && url.StartsWith("friend", StringComparison.Ordinal))
			{
				// A new player's first friend screen: two of the server's own players have applied (one to approve, one to deny).
				a.friendAppsSeeded = true;
				SeedGuilds(a);
				foreach (var bot in accounts.Values.Where(x => x.acc.StartsWith("GUILDBOT", StringComparison.Ordinal) && x != a).Take(2)) bot.applied.Add(a.uid);
			}
			long target = Long(req, "friendid");
			Account other = target == 0 ? null : ByUid(target);
			switch (url)
			{
				case "friend":
					res["friends"] = Users(a.friends, a);
					FriendCounts(a, res);
					return true;
				case "friend/appreqlist":
					res["friendappreqs"] = Users(a.applied, a);
					FriendCounts(a, res);
					return true;
				case "friend/apprecvlist":
					res["friendapps"] = Users(accounts.Values.Where(x => x.applied.Contains(a.uid)).Select(x => x.uid).ToList(), a);
					FriendCounts(a, res);
					res["status"] = 0;
					return true;
				case "friend/search":
				{
					var ids = (req.TryGetValue("searchids", out var o) ? o as object[] : null) ?? new object[0];
					res["searchresults"] = Users(ids.Select(i => { long n; return long.TryParse(Convert.ToString(i), out n) ? n : 0; }).Where(n => n != a.uid), a);
					FriendCounts(a, res);
					return true;
				}
				case "friend/appreq":
					// 1: already friends or applied (or no such user), 2: own list full, 3: the other's list full.
					res["status"] = other == null || other == a || a.friends.Contains(target) || a.applied.Contains(target) ? 1
						: a.friends.Count >= a.friendLimit ? 2 : other.friends.Count >= other.friendLimit ? 3 : 0;
					if ((int)res["status"] == 0)
					{
						if (other.applied.Contains(a.uid)) MakeFriends(a, other);
						else a.applied.Add(target);
					}
					return true;
				case "friend/appok":
					res["status"] = other == null || !other.applied.Contains(a.uid) ? 1
						: a.friends.Count >= a.friendLimit ? 2 : other.friends.Count >= other.friendLimit ? 3 : 0;
					if ((int)res["status"] != 0) return true;
					MakeFriends(a, other);
					// The server's own players greet the friend who approved them with one message, unread until the room is read.
					if (other.acc.StartsWith("GUILDBOT", StringComparison.Ordinal))
						OnChatMessage(RoomKey(a.uid, other.uid), new Dictionary<string, string> { { "uid", other.uid.ToString() }, { "text", "Thanks for approving, " + a.name + "!" },
							{ "date", DateTime.Now.ToString("yyyy-M-d H:m:s", System.Globalization.CultureInfo.InvariantCulture) } });
					return true;
				case "friend/appng":
					res["status"] = other != null && other.applied.Remove(a.uid) ? 0 : 1;
					return true;
				case "friend/appreqremove":
					res["status"] = a.applied.Remove(target) ? 0 : 1;
					return true;
				case "friend/remove":
					res["status"] = a.friends.Remove(target) ? 0 : 1;
					if (other != null) other.friends.Remove(a.uid);
					return true;
				case "friend/callcomeback":
				{
					var u = ByUid(Long(req, "target"));
					res["result"] = u == null ? "No such user." : "Called " + u.name + " back.";
					return true;
				}
				case "invitation":
					res["url"] = "http://app.gameserver.example/game/invite?code=" + a.uid;
					res["text"] = "Invitation code: " + a.uid;
					res["format"] = "{0}";
					res["remain"] = 5;
					return true;
				case "message/list":
				{
					var partners = new List<Tuple<long, long>>();
					foreach (var kv in chatLogs)
					{
						var ids = kv.Key.Substring(2).Split('-').Select(long.Parse).ToArray();
						if (!ids.Contains(a.uid) || kv.Value.Count == 0) continue;
						partners.Add(Tuple.Create(ids.First(i => i != a.uid), Convert.ToInt64(kv.Value.Last()["time"])));
					}
					res["users"] = partners.OrderByDescending(p => p.Item2).Select(p => ByUid(p.Item1)).Where(u => u != null).Select(u =>
					{
						int n;
						a.unread.TryGetValue(u.uid, out n);
						return (object)new Dictionary<string, object> { { "num", n }, { "date", partners.First(p => p.Item1 == u.uid).Item2 }, { "cuser", UserEntry(u, a) } };
					}).ToArray();
					return true;
				}
				case "message/room":
				{
					var partner = ByUid(Long(req, "cuid"));
					List<Dictionary<string, object>> log = null;
					if (partner != null) chatLogs.TryGetValue(RoomKey(a.uid, partner.uid), out log);
					res["users"] = partner == null || partner == a ? new object[] { UserEntry(a, a) } : new object[] { UserEntry(a, a), UserEntry(partner, a) };
					res["messages"] = (log ?? new List<Dictionary<string, object>>()).Select(m => (object)new Dictionary<string, object> { { "uid", m["uid"] }, { "msg", m["msg"] }, { "date", m["date"] } }).ToArray();
					res["mystamps"] = ((object[])master["chatstamp"]).Select(s => ((Dictionary<string, object>)s)["mid"]).ToArray();
					res["atlases"] = new object[] { 1 };
					res["stampwait"] = 3;
					if (partner != null) a.unread.Remove(partner.uid);
					return true;
				}
				case "present":
				case "present/history":
					Presents(url, a, req, res);
					return true;
				case "present/packopen":
				{
					var p = a.presents.FirstOrDefault(x => Convert.ToInt32(x["id"]) == Int(req, "id", -1));
					if (p != null)
					{
						a.presents.Remove(p);
						a.presentHistory.Add(p);
						res["success"] = 1;
					}
					return true;
				}
				case "campaign/present":
					res["status"] = string.IsNullOrEmpty(Str(req, "code")) ? 1 : 0;
					return true;
				case "item/sendlist":
				{
					// The gift list reads "lastplay" as a time (unix seconds).
					var users = Users(a.friends, a);
					foreach (Dictionary<string, object> u in users) u["lastplay"] = ByUid(Convert.ToInt64(u["uid"])).lastPlay;
					res["send_users"] = users;
					return true;
				}
				case "item/sendexe":
				{
					var to = ByUid(Long(req, "send_uid"));
					long mid = Long(req, "mid");
					var item = ((object[])master["item"]).Cast<Dictionary<string, object>>().FirstOrDefault(r => Convert.ToInt64(r["id"]) == mid);
					int num = Int(req, "consume_num", 1), have = Items(a).TryGetValue(mid, out var h) ? h : 0;
					bool ok = to != null && to != a && item != null && num > 0 && have >= num;
					res["status"] = ok ? 0 : 1;
					if (ok) { Items(a)[mid] = have - num; to.presents.Add(Present(1, mid, num, item["name"].ToString(), "From " + a.name, 0)); }
					return true;
				}
			}
			return false;
		}

		/// <summary>The Standard Gacha's second single draw (table 11) brings a bonus of two chat stamps (called by the draw, Api.GachaAndShops.cs).</summary>
		void GachaBonus(Account a, int tid, Dictionary<string, object> param)
		{
			if (tid != 11 || a.gachaDraws[tid] != 2) return;
			param["addbonus"] = new Dictionary<string, object> { { "items", ((object[])master["chatstamp"]).Cast<Dictionary<string, object>>().Skip(1).Select(s =>
				(object)new Dictionary<string, object> { { "category", 8 }, { "mid", s["mid"] }, { "num", 1 }, { "name", s["name"] }, { "comment", "x1" } }).ToArray() } };
		}

		static void MakeFriends(Account a, Account b)
		{
			a.applied.Remove(b.uid);
			b.applied.Remove(a.uid);
			if (!a.friends.Contains(b.uid)) a.friends.Add(b.uid);
			if (!b.friends.Contains(a.uid)) b.friends.Add(a.uid);
		}

		/// <summary>
		/// The present box: "receive" (ids) takes those presents, rcvmode "1" takes all, rcvmode "100" sells the ids for
		/// their price in gran. Taken presents add their coin/gran and go to the history. Answers the box as it is then.
		/// </summary>
		void Presents(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			if (!a.presentsGiven)
			{
				// A new account's box: the welcome presents.
				a.presentsGiven = true;
				a.presents.Add(Present(4, 0, 50, "Coin", "Welcome", 0));
				a.presents.Add(Present(3, 0, 1000, "Gran", "Welcome", 0));
				var item = (Dictionary<string, object>)((object[])master["item"])[0];
				a.presents.Add(Present(1, Convert.ToInt64(item["id"]), 3, item["name"].ToString(), "Welcome", 100));
			}
			if (url == "present/history")
			{
				res["histories"] = a.presentHistory.Cast<object>().Reverse().ToArray();
				return;
			}
			string mode = Str(req, "rcvmode");
			var ids = req.TryGetValue("receive", out var o) && o is object[] arr ? arr.Select(Convert.ToInt32).ToList() : new List<int>();
			var chosen = mode == "1" ? a.presents.ToList() : a.presents.Where(p => ids.Contains(Convert.ToInt32(p["id"]))).ToList();
			foreach (var p in chosen)
			{
				a.presents.Remove(p);
				if (mode == "100")
				{
					a.gran += Convert.ToInt32(p["price"]);
					continue;
				}
				int num = Convert.ToInt32(p["num"]);
				switch (Convert.ToInt32(p["category"]))
				{
					case 3: a.gran += num; break;
					case 4: a.coin += num; break;
				}
				a.presentHistory.Add(p);
			}
			res["presents"] = a.presents.Cast<object>().ToArray();
			res["options"] = new Dictionary<string, object> { { "sellmax", 20 }, { "sellnavi", "Sell presents for gran" } };
			res["player"] = PlayerData(a);
		}
	}
}
