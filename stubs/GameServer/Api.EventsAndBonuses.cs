// Stand-in for the game server's event, bonus and survey urls: the daily and weekly login bonuses handed with
// home/, the protect (defence) event and its history, the share event (shared enemies), the devotion feature (dranonex),
// the surveys (home/enquete), the data search (book/search) and the cross-promotion campaign (cropro).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Login bonus days received, and the session that last received them (one bonus a login).</summary>
		public int loginDays;
		public string bonusSession;
		/// <summary>The special login bonus last granted (what SpecialLoginBonus shows), or null.</summary>
		public Dictionary<string, object> spBonus;
		/// <summary>The darkness shop's welcome bonus days received and the session that last received one.</summary>
		public int welcomeDays;
		public string welcomeSession;
		/// <summary>Surveys answered: enquete id -> the answer JSON sent.</summary>
		public readonly Dictionary<int, string> enqueteAnswers = new Dictionary<int, string>();
		/// <summary>Protect event history (one entry a day), made on the first look at the event.</summary>
		public List<Dictionary<string, object>> protectHistory;
		/// <summary>Share event: battles won and lost against each enemy (by seid), enemies this account shared, shares left.</summary>
		public readonly Dictionary<int, int[]> shareRecord = new Dictionary<int, int[]>();
		public readonly HashSet<int> shared = new HashSet<int>();
		public int shareRemain = 3;
		/// <summary>Devotion (dranonex): the navigator chosen, each character's missions' progress (mid -> rate per mission;
		/// a rate of 100 not yet received is due), missions received, characters released, presents waiting and received.</summary>
		public long dxNavi = 1001;
		public Dictionary<long, int[]> dxRates;
		public readonly HashSet<string> dxReceived = new HashSet<string>();
		public readonly HashSet<long> dxReleased = new HashSet<long> { 1001 };
		public List<Dictionary<string, object>> dxPresents;
		public readonly List<Dictionary<string, object>> dxPresentLog = new List<Dictionary<string, object>>();
		/// <summary>Cross-promotion: campaigns entered (app key) and mission rewards received ("app:trigger").</summary>
		public readonly HashSet<string> croproEntered = new HashSet<string>();
		public readonly HashSet<string> croproRewarded = new HashSet<string>();
		/// <summary>Arena events (evid) this player entered from the event popup.</summary>
		public readonly HashSet<int> arenaEventsEntered = new HashSet<int>();
	}

	public partial class Api
	{
		/// <summary>Hand the day's login bonus and the weekly revolver with the first home/ of each login (tests and
		/// GAME_SERVER_DAILY_BONUS=1 or special turn it on; off by default so other screens open without the bonus chain).</summary>
		public bool dailyBonus = Environment.GetEnvironmentVariable("GAME_SERVER_DAILY_BONUS") is "1" or "special";
		/// <summary>The other kinds, chosen by GAME_SERVER_DAILY_BONUS: "special" also flags the special login bonus (sp_loginbonus),
		/// shown before the weekly one; "darkness" (alone) the darkness shop's welcome bonus on its first visit of a login.</summary>
		public bool specialBonus = Environment.GetEnvironmentVariable("GAME_SERVER_DAILY_BONUS") == "special";
		public bool darknessBonus = Environment.GetEnvironmentVariable("GAME_SERVER_DAILY_BONUS") == "darkness";

		/// <summary>The login bonus calendar: day i's reward (category 3 gran, 4 coin), ten days a round.</summary>
		static readonly int[][] loginCalendar = { new[] { 3, 50 }, new[] { 4, 100 }, new[] { 3, 100 }, new[] { 4, 200 }, new[] { 3, 150 }, new[] { 4, 300 }, new[] { 3, 200 }, new[] { 4, 400 }, new[] { 3, 300 }, new[] { 3, 500 } };
		/// <summary>The darkness shop's welcome calendar (category, amount).</summary>
		static readonly int[][] welcomeCalendar = { new[] { 4, 300 }, new[] { 3, 200 }, new[] { 4, 500 }, new[] { 3, 500 } };
		/// <summary>The special login bonus (category, amount).</summary>
		static readonly int[] specialReward = { 3, 1000 };
		/// <summary>The weekly revolver's slots (category, amount).</summary>
		static readonly int[][] weeklySlots = { new[] { 3, 100 }, new[] { 4, 500 }, new[] { 3, 300 }, new[] { 4, 1000 }, new[] { 3, 1000 } };

		static string RewardName(int category, int num) { return (category == 3 ? "Gran" : "Coin") + " x" + num; }

		static void Grant(Account a, int category, int num)
		{
			if (category == 3) a.gran += num;
			else a.coin += num;
		}

		/// <summary>Every home/ carries the protect event's banner info and the share event's; the first home/ of a login carries the day's login bonus (already granted; today's entry not yet marked
		/// gotten, as the client plays its getting), the weekly revolver's slots and the slot it stops on, and the protect event's result (a day of it is decided).</summary>
		void HomeBonus(Account a, Dictionary<string, object> res)
		{
			// The protect event runs: My Page's banner shows today's HP and score.
			var day = ProtectHistory(a).Last();
			var wave = (Dictionary<string, object>)((object[])day["waves"])[0];
			res["protect"] = new Dictionary<string, object>
			{
				{ "evid", 1 }, { "numbering", 1 }, { "collaboid", 0 }, { "mhp", day["mhp"] }, { "chp", day["hp"] }, { "threshold", ProtectMaxHp / 2 },
				{ "info", "Keep the shrine above half its HP" }, { "bname", "Protect the shrine" }, { "targetname", wave["scorename"] }, { "score", wave["score"] },
				{ "total", wave["total"] }, { "wave", 1 }, { "remain", ProtectRemain() },
			};
			HomeNotices(res);
			// The running events' banners (My Page's carousel): each event's summary.
			string[] summary = { "type", "val", "scene", "banner_asset", "banner_name", "period", "num" };
			res["events"] = events.Select(e => (object)e.Where(kv => summary.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value)).ToArray();
			res["expire"] = 4;
			res["share_info"] = ShareInfo(a);
			if (!(dailyBonus || specialBonus) || a.bonusSession == a.session) return;
			a.bonusSession = a.session;
			res["protect_result"] = 1;
			if (specialBonus)
			{
				res["sp_loginbonus"] = 1;
				Grant(a, specialReward[0], specialReward[1]);
				a.spBonus = new Dictionary<string, object> { { "category", specialReward[0] }, { "type", 0 }, { "mid", 0 }, { "num", specialReward[1] }, { "name", RewardName(specialReward[0], specialReward[1]) } };
			}
			if (!dailyBonus) return;
			int today = a.loginDays % loginCalendar.Length;
			var bonuses = new List<object>();
			for (int i = 0; i < loginCalendar.Length; i++)
			{
				int[] r = loginCalendar[i];
				bonuses.Add(new Dictionary<string, object> { { "category", r[0] }, { "type", 0 }, { "mid", 0 }, { "num", r[1] }, { "name", RewardName(r[0], r[1]) }, { "is_gotten", i < today ? 1 : 0 } });
			}
			Grant(a, loginCalendar[today][0], loginCalendar[today][1]);
			a.loginDays++;
			res["loginbonus"] = new object[]
			{
				new Dictionary<string, object> { { "navi_id", a.naviid }, { "voice_id", 0 }, { "is_miko", 0 }, { "is_loop", 1 }, { "bonuses", bonuses.ToArray() },
					{ "first_speak", "Welcome back!" }, { "second_speak", "See you tomorrow." } },
			};
			int won = random.Next(weeklySlots.Length);
			Grant(a, weeklySlots[won][0], weeklySlots[won][1]);
			res["weeklogin"] = new Dictionary<string, object>
			{
				{ "slots", weeklySlots.Select(s => (object)RewardName(s[0], s[1])).ToArray() }, { "index", won }, { "is_event", 0 },
				{ "result", new Dictionary<string, object> { { "category", weeklySlots[won][0] }, { "num", weeklySlots[won][1] }, { "name", RewardName(weeklySlots[won][0], weeklySlots[won][1]) } } },
			};
		}

		/// <summary>The darkness shop's welcome bonus (shop/darkness's "welcome_bonus"), on the first visit of a login: the calendar
		/// with the days received marked, today's granted, and how many welcomes this is.</summary>
		void DarknessWelcome(Account a, Dictionary<string, object> res)
		{
			if (!darknessBonus || a.welcomeSession == a.session) return;
			a.welcomeSession = a.session;
			int today = a.welcomeDays % welcomeCalendar.Length;
			Grant(a, welcomeCalendar[today][0], welcomeCalendar[today][1]);
			a.welcomeDays++;
			res["welcome_bonus"] = new Dictionary<string, object> { { "is_miko", 0 }, { "is_loop", 1 }, { "welcome_count", a.welcomeDays },
				{ "bonuses", welcomeCalendar.Select((r, i) => (object)new Dictionary<string, object> { { "category", r[0] }, { "type", 0 }, { "mid", 0 }, { "num", r[1] }, { "name", RewardName(r[0], r[1]) }, { "is_gotten", i < today ? 1 : 0 } }).ToArray() } };
		}

		/// <summary>The surveys: id -> (explanation, questions: no, type 1 text / 2 select / 3 check, required, limit, options).</summary>
		static readonly Dictionary<int, object[]> enquetes = new Dictionary<int, object[]>
		{
			{ 1, new object[] { "A short survey about the game: three questions.", new object[] {
				new Dictionary<string, object> { { "no", 1 }, { "type", 2 }, { "question", "How often do you play?" }, { "is_required", 1 }, { "limit", 0 },
					{ "options", new object[] { Opt(1, "Every day"), Opt(2, "Every week"), Opt(3, "Now and then") } } },
				new Dictionary<string, object> { { "no", 2 }, { "type", 3 }, { "question", "Which modes do you like?" }, { "is_required", 0 }, { "limit", 0 },
					{ "options", new object[] { Opt(1, "Quests"), Opt(2, "Colosseum"), Opt(3, "Guild battles") } } },
				new Dictionary<string, object> { { "no", 3 }, { "type", 1 }, { "question", "Anything to tell us?" }, { "is_required", 1 }, { "limit", 40 }, { "options", new object[0] } },
			} } },
		};

		static Dictionary<string, object> Opt(int no, string desc) { return new Dictionary<string, object> { { "no", no }, { "desc", desc } }; }

		/// <summary>A mission row: its name, progress done/need and rate; get_flg once done; a survey mission names its enquete.</summary>
		static object MissionRow(string name, int done, int need, int enqueteid = 0)
		{
			done = Math.Min(done, need);
			return new Dictionary<string, object> { { "name", name }, { "progress", done + "/" + need }, { "rate", done * 100 / need }, { "get_flg", done >= need ? 1 : 0 }, { "enqueteid", enqueteid } };
		}

		/// <summary>When the stand-in's protect event started (two days before the server) and how long it runs.</summary>
		static readonly DateTime protectStart = DateTime.UtcNow.Date.AddDays(-2);
		const int ProtectDays = 7, ProtectWaves = 3, ProtectMaxHp = 10000;

		/// <summary>The account's protect history, made on the first look: each day of the event so far with its waves
		/// (past days decided from the day's remaining HP, today undecided).</summary>
		List<Dictionary<string, object>> ProtectHistory(Account a)
		{
			if (a.protectHistory != null) return a.protectHistory;
			a.protectHistory = new List<Dictionary<string, object>>();
			int days = (int)(DateTime.UtcNow.Date - protectStart).TotalDays + 1;
			for (int d = 0; d < days; d++)
			{
				bool today = d == days - 1;
				int hp = today ? ProtectMaxHp : ProtectMaxHp - random.Next(ProtectMaxHp);
				int result = today ? 2 : (hp >= ProtectMaxHp / 2 ? 1 : 0);
				var waves = new List<object>();
				for (int w = 1; w <= ProtectWaves; w++)
				{
					int score = today ? 0 : random.Next(1000);
					waves.Add(new Dictionary<string, object> { { "success", today ? 2 : result }, { "period", string.Format("{0:00}:00-{1:00}:00", w * 6, w * 6 + 6) },
						{ "scorename", "Defeated" }, { "score", score }, { "totalname", "Total" }, { "total", score * 3 } });
				}
				a.protectHistory.Add(new Dictionary<string, object> { { "day", protectStart.AddDays(d).ToString("MM/dd") }, { "success", result }, { "mhp", ProtectMaxHp }, { "hp", hp }, { "waves", waves.ToArray() } });
			}
			return a.protectHistory;
		}

		static int ProtectRemain() { return Math.Max(0, (int)(protectStart.AddDays(ProtectDays) - DateTime.UtcNow).TotalSeconds); }


		/// <summary>The share event's enemies (seid, name, byword, rarity, attr, hp, reward gran) and their HP left, shared by every player.</summary>
		static readonly object[][] shareEnemies =
		{
			new object[] { 3001, "Stone Golem", "The wall that walks", 3, 2, 600, 300 },
			new object[] { 3002, "Flame Wyrm", "Ashes follow it", 4, 1, 900, 500 },
			new object[] { 3003, "Frost Witch", "Cold as her stare", 5, 3, 1500, 1000 },
		};
		readonly Dictionary<int, int> shareHp = new Dictionary<int, int>();
		int shareDefeated;
		static readonly DateTime shareEnd = DateTime.UtcNow.Date.AddDays(5);

		object[] ShareEnemy(int seid) { return shareEnemies.FirstOrDefault(e => (int)e[0] == seid); }

		int ShareHp(int seid)
		{
			int hp;
			if (!shareHp.TryGetValue(seid, out hp)) shareHp[seid] = hp = (int)ShareEnemy(seid)[5];
			return hp;
		}

		/// <summary>One enemy as the share screens read it: its record for this player and for all, its reward and where it appears.</summary>
		Dictionary<string, object> ShareEnemyInfo(Account a, object[] e)
		{
			int seid = (int)e[0];
			int[] rec;
			if (!a.shareRecord.TryGetValue(seid, out rec)) rec = new int[2];
			int allWins = accounts.Values.Sum(x => x.shareRecord.ContainsKey(seid) ? x.shareRecord[seid][0] : 0);
			int allLosses = accounts.Values.Sum(x => x.shareRecord.ContainsKey(seid) ? x.shareRecord[seid][1] : 0);
			return new Dictionary<string, object>
			{
				{ "seid", seid }, { "name", e[1] }, { "byword", e[2] }, { "rarity", e[3] }, { "attr", e[4] }, { "wins", rec[0] }, { "losses", rec[1] },
				{ "s_wins", allWins - rec[0] }, { "s_losses", allLosses - rec[1] }, { "share_cnt", accounts.Values.Count(x => x.shared.Contains(seid)) },
				{ "share_flg", a.shared.Contains(seid) ? 1 : 0 }, { "remain", Math.Max(0, (int)(shareEnd - DateTime.UtcNow).TotalSeconds) }, { "index", 0 },
				{ "discoverer", a.name }, { "d_uid", a.uid.ToString() }, { "info", string.Format("HP {0}/{1}", ShareHp(seid), e[5]) }, { "background", 1 }, { "guild_flg", 1 },
				{ "appear_terms", new object[] { new Dictionary<string, object> { { "target", seid }, { "type", 1 }, { "count", rec[0] }, { "maxnum", 10 }, { "info", "Defeat it in event quests" } } } },
				{ "appear_quest", new object[] { new Dictionary<string, object> { { "qcid", 1 }, { "qaid", 101 }, { "qid", 1001 }, { "name", "Quest 1001" } } } },
				{ "drop_rewards", new object[] { new Dictionary<string, object> { { "type", 0 }, { "bonus", new Dictionary<string, object> { { "category", 3 }, { "type", 0 }, { "mid", 0 }, { "num", e[6] }, { "name", "Gran" } } } } } },
			};
		}

		Dictionary<string, object> ShareInfo(Account a)
		{
			return new Dictionary<string, object>
			{
				{ "evid", 2 }, { "count", shareDefeated }, { "appear", shareEnemies.Any(e => ShareHp((int)e[0]) > 0) ? 1 : 0 }, { "imgurl", string.Empty }, { "remain", a.shareRemain },
				{ "enddate", Math.Max(0, (long)(shareEnd - DateTime.UtcNow).TotalSeconds) }, { "guild_flg", 0 }, { "evquest_flg", 1 }, { "notice", "[FFFFFF]Share to call your guild[-]" },
			};
		}


		/// <summary>The devotion characters (character master ids) and the reward (category, amount) of their missions 1..3.</summary>
		static readonly long[] dxMikos = { 1001, 1002, 1003 };
		static readonly int[][] dxRewards = { new[] { 3, 200 }, new[] { 4, 500 }, new[] { 3, 1000 } };

		void DxInit(Account a)
		{
			if (a.dxRates != null) return;
			// A new player's first character has its first mission done (not yet received) and the second under way.
			a.dxRates = dxMikos.ToDictionary(m => m, m => m == dxMikos[0] ? new[] { 100, 40, 0 } : new[] { 0, 0, 0 });
			a.dxPresents = new List<Dictionary<string, object>>
			{
				DxPresent(a, 1, dxMikos[0], 3, 100),
				DxPresent(a, 2, dxMikos[0], 4, 300),
			};
		}

		Dictionary<string, object> DxPresent(Account a, int id, long mid, int category, int num)
		{
			return new Dictionary<string, object> { { "id", id }, { "miko", new Dictionary<string, object> { { "mid", mid } } },
				{ "bonus", new Dictionary<string, object> { { "category", category }, { "type", 0 }, { "mid", 0 }, { "num", num }, { "name", RewardName(category, num) }, { "sndtime", DateTime.UtcNow.ToString("MM/dd HH:mm") }, { "disable", 0 } } } };
		}

		Dictionary<string, object> DxMiko(Account a, long mid)
		{
			var rates = a.dxRates[mid];
			var missions = new List<object>();
			for (int i = 0; i < rates.Length; i++)
			{
				bool got = a.dxReceived.Contains(mid + ":" + (i + 1));
				missions.Add(new Dictionary<string, object> { { "no", i + 1 }, { "rate", rates[i] }, { "condition", "Take her to " + (i + 1) * 5 + " quests" },
					{ "progress", string.Format("{0}/{1}", rates[i] * (i + 1) * 5 / 100, (i + 1) * 5) }, { "bonus", RewardName(dxRewards[i][0], dxRewards[i][1]) },
					{ "get_flg", rates[i] >= 100 && !got ? 1 : 0 }, { "typename", "Heart " + (i + 1) }, { "enable_max", 1 } });
			}
			int index = Array.IndexOf(dxMikos, mid);
			return new Dictionary<string, object> { { "mid", mid }, { "attr", 1 }, { "rate", (int)rates.Average() }, { "rank", index + 1 }, { "awake", 0 },
				{ "release_flg", a.dxReleased.Contains(mid) ? 1 : 0 }, { "condition", index == 0 ? string.Empty : "Receive the first heart of " + dxMikos[index - 1] }, { "mission_list", missions.ToArray() } };
		}


		/// <summary>The cross-promotion campaign: its partner app and missions (trigger, text, gran reward); a mission counts
		/// as cleared once the player entered the campaign.</summary>
		const string CroproApp = "alchro";
		static readonly object[][] croproMissions = { new object[] { "install", "Install the partner game", 300 }, new object[] { "tutorial", "Finish its tutorial", 500 } };

		Dictionary<string, object> CroproEvent(Account a)
		{
			bool started = a.croproEntered.Contains(CroproApp);
			return new Dictionary<string, object>
			{
				{ "app_key", CroproApp }, { "end", 0 }, { "started", started ? 1 : 0 }, { "announce_url", "http://app.gameserver.example/game/static/cropro.html" },
				{ "store_url", "http://store.example/alchro" }, { "cpn", "cp_" + CroproApp },
				{ "mission", croproMissions.Select(m => (object)new Dictionary<string, object> { { "trigger_id", m[0] }, { "desc", m[1] },
					{ "bonus", new Dictionary<string, object> { { "category", 3 }, { "type", 0 }, { "mid", 0 }, { "num", m[2] }, { "name", "Gran" } } },
					{ "cleared", started ? 1 : 0 }, { "rewarded", a.croproRewarded.Contains(CroproApp + ":" + m[0]) ? 1 : 0 } }).ToArray() },
			};
		}

		/// <summary>The running events (home/event/ rows; home/ carries their summaries): EVTYPE (10 lucky box, 15 event gacha, 0 other:
		/// its screen by SceneId number, "scene"), the value the screen takes, banner, title, text, jump button, rankings.</summary>
		public readonly List<Dictionary<string, object>> events = new List<Dictionary<string, object>>
		{
			new Dictionary<string, object> { { "type", 15 }, { "val", 1 }, { "banner_asset", "event/banner/1" }, { "banner_name", "banner.png" }, { "period", "12/11-12/24" }, { "num", 1 },
				{ "title", "Winter gacha" }, { "info", "Winter characters appear more often" }, { "bt_sprite", "btn_go" }, { "bt_label", "To the gacha" } },
			new Dictionary<string, object> { { "type", 10 }, { "val", 2 }, { "banner_asset", "event/banner/2" }, { "banner_name", "banner.png" }, { "period", "12/13-12/20" }, { "num", 0 },
				{ "title", "Mystery bags" }, { "info", "Open a bag a day" }, { "bt_sprite", "btn_go" }, { "bt_label", "Open" },
				{ "ranking", new Dictionary<string, object> { { "rank", 12 }, { "point", 12345 }, { "category", 1 }, { "type", 1 }, { "subtype", "" } } } },
			new Dictionary<string, object> { { "type", 11 }, { "val", 3 }, { "banner_asset", "event/banner/3" }, { "banner_name", "banner.png" }, { "period", "12/15-12/22" }, { "num", 0 },
				{ "title", "Arena tournament" }, { "info", "Entry open until 12/15" }, { "bt_sprite", "btn_entry" }, { "bt_label", "Enter" } },
			new Dictionary<string, object> { { "type", 2 }, { "val", 5 }, { "banner_asset", "event/banner/5" }, { "banner_name", "banner.png" }, { "period", "12/13-12/27" }, { "num", 1 },
				{ "title", "Shine orb arena" }, { "info", "Battalion battles for event points" }, { "bt_sprite", "btn_go" }, { "bt_label", "To the arena" } },
		};

		bool EventsAndBonuses(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			switch (url)
			{
				case "colosseum/event/entry":
					// ShinouInfo.Status: 0 entered now, 1 entered already.
					res["shinou_info"] = new Dictionary<string, object> { { "status", a.arenaEventsEntered.Add(Int(req, "evid", 0)) ? 0 : 1 } };
					return true;
				case "home/event":
					res["events"] = events.Select(e => (object)new Dictionary<string, object>(e)).ToArray();
					return true;
				case "home/enquete":
				{
					int id = Int(req, "enqueteid", 0);
					object[] e;
					if (!enquetes.TryGetValue(id, out e) || a.enqueteAnswers.ContainsKey(id))
					{
						// Already answered (or no such survey): the client shows "answered already" and closes.
						res["error"] = 1;
						return true;
					}
					res["predesc"] = e[0];
					res["questions"] = e[1];
					return true;
				}
				case "home/enquete/answer":
				{
					int id = Int(req, "enqueteid", 0);
					string answer = Str(req, "answer");
					if (!enquetes.ContainsKey(id) || a.enqueteAnswers.ContainsKey(id) || string.IsNullOrEmpty(answer))
					{
						res["error"] = 1;
						res["msg"] = "This survey can't be answered.";
						return true;
					}
					a.enqueteAnswers[id] = answer;
					Grant(a, 3, 100);
					res["error"] = 0;
					res["msg"] = "Thank you for answering! 100 gran were sent.";
					return true;
				}
				case "mission":
				{
					// The missions of one category (1 daily, 2 normal, 3 event, 4 guild); the surveys are normal missions.
					var list = new List<object>();
					int category = Int(req, "category", 1);
					if (category == 1) list.Add(MissionRow("Log in today", 1, 1));
					if (category == 2)
					{
						list.Add(MissionRow("Clear 3 quests", a.questsCleared.Count, 3));
						foreach (int id in enquetes.Keys) list.Add(MissionRow("Answer the survey", a.enqueteAnswers.ContainsKey(id) ? 1 : 0, 1, id));
					}
					res["missions"] = list.ToArray();
					return true;
				}
				case "protect":
					res["evid"] = 1;
					res["numbering"] = 1;
					res["collaboid"] = 0;
					res["remain"] = ProtectRemain();
					res["tips_imgurl"] = string.Empty;
					res["banner_imgurl"] = string.Empty;
					res["announce_target"] = new Dictionary<string, object> { { "type", 1 }, { "id", "http://app.gameserver.example/game/static/protect_target.html" }, { "browser", 0 } };
					res["announce_detail"] = new Dictionary<string, object> { { "type", 1 }, { "id", "http://app.gameserver.example/game/static/protect_detail.html" }, { "browser", 0 } };
					return true;
				case "share":
					res["share_info"] = ShareInfo(a);
					res["nounit"] = 0;
					res["is_boxgacha"] = 0;
					res["enemy_info"] = shareEnemies.Select(e => (object)ShareEnemyInfo(a, e)).ToArray();
					// Enemies still standing can be fought (found by this player, shared with its guild).
					res["share_list"] = shareEnemies.Where(e => ShareHp((int)e[0]) > 0).Select(e => (object)ShareEnemyInfo(a, e)).ToArray();
					return true;
				case "share/detail":
				{
					var e = ShareEnemy(Int(req, "seid", 0));
					if (e != null) res["share_detail"] = ShareEnemyInfo(a, e);
					return true;
				}
				case "share/entry":
				{
					var home = new Dictionary<string, object>();
					Home(a, home);
					res["parties"] = home["parties"];
					res["lastusepid"] = a.lastQuestPid;
					res["seid"] = 0;
					return true;
				}
				case "share/share":
				{
					int seid = Int(req, "seid", 0);
					bool ok = ShareEnemy(seid) != null && a.shareRemain > 0 && !a.shared.Contains(seid);
					if (ok)
					{
						a.shared.Add(seid);
						a.shareRemain--;
					}
					res["status"] = ok ? 0 : 1;
					res["remain"] = a.shareRemain;
					return true;
				}
				case "share/battle":
				{
					// The party's attack (offense of its members) hits the shared enemy; it is defeated when its HP reaches 0.
					int seid = Int(req, "seid", 0);
					var e = ShareEnemy(seid);
					if (e == null || ShareHp(seid) <= 0)
					{
						res["status"] = 1;
						return true;
					}
					var home = new Dictionary<string, object>();
					Home(a, home);
					var party = ((object[])home["parties"]).Cast<Dictionary<string, object>>().FirstOrDefault(p => Convert.ToInt32(p["pid"]) == Int(req, "pid", 1));
					int attack = party == null ? 0 : ((object[])party["chars"]).Cast<Dictionary<string, object>>().Sum(c => Convert.ToInt32(c["offense"]));
					int hp = Math.Max(0, ShareHp(seid) - attack);
					shareHp[seid] = hp;
					bool win = hp == 0;
					int[] rec;
					if (!a.shareRecord.TryGetValue(seid, out rec)) a.shareRecord[seid] = rec = new int[2];
					rec[win ? 0 : 1]++;
					if (win)
					{
						shareDefeated++;
						Grant(a, 3, (int)e[6]);
						res["evbonus"] = new Dictionary<string, object> { { "bonus", new Dictionary<string, object> { { "category", 3 }, { "type", 0 }, { "mid", 0 }, { "num", e[6] }, { "name", "Gran" }, { "comment", "Reward for defeating " + e[1] } } }, { "delay", 0 } };
					}
					res["status"] = 0;
					res["battle"] = BattleOf(a, 5001, win);
					return true;
				}
				case "dranonex":
				{
					DxInit(a);
					// The character shown first: the one asked for (mid), else the navigator.
					long mid = Int(req, "mid", 0);
					if (!dxMikos.Contains(mid)) mid = a.dxNavi;
					res["mid"] = a.dxNavi;
					res["present_num"] = a.dxPresents.Count;
					res["miko_list"] = new[] { mid }.Concat(dxMikos.Where(m => m != mid)).Select(m => (object)DxMiko(a, m)).ToArray();
					return true;
				}
				case "dranonex/navi/change":
				{
					DxInit(a);
					long mid = Int(req, "mid", 0);
					if (a.dxReleased.Contains(mid)) a.dxNavi = mid;
					res["select_mid"] = a.dxNavi;
					return true;
				}
				case "dranonex/mission/get":
				{
					DxInit(a);
					long mid = Int(req, "mid", 0);
					int no = Int(req, "no", 0);
					string key = mid + ":" + no;
					int[] rates;
					if (!a.dxRates.TryGetValue(mid, out rates) || no < 1 || no > rates.Length || rates[no - 1] < 100 || a.dxReceived.Contains(key))
					{
						res["message"] = "This heart is not full yet.";
						return true;
					}
					a.dxReceived.Add(key);
					int[] r = dxRewards[no - 1];
					Grant(a, r[0], r[1]);
					// The first heart of a character releases the next one.
					int index = Array.IndexOf(dxMikos, mid);
					if (no == 1 && index + 1 < dxMikos.Length) a.dxReleased.Add(dxMikos[index + 1]);
					res["release_flg"] = a.dxReleased.Contains(mid) ? 1 : 0;
					res["message"] = no == 1 && index + 1 < dxMikos.Length ? "A new character can be chosen." : string.Empty;
					res["bonus"] = new Dictionary<string, object> { { "category", r[0] }, { "type", 0 }, { "mid", 0 }, { "num", r[1] }, { "name", RewardName(r[0], r[1]) } };
					return true;
				}
				case "dranonex/present":
				{
					DxInit(a);
					object ids;
					if (req.TryGetValue("receive", out ids) && ids is object[])
					{
						foreach (var id in ((object[])ids).Select(Convert.ToInt64))
						{
							var p = a.dxPresents.FirstOrDefault(x => Convert.ToInt64(x["id"]) == id);
							if (p == null) continue;
							var b = (Dictionary<string, object>)p["bonus"];
							Grant(a, (int)b["category"], (int)b["num"]);
							a.dxPresents.Remove(p);
							a.dxPresentLog.Add(new Dictionary<string, object> { { "mid", ((Dictionary<string, object>)p["miko"])["mid"] }, { "tmstr", DateTime.UtcNow.ToString("MM/dd HH:mm") + " " + b["name"] } });
						}
					}
					res["presents"] = a.dxPresents.Cast<object>().ToArray();
					return true;
				}
				case "dranonex/present/detail":
					res["infos"] = Enumerable.Reverse(a.dxPresentLog).Cast<object>().ToArray();
					return true;
				case "dranonex/ranking":
					DxInit(a);
					res["miko_list"] = dxMikos.Select(m => (object)DxMiko(a, m)).ToArray();
					return true;
				case "book/search/precheck":
					res["hide_charmids"] = new object[0];
					res["hide_accsmids"] = new object[0];
					res["hide_skillids"] = new object[0];
					return true;
				case "book/search":
				{
					// Of the ids searched, the ones this player owns.
					Func<string, HashSet<long>> ids = k => new HashSet<long>(req.TryGetValue(k, out var v) && v is object[] ? ((object[])v).Select(Convert.ToInt64) : new long[0]);
					var cmids = ids("cmids");
					var skids = ids("skids");
					var amids = ids("amids");
					res["chars"] = a.chars.Where(c => cmids.Contains(Convert.ToInt64(c["mid"]))).Cast<object>().ToArray();
					res["accss"] = Equipments(a).Where(e => amids.Contains(Convert.ToInt64(e["mid"]))).Cast<object>().ToArray();
					res["skills"] = a.chars.SelectMany(c => ((object[])c["skills"]).Where(k => skids.Contains(Convert.ToInt64(k))).Select(k => (object)new Dictionary<string, object>(c) { ["skillid"] = k })).ToArray();
					return true;
				}
				case "cropro/list":
					res["events"] = new object[] { CroproEvent(a) };
					return true;
				case "cropro/top":
					foreach (var kv in CroproEvent(a)) res[kv.Key] = kv.Value;
					return true;
				case "cropro/entry":
					res["message"] = a.croproEntered.Add(Str(req, "app_key") ?? string.Empty) ? "You entered the campaign." : "You have entered already.";
					return true;
				case "cropro/reward":
				{
					var m = croproMissions.FirstOrDefault(x => (string)x[0] == Str(req, "trigger_id"));
					string key = Str(req, "app_key") + ":" + Str(req, "trigger_id");
					if (m != null && a.croproEntered.Contains(Str(req, "app_key") ?? string.Empty) && a.croproRewarded.Add(key))
					{
						Grant(a, 3, (int)m[2]);
						res["bonus"] = new Dictionary<string, object> { { "category", 3 }, { "type", 0 }, { "mid", 0 }, { "num", m[2] }, { "name", "Gran" } };
					}
					return true;
				}
				case "home/sp_loginbonus":
					// The special login bonus that home/ granted.
					if (a.spBonus != null) res["bonus"] = a.spBonus;
					return true;
				case "home/protect/history":
					res["history"] = ProtectHistory(a).Select(h => (object)h).ToArray();
					return true;
			}
			return false;
		}
	}
}
