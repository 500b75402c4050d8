/*
 * Parses the end-of-battle result into rank, points, fame and one BattleChara per element of the
 * "chars" array, kept in array order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
    public class BattleFinish
    {
        /// <summary>
        /// Defaults to 5 when the response has no rank; the result screen builds its sprite name
        /// from it, e.g. common_text_5.
        /// </summary>
        public int                      rank    = 5;
        public long                     point;
        public int                      fame;
        public List<BattleChara>        chara   = new List<BattleChara>();

        public BattleFinish(IDictionary<string, object> data)
        {
            if (data == null)
                return;
            object _val;
            if (data.TryGetValue("rank", out _val))
                rank = int.Parse(_val.ToString());
            if (data.TryGetValue("point", out _val))
                point = long.Parse(_val.ToString());
            if (data.TryGetValue("fame", out _val))
                fame = int.Parse(_val.ToString());
            // Expects an object array whose elements are dictionaries.
            if (data.TryGetValue("chars", out _val))
            {
                foreach (object _o in (_val as object[]))
                    chara.Add(new BattleChara(_o as IDictionary<string, object>));
            }
        }
    }
}
