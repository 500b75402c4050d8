/*
 * Parses the effect-selection response: a return code, an optional alert message, a list of
 * effects each with its id, name, description and per-attribute MP, and a top-level per-attribute
 * MP map. Both MP maps are read the same way, keyed by each element's "attr" value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
    public class EffectInfo
    {
        public int efid;
        public string name = string.Empty;
        public string desc = string.Empty;
        /// <summary>
        /// Per-attribute MP for this effect; elements without "attr" are skipped and a repeated
        /// attribute keeps the last value.
        /// </summary>
        public Dictionary<int, long> mps = new Dictionary<int, long>();

        public EffectInfo(IDictionary<string, object> data)
        {
            if (data == null)
                return;
            object _val;
            if (data.TryGetValue("efid", out _val))
                efid = int.Parse(_val.ToString());
            if (data.TryGetValue("name", out _val))
                name = _val.ToString();
            if (data.TryGetValue("desc", out _val))
                desc = _val.ToString();
            if (data.TryGetValue("mps", out _val))
            {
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

    public class BattleEffect
    {
        public int rcode;
        /// <summary>
        /// Stays null when the response has no "alert" section or the section has no "msg".
        /// </summary>
        public string alert;
        public List<EffectInfo> effects = new List<EffectInfo>();
        /// <summary>
        /// Top-level MP map, separate from each effect's own map.
        /// </summary>
        public Dictionary<int, long> mps = new Dictionary<int, long>();

        public BattleEffect(IDictionary<string, object> data)
        {
            if (data == null)
                return;
            object _val;
            if (data.TryGetValue("rcode", out _val))
                rcode = int.Parse(_val.ToString());
            if (data.TryGetValue("alert", out _val))
            {
                // The alert is a nested dictionary; only its "msg" entry is kept.
                IDictionary<string, object> _d = _val as IDictionary<string, object>;
                if (_d.TryGetValue("msg", out _val))
                    alert = _val.ToString();
            }
            if (data.TryGetValue("effects", out _val))
            {
                // One EffectInfo per array element, in response order.
                foreach (object _o in (_val as object[]))
                    effects.Add(new EffectInfo(_o as IDictionary<string, object>));
            }
            if (data.TryGetValue("mps", out _val))
            {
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
}
