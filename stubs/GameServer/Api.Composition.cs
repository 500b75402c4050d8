// Stand-in for the game server's composition, alchemy, rarity change and selling urls: card/cardgodup*, equipment/godup*, equipment/selllist, equipment/sell, card/alchemy*, card/skilllock, card/skilldetail, book/skill, composition/* (characters and accessories, awakening), card/cardsell*.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Owned skill books (one of each owned character's skill, four copies, given on first use: with three characters, enough for one alchemy of ten).</summary>
		public List<Dictionary<string, object>> books;
		/// <summary>The last character fusion's answer (composition/result reads it again).</summary>
		public Dictionary<string, object> lastComposition;
	}

	public partial class Api
	{
		/// <summary>A rarity change takes one of this item (the first of the master's item table) and raises rarity one step (10; the top is 50), max level by ten.</summary>
		static long GodUpItem { get { return Convert.ToInt64(((Dictionary<string, object>)((object[])master["item"])[0])["id"]); } }
		const int MAX_RARE = 50, RARE_STEP = 10;

		bool RarityChangeAndAlchemy(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			switch (url)
			{
				case "card/cardgodup/list":
					res["chars"] = a.chars.Select(c => (object)GodUpRow(a, CardRow(c))).ToArray();
					res["equipments"] = Equipments(a).Select(e => (object)GodUpRow(a, new Dictionary<string, object>(e))).ToArray();
					res["maxcards"] = 100;
					res["maxequipments"] = 100;
					res["help"] = 0;
					return true;
				case "card/cardgodup/detail":
				case "equipment/godup/detail":
				{
					var row = Target(a, url, req);
					if (row == null) return true;
					var before = GodUpRow(a, Card9(row));
					var after = Card9(row);
					after["rare"] = Convert.ToInt32(row["rare"]) + RARE_STEP;
					after["maxlevel"] = Convert.ToInt32(row["maxlevel"]) + 10;
					res["base"] = before;
					res["aftr"] = after;
					res["lmsg"] = "rare " + row["rare"] + " -> " + after["rare"];
					return true;
				}
				case "card/cardgodup":
				case "equipment/godup":
				{
					var row = Target(a, url, req);
					var items = Items(a);
					int have = items.TryGetValue(GodUpItem, out var n) ? n : 0;
					if (row == null || Convert.ToInt32(row["rare"]) >= MAX_RARE || have < 1)
					{
						res["status"] = 1;
						res["message"] = new Dictionary<string, object> { { "title", "CHANGE_RARITY" }, { "text", row == null ? "NOT_FOUND" : have < 1 ? "SHORT_OF_MATERIAL" : "MAX_RARITY" } };
						return true;
					}
					items[GodUpItem] = have - 1;
					row["rare"] = Convert.ToInt32(row["rare"]) + RARE_STEP;
					row["maxlevel"] = Convert.ToInt32(row["maxlevel"]) + 10;
					res["status"] = 0;
					res["result"] = Card9(row);
					return true;
				}
				case "equipment/selllist":
				case "equipment/sell":
				{
					var list = Equipments(a);
					if (url == "equipment/sell" && req.TryGetValue("eid_list", out var sold) && sold is object[] rows)
					{
						foreach (Dictionary<string, object> s in rows.OfType<Dictionary<string, object>>())
						{
							var e = list.FirstOrDefault(x => x["eid"].ToString() == Str(s, "id"));
							if (e == null || Convert.ToInt32(e["flock"]) == 1) continue;
							a.gran += Convert.ToInt32(e["price"]);
							list.Remove(e);
						}
					}
					res["equipments"] = list.Select(e => (object)new Dictionary<string, object>(e)).ToArray();
					res["maxequipments"] = 100;
					res["gran"] = a.gran;
					res["player"] = PlayerData(a);
					return true;
				}
				case "card/alchemy":
					res["skillbooks"] = Books(a).Where(b => Convert.ToInt32(b["num"]) > 0).Select(b => (object)new Dictionary<string, object>(b)).ToArray();
					res["maxskills"] = 100;
					return true;
				case "card/alchemy/execute":
				{
					// Each book copy fused gives 100 gran; unknown, locked or not-owned copies are skipped.
					int fused = 0;
					if (req.TryGetValue("skillid_list", out var list) && list is object[] rows)
						foreach (var r in rows.OfType<Dictionary<string, object>>())
						{
							var b = Books(a).FirstOrDefault(x => x["skillid"].ToString() == Str(r, "id"));
							int n = Int(r, "num", 0);
							if (b == null || Convert.ToInt32(b["flock"]) == 1 || n <= 0 || n > Convert.ToInt32(b["num"])) continue;
							b["num"] = Convert.ToInt32(b["num"]) - n;
							fused += n;
						}
					a.gran += fused * 100;
					res["player"] = PlayerData(a);
					res["skillbooks"] = Books(a).Where(b => Convert.ToInt32(b["num"]) > 0).Select(b => (object)new Dictionary<string, object>(b)).ToArray();
					res["maxskills"] = 100;
					res["result"] = new Dictionary<string, object>
					{
						{ "bonus", new Dictionary<string, object> { { "category", 3 }, { "type", 0 }, { "mid", 0 }, { "num", fused * 100 }, { "name", "gran" } } },
						{ "delay", 0 }, { "anim", "bookalresult_1star" }, { "presentflg", 0 },
					};
					return true;
				}
				case "card/skilllock":
				case "card/skilldetail":
				{
					// A skill book's detail (SkillBookDetail): its skill, copies owned, lock; skilllock sets the lock first.
					int skid = Int(req, "skillid", 0);
					var b = Books(a).FirstOrDefault(x => Convert.ToInt32(x["skillid"]) == skid);
					if (b != null && url == "card/skilllock") b["flock"] = Int(req, "flock", 0);
					var owner = a.chars.FirstOrDefault(c => ((object[])c["skills"]).Concat((object[])c["pskills"]).Any(o => Convert.ToInt32(o) == skid));
					res["skillid"] = skid;
					res["mid"] = b != null ? b["mid"] : owner != null ? owner["mid"] : 0;
					res["num"] = b == null ? 0 : b["num"];
					res["flock"] = b == null ? 0 : b["flock"];
					res["tid"] = b == null ? 0 : b["tid"];
					return true;
				}
				case "book/skill":
				{
					// The skills (type 1) or abilities (type 2) the player has met: those of the owned characters.
					string key = Int(req, "type", 1) == 2 ? "pskills" : "skills";
					res["ids"] = a.chars.SelectMany(c => ((object[])c[key]).Select(Convert.ToInt32)).Distinct().Select(i => (object)i).ToArray();
					res["hide_ids"] = new object[0];
					res["uskill_ids"] = new object[0];
					return true;
				}
			}
			return false;
		}

		static List<Dictionary<string, object>> Books(Account a)
		{
			if (a.books != null) return a.books;
			a.books = new List<Dictionary<string, object>>();
			foreach (var c in a.chars)
			{
				int skill = Convert.ToInt32(((object[])c["skills"])[0]);
				if (a.books.Any(b => Convert.ToInt32(b["skillid"]) == skill)) continue;
				a.books.Add(new Dictionary<string, object>
				{
					{ "cid", "b" + skill }, { "mid", c["mid"] }, { "skillid", skill }, { "num", 4 }, { "rare", c["rare"] }, { "attr", c["attr"] },
					{ "flock", 0 }, { "tid", 0 }, { "table_name", "" }, { "type", 1 },
				});
			}
			return a.books;
		}

		/// <summary>The character (cid) or, for equipment/* urls, the accessory (eid) asked for.</summary>
		Dictionary<string, object> Target(Account a, string url, Dictionary<string, object> req)
		{
			if (url.StartsWith("equipment/")) return Equipments(a).FirstOrDefault(e => e["eid"].ToString() == Str(req, "eid"));
			return a.chars.FirstOrDefault(c => c["cid"].ToString() == Str(req, "cid"));
		}

		/// <summary>A row for the rarity change: its god-up status (1: can change, 2: at the top) and what it takes.</summary>
		Dictionary<string, object> GodUpRow(Account a, Dictionary<string, object> row)
		{
			bool can = Convert.ToInt32(row["rare"]) < MAX_RARE;
			int have = Items(a).TryGetValue(GodUpItem, out var n) ? n : 0;
			row["god_up_status"] = can ? 1 : 2;
			row["god_up_info"] = new Dictionary<string, object>
			{
				{ "flg", can ? 1 : 0 }, { "rare", Convert.ToInt32(row["rare"]) + RARE_STEP }, { "maxlevel", Convert.ToInt32(row["maxlevel"]) + 10 },
				{ "material_list", new object[] { new Dictionary<string, object> { { "category", 1 }, { "type", 0 }, { "mid", GodUpItem }, { "need_num", 1 }, { "have_num", have } } } },
			};
			return row;
		}

		/// <summary>A character (or accessory) as ChangeRarityData.Card reads it: abilities as {skid} maps.</summary>
		static Dictionary<string, object> Card9(Dictionary<string, object> c)
		{
			var row = c.ContainsKey("cid") ? CardRow(c) : new Dictionary<string, object>(c);
			if (row.TryGetValue("pskills", out var p) && p is object[] ids) row["pskills"] = ids.Select(id => (object)new Dictionary<string, object> { { "skid", id } }).ToArray();
			return row;
		}

		// Composition: a material character gives rare x 25 x level exp (an accessory rare x 10 x level) and costs
		// one gran per exp (or 10 coins a material), a skill book 100 gran; awakening costs 600 gran a step and raises the max level by 10.
		const int AwakePrice = 600, CoinPerMaterial = 10, BookPrice = 100;
		enum Exe { OK, NOGRAN, NOCOIN, NOBASE, NOMATERIAL, OVERMATERIAL, NOITEM, SAME_MATERIAL }

		bool Composition(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			bool equip = url.StartsWith("composition/equip/"), awake = url.Contains("/awake");
			switch (url)
			{
				case "composition":
				case "composition/awake":
				case "composition/select":
				case "composition/awake/select":
				{
					string cid = Str(req, "cid") ?? "0", eid = Str(req, "eid") ?? "0";
					res["chars"] = a.chars.Select(c => (object)CompChar(c)).ToArray();
					// A character base (awake select) comes without the accessories: its screens read only characters.
					if (!(url == "composition/awake/select" && cid != "0")) res["equips"] = Equipments(a).Select(e => (object)CompEquip(e)).ToArray();
					res["base_cid"] = cid;
					res["base_eid"] = eid;
					res["gran"] = a.gran;
					res["coin"] = a.coin;
					res["maxcards"] = 100;
					res["maxequips"] = 100;
					res["maxskills"] = 100;
					res["evo_need_abilities"] = new object[0];
					res["evo_need_skills"] = new object[0];
					res["skillbooks"] = Books(a).Where(k => Convert.ToInt32(k["num"]) > 0).Select(k => (object)new Dictionary<string, object>(k)).ToArray();
					return true;
				}
				case "composition/getskillevoneed":
					res["evo_need_abilities"] = new object[0];
					res["evo_need_skills"] = new object[0];
					return true;
				case "composition/confirm":
				case "composition/recalculation":
				case "composition/awake/confirm":
				case "composition/equip/confirm":
				case "composition/equip/awake/confirm":
				{
					var b = CompBase(a, equip, req);
					var mats = CompMaterials(a, equip, req);
					var books = CompBooks(a, req);
					if (b == null) return true;
					int exp = mats.Sum(m => MatExp(m, equip)), total = Convert.ToInt32(b.TryGetValue("exp", out var e0) ? e0 : 0) + exp;
					int lv = LevelOf(total, Convert.ToInt32(b["maxlevel"]));
					if (equip)
					{
						res["base"] = CompEquip(b);
						res["equips"] = mats.Select(m => (object)CompEquip(m)).ToArray();
						res["info"] = new Dictionary<string, object> { { "exp", exp }, { "lv", lv }, { "price", exp }, { "status", 0 } };
					}
					else
					{
						res["base"] = CompChar(b);
						res["chars"] = mats.Select(m => (object)CompChar(m)).ToArray();
						res["skillbooks"] = books.Select(k => (object)new Dictionary<string, object>(k) { ["num"] = 1 }).ToArray();
						res["info"] = new Dictionary<string, object>
						{
							{ "exp", new object[] { total, total } }, { "lv", new object[] { lv, lv } },
							{ "price_list", new object[] { exp + BookPrice * books.Count, CoinPerMaterial * (mats.Count + books.Count), 0 } },
							{ "status", 0 }, { "base_skills", new object[0] }, { "base_abilities", new object[0] },
						};
					}
					if (awake) res["awake_info"] = new Dictionary<string, object> { { "maxlevel", Convert.ToInt32(b["maxlevel"]) + 10 }, { "price", AwakePrice }, { "status", 0 } };
					res["gran"] = a.gran;
					res["coin"] = a.coin;
					return true;
				}
				case "composition/execute":
				case "composition/awake/execute":
				case "composition/equip/execute":
				case "composition/equip/awake/execute":
				{
					var b = CompBase(a, equip, req);
					var mats = CompMaterials(a, equip, req);
					var books = CompBooks(a, req);
					int exp = mats.Sum(m => MatExp(m, equip));
					bool coin = Int(req, "type", 1) == 2 && !awake;
					int price = awake ? AwakePrice : coin ? CoinPerMaterial * (mats.Count + books.Count) : exp + BookPrice * books.Count;
					Exe st = b == null ? Exe.NOBASE : mats.Count + books.Count == 0 ? Exe.NOMATERIAL : mats.Contains(b) ? Exe.SAME_MATERIAL
						: coin ? (a.coin < price ? Exe.NOCOIN : Exe.OK) : (a.gran < price ? Exe.NOGRAN : Exe.OK);
					res["status"] = (int)st;
					if (st != Exe.OK) return true;
					if (coin) a.coin -= price; else a.gran -= price;
					foreach (var m in mats) (equip ? Equipments(a) : a.chars).Remove(m);
					// A skill book (one copy) teaches its skill (type 1) or ability (type 2) to the base. A character holds as many
					// skills as its master lists (sk1..sk3): a skill past that is offered (init_flg 0), kept only if setskill names it.
					var learnt = new List<int>();
					var offered = new List<int>();
					int slots = equip ? 0 : new[] { "sk1", "sk2", "sk3" }.Count(k => Convert.ToInt32(Record("character", "id", Convert.ToInt64(b["mid"]))[k]) != 0);
					foreach (var k in books)
					{
						k["num"] = Convert.ToInt32(k["num"]) - 1;
						string own = Convert.ToInt32(k["type"]) == 2 ? "pskills" : "skills";
						int id = Convert.ToInt32(k["skillid"]);
						if (((object[])b[own]).Any(x => Convert.ToInt32(x) == id) || offered.Contains(id)) continue;
						if (own == "skills" && ((object[])b[own]).Length >= slots) { offered.Add(id); continue; }
						b[own] = ((object[])b[own]).Append(id).ToArray();
						learnt.Add(id);
					}
					int beforeExp = Convert.ToInt32(b.TryGetValue("exp", out var e1) ? e1 : 0), beforeLv = Convert.ToInt32(b["level"]), beforeAwake = Convert.ToInt32(b[equip ? "awake_cnt" : "awake"]);
					if (awake)
					{
						b[equip ? "awake_cnt" : "awake"] = beforeAwake + 1;
						b["maxlevel"] = Convert.ToInt32(b["maxlevel"]) + 10;
					}
					else
					{
						b["exp"] = beforeExp + exp;
						b["level"] = LevelOf(beforeExp + exp, Convert.ToInt32(b["maxlevel"]));
					}
					var up = new Dictionary<string, object>
					{
						{ "mid", b["mid"] }, { "before_exp", beforeExp }, { "after_exp", b.TryGetValue("exp", out var e2) ? e2 : 0 }, { "before_lv", beforeLv }, { "after_lv", b["level"] },
						{ "up_lv", Convert.ToInt32(b["level"]) - beforeLv }, { "before_exp_rate", ExpRate(beforeExp) }, { "after_exp_rate", ExpRate(Convert.ToInt32(b.TryGetValue("exp", out var e3) ? e3 : 0)) },
					};
					var param = new Dictionary<string, object> { { "up_info", up }, { "before_awake", beforeAwake }, { "after_awake", b[equip ? "awake_cnt" : "awake"] }, { "awake_cnt", b[equip ? "awake_cnt" : "awake"] } };
					if (equip) param["equip"] = CompEquip(b);
					else
					{
						// The base's skills, all kept (init_flg: their place), those just learnt marked as inherited; the offered ones
						// follow unchosen (init_flg 0): then the skills are chosen (skill_skip 0), with the blank books held for salvage.
						param["card"] = CompChar(b);
						foreach (var key in new[] { "abilities", "skills" })
						{
							var ids = ((object[])b[key == "abilities" ? "pskills" : "skills"]).Select(Convert.ToInt32).ToList();
							var rows = ids.Select((id, i) => (object)new Dictionary<string, object> { { "skillid", id }, { "type", learnt.Contains(id) ? 2 : 0 }, { "init_flg", i + 1 } });
							if (key == "skills") rows = rows.Concat(offered.Select(id => (object)new Dictionary<string, object> { { "skillid", id }, { "type", 2 }, { "init_flg", 0 } }));
							param[key] = rows.ToArray();
							param[key == "abilities" ? "ability_slot_num" : "skill_slot_num"] = ids.Count;
						}
						param["ability_skip"] = 1;
						param["skill_skip"] = offered.Count > 0 ? 0 : 1;
						param["sblank"] = Blanks(a, 1);
						param["ablank"] = Blanks(a, 2);
						a.lastComposition = param;
					}
					res["param"] = param;
					return true;
				}
				case "composition/result":
					if (a.lastComposition != null) foreach (var kv in a.lastComposition) res[kv.Key] = kv.Value;
					return true;
				case "composition/setskill":
				{
					var c = a.chars.FirstOrDefault(x => x["cid"].ToString() == Str(req, "cid"));
					if (c == null) return true;
					// The abilities and skills chosen replace the character's own (an empty choice keeps them).
					foreach (var key in new[] { "abilities", "skills" })
					{
						var ids = List(req, key);
						string own = key == "abilities" ? "pskills" : "skills";
						if (ids.Length > 0) c[own] = ids.Select(i => (object)int.Parse(i)).ToArray();
						res[key] = ((object[])c[own]).Select(i => (object)new Dictionary<string, object> { { "skillid", i }, { "type", 0 } }).ToArray();
					}
					// Salvage (blanks): each skill of the last fusion left out becomes a copy of its book for a blank book of its kind,
					// while blanks last.
					if (!req.ContainsKey("blanks")) return true;
					var made = new List<object>();
					var offered = a.lastComposition == null ? new List<int>() : new[] { "skills", "abilities" }.SelectMany(k => ((object[])a.lastComposition[k]).Cast<Dictionary<string, object>>())
						.Select(r => Convert.ToInt32(r["skillid"])).ToList();
					foreach (int id in IntList(req, "blanks"))
					{
						int type = IsAbility(id) ? 2 : 1;
						if (!offered.Contains(id) || ((object[])c["skills"]).Concat((object[])c["pskills"]).Any(o => Convert.ToInt32(o) == id) || Blanks(a, type) <= 0) continue;
						Items(a)[BlankMid(type)]--;
						var book = Books(a).FirstOrDefault(x => Convert.ToInt32(x["skillid"]) == id);
						if (book == null) Books(a).Add(book = new Dictionary<string, object> { { "cid", "b" + id }, { "mid", c["mid"] }, { "skillid", id }, { "num", 0 }, { "rare", c["rare"] }, { "attr", c["attr"] }, { "flock", 0 }, { "tid", 0 }, { "table_name", "" }, { "type", type } });
						book["num"] = Convert.ToInt32(book["num"]) + 1;
						made.Add(id);
					}
					res["books"] = made.ToArray();
					return true;
				}
				case "card/cardsell":
				case "card/cardsell/execute":
				{
					// Selling: each character sold (not locked) adds its price in gran.
					if (url.EndsWith("execute") && req.TryGetValue("cid_list", out var sold) && sold is object[] rows)
						foreach (var r in rows)
						{
							string cid = r is Dictionary<string, object> d ? Str(d, "cid") ?? Str(d, "id") : Convert.ToString(r);
							var c = a.chars.FirstOrDefault(x => x["cid"].ToString() == cid);
							if (c == null || Convert.ToInt32(c.TryGetValue("flock", out var f) ? f : 0) == 1) continue;
							a.gran += Convert.ToInt32(CardRow(c)["price"]);
							a.chars.Remove(c);
						}
					res["chars"] = a.chars.Select(c => (object)CompChar(c)).ToArray();
					res["favcid"] = a.favcid;
					res["maxcards"] = 100;
					res["maxskills"] = 100;
					res["gran"] = a.gran;
					res["player"] = PlayerData(a);
					return true;
				}
			}
			return false;
		}

		static Dictionary<string, object> CompChar(Dictionary<string, object> c)
		{
			var row = CardRow(c);
			if (!row.ContainsKey("exp")) row["exp"] = 0;
			return row;
		}

		static Dictionary<string, object> CompEquip(Dictionary<string, object> e)
		{
			var row = new Dictionary<string, object>(e);
			if (!row.ContainsKey("exp")) row["exp"] = 0;
			row["matrexp"] = MatExp(e, true);
			row["awake"] = e["awake_cnt"];
			return row;
		}

		static int MatExp(Dictionary<string, object> m, bool equip)
		{
			return Convert.ToInt32(m["rare"]) * (equip ? 10 : 25) * Convert.ToInt32(m["level"]);
		}

		Dictionary<string, object> CompBase(Account a, bool equip, Dictionary<string, object> req)
		{
			return equip ? Equipments(a).FirstOrDefault(e => e["eid"].ToString() == Str(req, "eid")) : a.chars.FirstOrDefault(c => c["cid"].ToString() == Str(req, "cid"));
		}

		/// <summary>The materials named (cids or eids), the base and unknown ones left out but for a check of the base.</summary>
		List<Dictionary<string, object>> CompMaterials(Account a, bool equip, Dictionary<string, object> req)
		{
			var ids = List(req, "materials");
			return (equip ? Equipments(a) : a.chars).Where(c => ids.Contains(c[equip ? "eid" : "cid"].ToString())).ToList();
		}

		/// <summary>The skill books named (skillids: their cids on confirm, skill ids on execute) with a copy left.</summary>
		List<Dictionary<string, object>> CompBooks(Account a, Dictionary<string, object> req)
		{
			var ids = List(req, "skillids");
			return Books(a).Where(k => Convert.ToInt32(k["num"]) > 0 && (ids.Contains(k["cid"].ToString()) || ids.Contains(k["skillid"].ToString()))).ToList();
		}

		/// <summary>The level an exp total reaches in the master's level table, at most maxlevel.</summary>
		static int LevelOf(int exp, int maxlevel)
		{
			int lv = ((object[])master["charalevel"]).Cast<Dictionary<string, object>>().Where(r => Convert.ToInt32(r["exp"]) <= exp).Max(r => Convert.ToInt32(r["level"]));
			return Math.Min(lv, maxlevel);
		}

		/// <summary>How far (percent) exp is from its level's exp to the next level's.</summary>
		static int ExpRate(int exp)
		{
			var rows = ((object[])master["charalevel"]).Cast<Dictionary<string, object>>().Select(r => Convert.ToInt32(r["exp"])).OrderBy(x => x).ToList();
			int lo = rows.Last(x => x <= exp), hi = rows.FirstOrDefault(x => x > exp);
			return hi == 0 ? 100 : (exp - lo) * 100 / (hi - lo);
		}
	}
}
