// Stand-in for the game server's character, accessory, skill and item urls: card/* (booklize, blank books, latent skills, an alchemy table's rewards too), equipment/*, item/*, home/profile/*, book/*.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Owned accessories (the three of the master table, given on first use), items by mid, the profile comment.</summary>
		public List<Dictionary<string, object>> equipments;
		public Dictionary<long, int> items;
		public string comment = string.Empty;
		public string commentUpdated;
		/// <summary>The cids whose latent skill is unlocked, and those of them switched off.</summary>
		public readonly HashSet<string> uskillOpen = new HashSet<string>(), uskillOff = new HashSet<string>();
	}

	public partial class Api
	{
		bool Characters(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			switch (url)
			{
				case "card":
				case "card/select":
					res["chars"] = a.chars.Select(c => (object)CardRow(c)).ToArray();
					res["maxcards"] = 100;
					res["skillbooks"] = new object[0];
					res["maxskills"] = 100;
					return true;
				case "card/carddetail":
				{
					var owner = UserOf(a, Str(req, "uid"));
					var c = owner.chars.FirstOrDefault(x => x["cid"].ToString() == Str(req, "cid")) ?? owner.chars.FirstOrDefault();
					if (c == null) return true;
					var card = CardRow(c);
					card["awake_cnt"] = c["awake"];
					card["pskslot"] = 1;
					card["isowned"] = 1;
					card["max_hp"] = card["hp"];
					card["max_offense"] = card["offense"];
					card["max_defense"] = card["defense"];
					card["max_agility"] = card["agility"];
					int slot = 1, used = c.TryGetValue("pskill_used", out var u) ? Convert.ToInt32(u) : 1;
					card["pskills"] = ((object[])c["pskills"]).Select(id => (object)new Dictionary<string, object> { { "skid", id }, { "slot", slot }, { "use_flg", slot++ == used ? 1 : 0 } }).ToArray();
					// The latent skill (master usk1): locked until unlocked with stones, then used unless switched off.
					int usk = Convert.ToInt32(Record("character", "id", Convert.ToInt64(c["mid"]))["usk1"]);
					string cid = c["cid"].ToString();
					if (usk != 0) card["uskill"] = new Dictionary<string, object> { { "skid", usk }, { "lock", owner.uskillOpen.Contains(cid) ? 0 : 1 }, { "use_flg", owner.uskillOpen.Contains(cid) && !owner.uskillOff.Contains(cid) ? 1 : 0 } };
					res["card"] = card;
					res["user"] = UserRow(owner);
					Voices(res);
					res["flg_composite"] = 1;
					res["sblank"] = BlankRow(owner, 1);
					res["ablank"] = BlankRow(owner, 2);
					res["book_format"] = "{1} makes a book{0}of {2}'s {4} {3}.";
					return true;
				}
				case "card/howtoget":
				{
					long mid = Long6(req, "mid");
					res["isowned"] = a.chars.Any(c => Convert.ToInt64(c["mid"]) == mid) ? 1 : 0;
					Voices(res);
					return true;
				}
				case "card/cardlock":
				{
					var c = a.chars.FirstOrDefault(x => x["cid"].ToString() == Str(req, "cid"));
					if (c != null) c["flock"] = Int(req, "flock", 0);
					res["flock"] = c != null ? c["flock"] : 0;
					return true;
				}
				case "card/pskillset":
				{
					// The slot chosen (slot_list[0]) becomes the one used.
					var c = a.chars.FirstOrDefault(x => x["cid"].ToString() == Str(req, "cid"));
					var slots = req.TryGetValue("slot_list", out var s) && s is object[] arr ? arr.Select(o => Convert.ToInt32(o)).ToList() : new List<int>();
					if (c != null && slots.Count > 0) c["pskill_used"] = slots[0];
					int used = c != null && c.TryGetValue("pskill_used", out var u) ? Convert.ToInt32(u) : 1, slot = 1;
					res["pskills"] = c == null ? new object[0] : ((object[])c["pskills"]).Select(id => (object)new Dictionary<string, object> { { "skid", id }, { "slot", slot }, { "use_flg", slot++ == used ? 1 : 0 } }).ToArray();
					return true;
				}
				case "card/booklize/some/precheck":
				{
					// Enough blank books for the skills (1) and abilities (2) named: status 0; else the type short, with its price.
					var ids = IntList(req, "skillids");
					int abil = ids.Count(IsAbility), skill = ids.Count - abil;
					int type = skill > Blanks(a, 1) ? 1 : abil > Blanks(a, 2) ? 2 : 0;
					res["status"] = type;
					if (type != 0)
					{
						int num = (type == 1 ? skill : abil) - Blanks(a, type);
						res["item"] = BlankRow(a, type);
						res["num"] = num;
						res["price"] = BlankPrice * num;
					}
					return true;
				}
				case "card/buyblank":
				case "card/booklize/buyitem":
				{
					// num blank books of a type (buyitem: one, of the skill's type) for BlankPrice coin each; too little coin: nothing bought.
					bool one = url.EndsWith("buyitem");
					int type = one ? (IsAbility(Int(req, "skillid", 0)) ? 2 : 1) : Int(req, "type", 1), num = one ? 1 : Math.Max(1, Int(req, "num", 1));
					bool ok = (type == 1 || type == 2) && a.coin >= BlankPrice * num;
					if (ok)
					{
						a.coin -= BlankPrice * num;
						Items(a)[BlankMid(type)] += num;
					}
					res["status"] = ok ? 0 : 1;
					if (ok) res[one ? "success" : "owned"] = Blanks(a, type);
					res["player"] = PlayerData(a);
					return true;
				}
				case "card/booklize":
				case "card/booklize/execute":
				{
					// A book of each skill slot (s_slot_ids, 1-based) and ability slot (a_slot_ids) named, a blank book each, while blanks last.
					var c = a.chars.FirstOrDefault(x => x["cid"].ToString() == Str(req, "cid"));
					var picked = new List<int>();
					if (c != null && url.EndsWith("execute")) picked.Add(Int(req, "skillid", 0));
					else if (c != null)
					{
						foreach (var pair in new[] { ("s_slot_ids", "skills"), ("a_slot_ids", "pskills") })
						{
							var have = ((object[])c[pair.Item2]).Select(Convert.ToInt32).ToList();
							picked.AddRange(IntList(req, pair.Item1).Where(n => n >= 1 && n <= have.Count).Select(n => have[n - 1]));
						}
					}
					var made = new List<object>();
					foreach (int skid in picked)
					{
						int type = IsAbility(skid) ? 2 : 1;
						if (Blanks(a, type) <= 0 || !((object[])c["skills"]).Concat((object[])c["pskills"]).Any(o => Convert.ToInt32(o) == skid)) continue;
						Items(a)[BlankMid(type)]--;
						var b = Books(a).FirstOrDefault(x => Convert.ToInt32(x["skillid"]) == skid);
						if (b == null) Books(a).Add(b = new Dictionary<string, object> { { "cid", "b" + skid }, { "mid", c["mid"] }, { "skillid", skid }, { "num", 0 }, { "rare", c["rare"] }, { "attr", c["attr"] }, { "flock", 0 }, { "tid", 0 }, { "table_name", "" }, { "type", type } });
						b["num"] = Convert.ToInt32(b["num"]) + 1;
						made.Add(new Dictionary<string, object> { { "mid", b["mid"] }, { "cid", b["cid"] }, { "skillid", skid }, { "name", Record("skill", "id", skid)["name"] } });
					}
					res["books"] = made.ToArray();
					if (made.Count > 0) res["bookdata"] = made[0];
					res["status"] = made.Count > 0 ? 0 : 1;
					res["player"] = PlayerData(a);
					return true;
				}
				case "card/uskill/unlock":
				case "card/uskill/unlock/execute":
				{
					// A latent skill is unlocked with UskillStones Awakening Stones (item 4); too few: status 1, nothing spent.
					var c = a.chars.FirstOrDefault(x => x["cid"].ToString() == Str(req, "cid"));
					int have = Items(a).TryGetValue(4, out var n) ? n : 0;
					res["materials"] = new object[] { new Dictionary<string, object> { { "category", 1 }, { "type", 3 }, { "mid", 4 }, { "need", UskillStones }, { "owned", have } } };
					if (!url.EndsWith("execute")) return true;
					bool ok = c != null && have >= UskillStones && !a.uskillOpen.Contains(c["cid"].ToString()) && Convert.ToInt32(Record("character", "id", Convert.ToInt64(c["mid"]))["usk1"]) != 0;
					if (ok)
					{
						Items(a)[4] = have - UskillStones;
						a.uskillOpen.Add(c["cid"].ToString());
					}
					res["status"] = ok ? 0 : 1;
					res["seids"] = new object[0];
					return true;
				}
				case "card/uskillset":
				{
					// An unlocked latent skill is switched on or off; a locked one: status 1.
					string cid = Str(req, "cid") ?? string.Empty;
					bool open = a.uskillOpen.Contains(cid);
					if (open && !a.uskillOff.Remove(cid)) a.uskillOff.Add(cid);
					res["status"] = open ? 0 : 1;
					res["isselect"] = open && !a.uskillOff.Contains(cid) ? 1 : 0;
					return true;
				}
				case "book/character":
					res["own_ids"] = a.chars.Select(c => Convert.ToInt64(c["mid"])).Distinct().Select(m => (object)m).ToArray();
					res["hide_ids"] = new object[0];
					return true;
				case "book/skill/detail":
				{
					int id = Int(req, "id", 0);
					res["id"] = id;
					res["base"] = new object[0];
					res["charmids"] = ((object[])master["character"]).Cast<Dictionary<string, object>>()
						.Where(m => new[] { "sk1", "sk2", "sk3", "psk1" }.Any(k => Convert.ToInt32(m[k]) == id)).Select(m => m["id"]).ToArray();
					res["evos"] = new object[0];
					res["abilis"] = new object[0];
					// The material characters that raise it in a fusion: those whose master lists a skill of its group.
					var groups = ((object[])master["skill"]).Cast<Dictionary<string, object>>().ToDictionary(k => Convert.ToInt32(k["id"]), k => Convert.ToInt32(k["grp"]));
					int grp = groups.TryGetValue(id, out var g) ? g : -1;
					res["evo_materials"] = ((object[])master["character"]).Cast<Dictionary<string, object>>()
						.Where(m => new[] { "sk1", "sk2", "sk3", "psk1" }.Any(k => groups.TryGetValue(Convert.ToInt32(m[k]), out var h) && h == grp))
						.Select(m => (object)new Dictionary<string, object> { { "mid", m["id"] }, { "rare", m["rare"] }, { "attr", m["attr"] } }).ToArray();
					return true;
				}
				case "equipment":
					res["equipments"] = Equipments(a).Select(e => (object)new Dictionary<string, object>(e)).ToArray();
					res["maxequipments"] = 100;
					return true;
				case "equipment/lock":
				{
					var e = Equipments(a).FirstOrDefault(x => x["eid"].ToString() == Str(req, "eid"));
					if (e != null) e["flock"] = Int(req, "flock", 0);
					res["flock"] = e != null ? e["flock"] : 0;
					return true;
				}
				case "equipment/detail":
				{
					var e = Equipments(a).FirstOrDefault(x => x["eid"].ToString() == Str(req, "eid"));
					if (e == null) return true;
					var m = Record("equipment", "id", Convert.ToInt64(e["mid"]));
					var d = new Dictionary<string, object>(e) { { "rarity", e["rare"] }, { "skillid", m["skill"] }, { "isowned", 1 }, { "nextexp", 100 }, { "nextexprate", 0 } };
					foreach (var k in new[] { "hp", "offense", "defense", "agility" }) d["max_" + k] = e[k];
					res["equipment"] = d;
					res["reset_level_info"] = new Dictionary<string, object>
					{
						{ "mid", 4 }, { "item_name", "Awakening Stone" }, { "item_type", 3 }, { "user_item_num", Items(a).TryGetValue(4, out var n) ? n : 0 },
						{ "reset_item_cost", 1 }, { "reset_level_explanation", "Resets the level to 1." }, { "reset_level_comment", "Use one stone?" },
						{ "goto_accelist_explanation", "Reset it from the accessory list." },
					};
					return true;
				}
				case "equipment/howtoget":
					res["howtoget"] = new object[] { new Dictionary<string, object> { { "type", 1 }, { "name", "Accessory Gacha" }, { "get_id1", 1 }, { "get_id2", 0 }, { "get_status", 0 } } };
					return true;
				case "equipment/reset/level":
				{
					// Level back to 1 for the cost in items (mid item_mid); too few items: result_code 1, nothing changes.
					var e = Equipments(a).FirstOrDefault(x => x["eid"].ToString() == Str(req, "eid"));
					long item = Long6(req, "item_mid");
					int cost = Int(req, "item_cost", 1), have = Items(a).TryGetValue(item, out var h) ? h : 0;
					bool ok = e != null && have >= cost;
					if (ok)
					{
						Items(a)[item] = have - cost;
						e["level"] = 1;
					}
					res["result_code"] = ok ? 2 : 1;
					res["result_message"] = ok ? "The level was reset." : "Not enough items.";
					return true;
				}
				case "item":
					res["items"] = Items(a).Where(kv => kv.Value > 0).Select(kv => (object)ItemRow(kv.Key, kv.Value)).ToArray();
					return true;
				case "item/use":
				{
					// One use of an item the player has: its effect (ef_type 1: quest points back, ef_value percent of the max).
					long mid = Long6(req, "mid");
					int num = Items(a).TryGetValue(mid, out var have) ? have : 0, use = Int(req, "consume_num", 1);
					var m = ((object[])master["item"]).Cast<Dictionary<string, object>>().FirstOrDefault(r => Convert.ToInt64(r["id"]) == mid);
					if (m != null && num >= use && use > 0)
					{
						num -= use;
						Items(a)[mid] = num;
						if (Convert.ToInt32(m["ef_type"]) == 1) a.qpt = Math.Min(a.qptmax, a.qpt + a.qptmax * Convert.ToInt32(m["ef_value"]) / 100);
						res["player"] = PlayerData(a);
					}
					res["mid"] = mid;
					res["remains"] = num;
					res["is_enable"] = num > 0 && m != null && Convert.ToInt32(m["ef_type"]) != 0 ? 1 : 0;
					return true;
				}
				case "item/announce":
				case "announce/image":
					res["url"] = "http://app.gameserver.example/game/static/" + url.Replace('/', '_') + ".html";
					return true;
				case "home/profile":
				{
					var owner = UserOf(a, Str(req, "uid"));
					res["uid"] = owner == a ? 0L : owner.uid;
					res["uname"] = owner.name;
					res["level"] = owner.level;
					res["title1"] = owner.title1;
					res["title2"] = owner.title2;
					res["guild"] = string.Empty;
					res["comment"] = owner.comment;
					if (owner.commentUpdated != null) res["cmtupdated"] = owner.commentUpdated;
					var fav = owner.chars.FirstOrDefault(c => c["cid"].ToString() == owner.favcid) ?? owner.chars.FirstOrDefault();
					if (fav != null) res["favorite"] = CardRow(fav);
					res["exp"] = owner.exp;
					res["expmax"] = owner.expmax;
					// Guild button: 1 invite (the viewer's guild, the owner in none), 0 none (own profile, or nothing to do).
					res["guildinfo"] = new Dictionary<string, object> { { "ctrl", GuildProfileCtrl(a, owner) },
						{ "bookmark", a.guildBookmarks.Contains(owner.uid) ? 1 : 0 } };
					res["g_member"] = owner != a && a.gid != 0 && a.gid == owner.gid ? 1 : 0;
					// Friends: f_type 1; else f_status 1 applied by the viewer, 2 applied by the owner (to approve).
					res["f_type"] = a.friends.Contains(owner.uid) ? 1 : 0;
					res["f_status"] = a.applied.Contains(owner.uid) ? 1 : owner.applied.Contains(a.uid) ? 2 : 0;
					// The owner's parties as My Page reads them (chars and battle points); the main one is shown.
					var home = new Dictionary<string, object>();
					Home(owner, home);
					res["parties"] = home["parties"];
					res["mainpid"] = owner.parties.Where(p => Convert.ToInt32(p["main"]) == 1).Select(p => p["pid"]).FirstOrDefault() ?? 1;
					return true;
				}
				case "home/profile/name":
				case "home/profile/comment":
				{
					// An empty name or a text with an NG word: "ng", nothing kept.
					bool name = url.EndsWith("name");
					string text = (Str(req, name ? "name" : "comment") ?? string.Empty).Trim();
					bool ok = (text.Length > 0 || !name) && FindNGWord(text) == null;
					if (ok && name) a.name = text;
					if (ok && !name)
					{
						a.comment = text;
						a.commentUpdated = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm");
					}
					res["status"] = ok ? "ok" : "ng";
					return true;
				}
				case "home/profile/favorite":
					if (a.chars.Any(c => c["cid"].ToString() == Str(req, "cid"))) a.favcid = Str(req, "cid");
					return true;
				case "card/alchemy/detail":
				{
					// An alchemy table's rewards by stars: the gran a fused copy gives, the master's items, its multi skills.
					Func<int, string, IEnumerable<object>, object> tier = (stars, name, bonuses) => new Dictionary<string, object> { { "stars", stars }, { "name", name }, { "bonuses", bonuses.ToArray() } };
					res["bonus_list"] = new[]
					{
						tier(1, "1 star", new object[] { new Dictionary<string, object> { { "category", 3 }, { "type", 0 }, { "mid", 0 }, { "num", 100 }, { "name", "Gran" } } }),
						tier(2, "2 stars", ((object[])master["item"]).Cast<Dictionary<string, object>>().Take(2).Select(i => (object)new Dictionary<string, object> { { "category", 1 }, { "type", 0 }, { "mid", i["id"] }, { "num", 1 }, { "name", i["name"] } })),
						tier(3, "3 stars", ((object[])master["multiskill"]).Cast<Dictionary<string, object>>().Select(s => (object)new Dictionary<string, object> { { "category", 9 }, { "type", 0 }, { "mid", s["msid"] }, { "num", 1 }, { "name", s["name"] } })),
					};
					return true;
				}
			}
			return false;
		}

		const int BlankPrice = 10, UskillStones = 2;

		/// <summary>Blank books held by type (1 skill, 2 ability): the master's items 5 and 6, held like any item.</summary>
		static int Blanks(Account a, int type)
		{
			return Items(a).TryGetValue(BlankMid(type), out var n) ? n : 0;
		}

		static long BlankMid(int type)
		{
			return type == 1 ? 5 : 6;
		}

		/// <summary>A blank book as the client reads it: an item (category 1) of the master, by mid.</summary>
		static Dictionary<string, object> BlankRow(Account a, int type)
		{
			var m = Record("item", "id", BlankMid(type));
			return new Dictionary<string, object> { { "category", 1 }, { "type", m["type"] }, { "mid", m["id"] }, { "num", Blanks(a, type) }, { "name", m["name"] } };
		}

		/// <summary>An ability: a skill some master character has as its psk1 (or psk2).</summary>
		static bool IsAbility(int skid)
		{
			return ((object[])master["character"]).Cast<Dictionary<string, object>>().Any(m => Abilities(m).Any(id => Convert.ToInt32(id) == skid));
		}

		/// <summary>A new character's ability stock: its master psk1 and the seeded psk2 (the server's own key), those set.</summary>
		static object[] Abilities(Dictionary<string, object> m)
		{
			return new[] { "psk1", "psk2" }.Where(k => m.TryGetValue(k, out var v) && Convert.ToInt32(v) != 0).Select(k => m[k]).ToArray();
		}

		static List<int> IntList(Dictionary<string, object> d, string key)
		{
			return d.TryGetValue(key, out var v) && v is object[] arr ? arr.Select(o => Convert.ToInt32(o)).ToList() : new List<int>();
		}

		/// <summary>The account of uid ("0", empty or unknown: the asking one).</summary>
		Account UserOf(Account a, string uid)
		{
			long id;
			if (string.IsNullOrEmpty(uid) || !long.TryParse(uid, out id) || id == 0) return a;
			return accounts.Values.FirstOrDefault(x => x.uid == id) ?? a;
		}

		static Dictionary<string, object> CardRow(Dictionary<string, object> c)
		{
			var row = new Dictionary<string, object>(c);
			if (!row.ContainsKey("flock")) row["flock"] = 0;
			row["awake_cnt"] = c["awake"];
			row["price"] = Convert.ToInt32(c["rare"]) * 10;
			row.Remove("pskill_used");
			return row;
		}

		Dictionary<string, object> UserRow(Account u)
		{
			var fav = u.chars.FirstOrDefault(c => c["cid"].ToString() == u.favcid);
			var row = new Dictionary<string, object> { { "uid", u.uid.ToString() }, { "name", u.name }, { "title1", u.title1 }, { "title2", u.title2 }, { "level", u.level }, { "a_bpt", 0 }, { "friend", 0 } };
			if (fav != null) foreach (var k in new[] { "cid", "mid", "rare", "attr", "awake" }) row[k] = fav[k];
			return row;
		}

		static void Voices(Dictionary<string, object> res)
		{
			res["svoice"] = new object[0];
			res["rvoice"] = new object[0];
			res["nospine"] = 1;
		}

		static List<Dictionary<string, object>> Equipments(Account a)
		{
			if (a.equipments != null) return a.equipments;
			a.equipments = new List<Dictionary<string, object>>();
			int n = 1;
			foreach (Dictionary<string, object> m in (object[])master["equipment"])
			{
				a.equipments.Add(new Dictionary<string, object>
				{
					{ "eid", n.ToString() }, { "id", n }, { "mid", m["id"] }, { "rare", m["rare"] }, { "level", 1 }, { "maxlevel", m["mlv"] },
					{ "hp", m["hp"] }, { "offense", m["atk"] }, { "defense", m["def"] }, { "agility", m["agi"] }, { "flock", 0 }, { "party", 0 },
					{ "awake_cnt", 0 }, { "price", Convert.ToInt32(m["rare"]) * 5 }, { "created", n },
				});
				n++;
			}
			return a.equipments;
		}

		/// <summary>The items owned by mid: every master item, a few of each, given on first use.</summary>
		static Dictionary<long, int> Items(Account a)
		{
			if (a.items != null) return a.items;
			a.items = new Dictionary<long, int>();
			foreach (Dictionary<string, object> m in (object[])master["item"]) a.items[Convert.ToInt64(m["id"])] = 2;
			return a.items;
		}

		static Dictionary<string, object> ItemRow(long mid, int num)
		{
			var m = Record("item", "id", mid);
			return new Dictionary<string, object>
			{
				{ "mid", mid }, { "num", num }, { "ef_val", m["ef_value"] }, { "is_enable", Convert.ToInt32(m["ef_type"]) != 0 ? 1 : 0 }, { "is_gift", Convert.ToInt32(m["ef_type"]) == 0 ? 1 : 0 },
			};
		}

		static long Long6(Dictionary<string, object> d, string key)
		{
			object v;
			long n;
			return d.TryGetValue(key, out v) && v != null && long.TryParse(v.ToString(), out n) ? n : 0;
		}
	}
}
