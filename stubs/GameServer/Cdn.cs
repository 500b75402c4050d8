// Stand-in for the game's CDN (cdn.gameserver.example/game/...): file lists and blank asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GameServer
{
	/// <summary>
	/// Asset bundles are zip archives (as the AssetBundle stand-in reads them). "filelist" and "atlaslist" hold
	/// one entry "filelist.txt" (lines "Version:N" and "name,hash,crc,length,preload", as AssetManifest parses);
	/// "data/master/quest" holds the quest master files (Api.QuestMasterFiles: worldmap.json, chapterN.json);
	/// any other name is a blank bundle: a zip with no entries.
	/// </summary>
	public static class Cdn
	{
		public const string Version = "1";
		static readonly string[] bundles = { "voice/1001_710", "mbag/1", "data/master/quest" };

		public static byte[] Get(string path, out string type)
		{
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
