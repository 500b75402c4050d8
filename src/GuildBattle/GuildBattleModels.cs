/*
 * Data models built from server response dictionaries for the guild battle screens. Every
 * constructor keeps its field defaults when the dictionary is null and sets only the keys that are
 * present. Each value is converted through ToString and parsed, so a present but non-numeric value
 * throws. Nested arrays are expanded into lists of the other models, and PartyInfo and GuildStatus
 * turn a server-given remaining time into a countdown measured from their own construction.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GuildBattle
{

	public class BattleLog
	{
		public string time = string.Empty;
		public string text = string.Empty;
		/// <summary>
		/// Splits an entry into a five-character time and the text after the sixth character,
		/// skipping the separator; "12:34 Won" gives "12:34" and "Won". A non-empty string needs at
		/// least six characters.
		/// </summary>
		public BattleLog(string s)
		{
			if(string.IsNullOrEmpty(s) == false) {
				string ti = s.Substring(0,5);
				string lo = s.Substring(6);
				if(ti != null) {
					time = ti;
				}
				if(lo != null) {
					text = lo;
				}
			}
		}
	}

	public class MemberInfo
	{
		public string uid = string.Empty;
		public string name = string.Empty;
		public long join = 0;
		public bool entry = false;
		public long wins = 0;
		public long point = 0;
		public List<BattleChara> chara = new List<BattleChara>();

		public MemberInfo(IDictionary<string, object> data) {
			if(data == null) return;
			object obj;
			if(data.TryGetValue("uid", out obj)) {
				uid = obj.ToString();
			}
			if(data.TryGetValue("name", out obj)) {
				name = obj.ToString();
			}
			if(data.TryGetValue("joindt", out obj)) {
				join = long.Parse(obj.ToString());
			}
			if(data.TryGetValue("entry", out obj)) {
				// Only the exact string "1" counts as entered; values such as "true" or "2" leave
				// it false.
				entry = obj.ToString() == "1";
			}
			if(data.TryGetValue("wins", out obj)) {
				wins = long.Parse(obj.ToString());
			}
			if(data.TryGetValue("point", out obj)) {
				point = long.Parse(obj.ToString());
			}
			if(data.TryGetValue("party", out obj)) {
				object[] array = obj as object[];
				// Each element becomes a BattleChara; an element that is not a dictionary is
				// passed as null, which leaves that character's defaults.
				foreach (object ary in array) {
					chara.Add(new BattleChara(ary as IDictionary<string, object>));
				}
			}
		}
	}

	public class GuildInfo
	{
		public long gid = 0;
		public string name = string.Empty;
		public int point = 0;
		public int anim = 3;
		public int efid = 0;
		public int rank = 0;
		public int chain = 0;
		/// <summary>
		/// anim defaults to 3 when its key is absent, while the other numbers default to 0.
		/// </summary>
		public GuildInfo(IDictionary<string, object> data)
		{
			if(data == null) return;
			object obj;
			if(data.TryGetValue("gid", out obj)) {
				gid = long.Parse(obj.ToString());
			}
			if(data.TryGetValue("point", out obj)) {
				point = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("name", out obj)) {
				name = obj.ToString();
			}
			if(data.TryGetValue("anim", out obj)) {
				anim = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("efid", out obj)) { // 効果内容
				efid = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("rank", out obj)) { // 順位
				rank = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("chain", out obj)) { // チェイン
				chain = int.Parse(obj.ToString());
			}
		}
	}
	
	public class PartyInfo
	{
		public int pid = 0;
		/// <summary>
		/// Captured at construction; GetRemain counts ctime down from here using real time, which
		/// Time.timeScale does not affect.
		/// </summary>
		public float startTime = Time.realtimeSinceStartup;
		public long ctime = 0;
		public long cmax = 20;

		public PartyInfo(IDictionary<string, object> data)
		{
			if(data == null) return;
			object obj;
			if(data.TryGetValue("pid", out obj)) {
				pid = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("ctime", out obj)) {
				ctime = long.Parse(obj.ToString());
			}
			if(data.TryGetValue("cmax", out obj)) {
				cmax = long.Parse(obj.ToString());
			}
		}
		/// <summary>
		/// Seconds of cooldown left: ctime 30 on an object created 12 s ago gives 18, and any time
		/// past 30 s gives 0.
		/// </summary>
		public float GetRemain()
		{
			float time = Time.realtimeSinceStartup - startTime;
			if(this.ctime > time) {
				return this.ctime - time;
			}
			return 0;
		}
		/// <summary>
		/// Fraction of the cooldown that has elapsed, from 0 to 1; cmax 20 with 5 s left gives 1 −
		/// 5/20 = 0.75. A cmax of 0 or less reports 1, which avoids dividing by zero.
		/// </summary>
		public float cooltime {
			get {
				if(this.cmax <= 0) return 1;
				return Mathf.Clamp01(1 - GetRemain() / this.cmax);
			}
		}
	}
	
	public class MoveInfo
	{
		public long from = 0;
		public long to = 0;
		public MoveInfo(IDictionary<string, object> data)
		{
			if(data == null) return;
			object obj;
			if(data.TryGetValue("from", out obj)) {
				from = long.Parse(obj.ToString());
			}
			if(data.TryGetValue("to", out obj)) {
				to = long.Parse(obj.ToString());
			}
		}
	}

	public class BattleResult
	{
		public long point = 0; // 得点
		// スロット関連
		public RESULTTYPE restype = 0; // スロット結果
		public long restypept = 0; // スロット結果得点 
		// ゲージ関連
		public long remainpt = 0; // ゲージ得点
		public long hppt = 0; // 減少したhpに応じた得点
		public long turnpt = 0; // 与ダメージによる得点
		// 遭遇ナビ関連
		public int navi_id = 0; // 遭遇したナビID
		public List<ColosseumData.NaviAction> naviActions = new List<ColosseumData.NaviAction>();
		// チェイン関連
		public int chain = 0; // チェイン数
		public float chainbonus = 0; // チェインボーナス倍率
		
		public BattleResult(IDictionary<string, object> data)
		{
			if(data == null) return;
			object obj;
			if(data.TryGetValue("point", out obj)) { // 得点
				point = long.Parse(obj.ToString());
			}
			if(data.TryGetValue("restype", out obj)) { // スロット結果
				// The number is cast to RESULTTYPE without checking that it names a defined value.
				restype = (RESULTTYPE)int.Parse(obj.ToString());
			}
			if(data.TryGetValue("restypept", out obj)) { // スロット結果得点
				restypept = long.Parse(obj.ToString());
			}
			if(data.TryGetValue("remainpt", out obj)) { // ゲージ得点
				remainpt = long.Parse(obj.ToString());
			}
			if(data.TryGetValue("hppt", out obj)) { // 減ったhp得点
				hppt = long.Parse(obj.ToString());
			}
			if(data.TryGetValue("turnpt", out obj)) { // ダメージ得点
				turnpt = long.Parse(obj.ToString());
			}
			if(data.TryGetValue("chain", out obj)) { // チェイン数
				chain = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("chainbonus", out obj)) { // チェイン倍率
				chainbonus = float.Parse(obj.ToString());
			}
			if(data.TryGetValue("navi_id", out obj)) { // 遭遇したナビのID
				navi_id = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("naviact", out obj)) {
				object[] array = obj as object[];
				foreach (object ary in array) {
					naviActions.Add(new ColosseumData.NaviAction(ary as IDictionary<string, object>));
				}
			}
		}
	}

	public class GuildStatus
	{
		public long remain = 0;
		public List<GuildInfo> guild = new List<GuildInfo>();
		public List<PartyInfo> party = new List<PartyInfo>();
		public List<MoveInfo> move = new List<MoveInfo>();
		public List<BattleLog> log = new List<BattleLog>();
		/// <summary>
		/// Baseline for GetRemain, so remain counts down from when this status was parsed.
		/// </summary>
		public float startTime = Time.realtimeSinceStartup;
		public GuildStatus(IDictionary<string, object> data)
		{
			if(data == null) return;
			object obj;
			if(data.TryGetValue("remain", out obj)) {
				remain = long.Parse(obj.ToString());
			}
			if(data.TryGetValue("guild", out obj)) {
				object[] array = obj as object[];
				foreach (object ary in array) {
					guild.Add(new GuildInfo(ary as IDictionary<string, object>));
				}
			}
			if(data.TryGetValue("party", out obj)) {
				object[] array = obj as object[];
				foreach (object ary in array) {
					party.Add(new PartyInfo(ary as IDictionary<string, object>));
				}
			}
			if(data.TryGetValue("move", out obj)) {
				object[] array = obj as object[];
				foreach (object ary in array) {
					move.Add(new MoveInfo(ary as IDictionary<string, object>));
				}
			}
			if(data.TryGetValue("logs", out obj)) {
				object[] array = obj as object[];
				foreach (object ary in array) {
					// Each log entry's text goes through BattleLog, so every non-empty entry must
					// meet its six-character rule.
					log.Add(new BattleLog(ary.ToString()));
				}
			}
		}
		public float GetRemain()
		{
			float time = Time.realtimeSinceStartup - this.startTime;
			if(this.remain > time) {
				return this.remain - time;
			}
			return 0;
		}
	}

	public class BattleChara : CharacterIconBase.Data
	{
		/// <summary>
		/// Fills the inherited icon fields; keys that are absent leave those fields as the base
		/// class set them.
		/// </summary>
		public BattleChara(IDictionary<string, object> data){
			if(data == null) return;
			object obj;
			if(data.TryGetValue("mid", out obj)) {
				mid = long.Parse(obj.ToString());
			}
			if(data.TryGetValue("attr", out obj)) {
				attr = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("rare", out obj)) {
				rare = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("awake", out obj)) {
				awake = int.Parse(obj.ToString());
			}
		}
	}
	public class BattleParty
	{
        public PartyData.Parties partydata = new PartyData.Parties();
        public BattleParty(AssetBundleLoader loader, IDictionary<string, object> data)
        {
            partydata.Init(loader, data, 5, null);
        }
	}
}
