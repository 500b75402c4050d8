/*
 * Turns dictionary-shaped server data into skill records. A Skill fills its attribute, rarity and
 * name from the master skill table, looked up by id. SkillList builds one SkillBook per entry of
 * the "skillbook" map, and SkillTree reads a name and a "skill_list" array into lSkills. maxSkill
 * and numSkill both end up equal to the number of entries read, and both stay 0 when the key is
 * absent.
 */
using System.Collections.Generic;
using MasterData;

namespace BookData
{
    public class Skill
    {
        public int id;
        public int attr;
        public int rare;
        public string name;
        public bool disable;
        public bool refer;

        public Skill(int id = 0)
        {
        }

        /// <summary>
        /// When "id" is missing the id falls back to 1, so the master lookup below runs with some
        /// id; values arrive as objects and go through ToString and int.Parse, so a non-numeric
        /// value throws.
        /// </summary>
        public Skill(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("id", out obj))
            {
                this.id = int.Parse(obj.ToString());
            }
            else
            {
                this.id = 1;
            }

            MasterData.Skill masterdata = MonoSingleton<DataManager>.instance.GetSkill(id);
            this.attr = masterdata.attr;
            this.rare = masterdata.rare;
            this.name = masterdata.name;

            // refer is set only for a refer_flg that parses to exactly 1; any other value or a
            // missing key leaves it false.
            if (data.TryGetValue("refer_flg", out obj) && int.Parse(obj.ToString()) == 1)
            {
                this.refer = true;
            }
        }
    }

    public class SkillList
    {
        public int maxSkill;
        public int numSkill;
        public List<SkillBook> skillList = new List<SkillBook>();

        public SkillList() { }
        public SkillList(IDictionary<string, object> data)
        {
            maxSkill = 0;
            numSkill = 0;

            object obj;

            if (data.TryGetValue("skillbook", out obj))
            {
                // Each map key is passed to SkillBook with its value cast to a dictionary; a value
                // of another type arrives as null.
                foreach (KeyValuePair<string, object> kv in (obj as IDictionary<string, object>))
                {
                    skillList.Add(new SkillBook(kv.Key, kv.Value as IDictionary<string, object>));
                    maxSkill++;
                }
                numSkill = maxSkill;
            }
        }
    }

    public class SkillTree
    {
        public string name;
        public Skill resultSkill;
        public int maxSkill;
        public int numSkill;
        public List<Skill> lSkills = new List<Skill>();
        public List<Skill> rSkills = new List<Skill>();

        public SkillTree() { }
        public SkillTree(IDictionary<string, object> data)
        {
            maxSkill = 0;
            numSkill = 0;

            object obj;

            if (data.TryGetValue("skill_data", out obj))
            {
                object obj2;
                IDictionary<string, object> dic = obj as IDictionary<string, object>;

                if (dic.TryGetValue("name", out obj2))
                {
                    this.name = obj2.ToString();
                }

                if (dic.TryGetValue("skill_list", out obj2))
                {
                    // Each element of the skill_list array becomes a Skill through the dictionary
                    // constructor, so every listed skill triggers its own master-table lookup.
                    foreach (object skill in obj2 as object[])
                    {
                        lSkills.Add(new Skill(skill as IDictionary<string, object>));
                        maxSkill++;
                    }
                    numSkill = maxSkill;
                }
            }
        }
    }
}
