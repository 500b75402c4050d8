// Stand-in for the game's server API (app.gameserver.example/game/<url>): MsgPack maps in, MsgPack maps out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using MessagePack;
using MessagePack.Resolvers;

namespace GameServer
{
	/// <summary>One player's account, kept in memory for the server's life.</summary>
	public partial class Account
	{
		public string acc, password, token, uuid, hoid, hopass, session;
		public long uid;
		public string name = string.Empty;
		public int tutorial = 1;
		public int coin = 100, gran = 1000, qpt = 20, qptmax = 20, level = 1, naviid = 1001, title1 = 1, title2 = 0;
		public long exp = 0, expmax = 100;
		public string bgm;
		public readonly List<int> firstGuides = new List<int>();
		public readonly List<Dictionary<string, object>> chars = new List<Dictionary<string, object>>();
		public readonly List<Dictionary<string, object>> parties = new List<Dictionary<string, object>>();
		public string favcid;
	}

	/// <summary>
	/// Answers each url with the keys its client callback reads. Every answer carries "header": {"status": N}
	/// (0 ok, 2 session unknown, 5 auth failed). Urls are matched without the trailing slash.
	/// </summary>
	public partial class Api
	{
		readonly object gate = new object();
		readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
		readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
		readonly Random random = new Random();
		long nextUid = 100001;

		/// <summary>Each request seen: url and its decoded param (for tests and the console log).</summary>
		public readonly List<KeyValuePair<string, Dictionary<string, object>>> requests = new List<KeyValuePair<string, Dictionary<string, object>>>();
		/// <summary>Urls answered with only the header, as nothing here serves them yet.</summary>
		public readonly List<string> unserved = new List<string>();
		public bool verbose;
		/// <summary>The tutorial phase a new account starts in (1: the opening story; 0: done, as for a returning player).</summary>
		public int newAccountTutorial = 1;

		public static readonly Dictionary<string, object> master = LoadMaster();

		public byte[] Handle(string url, string session, byte[] body)
		{
			Dictionary<string, object> req;
			try
			{
				req = body.Length == 0 ? new Dictionary<string, object>() : (Norm(MessagePackSerializer.Deserialize<object>(body)) as Dictionary<string, object>) ?? new Dictionary<string, object>();
			}
			catch (Exception)
			{
				req = new Dictionary<string, object>();
			}
			Dictionary<string, object> res;
			lock (gate)
			{
				requests.Add(new KeyValuePair<string, Dictionary<string, object>>(url, req));
				res = Answer(url.Trim('/'), session, req);
			}
			if (verbose) Console.WriteLine("api {0} -> status {1}", url, ((Dictionary<string, object>)res["header"])["status"]);
			return MessagePackSerializer.Serialize<object>(res, ContractlessStandardResolver.Options);
		}

		Dictionary<string, object> Answer(string url, string session, Dictionary<string, object> req)
		{
			var res = new Dictionary<string, object>();
			int status = 0;
			Account a = null;
			if (session != null) sessions.TryGetValue(session, out a);
			switch (url)
			{
				case "auth/lang":
					res["error"] = 0;
					break;
				case "auth/version":
					res["status"] = 0;
					break;
				case "auth/create_user":
					a = new Account { uid = nextUid++, uuid = Str(req, "uuid"), tutorial = newAccountTutorial };
					a.acc = "A" + a.uid;
					a.password = Hex(16);
					accounts[a.acc] = a;
					NewPlayer(a);
					res["acc"] = a.acc;
					res["password"] = a.password;
					break;
				case "auth/change_user":
					a = accounts.Values.FirstOrDefault(x => x.hoid != null && x.hoid == Str(req, "hoid") && x.hopass == Str(req, "hopass"));
					res["status"] = a == null ? 1 : 0;
					if (a != null)
					{
						a.uuid = Str(req, "uuid");
						res["acc"] = a.acc;
						res["password"] = a.password;
					}
					break;
				case "auth/direct_auth":
					if (accounts.TryGetValue(Str(req, "acc") ?? string.Empty, out a) && a.password == Str(req, "password"))
					{
						a.token = Hex(16);
						res["acc"] = a.acc;
						res["token"] = a.token;
					}
					else status = 5;
					break;
				case "auth/login":
					if (accounts.TryGetValue(Str(req, "acc") ?? string.Empty, out a) && a.token != null && a.token == Str(req, "token"))
					{
						if (a.session != null) sessions.Remove(a.session);
						a.session = Hex(16);
						sessions[a.session] = a;
						res["gsessionid"] = a.session;
						res["name"] = a.name;
						res["tutorial"] = a.tutorial;
						res["review"] = 0;
						res["extcache"] = 0;
					}
					else status = 5;
					break;
				case "tutorial/util":
					if (debug) res["debug"] = 1;
					break;
				case "tutorial/toc":
				case "tutorial/report":
				case "tutorial/official":
					res["url"] = "http://app.gameserver.example/game/static/" + url.Replace('/', '_') + ".html";
					break;
				case "announce/url":
					WebPage(req, res);
					break;
				default:
					if (a == null)
					{
						// Everything else needs a logged-in session.
						status = 2;
						break;
					}
					QptRecover(a);
					if (!Player(url, a, req, res) && !Topics(url, a, req, res))
					{
						unserved.Add(url);
						Console.WriteLine("GameServer: not served yet: " + url);
					}
					break;
			}
			res["header"] = new Dictionary<string, object> { { "status", status } };
			Failure(url, res);
			return res;
		}

		/// <summary>
		/// The urls of the topic files (Api.News.cs, Api.Quests.cs, ...): each file's method asked in turn, in this order;
		/// false when none serves the url. The order counts: Friends notes the player's last play on every url that
		/// reaches it, and Debug takes the debug quest's quest/play/start before Quests.
		/// </summary>
		bool Topics(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			return GachaAndShops(url, a, req, res) || Friends(url, a, req, res) || Guilds(url, a, req, res)
				|| GuildBattles(url, a, req, res) || ColosseumAndRankings(url, a, req, res) || MultiAndFreeBattles(url, a, req, res)
				|| Tournaments(url, a, req, res) || EventsAndBonuses(url, a, req, res) || Debug(url, a, req, res)
				|| News(url, a, req, res) || Characters(url, a, req, res) || Parties(url, a, req, res) || Quests(url, a, req, res)
				|| RarityChangeAndAlchemy(url, a, req, res) || Composition(url, a, req, res);
		}

		/// <summary>The urls of a logged-in player. False when the url is not served.</summary>
		bool Player(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			switch (url)
			{
				case "master":
					foreach (var kv in master) res[kv.Key] = kv.Value;
					res["player"] = PlayerData(a);
					return true;
				case "user/status":
					res["player"] = PlayerData(a);
					return true;
				case "tutorial/phase":
					a.tutorial = Int(req, "tutorial", a.tutorial);
					res["tutorial"] = a.tutorial;
					return true;
				case "tutorial/done":
					a.tutorial = 0;
					res["tutorial"] = 0;
					return true;
				case "tutorial/firstguide/done":
					a.firstGuides.Add(Int(req, "fgid", 0));
					return true;
				case "tutorial/username":
					string name = (Str(req, "name") ?? string.Empty).Trim();
					if (name.Length == 0 || FindNGWord(name) != null)
					{
						res["status"] = "ng";
					}
					else
					{
						a.name = name;
						res["status"] = "ok";
					}
					res["name"] = a.name;
					return true;
				case "home":
					a.bgm = Str(req, "bgm");
					HomeBonus(a, res);
					Home(a, res);
					return true;
				case "home/handover":
					if (a.hoid == null)
					{
						a.hoid = a.uid.ToString();
						a.hopass = Hex(4);
					}
					res["hoid"] = a.hoid;
					res["pass"] = a.hopass;
					return true;
				case "home/contact/read":
				case "invitation/access":
					return true;
			}
			return false;
		}

		void NewPlayer(Account a)
		{
			int n = 1;
			foreach (long mid in new long[] { 1001, 1002, 1003 })
			{
				var m = Record("character", "id", mid);
				a.chars.Add(new Dictionary<string, object>
				{
					{ "id", n }, { "cid", n.ToString() }, { "mid", mid }, { "rare", m["rare"] }, { "attr", m["attr"] },
					{ "level", 1 }, { "maxlevel", m["mlv"] }, { "levelmax", m["mlv"] }, { "hp", m["hp"] }, { "offense", m["atk"] },
					{ "defense", m["def"] }, { "agility", m["agi"] }, { "awake", 0 }, { "skslot", 1 }, { "created", n },
					{ "skills", new object[] { m["sk1"] } }, { "pskills", Abilities(m) },
				});
				n++;
			}
			a.favcid = "1";
			a.parties.Add(new Dictionary<string, object> { { "pid", 1 }, { "name", "Party 1" }, { "main", 1 }, { "defense", 1 } });
			a.parties.Add(new Dictionary<string, object> { { "pid", 2 }, { "name", "Party 2" }, { "main", 0 }, { "defense", 0 } });
		}

		void Home(Account a, Dictionary<string, object> res)
		{
			var parties = new List<object>();
			foreach (var p in a.parties)
			{
				var party = new Dictionary<string, object>(p);
				bool first = Convert.ToInt32(p["pid"]) == 1;
				var chars = new List<object>();
				int pos = 1, bpt = 0;
				foreach (var c in a.chars)
				{
					if (!first) break;
					var slot = new Dictionary<string, object>(c) { { "pos", pos++ }, { "party", p["pid"] } };
					bpt += Convert.ToInt32(c["hp"]) / 10 + Convert.ToInt32(c["offense"]) + Convert.ToInt32(c["defense"]) + Convert.ToInt32(c["agility"]);
					chars.Add(slot);
				}
				party["chars"] = chars.ToArray();
				party["bpt"] = bpt;
				parties.Add(party);
			}
			res["parties"] = parties.ToArray();
			var fav = a.chars.FirstOrDefault(c => c["cid"].ToString() == a.favcid);
			if (fav != null)
			{
				res["favchar"] = new Dictionary<string, object> { { "cid", fav["cid"] }, { "mid", fav["mid"] }, { "rare", fav["rare"] }, { "attr", fav["attr"] }, { "awake", fav["awake"] } };
			}
			res["friend_approval_num"] = FriendApprovalNum(a);
			res["message_unread_num"] = MessageUnreadNum(a);
			res["needwins"] = 0;
			res["lockstatus"] = 0;
			res["guildname"] = GuildOf(a)?.name ?? string.Empty;
			res["unreadcnt"] = 0;
			res["announce_cnt"] = Unread(a, 0) + Unread(a, 1) + Unread(a, 2);
			res["miko_present_cnt"] = 0;
			res["qpt_rec_sec"] = QptRecSec;
			if (debug) res["debug"] = 1;
			res["player"] = PlayerData(a);
		}

		static Dictionary<string, object> PlayerData(Account a)
		{
			return new Dictionary<string, object>
			{
				{ "uid", a.uid.ToString() }, { "name", a.name }, { "level", a.level }, { "exp", a.exp }, { "expmax", a.expmax },
				{ "coin", a.coin }, { "gran", a.gran }, { "qpt", a.qpt }, { "qptmax", a.qptmax }, { "rectime", QptRecTime(a) },
				{ "title1", a.title1 }, { "title2", a.title2 }, { "naviid", a.naviid }, { "tutorial", a.tutorial },
			};
		}

		/// <summary>The NG word (master "ngword") the text holds, or null.</summary>
		public static string FindNGWord(string text)
		{
			foreach (Dictionary<string, object> w in (object[])master["ngword"])
			{
				string word = w["ngword"].ToString();
				if (text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0) return word;
			}
			return null;
		}

		static Dictionary<string, object> Record(string table, string key, long id)
		{
			return ((object[])master[table]).Cast<Dictionary<string, object>>().First(r => Convert.ToInt64(r[key]) == id);
		}

		string Hex(int bytes)
		{
			var b = new byte[bytes];
			random.NextBytes(b);
			return Convert.ToHexString(b).ToLowerInvariant();
		}

		static string Str(Dictionary<string, object> d, string key)
		{
			object v;
			return d.TryGetValue(key, out v) && v != null ? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) : null;
		}

		static int Int(Dictionary<string, object> d, string key, int fallback)
		{
			int n;
			return int.TryParse(Str(d, key), out n) ? n : fallback;
		}

		/// <summary>Decoded MsgPack (maps of object keys, small integer types) to string-keyed maps, int/long and object[].</summary>
		static object Norm(object o)
		{
			switch (o)
			{
				case IDictionary<object, object> m:
					return m.ToDictionary(kv => Convert.ToString(kv.Key), kv => Norm(kv.Value));
				case object[] arr:
					return arr.Select(Norm).ToArray();
				case byte or sbyte or short or ushort or int or uint or long:
					long l = Convert.ToInt64(o);
					return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
			}
			return o;
		}

		static Dictionary<string, object> LoadMaster()
		{
			using (Stream s = typeof(Api).Assembly.GetManifestResourceStream("master.json"))
			using (JsonDocument doc = JsonDocument.Parse(s))
			{
				return (Dictionary<string, object>)FromJson(doc.RootElement);
			}
		}

		static object FromJson(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					return e.EnumerateObject().ToDictionary(p => p.Name, p => FromJson(p.Value));
				case JsonValueKind.Array:
					return e.EnumerateArray().Select(FromJson).ToArray();
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					int i;
					long l;
					if (e.TryGetInt32(out i)) return i;
					if (e.TryGetInt64(out l)) return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
			}
			return null;
		}
	}
}
