// Stand-in for the game server's gacha, shop, title and lottery urls: gacha/*, shop/*, shop/stone/*, shop/event/*, shop/darkness, shop/luckybox/*, event/itembox/*, home/title/*, colosseum/treasure/*.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Shop state: trades done per shop_id, the exchange currency per shop type, owned titles (tid -> count), stone purchases checked.</summary>
		public readonly Dictionary<string, int> tradeCounts = new Dictionary<string, int>();
		public readonly Dictionary<int, int> shopCurrency = new Dictionary<int, int>();
		public readonly Dictionary<long, int> titles = new Dictionary<long, int> { { 1, 1 } };
		public readonly HashSet<string> stoneChecked = new HashSet<string>();
		/// <summary>Trades and stone purchases done, oldest first, each with its shop_type (shop/history).</summary>
		public readonly List<Dictionary<string, object>> shopHistory = new List<Dictionary<string, object>>();
		public int age;
		/// <summary>Lottery (colosseum/treasure): the ticket numbers held, visits to the lottery, whether the prize was received.</summary>
		public List<string> treasureTickets;
		public int treasureVisits;
		public bool treasureReceived;
		/// <summary>Gacha: draws done per table id, the character picked per select gacha.</summary>
		public readonly Dictionary<int, int> gachaDraws = new Dictionary<int, int>();
		public readonly Dictionary<int, long> gachaSelect = new Dictionary<int, long>();
		/// <summary>Stamps on the Standard Gacha's stamp card (one a multi draw, five to a card).</summary>
		public int gachaStamps;
		/// <summary>Event shop: tickets held (its currency, the master's item 3), trades done per shop_id.</summary>
		public int eventTickets = 100;
		/// <summary>Event item box: the box number (from 1), prizes left in it per item id (null until first shown), tokens held.</summary>
		public int itemBoxCount = 1, itemBoxTokens = 30;
		public Dictionary<int, int> itemBoxLeft;
		/// <summary>Mystery bag: boxes left in it per box item id (null until first shown).</summary>
		public Dictionary<int, int> bagLeft;
		public readonly Dictionary<string, int> eventTrades = new Dictionary<string, int>();
	}

	public partial class Api
	{
		// Shop types whose prices are paid in coin (ShopData.Utility.isPurchaseType): 1 coin, 2 item, 8 pack, 1000 darkness.
		static readonly int[] coinShops = { 1, 2, 8, 1000 };
		// The currency stones sold in shop/stone: product id, stones, price (yen).
		static readonly object[][] stones = { new object[] { "stone_10", 10, 120 }, new object[] { "stone_50", 50, 600 } };

		// The gachas: gid, name, and its tables (tid, gacha_type 1 single / 2 multi, cost_category 3 gran / 4 coin, price, cards drawn).
		static readonly object[][] gachas =
		{
			new object[] { 1, "Standard Gacha", new[] { new[] { 11, 1, 4, 5, 1 }, new[] { 12, 2, 4, 45, 10 } } },
			new object[] { 2, "Gran Gacha", new[] { new[] { 21, 1, 3, 600, 1 } } },
			new object[] { SelectGid, "Select Gacha", new[] { new[] { 31, 1, 4, 5, 1 } } },
		};
		// The select gacha: its draw gives the character picked (gacha/select), none while none is picked.
		const int SelectGid = 3;

		/// <summary>A character's draw weight out of GachaTotal: the rarer (higher rare), the lighter.</summary>
		static int GachaWeight(Dictionary<string, object> c) { return 500 / Math.Max(1, Convert.ToInt32(c["rare"]) / 10); }
		static IEnumerable<Dictionary<string, object>> GachaChars() { return ((object[])master["character"]).Cast<Dictionary<string, object>>(); }
		static int GachaTotal() { return GachaChars().Sum(GachaWeight); }

		static object[] GachaList(Account a)
		{
			return gachas.Select(g => (object)new Dictionary<string, object>(SelectBoard(a, (int)g[0]))
			{
				{ "gid", g[0] }, { "gname", g[1] }, { "ratebtn", 1 }, { "stamp", (int)g[0] == 1 ? 1 : 0 }, { "preconfirm", 0 }, { "coin_url_format", "http://app.gameserver.example/game/static/{0}.png" },
				{ "table_list", ((int[][])g[2]).Select(t => (object)new Dictionary<string, object>
					{
						{ "tid", t[0] }, { "gacha_type", t[1] }, { "cost_category", t[2] }, { "cost_id", 0 }, { "cost_name", t[2] == 4 ? "coin" : "gran" },
						{ "cost_num", t[3] }, { "num", a.gachaDraws.TryGetValue(t[0], out var n) ? n + 1 : 1 }, { "limit_num", 0 }, { "info_text", t[4] + " card(s) a draw" },
						{ "have_num", t[2] == 4 ? a.coin : a.gran },
					}).ToArray() },
			}).ToArray();
		}

		/// <summary>The select gacha's board (selgacha): the character picked, mid 0 while none is.</summary>
		static Dictionary<string, object> SelectBoard(Account a, int gid)
		{
			var d = new Dictionary<string, object>();
			if (gid == SelectGid) d["selgacha"] = new Dictionary<string, object> { { "category", 2 }, { "mid", a.gachaSelect.TryGetValue(gid, out var mid) ? mid : 0 } };
			return d;
		}

		/// <summary>The stamp card: five squares, each 10 coin, checked as stamped; a full card offers its reset.</summary>
		static void GachaStampCard(Account a, Dictionary<string, object> res)
		{
			res["topmsg"] = "Stamp card";
			res["shtmsg"] = a.gachaStamps + "/5";
			res["btmmsg"] = "A multi draw stamps one square.";
			res["stamps"] = Enumerable.Range(1, 5).Select(i => (object)new Dictionary<string, object>
			{
				{ "bonus", new Dictionary<string, object> { { "category", 4 }, { "mid", 0 }, { "num", 10 } } }, { "checked", i <= a.gachaStamps ? 1 : 0 }, { "numstr", i.ToString() },
			}).ToArray();
			if (a.gachaStamps >= 5) res["resetpop"] = new Dictionary<string, object> { { "title", "Stamp card" }, { "maintxt", "Start a new card?" }, { "caution", "The full card is put away." }, { "dsblok", 0 } };
		}

		/// <summary>A drawn character joins the account (as the first ones did), with a new cid.</summary>
		static Dictionary<string, object> GachaChar(Account a, Dictionary<string, object> m)
		{
			int id = a.chars.Count == 0 ? 1 : a.chars.Max(c => Convert.ToInt32(c["id"])) + 1;
			var c = new Dictionary<string, object>
			{
				{ "id", id }, { "cid", id.ToString() }, { "mid", m["id"] }, { "rare", m["rare"] }, { "attr", m["attr"] },
				{ "level", 1 }, { "maxlevel", m["mlv"] }, { "levelmax", m["mlv"] }, { "hp", m["hp"] }, { "offense", m["atk"] },
				{ "defense", m["def"] }, { "agility", m["agi"] }, { "awake", 0 }, { "skslot", 1 }, { "created", id },
				{ "skills", new object[] { m["sk1"] } }, { "pskills", Abilities(m) },
			};
			a.chars.Add(c);
			return c;
		}

		const int EventShopEvid = 1, EventShopCurrency = 3;

		/// <summary>The event shop's lots (event 1): the master's other items, each 15 tickets per master id, two trades at most.</summary>
		static object[] EventLineup(Account a)
		{
			return ((object[])master["item"]).Cast<Dictionary<string, object>>().Where(it => Convert.ToInt32(it["id"]) != EventShopCurrency).Select(it =>
			{
				int mid = Convert.ToInt32(it["id"]);
				string id = "E" + mid;
				return (object)new Dictionary<string, object>
				{
					{ "shop_id", id }, { "evid", EventShopEvid }, { "name", it["name"] }, { "info", it["info"] }, { "setflg", 0 }, { "limit", 2 },
					{ "trade_count", a.eventTrades.TryGetValue(id, out var n) ? n : 0 },
					{ "costs", new object[] { new Dictionary<string, object> { { "category", 1 }, { "mid", EventShopCurrency }, { "num", 15 * mid }, { "sort", 1 } } } },
					{ "icondata", new Dictionary<string, object> { { "category", 1 }, { "mid", mid }, { "num", 1 }, { "name", it["name"] } } },
				};
			}).ToArray();
		}

		// The item box's prizes: item id and how many a full box holds.
		static readonly int[][] ItemBoxPrizes = { new[] { 1, 10 }, new[] { 2, 7 }, new[] { 4, 3 } };

		/// <summary>The item box's summary: tokens are the master's item 3, 10 a draw; prizes left of the box's 20.</summary>
		static Dictionary<string, object> ItemBoxTop(Account a)
		{
			if (a.itemBoxLeft == null) a.itemBoxLeft = ItemBoxPrizes.ToDictionary(p => p[0], p => p[1]);
			return new Dictionary<string, object>
			{
				{ "itemid", 3 }, { "num", 10 }, { "ten_num", 100 }, { "owned", a.itemBoxTokens }, { "evid", 107 }, { "remain_sec", 3 * 86400 },
				{ "boxname", "Box " + a.itemBoxCount }, { "is_share", 0 }, { "total_count", ItemBoxPrizes.Sum(p => p[1]) }, { "remain_count", a.itemBoxLeft.Values.Sum() },
				{ "reset_info", "Box " + a.itemBoxCount }, { "announce_url", "http://app.gameserver.example/game/static/itembox.html" },
			};
		}

		static string ItemName(long mid) { return Record("item", "id", mid)["name"].ToString(); }

		/// <summary>The mystery bag: a box of potions (3 left) and a box of stones (1 left), each named after its item.</summary>
		static void LuckyBox(Account a, Dictionary<string, object> res)
		{
			if (a.bagLeft == null) a.bagLeft = new Dictionary<int, int> { { 1, 3 }, { 4, 1 } };
			res["name"] = "Mystery Bag";
			res["cost_num"] = 40;
			res["diff_price"] = 0;
			res["top_text"] = "One box a bag.";
			res["box_list"] = a.bagLeft.Select(b => (object)new Dictionary<string, object>
			{
				{ "itemid", b.Key }, { "name", ItemName(b.Key) + " box" }, { "info", "Holds " + ItemName(b.Key) + " x1." }, { "count", b.Value }, { "limit", b.Key == 1 ? 3 : 1 },
				{ "bonus_list", new object[] { new Dictionary<string, object> { { "category", 1 }, { "mid", b.Key }, { "num", 1 } } } },
			}).ToArray();
			res["player"] = PlayerData(a);
		}

		static void EventShop(Account a, Dictionary<string, object> res)
		{
			res["shopdata"] = EventLineup(a);
			res["currency"] = new object[] { new Dictionary<string, object> { { "mid", EventShopCurrency }, { "num", a.eventTickets } } };
			res["icon_url_format"] = "http://app.gameserver.example/game/static/item_{0}.png";
			res["player"] = PlayerData(a);
		}

		/// <summary>A history row: what was got (icon's category, mid and name), how many, the price and when.</summary>
		static Dictionary<string, object> History(int type, Dictionary<string, object> icon, int num, int price)
		{
			return new Dictionary<string, object> { { "shop_type", type }, { "category", icon["category"] }, { "mid", icon["mid"] }, { "name", icon["name"] }, { "num", num },
				{ "price", price }, { "tradetime", DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm") } };
		}

		bool GachaAndShops(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			switch (url)
			{
				case "event/itembox":
					res["top_info"] = ItemBoxTop(a);
					return true;
				case "event/itembox/execute":
				{
					// num is the token cost (10 a draw, 100 for ten): refused (status 1) with too few tokens or prizes.
					var top = ItemBoxTop(a);
					int cost = Int(req, "num", 10), draws = cost >= 100 ? 10 : 1;
					if (a.itemBoxTokens < cost || (int)top["remain_count"] < draws) { res["header"] = new Dictionary<string, object> { { "status", 1 } }; return true; }
					a.itemBoxTokens -= cost;
					var won = new List<object>();
					for (int i = 0; i < draws; i++)
					{
						int roll = random.Next(a.itemBoxLeft.Values.Sum());
						int mid = a.itemBoxLeft.First(b => (roll -= b.Value) < 0).Key;
						a.itemBoxLeft[mid]--;
						if (a.items != null) a.items[mid] = (a.items.TryGetValue(mid, out var have) ? have : 0) + 1;
						won.Add(new Dictionary<string, object> { { "category", 1 }, { "mid", mid }, { "num", 1 } });
					}
					res["top_info"] = ItemBoxTop(a);
					res["items"] = won.ToArray();
					res["reset_info"] = "The box can be reset once it is empty.";
					return true;
				}
				case "event/itembox/content":
				{
					var top = ItemBoxTop(a);
					res["count"] = a.itemBoxCount;
					res["remain"] = top["remain_count"];
					res["total"] = top["total_count"];
					res["isreset"] = (int)top["remain_count"] == 0 ? 1 : 0;
					res["reset_btn"] = (int)top["remain_count"] == 0 ? 1 : 0;
					res["btn_text"] = "Reset";
					res["boxname"] = top["boxname"];
					res["reset_info"] = "Reset to box " + (a.itemBoxCount + 1) + "?";
					res["reset_caution"] = "Only an empty box can be reset.";
					res["items"] = ItemBoxPrizes.Select(p => (object)new Dictionary<string, object>
					{
						{ "num", a.itemBoxLeft[p[0]] }, { "limit", p[1] }, { "reset", p[0] == 4 ? 1 : 0 },
						{ "item", new Dictionary<string, object> { { "category", 1 }, { "mid", p[0] }, { "num", 1 } } },
					}).ToArray();
					res["dropdown"] = new object[] { new Dictionary<string, object> { { "count", a.itemBoxCount }, { "name", top["boxname"] } } };
					return true;
				}
				case "event/itembox/reset":
					// Only an empty box is reset (status 1 otherwise): the next box, full again.
					if ((int)ItemBoxTop(a)["remain_count"] > 0) { res["header"] = new Dictionary<string, object> { { "status", 1 } }; return true; }
					a.itemBoxCount++;
					a.itemBoxLeft = null;
					res["top_info"] = ItemBoxTop(a);
					return true;
				case "shop/luckybox":
					LuckyBox(a, res);
					return true;
				case "shop/luckybox/exec":
				{
					// A bag costs 40 coin: one of the boxes still in it, drawn by the counts left; its items join the account.
					LuckyBox(a, res);
					var left = a.bagLeft.Where(b => b.Value > 0).ToList();
					if (a.coin < 40 || left.Count == 0) { res["header"] = new Dictionary<string, object> { { "status", 1 } }; return true; }
					int roll = random.Next(left.Sum(b => b.Value));
					var box = left.First(b => (roll -= b.Value) < 0);
					a.bagLeft[box.Key]--;
					a.coin -= 40;
					if (a.items != null) a.items[box.Key] = (a.items.TryGetValue(box.Key, out var have) ? have : 0) + 1;
					LuckyBox(a, res);
					res["get_box_itemid"] = box.Key;
					res["get_box_name"] = ItemName(box.Key) + " box";
					return true;
				}
				case "shop/darkness":
					// The darkness shop (type 1000): the master's items for coin; trades go through shop/trade.
					res["shoptype"] = 1000;
					res["shopdata"] = ShopLineup(a, 1000).ToArray();
					res["currency"] = a.coin;
					res["shop_endtime"] = DateTime.UtcNow.AddDays(3).ToString("yyyy/MM/dd HH:mm");
					res["shop_title_text"] = "Darkness Shop";
					res["master_text"] = "Welcome, traveller.";
					res["decoration_type"] = 1;
					res["bgid"] = 14;
					res["player"] = PlayerData(a);
					DarknessWelcome(a, res);
					return true;
				case "shop/event":
					res["bgid"] = 14;
					res["banners"] = new object[] { new Dictionary<string, object> { { "evid", EventShopEvid }, { "endtime", DateTimeOffset.UtcNow.AddDays(7).ToUnixTimeSeconds() }, { "url", "http://app.gameserver.example/game/static/evshop_1.png" }, { "locked", 0 } } };
					EventShop(a, res);
					return true;
				case "shop/event/trade":
				{
					// status as ShopResultPopup reads it: 1 success, 2 missing item, 5 too few tickets, 9 limit over.
					int num = Math.Max(1, Int(req, "trade_num", 1));
					string id = Str(req, "shop_id") ?? string.Empty;
					var lot = EventLineup(a).Cast<Dictionary<string, object>>().FirstOrDefault(l => (string)l["shop_id"] == id);
					int status;
					if (lot == null) status = 2;
					else if ((int)lot["trade_count"] + num > (int)lot["limit"]) status = 9;
					else
					{
						int cost = (int)((Dictionary<string, object>)((object[])lot["costs"])[0])["num"] * num;
						if (a.eventTickets < cost) status = 5;
						else
						{
							a.eventTickets -= cost;
							a.eventTrades[id] = (int)lot["trade_count"] + num;
							a.shopHistory.Add(History(3, (Dictionary<string, object>)lot["icondata"], num, cost));
							status = 1;
						}
					}
					res["status"] = status;
					EventShop(a, res);
					return true;
				}
				case "gacha":
					res["gacha_list"] = GachaList(a);
					res["free_coin"] = a.coin;
					res["paid_coin"] = 0;
					res["player"] = PlayerData(a);
					return true;
				case "gacha/execute/confirm":
					return true;
				case "gacha/execute":
				{
					// status (GachaData.EXESTATUS): 0 ok, 1 too little gran, 2 too little coin, 6 table unknown (changed) or no pick made.
					int gid = Int(req, "gid", 0), tid = Int(req, "tid", 0), repeat = Math.Max(1, Int(req, "repeat", 1));
					var g = gachas.FirstOrDefault(x => (int)x[0] == gid);
					var t = g == null ? null : ((int[][])g[2]).FirstOrDefault(x => x[0] == tid);
					int status = 0;
					if (t == null || gid == SelectGid && !a.gachaSelect.ContainsKey(gid)) status = 6;
					else
					{
						int cost = t[3] * repeat;
						if (t[2] == 4 && a.coin < cost) status = 2;
						else if (t[2] == 3 && a.gran < cost) status = 1;
						else
						{
							if (t[2] == 4) a.coin -= cost; else a.gran -= cost;
							a.gachaDraws[tid] = (a.gachaDraws.TryGetValue(tid, out var n) ? n : 0) + repeat;
							var cards = new List<object>();
							for (int i = 0; i < t[4] * repeat; i++)
							{
								int roll = random.Next(GachaTotal());
								var m = gid == SelectGid ? GachaChars().First(c => Convert.ToInt64(c["id"]) == a.gachaSelect[gid]) : GachaChars().First(c => (roll -= GachaWeight(c)) < 0);
								bool isNew = !a.chars.Any(c => Convert.ToInt64(c["mid"]) == Convert.ToInt64(m["id"]));
								var c = GachaChar(a, m);
								cards.Add(new Dictionary<string, object> { { "category", 2 }, { "mid", m["id"] }, { "cid", c["cid"] }, { "fnew", isNew ? 1 : 0 }, { "seed", 1 }, { "frame", 0 } });
							}
							// A multi draw of the Standard Gacha stamps its card (the stamp's bonus: 10 coin).
							if (gid == 1 && t[1] == 2 && a.gachaStamps < 5) { a.gachaStamps++; a.coin += 10; }
							res["param"] = new Dictionary<string, object> { { "cards", cards.ToArray() }, { "gacha_list", GachaList(a) }, { "nextgid", gid } };
							GachaBonus(a, tid, (Dictionary<string, object>)res["param"]);
						}
					}
					res["status"] = status;
					res["free_coin"] = a.coin;
					res["paid_coin"] = 0;
					res["player"] = PlayerData(a);
					return true;
				}
				case "gacha/stamp":
					GachaStampCard(a, res);
					return true;
				case "gacha/stamp/reset":
					// Only a full card is reset (status 1 otherwise); a new card starts empty.
					if (a.gachaStamps < 5) { res["header"] = new Dictionary<string, object> { { "status", 1 } }; return true; }
					a.gachaStamps = 0;
					GachaStampCard(a, res);
					res["resultpop"] = new Dictionary<string, object> { { "title", "Stamp card" }, { "maintxt", "A new card is ready." } };
					return true;
				case "gacha/card_list":
				{
					// A gacha's contents by rarity (mode 0) and its rates (weights out of the total).
					res["gid"] = Int(req, "gid", 1);
					res["mode"] = Int(req, "mode", 0);
					res["directbanner"] = 0;
					res["card_list"] = GachaChars().GroupBy(c => Convert.ToInt32(c["rare"])).OrderByDescending(r => r.Key).Select(r => (object)new Dictionary<string, object>
					{
						{ "rarity", r.Key }, { "cards", r.Select(c => (object)new Dictionary<string, object> { { "category", 2 }, { "mid", c["id"] }, { "num", 1 } }).ToArray() },
					}).ToArray();
					res["rate_info"] = new Dictionary<string, object>
					{
						{ "nms_total", GachaTotal() },
						{ "nms_rates", GachaChars().Select(c => (object)new Dictionary<string, object> { { "id", c["id"] }, { "category", 2 }, { "mid", c["id"] }, { "rate", GachaWeight(c) }, { "mark", 0 } }).ToArray() },
					};
					// The pick of a select gacha (mode 2), mid 0 while none is picked.
					if (Int(req, "mode", 0) == 2) res["selected"] = new Dictionary<string, object> { { "category", 2 }, { "mid", a.gachaSelect.TryGetValue(Int(req, "gid", 1), out var sel) ? sel : 0 } };
					return true;
				}
				case "gacha/select":
				{
					long mid = Int(req, "mid", 0);
					if (GachaChars().Any(c => Convert.ToInt64(c["id"]) == mid)) a.gachaSelect[Int(req, "gid", 0)] = mid;
					res["mid"] = a.gachaSelect.TryGetValue(Int(req, "gid", 0), out var m2) ? m2 : 0;
					return true;
				}
				case "shop/top":
					res["item_status"] = 1; res["coin_status"] = 1; res["gem_status"] = 1; res["ore_status"] = 1;
					res["medal_status"] = 1; res["piece_status"] = 1; res["pack_status"] = 1; res["event_remain"] = 0;
					return true;
				case "shop":
				{
					int type = Int(req, "shop_type", 2);
					res["shopdata"] = ShopLineup(a, type).ToArray();
					res["currency"] = ShopMoney(a, type);
					res["player"] = PlayerData(a);
					return true;
				}
				case "shop/trade":
				{
					// status as ShopResultPopup reads it: 1 success, 2 missing item, 4 too little coin, 5 too little trade item, 9 limit over.
					int type = Int(req, "shop_type", 2), num = Math.Max(1, Int(req, "trade_num", 1));
					string id = Str(req, "shop_id") ?? string.Empty;
					var row = ShopLineup(a, type).FirstOrDefault(r => r["shop_id"].ToString() == id);
					int status;
					if (row == null) status = 2;
					else if ((int)row["limit"] > 0 && (int)row["trade_count"] + num > (int)row["limit"]) status = 9;
					else
					{
						int cost = (int)row["trade_price"] * num;
						if (ShopMoney(a, type) < cost) status = coinShops.Contains(type) ? 4 : 5;
						else
						{
							if (coinShops.Contains(type)) a.coin -= cost; else a.shopCurrency[type] = ShopMoney(a, type) - cost;
							a.tradeCounts[id] = (a.tradeCounts.TryGetValue(id, out var n) ? n : 0) + num;
							var icon = (Dictionary<string, object>)row["icondata"];
							if (a.items != null) a.items[Convert.ToInt64(icon["mid"])] = (a.items.TryGetValue(Convert.ToInt64(icon["mid"]), out var have) ? have : 0) + (int)icon["num"] * num;
							a.shopHistory.Add(History(type, icon, (int)icon["num"] * num, cost));
							status = 1;
						}
					}
					res["status"] = status;
					res["shopdata"] = ShopLineup(a, type).ToArray();
					res["currency"] = ShopMoney(a, type);
					res["player"] = PlayerData(a);
					return true;
				}
				case "shop/history":
				{
					// The trades of one shop type, newest first, and the stones held (the stand-in keeps no free ones).
					int type = Int(req, "shop_type", 1);
					res["history"] = a.shopHistory.Where(h => (int)h["shop_type"] == type).Reverse().Cast<object>().ToArray();
					res["num_paid"] = a.coin;
					res["num_free"] = 0;
					return true;
				}
				case "shop/stone":
					res["products"] = stones.Select(s => s[0]).ToArray();
					res["shopdata"] = stones.Select((s, i) => (object)new Dictionary<string, object>
					{
						{ "shop_id", "S" + (i + 1) }, { "product_id", s[0] }, { "name", s[1] + " stones" }, { "num", s[1] }, { "trade_price", s[2] },
						{ "trade_type", 4 }, { "limit", 0 }, { "trade_count", 0 }, { "setflg", 0 },
						{ "icondata", new Dictionary<string, object> { { "category", 4 }, { "mid", 0 }, { "num", s[1] }, { "name", s[1] + " stones" } } },
					}).ToArray();
					if (a.age != 0) res["age"] = a.age;
					return true;
				case "shop/stone/check":
				{
					// 1 OK; 3 count limit for an unknown shop id (ShopData.CHECK_STATUS).
					int i = Int(new Dictionary<string, object> { { "n", (Str(req, "shop_id") ?? "").TrimStart('S') } }, "n", 0) - 1; if (i >= stones.Length) i = -1;
					if (Int(req, "age", 0) != 0) a.age = Int(req, "age", 0);
					if (i >= 0) a.stoneChecked.Add((string)stones[i][0]);
					res["status"] = i >= 0 ? 1 : 3;
					return true;
				}
				case "shop/stone/purchase":
				{
					// The receipt's Payload names the product; only a checked product is credited. status 0 ok, 2 bad receipt.
					string receipt = Str(req, "receipt") ?? string.Empty;
					var stone = stones.FirstOrDefault(s => receipt.Contains("\"Payload\":\"" + s[0] + "\"") && a.stoneChecked.Contains((string)s[0]));
					if (stone != null)
					{
						a.stoneChecked.Remove((string)stone[0]);
						a.coin += (int)stone[1];
						a.shopHistory.Add(History(1, new Dictionary<string, object> { { "category", 4 }, { "mid", 0 }, { "name", stone[1] + " stones" } }, (int)stone[1], (int)stone[2]));
					}
					res["status"] = stone != null ? 0 : 2;
					res["player"] = PlayerData(a);
					return true;
				}
				case "colosseum/treasure":
				{
					// The first visit shows the tickets (status 1); once they have been seen the drawing is announced (status 2),
					// the player's first ticket holding the first prize.
					if (a.treasureTickets == null) a.treasureTickets = new List<string> { (a.uid % 1000).ToString("000") + "101", (a.uid % 1000).ToString("000") + "102", (a.uid % 1000).ToString("000") + "103" };
					a.treasureVisits++;
					res["status"] = a.treasureVisits > 1 ? 2 : 1;
					res["owned"] = a.treasureTickets.Count;
					res["maxnum"] = 300;
					res["publish_date"] = "2026/12/31";
					res["ticket_list"] = a.treasureTickets.Select(t => (object)new Dictionary<string, object> { { "number", t } }).ToArray();
					var winner = new Dictionary<string, object>
					{
						{ "uid", a.uid.ToString() }, { "uname", a.name }, { "title1", a.title1 }, { "title2", a.title2 }, { "number", a.treasureTickets[0] },
						{ "favorite", new Dictionary<string, object> { { "mid", 1001 }, { "attr", 1 }, { "awake", 0 } } },
					};
					res["god_prize_list"] = new object[0];
					res["first_prize_list"] = new object[] { winner };
					return true;
				}
				case "colosseum/treasure/confirm":
					res["reward_list"] = new object[] { new Dictionary<string, object> { { "category_name", "1st prize" }, { "num", 1 }, { "rewards", new object[] { "1000 gran" } } } };
					res["total"] = 1000;
					res["unit"] = "gran";
					res["is_received"] = a.treasureReceived ? 1 : 0;
					return true;
				case "colosseum/treasure/recieve":
					res["result_list"] = new object[] { a.treasureReceived ? "Already received." : "Received 1000 gran." };
					if (!a.treasureReceived) { a.treasureReceived = true; a.gran += 1000; }
					res["player"] = PlayerData(a);
					return true;
				case "home/title":
					res["title1"] = a.title1;
					res["title2"] = a.title2;
					res["titles"] = a.titles.Select(t => (object)new Dictionary<string, object> { { "tid", t.Key }, { "num", t.Value } }).ToArray();
					return true;
				case "home/title/purchase":
				{
					// Bought with gran when it covers the price and the title is not owned yet; status 1 ok, 0 refused.
					long tid = Int(req, "tid", 0);
					var t = ((object[])master["title"]).Cast<Dictionary<string, object>>().FirstOrDefault(r => Convert.ToInt64(r["tid"]) == tid);
					int price = t == null ? 0 : Convert.ToInt32(t["price"]);
					bool ok = t != null && price > 0 && !a.titles.ContainsKey(tid) && a.gran >= price;
					if (ok) { a.gran -= price; a.titles[tid] = 1; }
					res["status"] = ok ? 1 : 0;
					res["player"] = PlayerData(a);
					return true;
				}
				case "home/title/select":
				{
					int front = Int(req, "front", a.title1), back = Int(req, "back", a.title2);
					if (front == 0 || a.titles.ContainsKey(front)) a.title1 = front;
					if (back == 0 || a.titles.ContainsKey(back)) a.title2 = back;
					res["title1"] = a.title1;
					res["title2"] = a.title2;
					res["player"] = PlayerData(a);
					return true;
				}
			}
			return false;
		}

		/// <summary>What a shop's prices are paid with: coin for purchase-type shops, else that shop's currency (50 to start).</summary>
		static int ShopMoney(Account a, int type)
		{
			if (coinShops.Contains(type)) return a.coin;
			return a.shopCurrency.TryGetValue(type, out var n) ? n : (a.shopCurrency[type] = 50);
		}

		/// <summary>A shop's lineup: the master items, one row each, priced 10 per mid, three trades at most.</summary>
		static List<Dictionary<string, object>> ShopLineup(Account a, int type)
		{
			return ((object[])master["item"]).Cast<Dictionary<string, object>>().Select(it =>
			{
				long mid = Convert.ToInt64(it["id"]);
				string id = type + "-" + mid;
				return new Dictionary<string, object>
				{
					{ "shop_id", id }, { "name", it["name"] }, { "info", it["info"] }, { "setflg", 0 }, { "trade_type", coinShops.Contains(type) ? 4 : 1 },
					{ "trade_price", (int)mid * 10 }, { "trade_id", mid }, { "limit", 3 }, { "trade_count", a.tradeCounts.TryGetValue(id, out var n) ? n : 0 },
					{ "icondata", new Dictionary<string, object> { { "category", 1 }, { "mid", mid }, { "num", 1 }, { "name", it["name"] } } },
				};
			}).ToList();
		}
	}
}
