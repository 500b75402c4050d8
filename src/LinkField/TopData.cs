/*
 * Parses the top-screen event payload: guild id, entry and master flags, status code, next battle
 * time, prize URL, and event, collabo and background ids. The server's seconds-until-next-battle
 * is turned into an absolute instant on the device's UTC clock. relativeNextBattleTime therefore
 * recomputes the countdown on every read without any new data.
 */
namespace LinkField
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class TopData
    {
        internal STATUS_CODE statusCode { get; private set; }
        internal long guildId { get; private set; }
        internal bool isEntried { get; private set; }
        internal bool isGuildMaster { get; private set; }
        internal string absoluteNextBattleTime { get; private set; }
        internal System.DateTime nextBattleTimeOnDevice { get; private set; }
        /// <summary>
        /// The remaining time is recomputed from now and truncated to whole seconds when formatted.
        /// For example, 90.7 seconds left becomes 90, which is shown in the minutes unit as 1.
        /// </summary>
        internal string relativeNextBattleTime {
            get {
                var timeSpan = nextBattleTimeOnDevice - System.DateTime.UtcNow;
                return Utility.ConvertToTextFromSecond(timeSpan.TotalMilliseconds / 1000d);
            }
        }
        internal string prizeAnnonceUrl { get; private set; }
        internal int eventId { get; private set; }
        internal int collaboId { get; private set; }
        internal int bgid { get; private set; }
        internal bool isDebugMode { get; private set; }
        internal bool isWaitingToFinishCron { get; private set; }
        public TopData(IDictionary<string, object> data)
        {
            // Explicit defaults are set before parsing; properties not set here start at 0, false
            // or null.
            bgid = 0;
            statusCode = STATUS_CODE.NONE;
            guildId = 0;
            isEntried = isGuildMaster = false;
            object val;
            if (data.TryGetValue("gid", out val))
            {
                guildId = long.Parse(val.ToString());
            }
            if (data.TryGetValue("isregist", out val))
            {
                // Only the value 1 counts as entered; the same rule applies to the master flag.
                isEntried = int.Parse(val.ToString()) == 1;
            }
            if (data.TryGetValue("ismaster", out val))
            {
                isGuildMaster = int.Parse(val.ToString()) == 1;
            }
            if (data.TryGetValue("stcode", out val))
            {
                statusCode = (STATUS_CODE)int.Parse(val.ToString());
            }
            if (data.TryGetValue("nexttime", out val))
            {
                absoluteNextBattleTime = val.ToString();
            }
            if (data.TryGetValue("nextsec", out val))
            {
                SettingNextBattleTime(long.Parse(val.ToString()));
            }
            if (data.TryGetValue("prizeurl", out val))
            {
                prizeAnnonceUrl = val.ToString();
            }
            if (data.TryGetValue("evid", out val))
            {
                eventId = int.Parse(val.ToString());
            }
            if (data.TryGetValue("collabo", out val))
            {
                collaboId = int.Parse(val.ToString());
            }
            /* bgidは任意のため、存在しなかったらデフォルト */
            if (data.TryGetValue("bgid", out val))
            {
                bgid = int.Parse(val.ToString());
            } else {
                prizeAnnonceUrl = string.Empty;
            }
        }
        /// <summary>
        /// Can be called again to restart the countdown. Omitting the flag resets the cron-waiting
        /// state to false.
        /// </summary>
        internal void SettingNextBattleTime(long toNextBattleSecond, bool isWaitingToFinishCron = false)
        {
            this.isWaitingToFinishCron = isWaitingToFinishCron;
            nextBattleTimeOnDevice = System.DateTime.UtcNow + System.TimeSpan.FromSeconds(toNextBattleSecond);
        }
        internal enum STATUS_CODE
        {
            // NONEは対象イベント無し
            NONE                        = 0,
            ENTRY_ONLY                  = 1,
            BREAK_TIME                  = 2,
            IN_SESSION                  = 3,
            FINISHED                    = 4,
            DISABLE                     = 999,
        }
    }
}
