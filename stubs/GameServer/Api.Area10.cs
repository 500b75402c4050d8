// Stand-in for the game server (area 10: gacha, shop, titles and lotteries): shop/*, shop/stone/*, home/title/*, colosseum/treasure/*.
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
		public int age;
		/// <summary>Lottery (colosseum/treasure): the ticket numbers held, visits to the lottery, whether the prize was received.</summary>
		public List<string> treasureTickets;
		public int treasureVisits;
		public bool treasureReceived;
	}

	public partial class Api
	{
		// Shop types whose prices are paid in coin (ShopData.Utility.isPurchaseType): 1 coin, 2 item, 8 pack, 1000 darkness.
		static readonly int[] coinShops = { 1, 2, 8, 1000 };
		// The currency stones sold in shop/stone: product id, stones, price (yen).
		static readonly object[][] stones = { new object[] { "stone_10", 10, 120 }, new object[] { "stone_50", 50, 600 } };

		bool Area10(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			switch (url)
			{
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
							status = 1;
						}
					}
					res["status"] = status;
					res["shopdata"] = ShopLineup(a, type).ToArray();
					res["currency"] = ShopMoney(a, type);
					res["player"] = PlayerData(a);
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
