/*
 * Turns server dictionaries into the models behind a character detail dialog. Detail reads a
 * "card" sub-dictionary, a "user" sub-dictionary and top-level flags, and builds Skill,
 * LatentSkill, RecommendSkill and ItemData objects along the way. Skill and LatentSkill fetch
 * their master skill through the DataManager singleton. Numbers are read with int.Parse or
 * long.Parse on ToString, so a non-numeric value throws, and a missing key leaves the field at its
 * default. BootParam holds dialog setup values, and BooklizeData parses one slot's booklize data
 * and registers an icon id with the shared loaders.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MasterData;

namespace CharacterDetailData
{
	// 所持中スキル
	public class Skill
	{
		public int id;
		public int slot;
		public bool used;
		public MasterData.Skill2 master;
		/// <summary>
		/// Used for the card's "skills" array, which holds bare ids, so slot stays 0 and used stays
		/// false.
		/// </summary>
		public Skill(int skid)
		{
			this.id = skid;
			this.Init();
		}

		/// <summary>
		/// Used for "pskills" entries. Any nonzero use_flg counts as used here, whereas LatentSkill
		/// needs exactly 1.
		/// </summary>
		public Skill(IDictionary<string, object> data)
		{
			object tmp;
			if (data.TryGetValue("skid", out tmp)) {
				this.id = int.Parse (tmp.ToString ());
			}
			if (data.TryGetValue("slot", out tmp)) {
				this.slot = int.Parse (tmp.ToString ());
			}
			if (data.TryGetValue("use_flg", out tmp)) {
				this.used = (int.Parse (tmp.ToString ()) != 0);
			}

			this.Init();
		}

		/// <summary>
		/// Both constructors call this last so master matches the final id; when "skid" is missing,
		/// id 0 is looked up.
		/// </summary>
		private void Init()
		{
			this.master = MonoSingleton<DataManager>.instance.GetSkill2(this.id);
		}
	}

	// 進化素材
	public class GodUpMaterial
	{
		public int category;
		public int mid;
		/// <summary>
		/// need is filled from "need_num" and num from "have_num", so the wire keys differ from the
		/// field names.
		/// </summary>
		public int need;
		public int num;

		public GodUpMaterial (IDictionary<string, object> data)
		{
			object tmp;
			if (data.TryGetValue ("category", out tmp)) {
				this.category = int.Parse (tmp.ToString ());
			}
			if (data.TryGetValue ("mid", out tmp)) {
				this.mid = int.Parse (tmp.ToString ());
			}

			if (data.TryGetValue ("need_num", out tmp)) {
				this.need = int.Parse (tmp.ToString ());
			}
			if (data.TryGetValue ("have_num", out tmp)) {
				this.num = int.Parse (tmp.ToString ());
			}
		}
	}

	// 潜在スキル
	public class LatentSkill
	{
		public int skid;
		public bool is_lock;
		public bool use_flg;
		public MasterData.Skill2 master;

		public LatentSkill(IDictionary<string, object> data)
		{
			// With null data every field keeps its default and master stays null.
			if (data == null) {
				return;
			}

			object tmp;
			if (data.TryGetValue ("skid", out tmp)) {
				this.skid = int.Parse (tmp.ToString ());
			}
			if (data.TryGetValue ("lock", out tmp)) {
				// Only the exact value 1 sets the flag; for example, "2" gives false.
				this.is_lock = (int.Parse (tmp.ToString ()) == 1);
			}
			if (data.TryGetValue ("use_flg", out tmp)) {
				this.use_flg = (int.Parse (tmp.ToString ()) == 1);
			}

			// A skid of 0, set explicitly or by a missing key, leaves master null.
			if (this.skid != 0) {
				this.master = MonoSingleton<DataManager>.instance.GetSkill2 (this.skid);
			}
		}
	}

	// キャラクターの詳細データ
	public class Detail : CharacterIcon.Data
	{
		/// <summary>
		/// The values are 0 to 3 in declaration order; Detail casts the parsed "hidetype" integer
		/// straight to this enum.
		/// </summary>
		public enum HideType
		{
			NONE = 0,
			ALL,
			SKILL_3,
			LATENT_ABILITY,
		}

		/// <summary>
		/// Holds the card's "type" value, or the master character type cast to int in the master-id
		/// constructor.
		/// </summary>
		public int type;
		public List<HowtoGetInfo> howtoInfos = new List<HowtoGetInfo>();
		public List<RecommendSkill> recommends = new List<RecommendSkill>();

		// レベル
		public int level;
		public int maxlevel;

		// 戦力
		public int offense;
		public int defense;
		public int hp;
		public int agility;

		// スキルボーナス
		public int b_offense;
		public int b_defense;
		public int b_hp;
		public int b_agility;

		// 経験値
		public int nextexp;
		public int nextexprate;

		// スキルスロット数（基本の開放数）
		public int skslot;
		// 有料を含めた解放済みスロット数
		public int pskslot;

		// 作成日
		public int created;

		public List<Skill> abilities = new List<Skill>();
		public List<Skill> skills = new List<Skill>();

		public long id;
		public string uname = string.Empty;

		public long otherarms;

		// 仲間ボイス
		public List<string>					voiceIds	= new List<string>();
		public List<AudioClip>				voiceClips	= new List<AudioClip>();
		public bool isOwned;				// 所持しているか
		public bool isCompositionBase = false;		// 合成元キャラか

		public string uid;					// ユーザーのID
		public int title1;					// 登録称号1
		public int title2;					// 登録称号2

		public CharacterIconBase.Data favorite;
		public string gname = string.Empty;

		public int a_bpt;

		public bool isMaster = false;	// マスターキャラ
		
		// ボイス再生可能か
		public bool enableVoice;
		
		// ランダムボイスID
		public List<string>	randVoiceIds = new List<string>();
		public List<AudioClip> randVoiceClips = new List<AudioClip>();
		public bool enableRandomVoice;

		// 各ステータスMAX
		public int max_hp;
		public int max_offense;
		public int max_defense;
		public int max_agility;
		public int friend;	// フレンド数
		public int ulevel;	// ユーザーのレベル(ＬＶ２０など)
		public bool				isRookieBonusAvailable = false;
		public string			rookieBonusMessage;

		// 潜在能力設定
		public bool isEnableComposition;
		
		// 覚醒可能か
		public bool isEnableAwake;
		public bool noSpine;
		public HideType hideType;
		public bool is_trans;
		public LatentSkill latentSkill;

		// スキルをブックする
		public bool isUseAblityBookName;
		public string booklizeConfirmFormat = string.Empty;
		public string unableBooklizeFormat = string.Empty;
		public string selectedAbilityFormat = string.Empty;

		// ブランク廃棄可能
		public bool isBlankDisposal = false;
		
		public ItemData sblank;
		public ItemData ablank;

		public string bookWarnMessage = string.Empty;

		/// <summary>
		/// Fills only mid, attr, rare, type and maxlevel from master data and sets isMaster. The
		/// lists stay empty, favorite stays null so isSelf is true, and sblank and ablank stay
		/// null.
		/// </summary>
		public Detail(long mid)
		{
			MasterData.Character md	= MonoSingleton<DataManager>.instance.GetCharacter(mid);
			this.mid		= mid;
			this.attr		= md.attr;
			this.rare		= md.rare;
			this.type		= (int)md.type;
			this.maxlevel	= md.maxlv;
			
			this.isMaster	= true;
		}

		public Detail(IDictionary<string, object> data)
		{
			object tmp;
			// When "card" is absent, every card-derived field keeps its default.
			if (data.TryGetValue("card", out tmp)) {
				IDictionary<string, object> card = tmp as IDictionary<string, object>;

				if(card.TryGetValue("cid", out tmp))		this.cid		= tmp.ToString();
				if(card.TryGetValue("mid", out tmp))		this.mid		= long.Parse(tmp.ToString());
				if(card.TryGetValue("type", out tmp))		this.type		= int.Parse(tmp.ToString());
				if(card.TryGetValue("rare", out tmp))		this.rare		= int.Parse(tmp.ToString());
				if(card.TryGetValue("attr", out tmp))		this.attr		= int.Parse(tmp.ToString());
				// "awake_cnt" fills the inherited awake field.
				if(card.TryGetValue("awake_cnt", out tmp))	this.awake	= int.Parse(tmp.ToString());
				if(card.TryGetValue("flock", out tmp))		this.flock		= int.Parse(tmp.ToString());
				if(card.TryGetValue("party", out tmp))		this.party		= int.Parse(tmp.ToString());
				
				if(card.TryGetValue("level", out tmp))		this.level		= int.Parse(tmp.ToString());
				if(card.TryGetValue("maxlevel", out tmp))	this.maxlevel	= int.Parse(tmp.ToString());
				if(card.TryGetValue("offense", out tmp))	this.offense	= int.Parse(tmp.ToString());
				if(card.TryGetValue("defense", out tmp))	this.defense	= int.Parse(tmp.ToString());
				if(card.TryGetValue("hp", out tmp))			this.hp			= int.Parse(tmp.ToString());
				if(card.TryGetValue("agility", out tmp))	this.agility	= int.Parse(tmp.ToString());
				if(card.TryGetValue("b_offense", out tmp))	this.b_offense	= int.Parse(tmp.ToString());
				if(card.TryGetValue("b_defense", out tmp))	this.b_defense	= int.Parse(tmp.ToString());
				if(card.TryGetValue("b_hp", out tmp))		this.b_hp		= int.Parse(tmp.ToString());
				if(card.TryGetValue("b_agility", out tmp))	this.b_agility	= int.Parse(tmp.ToString());
				
				if(card.TryGetValue("nextexp", out tmp))		this.nextexp		= int.Parse(tmp.ToString());
				if(card.TryGetValue("nextexprate", out tmp))	this.nextexprate	= int.Parse(tmp.ToString());

					if(card.TryGetValue("skslot", out tmp))		this.skslot			= int.Parse(tmp.ToString());
					if(card.TryGetValue("pskslot", out tmp))	this.pskslot		= int.Parse(tmp.ToString());
				
				if(card.TryGetValue("created", out tmp))	this.created	= int.Parse(tmp.ToString());
				if(card.TryGetValue("id", out tmp))			this.id			= long.Parse(tmp.ToString());
				if(card.TryGetValue("otherarms", out tmp))	this.otherarms = long.Parse(tmp.ToString());
				
					// ステータスMAX
					if(card.TryGetValue("max_hp", out tmp))			this.max_hp			= int.Parse(tmp.ToString());
					if(card.TryGetValue("max_offense", out tmp))	this.max_offense	= int.Parse(tmp.ToString());
					if(card.TryGetValue("max_defense", out tmp))	this.max_defense	= int.Parse(tmp.ToString());
					if(card.TryGetValue("max_agility", out tmp))	this.max_agility	= int.Parse(tmp.ToString());
				
				// "pskills" entries are dictionaries carrying slot and use flag, while "skills"
				// below is a list of plain ids.
				if(card.TryGetValue("pskills", out tmp))
				{
					foreach(var sinfo in tmp as object[])
					{
						this.abilities.Add(new Skill(sinfo as IDictionary<string, object>));
					}
				}
				
				if(card.TryGetValue("skills", out tmp))
				{
					foreach(var skid in tmp as object[])
					{
						this.skills.Add(new Skill(int.Parse(skid.ToString())));
					}
				}
				
				if(card.TryGetValue("recommends", out tmp))
					foreach(var r in tmp as object[]) this.recommends.Add(new RecommendSkill(r as IDictionary<string, object>));
				if(card.TryGetValue("isowned", out tmp))
				{
					this.isOwned = (int.Parse(tmp.ToString()) == 1);
				}
				if(card.TryGetValue("compbase", out tmp))
				{
						this.isCompositionBase = (int.Parse(tmp.ToString()) == 1);
				}

				// スキン
				if(card.TryGetValue("istrans", out tmp)) {
					this.is_trans = (int.Parse(tmp.ToString()) == 1);
				}

				// 潜在スキル
				if (card.TryGetValue ("uskill", out tmp) && (tmp != null)) {
					// The value is cast to Dictionary rather than IDictionary, so any other
					// dictionary type reaches LatentSkill as null and yields an empty latent
					// skill.
					this.latentSkill = new LatentSkill (tmp as Dictionary<string, object>);
				}
			}
			
			if(data.TryGetValue("user", out tmp))
			{
				IDictionary<string, object> user = tmp as IDictionary<string, object>;
				
				if(user.TryGetValue("uid", out tmp))			this.uid			= tmp.ToString();
				if(user.TryGetValue("name", out tmp))			this.uname		= tmp.ToString();
				if(user.TryGetValue("title1", out tmp))		this.title1		= int.Parse(tmp.ToString());
				if(user.TryGetValue("title2", out tmp))		this.title2		= int.Parse(tmp.ToString());
				if(user.TryGetValue("a_bpt", out tmp))		this.a_bpt		= int.Parse(tmp.ToString());
				
				// favorite is built from the whole user dictionary, and its rare is then replaced
				// by the master value whenever GetCharacter returns a character.
				this.favorite = new CharacterIconBase.Data(user);
				if(user.TryGetValue("guild", out tmp))		this.gname		= tmp.ToString();

				// フレンド数
				if(user.TryGetValue("friend", out tmp))		this.friend = int.Parse(tmp.ToString());

				// ユーザーLv
				if(user.TryGetValue("level", out tmp))		this.ulevel = int.Parse(tmp.ToString());
				
				// レアリティ
				MasterData.Character favCharacter = MonoSingleton<DataManager>.instance.GetCharacter(this.favorite.mid);
				if(favCharacter != null)
					this.favorite.rare = favCharacter.rare;

				// ルーキー
				if(user.TryGetValue("is_rookie", out tmp))
				{
					int is_rookie = int.Parse(tmp.ToString());
					this.isRookieBonusAvailable = (is_rookie == 1);
				}
				
				if(user.TryGetValue("rookie_bonus_message", out tmp))
				{
					this.rookieBonusMessage = tmp.ToString();
				}
			}
			
			// 仲間ボイス
			if(data.TryGetValue("svoice", out tmp)) {
				foreach(var voiceId in tmp as object[]) {
					this.voiceIds.Add(voiceId.ToString());
				}
			}
			// True only when at least one voice id arrived; voiceClips is not filled here.
			this.enableVoice = (0 < this.voiceIds.Count);

			// ランダムボイス
			if(data.TryGetValue("rvoice", out tmp)) {
				foreach(var voiceId in tmp as object[]) {
					this.randVoiceIds.Add(voiceId.ToString());
				}
			}
			// Same rule as enableVoice, applied to the random voice ids.
			this.enableRandomVoice = (0 < this.randVoiceIds.Count);

			// 潜在能力設定
			if(data.TryGetValue("flg_composite", out tmp)) {
				this.isEnableComposition = (int.Parse(tmp.ToString()) == 1);
			}
			
			// 覚醒可能かどうか
			if(data.TryGetValue("flg_awake", out tmp)) {
				this.isEnableAwake = (int.Parse(tmp.ToString()) == 1);
			}
			// Live2D/Sprite非表示
			if(data.TryGetValue("nospine", out tmp)) {
				this.noSpine = (int.Parse(tmp.ToString()) == 1);
			}
			
			// 非表示タイプ
			if(data.TryGetValue("hidetype", out tmp)) {
				// For example, "2" becomes SKILL_3.
				this.hideType = (HideType)int.Parse(tmp.ToString());
			}
			
			if(data.TryGetValue("book_name_flg", out tmp)) {
				this.isUseAblityBookName = (int.Parse(tmp.ToString()) == 1);
			}
			if (data.TryGetValue ("book_format", out tmp)) {
				this.booklizeConfirmFormat = tmp.ToString ();
			}
			if (data.TryGetValue ("unbook_format1", out tmp)) {
				this.unableBooklizeFormat = tmp.ToString ();
			}
			if (data.TryGetValue ("unbook_format2", out tmp)) {
				this.selectedAbilityFormat = tmp.ToString ();
			}
			
			// After this constructor sblank and ablank are never null; a missing key gives an
			// ItemData with category ITEM, zero numbers and an empty name.
			if(data.TryGetValue("sblank", out tmp)) {
				this.sblank = new ItemData(tmp as IDictionary<string, object>);
			} else {
				this.sblank = new ItemData();
			}
			if(data.TryGetValue("ablank", out tmp)) {
				this.ablank = new ItemData(tmp as IDictionary<string, object>);
			} else {
				this.ablank = new ItemData();
			}

			// ブランク廃棄可能
			if (data.TryGetValue ("is_blank_disposal", out tmp)) {
				this.isBlankDisposal = (int.Parse (tmp.ToString ()) == 1);
			}

			if (data.TryGetValue ("book_warn_message", out tmp)) {
				this.bookWarnMessage = tmp.ToString ();
			}
		}

		/// <summary>
		/// An index outside the list is caught and returns null; for example, with 3 abilities, idx
		/// 3 or -1 gives null.
		/// </summary>
		public Skill GetAbility(int idx)
		{
			try
			{
				return this.abilities[idx];
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the first ability flagged used, in server order, or null if none is flagged.
		/// </summary>
		public Skill GetActiveAbility()
		{
			foreach (var info in abilities)
			{
				if (info.used) return info;
			}
			return null;
		}

		public Skill GetSkill(int idx)
		{
			try
			{
				return this.skills[idx];
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// True when favorite was never set (the master constructor, or no "user" key) or when its
		/// mid is 0.
		/// </summary>
		public bool isSelf
		{
			get
			{
				return (this.favorite == null || this.favorite.mid == 0);
			}
		}
		
		
		// アイテム
		public class ItemData
		{
			public int type;
			public long mid;
			public BonusData.ITEMCATEGORY category = BonusData.ITEMCATEGORY.ITEM;
			public int num;
			public string name = string.Empty;
			
			public ItemData()
			{
			}
			
			/// <summary>
			/// Null data gives the same result as the parameterless constructor.
			/// </summary>
			public ItemData(IDictionary<string, object> data)
			{
				if (data != null) {
					object tmp;
					if(data.TryGetValue("category", out tmp)) {
						this.category = (BonusData.ITEMCATEGORY)int.Parse(tmp.ToString());
					}
					if(data.TryGetValue("type", out tmp)) {
						this.type = int.Parse(tmp.ToString());
					}
					if(data.TryGetValue("mid", out tmp)) {
						this.mid = long.Parse(tmp.ToString());
					}
					if(data.TryGetValue("num", out tmp)) {
						this.num = int.Parse(tmp.ToString());
					}
					if(data.TryGetValue("name", out tmp)) {
						this.name = tmp.ToString();
					}
				}
			}
		}
	}

	// ダイアログ初期化情報
	public class BootParam
	{
		public PopupParentInterface parent;
		public long mid;
		public string cid;
		/// <summary>
		/// Starts as the string "0" rather than null or empty.
		/// </summary>
		public string uid = "0";
		public bool isMaster = false;			// マスターキャラ詳細か
		public bool enableGodUp = false;		// 限界突破
		public bool enableCreateSkillbook = false;	// スキル書作成
		public OnTapSkillDetailCallback onTapSkillDetail;
	}

	/// <summary>
	/// スキルブック生成用のデータ.
	/// </summary>
	public class BooklizeData
	{
		public int slotIndex;
		public bool isEnableBooklize;
		public bool isSelectedAbility;
		public BonusData.Item booklizeItem;
		public MasterData.Item booklizeItemMaster;
		public int consumeBooklizeItemNum;
		public BonusData.Loaders loaders;
		public int consumeItemPrice;

		public string disableBooklizeFormat = string.Empty;

		/// <summary>
		/// The loaders object passed in is kept and also used to build booklizeItem, so icon
		/// registrations go to the caller's loaders.
		/// </summary>
		public BooklizeData (BonusData.Loaders loaders, IDictionary<string, object> data, int slot_index)
		{
			this.loaders = loaders;
			this.slotIndex = slot_index;

			object tmp;
			if (data.TryGetValue ("enable_booklize", out tmp)) {
				this.isEnableBooklize = (int.Parse (tmp.ToString ()) == 1);
			}

			if (data.TryGetValue ("selected_ability", out tmp)) {
				this.isSelectedAbility = (int.Parse (tmp.ToString ()) == 1);
			}

			if (data.TryGetValue ("consume_item", out tmp)) {
				this.booklizeItem = new BonusData.Item (this.loaders, tmp as IDictionary<string, object>);
				// When "consume_item" is missing, both booklizeItem and booklizeItemMaster stay
				// null.
				this.booklizeItemMaster = MonoSingleton<DataManager>.instance.getItemData (this.booklizeItem.mid);
			}

			if (data.TryGetValue ("consume_num", out tmp)) {
				this.consumeBooklizeItemNum = int.Parse (tmp.ToString ());
			}

			if (data.TryGetValue ("item_price", out tmp)) {
				this.consumeItemPrice = int.Parse (tmp.ToString ());
			}

			if (data.TryGetValue ("unbook_format", out tmp)) {
				this.disableBooklizeFormat = tmp.ToString ();
			}

			// アセットを読み込むためにここで設定
			this.loaders.iconAsset.AddLoadMasterId (1);
		}
	}
}
