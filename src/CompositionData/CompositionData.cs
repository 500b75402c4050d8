/*
 * Turns dictionary-shaped response data into typed objects for character composition and accessory
 * composition, covering both the confirmation step and the executed result. The data uses string
 * keys that map to scalars, nested dictionaries and object arrays. Each constructor reads only the
 * keys present, parses numbers through ToString and int.Parse or long.Parse, and keeps the field
 * defaults for absent keys. Nested parts are built by passing sub-dictionaries to the other
 * constructors here, for example CompositionConfirm building CompInfo and AwakeInfo, which in turn
 * build BaseSkillInfo, EvoAbility and SkillBookInfo. Skill ids are resolved to Skill2 masters
 * through the DataManager singleton while parsing, so master data must be loaded before any of
 * these objects are created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MasterData;

namespace CompositionData
{
    /// <summary>
    /// Pairs the ability before an evolution with the ability after it, resolved from before_id and
    /// after_id; either side stays null when its key is absent.
    /// </summary>
    public class EvoAbility
    {
        /// <summary>
        /// 進化前アビリティ
        /// </summary>
        public Skill2 m_before = null;
        /// <summary>
        /// 進化後アビリティ
        /// </summary>
        public Skill2 m_after = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data">アビリティ進化情報</param>
        public EvoAbility(IDictionary<string, object> data)
        {
            // Values are turned into text and then parsed, so both a boxed number and a numeric
            // string such as "1024" give the id 1024; any other text makes int.Parse throw
            // FormatException.
            object obj;
            if (data.TryGetValue("before_id", out obj))
            {
                // GetSkill2 runs during construction, so DataManager must already hold the skill
                // master; whatever it returns for an id is stored unchanged.
                m_before = MonoSingleton<DataManager>.instance.GetSkill2(int.Parse(obj.ToString()));
            }
            if (data.TryGetValue("after_id", out obj))
            {
                m_after = MonoSingleton<DataManager>.instance.GetSkill2(int.Parse(obj.ToString()));
            }
        }
    }
    /// <summary>
    /// Describes one skill or ability book, built either from a response entry or directly from a
    /// Skill2 master; both paths fill in master, skillid and name.
    /// </summary>
    public class SkillBookInfo
    {
        public long mid = 0;
        public string cid = String.Empty;
        public int skillid = 0;
        public string name = String.Empty;
        public Skill2 master = null;
        /// <summary>
        /// Neither constructor sets iconData, so it stays null unless assigned after construction.
        /// </summary>
        public CharacterIconBase.Data iconData = null;

        public SkillBookInfo(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("mid", out obj))
            {
                // mid is a long field, but here it is parsed with int.Parse, so the text must fit
                // in the int range.
                this.mid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("cid", out obj))
            {
                this.cid = obj.ToString();
            }
            if (data.TryGetValue("skillid", out obj))
            {
                this.skillid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("name", out obj))
            {
                this.name = obj.ToString();
            }

            // The master lookup runs even when skillid was absent, in which case it asks
            // DataManager for id 0.
            this.master = MonoSingleton<DataManager>.instance.GetSkill2(this.skillid);
        }

        /// <summary>
        /// Builds the entry from master data alone, so cid stays empty and iconData stays null;
        /// master must not be null because its id and name are read.
        /// </summary>
        public SkillBookInfo(Skill2 master)
        {
            this.master = master;
            // mid here is the id of the card that ConvertFromSkillToCard maps this skill to, not a
            // value read from response data.
            this.mid = MonoSingleton<DataManager>.instance.ConvertFromSkillToCard(master).id;
            this.skillid = master.id;
            this.name = master.name;
        }
    }

    /// <summary>
    /// Holds awakening data: a level cap, price and status, plus lists of ability evolutions and of
    /// skill and ability books, each element built by EvoAbility or SkillBookInfo.
    /// </summary>
    public class AwakeInfo
    {

        public int maxlevel = 0;
        public int price = 0;
        public int status = 0;
        public List<EvoAbility> evo_abilities = new List<EvoAbility>();
        public List<SkillBookInfo> skill_books = new List<SkillBookInfo>();
        public List<SkillBookInfo> ability_books = new List<SkillBookInfo>();

        public AwakeInfo(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("maxlevel", out obj))
            {
                this.maxlevel = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("price", out obj))
            {
                this.price = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("status", out obj))
            {
                this.status = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("evo_abilities", out obj))
            {
                // The value must be an object array of dictionaries. For any other type the
                // as-cast yields null and foreach throws NullReferenceException. Elements keep the
                // array's order.
                foreach (var _obj in obj as object[])
                {
                    this.evo_abilities.Add(new EvoAbility(_obj as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("skill_books", out obj))
            {
                foreach (var _obj in obj as object[])
                {
                    this.skill_books.Add(new SkillBookInfo(_obj as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("ability_books", out obj))
            {
                foreach (var _obj in obj as object[])
                {
                    // ability_books entries go through the same SkillBookInfo constructor as
                    // skill_books; only the target list differs.
                    this.ability_books.Add(new SkillBookInfo(_obj as IDictionary<string, object>));
                }
            }
        }
    }

    /// <summary>
    /// Binds a skill master to two rates that the caller passes in; it parses nothing and stores
    /// the rates unchanged.
    /// </summary>
    public class Skill_and_Rate
    {
        public MasterData.Skill2 master = null;
        public int gran_rate = 0;
        public int coin_rate = 0;

        public Skill_and_Rate(int skillid, int grate, int crate)
        {
            this.master = MonoSingleton<DataManager>.instance.GetSkill2(skillid);
            this.gran_rate = grate;
            this.coin_rate = crate;
        }
    }

    /// <summary>
    /// Evolution progress for one skill or ability on the base character, parsed from one element
    /// of base_abilities or base_skills inside CompInfo.
    /// </summary>
    public class BaseSkillInfo
    {
        /// <summary>
        /// レートやlv
        /// </summary>
        public List<int> rate_list = new List<int>();
        /// <summary>
        /// スキルID
        /// </summary>
        public int skillid = 0;
        /// <summary>
        /// アビリティの進化にかかる回数
        /// </summary>
        public int evo_num = 0;
        /// <summary>
        /// アビリティ進化条件達成状態<br/>
        /// 1 : 「交換された時」<br/>
        /// 2 : 「レア度が**の素材を**回交換された時」
        /// </summary>
        public int evo_judge = 0;
        /// <summary>
        /// アビリティ進化条件達成済み確認<br/>
        /// 1 : 「済み」
        /// </summary>
        public int evo_check = 1;

        /// <summary>
        /// スキルのマスター情報
        /// </summary>
        public MasterData.Skill2 master = null;

        public BaseSkillInfo(IDictionary<string, object> data)
        {
            // A null entry leaves every field at its default, including master null and evo_check
            // 1, and skips the DataManager lookup entirely.
            if (data == null)
                return;
            
            object obj;
            if (data.TryGetValue("skillid", out obj))
            {
                this.skillid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("evo_num", out obj))
            {
                this.evo_num = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("evo_judge", out obj))
            {
                this.evo_judge = int.Parse(obj.ToString());
            }
            // Elements are parsed one by one in array order, so a single non-numeric element
            // throws and aborts the whole construction.
            if (data.TryGetValue("rate_list", out obj))
            {
                foreach(var _obj in obj as object[])
                {
                    rate_list.Add(int.Parse(_obj.ToString()));
                }
            }
            // When skillid was absent, this lookup uses id 0.
            this.master = MonoSingleton<DataManager>.instance.GetSkill2(this.skillid);
        }

        /// <summary>
        /// Resets evolution progress in place. Both counters become 0 and rate_list is replaced by
        /// a list of the same length holding zeros, for example [30, 50, 100] becomes [0, 0, 0].
        /// skillid, master and evo_check are left unchanged.
        /// </summary>
        internal void CancelSkillEvolution()
        {
            this.evo_num = this.evo_judge = 0;
            // The lambda's assignment only changes its own parameter and yields 0 for each
            // element. ToList then builds a new list, so any other holder of the old list
            // reference keeps the old numbers.
            this.rate_list = rate_list.Select(r => r = 0).ToList();
        }
    }

    /// <summary>
    /// Composition details for the base character: per-step experience and level lists, cost lists,
    /// the evolution state of its skills and abilities, books, and the skills and abilities offered
    /// by the materials.
    /// </summary>
    public class CompInfo
    {
        public List<int> exp = new List<int>();
        public List<int> lv = new List<int>();
        public int status = 0;
        public List<BaseSkillInfo> base_abilities = new List<BaseSkillInfo>();
        public List<BaseSkillInfo> base_skills = new List<BaseSkillInfo>();
        public List<MasterData.Skill2> material_abilities = new List<MasterData.Skill2>();
        public List<MasterData.Skill2> material_skills = new List<MasterData.Skill2>();
        public List<SkillBookInfo> ability_books = new List<SkillBookInfo>();
        public List<SkillBookInfo> skill_books = new List<SkillBookInfo>();
        public List<int> prices = new List<int>();
        public List<int> medals = new List<int>();
        public List<int> coinrates = new List<int>();

        public CompInfo(IDictionary<string,object> data)
        {
            object obj;
            object[] _data = null;
            // exp and lv share the _data variable, but each branch reassigns it before looping, so
            // values from one key never reach the other.
            if(data.TryGetValue("exp", out obj))
            {
                _data = obj as object[];
                for(int i=0;i<_data.Length;i++)
                {
                    this.exp.Add(int.Parse(_data[i].ToString()));
                }
            }
            if(data.TryGetValue("lv", out obj))
            {
                _data = obj as object[];
                for (int i = 0; i < _data.Length; i++)
                {
                    this.lv.Add(int.Parse(_data[i].ToString()));
                }
            }
            // Response keys and field names differ here: price_list fills prices, medal_list fills
            // medals and coin_rate fills coinrates.
            if (data.TryGetValue("price_list", out obj))
            {
                foreach(var _obj in obj as object[])
                {
                    this.prices.Add(int.Parse(_obj.ToString()));
                }
            }
            if (data.TryGetValue("medal_list", out obj))
            {
                foreach (var _obj in obj as object[])
                {
                    this.medals.Add(int.Parse(_obj.ToString()));
                }
            }
            if (data.TryGetValue("coin_rate", out obj))
            {
                foreach(var _obj in obj as object[])
                {
                    this.coinrates.Add(int.Parse(_obj.ToString()));
                }
            }
            if (data.TryGetValue("status", out obj))
            {
                this.status = int.Parse(obj.ToString());
            }
            // A null element still adds an entry with default values, because the BaseSkillInfo
            // constructor returns early on null instead of throwing.
            if (data.TryGetValue("base_abilities", out obj))
            {
                foreach (var _obj in obj as object[])
                {
                    this.base_abilities.Add(new BaseSkillInfo(_obj as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("base_skills", out obj))
            {
                foreach (var _obj in obj as object[])
                {
                    this.base_skills.Add(new BaseSkillInfo(_obj as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("ability_books", out obj))
            {
                foreach (var _obj in obj as object[])
                {
                    this.ability_books.Add(new SkillBookInfo(_obj as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("skill_books", out obj))
            {
                foreach (var _obj in obj as object[])
                {
                    this.skill_books.Add(new SkillBookInfo(_obj as IDictionary<string, object>));
                }
            }
            // Material lists arrive as bare ids. Each id is resolved here, and ids for which
            // GetSkill2 returns null are dropped, so three ids with one unresolved give two
            // entries.
            if (data.TryGetValue("material_abilities", out obj))
            {
                foreach (var _obj in obj as object[])
                {
                    var skill = MonoSingleton<DataManager>.instance.GetSkill2(int.Parse(_obj.ToString()));
                    if(skill != null)
                        this.material_abilities.Add(skill);
                }
            }
            if (data.TryGetValue("material_skills", out obj))
            {
                foreach (var _obj in obj as object[])
                {
                    var skill = MonoSingleton<DataManager>.instance.GetSkill2(int.Parse(_obj.ToString()));
                    if (skill != null)
                        this.material_skills.Add(skill);
                }
            }
        }
    }

    /// <summary>
    /// All data returned by the confirmation step of a character composition: base and material
    /// characters, books and items, the nested CompInfo and AwakeInfo, costs, rate and campaign
    /// texts, and the rookie and blank-disposal flags.
    /// </summary>
    public class CompositionConfirm
    {
        public bool isBlankDisposal = false;
        public List<Char> materials = new List<Char>();
        public List<SkillBook> books = new List<SkillBook>();
        public List<Item> items = new List<Item>();
        public Char baseChara = null;
        public CompInfo compInfo = null;
        public AwakeInfo awakeInfo = null;
        public int item = 0;
        public int gran = 0;
        public int coin = 0;
        public string normal_rate_info = null;
        public string coin_rate_info = null;
        public string campaign_desc_normal = null;
        public string campaign_desc_coin = null;
        public bool isCancelSkillEvolution = false;
        public bool isRookieBonusAvailable = false;
        public string rookieBonusMessage = null;
        public string noticeSentence = null;

        public CompositionConfirm(IDictionary<string,object> data)
        {
            object obj;
            // The base character is read from the base key and the materials from chars; Char
            // builds both from nested dictionaries.
            if(data.TryGetValue("base", out obj))
            {
                this.baseChara = new Char(obj as IDictionary<string, object>);
            }
            if(data.TryGetValue("chars", out obj))
            {
                foreach(var _obj in obj as object[])
                {
                    Char _char = new Char(_obj as IDictionary<string, object>);
                    this.materials.Add(_char);
                }
            }
            if(data.TryGetValue("skillbooks", out obj))
            {
                foreach(var _obj in obj as object[])
                {
                    SkillBook book = new SkillBook(_obj as IDictionary<string, object>);
                    this.books.Add(book);
                }
            }
            if(data.TryGetValue("items", out obj))
            {
                foreach(var _obj in obj as object[])
                {
                    Item item = new Item(_obj as IDictionary<string, object>);
                    this.items.Add(item);
                }
                
            }
            // compInfo and awakeInfo stay null when their keys are absent. CancelSkillEvolution
            // already checks compInfo for null; other readers must check as well.
            if(data.TryGetValue("info", out obj))
            {
                this.compInfo = new CompInfo(obj as IDictionary<string, object>);
            }
            if(data.TryGetValue("awake_info", out obj))
            {
                this.awakeInfo = new AwakeInfo(obj as IDictionary<string, object>);
            }
            // item is a single number read from the item key and has no link to the items list
            // above.
            if(data.TryGetValue("item", out obj))
            {
                this.item = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("gran", out obj))
            {
                this.gran = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("coin", out obj))
            {
                this.coin = int.Parse(obj.ToString());
            }
            if(data.TryGetValue("normal_rate_info", out obj))
            {
                this.normal_rate_info = obj.ToString();
            }
            if(data.TryGetValue("coin_rate_info", out obj))
            {
                this.coin_rate_info = obj.ToString();
            }
            if(data.TryGetValue("campaign_desc_normal", out obj))
            {
                this.campaign_desc_normal = obj.ToString();
            }
            if(data.TryGetValue("campaign_desc_coin", out obj))
            {
                this.campaign_desc_coin = obj.ToString();
            }
            // Only is_rookie equal to 1 turns the bonus flag on; any other integer or a missing
            // key leaves it false, and the message is read independently of the flag.
            if(data.TryGetValue("rookie_info", out obj))
            {
                var rookieInfo = obj as IDictionary<string, object>;
                if (rookieInfo.TryGetValue("is_rookie", out obj))
                {
                    int is_rookie_flag = int.Parse(obj.ToString());
                    this.isRookieBonusAvailable = is_rookie_flag == 1;
                }

                if (rookieInfo.TryGetValue("rookie_bonus_message", out obj))
                {
                    this.rookieBonusMessage = obj.ToString();
                }
            }
            // Only the value 1 enables blank disposal; every other integer leaves it false.
            if(data.TryGetValue("blank_disposal",out obj))
            {
                this.isBlankDisposal = int.Parse(obj.ToString()) == 1;
            }
            if(data.TryGetValue("notice_sentence", out obj))
            {
                this.noticeSentence = obj.ToString();
            }

            // Ensures every newly parsed confirmation starts uncancelled; only
            // CancelSkillEvolution sets this to true.
            this.isCancelSkillEvolution = false;
        }

        /// <summary>
        /// アビリティ進化をキャンセルする
        /// </summary>
        internal void CancelSkillEvolution()
        {
            // With no CompInfo there is nothing to reset, and isCancelSkillEvolution also stays
            // false.
            if (this.compInfo == null)
                return;

            // Only base_skills entries are reset; base_abilities keep their evo_num, evo_judge and
            // rate_list. A second call produces the same zeroed state.
            foreach(var skill in this.compInfo.base_skills)
            {
                skill.CancelSkillEvolution();
            }

            this.isCancelSkillEvolution = true;
        }
    }

    /// <summary>
    /// Confirmation data for an accessory composition: the base accessory, material accessories
    /// from the equips key, items, a flat info block, awakening info, cost, rate and rookie bonus
    /// data.
    /// </summary>
    public class CompositionAccsConfirm
    {
        public Accessory baseAccs = null;
        public List<Accessory> accessories = new List<Accessory>();
        public List<Item> items = new List<Item>();
        public AwakeInfo awakeInfo = null;
        public int exp = 0;
        public int level = 0;
        public int price = 0;
        public int status = 0;
        public int gran = 0;
        /// <summary>
        /// rate defaults to 1 rather than 0, so it stays 1 when the response carries no rate key.
        /// </summary>
        public int rate = 1;
        public bool isRookieBonusAvailable = false;
        public string rookieBonusMessage = null;

        public CompositionAccsConfirm(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("base", out obj))
            {
                baseAccs = new Accessory(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("equips", out obj))
            {
                foreach (var _obj in obj as object[])
                {
                    var accs = new Accessory(_obj as IDictionary<string, object>);
                    this.accessories.Add(accs);
                }
            }
            if(data.TryGetValue("items", out obj))
            {
                foreach (var _obj in obj as object[])
                {
                    var item = new Item(_obj as IDictionary<string, object>);
                    this.items.Add(item);
                }
               
            }
            // The info block is read straight into flat single-number fields here, not into a
            // CompInfo as in the character flow.
            if (data.TryGetValue("info", out obj))
            {
                var info = obj as IDictionary<string, object>;
                if (info.TryGetValue("exp", out obj))
                {
                    this.exp = int.Parse(obj.ToString());
                }
                if (info.TryGetValue("lv", out obj))
                {
                    this.level = int.Parse(obj.ToString());
                }
                if (info.TryGetValue("price", out obj))
                {
                    this.price = int.Parse(obj.ToString());
                }
                if (info.TryGetValue("status", out obj))
                {
                    this.status = int.Parse(obj.ToString());
                }
            }
            if (data.TryGetValue("awake_info", out obj))
            {
                awakeInfo = new AwakeInfo(obj as IDictionary<string, object>);
            }
            if(data.TryGetValue("gran",out obj))
            {
                this.gran = int.Parse(obj.ToString());
            }
            if(data.TryGetValue(("rate"),out obj))
            {
                this.rate = int.Parse(obj.ToString());
            }
            // Rookie handling matches CompositionConfirm: the flag turns on only when is_rookie is
            // 1.
            if (data.TryGetValue("rookie_info", out obj))
            {
                var rookieInfo = obj as IDictionary<string, object>;
                if (rookieInfo.TryGetValue("is_rookie", out obj))
                {
                    int is_rookie_flag = int.Parse(obj.ToString());
                    this.isRookieBonusAvailable = is_rookie_flag == 1;
                }

                if (rookieInfo.TryGetValue("rookie_bonus_message", out obj))
                {
                    this.rookieBonusMessage = obj.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Before and after values of one growth step (experience, experience rate and level) plus
    /// level and stat gains. Each is parsed independently and stays 0 when missing.
    /// </summary>
    public class UpInfo
    {
        public long mid = 0;
        public int before_exp = 0;
        public int after_exp = 0;
        public int before_exp_rate = 0;
        public int after_exp_rate = 0;
        public int before_lv = 0;
        public int after_lv = 0;
        public int up_lv = 0;
        public int up_hp = 0;
        public int up_atk = 0;
        public int up_def = 0;
        public int up_agi = 0;

        public UpInfo(IDictionary<string,object> data)
        {
            object obj;
            if (data.TryGetValue("mid", out obj))
            {
                // mid is the only value here parsed with long.Parse, so it accepts ids beyond the
                // int range.
                this.mid = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("before_exp", out obj))
            {
                this.before_exp = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("after_exp", out obj))
            {
                this.after_exp = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("before_exp_rate", out obj))
            {
                this.before_exp_rate = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("after_exp_rate", out obj))
            {
                this.after_exp_rate = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("before_lv", out obj))
            {
                this.before_lv = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("after_lv", out obj))
            {
                this.after_lv = int.Parse(obj.ToString());
            }
            // up_lv is stored as given, not computed from after_lv minus before_lv, so nothing
            // here keeps the two consistent.
            if (data.TryGetValue("up_lv", out obj))
            {
                this.up_lv = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("up_hp", out obj))
            {
                this.up_hp = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("up_atk", out obj))
            {
                this.up_atk = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("up_def", out obj))
            {
                this.up_def = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("up_agi", out obj))
            {
                this.up_agi = int.Parse(obj.ToString());
            }
        }
    }

    /// <summary>
    /// Result of executing an accessory composition: the updated accessory from the equip key,
    /// growth details, and counters for level-cap raises, awakening and ability evolution.
    /// </summary>
    public class CompositionAccsExecute
    {
        public Accessory baseAccs = null;
        public UpInfo up_info = null;
        public int maxlevel_cnt = 0;
        public int awake_cnt = 0;
        public int before_awake = 0;
        public int after_awake = 0;
        public int ability_evo_cnt = 0;

        public CompositionAccsExecute(IDictionary<string,object> data)
        {
            object obj;
            if(data.TryGetValue("equip",out obj))
            {
                this.baseAccs = new Accessory(obj as IDictionary<string, object>);
            }
            if(data.TryGetValue("up_info",out obj))
            {
                this.up_info = new UpInfo(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("maxlevel_cnt", out obj))
            {
                this.maxlevel_cnt = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("awake_cnt", out obj))
            {
                this.awake_cnt = int.Parse(obj.ToString());
            }
            if(data.TryGetValue("before_awake",out obj))
            {
                this.before_awake = int.Parse(obj.ToString());
            }
            if(data.TryGetValue("after_awake",out obj))
            {
                this.after_awake = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("ability_evo_cnt",out obj))
            {
                this.ability_evo_cnt = int.Parse(obj.ToString());
            }
        }
    }

    /// <summary>
    /// Result of executing a character composition. It parses the updated card, books, slot counts
    /// and counters, and turns each ability and skill entry into a Skill_and_New. It then works out
    /// how many entries exceed the slot counts and finally builds the initial selection lists from
    /// those entries.
    /// </summary>
    public class CompositionExecute
    {
        /// <summary>
        /// One ability or skill entry in the result: its master, an inheritance type, a selection
        /// order held in index, and the flags check, anim and isSalvage.
        /// </summary>
        public class Skill_and_New
        {
            /// <summary>
            /// Named values for type; neither constructor checks the stored integer against them.
            /// </summary>
            public static class INHERITANCE_TYPE { public const int NEW_TO_OLD = 1, OLD_TO_NEW = 2, ULTIMATE = 3; }
            public MasterData.Skill2 master = null;
            public int type = 0;
            public bool check = false;
            public bool anim = false;
            public bool isSalvage = false;
            /// <summary>
            /// index can only be set inside this class, so the value fixed at construction is what
            /// CreateInitialSelect filters and sorts on.
            /// </summary>
            private int _index = 0;

            public int index
            {
                get { return _index; }
                private set { _index = value; }
            }

            /// <summary>
            /// index receives the entry's init_flg value. Any non-zero index marks the entry as
            /// checked, and anim always starts false.
            /// </summary>
            public Skill_and_New(int skillid, int type,int index)
            {
                this.master = MonoSingleton<DataManager>.instance.GetSkill2(skillid);
                this.type = type;
                this.index = index;
                this.check = index == 0 ? false : true;
                this.anim = false;
            }

            /// <summary>
            /// This path sets only master and type, so index stays 0 and check stays false, and
            /// CreateInitialSelect never selects entries built this way.
            /// </summary>
            public Skill_and_New(IDictionary<string, object> data)
            {
                if (data == null)
                    return;

                object obj;
                if (data.TryGetValue("skillid", out obj))
                {
                    this.master = MonoSingleton<DataManager>.instance.GetSkill2(int.Parse(obj.ToString()));
                }
                if (data.TryGetValue("type", out obj))
                {
                    this.type = int.Parse(obj.ToString());
                }
            }

            /// <summary>
            /// ディープコピーを返す
            /// </summary>
            /// <returns></returns>
            internal Skill_and_New Clone()
            {
                // Rebuilds the entry from master.id, type and index, so master must be non-null.
                // check is recomputed from index, anim and isSalvage come back false, and master
                // is looked up again through GetSkill2 instead of being taken from this entry.
                return new Skill_and_New(master.id, type, index);
            }
        }
        public Char baseChara = null;
        public List<Skill_and_New> abilities = new List<Skill_and_New>();
        public List<Skill_and_New> skills = new List<Skill_and_New>();
        public List<int> open_ability_slot = new List<int>();
        public List<int> open_skill_slot = new List<int>();
        public List<SkillBookInfo> skill_books = new List<SkillBookInfo>();
        public List<SkillBookInfo> ability_books = new List<SkillBookInfo>();
        public List<Skill_and_New> selectedAbilities = new List<Skill_and_New>();
        public List<Skill_and_New> selectedSkills = new List<Skill_and_New>();
        public int maxlevel_cnt = 0;
        public int awake_cnt = 0;
        public int ability_slot_num = 0;
        public int skill_slot_num = 0;
        public int delete_ability_num = 0;
        public int delete_skill_num = 0;
        public UpInfo up_info = null;
        /// <summary>
        /// -1 is kept when the response omits ability_skip or skill_skip, so an absent key stays
        /// distinguishable from a 0 that was sent.
        /// </summary>
        public int ability_skip = -1;
        public int skill_skip = -1;
        public bool god_flg = false;
        public int medal = 0;
        public int medal_hit_flg = 0;
        public bool abilitySelected = false;
        public bool skillSelected = false;
        public int before_awake = 0;
        public int after_awake = 0;
        public int ability_evo_cnt = 0;
        /// <summary>
        /// Filled from the sblank and ablank keys further down.
        /// </summary>
        public int num_sk_blankbook = 0;
        public int num_ab_blankbook = 0;
        public bool isBlankDisposal = false;
        public bool initSelect = false;
        public bool isRookieBonusAvailable = false;
        public string rookieBonusMessage = null;

        public CompositionExecute(IDictionary<string, object> data)
        {
            object obj;
            object[] _data = null;
            // skillid, type and is_open are shared by both entry loops. skillid and is_open are
            // reset for each entry but type is not, so an entry without a type key takes the
            // previous entry's type, or 0 for the first entry.
            int skillid = 0;
            int type = 0;
            int is_open = 0;
            if (data.TryGetValue("card", out obj))
            {
                this.baseChara = new Char(obj as IDictionary<string, object>);
            }
            if(data.TryGetValue("skillbooks",out obj))
            {
                foreach(var _obj in obj as object[])
                {
                    this.skill_books.Add(new SkillBookInfo(_obj as IDictionary<string, object>));
                }
            }
            if(data.TryGetValue("ability_books",out obj))
            {
                foreach(var _obj in obj as object[])
                {
                    this.ability_books.Add(new SkillBookInfo(_obj as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("maxlevel_cnt", out obj))
            {
               this.maxlevel_cnt = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("awake_cnt", out obj))
            {
               this.awake_cnt = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("ability_slot_num", out obj))
            {
               this.ability_slot_num = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("skill_slot_num", out obj))
            {
               this.skill_slot_num = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("up_info", out obj))
            {
               this.up_info = new UpInfo(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("ability_skip", out obj))
            {
               this.ability_skip = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("skill_skip", out obj))
            {
               this.skill_skip = int.Parse(obj.ToString());
            }
            if(data.TryGetValue("medal",out obj))
            {
                this.medal = int.Parse(obj.ToString());
            }
            if(data.TryGetValue("medal_hit_flg",out obj))
            {
                this.medal_hit_flg = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("abilities", out obj))
            {
                foreach (var _obj in obj as object[])
                {
                    var _dic = _obj as IDictionary<string, object>;
                    skillid = 0;
                    is_open = 0;
                    // Reassigning obj inside the loop does not disturb the iteration, because
                    // foreach has already taken the array.
                    if (_dic.TryGetValue("skillid", out obj))
                    {
                        skillid = int.Parse(obj.ToString());
                    }
                    if (_dic.TryGetValue("type", out obj))
                    {
                        type = int.Parse(obj.ToString());
                    }
                    if(_dic.TryGetValue("init_flg",out obj))
                    {
                        is_open = int.Parse(obj.ToString());
                    }
                    
                    // init_flg 2 gives index 2 and check true, while 0 or a missing flag gives
                    // index 0 and check false.
                    this.abilities.Add(new Skill_and_New(skillid, type, is_open));
                }
            }
            if (data.TryGetValue("skills", out obj))
            {
                foreach (var _obj in obj as object[])
                {
                    var _dic = _obj as IDictionary<string, object>;
                    skillid = 0;
                    is_open = 0;
                    if (_dic.TryGetValue("skillid", out obj))
                    {
                        skillid = int.Parse(obj.ToString());
                    }
                    if (_dic.TryGetValue("type", out obj))
                    {
                        type = int.Parse(obj.ToString());
                    }
                    if(_dic.TryGetValue("init_flg",out obj))
                    {
                        is_open = int.Parse(obj.ToString());
                    }
                    
                    this.skills.Add(new Skill_and_New(skillid, type, is_open));
                }
            }
            // Runs after both lists and both slot counts are parsed. For example, 5 abilities with
            // ability_slot_num 3 give delete_ability_num 2; when entries do not exceed the slots
            // the count stays 0.
            if(abilities.Count > this.ability_slot_num)
            {
                this.delete_ability_num = abilities.Count - ability_slot_num;
            }
            if(skills.Count > this.skill_slot_num)
            {
                this.delete_skill_num = skills.Count - skill_slot_num;
            }
            // Both slot lists keep their array order and are only stored; nothing in this class
            // reads them.
            if (data.TryGetValue("open_ability_slot", out obj))
            {
               _data = obj as object[];
               for (int i = 0; i < _data.Length; i++)
               {
                   this.open_ability_slot.Add(int.Parse(_data[i].ToString()));
               }
            }
            if (data.TryGetValue("open_skill_slot", out obj))
            {
               _data = obj as object[];
               for (int i = 0; i < _data.Length; i++)
               {
                   this.open_skill_slot.Add(int.Parse(_data[i].ToString()));
               }
            }
            if (data.TryGetValue("god_flg", out obj))
            {
               // The value is compared as text, so any value whose string form is not exactly 0,
               // such as 1 or 2, sets god_flg; a missing key leaves it false.
               this.god_flg = obj.ToString() != "0" ? true : false;
            }

            if(data.TryGetValue("before_awake", out obj))
            {
                this.before_awake = int.Parse(obj.ToString());
            }
            if(data.TryGetValue("after_awake", out obj))
            {
                this.after_awake = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("ability_evo_cnt", out obj))
            {
                this.ability_evo_cnt = int.Parse(obj.ToString());
            }
            // もしすきるブックが増えようとしているときに溢れるスキルブック数
            if (data.TryGetValue("sblank", out obj))
            {
                this.num_sk_blankbook = int.Parse(obj.ToString());
            }
            // もしアビリティブックが増えようとしているときに溢れるアビリティブック数
            if (data.TryGetValue("ablank", out obj))
            {
                this.num_ab_blankbook = int.Parse(obj.ToString());
            }
            // ブランクの処分スイッチ
            if (data.TryGetValue("blank_disposal", out obj))
            {
                this.isBlankDisposal = int.Parse(obj.ToString()) == 1;
            }

            // Called last, so the selections are built from the fully parsed abilities and skills.
            CreateInitialSelect();
        }

        /// <summary>
        /// 入れ替えアビリティとスキルの初期化を行う
        /// </summary>
        public void CreateInitialSelect()
        {
            // Clearing first makes the method repeatable: a later call rebuilds the selections
            // from the current entries instead of appending duplicates.
            this.selectedAbilities.Clear();
            this.selectedSkills.Clear();

            // Only entries with a positive index are selected. The selected lists hold the same
            // objects as abilities and skills, not copies, so flag changes on one are visible
            // through the other.
            foreach(var item in abilities)
            {
                if (item.index > 0)
                    this.selectedAbilities.Add(item);
            }
            foreach(var item in skills)
            {
                if (item.index > 0)
                    this.selectedSkills.Add(item);
            }

            // Sorted ascending by index, so indexes 3, 1, 2 become 1, 2, 3. List.Sort is not
            // stable, so entries that share an index can come out in any order.
            this.selectedAbilities.Sort((a, b) =>
            {
                return a.index - b.index;
            });
            this.selectedSkills.Sort((a, b) =>
            {
                return a.index - b.index;
            });
        }
    }
}
