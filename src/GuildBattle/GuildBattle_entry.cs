/*
 * Parses the battle entry response and the lighter status response. BattleEntry carries the return
 * code, guild id, the list of guilds, the player's party as BattleChara objects, an interval and a
 * GuildStatus, while BattleStatus carries only the return code and a GuildStatus.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
	public class BattleEntry
	{
        public int                          rcode;
        public long                         gid;
        public GuildStatus                  status;
        public List<GuildInfo>              guild   = new List<GuildInfo>();
        /// <summary>
        /// Filled from the response's "party" array, one BattleChara per element in order.
        /// </summary>
        public List<BattleChara>            chara   = new List<BattleChara>();
        /// <summary>
        /// Defaults to 5 when the response has no "interval".
        /// </summary>
        public long                         interval= 5;

        public BattleEntry(IDictionary<string, object> data)
        {
            if (data == null)
                return;
            object _val;
            if (data.TryGetValue("rcode", out _val))
                rcode = int.Parse(_val.ToString());
            if (data.TryGetValue("gid", out _val))
                gid = long.Parse(_val.ToString());
            if (data.TryGetValue("guild", out _val))
            {
                foreach (object _o in (_val as object[]))
                    guild.Add(new GuildInfo(_o as IDictionary<string, object>));
            }
            if (data.TryGetValue("party", out _val))
            {
                foreach (object _o in (_val as object[]))
                    chara.Add(new BattleChara(_o as IDictionary<string, object>));
            }
            if (data.TryGetValue("interval", out _val))
                interval = long.Parse(_val.ToString());
            // status stays null when the key is absent.
            if (data.TryGetValue("status", out _val))
                status = new GuildStatus(_val as IDictionary<string, object>);
        }
	}

    public class BattleStatus
    {
        public int                          rcode;
        /// <summary>
        /// Null when the response has no "status".
        /// </summary>
        public GuildStatus                  status;

        public BattleStatus(IDictionary<string, object> data)
        {
            if (data == null)
                return;
            object _val;
            if (data.TryGetValue("rcode", out _val))
                rcode = int.Parse(_val.ToString());
            // Only the status is refreshed; guild and party lists are not part of this reply.
            if (data.TryGetValue("status", out _val))
                status = new GuildStatus(_val as IDictionary<string, object>);
        }
    }
}
