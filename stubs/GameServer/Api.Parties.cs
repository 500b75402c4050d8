// Stand-in for the game server's party urls: party/*, tutorial/party/*, shop/expand/*; the helpers offered for a quest.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Members (cids, "0" for an empty slot) and accessories (eids) of each party, by pid; party slots bought.</summary>
		public Dictionary<int, string[]> partyCids, partyEids;
		public List<Dictionary<string, object>> bnParties;
		public int cardLimit = 100, accsLimit = 100, bookLimit = 100, friendLimit = 30;
	}

	public partial class Api
	{
		const int ExpandPrice = 30, PartySlots = 5, PartyLimitMax = 10;

		bool Parties(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			switch (url)
			{
				case "party":
				case "party/top":
				case "party/load":
				case "tutorial/party":
					res["parties"] = a.parties.Select(p => (object)PartyRow(a, p)).ToArray();
					res["is_enable_expand_party"] = a.parties.Count < PartyLimitMax ? 1 : 0;
					return true;
				case "party/battalion":
					res["bnparties"] = new object[] { new Dictionary<string, object> { { "pgid", "1" }, { "name", "Battalion 1" }, { "main", 1 },
						{ "parties", BnParties(a).Select(p => (object)PartyRow(a, p, 1)).ToArray() } } };
					return true;
				case "party/cardlist":
				case "tutorial/party/cardlist":
					res["chars"] = a.chars.Select(c => (object)new Dictionary<string, object>(c) { { "flock", 0 }, { "disable", 0 }, { "awake_cnt", c["awake"] } }).ToArray();
					res["max"] = PartySlots;
					res["equipments"] = Equipments(a).Select(e => (object)new Dictionary<string, object>(e)).ToArray();
					res["maxequipments"] = PartySlots;
					return true;
				case "party/setup/all":
				case "tutorial/party/setup/all":
				{
					int pgid = Int(req, "pgid", 0);
					var p = FindParty(pgid > 0 ? BnParties(a) : a.parties, Int(req, "pid", 0));
					if (p == null) { res["message"] = "party not found"; return true; }
					int pid = pgid * 100 + Convert.ToInt32(p["pid"]);
					string[] cids = List(req, "cids"), eids = List(req, "eids");
					if (cids.Where(c => c != "0").Any(c => a.chars.All(x => x["cid"].ToString() != c)))
					{
						res["message"] = "unknown character";
						return true;
					}
					Members(a);
					a.partyCids[pid] = cids;
					a.partyEids[pid] = eids;
					res["party"] = PartyRow(a, p, pgid);
					return true;
				}
				case "party/setmain":
				case "party/setdefense":
				{
					string key = url.EndsWith("main") ? "main" : "defense";
					int pid = Int(req, "pid", 0);
					foreach (var p in a.parties) p[key] = Convert.ToInt32(p["pid"]) == pid ? 1 : 0;
					res["pid"] = pid;
					return true;
				}
				case "party/setname":
				{
					var p = FindParty(a.parties, Int(req, "pid", 0));
					string name = Str(req, "name") ?? string.Empty;
					bool ok = p != null && name.Trim().Length > 0 && FindNGWord(name) == null;
					if (ok) p["name"] = name;
					res["status"] = ok ? "ok" : "ng";
					return true;
				}
				case "shop/expand":
					ExpandLimits(a, res);
					return true;
				case "shop/expand/exec":
				{
					int target = Int(req, "target", 0);
					if (a.coin >= ExpandPrice && target >= 1 && target <= 5)
					{
						a.coin -= ExpandPrice;
						switch (target)
						{
							case 1: a.cardLimit += 10; break;
							case 2: a.accsLimit += 10; break;
							case 3: a.bookLimit += 10; break;
							case 4: a.friendLimit += 5; break;
							default:
								int pid = a.parties.Max(p => Convert.ToInt32(p["pid"])) + 1;
								a.parties.Add(new Dictionary<string, object> { { "pid", pid }, { "name", "Party " + pid }, { "main", 0 }, { "defense", 0 } });
								break;
						}
						res["success"] = 1;
					}
					ExpandLimits(a, res);
					res["player"] = PlayerData(a);
					return true;
				}
			}
			return false;
		}

		void ExpandLimits(Account a, Dictionary<string, object> res)
		{
			res["price"] = ExpandPrice;
			res["card_limit"] = a.cardLimit;
			res["accs_limit"] = a.accsLimit;
			res["book_limit"] = a.bookLimit;
			res["friend_limit"] = a.friendLimit;
			res["party_limit"] = a.parties.Count;
			foreach (string t in new[] { "card", "accs", "book", "friend" }) res["is_enable_expand_" + t] = 1;
			res["is_enable_expand_party"] = a.parties.Count < PartyLimitMax ? 1 : 0;
		}

		/// <summary>The helpers offered for a quest: the server's other players, friends first, each with its favourite card
		/// (a player "Ren" joins the server when there is no other).</summary>
		object[] Helpers(Account a)
		{
			if (accounts.Values.All(x => x == a))
			{
				var bot = new Account { uid = nextUid++, acc = "HELPERBOT", name = "Ren", level = 7 };
				NewPlayer(bot);
				accounts[bot.acc] = bot;
			}
			return accounts.Values.Where(x => x != a).OrderBy(x => a.friends.Contains(x.uid) ? 0 : 1).Take(3).Select(u =>
			{
				var card = new Dictionary<string, object>(u.chars.FirstOrDefault(c => c["cid"].ToString() == u.favcid) ?? u.chars[0]);
				card["atk"] = card["offense"]; card["def"] = card["defense"]; card["agi"] = card["agility"];
				return (object)new Dictionary<string, object> { { "uid", u.uid.ToString() }, { "name", u.name }, { "rank", u.level }, { "title1", u.title1 }, { "title2", u.title2 }, { "friend", a.friends.Contains(u.uid) ? 1 : 0 }, { "card", card } };
			}).ToArray();
		}

		static List<Dictionary<string, object>> BnParties(Account a)
		{
			return a.bnParties ?? (a.bnParties = Enumerable.Range(1, 3).Select(i => new Dictionary<string, object> { { "pid", i }, { "name", "Platoon " + i } }).ToList());
		}

		static Dictionary<string, object> FindParty(List<Dictionary<string, object>> parties, int pid)
		{
			return parties.FirstOrDefault(p => Convert.ToInt32(p["pid"]) == pid);
		}

		static string[] List(Dictionary<string, object> d, string key)
		{
			object v;
			return d.TryGetValue(key, out v) && v is object[] arr ? arr.Select(o => Convert.ToString(o)).ToArray() : new string[0];
		}

		/// <summary>Starts the member lists as My Page shows them: party 1 holds the first characters.</summary>
		static void Members(Account a)
		{
			if (a.partyCids != null) return;
			a.partyCids = new Dictionary<int, string[]>();
			a.partyEids = new Dictionary<int, string[]>();
			a.partyCids[1] = a.chars.Take(PartySlots).Select(c => c["cid"].ToString()).ToArray();
		}

		/// <summary>A party as PartyData.Party reads it: its slots with the member's card and accessory, and its power.</summary>
		Dictionary<string, object> PartyRow(Account a, Dictionary<string, object> p, int pgid = 0)
		{
			Members(a);
			int pid = pgid * 100 + Convert.ToInt32(p["pid"]);
			string[] cids, eids;
			a.partyCids.TryGetValue(pid, out cids);
			a.partyEids.TryGetValue(pid, out eids);
			var row = new Dictionary<string, object>(p);
			var chars = new List<object>();
			int bpt = 0;
			for (int i = 0; i < PartySlots; i++)
			{
				string cid = cids != null && i < cids.Length ? cids[i] : "0";
				string eid = eids != null && i < eids.Length ? eids[i] : "0";
				var c = a.chars.FirstOrDefault(x => x["cid"].ToString() == cid);
				var slot = c == null ? new Dictionary<string, object> { { "cid", "0" }, { "mid", 0 } } : new Dictionary<string, object>(c);
				slot["pos"] = i + 1;
				slot["party"] = p["pid"];
				var e = eid == "0" ? null : Equipments(a).FirstOrDefault(x => x["eid"].ToString() == eid);
				if (c != null && e != null)
				{
					slot["equip_id"] = e["mid"];
					slot["eid"] = eid;
					slot["e_awake"] = e["awake_cnt"];
				}
				if (c != null) bpt += Convert.ToInt32(c["hp"]) / 10 + Convert.ToInt32(c["offense"]) + Convert.ToInt32(c["defense"]) + Convert.ToInt32(c["agility"]);
				chars.Add(slot);
			}
			row["chars"] = chars.ToArray();
			row["bpt"] = bpt;
			return row;
		}
	}
}
