/*
 * Parses the server's field payload into guild, member, chat and battle-status objects, and keeps
 * the battle status current as later responses arrive. The constructor runs ReloadStatus first and
 * then reads round, timing, first-access, guild and member keys. ReloadStatus can be called again
 * with newer data and updates the existing Status in place. Status remembers previous values (the
 * last field, the last attacked grid and the last spark shown) to decide which one-off effects can
 * play. Several getters are read-once, so reading them clears what they report. Missing keys leave
 * defaults, and present numeric values that fail to parse throw.
 */
namespace LinkField
{
    using System.Collections.Generic;
    using System.Linq;

    public class LinkFieldData
    {
        internal RESPONSE_CODE rCode { get; private set; }
        internal int collaboId { get; private set; }
        internal int atlasNo { get; private set; }
        internal GuildData myGuild;
        internal GuildData vsGuild;
        internal int round { get; private set; }
        internal float interval { get; private set; }
        internal float update { get; private set; }
        /// <summary>
        /// Backing value for isFirstAccess, which is read-once.
        /// </summary>
        private bool _first;
        /// <summary>
        /// The getter returns the stored value and clears it, so only the first read after a set
        /// can see true.
        /// </summary>
        internal bool isFirstAccess
        {
            get {
                var prev = _first;
                _first = false;
                return prev;
            }
            set { _first = value; }
        }
        /// <summary>
        /// Filled from "mbrs"; the chat view looks up message senders here by uid string.
        /// </summary>
        internal List<GuildMember> memberList = new List<GuildMember>();
        internal Commons.ChatRoomPopupPrefab.BootParam chatBootParam;
        internal Status status;
        internal int bgid;

        internal LinkFieldData(AssetBundleLoader loader, IDictionary<string, object> data)
        {
            // Run first so that rcode, collabo, atlasno and status go through the same code that
            // handles later reloads.
            ReloadStatus(data);
            
            object val;
            if (data.TryGetValue("round", out val))
            {
                round = int.Parse(val.ToString());
            }
            if (data.TryGetValue("interval", out val))
            {
                interval = float.Parse(val.ToString());
            }
            if (data.TryGetValue("update", out val))
            {
                update = float.Parse(val.ToString());
            }
            if (data.TryGetValue("first", out val))
            {
                // Only the value 1 counts as first access.
                isFirstAccess = int.Parse(val.ToString()) == 1;
            }
            if (data.TryGetValue("myguild", out val))
            {
                myGuild = new GuildData(val as IDictionary<string, object>);
            }
            if (data.TryGetValue("vsguild", out val))
            {
                vsGuild = new GuildData(val as IDictionary<string, object>);
            }
            if (data.TryGetValue("mbrs", out val))
            {
                // Each member queues its character icon's master id on its own CharacterIconAsset,
                // built from the shared loader.
                memberList.AddRange((val as object[]).Select(p => {
                                                                 var member = new GuildMember(p as System.Collections.Generic.IDictionary<string, object>);
                                                                 member.AddAsset(new CharacterIconAsset(loader));
                                                                 return member;
                                                             })
                                                             );
            }
            chatBootParam = new Commons.ChatRoomPopupPrefab.BootParam(data);
        }
        internal void ReloadStatus(IDictionary<string, object> data)
        {
            object val;
            // Once rCode is FINISHED, later "rcode" values are ignored. For example, FINISHED
            // followed by a payload with 20 stays FINISHED. The starting value is OK.
            if (data.TryGetValue("rcode", out val) && rCode != RESPONSE_CODE.FINISHED)
            {
                rCode = (RESPONSE_CODE)int.Parse(val.ToString());
            }
            if (data.TryGetValue("collabo", out val))
            {
                collaboId = int.Parse(val.ToString());
            }
            if (data.TryGetValue("atlasno", out val))
            {
                atlasNo = int.Parse(val.ToString());
            }
            if (data.TryGetValue("status", out val))
            {
                // Status is created once and reloaded in place afterwards, so its remembered
                // previous values survive across reloads.
                if (status == null)
                {
                    status = new Status(val as System.Collections.Generic.IDictionary<string, object>);
                }
                else
                {
                    status.Reload(val as System.Collections.Generic.IDictionary<string, object>);
                }
            }
        }

        internal class GuildData
        {
            internal long gid { get; private set; }
            internal string name { get; private set; }
            internal long mid { get; private set; }
            internal GuildData(System.Collections.Generic.IDictionary<string, object> data)
            {
                object val;
                if (data.TryGetValue("gid", out val))
                {
                    gid = long.Parse(val.ToString());
                }
                if (data.TryGetValue("name", out val))
                {
                    name = val.ToString();
                }
                if (data.TryGetValue("mid", out val))
                {
                    mid = long.Parse(val.ToString());
                }
            }
        }

        internal class GuildMember
        {
            internal string uid { get; private set; }
            internal string name { get; private set; }
            internal int position { get; private set; }
            internal CharacterIconBase.Data iconData { get; private set; }
            /// <summary>
            /// Position 1 is the master and 2 the sub-master; any other value is neither.
            /// </summary>
            internal bool IsMaster
            {
                get
                {
                    return position == 1;
                }
            }
            internal bool IsSubMaster
            {
                get
                {
                    return position == 2;
                }
            }
            internal GuildMember(System.Collections.Generic.IDictionary<string, object> data)
            {
                object val;
                if (data.TryGetValue("uid", out val))
                {
                    uid = val.ToString();
                }
                if (data.TryGetValue("name", out val))
                {
                    name = val.ToString();
                }
                if (data.TryGetValue("position", out val))
                {
                    position = int.Parse(val.ToString());
                }
                if (data.TryGetValue("char", out val))
                {
                    iconData = new CharacterIconBase.Data(val as System.Collections.Generic.IDictionary<string, object>);
                }
            }

            /// <summary>
            /// A master id of 0 is not queued for loading.
            /// </summary>
            internal void AddAsset(CharacterIconAsset iconAsset)
            {
                if (iconData.mid != 0)
                {
                    iconAsset.AddLoadMasterId(iconData.mid);
                }
            }

        }

        /// <summary>
        /// Battle state for the current field. It is rebuilt from each payload key by key, and the
        /// previous field, grid and spark progress are kept between reloads.
        /// </summary>
        internal class Status
        {
            private int _lastSparkIndex = -1;
            /// <summary>
            /// Defaults are set before the first Reload. lastField starts at -1, but a "field" key
            /// in the first payload moves it to the old nowField of 0.
            /// </summary>
            internal Status(System.Collections.Generic.IDictionary<string, object> data)
            {
                recoverStunTime = System.DateTime.MinValue;
                nowField = 0;
                lastField = -1;
                _lastSparkIndex = -1;
                sparks = new Spark[] { };
                oldSparks = new Spark[] { };
                // Twenty-five empty slots until a "grid" key replaces the whole array.
                gridItemDataList = new Grid[25];
                Reload(data);
            }
            internal int ticketNum { get; private set; }
            internal int ticketRecoverySecond { get; private set; }
            internal int myPoint { get; private set; }
            internal int vsPoint { get; private set; }
            internal int nowField { get; private set; }
            internal int trapping { get; private set; }
            internal BonusSparkData bonusSparkData { get; private set; }
            internal LastInfo lastInfo { get; private set; }
            internal Grid[] gridItemDataList { get; private set; }
            internal int lastGridNo { get; private set; }
            internal int stunSecond { get; private set; }
            internal Spark[] sparks { get; private set; }
            internal Spark[] oldSparks { get; private set; }
            internal int numEnemy { get; private set; }
            internal int maxEnemy { get; private set; }
            internal System.DateTime recoverStunTime { get; private set; }
            private int _remain;
            internal int remainTime { get { return _remain; } }
            /// <summary>
            /// The remaining seconds as localized text in the largest fitting unit.
            /// </summary>
            internal string timeLimit { get { return Utility.ConvertToTextFromSecond(_remain); } }
            internal void Reload(System.Collections.Generic.IDictionary<string, object> data)
            {
                // Cleared on every reload, so isPlayableFieldChange can report true once per
                // reload.
                isPlayedFieldChange = false;
                object val;
                if (data.TryGetValue("field", out val))
                {
                    // The previous field is saved before it is overwritten. The comparison drives
                    // isPlayableFieldChange, isPlayableOldSpark and GetLastOpenGridStatus.
                    lastField = nowField;
                    nowField = int.Parse(val.ToString());
                }
                if (data.TryGetValue("oldspark", out val))
                {
                    var oldSparkRoot = val as System.Collections.Generic.IDictionary<string, object>;
                    // Old sparks take the field number from the payload, or 0 when it is absent.
                    var oldSparkFieldNo = 0;
                    object param;
                    if (oldSparkRoot.TryGetValue("field", out param))
                    {
                        oldSparkFieldNo = int.Parse(param.ToString());
                    }
                    if (oldSparkRoot.TryGetValue("spark", out param))
                    {
                        oldSparks = (param as object[]).Select(o => new Spark(o as System.Collections.Generic.IDictionary<string, object>, oldSparkFieldNo)).ToArray();
                    }
                }
                if (data.TryGetValue("spark", out val))
                {
                    // While no spark is marked as shown, the marker is moved to the last index of
                    // the list held before this reload, so those sparks are not replayed. For
                    // example, if 3 sparks were held, the marker becomes 2; with a new list of 5,
                    // sparks 3 and 4 are playable. With an empty list it stays -1.
                    if (_lastSparkIndex == -1)
                    {
                        _lastSparkIndex = sparks.Length - 1;
                    }
                    // New sparks are tagged with nowField, which has already been updated above
                    // when "field" was present.
                    sparks = (val as object[]).Select(o => new Spark(o as System.Collections.Generic.IDictionary<string, object>, nowField)).ToArray();

                    if (lastField == 0)
                    {
                        // メインフィールド進行中だった場合は前回の Spark から読み進めない
                        _lastSparkIndex = sparks.Length - 1;
                    }
                }
                if (data.TryGetValue("trapping", out val))
                {
                    trapping = int.Parse(val.ToString());
                }
                if (data.TryGetValue("remain", out val))
                {
                    _remain = int.Parse(val.ToString());
                }
                if (data.TryGetValue("ticket", out val))
                {
                    ticketNum = int.Parse(val.ToString());
                }
                if (data.TryGetValue("tickettm", out val))
                {
                    ticketRecoverySecond = int.Parse(val.ToString());
                }
                if (data.TryGetValue("mypoint", out val))
                {
                    myPoint = int.Parse(val.ToString());
                }
                if (data.TryGetValue("vspoint", out val))
                {
                    vsPoint = int.Parse(val.ToString());
                }
                // Unlike most keys, an absent "bonus" clears the previous bonus.
                if (data.TryGetValue("bonus", out val))
                {
                    bonusSparkData = new BonusSparkData(val as System.Collections.Generic.IDictionary<string, object>);
                }
                else
                {
                    bonusSparkData = null;
                }
                if (data.TryGetValue("lastinfo", out val))
                {
                    lastInfo = new LastInfo(val as System.Collections.Generic.IDictionary<string, object>);
                }
                if (data.TryGetValue("grid", out val))
                {
                    // The grid is replaced as a whole, and its length follows the payload.
                    gridItemDataList = (val as object[]).Select(p => new Grid(p as System.Collections.Generic.IDictionary<string, object>)).ToArray();
                }
                if (data.TryGetValue("lastgrid", out val))
                {
                    var val2 = int.Parse(val.ToString());
                    // Grid numbers are 1-based and 0 means none. The flag is set only when the
                    // number changes to a nonzero value. For example, lastgrid 7 marks
                    // gridItemDataList[6], which comes from this same reload when "grid" was also
                    // present, since grid is parsed first.
                    isJustNowOpenGrid = lastGridNo != val2 && val2 != 0;
                    lastGridNo = val2;
                    if (val2 > 0 && gridItemDataList.Length > val2 - 1)
                    {
                        gridItemDataList[val2 - 1].LastAttacked();
                    }
                }
                if (data.TryGetValue("stun", out val))
                {
                    stunSecond = int.Parse(val.ToString());

                    // The recovery time is set only when no stun is running, so a repeated "stun"
                    // value does not extend an ongoing stun. For example, stun 30 arriving again
                    // 10 seconds later keeps the first end time.
                    if (stunSecond > 0 && recoverStunTime < System.DateTime.UtcNow)
                    {
                        recoverStunTime = System.DateTime.UtcNow + System.TimeSpan.FromSeconds(stunSecond);
                    }
                }
                if (data.TryGetValue("numenemy", out val))
                {
                    numEnemy = int.Parse(val.ToString());
                }
                if (data.TryGetValue("maxenemy", out val))
                {
                    maxEnemy = int.Parse(val.ToString());
                }
            }

            internal float myGuildBarRate {
                get {
                    // My guild's share of the combined points, or an even split when both are
                    // zero. For example, 30 against 10 gives 0.75.
                    return (myPoint + vsPoint) != 0 ? (float)myPoint / (float)(myPoint + vsPoint) : 0.5f;
                }
            }

            internal int nextSparkIndex
            {
                get
                {
                    // The index of the first spark not yet played.
                    return _lastSparkIndex + 1;
                }
            }

            internal bool isPlayableNewSparkEffect {
                get {
                    return sparks.Length > nextSparkIndex;
                }
            }

            /// <summary>
            /// True makes every spark from index 0 playable again; false marks all current sparks
            /// as already played.
            /// </summary>
            internal void ResetSparkIndex(bool isOldSparkNow)
            {
                _lastSparkIndex = isOldSparkNow ? -1 : sparks.Length - 1;
            }

            private bool isPlayedFieldChange;
            internal int lastField { get; private set; }
            /// <summary>
            /// True whenever lastField is 0 or less, including the starting -1.
            /// </summary>
            internal bool isJustOpenedMainfield
            {
                get
                {
                    return 0 >= lastField;
                }
            }
            internal bool isPlayableFieldChange
            {
                get
                {
                    // Read-once per reload. It is true only if the field changed and the previous
                    // field was above 0.
                    var val = !isPlayedFieldChange && lastField != nowField && !isJustOpenedMainfield;
                    isPlayedFieldChange = true;
                    return val;
                }
            }

            internal bool isPlayableOldSpark
            {
                get
                {
                    // True only when the field advanced by exactly one and an old spark from the
                    // previous field contains a BOSS_DEFEATED cell. For example, lastField 2,
                    // nowField 3 and an old spark with fieldNo 2 holding such a cell give true.
                    var val = (lastField + 1 == nowField) && oldSparks.Count(s => s.fieldNo == lastField && s.sparkRange.Count(e => e.newStatus == Grid.STATUS.BOSS_DEFEATED) > 0) > 0;
                    return val;
                }
            }

            private bool isJustNowOpenGrid;
            internal Grid.STATUS GetLastOpenGridStatus()
            {
                // Read-once: the flag is cleared on every call. A status is returned only when the
                // last grid just changed within the same field; otherwise the result is UNKNOWN.
                var val = isJustNowOpenGrid && lastField == nowField;
                isJustNowOpenGrid = false;
                return val ? gridItemDataList[lastGridNo - 1].status : Grid.STATUS.UNKNOWN;
            }

            internal bool isUnfinishedStun
            {
                get
                {
                    // Compared against the device's UTC clock.
                    return recoverStunTime > System.DateTime.UtcNow;
                }
            }

            internal void SetDummyTicketNum()
            {
                // Sets the ticket count to 1 until a later reload carries "ticket".
                ticketNum = 1;
            }

            internal class BonusSparkData
            {
                internal int spid { get; private set; }
                internal int grid { get; private set; }
                /// <summary>
                /// The spark id and grid number, each 0 when its key is absent.
                /// </summary>
                public BonusSparkData(System.Collections.Generic.IDictionary<string, object> data)
                {
                    object val;
                    if (data.TryGetValue("spid", out val))
                    {
                        spid = int.Parse(val.ToString());
                    }
                    if (data.TryGetValue("grid", out val))
                    {
                        grid = int.Parse(val.ToString());
                    }
                }
            }
            internal class LastInfo
            {
                internal string userName { get; private set; }
                internal int point { get; private set; }
                internal LastInfo(System.Collections.Generic.IDictionary<string, object> data)
                {
                    object val;
                    if (data.TryGetValue("name", out val))
                    {
                        userName = val.ToString();
                    }
                    if (data.TryGetValue("point", out val))
                    {
                        point = int.Parse(val.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// FINISHED is kept once it has been reached, as enforced in ReloadStatus.
        /// </summary>
        internal enum RESPONSE_CODE
        {
            OK                              = 0,
            FINISHED                        = 1,
            PREPARING                       = 10,
            FIELD_RELOAD                    = 20,
            DISMATCH_DEFEATED               = 21,
        }
    }
}
