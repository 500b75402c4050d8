// Stand-in for the game's CDN (cdn.gameserver.example/game/...): file lists, blank asset bundles and blank Spine skeletons.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;

namespace GameServer
{
	/// <summary>
	/// Asset bundles are zip archives (as the AssetBundle stand-in reads them). "filelist" and "atlaslist" hold
	/// one entry "filelist.txt" (lines "Version:N" and "name,hash,crc,length,preload", as AssetManifest parses);
	/// "data/master/quest" holds the quest master files (Api.QuestMasterFiles: worldmap.json, chapterN.json);
	/// a bundle of a Spine skeleton (skeletons) holds the blank skeleton "OBJECT.json"; a quest's ground
	/// "quest/playground/playground_N" holds "groundN.prefab", its atlas of the five background strips; any other name is a
	/// blank bundle: a zip with no entries.
	/// </summary>
	public static class Cdn
	{
		public const string Version = "1";
		static readonly string[] bundles = new[] { "voice/1001_710", "mbag/1", "data/master/quest" }
			// Each character's cut-in picture (the debug screen offers only the characters whose bundle the file list holds).
			.Concat(((object[])Api.master["character"]).Cast<Dictionary<string, object>>().Select(c => "cutin_char/" + c["id"])).ToArray();

		/// <summary>
		/// Blank Spine skeletons: bundle name (pattern), the skeleton's object name, and the animations the game plays
		/// on it. Each animation holds the root bone still for one second.
		/// </summary>
		static readonly (string bundle, string obj, string[] anims)[] skeletons =
		{
			(@"char/\d+", "motion", new[] { "idle", "wait", "run", "attack", "aim", "aim_loop", "aria", "aria_in", "aria_loop", "ability", "damage", "dead", "trans_in", "trans_loop", "trans_out" }
				.SelectMany(m => m.StartsWith("trans_") ? new[] { m } : new[] { m, "trans_" + m }).ToArray()),
			(@"quest/play_cursor_\d+", "motion", new[] { "quest_move", "quest_move_touch" }),
			(@"common/char_bg_effect_\d+", "motion", new[] { "fire", "water", "tree", "light", "dark", "god" }
				.SelectMany(a => new[] { "N", "R", "SR", "SSR", "UR", "GOD", "SGOD" }.SelectMany(r => new[] { r, r + "+" }).Select(r => "detail_" + a + "_" + r)).ToArray()),
			(@"battle_start/\d+", "skeleton", new[] { "vs_in", "vs_loop" }),
			(@"battle/result/(win|bosswin|enemywin)_\d+", "skeleton", new[] { "win01_in", "win01_loop" }),
			(@"battle/result/lose_\d+", "skeleton", new[] { "lose01_in", "lose01_loop" }),
			(@"home_bg/shop_dr_ef(/\d+|fect)", "motion", new[] { "yamishop" }),
			(@"effect/\d+", "effect", new[] { "hit" }),
			(@"cutin_motion/1", "skeleton", new[] { "cutin_L_1", "cutin_R_1" }),
			(@"quest/result/clear", "motion", new[] { "clear" }),
			(@"battle/result/classup", "classup", new[] { "classup" }),
			(@"common/rankup", "rankup", new[] { "rankup" }),
		};

		/// <summary>Events an animation fires, spread over its second: a battle's hit effect takes the hit ("dmg") and shows its
		/// number ("num"); the battle's opening shows its names, hands over to the battle, then loops.</summary>
		static readonly Dictionary<string, string[]> animEvents = new Dictionary<string, string[]> { { "hit", new[] { "dmg", "num" } }, { "vs_in", new[] { "vs_in", "vs_out", "vs_end" } } };

		/// <summary>Spine JSON of a skeleton with a root bone and the named animations.</summary>
		static string BlankSkeleton(string[] anims)
		{
			const string still = "{\"bones\":{\"root\":{\"rotate\":[{\"time\":0,\"angle\":0},{\"time\":1,\"angle\":0}]}}}";
			return "{\"skeleton\":{},\"bones\":[{\"name\":\"root\"}],\"animations\":{" + string.Join(",", anims.Select(a => "\"" + a + "\":" + (animEvents.TryGetValue(a, out var evs)
				? still.Substring(0, still.Length - 1) + ",\"events\":[" + string.Join(",", evs.Select((e, i) => "{\"time\":" + ((i + 1f) / (evs.Length + 1)).ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\"name\":\"" + e + "\"}")) + "]}" : still))) + "}}";
		}

		public static byte[] Get(string path, out string type)
		{
			string bundle = path.Split('?')[0];
			foreach (var sk in skeletons)
			{
				if (Regex.IsMatch(bundle, "(^|/)" + sk.bundle + "$")) return Zip(new Dictionary<string, string> { { sk.obj + ".json", BlankSkeleton(sk.anims) } }, out type);
			}
			var ground = Regex.Match(bundle, @"quest/playground/playground_(\d+)$");
			if (ground.Success)
				return Zip(new Dictionary<string, string> { { "ground" + ground.Groups[1].Value + ".prefab", "{\"UIAtlas\":{\"spriteList\":[" + string.Join(",", Enumerable.Range(0, 5).Select(i => "{\"name\":\"" + i + "\",\"width\":1000,\"height\":200}")) + "]}}" } }, out type);
			string file = path.Substring(path.LastIndexOf('/') + 1);
			if (file == "filelist" || file == "atlaslist")
			{
				var sb = new StringBuilder("Version:" + Version + "\n");
				if (file == "filelist")
				{
					foreach (string b in bundles)
					{
						sb.AppendFormat("{0},{1},0,{2},0\n", b, Hash(b), b.Length);
					}
				}
				return Zip(new Dictionary<string, string> { { "filelist.txt", sb.ToString() } }, out type);
			}
			if (path.Split('?')[0].EndsWith("data/master/quest", StringComparison.Ordinal)) return Zip(Api.QuestMasterFiles(), out type);
			return Zip(new Dictionary<string, string>(), out type);
		}

		static byte[] Zip(Dictionary<string, string> entries, out string type)
		{
			type = "application/octet-stream";
			var ms = new MemoryStream();
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			{
				foreach (var e in entries)
				{
					using (var w = new StreamWriter(zip.CreateEntry(e.Key).Open(), new UTF8Encoding(false))) w.Write(e.Value);
				}
			}
			return ms.ToArray();
		}

		/// <summary>A 32-digit hex hash of the name (what Hash128.Parse takes).</summary>
		static string Hash(string name)
		{
			return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(name))).ToLowerInvariant();
		}
	}
}
