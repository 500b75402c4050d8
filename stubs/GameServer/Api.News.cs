// Stand-in for the game server's news urls (announce/, announce/read/, announce/url/) and its error answers (Alert).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Notice ids (nid) this player has opened.</summary>
		public readonly HashSet<string> announceRead = new HashSet<string>();
		/// <summary>Push notification switches (Config): PUSHTYPE number -> on; NOTICE (12) starts on.</summary>
		public readonly Dictionary<int, bool> push = new Dictionary<int, bool> { { 12, true } };
		/// <summary>Tips content numbers (Tips.CONTENT) whose "don't show again" box is checked.</summary>
		public readonly HashSet<int> tipsChecked = new HashSet<int>();
	}

	public partial class Api
	{
		public const int AnnouncePageSize = 5;

		/// <summary>
		/// The news served: genre (AnnounceData.GENRE: 0 news, 1 maintenance, 2 how to play), nid, title, date; each a
		/// web page (type 1 WEBVIEW) on the static pages. Newest first; the first two of each genre are marked new.
		/// </summary>
		public readonly List<Dictionary<string, object>> announces = MakeAnnounces();

		/// <summary>
		/// Error answers to give: url (no slashes at the ends) -> the header status and the keys to send once, in place
		/// of the url's answer (e.g. status 8 Cancel with "msg" and "next", the SceneId the player is sent to).
		/// Set by tests, or at start from GAME_SERVER_FAIL="url status key=value key=value".
		/// </summary>
		public readonly Dictionary<string, KeyValuePair<int, Dictionary<string, object>>> failOnce = ParseFail(Environment.GetEnvironmentVariable("GAME_SERVER_FAIL"));

		/// <summary>My Page's dynamic notice banners (home/ "dn_banners"): a notice screen of its own (dnid, title, text) or a web page (url).</summary>
		public readonly List<Dictionary<string, object>> dynamicNotices = new List<Dictionary<string, object>>
		{
			new Dictionary<string, object> { { "dnid", 1 }, { "collabo", 0 }, { "title", "Winter festival" }, { "text", "Events every day until 12/24" } },
			new Dictionary<string, object> { { "dnid", 2 }, { "collabo", 0 }, { "url", "http://app.gameserver.example/game/static/notice_2.html" } },
		};

		/// <summary>home/'s dynamic notice banners.</summary>
		void HomeNotices(Dictionary<string, object> res)
		{
			res["dn_banners"] = dynamicNotices.Select(d => (object)d.Where(kv => kv.Key != "title" && kv.Key != "text").ToDictionary(kv => kv.Key, kv => kv.Value)).ToArray();
		}

		static List<Dictionary<string, object>> MakeAnnounces()
		{
			var list = new List<Dictionary<string, object>>();
			int[] counts = { 7, 2, 2 };
			int n = 1;
			for (int genre = 0; genre < counts.Length; genre++)
			{
				for (int i = 0; i < counts[genre]; i++, n++)
				{
					list.Add(new Dictionary<string, object>
					{
						{ "genre", genre }, { "nid", "n" + n }, { "type", 1 }, { "browser", 0 },
						{ "id", "http://app.gameserver.example/game/static/announce_" + n + ".html" },
						{ "title", new[] { "News", "Maintenance", "How to play" }[genre] + " " + (i + 1) },
						{ "date", string.Format("2026/12/{0:00}", 12 - i) }, { "imgurl", string.Empty }, { "new", i < 2 ? 1 : 0 },
					});
				}
			}
			return list;
		}

		static Dictionary<string, KeyValuePair<int, Dictionary<string, object>>> ParseFail(string spec)
		{
			var d = new Dictionary<string, KeyValuePair<int, Dictionary<string, object>>>();
			if (string.IsNullOrWhiteSpace(spec)) return d;
			string[] parts = spec.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			var keys = new Dictionary<string, object>();
			foreach (string kv in parts.Skip(2))
			{
				int eq = kv.IndexOf('=');
				if (eq > 0) keys[kv.Substring(0, eq)] = kv.Substring(eq + 1);
			}
			d[parts[0].Trim('/')] = new KeyValuePair<int, Dictionary<string, object>>(parts.Length > 1 ? int.Parse(parts[1]) : 1, keys);
			return d;
		}

		/// <summary>The keys of an error that the client reads from the answer's header (Alert: error code, maintenance).</summary>
		static readonly string[] headerKeys = { "errorcode", "errordesc", "mainte_title", "mainte_desc", "mainte_notime_flg", "mainte_start", "mainte_end" };

		/// <summary>Called by Answer once the header is written: a pending error answer for the url replaces the answer.</summary>
		void Failure(string url, Dictionary<string, object> res)
		{
			KeyValuePair<int, Dictionary<string, object>> f;
			if (!failOnce.TryGetValue(url, out f)) return;
			failOnce.Remove(url);
			var header = new Dictionary<string, object> { { "status", f.Key } };
			res.Clear();
			foreach (var kv in f.Value) (headerKeys.Contains(kv.Key) ? header : res)[kv.Key] = kv.Value;
			res["header"] = header;
		}

		/// <summary>
		/// The screen each tips content's last page leads to (Tips.BTNTYPE: 1 colosseum, 2 quest, 3 composition, 4 gacha,
		/// 5 awakening, 6 close); by Tips.CONTENT number, quest for the others.
		/// </summary>
		static readonly int[] tipsButtons = { 0, 1, 5, 3, 1, 1, 2, 6, 2, 1, 2, 2, 2, 1 };

		/// <summary>announce/url/: the page of a type (CommonWebView.TYPE: 1 help, 2 gacha rates; 100 the inquiry form) and id,
		/// and the title of a help or rates page.</summary>
		static void WebPage(Dictionary<string, object> req, Dictionary<string, object> res)
		{
			int type = Int(req, "type", 0), id = Int(req, "urlid", 0);
			res["url"] = "http://app.gameserver.example/game/static/announce_url" + (type == 100 ? "" : "_" + type + "_" + id) + ".html";
			if (type == 1 || type == 2) res["title"] = (type == 1 ? "Help " : "Gacha rates ") + id;
		}

		int Unread(Account a, int genre)
		{
			return announces.Count(t => (int)t["genre"] == genre && !a.announceRead.Contains((string)t["nid"]));
		}

		void UnreadCounts(Account a, Dictionary<string, object> res)
		{
			res["unread_announce"] = Unread(a, 0);
			res["unread_mainte"] = Unread(a, 1);
			res["unread_guide"] = Unread(a, 2);
		}

		bool News(string url, Account a, Dictionary<string, object> req, Dictionary<string, object> res)
		{
			switch (url)
			{
				case "announce":
					int genre;
					if (req.ContainsKey("is_first"))
					{
						// The first open picks the first genre holding something unread.
						genre = Enumerable.Range(0, 3).FirstOrDefault(g => Unread(a, g) > 0);
						res["genre"] = genre;
					}
					else genre = Int(req, "genre", 0);
					var topics = announces.Where(t => (int)t["genre"] == genre).ToList();
					int pageMax = Math.Max(1, (topics.Count + AnnouncePageSize - 1) / AnnouncePageSize);
					int page = Math.Min(Math.Max(1, Int(req, "page", 1)), pageMax);
					res["topics"] = topics.Skip((page - 1) * AnnouncePageSize).Take(AnnouncePageSize)
						.Select(t => (object)new Dictionary<string, object>(t) { { "read", a.announceRead.Contains((string)t["nid"]) ? 1 : 0 } }).ToArray();
					res["page"] = page;
					res["page_max"] = pageMax;
					res["img_url_prefix"] = string.Empty;
					UnreadCounts(a, res);
					return true;
				case "config":
					res["push_list"] = a.push.Select(p => (object)new Dictionary<string, object> { { "type", p.Key }, { "flg", p.Value ? 1 : 0 } }).ToArray();
					return true;
				case "config/change":
					object list;
					if (req.TryGetValue("push_list", out list) && list is System.Collections.IEnumerable)
						foreach (var e in ((System.Collections.IEnumerable)list).OfType<Dictionary<string, object>>())
							a.push[Int(e, "type", 0)] = e.TryGetValue("flg", out var f) && (f is bool ? (bool)f : Convert.ToInt32(f) != 0);
					return true;
				case "tips":
				{
					int cont = Int(req, "cont", 0);
					int btn = cont >= 0 && cont < tipsButtons.Length ? tipsButtons[cont] : 2;
					res["enblcheck"] = 1;
					res["checkstat"] = a.tipsChecked.Contains(cont) ? 1 : 0;
					res["enblbtn"] = 1;
					res["asset"] = "tips/" + cont;
					// Two pages: the first explains, the second carries the button to its screen.
					res["pages"] = new object[]
					{
						new Dictionary<string, object> { { "idx", 1 }, { "btntype", 0 } },
						new Dictionary<string, object> { { "idx", 2 }, { "btntype", btn }, { "btnname", "Go" }, { "btnx", 0 }, { "btny", -360 } },
					};
					return true;
				}
				case "tips/save":
					if (Int(req, "check", 0) == 1) a.tipsChecked.Add(Int(req, "cont", 0));
					else a.tipsChecked.Remove(Int(req, "cont", 0));
					return true;
				case "announce/dynamic":
				{
					// A dynamic notice's layout: its title and text, its images (sprites "0".."n-1" of its atlas), its background.
					int dnid = Int(req, "dnid", 0);
					var n = dynamicNotices.FirstOrDefault(d => (int)d["dnid"] == dnid && !d.ContainsKey("url"));
					if (n == null) return true;
					res["dnid"] = dnid;
					res["collabo"] = Int(req, "collabo", 0);
					res["bgid_texture"] = 1;
					res["img_num"] = 2;
					res["labels"] = new object[]
					{
						new Dictionary<string, object> { { "text", n["title"] }, { "x", 0 }, { "y", 300 }, { "fontsize", 36 }, { "pivot", 4 }, { "color1", "#FFFFFF" }, { "efcolor", "#4C1D00" } },
						new Dictionary<string, object> { { "text", n["text"] }, { "x", 0 }, { "y", 200 }, { "fontsize", 24 }, { "pivot", 4 }, { "color1", "#4C1D00" } },
					};
					return true;
				}
				case "announce/read":
					string nid = Str(req, "nid");
					if (!string.IsNullOrEmpty(nid) && announces.Any(t => (string)t["nid"] == nid)) a.announceRead.Add(nid);
					UnreadCounts(a, res);
					return true;
			}
			return false;
		}
	}
}
