/*
 * Turns multi-battle server responses into typed objects: room lists, room status, matching,
 * battle results, bonuses, rewards, enemies and lobby data. Each response arrives as a
 * string-keyed dictionary with arrays as object[]. Each constructor reads optional keys with
 * TryGetValue and keeps the field's initializer when a key is absent or the dictionary is null.
 * Values are converted through ToString and then Parse, and flags are true only for the text "1".
 * Nested values are passed to the next type's constructor, so MultiResultData builds ResultData,
 * which builds MemberData, which builds CharaData. TicketIconAsset is shared: AddAsset queues icon
 * names on a loader, LoadAsset fills the textures, and each TicketData later looks up its icon by
 * mid.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace MultiBattle
{
    /// <summary>
    /// One entry of a room list. Every field keeps its initializer when its key is missing or the
    /// data is null.
    /// </summary>
    public class RoomData
    {
        public int area;

        public int level;

        public long roomid;

        public int currentMemberNum;

        public int maxMemberNum;

        public string name = string.Empty;

        public string areaname = string.Empty;

        public string owner = string.Empty;

        public CharaData favorite = new CharaData();

        /// <summary>
        /// Numeric values are turned into text and parsed again, so they may arrive as numbers or
        /// as strings. Non-numeric text makes Parse throw and stops construction at that key.
        /// </summary>
        public RoomData(IDictionary<string, object> data)
        {

            if (data == null) { return; }

            object val;

            if (data.TryGetValue("area", out val)) { area = int.Parse(val.ToString()); }
            if (data.TryGetValue("level", out val)) { level = int.Parse(val.ToString()); }
            if (data.TryGetValue("roomid", out val)) { roomid = long.Parse(val.ToString()); }
            if (data.TryGetValue("name", out val)) { name = val.ToString(); }
            if (data.TryGetValue("areaname", out val)) { areaname = val.ToString(); }
            // The server's "num" and "maxnum" keys fill the current and maximum member counts.
            if (data.TryGetValue("num", out val)) { currentMemberNum = int.Parse(val.ToString()); }
            if (data.TryGetValue("maxnum", out val)) { maxMemberNum = int.Parse(val.ToString()); }
            if (data.TryGetValue("owner", out val)) { owner = val.ToString(); }

            // A present "favorite" key always replaces the default. If its value is not a
            // dictionary, the as cast gives null and CharaData skips its own parsing.
            if (data.TryGetValue("favorite", out val))
            { favorite = new CharaData(val as IDictionary<string, object>); }
        }
    }

    /// <summary>
    /// Room list response. rcode starts as MAINTENANCE, so a null or rcode-less response never
    /// reads as OK.
    /// </summary>
    public class RoomListData
    {
        public RCODE rcode = RCODE.MAINTENANCE;

        public ROOMTYPE type = ROOMTYPE.PRIVATE;

        public List<RoomData> rooms = new List<RoomData>();

        /// <summary>
        /// Stays at 3 seconds unless "wait" is sent. It is parsed as a float, so a fractional value
        /// such as "1.5" is kept.
        /// </summary>
        public float reloadWaitSecond = 3f;

        public RoomListData(IDictionary<string, object> data)
        {

            if (data == null) { return; }

            object val;

            if (data.TryGetValue("rcode", out val)) { rcode = (RCODE)int.Parse(val.ToString()); }
            if (data.TryGetValue("type", out val)) { type = (ROOMTYPE)int.Parse(val.ToString()); }

            if (data.TryGetValue("rooms", out val))
            {
                // The value must be an object[], because foreach over a null cast throws. An
                // element that is not a dictionary still adds a RoomData with all defaults, since
                // RoomData returns early on null.
                foreach (var d in val as object[])
                { rooms.Add(new RoomData(d as IDictionary<string, object>)); }
            }

            if (data.TryGetValue("wait", out val))
            { reloadWaitSecond = float.Parse(val.ToString()); }
        }
    }

    /// <summary>
    /// Adds a monster flag to the icon data. Only "ismonster" is read here; every other key is left
    /// to the base constructor.
    /// </summary>
    public class CharaData : CharacterIconBase.Data
    {
        public bool isMonster = false;

        /// <summary>
        /// Parameterless form, used by the default favorite fields so they are never null.
        /// </summary>
        public CharaData() : base() { }

        public CharaData(IDictionary<string, object> data) : base(data)
        {
            if (data == null) { return; }

            object val;

            // Only the exact text "1" sets the flag. Any other text, such as "True", leaves it
            // false.
            if (data.TryGetValue("ismonster", out val))
            { isMonster = (val.ToString() == "1"); }
        }
    }

    /// <summary>
    /// A player or NPC in a room or result. A default instance has uid "0", which isEnable treats
    /// as an empty slot.
    /// </summary>
    public class MemberData
    {
        public string uid = "0";

        public int level = 1;
        public string uname = string.Empty;

        public int title1 = 1;
        public int title2 = 1;

        public long leader = 0;
        /// <summary>
        /// A nonzero msid triggers a skill master lookup at the end of the constructor.
        /// </summary>
        public long msid = 0;

        public int voice = 0;
        public int bpt = 0;

        public bool ready = false;

        public string gname = string.Empty;

        public long lastplay = 0;

        public int friend = 0;

        public bool isuser = false;

        public bool invited = false;

        public CharaData favorite = new CharaData();

        public int pid = 0;

        public List<CharaData> chars = new List<CharaData>();

        /// <summary>
        /// Stays null when msid is 0 or the key is absent.
        /// </summary>
        public MasterData.MultiSkill master = null;

        public List<int> skill_se = new List<int>();

        /// <summary>
        /// Holds the enum's zero value when "bg_stage" is absent.
        /// </summary>
        internal Definition.RateBattleStage stage;

        /// <summary>
        /// Cut-in animation name, kept unless the response sends "anime".
        /// </summary>
        public string anime = "multi_cutin_1";

        public MemberData() { }

        /// <summary>
        /// All keys are read first and the master lookup runs last, so the lookup sees the final
        /// msid.
        /// </summary>
        public MemberData(IDictionary<string, object> data)
        {

            if (data == null) { return; }

            object val;

            if (data.TryGetValue("uid", out val)) { uid = val.ToString(); }

            if (data.TryGetValue("level", out val)) { level = int.Parse(val.ToString()); }
            if (data.TryGetValue("uname", out val)) { uname = val.ToString(); }

            if (data.TryGetValue("title1", out val)) { title1 = int.Parse(val.ToString()); }
            if (data.TryGetValue("title2", out val)) { title2 = int.Parse(val.ToString()); }

            if (data.TryGetValue("leader", out val)) { leader = long.Parse(val.ToString()); }
            if (data.TryGetValue("msid", out val)) { msid = long.Parse(val.ToString()); }

            if (data.TryGetValue("voice", out val)) { voice = int.Parse(val.ToString()); }
            if (data.TryGetValue("bpt", out val)) { bpt = int.Parse(val.ToString()); }

            if (data.TryGetValue("ready", out val)) { ready = (val.ToString() == "1"); }

            if (data.TryGetValue("gname", out val)) { gname = val.ToString(); }

            if (data.TryGetValue("lastplay", out val)) { lastplay = long.Parse(val.ToString()); }

            // "isfriend" is kept as an int here, unlike "isuser" and "isinvite" below, which
            // become bools.
            if (data.TryGetValue("isfriend", out val)) { friend = int.Parse(val.ToString()); }

            if (data.TryGetValue("isuser", out val)) { isuser = (val.ToString() == "1"); }

            if (data.TryGetValue("isinvite", out val)) { invited = (val.ToString() == "1"); }

            if (data.TryGetValue("favorite", out val))
            { favorite = new CharaData(val as IDictionary<string, object>); }

            if (data.TryGetValue("bg_stage", out val))
            { stage = (Definition.RateBattleStage)int.Parse(val.ToString()); }

            if (data.TryGetValue("anime", out val))
            { anime = val.ToString(); }

            // pid and chars come from a nested "party" dictionary. If that value is not a
            // dictionary, both keep their defaults.
            if (data.TryGetValue("party", out val))
            {
                var party = val as IDictionary<string, object>;

                if (party != null)
                {
                    if (party.TryGetValue("pid", out val)) { pid = int.Parse(val.ToString()); }

                    // The chars value must be an object[]. Each element becomes a CharaData even
                    // when it is not a dictionary.
                    if (party.TryGetValue("chars", out val))
                    {
                        foreach (var d in val as object[])
                        { chars.Add(new CharaData(d as IDictionary<string, object>)); }
                    }
                }
            }

            // Each element of "seids" must be integer text or a number; it is appended in array
            // order.
            if (data.TryGetValue("seids", out val))
            {
                foreach (var d in val as object[])
                { skill_se.Add(int.Parse(d.ToString())); }
            }

            // When msid is 0, master stays null and DataManager is not touched.
            if (msid != 0)
            { master = DataManager.instance.GetMultiMaster(msid); }
        }

        /// <summary>
        /// False for a null or empty uid and for the default "0". A parameterless MemberData, or
        /// one built from null data, therefore counts as an empty slot.
        /// </summary>
        public bool isEnable
        {
            get
            {
                return (!string.IsNullOrEmpty(uid) && uid != "0");
            }
        }
    }

    /// <summary>
    /// Matching response that lists the NPC opponents. rcode starts as MAINTENANCE when it is
    /// missing.
    /// </summary>
    public class MatchingData
    {
        public RCODE rcode = RCODE.MAINTENANCE;

        public List<MemberData> npcs = new List<MemberData>();

        public MatchingData(IDictionary<string, object> data)
        {
            if (data == null) { return; }

            object val;

            if (data.TryGetValue("rcode", out val)) { rcode = (RCODE)int.Parse(val.ToString()); }

            if (data.TryGetValue("npcs", out val))
            {
                foreach (var d in val as object[])
                { npcs.Add(new MemberData(d as IDictionary<string, object>)); }
            }
        }
    }

    /// <summary>
    /// Snapshot of one room, with its members and NPCs.
    /// </summary>
    public class RoomStatus
    {
        public string name = string.Empty;

        public WAITSTATUS roomsts = WAITSTATUS.WAIT;

        public ROOMTYPE type = ROOMTYPE.PRIVATE;

        public long roomid = 0;

        public int areaid = 0;

        public string areaName = string.Empty;

        public int level = 1;

        public int remain = 0;

        // 参加者リスト
        public List<MemberData> members = new List<MemberData>();

        public List<MemberData> npcs = new List<MemberData>();

        // ルームの参加者が持つオリジナルスタンプの AssetId リスト (0を含む場合あり)
        public List<int> stampAtlasAssetIds = new List<int>();

        // 自分のオリジナルスタンプの Mid リスト (0を含む場合あり)
        public List<long> myOwnStampMids = new List<long>();

        public RoomStatus() { }

        /// <summary>
        /// Absent keys keep their defaults. For example, level stays 1 and roomsts stays WAIT.
        /// </summary>
        public RoomStatus(IDictionary<string, object> data)
        {

            if (data == null) { return; }

            object val;

            if (data.TryGetValue("name", out val)) { name = val.ToString(); }

            if (data.TryGetValue("roomsts", out val)) { roomsts = (WAITSTATUS)int.Parse(val.ToString()); }
            if (data.TryGetValue("roomid", out val)) { roomid = long.Parse(val.ToString()); }
            if (data.TryGetValue("type", out val)) { type = (ROOMTYPE)int.Parse(val.ToString()); }

            if (data.TryGetValue("areaid", out val)) { areaid = int.Parse(val.ToString()); }
            if (data.TryGetValue("areaname", out val)) { areaName = val.ToString(); }
            if (data.TryGetValue("level", out val)) { level = int.Parse(val.ToString()); }
            if (data.TryGetValue("remain", out val)) { remain = int.Parse(val.ToString()); }

            // Null array entries are kept as null rather than skipped, so list indexes match the
            // array that was sent. Callers must null-check each element.
            if (data.TryGetValue("members", out val))
            {
                foreach (var d in val as object[])
                { members.Add(d == null ? null : new MemberData(d as IDictionary<string, object>)); }
            }

            if (data.TryGetValue("npcs", out val))
            {
                foreach (var d in val as object[])
                { npcs.Add(d == null ? null : new MemberData(d as IDictionary<string, object>)); }
            }

            // Duplicates are dropped with Distinct, keeping first occurrences in order. For
            // example, [3, 0, 3, 5] becomes [3, 0, 5]. Zero entries are kept.
            if (data.TryGetValue("atlases", out val))
            {
                stampAtlasAssetIds.Clear();

                stampAtlasAssetIds.AddRange(
                    (val as object[])
                    .Select(o => int.Parse(o.ToString()))
                    .Distinct());
            }

            // Same de-duplication as the atlases, but the values are parsed as long.
            if (data.TryGetValue("mystamps", out val))
            {
                myOwnStampMids.Clear();

                myOwnStampMids.AddRange(
                    (val as object[])
                    .Select(o => long.Parse(o.ToString()))
                    .Distinct());
            }
        }
    }

    /// <summary>
    /// Wraps a RoomStatus together with the response code and error text.
    /// </summary>
    public class RoomInfo
    {
        public RoomStatus status = new RoomStatus();

        public RCODE rcode = RCODE.MAINTENANCE;

        public string err_info = string.Empty;
        /// <summary>
        /// Alias for OK, for comparing rcode against a "no error" value.
        /// </summary>
        public static class Code { public const RCODE NONE = RCODE.OK; }

        public RoomInfo(IDictionary<string, object> data)
        {

            if (data == null) { return; }

            object val;

            if (data.TryGetValue("rcode", out val)) { rcode = (RCODE)int.Parse(val.ToString()); }

            if (data.TryGetValue("err_info", out val)) { err_info = val.ToString(); }

            // status starts as an empty RoomStatus, so callers can read it without a null check. A
            // non-dictionary value also yields an empty RoomStatus.
            if (data.TryGetValue("status", out val))
            { status = new RoomStatus(val as IDictionary<string, object>); }
        }
    }

    /// <summary>
    /// One opponent's outcome inside a multi-battle result.
    /// </summary>
    public class ResultData
    {
        public bool isfriend = false;

        public bool win = false;

        public BattleData.BattleDirection direct = null;

        public MemberData user = new MemberData();

        public MemberData npc = new MemberData();

        public ResultData(IDictionary<string, object> data)
        {

            if (data == null) { return; }

            object val;

            if (data.TryGetValue("isfriend", out val)) { isfriend = (val.ToString() == "1"); }

            if (data.TryGetValue("win", out val)) { win = (val.ToString() == "1"); }

            // The extra null check means a key that is present with a null value leaves direct
            // null instead of building a BattleDirection from null.
            if (data.TryGetValue("replay", out val) && val != null)
            { direct = new BattleData.BattleDirection(val as IDictionary<string, object>); }

            // user and npc always hold a MemberData: the default one, or the one parsed here.
            if (data.TryGetValue("user", out val))
            { user = new MemberData(val as IDictionary<string, object>); }

            if (data.TryGetValue("npc", out val))
            { npc = new MemberData(val as IDictionary<string, object>); }
        }
    }

    /// <summary>
    /// Whole result response. Every field except rcode is read from the nested "result" dictionary.
    /// </summary>
    public class MultiResultData
    {
        public int areaid = 0;

        public bool win = false;

        public int background = 0;

        public int bgm = 0;

        public int naviid = 0;

        public int level = 1;

        public int s_voice = 0;

        public int e_voice = 0;

        public bool is_enough = false;

        /// <summary>
        /// Keeps the raw response. It stays null when the constructor gets null.
        /// </summary>
        public IDictionary<string, object> data = null;

        public RCODE rcode = RCODE.MAINTENANCE;

        public string message = string.Empty;

        public List<TicketData> tickets = new List<TicketData>();

        public List<ResultData> results = new List<ResultData>();

        public MultiResultData(IDictionary<string, object> data, TicketIconAsset asset)
        {
            if (data == null) { return; }

            this.data = data;

            object val;

            if (data.TryGetValue("rcode", out val)) { rcode = (RCODE)int.Parse(val.ToString()); }

            // If "result" is missing or not a dictionary, only rcode is filled.
            if (data.TryGetValue("result", out val))
            {
                var res = val as IDictionary<string, object>;

                if (res != null)
                {
                    if (res.TryGetValue("areaid", out val)) { areaid = int.Parse(val.ToString()); }

                    if (res.TryGetValue("level", out val)) { level = int.Parse(val.ToString()); }

                    if (res.TryGetValue("win", out val)) { win = (val.ToString() == "1"); }

                    if (res.TryGetValue("background", out val)) { background = int.Parse(val.ToString()); }

                    if (res.TryGetValue("bgm", out val)) { bgm = int.Parse(val.ToString()); }

                    if (res.TryGetValue("naviid", out val)) { naviid = int.Parse(val.ToString()); }

                    if (res.TryGetValue("s_voice", out val)) { s_voice = int.Parse(val.ToString()); }

                    if (res.TryGetValue("e_voice", out val)) { e_voice = int.Parse(val.ToString()); }

                    if (res.TryGetValue("is_enough", out val)) { is_enough = (val.ToString() == "1"); }

                    if (res.TryGetValue("message", out val)) { message = val.ToString(); }

                    // Tickets whose mid has no item master are dropped, so the list can be shorter
                    // than the server array. A ticket with mid 0 never gets a master and is always
                    // dropped.
                    if (res.TryGetValue("tickets", out val))
                    {
                        foreach (var d in val as object[])
                        {
                            // The shared icon asset is stored in each ticket so its textures can
                            // be looked up later by mid.
                            var ticket = new TicketData(d as IDictionary<string, object>, asset);

                            if (ticket.master != null)
                            { tickets.Add(ticket); }
                        }
                    }

                    if (res.TryGetValue("results", out val))
                    {
                        foreach (var d in val as object[])
                        { results.Add(new ResultData(d as IDictionary<string, object>)); }
                    }
                }
            }
        }
    }

    /// <summary>
    /// One bonus line with its title and item. bonus stays null without a "bonus" key.
    /// </summary>
    public class BattleBonus
    {
        public string title = string.Empty;

        public BonusData.Item bonus = null;

        /// <summary>
        /// loaders is handed on unchanged to BonusData.Item.
        /// </summary>
        public BattleBonus(BonusData.Loaders loaders, IDictionary<string, object> data)
        {
            if (data == null) { return; }

            object val;

            if (data.TryGetValue("title", out val)) { title = val.ToString(); }

            if (data.TryGetValue("bonus", out val))
            { bonus = new BonusData.Item(loaders, val as IDictionary<string, object>); }
        }
    }

    /// <summary>
    /// One user's bonus list, together with that user's member data.
    /// </summary>
    public class UserBonus
    {
        public MemberData user = new MemberData();

        public List<BattleBonus> bonuses = new List<BattleBonus>();

        public UserBonus(BonusData.Loaders loaders, IDictionary<string, object> data)
        {
            if (data == null) { return; }

            object val;

            if (data.TryGetValue("user", out val))
            {
                user = new MemberData(val as IDictionary<string, object>);

                // Queues the favorite character's master id on the icon loader so its icon is
                // loaded later. This is skipped when no icon asset is attached or mid is 0.
                // loaders itself must be non-null whenever "user" is present.
                if (loaders.iconAsset != null &&
                    user.favorite != null &&
                    user.favorite.mid != 0)
                { loaders.iconAsset.AddLoadMasterId(user.favorite.mid); }
            }

            if (data.TryGetValue("bonuses", out val))
            {
                foreach (var d in val as object[])
                { bonuses.Add(new BattleBonus(loaders, d as IDictionary<string, object>)); }
            }
        }
    }

    /// <summary>
    /// Navigator text and actions for one pattern key. comment stays null without its key.
    /// </summary>
    public class NaviData
    {
        public string comment;

        public List<ColosseumData.NaviAction> actions = new List<ColosseumData.NaviAction>();

        public NaviData(IDictionary<string, object> data)
        {
            if (data == null) { return; }

            object val;

            if (data.TryGetValue("comment", out val))
            { comment = val.ToString(); }

            if (data.TryGetValue("actions", out val))
            {
                foreach (var d in val as object[])
                { actions.Add(new ColosseumData.NaviAction(d as IDictionary<string, object>)); }
            }
        }
    }

    /// <summary>
    /// One row of a flat reward list that mixes TITLE header rows with ITEM rows.
    /// </summary>
    public class RewardItem
    {
        public enum TYPE
        {
            TITLE,
            ITEM
        }

        public TYPE type = TYPE.ITEM;

        public string title = string.Empty;

        public int rare = 0;

        public BonusData.Item reward = null;

        public RewardItem(TYPE type, string title, int rare, BonusData.Item reward)
        {
            this.type = type;
            this.title = title;
            this.rare = rare;
            this.reward = reward;
        }

        /// <summary>
        /// Builds an ITEM row with an empty title. rare stays 0 and reward stays null when their
        /// keys are missing. data must be non-null here.
        /// </summary>
        private static RewardItem CreateItem(BonusData.Loaders loaders, IDictionary<string, object> data)
        {
            var ri = new RewardItem(TYPE.ITEM, string.Empty, 0, null);

            object val;

            if (data.TryGetValue("rare", out val)) { ri.rare = int.Parse(val.ToString()); }

            if (data.TryGetValue("reward", out val))
            { ri.reward = new BonusData.Item(loaders, val as IDictionary<string, object>); }

            return ri;
        }

        /// <summary>
        /// For one group, adds its TITLE row first, if present, and then one ITEM row per reward.
        /// The flat list therefore reads as a header followed by its entries.
        /// </summary>
        private static void ParseItems(BonusData.Loaders loaders, List<RewardItem> items, IDictionary<string, object> data)
        {
            object val;

            if (data.TryGetValue("title", out val))
            { items.Add(new RewardItem(TYPE.TITLE, val.ToString(), 0, null)); }

            if (data.TryGetValue("rewards", out val))
            {
                foreach (var d in val as object[])
                { items.Add(CreateItem(loaders, d as IDictionary<string, object>)); }
            }
        }

        /// <summary>
        /// Example: a rewardlist of [{title:"A", rewards:[r1, r2]}, {rewards:[r3]}] becomes TITLE
        /// A, ITEM r1, ITEM r2, ITEM r3. Unlike the constructors, this needs non-null data and
        /// dictionary elements, since there is no null check.
        /// </summary>
        public static List<RewardItem> BuildList(BonusData.Loaders loaders, IDictionary<string, object> data)
        {
            List<RewardItem> items = new List<RewardItem>();

            object val;

            if (data.TryGetValue("rewardlist", out val))
            {
                foreach (var d in val as object[])
                { ParseItems(loaders, items, d as IDictionary<string, object>); }
            }

            return items;
        }
    }

    /// <summary>
    /// A multi skill entry with ownership and equipped flags, parsed as "1" meaning true.
    /// </summary>
    public class AbilityData
    {
        public long msid;

        public bool isowned;

        public bool isset;

        public MasterData.MultiSkill master;

        /// <summary>
        /// Not set by the constructor; it starts false.
        /// </summary>
        public bool selected = false;

        public AbilityData(IDictionary<string, object> data)
        {
            if (data == null) { return; }

            object obj;

            if (data.TryGetValue("msid", out obj))
            { msid = long.Parse(obj.ToString()); }

            if (data.TryGetValue("isowned", out obj))
            { isowned = (obj.ToString() == "1"); }

            if (data.TryGetValue("isset", out obj))
            { isset = (obj.ToString() == "1"); }

            // Same lookup rule as MemberData: a zero msid leaves master null.
            if (msid != 0)
            { master = DataManager.instance.GetMultiMaster(msid); }
        }
    }

    /// <summary>
    /// Stats, skill ids and ability ids of one enemy character. Missing numbers stay 0.
    /// </summary>
    public class EnemyCharaData
    {
        public int hp;

        public int offense;

        public int defense;

        public int agility;

        public List<int> skills = new List<int>();

        public List<int> abilities = new List<int>();

        public string name = string.Empty;

        /// <summary>
        /// Unlike the favorite fields elsewhere, this has no default and stays null without a
        /// "chara" key.
        /// </summary>
        public CharaData chara;

        public EnemyCharaData(IDictionary<string, object> data)
        {
            if (data == null) { return; }

            object obj;

            if (data.TryGetValue("name", out obj))
            { name = obj.ToString(); }

            if (data.TryGetValue("hp", out obj))
            { hp = int.Parse(obj.ToString()); }

            if (data.TryGetValue("offense", out obj))
            { offense = int.Parse(obj.ToString()); }

            if (data.TryGetValue("defense", out obj))
            { defense = int.Parse(obj.ToString()); }

            if (data.TryGetValue("agility", out obj))
            { agility = int.Parse(obj.ToString()); }

            if (data.TryGetValue("skills", out obj))
            {
                foreach (var o in obj as object[])
                { skills.Add(int.Parse(o.ToString())); }
            }

            if (data.TryGetValue("abilities", out obj))
            {
                foreach (var o in obj as object[])
                { abilities.Add(int.Parse(o.ToString())); }
            }

            if (data.TryGetValue("chara", out obj))
            { chara = new CharaData(obj as IDictionary<string, object>); }
        }
    }

    /// <summary>
    /// One enemy group: its index and its characters, in array order.
    /// </summary>
    public class EnemyData
    {
        public int index;

        public List<EnemyCharaData> chars = new List<EnemyCharaData>();

        public EnemyData(IDictionary<string, object> data)
        {
            if (data == null) { return; }

            object obj;

            if (data.TryGetValue("index", out obj))
            { index = int.Parse(obj.ToString()); }

            if (data.TryGetValue("chars", out obj))
            {
                foreach (var o in obj as object[])
                { chars.Add(new EnemyCharaData(o as IDictionary<string, object>)); }
            }
        }
    }

    /// <summary>
    /// A before and after pair of values, each 0 when its key is missing.
    /// </summary>
    public class LevelUpData
    {
        public long before;

        public long after;

        public LevelUpData(IDictionary<string, object> data)
        {
            if (data == null) { return; }

            object obj;

            if (data.TryGetValue("before", out obj))
            { before = long.Parse(obj.ToString()); }

            if (data.TryGetValue("after", out obj))
            { after = long.Parse(obj.ToString()); }
        }
    }

    /// <summary>
    /// Holds the two textures of one item icon, keyed by item mid.
    /// </summary>
    public class TicketIcon
    {
        public long mid;
        public Texture2D small;
        public Texture2D big;

        public TicketIcon(long mid)
        {
            this.mid = mid;
        }

        public string assetName
        {
            get
            {
                // Example: mid 120 gives "item_illust/120". Add and Load use this same name, so
                // they always refer to the same asset.
                return "item_illust/" + mid;
            }
        }

        /// <summary>
        /// Registers the asset name on the loader. Textures are read later by Load.
        /// </summary>
        public void Add(AssetBundleLoader loader)
        {
            loader.Add(assetName);
        }

        public void Load(AssetBundleLoader loader)
        {
            // "N" fills the big texture and "S" fills the small one. The as cast leaves null if
            // the loaded object is not a Texture2D.
            big = loader.LoadObject(assetName, "N") as Texture2D;
            small = loader.LoadObject(assetName, "S") as Texture2D;

            // When there is no small variant, the big texture is reused, so small is null only if
            // big is null too.
            if (small == null)
                small = big;
        }
    }

    /// <summary>
    /// Shared registry of ticket icons by mid. TicketData reads from it and callers fill it through
    /// the loader.
    /// </summary>
    public class TicketIconAsset
    {
        public Dictionary<long, TicketIcon> icons = new Dictionary<long, TicketIcon>();

        public TicketIconAsset()
        {
        }

        /// <summary>
        /// Adding the same mid twice replaces the map entry with a new TicketIcon and registers the
        /// name again. A TicketData that already cached the old instance keeps it.
        /// </summary>
        public void AddAsset(AssetBundleLoader loader,long mid)
        {
            var ic = new TicketIcon(mid);
            ic.Add(loader);
            icons[mid] = ic;
        }

        /// <summary>
        /// Fills textures for every icon registered so far. Icons added after this call get no
        /// textures until it runs again.
        /// </summary>
        public void LoadAsset(AssetBundleLoader loader)
        {
            foreach (var ic in icons.Values)
                ic.Load(loader);
        }

        /// <summary>
        /// Returns null for a mid that was never added.
        /// </summary>
        public TicketIcon
            GetIcon(long mid)
        {
            TicketIcon ret;
            if (icons.TryGetValue(mid, out ret))
                return ret;
            else
                return null;
        }
    }

    /// <summary>
    /// A ticket item with its count, item master and icon lookup.
    /// </summary>
    public class TicketData
    {
        public long mid;

        public int num;

        public MasterData.Item master;

        /// <summary>
        /// Must be non-null before smallIcon or bigIcon is read, because the icon lookup calls into
        /// it.
        /// </summary>
        public TicketIconAsset ticketAsset;

        // アイコン読み込み後、ここに保持する
        private TicketIcon _ticketIcon;

        /// <summary>
        /// The asset is stored before the null check, so even an empty ticket can resolve icons.
        /// mid stays 0 and master stays null without data.
        /// </summary>
        public TicketData(IDictionary<string, object> data, TicketIconAsset asset)
        {
            ticketAsset = asset;

            if (data == null) { return; }

            object val;

            if (data.TryGetValue("mid", out val)) { mid = long.Parse(val.ToString()); }
            if (data.TryGetValue("num", out val)) { num = int.Parse(val.ToString()); }

            if (mid != 0)
            { master = DataManager.instance.getItemData(mid); }
        }

        /// <summary>
        /// Builds a ticket directly, with the same master lookup rule as the dictionary
        /// constructor.
        /// </summary>
        public TicketData(long mid, int num, TicketIconAsset asset)
        {
            ticketAsset = asset;

            this.mid = mid;
            this.num = num;

            if (mid != 0)
            { master = DataManager.instance.getItemData(mid); }
        }

        /// <summary>
        /// Caches the first non-null lookup. A null result is not cached, because ?? tries again,
        /// so an icon added to the asset later is still found.
        /// </summary>
        private TicketIcon ticketIcon {
            get {
                return _ticketIcon ?? (_ticketIcon = ticketAsset.GetIcon(mid));
            }
        }

        /// <summary>
        /// Null until the mid is registered in the asset. It is also null while the icon's textures
        /// are not yet loaded.
        /// </summary>
        public Texture2D smallIcon {
            get {
                return ticketIcon == null ? null : ticketIcon.small;
            }
        }

        public Texture2D bigIcon {
            get {
                return ticketIcon == null ? null : ticketIcon.big;
            }
        }
    }

    /// <summary>
    /// Lobby data: tickets, areas, navigator patterns, sound id lists and level-ups.
    /// </summary>
    public class MultiBattleData
    {
        public RCODE rcode = RCODE.MAINTENANCE;

        public List<TicketData> tickets = new List<TicketData>();

        public List<AreaData> normals = new List<AreaData>();

        public List<AreaData> events = new List<AreaData>();

        public string defaultname = string.Empty;

        /// <summary>
        /// Kept at 15 unless the response sends "interval".
        /// </summary>
        public int interval = 15;

        public bool isany = false;

        public string anyinfo = string.Empty;

        public int naviid = 0;

        public string navi_pos;

        /// <summary>
        /// Navigator entries keyed by the integer value of each "pattern" key.
        /// </summary>
        public Dictionary<int, NaviData> pattern = new Dictionary<int, NaviData>();

        public List<int> start_se = new List<int>();

        public List<int> match_se = new List<int>();

        public List<int> vs_se = new List<int>();

        /// <summary>
        /// Assigned before the null check, so it mirrors the argument even when that is null.
        /// </summary>
        public IDictionary<string, object> data;

        public string scenarioName;

        public string scenarioTitle;

        public List<LevelUpData> levelups = new List<LevelUpData>();

        public bool disableSkills;

        public MultiBattleData(IDictionary<string, object> data, TicketIconAsset asset)
        {
            this.data = data;

            if (data == null) { return; }

            object val;

            if (data.TryGetValue("rcode", out val)) { rcode = (RCODE)int.Parse(val.ToString()); }

            // Same filter as in MultiResultData: a ticket without an item master, including any
            // with mid 0, is dropped.
            if (data.TryGetValue("tickets", out val))
            {
                foreach (var d in val as object[])
                {
                    var ticket = new TicketData(d as IDictionary<string, object>, asset);

                    if (ticket.master != null)
                    { tickets.Add(ticket); }
                }
            }

            if (data.TryGetValue("interval", out val)) { interval = int.Parse(val.ToString()); }

            if (data.TryGetValue("defaultname", out val)) { defaultname = val.ToString(); }

            if (data.TryGetValue("isany", out val)) { isany = (val.ToString() == "1"); }

            if (data.TryGetValue("anyinfo", out val)) { anyinfo = val.ToString(); }

            // Normal and event areas come from one nested "areas" dictionary. Either list stays
            // empty without its key.
            if (data.TryGetValue("areas", out val))
            {
                var areas = val as IDictionary<string, object>;

                if (areas != null)
                {
                    if (areas.TryGetValue("normal", out val))
                    {
                        foreach (var d in val as object[])
                        { normals.Add(new AreaData(d as IDictionary<string, object>)); }
                    }

                    if (areas.TryGetValue("event", out val))
                    {
                        foreach (var d in val as object[])
                        { events.Add(new AreaData(d as IDictionary<string, object>)); }
                    }
                }
            }

            if (data.TryGetValue("navi", out val))
            {
                var navi = val as IDictionary<string, object>;

                if (navi != null)
                {
                    if (navi.TryGetValue("naviid", out val)) { naviid = int.Parse(val.ToString()); }

                    if (navi.TryGetValue("navi_pos", out val)) { navi_pos = val.ToString(); }

                    // Each key must be integer text. For example, "2" fills pattern[2]. Keys that
                    // parse to the same number, such as "02" and "2", overwrite each other through
                    // the indexer instead of throwing.
                    if (navi.TryGetValue("pattern", out val))
                    {
                        var comments = val as IDictionary<string, object>;

                        foreach (var d in comments)
                        { pattern[int.Parse(d.Key)] = new NaviData(d.Value as IDictionary<string, object>); }
                    }
                }
            }

            // Each sound id list keeps the array order and may contain duplicates.
            if (data.TryGetValue("start_se", out val))
            {
                foreach (var d in val as object[])
                { start_se.Add(int.Parse(d.ToString())); }
            }

            if (data.TryGetValue("match_se", out val))
            {
                foreach (var d in val as object[])
                { match_se.Add(int.Parse(d.ToString())); }
            }

            if (data.TryGetValue("vs_se", out val))
            {
                foreach (var d in val as object[])
                { vs_se.Add(int.Parse(d.ToString())); }
            }

            if (data.TryGetValue("scenario_name", out val))
            { scenarioName = val.ToString(); }

            if (data.TryGetValue("scenario_title", out val))
            { scenarioTitle = val.ToString(); }

            if (data.TryGetValue("levelups",out val))
            {
                foreach (var d in val as object[])
                { levelups.Add(new LevelUpData(d as IDictionary<string, object>)); }
            }

            // Intentionally disabled Skills during Multi-battle
            if(data.TryGetValue("isms",out val))
            {
                // Only an explicit "0" disables skills. A missing "isms" key, or any other value,
                // leaves them enabled.
                if(val.ToString()=="0")
                { disableSkills = true; }
            }
        }
    }
}
