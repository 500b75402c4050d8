/*
 * Parses server dictionaries into two character records: ListChar for list icons and sort labels,
 * and Char for party slots with skills, accessory and asset loading. A field is read only when its
 * key is present, so missing keys keep their defaults. Present values go through int.Parse or
 * long.Parse and throw on non-numeric text. Both types look up master data by mid, and Char also
 * queues asset bundles on a loader it is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MasterData;
namespace PartyData
{
	/// <summary>
	/// list character info.
	/// </summary>
	public class ListChar : CharacterIcon.Data
	{
		/// <summary>
		/// level.
		/// </summary>
		public int level;
		
		/// <summary>
		/// level max.
		/// </summary>
		public int maxlevel;
		
		/// <summary>
		/// Offense.
		/// </summary>
		public int offense;
		
		/// <summary>
		/// Defense.
		/// </summary>
		public int defense;
	
		/// <summary>
		/// HP.
		/// </summary>
		public int hp;
		
		/// <summary>
		/// Agility.
		/// </summary>
		public int agility;

		/// <summary>
		/// SK slot.
		/// </summary>
		public int skslot;
		
		/// <summary>
		/// sort dpt.
		/// </summary>
		public int sortpt;
		
		/// <summary>
		/// created.
		/// </summary>
		public int created;
		
		/// <summary>
		/// id.
		/// </summary>
		public long id;
		
		/// <summary>
		/// name.
		/// </summary>
		public string name = string.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="ListChar"/> class.
		/// </summary>
		/// <param name="data">Data dictionary.</param>
		public ListChar(IDictionary<string, object> data):
			base()
		{
			// card id.
			object val;
			if (data.TryGetValue("cid", out val))
			{
				cid = val.ToString();
			}

			// master id.
			if (data.TryGetValue("mid", out val))
			{
				mid = long.Parse(val.ToString());
			}
			
			// rarity.
			if (data.TryGetValue("rare", out val))
			{
				rare = int.Parse(val.ToString());
			}
			
			// attirbute.
			if (data.TryGetValue("attr", out val))
			{
				attr = int.Parse(val.ToString());
			}
			
			// level.
			if (data.TryGetValue("level", out val))
			{
				level = int.Parse(val.ToString());
			}
			
			// max level.
			if (data.TryGetValue("maxlevel", out val))
			{
				maxlevel = int.Parse(val.ToString());
			}
			
			// awake count.
			if (data.TryGetValue("awake_cnt", out val))
			{
				awake = int.Parse(val.ToString());
			}
			
			// group.
			if (data.TryGetValue("flock", out val))
			{
				flock = int.Parse(val.ToString());
			}
			
			// party.
			if (data.TryGetValue("party", out val))
			{
				party = int.Parse(val.ToString());
			}

			// disable.
			if (data.TryGetValue("disable", out val))
			{
				// Any non-zero value marks the card disabled.
				disable = int.Parse(val.ToString()) == 0 ? false : true;
			}
			
			// Offense.
			if (data.TryGetValue("offense", out val))
			{
				offense = int.Parse(val.ToString());
			}
			
			// Defense.
			if (data.TryGetValue("defense", out val))
			{
				defense = int.Parse(val.ToString());
			}
			
			// HP.
			if (data.TryGetValue("hp", out val))
			{
				hp = int.Parse(val.ToString());
			}
			
			// Agility.
			if (data.TryGetValue("agility", out val))
			{
				agility = int.Parse(val.ToString());
			}
			
			// SKslot.
			if (data.TryGetValue("skslot", out val))
			{
				skslot = int.Parse(val.ToString());
			}
			
			// sort point.
			if (data.TryGetValue("sortpt", out val))
			{
				sortpt = int.Parse(val.ToString());
			}
			
			// created.
			if (data.TryGetValue("created", out val))
			{
				created = int.Parse(val.ToString());
			}
			
			// id.
			if (data.TryGetValue("id", out val))
			{
				id = long.Parse(val.ToString());
			}
			
			// fav.
			if (data.TryGetValue("favcard", out val))
			{
				fav = (int.Parse(val.ToString()) != 0);
			}

			// miko.
			if (data.TryGetValue("mikocard", out val))
			{
				miko = (int.Parse(val.ToString()) != 0);
			}

			// get master.
			var master = DataManager.instance.GetCharacter(mid);
			// If the master lookup fails, name stays empty, and so does the NAME sort label.
			if (master != null)
			{
				// name.
				name = master.name;
			}
			
			// state update.
			UpdateState();
		}

		/// <summary>
		/// for sort data.
		/// </summary>
		/// <returns>The second name.</returns>
		/// <param name="sortType">sort type.</param>
		public string getSecondName(SortMenu.TYPE sortType)
		{
			// Builds the second label line for the chosen sort. Example: the default case with
			// level 12 and maxlevel 40 gives the localized level text, then " 12/40".
			string result = null;
			
			switch(sortType)
			{
			case SortMenu.TYPE.OFFENSE:
				result = Localization.Get("CMN_ATK") + " " + offense.ToString();
				break;
				
			case SortMenu.TYPE.DEFENSE:
				result = Localization.Get("CMN_DEF") + " " + defense.ToString();
				break;
				
			case SortMenu.TYPE.HP:
				result = Localization.Get("CMN_HP") + " " + hp.ToString();
				break;
				
			case SortMenu.TYPE.AGILITY:
				result = Localization.Get("CMN_AGI") + " " + agility.ToString();
				break;
		
			case SortMenu.TYPE.NAME:
				result = name;
				break;
				
			// The default covers every sort type not listed above, including level.
			default:
				result = Localization.Get("CMN_LV") + " " + level.ToString() + "/" + maxlevel.ToString();
				break;
			}
			
			return result;
		}
	}
	
	/// <summary>
	/// Party slot record. Its keys differ from ListChar in places: "levelmax", "break", "equip_id",
	/// "e_awake".
	/// </summary>
	public class Char
	{
        public string cid;
        public long mid;
	    public int level;
	    public int levelmax;
	    public int hp;
	    public int offense;
	    public int defense;
	    public int agility;
	    public int pos;
		public int rare;
		public int attr;
		public int skslot;
		public int cawake;
		public int cbreak;
        public bool ischanged;
		public int index;
		public int acce;
		public string eid;
		public int acceAwake;
        
        public MasterData.Character master;
        public List<Skill2> pskills = new List<Skill2>();
        public List<Skill2> skills = new List<Skill2>();

		private Party party;

        /// <summary>
        /// index is stored as given and is not read from data. The assets for this character are
        /// queued on loader, which may be null.
        /// </summary>
        public Char(Party party, AssetBundleLoader loader, IDictionary<string, object> data, int index)
        {
			this.party = party;
			this.index = index;
			object val;
			if (data.TryGetValue("cid", out val))
			{
				cid = val.ToString();
			}
            if (data.TryGetValue("mid", out val))
            {
                mid = long.Parse(val.ToString());
            }
            if (data.TryGetValue("level", out val))
            {
                level = int.Parse(val.ToString());
            }
            if (data.TryGetValue("levelmax", out val))
            {
                levelmax = int.Parse(val.ToString());
            }
            if (data.TryGetValue("hp", out val))
            {
                hp = int.Parse(val.ToString());
            }
            if (data.TryGetValue("offense", out val))
            {
                offense = int.Parse(val.ToString());
            }
            if (data.TryGetValue("defense", out val))
            {
                defense = int.Parse(val.ToString());
            }
            if (data.TryGetValue("agility", out val))
            {
                agility = int.Parse(val.ToString());
            }
			if (data.TryGetValue("pos", out val))
			{
				pos = int.Parse(val.ToString());
			}
			if (data.TryGetValue("rare", out val))
			{
				rare = int.Parse(val.ToString());
			}
			if (data.TryGetValue("attr", out val))
			{
				attr = int.Parse(val.ToString());
			}
			if (data.TryGetValue("skslot", out val))
			{
				skslot = int.Parse(val.ToString());
			}
			if (data.TryGetValue("awake_cnt", out val))
			{
				cawake = int.Parse(val.ToString());
			}
			if (data.TryGetValue("break", out val))
			{
				cbreak = int.Parse(val.ToString());
			}
			if (data.TryGetValue("pskills", out val))
            {
                // Each entry is parsed as a skill id and looked up, and results are appended in
                // server order.
                var list = val as object[];
                foreach (var cval in list)
                {
                    Skill2 skill = DataManager.instance.GetSkill2(int.Parse(cval.ToString()));
                    pskills.Add(skill);
                }
            }
			if (data.TryGetValue("skills", out val))
            {
                var list = val as object[];
                foreach (var cval in list)
                {
                    Skill2 skill = DataManager.instance.GetSkill2(int.Parse(cval.ToString()));
                    skills.Add(skill);
                }
            }
			if (data.TryGetValue("equip_id", out val))
			{
				acce = int.Parse(val.ToString());
			}
			// The accessory plate asset is queued only for a positive equip_id and a non-null
			// loader.
			if (0 < acce && loader != null)
			{
				AccessaryPlateAsset.AddLoadMasterId(loader, acce);
			}
			if (data.TryGetValue("eid", out val))
			{
				this.eid = val.ToString();
			}
			if (data.TryGetValue("e_awake", out val))
			{
				this.acceAwake = int.Parse(val.ToString());
			}

			// Runs last, so the accessory asset is queued before the character bundle.
			this.AddLoader(this.mid, loader);
        }

		public void AddLoader(long mid, AssetBundleLoader loader)
		{
			// A mid of 0 skips both the master lookup and the "char/" bundle. A null loader still
			// sets master.
			if (mid != 0L)
			{
	            master = DataManager.instance.GetCharacter(mid);
				if (loader != null)
				{
					loader.Add("char/" + mid);
				}
			}
		}

		/// <summary>
		/// Any exception, such as an index outside skills, returns null instead of throwing.
		/// </summary>
		public Skill2 GetSkill(int idx)
		{
			try
			{
				return skills[idx];
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Besides storing the new position, this flags the owning party as changed.
		/// </summary>
		public void ChangePosition(int position)
        {
            pos = position;
			party.is_changed = true;
        }
	}
}
