/*
 * Defines several master records parsed from row dictionaries: the obsolete Skill, its replacement
 * Skill2, SkillCard, SkillTag and Title. Skill2 inherits Skill's properties but has its own Init,
 * which also splits a comma list of tag ids and reads info as a nested dictionary keyed by
 * sequence number. GetSkillInfo, GetInfoStringForDetail and GetInfoStringForPrefab read that
 * dictionary back. Title decodes a hex color string and stores type as a single bit flag. Each
 * Init reads keys independently and parses numbers from the value's string form, so absent keys
 * keep their defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace MasterData
{
    /// <summary>
    /// Marked Obsolete so direct uses warn at compile time. Skill2 still derives from it and reuses
    /// its properties and RareString.
    /// </summary>
    [Obsolete("Please use MasterData.Skill2.")]
    public class Skill : Base
    {
        public Int32 id { get; protected set; }
        public String name { get; protected set; }
        public Int32 rare { get; protected set; }
        public Int32 type { get; protected set; }
        public Int32 rank { get; protected set; }
        public Int32 attr { get; protected set; }
        public Int32 acid { get; protected set; }
        public Int32 group { get; protected set; }
        public Int32 level { get; protected set; }
        public String info { get; protected set; }

        public String sortstr { get; protected set; }
        /// <summary>
        /// Filled from the emid key, not from a key named after the property.
        /// </summary>
        public Int64 acceMid { get; protected set; }

        public override void Init(IDictionary<string, object> data)
        {
            // Set before the null check, so sortstr is an empty string rather than null after
            // Init, even on null input.
            this.sortstr = string.Empty;
            
            if (data == null)
            {
                return;
            }

            object value;

            if (data.TryGetValue("id", out value))
            {
                this.id = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("name", out value))
            {
                this.name = value.ToString();
            }

            if (data.TryGetValue("rare", out value))
            {
                this.rare = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("type", out value))
            {
                this.type = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("rank", out value))
            {
                this.rank = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("attr", out value))
            {
                this.attr = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("acid", out value))
            {
                this.acid = Int32.Parse(value.ToString());
            }

            // Keys grp and lv fill group and level.
            if (data.TryGetValue("grp", out value))
            {
                this.group = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("lv", out value))
            {
                this.level = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("info", out value))
            {
                this.info = value.ToString();
            }
            
            if (data.TryGetValue("sortstr", out value))
            {
                this.sortstr = value.ToString();
            }
            
            if (data.TryGetValue("emid", out value))
            {
                this.acceMid = Int64.Parse(value.ToString());
            }
        }

        /// <summary>
        /// Ignores this object's own rare and formats the argument instead. Pass this.rare to label
        /// this skill.
        /// </summary>
        public String get_rare_str(Int32 rare)
        {
            return Skill.RareString(rare);
        }

        /// <summary>
        /// Unlike the RarityString tables, these labels are bracketed and 90 is absent. So 40 gives
        /// [SR], while 90 or any other unlisted code gives an empty string.
        /// </summary>
        public static String RareString(Int32 rare)
        {
            String rareStr = String.Empty;
            switch (rare)
            {
                case 10: rareStr = "[N]"; break;
                case 20: rareStr = "[HN]"; break;
                case 30: rareStr = "[R]"; break;
                case 40: rareStr = "[SR]"; break;
                case 50: rareStr = "[UR]"; break;
                case 60: rareStr = "[GOD]"; break;
                default: rareStr = string.Empty; break;
            }
            return rareStr;
        }
    }

    public class Skill2 : Skill
    {
        /// <summary>
        /// Starts as an empty array, so callers can iterate it even when type_list is absent.
        /// </summary>
        public Int32[] tagIdList = new Int32[0];
        /// <summary>
        /// Shares its name with Skill's info property. Code typed as Skill2 sees this dictionary of
        /// sequence number to text, while code typed as Skill sees the inherited string, which
        /// Skill2.Init never sets.
        /// </summary>
        public Dictionary<int, String> info = new Dictionary<int, string>();

        /// <summary>
        /// Repeats Skill.Init's reads without calling base.Init, so a key added to Skill.Init is
        /// not read for Skill2 unless it is added here too.
        /// </summary>
        public override void Init(IDictionary<string, object> data)
        {
            this.sortstr = string.Empty;
            
            if (data == null)
            {
                return;
            }

            object value;

            if (data.TryGetValue("id", out value))
            {
                this.id = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("name", out value))
            {
                this.name = value.ToString();
            }

            if (data.TryGetValue("rare", out value))
            {
                this.rare = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("type", out value))
            {
                this.type = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("rank", out value))
            {
                this.rank = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("attr", out value))
            {
                this.attr = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("acid", out value))
            {
                this.acid = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("grp", out value))
            {
                this.group = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("lv", out value))
            {
                this.level = Int32.Parse(value.ToString());
            }
            
            if (data.TryGetValue("sortstr", out value))
            {
                this.sortstr = value.ToString();
            }
            
            if (data.TryGetValue("emid", out value))
            {
                this.acceMid = Int64.Parse(value.ToString());
            }

            if (data.TryGetValue("type_list", out value))
            {
                // Splits on commas and drops empty entries, so "3,,7," yields {3, 7}. Each piece
                // goes to int.Parse: a space-padded piece still parses, but a non-digit throws
                // before the assignment and leaves tagIdList unchanged.
                this.tagIdList =
                    value.ToString().Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse)
                        .ToArray();
            }

            if (data.TryGetValue("info", out value))
            {
                // Expects value to be a dictionary keyed by numeric strings, so key "2" holding
                // text t stores info[2] = t. Keys that parse to the same number, such as "2" and
                // "02", overwrite one another.
                foreach (KeyValuePair<String, System.Object> use in (value as IDictionary<String, System.Object>))
                {
                    this.info[int.Parse(use.Key)] = use.Value.ToString();
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing when seq has no entry, because the catch absorbs the
        /// KeyNotFoundException.
        /// </summary>
        public String GetSkillInfo(Int32 seq)
        {
            try
            {
                return this.info[seq];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Joins the texts in ascending key order with a newline between them, so keys 3 and 1
        /// holding B and A give A, newline, B. An empty dictionary gives an empty string. Because
        /// the separator test looks at retStr, leading empty texts add no newline.
        /// </summary>
        public String GetInfoStringForDetail()
        {
            String retStr = String.Empty;
            foreach (var one in this.info.OrderBy(info => info.Key).Select(info => info.Value))
            {
                if (!String.IsNullOrEmpty(retStr))
                {
                    retStr += Environment.NewLine;
                }
                retStr += one;
            }
            
            return retStr;
        }

        /// <summary>
        /// Uses the same ordering as GetInfoStringForDetail but concatenates with no separator, so
        /// A and B give AB.
        /// </summary>
        public String GetInfoStringForPrefab()
        {
            String retStr = String.Empty;
            foreach (var one in this.info.OrderBy(info => info.Key).Select(info => info.Value))
            {
                retStr += one;
            }
            return retStr;
        }
    }

    /// <summary>
    /// Holds rare, type, attr and cardMid, the last read from the mid key. A null dictionary leaves
    /// all four at zero.
    /// </summary>
    public class SkillCard : Base
    {
        public Int32 type { get; protected set; }
        public Int32 attr { get; protected set; }
        public Int32 rare { get; protected set; }

        public Int64 cardMid { get; protected set; }

        public override void Init( IDictionary<string, object> data )
        {
            if ( data == null )
            {
                return;
            }

            object value = null;

            if ( data.TryGetValue( "rare", out value ) )
            {
                this.rare = Int32.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "type", out value ) )
            {
                this.type = Int32.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "attr", out value ) )
            {
                this.attr = Int32.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "mid", out value ) )
            {
                this.cardMid = Int64.Parse( value.ToString() );
            }
        }
    }

    /// <summary>
    /// The id property is filled from urlid and urlType from type, while subid fills subId.
    /// </summary>
    public class SkillTag : Base
    {
        public Int32 id { get; protected set; }
        public Int32 urlType { get; protected set; }
        public Int32 subId { get; protected set; }
        public String name { get; protected set; }

        public override void Init( IDictionary<string, object> data )
        {
            if ( data == null )
            {
                return;
            }

            object value = null;

            if ( data.TryGetValue( "urlid", out value ) )
            {
                this.id = Int32.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "type", out value ) )
            {
                this.urlType = Int32.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "subid", out value ) )
            {
                this.subId = Int32.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "name", out value ) )
            {
                this.name = value.ToString();
            }
        }
    }

    public class Title : Base
    {
        public int tid { get; protected set; }
        public int no { get; protected set; }
        public String name { get; protected set; }
        public String word { get; protected set; }
        public Color color { get; protected set; }
        public int rank { get; protected set; }
        public int type { get; protected set; }
        public int cnd1 { get; protected set; }
        public int ref1 { get; protected set; }
        public int cnd2 { get; protected set; }
        public int ref2 { get; protected set; }
        public int price { get; protected set; }
        public String text { get; protected set; }

        public override void Init( IDictionary<string, object> data )
        {
            if ( data == null )
            {
                return;
            }

            object value = null;

            if ( data.TryGetValue( "tid", out value ) )
            {
                this.tid = int.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "no", out value ) )
            {
                this.no = int.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "name", out value ) )
            {
                this.name = value.ToString();
            }

            if ( data.TryGetValue( "word", out value ) )
            {
                this.word = value.ToString();
            }

            // White is set before the color key is read, so a missing key or a string under six
            // characters keeps white.
            this.color = Color.white;

            if ( data.TryGetValue( "color", out value ) )
            {
                string colorStr = value.ToString();
                // Only the first six characters are read, as RRGGBB hex pairs with alpha fixed at
                // 255, so "FF8000" gives (255, 128, 0) and any further characters are ignored. A
                // non-hex pair, including one shifted by a leading #, makes Convert.ToByte throw.
                if ( colorStr.Length >= 6 )
                {
                    string strR = colorStr.Substring( 0, 2 );
                    string strG = colorStr.Substring( 2, 2 );
                    string strB = colorStr.Substring( 4, 2 );

                    this.color = new Color32( Convert.ToByte( strR, 16 ), Convert.ToByte( strG, 16 ), Convert.ToByte( strB, 16 ), 255 );
                }
            }

            if ( data.TryGetValue( "rank", out value ) )
            {
                this.rank = int.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "type", out value ) )
            {
                // Stored as a bit flag rather than the raw number: 0 becomes 1 and 3 becomes 8, so
                // a test such as (mask & type) != 0 picks out the title. A value of 31 gives
                // int.MinValue, and the shift count wraps after 31, so 32 gives 1 again.
                this.type = 1 << int.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "cnd1", out value ) )
            {
                this.cnd1 = int.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "ref1", out value ) )
            {
                this.ref1 = int.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "cnd2", out value ) )
            {
                this.cnd2 = int.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "ref2", out value ) )
            {
                this.ref2 = int.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "price", out value ) )
            {
                this.price = int.Parse( value.ToString() );
            }

            if ( data.TryGetValue( "text", out value ) )
            {
                this.text = value.ToString();
            }
        }
    }
}
