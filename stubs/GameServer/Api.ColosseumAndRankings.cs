// Stand-in for the game server's colosseum, rate battle and ranking urls: the arena's top, tickets, entries, battles, records and favourites; rate battles; rankings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Colosseum state: tickets, energy, class points and wins, kept for the session.</summary>
		public int colTickets = 3, colEnergy = 0, colPoint = 0, colWins = 0, colLoses = 0, colSwins = 0, colSwinsMax = 0, colClass = 1011, colLastPid = 1;
		/// <summary>Battles fought (newest last): no, win, opponent uid, points.</summary>
		public readonly List<Dictionary<string, object>> colHistory = new List<Dictionary<string, object>>();
		/// <summary>Battle numbers kept as favourites (at most 3), and which are public.</summary>
		public readonly List<int> colFavorites = new List<int>();
		public readonly HashSet<int> colFavoriteOpen = new HashSet<int>();
		public int rateWins = 0, rateLoses = 0, rate = 1500, rateMax = 1500, rateSwins = 0, rateSwinsMax = 0;
		public readonly List<Dictionary<string, object>> rateHistory = new List<Dictionary<string, object>>();
		/// <summary>The opponent of the last rate battle match (0: no room held), and a settled battle's result not yet shown.</summary>
		public long rateRoomUid;
		public Dictionary<string, object> rateResult;
		/// <summary>SHINOU (battalion) event state: event points, tickets, wins, losses and the leader's challenges left.</summary>
		public int shPoint = 0, shTickets = 3, shWins = 0, shLoses = 0, shTopCount = 3;
	}

	public partial class Api
	{
		const int ColTicketPrice = 5, ColFavoriteMax = 3, ColNeedPt = 100, ShGroupPt = 100, ClassupGran = 100;
		/// <summary>The SHINOU event points of the stand-in's opponents (the first leads the event).</summary>
		static readonly int[] shOpponentPoints = { 500, 200, 100 };

		/// <summary>The SHINOU group an account's event points reach (one group every ShGroupPt points).</summary>
		static string ShGroup(Account a)
		{
			return "shinou_rank_" + (1 + a.shPoint / ShGroupPt);
		}

		/// <summary>The account's place in the SHINOU event by points (0: no points yet, unranked).</summary>
		static int ShRank(Account a)
		{
			return a.shPoint <= 0 ? 0 : 1 + shOpponentPoints.Count(p => p > a.shPoint);
		}

		/// <summary>
		/// A colosseum battle's experience for the player: a rank up when exp reaches expmax (the next rank needs 50 more,
		/// and raises quest points, friends and characters held). Answers the result's user_result.
		/// </summary>
		static Dictionary<string, object> ColUserResult(Account a, int gain)
		{
			var res = new Dictionary<string, object> { { "money", 0 }, { "prev_level", a.level }, { "prev_exp", a.exp }, { "prev_exp_max", a.expmax },
				{ "before_qptmax", a.qptmax }, { "before_friendmax", a.friendLimit }, { "before_charamax", a.cardLimit } };
			for (a.exp += gain; a.exp >= a.expmax; )
			{
				a.exp -= a.expmax;
				a.expmax += 50;
				a.level++;
				a.qptmax++;
				a.friendLimit++;
				a.cardLimit += 5;
			}
			res["next_level"] = a.level; res["next_exp"] = a.exp; res["next_exp_max"] = a.expmax;
			res["after_qptmax"] = a.qptmax; res["after_friendmax"] = a.friendLimit; res["after_charamax"] = a.cardLimit;
			return res;
		}
		static readonly string[] colGroups = { "F", "E", "D", "C", "B", "A", "S" };

		/// <summary>The stand-in's opponents: uid, name, rank, the leader card's mid.</summary>
		static readonly object[][] colOpponents =
		{
			new object[] { 200001L, "Rival A", 8, 1002L },
			new object[] { 200002L, "Rival B", 25, 1003L },
			new object[] { 200003L, "Rival C", 40, 1005L },
		};

		static Dictionary<string, object> ColClass(int classId)
		{
			int group = classId / 10 - 101;
			string g = colGroups[Math.Max(0, Math.Min(group, colGroups.Length - 1))];
			return new Dictionary<string, object> { { "group_id", classId / 10 }, { "group_name", g }, { "class_id", classId }, { "class_name", g + ((classId - 1) % 5 + 1) } };
		}

		static Dictionary<string, object> ColCard(long mid)
		{
			var m = Record("character", "id", mid);
			return new Dictionary<string, object> { { "mid", mid }, { "rare", m["rare"] }, { "attr", m["attr"] }, { "awake", 0 }, { "level", 1 } };
		}

		static Dictionary<string, object> ColOpponent(object[] o)
		{
			var card = ColCard((long)o[3]);
			return new Dictionary<string, object>(card) { { "uid", o[0] }, { "name", o[1] }, { "rank", o[2] }, { "title1", 1 }, { "title2", 0 }, { "friend", 0 }, { "bpt", 100 * (int)o[2] }, { "type", 0 }, { "mainpid", 1 } };
		}

		Dictionary<string, object> ColSelf(Account a)
		{
			var fav = a.chars.FirstOrDefault(c => c["cid"].ToString() == a.favcid) ?? a.chars.FirstOrDefault();
			var me = fav != null ? ColCard(Convert.ToInt64(fav["mid"])) : new Dictionary<string, object>();
			me["uid"] = a.uid; me["name"] = a.name; me["rank"] = a.level; me["title1"] = a.title1; me["title2"] = a.title2;
			return me;
		}

		/// <summary>The account's parties in the form the colosseum reads (chars with hp/atk/def/agi and skill ids).</summary>
		List<object> ColParties(Account a)
		{
			var res = new Dictionary<string, object>();
			Home(a, res);
			var list = new List<object>();
			foreach (Dictionary<string, object> p in (object[])res["parties"])
			{
				var chars = ((object[])p["chars"]).Cast<Dictionary<string, object>>().Select(c => (object)new Dictionary<string, object>
				{
					{ "cid", c["cid"] }, { "mid", c["mid"] }, { "rare", c["rare"] }, { "attr", c["attr"] }, { "awake", c["awake"] }, { "level", c["level"] },
					{ "hp", c["hp"] }, { "atk", c["offense"] }, { "def", c["defense"] }, { "agi", c["agility"] }, { "skills", c["skills"] }, { "pskills", c["pskills"] },
				}).ToArray();
				list.Add(new Dictionary<string, object> { { "pid", p["pid"] }, { "name", p["name"] }, { "bpt", p["bpt"] }, { "chars", chars } });
			}
			return list;
		}

		Dictionary<string, object> ColHistoryRecord(Account a, Dictionary<string, object> h)
		{
			var opp = colOpponents.First(o => (long)o[0] == Convert.ToInt64(h["uid"]));
			return new Dictionary<string, object>
			{
				{ "no", h["no"] }, { "win", h["win"] }, { "pickup", a.colFavorites.Contains((int)h["no"]) ? 1 : 0 }, { "rate", h["pt"] }, { "total_damage", h["damage"] },
				{ "total_turn", h["turn"] }, { "rectime", 0 }, { "group_name", ColClass(a.colClass)["group_name"] }, { "left", ColSelf(a) }, { "right", ColOpponent(opp) },
			};
		}

		/// <summary>The player's first member against the opponent's leader card (a character).</summary>
		Dictionary<string, object> ColBattle(Account a, Dictionary<string, object> enemy, bool win)
		{
			var battle = BattleOf(a, enemy.TryGetValue("mid", out var mid) ? Convert.ToInt64(mid) : 1001, win);
			((Dictionary<string, object>)((object[])battle["enemies"])[0])["type"] = 1;
			battle["enemy_info"] = new Dictionary<string, object> { { "uid", enemy["uid"].ToString() }, { "name", enemy["name"] }, { "rank", enemy["rank"].ToString() }, { "bpt", enemy["bpt"].ToString() }, { "title1", 1 }, { "title2", 0 } };
			return battle;
		}

		bool ColosseumAndRankings(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			switch (url)
			{
				case "colosseum/top":
				{
					foreach (var kv in ColClass(a.colClass)) res[kv.Key] = kv.Value;
					int total = a.colWins + a.colLoses;
					res["now_pt"] = a.colPoint; res["need_pt"] = ColNeedPt;
					res["win"] = a.colWins; res["win_rate"] = total == 0 ? 0f : a.colWins * 100f / total; res["swins"] = a.colSwins;
					res["random_pt"] = 0; res["select_pt"] = 1;
					res["energy"] = a.colEnergy; res["energy_flg"] = 0;
					res["ticket_num"] = a.colTickets; res["ticket_price"] = ColTicketPrice;
					res["favorite_max"] = a.colFavorites.Count >= ColFavoriteMax ? 1 : 0;
					res["navi_id"] = 11;
					res["naviact"] = new object[0];
					res["voice"] = new Dictionary<string, object> { { "ranking", "11_710" }, { "record", "11_711" } };
					if (Int(req, "evid", 0) != 0)
					{
						// The SHINOU event: its own tickets and wins, the account's points, place and group, and the leader with the challenges left.
						int shTotal = a.shWins + a.shLoses;
						res["ticket_num"] = a.shTickets; res["win"] = a.shWins; res["win_rate"] = shTotal == 0 ? 0f : a.shWins * 100f / shTotal; res["swins"] = 0;
						res["ev_num"] = 1; res["ev_period"] = "1/1 - 1/31"; res["ev_point"] = a.shPoint; res["ev_rank"] = ShRank(a);
						res["ev_type"] = 3; res["ev_subtype"] = Int(req, "evid", 0).ToString(); res["evgname"] = ShGroup(a);
						var top = ColOpponent(colOpponents[0]);
						top["uid"] = colOpponents[0][0].ToString(); top["point"] = shOpponentPoints[0]; top["count"] = a.shTopCount; top["gname"] = string.Empty; top["favcard"] = ColCard((long)colOpponents[0][3]);
						res["top_user"] = top;
					}
					return true;
				}
				case "colosseum/buy_ticket":
					// A ticket costs ColTicketPrice coins; too few coins answers status 1 (the client opens the shop).
					if (a.coin < ColTicketPrice)
					{
						res["status"] = 1;
						return true;
					}
					a.coin -= ColTicketPrice;
					a.colTickets++;
					res["status"] = 0;
					res["ticket_num"] = a.colTickets;
					res["player"] = PlayerData(a);
					return true;
				case "colosseum/entry/select":
				case "colosseum/entry/random":
					res["users"] = colOpponents.Select(o => (object)ColOpponent(o)).ToArray();
					res["parties"] = ColParties(a).ToArray();
					res["pid"] = a.colLastPid;
					res["ticket_num"] = a.colTickets;
					res["energy"] = a.colEnergy;
					res["energy_flg"] = 0;
					res["message"] = "1 ticket is used.";
					if (Int(req, "evid", 0) != 0)
					{
						// The SHINOU entry: the account's battalion and the event's tickets.
						var bn = new Dictionary<string, object>();
						Parties("party/battalion", a, new Dictionary<string, object>(), bn);
						res["bnparties"] = bn["bnparties"];
						res["lastusepgid"] = 1;
						res["ticket_num"] = a.shTickets;
					}
					return true;
				case "colosseum/battle":
				{
					if (Str(req, "type") == "shinou") return ShinouBattle(a, req, res);
					// One battle uses a ticket (or energy when out of tickets); none left: no battle, status 1.
					if (a.colTickets <= 0 && a.colEnergy <= 0)
					{
						res["status"] = 1;
						return true;
					}
					if (a.colTickets > 0) a.colTickets--; else a.colEnergy--;
					long uid = long.TryParse(Str(req, "uid"), out long u) ? u : (long)colOpponents[a.colHistory.Count % colOpponents.Length][0];
					var opp = colOpponents.FirstOrDefault(o => (long)o[0] == uid) ?? colOpponents[0];
					a.colLastPid = Int(req, "pid", a.colLastPid);
					// The stand-in's rule: the player beats opponents of lower rank than twice their own level plus ten.
					bool win = (int)opp[2] < a.level * 2 + 10;
					int pt = win ? 30 : 5, before = a.colClass;
					if (win) { a.colWins++; a.colSwins++; a.colSwinsMax = Math.Max(a.colSwinsMax, a.colSwins); } else { a.colLoses++; a.colSwins = 0; }
					a.colPoint += pt;
					// The class goes up on a win that fills the bar (the result plays the class-up after a win only); a loss waits at the top.
					if (win && a.colPoint >= ColNeedPt) { a.colPoint -= ColNeedPt; a.colClass = a.colClass % 10 == 5 ? (a.colClass / 10 + 1) * 10 + 1 : a.colClass + 1; }
					int no = a.colHistory.Count + 1;
					a.colHistory.Add(new Dictionary<string, object> { { "no", no }, { "win", win ? 1 : 0 }, { "uid", uid }, { "pt", pt }, { "damage", win ? 1200 : 300 }, { "turn", 5 } });
					res["status"] = 0;
					res["battle"] = ColBattle(a, ColOpponent(opp), win);
					res["win"] = win ? 1 : 0;
					res["swins"] = a.colSwins;
					res["navi_id"] = 11;
					res["result_type"] = win ? 1 : 0;
					var classResult = new Dictionary<string, object> { { "point_get", pt }, { "point_current", a.colPoint }, { "point_max", ColNeedPt }, { "info_before", ColClass(before) }, { "info_after", ColClass(a.colClass) } };
					if (before != a.colClass)
					{
						// A class up gives ClassupGran gran.
						a.gran += ClassupGran;
						classResult["classup_bonus"] = new Dictionary<string, object> { { "category", 3 }, { "type", 0 }, { "mid", 0 }, { "num", ClassupGran }, { "name", "Gran" } };
					}
					res["class_result"] = classResult;
					res["user_result"] = ColUserResult(a, win ? 60 : 20);
					res["ticket_num"] = a.colTickets;
					res["energy"] = a.colEnergy;
					return true;
				}
				case "colosseum/history":
				case "colosseum/movie":
					res["history"] = Enumerable.Reverse(a.colHistory).Select(h => (object)ColHistoryRecord(a, h)).ToArray();
					res["rest_favorite"] = ColFavoriteMax - a.colFavorites.Count;
					return true;
				case "colosseum/replay":
				case "colosseum/favorite/replay":
				{
					int no = Int(req, "battle_no", Int(req, "no", 0));
					var h = a.colHistory.FirstOrDefault(x => (int)x["no"] == no);
					if (h == null) { res["status"] = 1; return true; }
					var opp = colOpponents.First(o => (long)o[0] == Convert.ToInt64(h["uid"]));
					res["status"] = 0;
					res["battle"] = ColBattle(a, ColOpponent(opp), (int)h["win"] == 1);
					return true;
				}
				case "colosseum/favorite/update":
				{
					// status 1: kept; 0: already kept. The slots left come back in rest_favorite.
					int no = Int(req, "battle_no", 0);
					bool known = a.colHistory.Any(x => (int)x["no"] == no);
					if (!known || a.colFavorites.Contains(no) || a.colFavorites.Count >= ColFavoriteMax) res["status"] = 0;
					else
					{
						a.colFavorites.Add(no);
						if (Int(req, "open_flg", 0) == 1) a.colFavoriteOpen.Add(no);
						res["status"] = 1;
					}
					res["rest_favorite"] = ColFavoriteMax - a.colFavorites.Count;
					return true;
				}
				case "colosseum/favorite":
				{
					// Always three slots; an empty one has register_flg 0.
					var list = new List<object>();
					for (int i = 0; i < ColFavoriteMax; i++)
					{
						if (i < a.colFavorites.Count)
						{
							var h = a.colHistory.First(x => (int)x["no"] == a.colFavorites[i]);
							var rec = ColHistoryRecord(a, h);
							list.Add(new Dictionary<string, object>
							{
								{ "no", h["no"] }, { "register_flg", 1 }, { "rectime", 0 }, { "group_id", ColClass(a.colClass)["group_id"] }, { "group_name", rec["group_name"] },
								{ "total_damage", h["damage"] }, { "turn_num", h["turn"] }, { "open_status", a.colFavoriteOpen.Contains(a.colFavorites[i]) ? 1 : 0 }, { "save_status", 1 },
								{ "user_list", new object[] { With(ColSelf(a), "type", 0), With((Dictionary<string, object>)rec["right"], "type", 1) } },
							});
						}
						else list.Add(new Dictionary<string, object> { { "no", 0 }, { "register_flg", 0 }, { "user_list", new object[0] } });
					}
					res["favorite_list"] = list.ToArray();
					return true;
				}
				case "colosseum/favorite/delete":
					a.colFavorites.Remove(Int(req, "no", 0));
					return true;
				case "colosseum/favorite/open":
					if (Int(req, "open_flg", 0) == 1) a.colFavoriteOpen.Add(Int(req, "no", 0)); else a.colFavoriteOpen.Remove(Int(req, "no", 0));
					return true;
				case "colosseum/record":
				{
					var cls = ColClass(a.colClass);
					int total = a.colWins + a.colLoses;
					res["user_name"] = a.name; res["rank"] = a.level; res["title1"] = a.title1; res["title2"] = a.title2;
					res["group_name"] = cls["group_name"]; res["class_name"] = cls["class_name"]; res["class_pt"] = a.colPoint;
					res["win"] = a.colWins; res["win_rate"] = total == 0 ? 0f : a.colWins * 100f / total; res["swins_max"] = a.colSwinsMax;
					res["dmg_max"] = a.colHistory.Count == 0 ? 0 : a.colHistory.Max(h => (int)h["damage"]);
					res["leader"] = ColSelf(a);
					res["attrpt_list"] = new object[0];
					if (Int(req, "evid", 0) != 0)
					{
						res["win"] = a.shWins; res["evpoint"] = a.shPoint; res["evrank"] = ShRank(a); res["battle_num"] = a.shWins + a.shLoses;
						res["win_rate"] = a.shWins + a.shLoses == 0 ? 0f : a.shWins * 100f / (a.shWins + a.shLoses);
					}
					return true;
				}
				case "ranking":
				{
					var users = RankingUsers(a);
					res["mcplist"] = users.ToArray();
					res["wcpuser"] = users[0];
					res["dcpuser"] = users[0];
					res["ruser"] = users[0];
					res["mtopuser"] = new Dictionary<string, object> { { "category", 1 }, { "type", 13 }, { "data", users[0] } };
					res["elist"] = new object[0];
					res["eglist"] = new object[0];
					res["flg_sk"] = 0; res["flg_av"] = 0; res["flg_rbs"] = 0;
					return true;
				}
				case "ranking/category/top":
				case "ranking/category/mine":
				case "ranking/category/detail":
				case "ranking/category/rookie":
				{
					// The colosseum wins ranking of the stand-in's players and this one, for the asked category and term.
					var users = RankingUsers(a);
					// Year and month 0 ask for the current term; the terms kept are this month's.
					var today = new Dictionary<string, object> { { "year", DateTime.Now.Year }, { "month", DateTime.Now.Month } };
					var day = Int(req, "year", 0) == 0 ? today : new Dictionary<string, object> { { "year", Int(req, "year", 0) }, { "month", Int(req, "month", 1) } };
					res["category"] = Int(req, "category", 1); res["type"] = Int(req, "type", 1); res["sub_type"] = Str(req, "sub_type") ?? "0"; res["sub_name"] = string.Empty;
					res["today"] = today; res["select_day"] = day; res["term_list"] = new object[] { today };
					res["type_list"] = new object[0]; res["event_list"] = new object[0];
					res["my_data"] = users.Cast<Dictionary<string, object>>().First(u => u["uid"].ToString() == a.uid.ToString());
					res["user_list"] = users.ToArray();
					res["status"] = 0; res["evid"] = Str(req, "evid") ?? "0";
					res["banner"] = new Dictionary<string, object> { { "type", 0 }, { "url", string.Empty }, { "jump", string.Empty } };
					return true;
				}
				case "ranking/guild/inside":
				{
					// The members of the player's guild ranked by colosseum wins; outside a guild: status 1 and its message.
					var g = GuildOf(a);
					if (g == null)
					{
						res["status"] = 1;
						res["stsmsg"] = "You are not in a guild.";
						return true;
					}
					var rows = g.members.Select(GuildUser).Where(u => u != null).OrderByDescending(u => u.colWins).Select((u, i) => (object)new Dictionary<string, object>
					{
						{ "uid", u.uid.ToString() }, { "uname", u.name }, { "level", u.level }, { "score", u.colWins }, { "favorite", FavCard(u) }, { "rank", i + 1 },
						{ "title1", u.title1 }, { "title2", u.title2 }, { "gname", g.name }, { "pt_name", "wins" },
					}).ToList();
					res["status"] = 0;
					res["evid"] = Str(req, "evid") ?? "0";
					res["banner"] = new Dictionary<string, object> { { "type", 0 }, { "url", string.Empty }, { "jump", string.Empty } };
					res["user_list"] = rows.ToArray();
					res["my_data"] = rows.Cast<Dictionary<string, object>>().First(r => r["uid"].ToString() == a.uid.ToString());
					return true;
				}
				case "ranking/event/announce":
					res["url"] = "http://app.gameserver.example/game/static/ranking_event_announce.html";
					return true;
				case "rate":
					res["interval"] = 5;
					res["navi"] = new Dictionary<string, object> { { "navi_id", 11 }, { "pos", "0" }, { "actions", new object[0] } };
					res["rateinfo"] = RateInfo(a);
					res["topusers"] = colOpponents.Select(o => (object)RateUser(o)).ToArray();
					res["pid"] = a.colLastPid;
					res["swininfo"] = a.rateSwins > 1 ? a.rateSwins + " wins in a row" : string.Empty;
					return true;
				case "rate/ranking":
					res["mydata"] = new Dictionary<string, object> { { "uid", a.uid.ToString() }, { "name", a.name }, { "rate", a.rate }, { "rank", 0 } };
					res["ranking"] = colOpponents.Select(o => (object)RateUser(o)).ToArray();
					return true;
				case "rate/record":
					res["win"] = a.rateWins; res["lose"] = a.rateLoses; res["max_rate"] = a.rateMax; res["max_swins"] = a.rateSwinsMax;
					return true;
				case "rate/reward":
					res["rewards"] = new object[]
					{
						new Dictionary<string, object> { { "stage", 1 }, { "bonuses", new object[] { new Dictionary<string, object> { { "category", 1 }, { "mid", 1 }, { "num", 1 }, { "name", "Item 1" } } } }, { "plates", new object[0] } },
						new Dictionary<string, object> { { "stage", 2 }, { "bonuses", new object[0] }, { "plates", new object[] { "plate_2" } } },
					};
					res["info"] = "Rewards are given at the end of the season.";
					return true;
				case "rate/history":
				case "rate/tophistory":
					res["hists"] = Enumerable.Reverse(a.rateHistory).Cast<object>().ToArray();
					return true;
				case "rate/replay":
				{
					var h = a.rateHistory.FirstOrDefault(x => (int)x["no"] == Int(req, "no", 0));
					res["status"] = h == null ? 1 : 0;
					if (h != null) res["battle"] = ColBattle(a, (Dictionary<string, object>)h["right"], (int)h["win"] == 1);
					return true;
				}
				case "rate/result":
					// The settled battle's result, once.
					res["rcode"] = a.rateResult == null ? 6 : 0;
					if (a.rateResult != null) res["result"] = a.rateResult;
					a.rateResult = null;
					return true;
				case "rate/matching":
				{
					if (a.rateRoomUid != 0)
					{
						// The room matched before was never fought by the client (src has no room panel); the stand-in settles it now
						// and answers RCODE.RESULT (8): the client then asks rate/result for it.
						RateSettle(a);
						res["rcode"] = 8;
						res["err_info"] = "The result of your last battle is in.";
						return true;
					}
					// A match with the waiting player whose rate is nearest the account's; the room is kept for the session.
					var opp = colOpponents.OrderBy(o => Math.Abs(1500 + 10 * (int)o[2] - a.rate)).First();
					a.rateRoomUid = (long)opp[0];
					var me = ColSelf(a);
					res["rcode"] = 0;
					res["status"] = new Dictionary<string, object>
					{
						{ "roomsts", 1 }, { "mattime", 0 }, { "remain", 30 }, { "vsdata", RateUser(opp) },
						{ "mydata", new Dictionary<string, object> { { "uid", a.uid.ToString() }, { "name", a.name }, { "level", a.level }, { "rate", a.rate }, { "stage", 1 },
							{ "title1", a.title1 }, { "title2", a.title2 }, { "favcard", new Dictionary<string, object> { { "uid", a.uid.ToString() }, { "mid", me.TryGetValue("mid", out var mid) ? mid : 0 }, { "attr", me.TryGetValue("attr", out var at) ? at : 0 }, { "awake", 0 } } } } },
					};
					return true;
				}
			}
			return false;
		}

		/// <summary>A SHINOU battle (type "shinou"): an event ticket each; uid names the leader when challenged (refused with no challenges left).
		/// Points: a win 40 (the leader 100), a loss 10; every ShGroupPt points the group goes up (the result's group action).</summary>
		bool ShinouBattle(Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			long uid = long.TryParse(Str(req, "uid"), out long u) ? u : 0;
			bool top = uid == (long)colOpponents[0][0];
			if (a.shTickets <= 0 || (top && a.shTopCount <= 0))
			{
				res["status"] = 1;
				return true;
			}
			a.shTickets--;
			if (top) a.shTopCount--;
			var opp = top ? colOpponents[0] : colOpponents[(a.shWins + a.shLoses) % colOpponents.Length];
			bool win = (int)opp[2] < a.level * 2 + 10;
			int ep = win ? (top ? 100 : 40) : 10;
			string before = ShGroup(a);
			a.shPoint += ep;
			if (win) a.shWins++; else a.shLoses++;
			res["status"] = 0;
			res["battle"] = ColBattle(a, ColOpponent(opp), win);
			res["win"] = win ? 1 : 0;
			res["navi_id"] = 11;
			res["result_type"] = win ? 1 : 0;
			res["user_result"] = ColUserResult(a, win ? 60 : 20);
			res["ticket_num"] = a.shTickets;
			res["evpoint"] = ep; res["evtotalpoint"] = a.shPoint; res["evrank"] = ShRank(a); res["evgname"] = ShGroup(a);
			res["evpoint_detail"] = (win ? "Win" : "Loss") + " +" + ep + "EP";
			if (before != ShGroup(a)) res["group_action"] = new Dictionary<string, object> { { "asset", "colosseum/shinou/classup" }, { "objname", "skeleton" }, { "anims", "in" }, { "seids", new object[0] } };
			return true;
		}

		/// <summary>Settles the held rate battle room: the colosseum's rule decides it, the rate moves 20 up or 15 down, the history keeps it.</summary>
		void RateSettle(Account a)
		{
			var opp = colOpponents.First(o => (long)o[0] == a.rateRoomUid);
			a.rateRoomUid = 0;
			bool win = (int)opp[2] < a.level * 2 + 10;
			int change = win ? 20 : -15;
			a.rate += change;
			a.rateMax = Math.Max(a.rateMax, a.rate);
			if (win) { a.rateWins++; a.rateSwins++; a.rateSwinsMax = Math.Max(a.rateSwinsMax, a.rateSwins); } else { a.rateLoses++; a.rateSwins = 0; }
			var right = ColOpponent(opp);
			a.rateHistory.Add(new Dictionary<string, object>
			{
				{ "no", a.rateHistory.Count + 1 }, { "win", win ? 1 : 0 }, { "pickup", 0 }, { "rate", change }, { "total_damage", win ? 1200 : 300 }, { "total_turn", 5 },
				{ "rectime", 0 }, { "group_name", string.Empty }, { "left", ColSelf(a) }, { "right", right },
			});
			var info = RateInfo(a);
			info["change_rate"] = change;
			info["isplace"] = 0;
			a.rateResult = new Dictionary<string, object> { { "win", win ? "1" : "0" }, { "replay", ColBattle(a, right, win) }, { "naviid", 11 }, { "rateinfo", info }, { "vsdata", RateUser(opp) } };
		}

		/// <summary>The stand-in's players and this account ranked by colosseum wins (opponents count as rank * 2 wins).</summary>
		List<object> RankingUsers(Account a)
		{
			var rows = colOpponents.Select(o => new Dictionary<string, object> { { "uid", o[0].ToString() }, { "uname", o[1] }, { "level", o[2] }, { "score", 2 * (int)o[2] }, { "favorite", ColCard((long)o[3]) } }).ToList();
			var me = ColSelf(a);
			rows.Add(new Dictionary<string, object> { { "uid", a.uid.ToString() }, { "uname", a.name }, { "level", a.level }, { "score", a.colWins }, { "favorite", new Dictionary<string, object> { { "mid", me.TryGetValue("mid", out var mid) ? mid : 0 }, { "attr", me.TryGetValue("attr", out var at) ? at : 0 }, { "awake", 0 } } } });
			rows = rows.OrderByDescending(r => (int)r["score"]).ToList();
			for (int i = 0; i < rows.Count; i++) { rows[i]["rank"] = i + 1; rows[i]["title1"] = 1; rows[i]["title2"] = 0; rows[i]["gname"] = string.Empty; rows[i]["pt_name"] = "wins"; }
			return rows.Cast<object>().ToList();
		}

		static Dictionary<string, object> With(Dictionary<string, object> d, string key, object value)
		{
			var copy = new Dictionary<string, object>(d);
			copy[key] = value;
			return copy;
		}

		static Dictionary<string, object> RateInfo(Account a)
		{
			return new Dictionary<string, object> { { "rate", a.rate }, { "stage", 1 }, { "rank", 0 }, { "info", "Season 1" }, { "fukidashi", "Let's battle!" } };
		}

		static Dictionary<string, object> RateUser(object[] o)
		{
			return new Dictionary<string, object>
			{
				{ "uid", o[0].ToString() }, { "name", o[1] }, { "level", o[2] }, { "rate", 1500 + 10 * (int)o[2] }, { "stage", 1 }, { "rank", Array.IndexOf(colOpponents, o) + 1 },
				{ "title1", 1 }, { "title2", 0 }, { "favcard", new Dictionary<string, object> { { "uid", o[0].ToString() }, { "mid", o[3] }, { "attr", 1 }, { "awake", 0 } } },
			};
		}
	}
}
