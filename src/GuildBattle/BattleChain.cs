/*
 * Turns a chain response dictionary into typed fields, parsing each present value through its
 * string form and leaving absent keys at their defaults; slot entries become strings and the raw
 * dictionary is kept in data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
	public class BattleChain
	{
        public int					rcode;
        public int					extend;
        public int					chain;
        public long					chremain;
        public int					index;
        public List<string>			slots = new List<string>();
        public IDictionary<string, object> data;

        public BattleChain(IDictionary<string, object> data)
        {
            if (data == null)
                return;
            object _val;
            if (data.TryGetValue("rcode", out _val))
                rcode = int.Parse(_val.ToString());
            if (data.TryGetValue("extend", out _val))
                extend = int.Parse(_val.ToString());
            if (data.TryGetValue("chain", out _val))
                chain = int.Parse(_val.ToString());
            // The response key is "chainrem", not the field name.
            if (data.TryGetValue("chainrem", out _val))
                chremain = long.Parse(_val.ToString());
            if (data.TryGetValue("index", out _val))
                index = int.Parse(_val.ToString());
            if (data.TryGetValue("slots", out _val))
            {
                foreach (object o in (_val as object[]))
                    slots.Add(o.ToString());
            }
            // Only reached for non-null input, so data stays null when the constructor gets null.
            this.data = data;
        }
	}
}
