/*
 * Builds a guild summary from a key-value result, with a nested GuildMaster taken from the
 * "master" entry. The master's hp, atk, def and agi are read from the same nested "char"
 * dictionary that also builds its CharacterIconBase.Data. The AssetBundleLoader is handed down
 * from the guild to the master, which uses it to register the character's master id on a new
 * CharacterIconAsset. A missing key leaves its default value, and master stays null when "master"
 * is absent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LinkField
{
	internal class LinkFieldGuildData
	{
		internal class GuildMaster
		{
			internal string uid { get; private set; }
			internal string name { get; private set; }
			internal int rank { get; private set; }

			internal int title1 { get; private set; }
			internal int title2 { get; private set; }

			internal int hp { get; private set; }
			internal int atk { get; private set; }
			internal int def { get; private set; }
			internal int agi { get; private set; }

			internal CharacterIconBase.Data charData;

			internal bool isFriend { get; private set; }

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="loader">Loader.</param>
			/// <param name="data">Data.</param>
			internal GuildMaster(AssetBundleLoader loader,IDictionary<string, object> data)
			{
				object obj;
				// data must not be null, since TryGetValue is called on it straight away.
				if (data.TryGetValue("uid", out obj))
				{
					uid = obj.ToString();
				}
				if (data.TryGetValue ("name", out obj)) {
					name = obj.ToString ();
				}
				if (data.TryGetValue ("rank", out obj)) {
					rank = int.Parse (obj.ToString ());
				}
				if (data.TryGetValue ("title1", out obj)) {
					title1 = int.Parse (obj.ToString ());
				}
				if (data.TryGetValue ("title2", out obj)) {
					title2 = int.Parse (obj.ToString ());
				}
				// The "char" value is expected to be a dictionary. It is read twice, once as icon
				// data and once for the four stats.
				if (data.TryGetValue ("char", out obj)) {
					charData = new CharacterIconBase.Data (obj as IDictionary<string, object>);
					IDictionary<string, object> dic = obj as IDictionary<string, object>;
					// obj is reused for the nested lookups. This is harmless because the "friend"
					// lookup below assigns it afresh.
					if (dic.TryGetValue ("hp", out obj)) {
						hp = int.Parse (obj.ToString ());
					}
					if (dic.TryGetValue ("atk", out obj)) {
						atk = int.Parse (obj.ToString ());
					}
					if (dic.TryGetValue ("def", out obj)) {
						def = int.Parse (obj.ToString ());
					}
					if (dic.TryGetValue ("agi", out obj)) {
						agi = int.Parse (obj.ToString ());
					}
					// The asset object is only local and is not stored on the master. The
					// constructor's visible effect is to add charData.mid to the load list built
					// on the given loader.
					CharacterIconAsset iconASset = new CharacterIconAsset(loader);
					iconASset.AddLoadMasterId(charData.mid);
				}
				if (data.TryGetValue ("friend", out obj)) {
					// True only when the value parses to exactly 1.
					isFriend = int.Parse(obj.ToString()) == 1;
				}
			}
		}
			
		internal long gid { get; private set; }
		internal string name { get; private set; }
		internal int level { get; private set; }
		internal int memberNum { get; private set; }
		internal int rankAvg { get; private set; }
		/// <summary>
		/// Stays null when the guild data has no "master" entry, so callers must check it before
		/// use.
		/// </summary>
		internal GuildMaster master;

		internal LinkFieldGuildData(AssetBundleLoader loader,IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("gid", out obj))
			{
				gid = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("name", out obj))
			{
				name = obj.ToString();
			}
			if (data.TryGetValue("level", out obj))
			{
				level = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("mbrnum", out obj))
			{
				memberNum = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("rankavg", out obj))
			{
				rankAvg = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("master", out obj))
			{
				// The same loader is passed on so that the master's icon registration uses the
				// guild's loader.
				master = new GuildMaster(loader,obj as IDictionary<string, object>);
			}

		}

	}
}
