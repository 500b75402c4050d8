/*
 * Turns server response dictionaries for card and accessory enhancement into typed objects:
 * character cards, accessories, before and after detail pairs, title and text messages, and
 * results with a status code. Each constructor reads only the keys it finds and parses each value
 * through ToString and then int or long parsing, so a missing key leaves the field's default.
 * Detail, AccsDetail, Result and AccsResult build their nested Card, AccsIcon and Message objects
 * from sub-dictionaries. Card and AccsIcon end by looking up their master data through
 * DataManager.instance with the mid they parsed.
 */
using System.Collections.Generic;

namespace ChangeRarityData {
	/// <summary>
	/// キャラクターカード
	/// </summary>
	public class Card : CharacterIcon.Data {
		public int type;										// タイプ
		public int level;										// キャラレベル
		public int maxlevel;									// キャラ最大レベル
		public int offense;
		public int defense;
		public int hp;
		public int agility;
		public int b_offense;
		public int b_defense;
		public int b_hp;
		public int b_agility;
		public int nextexp;
		public int nextexprate;
		public int skslot;
		public int pskslot;
		public int created;
		public long id;
		public long otherarms;
		public GODUPSTATUS godUpStatus;							//神化ステータス
		public GodUpInfo godUpInfo;								//神化情報
		public int max_hp;
		public int max_offense;
		public int max_defense;
		public int max_agility;
		public MasterData.Character master;
		/// <summary>
		/// Both lists start empty and stay empty when the response has no pskills or skills key, so
		/// they can be iterated without a null check.
		/// </summary>
		public List<Skill> abilities = new List<Skill>();
		public List<Skill> skills = new List<Skill>();

		/// <summary>
		/// Every key is optional. A value of 12 or "12" parses the same way because it goes through
		/// ToString first, while a non-numeric string makes Parse throw FormatException and aborts
		/// construction. cid, mid, rare, attr, awake, flock and party are inherited members filled
		/// here.
		/// </summary>
		public Card(IDictionary<string, object> data) {
			object work;
			if (data.TryGetValue("cid", out work)) {
				this.cid = work.ToString();
			}
			if (data.TryGetValue("mid", out work)) {
				this.mid = long.Parse(work.ToString());
			}
			if (data.TryGetValue("type", out work)) {
				this.type = int.Parse(work.ToString());
			}
			if (data.TryGetValue("rare", out work)) {
				this.rare = int.Parse(work.ToString());
			}
			if (data.TryGetValue("attr", out work)) {
				this.attr = int.Parse(work.ToString());
			}
			// The response key is awake_cnt while the inherited member is awake.
			if (data.TryGetValue("awake_cnt", out work)) {
				this.awake = int.Parse(work.ToString());
			}
			if (data.TryGetValue("flock", out work)) {
				this.flock = int.Parse(work.ToString());
			}
			if (data.TryGetValue("party", out work)) {
				this.party = int.Parse(work.ToString());
			}
			if (data.TryGetValue("level", out work)) {
				this.level = int.Parse(work.ToString());
			}
			if (data.TryGetValue("maxlevel", out work)) {
				this.maxlevel = int.Parse(work.ToString());
			}
			if (data.TryGetValue("offense", out work)) {
				this.offense = int.Parse(work.ToString());
			}
			if (data.TryGetValue("defense", out work)) {
				this.defense = int.Parse(work.ToString());
			}
			if (data.TryGetValue("hp", out work)) {
				this.hp = int.Parse(work.ToString());
			}
			if (data.TryGetValue("agility", out work)) {
				this.agility = int.Parse(work.ToString());
			}
			if (data.TryGetValue("b_offense", out work)) {
				this.b_offense = int.Parse(work.ToString());
			}
			if (data.TryGetValue("b_defense", out work)) {
				this.b_defense = int.Parse(work.ToString());
			}
			if (data.TryGetValue("b_hp", out work)) {
				this.b_hp = int.Parse(work.ToString());
			}
			if (data.TryGetValue("b_agility", out work)) {
				this.b_agility = int.Parse(work.ToString());
			}
			if (data.TryGetValue("nextexp", out work)) {
				this.nextexp = int.Parse(work.ToString());
			}
			if (data.TryGetValue("nextexprate", out work)) {
				this.nextexprate = int.Parse(work.ToString());
			}
			if (data.TryGetValue("skslot", out work)) {
				this.skslot = int.Parse(work.ToString());
			}
			if (data.TryGetValue("pskslot", out work)) {
				this.pskslot = int.Parse(work.ToString());
			}
			if (data.TryGetValue("created", out work)) {
				this.created = int.Parse(work.ToString());
			}
			if (data.TryGetValue("id", out work)) {
				this.id = long.Parse(work.ToString());
			}
			if (data.TryGetValue("otherarms", out work)) {
				this.otherarms = long.Parse(work.ToString());
			}
			if (data.TryGetValue("god_up_status", out work)) {
				// The integer is cast to GODUPSTATUS with no range check, so a number outside the
				// enum yields an unnamed enum value.
				this.godUpStatus = (GODUPSTATUS)int.Parse(work.ToString());
			}
			if (data.TryGetValue("max_hp", out work)) {
				this.max_hp = int.Parse(work.ToString());
			}
			if (data.TryGetValue("max_offense", out work)) {
				this.max_offense = int.Parse(work.ToString());
			}
			if (data.TryGetValue("max_defense", out work)) {
				this.max_defense = int.Parse(work.ToString());
			}
			if (data.TryGetValue("max_agility", out work)) {
				this.max_agility = int.Parse(work.ToString());
			}

			if (data.TryGetValue("god_up_info", out work)) {
				this.godUpInfo = new GodUpInfo(work as IDictionary<string, object>);
			}

			// pskills holds one dictionary per entry and fills abilities; if the value is not an
			// object[], the as cast gives null and the foreach throws NullReferenceException.
			if (data.TryGetValue("pskills", out work)) {
				foreach (object item in work as object[]) {
					this.abilities.Add(new Skill(item as IDictionary<string, object>));
				}
			}
			// Unlike pskills, skills is an array of bare ids, so each element goes through the int
			// constructor of Skill.
			if (data.TryGetValue("skills", out work)) {
				foreach (object item2 in work as object[]) {
					this.skills.Add(new Skill(int.Parse(item2.ToString())));
				}
			}
			// Runs last so it can use the mid parsed above; without a mid key the lookup is made
			// with the default 0.
			this.master = DataManager.instance.GetCharacter(mid);
		}
	}
	/// <summary>
	/// アクセサリ
	/// </summary>
	public class AccsIcon : AccessoryIcon.Data {
		public string name = string.Empty;
		public long id;
		public int level;
		public int maxlevel;
		public int nextexp;
		public int hp;
		public int offense;
		public int defense;
		public int agility;
		public int created;
		public MasterData.Skill2 skill;
		public int exp;         // アクセサリ強化：経験値
		public int matrexp;     // アクセサリ分解：マトリクス

		public GodUpInfo godUpInfo;

		public AccsIcon(IDictionary<string, object> data) {
			object work;
			if (data.TryGetValue("eid", out work)) {
				this.eid = work.ToString();
			}
			if (data.TryGetValue("mid", out work)) {
				this.mid = long.Parse(work.ToString());
			}
			if (data.TryGetValue("level", out work)) {
				this.level = int.Parse(work.ToString());
			}
			if (data.TryGetValue("maxlevel", out work)) {
				this.maxlevel = int.Parse(work.ToString());
			}
			if (data.TryGetValue("hp", out work)) {
				this.hp = int.Parse(work.ToString());
			}
			if (data.TryGetValue("offense", out work)) {
				this.offense = int.Parse(work.ToString());
			}
			if (data.TryGetValue("defense", out work)) {
				this.defense = int.Parse(work.ToString());
			}
			if (data.TryGetValue("agility", out work)) {
				this.agility = int.Parse(work.ToString());
			}
			if (data.TryGetValue("rare", out work)) {
				this.rare = int.Parse(work.ToString());
			}
			// Read after rare, so when both rare and rarity are present the rarity value wins. The
			// same order makes awake override awake_cnt below.
			if (data.TryGetValue("rarity", out work)) {
				this.rare = int.Parse(work.ToString());
			}
			if (data.TryGetValue("awake_cnt", out work)) {
				this.awake = int.Parse(work.ToString());
			}
			if (data.TryGetValue("awake", out work)) {
				this.awake = int.Parse(work.ToString());
			}
			if (data.TryGetValue("created", out work)) {
				this.created = int.Parse(work.ToString());
			}
			if (data.TryGetValue("flock", out work)) {
				this.flock = int.Parse(work.ToString());
			}
			if (data.TryGetValue("party", out work)) {
				this.party = int.Parse(work.ToString());
			}
			if (data.TryGetValue("exp", out work)) {
				this.exp = int.Parse(work.ToString());
			}
			if (data.TryGetValue("matrexp", out work)) {
				this.matrexp = int.Parse(work.ToString());
			}
			if (data.TryGetValue("id", out work)) {
				this.id = long.Parse(work.ToString());
			}
			if (data.TryGetValue("skillid", out work)) {
				// Only the skill id arrives in the response; the skill itself is resolved from
				// master data right away.
				skill = DataManager.instance.GetSkill2(int.Parse(work.ToString()));
			}


			if (data.TryGetValue("god_up_info", out work)) {
				this.godUpInfo = new GodUpInfo(work as IDictionary<string, object>);
			}

			// When no equipment master matches mid, name keeps its initial empty string.
			this.master = DataManager.instance.GetEquipment(mid);
			if (this.master != null) {
				this.name = this.master.name;
			}
		}
	}

	/// <summary>
	/// カード強化：結果詳細
	/// </summary>
	public class Detail {
		public Card baseCard;
		public Card aftrCard;
		public string message = string.Empty;

		/// <summary>
		/// baseCard and aftrCard stay null when the base or aftr key is missing.
		/// </summary>
		public Detail(IDictionary<string, object> data) {
			object work;
			if (data.TryGetValue("base", out work)) {
				this.baseCard = new Card(work as IDictionary<string, object>);
			}
			if (data.TryGetValue("aftr", out work)) {
				this.aftrCard = new Card(work as IDictionary<string, object>);
			}
			if (data.TryGetValue("rmsg", out work)) {
				this.message = work.ToString();
			}

			// lmsg is appended to rmsg on a new line; for example, rmsg "A" and lmsg "B" give
			// "A\nB". Without rmsg, the lmsg text stands alone.
			if (data.TryGetValue("lmsg", out work)) {
				if (string.IsNullOrEmpty(this.message)) {
					this.message = work.ToString();
				} else {
					this.message += "\n" + work.ToString();
				}
			}
		}
	}
	/// <summary>
	/// アクセ強化：結果詳細
	/// </summary>
	public class AccsDetail {
		public AccsIcon baseAccs;
		public AccsIcon aftrAccs;
		public string message = string.Empty;

		public AccsDetail(IDictionary<string, object> data) {
			object work;
			if (data.TryGetValue("base", out work)) {
				this.baseAccs = new AccsIcon(work as IDictionary<string, object>);
			}
			if (data.TryGetValue("aftr", out work)) {
				this.aftrAccs = new AccsIcon(work as IDictionary<string, object>);
			}
			// Only lmsg is read here; an rmsg key in the same dictionary is ignored.
			if (data.TryGetValue("lmsg", out work)) {
				this.message = work.ToString();
			}
		}
	}

	/// <summary>
	/// カード強化結果メッセージ
	/// </summary>
	public class Message {
		public string title;
		public string text;

		public Message(IDictionary<string, object> data) {
			object work;
			if (data.TryGetValue("title", out work)) {
				this.title = work.ToString();
			}
			if (data.TryGetValue("text", out work)) {
				this.text = work.ToString();
			}
		}
	}

	/// <summary>
	/// カード強化結果
	/// </summary>
	public class Result : CharacterIcon.Data {
		public Card card;
		public Message message;
		/// <summary>
		/// A parsed status replaces -1, so -1 remaining means no status key was received.
		/// </summary>
		public int status = -1;

		/// <summary>
		/// Although Result derives from CharacterIcon.Data, only card, message and status are
		/// filled; the inherited members keep their defaults.
		/// </summary>
		public Result(IDictionary<string, object> data) {
			object work;
			if (data.TryGetValue("status", out work)) {
				this.status = int.Parse(work.ToString());
			}
			if (data.TryGetValue("result", out work)) {
				this.card = new Card(work as IDictionary<string, object>);
			}
			if (data.TryGetValue("message", out work)) {
				this.message = new Message(work as IDictionary<string, object>);
			}
		}
	}
	/// <summary>
	/// アクセサリー強化結果
	/// </summary>
	public class AccsResult {
		public AccsIcon accs;
		public Message message;
		public int status = -1;

		/// <summary>
		/// Mirrors Result, but the result sub-dictionary is parsed as an AccsIcon instead of a
		/// Card.
		/// </summary>
		public AccsResult(IDictionary<string, object> data) {
			object work;
			if (data.TryGetValue("status", out work)) {
				this.status = int.Parse(work.ToString());
			}
			if (data.TryGetValue("result", out work)) {
				this.accs = new AccsIcon(work as IDictionary<string, object>);
			}
			if (data.TryGetValue("message", out work)) {
				this.message = new Message(work as IDictionary<string, object>);
			}
		}
	}
}
