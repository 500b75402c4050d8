// Stand-in for the game server (area 9: composition, alchemy, rarity change and selling): card/cardgodup*, equipment/godup*, equipment/selllist, equipment/sell, card/alchemy*, card/skilllock, book/skill.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Owned skill books (one of each owned character's skill, three copies, given on first use).</summary>
		public List<Dictionary<string, object>> books;
	}

	public partial class Api
	{
		/// <summary>A rarity change takes one of this item (the first of the master's item table) and raises rarity one step (10; the top is 50), max level by ten.</summary>
		static long GodUpItem { get { return Convert.ToInt64(((Dictionary<string, object>)((object[])master["item"])[0])["id"]); } }
		const int MAX_RARE = 50, RARE_STEP = 10;

		bool Area9(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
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
				{
					var b = Books(a).FirstOrDefault(x => x["skillid"].ToString() == Str(req, "skillid"));
					if (b != null) b["flock"] = Int(req, "flock", 0);
					res["flock"] = b == null ? 0 : b["flock"];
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
					{ "cid", "b" + skill }, { "mid", c["mid"] }, { "skillid", skill }, { "num", 3 }, { "rare", c["rare"] }, { "attr", c["attr"] },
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
	}
}
