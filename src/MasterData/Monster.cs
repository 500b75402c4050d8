/*
 * Holds one monster row: id, type, icon, size, name, attribute codes, rarity, level cap, four
 * stats and a grow string. Init returns on a null dictionary, reads each key on its own, and
 * parses numbers from the value's string form. Absent keys keep their defaults, and a bad number
 * throws after the earlier fields are set.
 */
using System;
using System.Collections.Generic;

namespace MasterData
{
    public class Monster : Base
    {
        /// <summary>
        /// id is Int64, so ids beyond Int32 range parse. Every other number is Int32.
        /// </summary>
        public Int64 id { get; protected set; }
        public Int32 type { get; protected set; }
        public Int32 icon { get; protected set; }
        public Int32 size { get; protected set; }
        public String name { get; protected set; }
        public Int32 attr { get; protected set; }
        public Int32 atyp { get; protected set; }
        public Int32 rare { get; protected set; }
        public Int32 maxlv { get; protected set; }
        public Int32 hp { get; protected set; }
        public Int32 atk { get; protected set; }
        public Int32 def { get; protected set; }
        public Int32 agi { get; protected set; }
        public String grow { get; protected set; }

        public override void Init(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object value;

            if (data.TryGetValue("id", out value))
			{
                this.id = Int64.Parse(value.ToString());
			}

            if (data.TryGetValue("type", out value))
			{
                this.type = Int32.Parse(value.ToString());
			}

            if (data.TryGetValue("icon", out value))
			{
                this.icon = Int32.Parse(value.ToString());
			}

            // From attr through grow, the keys and properties line up with Character's, so the
            // same keys fill the same named properties in both records.
            if (data.TryGetValue("size", out value))
			{
                this.size = Int32.Parse(value.ToString());
			}

            if (data.TryGetValue("name", out value))
			{
                this.name = value.ToString();
			}

            if (data.TryGetValue("attr", out value))
			{
                this.attr = Int32.Parse(value.ToString());
			}

            if (data.TryGetValue("atyp", out value))
			{
                this.atyp = Int32.Parse(value.ToString());
			}

            if (data.TryGetValue("rare", out value))
			{
                this.rare = Int32.Parse(value.ToString());
			}

            // Key mlv fills maxlv. All other keys match their property names.
            if (data.TryGetValue("mlv", out value))
			{
                this.maxlv = Int32.Parse(value.ToString());
			}

            if (data.TryGetValue("hp", out value))
			{
                this.hp = Int32.Parse(value.ToString());
			}

            if (data.TryGetValue("atk", out value))
			{
                this.atk = Int32.Parse(value.ToString());
			}

            if (data.TryGetValue("def", out value))
			{
                this.def = Int32.Parse(value.ToString());
			}

            if (data.TryGetValue("agi", out value))
			{
                this.agi = Int32.Parse(value.ToString());
			}

            // grow is stored as raw text and is not split or parsed here.
            if (data.TryGetValue("grow", out value))
			{
                this.grow = value.ToString();
			}
        }
    }
}
