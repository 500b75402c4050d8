/*
 * Parses an execute response into the return code plus the nested "battle" and "result"
 * dictionaries, each handed to its own parser; absent keys leave rcode at zero and both objects
 * null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
    public class BattleExecute
    {
        public int                          rcode;
        public BattleData.BattleDirection   direct;
        public BattleResult                 result;

        public BattleExecute(IDictionary<string, object> data)
        {
            if (data == null)
                return;
            object _val;
            if (data.TryGetValue("rcode", out _val))
                rcode = int.Parse(_val.ToString());
            // The direction payload arrives under the "battle" key.
            if (data.TryGetValue("battle", out _val))
                direct = new BattleData.BattleDirection(_val as IDictionary<string, object>);
            if (data.TryGetValue("result", out _val))
                result = new BattleResult(_val as IDictionary<string, object>);
        }
    }
}
