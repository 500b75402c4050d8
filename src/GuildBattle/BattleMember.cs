/*
 * Parses a guild's member listing: guild id, name, entry count from "nentry" and one MemberInfo
 * per element of the "member" array, in order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
    public class BattleMember
    {
        public long                     gid;
        public string                   name        = string.Empty;
        public int                      count;
        public List<MemberInfo>         member      = new List<MemberInfo>();

        public BattleMember(IDictionary<string, object> data)
        {
            if (data == null)
                return;
            object _val;
            if (data.TryGetValue("gid", out _val))
                gid = long.Parse(_val.ToString());
            if (data.TryGetValue("name", out _val))
                name = _val.ToString();
            // count comes from the server's "nentry" value and is not derived from the member
            // array below.
            if (data.TryGetValue("nentry", out _val))
                count = int.Parse(_val.ToString());
            if (data.TryGetValue("member", out _val))
            {
                // Each element is cast to a dictionary before being handed to MemberInfo.
                foreach (object _o in (_val as object[]))
                    member.Add(new MemberInfo(_o as IDictionary<string, object>));
            }
        }
    }
}
