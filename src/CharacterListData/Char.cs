/*
 * Holds one character's values for the list, filled from a server dictionary, copied from master
 * character data, or filled with random values around a mid that DataManager picks. The base data
 * and UpdateState come from CharacterIcon.Data; this type adds stats, skills, and the pos and size
 * that CharacterList sets for list view. getSecondName formats the stat that the current sort uses
 * as the icon's second line of text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MasterData;
using System;

namespace CharacterListData {
    /// <summary>
    /// キャラ
    /// </summary>
    public class Char : CharacterIcon.Data {
        public string name = string.Empty;
        public int level;								// 現在のレベル
        public int maxlevel;							// 最大レベル
        public int offense;								// 攻撃力
        public int defense;								// 防御力
        public int hp;									// HP
        public int agility;								// 敏捷
        public int skslot;								// 秘伝スキルのスロット数
        public int created;								// 作成日
        public long id;									// ユニークID
        /// <summary>
        /// pos is the entry's bottom edge, negative and cumulative, and size is its row height.
        /// CharacterList writes both only in list view.
        /// </summary>
        public float pos;                               // ソート時の地点
        public float size;                              // 高さ
        public List<Skill2> pskills = new List<Skill2>();
        public List<Skill2> skills = new List<Skill2>();

        /// <summary>
        /// Set only by the master-data constructor, and it switches the default second line to the
        /// MaxLv form.
        /// </summary>
        bool isBookData = false;

        /// <summary>
        /// Builds an entry from a cid alone. mid comes from DataManager, and attribute, rarity and
        /// name come from that master entry. awake, flock and price are random; flock, for example,
        /// is 0 or 1, since the int upper bound of Range is exclusive.
        /// </summary>
        public Char(string cid) {
            this.cid = cid;
            this.mid = MonoSingleton<DataManager>.instance.DebugRandomCharacterMId();
            var mc = MonoSingleton<DataManager>.instance.GetCharacter(mid);
            this.attr = mc.attr;
            this.rare = mc.rare;

            name = mc.name;

            awake = UnityEngine.Random.Range(0, 5);
            flock = UnityEngine.Random.Range(0, 2);
            price = UnityEngine.Random.Range(0, 10000);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Char(IDictionary<string, object> data) : base(data) {
            // Each key is optional, and a missing one leaves its field at 0. Present values are
            // parsed from their string form, so a non-numeric value throws.
            object objval;
            if(data.TryGetValue("level", out objval)) {
                level = int.Parse(objval.ToString());
            }
            if(data.TryGetValue("maxlevel", out objval)) {
                maxlevel = int.Parse(objval.ToString());
            }
            if(data.TryGetValue("offense", out objval)) {
                offense = int.Parse(objval.ToString());
            }
            if(data.TryGetValue("defense", out objval)) {
                defense = int.Parse(objval.ToString());
            }
            if(data.TryGetValue("hp", out objval)) {
                hp = int.Parse(objval.ToString());
            }
            if(data.TryGetValue("agility", out objval)) {
                agility = int.Parse(objval.ToString());
            }
            if(data.TryGetValue("skslot", out objval)) {
                skslot = int.Parse(objval.ToString());
            }
            if(data.TryGetValue("created", out objval)) {
                created = int.Parse(objval.ToString());
            }
            if(data.TryGetValue("id", out objval)) {
                id = long.Parse(objval.ToString());
            }

            if(data.TryGetValue("price", out objval)) {
                price = int.Parse(objval.ToString());
            }

            if(data.TryGetValue("pskills", out objval)) {
                // Skill ids arrive as an object array; each id is looked up with GetSkill2 and
                // added in order.
                foreach( object skillObj in objval as object[] ) {
                    pskills.Add(MonoSingleton<DataManager>.instance.GetSkill2(int.Parse(skillObj.ToString())));
                }
            }
            if(data.TryGetValue("skills", out objval)) {
                foreach( object skillObj in objval as object[] ) {
                    skills.Add(MonoSingleton<DataManager>.instance.GetSkill2(int.Parse(skillObj.ToString())));
                }
            }

            // The master name replaces any earlier name when the master entry exists. UpdateState
            // runs after all fields are set.
            MasterData.Character mc = MonoSingleton<DataManager>.instance.GetCharacter(mid);
            if(mc != null) {
                name  = mc.name;
            }
            UpdateState();
        }

        /// <summary>
        /// マスターデータからコンストラクト.
        /// </summary>
        /// <param name="mc"></param>
        public Char(Character mc) : base()
        {
            // Level takes the master maximum level, so getSecondName shows for example "MaxLv 50".
            // Stats are copied directly from the master values.
            this.mid = mc.id;
            this.attr = mc.attr;
            this.rare = mc.rare;

            name = mc.name;

            awake = 0;
            flock = 0;
            price = 0;

            level = mc.maxlv;
            hp = mc.hp;
            offense = mc.atk;
            defense = mc.def;
            agility = mc.agi;

            this.isBookData = true;
        }

        /// <summary>
        /// ソートに応じた第二テキストの取得
        /// </summary>
        /// <returns></returns>
        public virtual string getSecondName(SortMenu.TYPE sortType)
        {
            // Returns the stat matching the sort: OFFENSE with offense 1200 gives the CMN_ATK text
            // plus " 1200". Other sorts show the level, such as "Lv 30/50" for level 30 of 50.
            string retSecond = null;
            switch (sortType)
            {
                case SortMenu.TYPE.OFFENSE:
                    {
                        retSecond = Localization.Get("CMN_ATK") + " " + this.offense;
                        break;
                    }
                case SortMenu.TYPE.DEFENSE:
                    {
                        retSecond = Localization.Get("CMN_DEF") + " " + this.defense;
                        break;
                    }
                case SortMenu.TYPE.HP:
                    {
                        retSecond = Localization.Get("CMN_HP") + " " + this.hp;
                        break;
                    }
                case SortMenu.TYPE.AGILITY:
                    {
                        retSecond = Localization.Get("CMN_AGI") + " " + this.agility;
                        break;
                    }
                case SortMenu.TYPE.NAME:
                    {
                        retSecond = this.name;
                        break;
                    }
                default:
                    {
                        retSecond = this.isBookData ? "MaxLv " + this.level.ToString() : "Lv " + this.level + "/" + this.maxlevel;
                        break;
                    }
            }
            return retSecond;
        }
    }
}
