using System.Collections.Generic;
using UnityEngine;

namespace MypageData
{
	/// <summary>
	/// One character of a home party, read from the home/ answer's "chars" rows. Its illustration
	/// bundle is queued on the loader when read, and the textures are taken from it after the load.
	/// </summary>
	public class Char
	{
		public string cid = string.Empty;
		public long mid;
		public int rare;
		public int attr;
		public int awake;
		public int level;
		public int levelmax;
		public int hp;
		public int atk;
		public int def;
		public int agi;
		public int pos;
		public MasterData.Character master;

		public Char(AssetBundleLoader loader, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("cid", out obj)) cid = obj.ToString();
			if (data.TryGetValue("mid", out obj)) mid = long.Parse(obj.ToString());
			if (data.TryGetValue("rare", out obj)) rare = int.Parse(obj.ToString());
			if (data.TryGetValue("attr", out obj)) attr = int.Parse(obj.ToString());
			if (data.TryGetValue("awake", out obj)) awake = int.Parse(obj.ToString());
			if (data.TryGetValue("level", out obj)) level = int.Parse(obj.ToString());
			if (data.TryGetValue("levelmax", out obj)) levelmax = int.Parse(obj.ToString());
			if (data.TryGetValue("hp", out obj)) hp = int.Parse(obj.ToString());
			if (data.TryGetValue("offense", out obj)) atk = int.Parse(obj.ToString());
			if (data.TryGetValue("defense", out obj)) def = int.Parse(obj.ToString());
			if (data.TryGetValue("agility", out obj)) agi = int.Parse(obj.ToString());
			if (data.TryGetValue("pos", out obj)) pos = int.Parse(obj.ToString());
			master = MonoSingleton<DataManager>.instance.GetCharacter(mid);
			if (loader != null && mid != 0)
			{
				loader.Add(IllustAssetName);
			}
		}

		public string IllustAssetName { get { return "char_illust/" + mid; } }

		public Texture LoadIllustTexture(AssetBundleLoader loader)
		{
			return loader.LoadObject(IllustAssetName, "N.png") as Texture2D;
		}

		public Texture LoadAttrTexture(AssetBundleLoader loader)
		{
			return loader.LoadObject(IllustAssetName, "attr" + attr + ".png") as Texture2D;
		}

		public Texture LoadBackTexture(AssetBundleLoader loader)
		{
			return loader.LoadObject(IllustAssetName, "back.png") as Texture2D;
		}
	}

	/// <summary>
	/// One party of the home/ answer: its id, name, battle power and characters in slot order.
	/// </summary>
	public class Party
	{
		public int pid;
		public string name = string.Empty;
		public int bpt;
		public bool main;
		public List<Char> chars = new List<Char>();

		public Party()
		{
		}

		public Party(AssetBundleLoader loader, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("pid", out obj)) pid = int.Parse(obj.ToString());
			if (data.TryGetValue("name", out obj) && obj != null) name = obj.ToString();
			if (data.TryGetValue("bpt", out obj)) bpt = int.Parse(obj.ToString());
			if (data.TryGetValue("main", out obj)) main = int.Parse(obj.ToString()) == 1;
			if (data.TryGetValue("chars", out obj) && obj is object[])
			{
				foreach (var c in (object[])obj)
				{
					chars.Add(new Char(loader, c as IDictionary<string, object>));
				}
				chars.Sort((a, b) => a.pos.CompareTo(b.pos));
			}
		}

		public bool is_empty { get { return chars.Count == 0; } }
	}

	/// <summary>
	/// The home parties in the order the server sends them; Get of an index past the end gives an
	/// empty party.
	/// </summary>
	public class Parties
	{
		private List<Party> list = new List<Party>();

		public void Add(AssetBundleLoader loader, IDictionary<string, object> data)
		{
			list.Add(new Party(loader, data));
		}

		public Party Get(int idx)
		{
			return (idx >= 0 && idx < list.Count) ? list[idx] : new Party();
		}
	}
}
