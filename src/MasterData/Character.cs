/*
 * Defines the character master record and fills its stats, skill ids and text fields from one row
 * dictionary keyed by short column names. Init reads each key on its own, so a missing key leaves
 * that property at its default, zero or null, and a null dictionary leaves all of them unset.
 * Numeric values go through their string form and Int32.Parse or Int64.Parse, so a number stored
 * as text or as a boxed integer both work. A non-numeric value makes Parse throw and leaves the
 * fields assigned before it already set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MasterData
{
    public class Character : Base
    {
        /// <summary>
        /// Rows store these as parsed integers, so the gap between 1 and 100 is part of the data.
        /// Renumbering a member breaks rows that hold the old number.
        /// </summary>
        public enum TYPE
        {
            NORMAL = 0,
            SKILL = 1,
            AWAKE = 100,
            COMP = 101
        }

        /// <summary>
        /// Maps the rare column to a display label in steps of ten, with 90 following 60. A rarity
        /// that is not listed, such as 70, has no key, and indexing with it throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<int, String> RarityString = new Dictionary<int, string>()
        {
                {10, "N"},
                {20, "HN"},
                {30, "R"},
                {40, "SR"},
                {50, "UR"},
                {60, "GOD"},
                {90, "MR"}
        };

        public Int64 id { get; protected set; }
        public TYPE type { get; protected set; }
        public Int32 icon { get; protected set; }
        public Int32 plate { get; protected set; }
        public String byword { get; protected set; }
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
        public Int32 sk1 { get; protected set; }
        public Int32 sk2 { get; protected set; }
        public Int32 sk3 { get; protected set; }
        public Int32 psk1 { get; protected set; }
        public Int32 usk1 { get; protected set; }
        public String vact { get; protected set; }
        public String iltr { get; protected set; }
        public String words { get; protected set; }
        public String info { get; protected set; }
        public Int32 sktyp { get; protected set; }

        public override void Init(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object value;

            // id is the only 64-bit field here. The other numbers are Int32, and a value past
            // Int32 range makes their Parse throw OverflowException.
            if (data.TryGetValue("id", out value))
            {
                this.id = Int64.Parse(value.ToString());
            }

            if (data.TryGetValue("type", out value))
            {
                // The cast accepts any integer, so an undefined value such as 5 becomes a TYPE
                // that matches no named member, and IsNormalType returns false for it.
                this.type = (TYPE) Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("icon", out value))
            {
                this.icon = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("plate", out value))
            {
                this.plate = Int32.Parse(value.ToString());
            }

            // The column name differs from the property here: bywd fills byword, just as mlv fills
            // maxlv and wds fills words below.
            if (data.TryGetValue("bywd", out value))
            {
                this.byword = value.ToString();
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

            if (data.TryGetValue("grow", out value))
            {
                this.grow = value.ToString();
            }

            // sk1 to sk3, psk1 and usk1 are plain integer ids, and a missing key leaves them at 0.
            if (data.TryGetValue("sk1", out value))
            {
                this.sk1 = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("sk2", out value))
            {
                this.sk2 = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("sk3", out value))
            {
                this.sk3 = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("psk1", out value))
            {
                this.psk1 = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("usk1", out value))
            {
                this.usk1 = Int32.Parse(value.ToString());
            }

            if (data.TryGetValue("vact", out value))
            {
                this.vact = value.ToString();
            }

            if (data.TryGetValue("iltr", out value))
            {
                this.iltr = value.ToString();
            }

            if (data.TryGetValue("wds", out value))
            {
                this.words = value.ToString();
            }

            if (data.TryGetValue("info", out value))
            {
                this.info = value.ToString();
            }

            if (data.TryGetValue("sktyp", out value))
            {
                this.sktyp = Int32.Parse(value.ToString());
            }
        }

        /// <summary>
        /// True only for type 0. SKILL, AWAKE, COMP and any unnamed value give false.
        /// </summary>
        public Boolean IsNormalType() {
            return this.type == TYPE.NORMAL;
        }
    }
}
