using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#pragma warning disable 618 // MasterData.Skill is marked obsolete, but callers of GetSkill still use it.

/// <summary>
/// Holds the account (kept in PlayerPrefs), the player's data and the master data sent by the server
/// ("master/" after login), and answers the look-ups into it.
/// </summary>
public partial class DataManager : MonoSingleton<DataManager>
{
	private const string AccKey = "acc";
	private const string PasswordKey = "password";

	private string _acc;
	private string _password;

	public string userName;
	public PlayerData playerData;
	public Dictionary<string, object> navitext;
	// When set, a master record that fails to parse is logged and skipped instead of stopping the load.
	public bool enableCatchDataException;
	// Handover id of the player who invited this one (from the invitation link), sent once by MyPage.
	public string invitaterHoid;
	// Campaign code waiting to be redeemed (CampaignPresent), null when none.
	public CampaignData campaignData;

	public class CampaignData
	{
		public string cid;
		public string code;
	}

	private Dictionary<long, MasterData.Character> characters = new Dictionary<long, MasterData.Character>();
	private Dictionary<int, MasterData.Skill2> skill2s = new Dictionary<int, MasterData.Skill2>();
	private List<MasterData.SkillCard> skillCards = new List<MasterData.SkillCard>();
	private List<MasterData.SkillTag> skillTags = new List<MasterData.SkillTag>();
	private Dictionary<long, MasterData.Equipment> equipments = new Dictionary<long, MasterData.Equipment>();
	private Dictionary<long, MasterData.Item> items = new Dictionary<long, MasterData.Item>();
	private Dictionary<long, MasterData.Monster> monsters = new Dictionary<long, MasterData.Monster>();
	private List<string> ngWords = new List<string>();
	private Dictionary<long, MasterData.ChatStamp> chatStamps = new Dictionary<long, MasterData.ChatStamp>();
	private Dictionary<string, MasterData.ChatStampAtlas> chatStampAtlases = new Dictionary<string, MasterData.ChatStampAtlas>();
	private List<MasterData.CharaLevel> charaLevels = new List<MasterData.CharaLevel>();
	private Dictionary<long, MasterData.Title> titles = new Dictionary<long, MasterData.Title>();
	private Dictionary<int, MasterData.MikoProfile> mikoProfiles = new Dictionary<int, MasterData.MikoProfile>();
	private Dictionary<long, MasterData.MultiSkill> multiSkills = new Dictionary<long, MasterData.MultiSkill>();
	private System.Random random = new System.Random();

	public override void OnInitialize()
	{
		_acc = PlayerPrefs.GetString(AccKey, string.Empty);
		_password = PlayerPrefs.GetString(PasswordKey, string.Empty);
	}

	#region Account

	/// <summary>Account id; written to PlayerPrefs when set (the caller saves).</summary>
	public string acc
	{
		get { return _acc; }
		set
		{
			_acc = value;
			PlayerPrefs.SetString(AccKey, value ?? string.Empty);
		}
	}

	public string password
	{
		get { return _password; }
		set
		{
			_password = value;
			PlayerPrefs.SetString(PasswordKey, value ?? string.Empty);
		}
	}

	/// <summary>Forgets the stored account, so the next start makes a new one.</summary>
	public void InitAccount()
	{
		_acc = string.Empty;
		_password = string.Empty;
		PlayerPrefs.DeleteKey(AccKey);
		PlayerPrefs.DeleteKey(PasswordKey);
		PlayerPrefs.Save();
	}

	public string GetUserName()
	{
		return userName ?? string.Empty;
	}

	/// <summary>Drops what the session loaded (player, master data); the account stays.</summary>
	public void Reset()
	{
		userName = null;
		playerData = null;
		navitext = null;
		ResetSession();
		ApplyMaster(new Dictionary<string, object>());
	}

	partial void ResetSession();

	/// <summary>Creates or updates playerData from an answer's "player" map.</summary>
	public void SetPlayerData(IDictionary<string, object> data)
	{
		if (data == null)
		{
			return;
		}
		if (playerData == null)
		{
			playerData = new PlayerData(data);
		}
		else
		{
			playerData.Init(data);
		}
	}

	#endregion

	#region Master data load

	/// <summary>Asks the server for the master data and waits for its answer (or its failure).</summary>
	public IEnumerator InitDataManager()
	{
		bool done = false;
		var service = new ProtocolService.DefaultService();
		service.url = "master/";
		service.isLoading = false;
		service.onRecieveResponse += s =>
		{
			try
			{
				ApplyMaster(s.responseObject.param);
			}
			finally
			{
				done = true;
			}
		};
		service.onRecieveResponseError += s => done = true;
		ProtocolManager.Request(service);
		// A request dropped after a failure never calls back, so the wait also ends then.
		while (!done && !MonoSingleton<ProtocolManager>.instance.IsDisabled())
		{
			yield return null;
		}
	}

	private void ApplyMaster(IDictionary<string, object> answer)
	{
		characters = Table(Load<MasterData.Character>(answer, "character"), c => c.id);
		skill2s = Table(Load<MasterData.Skill2>(answer, "skill"), s => s.id);
		skillCards = Load<MasterData.SkillCard>(answer, "skillcard");
		skillTags = Load<MasterData.SkillTag>(answer, "skilltag");
		equipments = Table(Load<MasterData.Equipment>(answer, "equipment"), e => e.id);
		items = Table(Load<MasterData.Item>(answer, "item"), i => (long)i.id);
		monsters = Table(Load<MasterData.Monster>(answer, "monster"), m => m.id);
		ngWords = Load<MasterData.NGWord>(answer, "ngword").Select(w => w.ngword).Where(w => !string.IsNullOrEmpty(w)).ToList();
		chatStamps = Table(Load<MasterData.ChatStamp>(answer, "chatstamp"), c => c.mid);
		chatStampAtlases = Table(Load<MasterData.ChatStampAtlas>(answer, "chatstampatlas").Where(a => a.name != null), a => a.name);
		charaLevels = Load<MasterData.CharaLevel>(answer, "charalevel").OrderBy(l => l.level).ToList();
		titles = Table(Load<MasterData.Title>(answer, "title"), t => (long)t.tid);
		mikoProfiles = Table(Load<MasterData.MikoProfile>(answer, "miko"), m => m.id);
		multiSkills = Table(Load<MasterData.MultiSkill>(answer, "multiskill"), m => m.msid);
		object p;
		if (answer.TryGetValue("player", out p))
		{
			SetPlayerData(p as IDictionary<string, object>);
		}
	}

	/// <summary>Builds the records of one table: an array of maps, or a map of id to map.</summary>
	private List<T> Load<T>(IDictionary<string, object> answer, string key) where T : MasterData.Base, new()
	{
		var list = new List<T>();
		object value;
		if (answer == null || !answer.TryGetValue(key, out value) || value == null)
		{
			return list;
		}
		var map = value as IDictionary<string, object>;
		var rows = (map != null) ? map.Values : value as IEnumerable;
		if (rows == null || value is string)
		{
			return list;
		}
		foreach (var row in rows)
		{
			var record = row as IDictionary<string, object>;
			if (record == null)
			{
				continue;
			}
			var item = new T();
			try
			{
				item.Init(record);
			}
			catch (Exception e)
			{
				if (!enableCatchDataException)
				{
					throw;
				}
				Debug.LogError("master " + key + ": " + e.Message);
				continue;
			}
			list.Add(item);
		}
		return list;
	}

	#endregion

	#region Look-ups

	public MasterData.Character GetCharacter(long mid)
	{
		return Find(characters, mid);
	}

	public IEnumerable<MasterData.Character> AllCharacterList()
	{
		return characters.Values.OrderBy(c => c.id);
	}

	public IEnumerable<string> AllCharacterMIds()
	{
		return characters.Keys.OrderBy(k => k).Select(k => k.ToString());
	}

	public int CharacterTotalCount()
	{
		return characters.Count;
	}

	/// <summary>A character id picked at random (debug data); 0 when none is known.</summary>
	public long DebugRandomCharacterMId()
	{
		if (characters.Count == 0)
		{
			return 0;
		}
		return characters.Keys.ElementAt(random.Next(characters.Count));
	}

	/// <summary>The skill record seen through the older MasterData.Skill type (its info string is not filled).</summary>
	public MasterData.Skill GetSkill(int id)
	{
		return GetSkill2(id);
	}

	public MasterData.Skill GetSkill(string id)
	{
		int n;
		return int.TryParse(id, out n) ? GetSkill(n) : null;
	}

	public MasterData.Skill2 GetSkill2(int id)
	{
		return Find(skill2s, id);
	}

	public MasterData.Skill2 GetSkill2(string id)
	{
		int n;
		return int.TryParse(id, out n) ? GetSkill2(n) : null;
	}

	public IEnumerable<MasterData.Skill2> AllSkill2List()
	{
		return skill2s.Values.OrderBy(s => s.id);
	}

	/// <summary>Skills of one type (1 skill, 2 ability).</summary>
	public IEnumerable<MasterData.Skill2> AllSkill2List(int type)
	{
		return AllSkill2List().Where(s => s.type == type);
	}

	/// <summary>The levels of one ability group, lowest first.</summary>
	public IEnumerable<MasterData.Skill2> GetGroupSkill2List(int group)
	{
		return skill2s.Values.Where(s => s.group == group).OrderBy(s => s.level);
	}

	/// <summary>The skills an accessory carries.</summary>
	public IEnumerable<MasterData.Skill2> GetAccessorySkill2List(long acceMid)
	{
		return skill2s.Values.Where(s => s.acceMid == acceMid);
	}

	public IEnumerable<MasterData.SkillTag> GetSkillTags()
	{
		return skillTags;
	}

	/// <summary>The skill-card character of the same type, attribute and rarity as the skill, or null.</summary>
	public MasterData.Character ConvertFromSkillToCard(MasterData.Skill2 skill)
	{
		if (skill == null)
		{
			return null;
		}
		var card = skillCards.FirstOrDefault(c => c.type == skill.type && c.attr == skill.attr && c.rare == skill.rare);
		return (card == null) ? null : GetCharacter(card.cardMid);
	}

	public MasterData.Equipment GetEquipment(long mid)
	{
		return Find(equipments, mid);
	}

	public IEnumerable<MasterData.Equipment> AllEquipmentList()
	{
		return equipments.Values.OrderBy(e => e.id);
	}

	public MasterData.Item getItemData(long id)
	{
		return Find(items, id);
	}

	public MasterData.Monster GetMonster(long mid)
	{
		return Find(monsters, mid);
	}

	public MasterData.MultiSkill GetMultiMaster(long msid)
	{
		return Find(multiSkills, msid);
	}

	public MasterData.MikoProfile GetMikoMaster(int id)
	{
		return Find(mikoProfiles, id);
	}

	public MasterData.Title GetTitleMaster(int id)
	{
		return Find(titles, id);
	}

	public Dictionary<long, MasterData.Title> GetTitleMaster()
	{
		return titles;
	}

	public MasterData.ChatStamp GetChatStamp(long mid)
	{
		return Find(chatStamps, mid);
	}

	public IEnumerable<MasterData.ChatStamp> GetAllChatStamp()
	{
		return chatStamps.Values;
	}

	public MasterData.ChatStampAtlas GetChatStampAtlas(string name)
	{
		return (name == null) ? null : Find(chatStampAtlases, name);
	}

	public IEnumerable<MasterData.ChatStampAtlas> GetAllChatStampAtlas()
	{
		return chatStampAtlases.Values;
	}

	/// <summary>True when the text holds any NG word (case ignored).</summary>
	public bool FindNGWord(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}
		return ngWords.Any(w => text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0);
	}

	/// <summary>The highest level whose total exp is reached by exp, or null when none is.</summary>
	public MasterData.CharaLevel GetNearestCharaLevel(long exp)
	{
		return charaLevels.LastOrDefault(l => l.exp <= exp);
	}

	/// <summary>Exp still needed from exp to the level after level; 0 when there is no such level.</summary>
	public long GetNextExp(int level, long exp)
	{
		var next = charaLevels.FirstOrDefault(l => l.level > level);
		return (next == null) ? 0 : next.exp - exp;
	}

	/// <summary>A table by key where a repeated key keeps the last record.</summary>
	private static Dictionary<K, V> Table<K, V>(IEnumerable<V> list, Func<V, K> key)
	{
		var table = new Dictionary<K, V>();
		foreach (var v in list)
		{
			table[key(v)] = v;
		}
		return table;
	}

	private static V Find<K, V>(Dictionary<K, V> table, K key) where V : class
	{
		V value;
		return table.TryGetValue(key, out value) ? value : null;
	}

	#endregion
}
