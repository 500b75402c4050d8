/*
 * Turns a skill detail response dictionary into model objects for the detail views. EvoInfo holds
 * one evolution recipe, and Detail collects the skill's master data, base skills, characters,
 * evolutions, ability levels and material lists. Every key is optional, so a missing key leaves
 * the field at its default (null, 0 or an empty list). Skill ids are resolved through
 * DataManager's GetSkill2. Character and item ids are queued on the icon assets passed in with
 * AddLoadMasterId.
 */
using System.Collections.Generic;
using System.Linq;

namespace SkillDetailData
{
    /// <summary>
    /// One evolution recipe: two base skills combine into a result at the given rate. Each value
    /// goes through ToString and int.Parse, so boxed numbers and numeric strings both work, but
    /// other text throws FormatException. Unlike Detail's lists, a skill id that GetSkill2 does not
    /// resolve is stored as returned here.
    /// </summary>
    public class EvoInfo
    {
        public MasterData.Skill2 base1;
        public MasterData.Skill2 base2;
        public MasterData.Skill2 result;
        public int rate;

        public EvoInfo(IDictionary<string, object> data)
        {
            object value;
            if (data.TryGetValue("sk1", out value))
            {
                this.base1 = MonoSingleton<DataManager>.instance.GetSkill2(int.Parse(value.ToString()));
            }
            if (data.TryGetValue("sk2", out value))
            {
                this.base2 = MonoSingleton<DataManager>.instance.GetSkill2(int.Parse(value.ToString()));
            }
            if (data.TryGetValue("rsk", out value))
            {
                this.result = MonoSingleton<DataManager>.instance.GetSkill2(int.Parse(value.ToString()));
            }
            if (data.TryGetValue("rate", out value))
            {
                this.rate = int.Parse(value.ToString());
            }
        }
    }

    public class Detail
    {
        public int id;
        public MasterData.Skill2 master;
        public List<MasterData.Skill2> baseSkills = new List<MasterData.Skill2>();
        public List<CharacterIconBase.Data> chars = new List<CharacterIconBase.Data>();
        public List<EvoInfo> evos = new List<EvoInfo>();
        public List<MasterData.Skill2> abilities = new List<MasterData.Skill2>();
        public List<CharacterIconBase.Data> evo_materials = new List<CharacterIconBase.Data>();
        public List<CharacterIconBase.Data> limit_materials = new List<CharacterIconBase.Data>();
        public List<LatentSkillItem.Material> rel_materials = new List<LatentSkillItem.Material>();

        /// <summary>
        /// iconAsset is dereferenced whenever "charmids", "evo_materials" or "limit_materials" is
        /// present. itemAsset may be null, which only skips queueing the item icons.
        /// </summary>
        public Detail(IDictionary<string, object> data, CharacterIconAsset iconAsset, ItemIconAsset itemAsset = null)
        {
            object value;

            if (data.TryGetValue("id", out value))
            {
                this.id = int.Parse(value.ToString());
                this.master = MonoSingleton<DataManager>.instance.GetSkill2(this.id);
            }

            if (data.TryGetValue("base", out value))
            {
                // The entry must be an object array. A non-array makes the `as` cast yield null,
                // and the foreach then throws.
                foreach (object value2 in (value as object[]))
                {
                    MasterData.Skill2 skill = MonoSingleton<DataManager>.instance.GetSkill2(int.Parse(value2.ToString()));
                    // Ids that GetSkill2 does not resolve are skipped, so baseSkills can be
                    // shorter than the id list sent.
                    if (skill != null)
                    {
                        this.baseSkills.Add(skill);
                    }
                }
            }

            if (data.TryGetValue("charmids", out value))
            {
                // AddRange enumerates the lazy Select at once, so every AddLoadMasterId call runs
                // inside this constructor.
                chars.AddRange(
                    (value as object[]).Select(p =>
                    {
                        // Character ids are parsed as long. Each icon's master id is queued on the
                        // character icon asset.
                        CharacterIconBase.Data iconData = new CharacterIconBase.Data(long.Parse(p.ToString()));
                        iconAsset.AddLoadMasterId(iconData.mid);
                        return iconData;
                    }));
            }

            if (data.TryGetValue("evos", out value))
            {
                foreach (object value2 in (value as object[]))
                {
                    this.evos.Add(new EvoInfo(value2 as IDictionary<string, object>));
                }
            }

            // Ability levels keep the order sent. SkillDetailAbilityView reverses that order for
            // display.
            if (data.TryGetValue("abilis", out value))
            {
                foreach (object value2 in (value as object[]))
                {
                    MasterData.Skill2 skill = MonoSingleton<DataManager>.instance.GetSkill2(int.Parse(value2.ToString()));
                    if (skill != null)
                    {
                        this.abilities.Add(skill);
                    }
                }
            }

            if (data.TryGetValue("evo_materials", out value))
            {
                this.evo_materials.AddRange(
                    (value as object[]).Select(p =>
                    {
                        // Each element must be a Dictionary<string, object>. Any other type
                        // reaches the Data constructor as null.
                        CharacterIconBase.Data iconData = new CharacterIconBase.Data(p as Dictionary<string, object>);
                        iconAsset.AddLoadMasterId(iconData.mid);
                        return iconData;
                    }));
            }

            if (data.TryGetValue("limit_materials", out value))
            {
                this.limit_materials.AddRange(
                    (value as object[]).Select(p =>
                    {
                        CharacterIconBase.Data iconData = new CharacterIconBase.Data(p as Dictionary<string, object>);
                        iconAsset.AddLoadMasterId(iconData.mid);
                        return iconData;
                    }));
            }

			if (data.TryGetValue("release_materials", out value))
			{
				foreach (object value2 in (value as object[]))
				{
					LatentSkillItem.Material material = new LatentSkillItem.Material(value2 as Dictionary<string, object>);

					// Materials are still kept when no item asset is given, but their icons are
					// then not queued for loading.
					if (itemAsset != null)
					{
						itemAsset.AddLoadMasterId(material.category, material.type, material.mid);
					}

					this.rel_materials.Add(material);
				}
			}
		}
	}
}
