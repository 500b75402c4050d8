/*
 * Parses one guild's battle state from a response with two nested sections: "effect" supplies the
 * active effect's id, name, description and remaining time, and "mine" supplies entry count,
 * points, master flag, the MP cap and per-attribute MP. The construction time is captured in
 * startTime, and the two remain getters count down from the server values by the real time elapsed
 * since then, so a remain value reads as seconds left measured from when this object was built.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
    public class BattleGuild
    {
        public int                      rcode;
        public long                     gid;
        public string                   name    = string.Empty;
        public int                      anim    = 3;
        public int                      efid;
        public string                   efname  = string.Empty;
        public string                   efdesc  = string.Empty;
        public long                     efremain;
        public int                      chain;
        public long                     chremain;
        public int                      entries;
        public long                     point;
        /// <summary>
        /// Cap of 10000 when "mine" lacks "maxmp"; the detail view divides each MP by it to fill
        /// the sliders.
        /// </summary>
        public long                     maxmp   = 10000;
        public bool                     master;
        /// <summary>
        /// Keyed by attribute id; an attribute missing from the response simply has no entry.
        /// </summary>
        public Dictionary<int, long>    mps     = new Dictionary<int, long>();
        /// <summary>
        /// A field initialiser, so it records the moment the constructor runs, before any parsing.
        /// </summary>
        public float                    startTime = Time.realtimeSinceStartup;

        public BattleGuild(IDictionary<string, object> data)
        {
            if (data == null)
                return;
            object _val;
            if (data.TryGetValue("rcode", out _val))
                rcode = int.Parse(_val.ToString());
            if (data.TryGetValue("gid", out _val))
                gid = long.Parse(_val.ToString());
            if (data.TryGetValue("name", out _val))
                name = _val.ToString();
            if (data.TryGetValue("anim", out _val))
                anim = int.Parse(_val.ToString());
            // An effect id of 0, the default when this section is absent, is what the detail view
            // treats as no active effect.
            if (data.TryGetValue("effect", out _val))
            {
                IDictionary<string, object> _d = _val as IDictionary<string, object>;
                if (_d.TryGetValue("efid", out _val))
                    efid = int.Parse(_val.ToString());
                if (_d.TryGetValue("remain", out _val))
                    efremain = long.Parse(_val.ToString());
                if (_d.TryGetValue("name", out _val))
                    efname = _val.ToString();
                if (_d.TryGetValue("desc", out _val))
                    efdesc = _val.ToString();
            }
            if (data.TryGetValue("chain", out _val))
                chain = int.Parse(_val.ToString());
            if (data.TryGetValue("chainrem", out _val))
                chremain = long.Parse(_val.ToString());
            if (data.TryGetValue("mine", out _val))
            {
                IDictionary<string, object> _mine = _val as IDictionary<string, object>;
                if (_mine.TryGetValue("nentry", out _val))
                    entries = int.Parse(_val.ToString());
                if (_mine.TryGetValue("point", out _val))
                    point = long.Parse(_val.ToString());
                // Any non-zero integer counts as true.
                if (_mine.TryGetValue("master", out _val))
                    master = int.Parse(_val.ToString()) != 0;
                if (_mine.TryGetValue("maxmp", out _val))
                    maxmp = long.Parse(_val.ToString());
                if (_mine.TryGetValue("mps", out _val))
                {
                    // Each element is a dictionary with "attr" and "mp"; an element without "attr"
                    // is skipped, and a repeated attribute keeps the last value.
                    foreach (object _o in (_val as object[]))
                    {
                        IDictionary<string, object> _d = _o as IDictionary<string, object>;
                        if (_d.TryGetValue("attr", out _val))
                        {
                            int _attr = int.Parse(_val.ToString());
                            if (_d.TryGetValue("mp", out _val))
                                mps[_attr] = int.Parse(_val.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Seconds of effect left, e.g. efremain 90 and 30 s since construction gives 60; it never
        /// goes below 0.
        /// </summary>
        public float GetEffectRemain()
        {
            float _passed = (Time.realtimeSinceStartup - startTime);
            return (efremain > _passed) ? (efremain - _passed) : 0;
        }
        /// <summary>
        /// Same countdown, applied to chremain.
        /// </summary>
        public float GetChainRemain()
        {
            float _passed = (Time.realtimeSinceStartup - startTime);
            return (chremain > _passed) ? (chremain - _passed) : 0;
        }
    }
}
