/*
 * Converts the dictionary payloads of the rate battle protocol into typed objects, one class per
 * response shape. Nested shapes are built by passing the sub-dictionary to the next constructor. A
 * battle status holds a room status with two players' user data and favourite cards, and a battle
 * result holds result info, rate info and a stage change. Every constructor returns at once on a
 * null dictionary, leaving field defaults, and reads only the keys that are present. Numbers are
 * parsed from each value's text, so both numeric and string values work, and flags are true only
 * when that text is exactly "1".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace RateBattle
{
    /// <summary>
    /// The master character is looked up by mid even when the key is missing; mid then keeps
    /// whatever the base constructor set. rare is copied only when a master record is found.
    /// </summary>
    public class FavoriteData : CharacterIconBase.Data
    {
        public FavoriteData(IDictionary<string, object> data) : base()
        {
            if (data == null) return;
            object obj;
            if (data.TryGetValue("uid", out obj)) this.uid = obj.ToString();
            if (data.TryGetValue("mid", out obj)) this.mid = long.Parse(obj.ToString());
            if (data.TryGetValue("attr", out obj)) this.attr = int.Parse(obj.ToString());
            if (data.TryGetValue("awake", out obj)) this.awake = int.Parse(obj.ToString());
            this.master = MonoSingleton<DataManager>.instance.GetCharacter(this.mid);
            if (this.master != null) this.rare = this.master.rare;
        }

        public string uid = string.Empty;
        public MasterData.Character master;
    }

    /// <summary>
    /// One player's profile: used for both sides of a room, for ranking entries, for home-screen
    /// users and for the opponent in a result.
    /// </summary>
    public class UserData
    {
        public UserData(IDictionary<string, object> data)
        {
            if (data == null) return;
            object obj;
            if (data.TryGetValue("name", out obj)) this.uname = obj.ToString();
            if (data.TryGetValue("guild", out obj)) this.guildname = obj.ToString();
            if (data.TryGetValue("uid", out obj)) this.uid = obj.ToString();
            if (data.TryGetValue("level", out obj)) this.level = int.Parse(obj.ToString());
            if (data.TryGetValue("rate", out obj)) this.rate = int.Parse(obj.ToString());
            if (data.TryGetValue("stage", out obj)) this.stage = int.Parse(obj.ToString());
            if (data.TryGetValue("bg_stage", out obj)) this.bgStage = (Definition.RateBattleStage)int.Parse(obj.ToString());
            if (data.TryGetValue("rank", out obj)) this.rank = int.Parse(obj.ToString());
            if (data.TryGetValue("title1", out obj)) this.title1 = int.Parse(obj.ToString());
            if (data.TryGetValue("title2", out obj)) this.title2 = int.Parse(obj.ToString());
            if (data.TryGetValue("favcard", out obj)) this.favorite = new FavoriteData(obj as IDictionary<string, object>);
            // Any other text, such as "0" or "true", leaves ready false.
            if (data.TryGetValue("ready", out obj)) this.ready = obj.ToString() == "1";
            // The effect block is optional, and seids is created only when it lists ids. Without
            // that data callers see null here rather than an empty list.
            if (data.TryGetValue("effect", out obj) && obj != null)
            {
                var effect = obj as IDictionary<string, object>;
                if (effect.TryGetValue("anime", out obj)) this.anime = obj.ToString();
                if (effect.TryGetValue("seids", out obj))
                {
                    this.seids = new List<int>();
                    foreach (var o in obj as object[])
                        this.seids.Add(int.Parse(o.ToString()));
                }
            }
        }

        public string uname = string.Empty;
        public string guildname = string.Empty;
        public string uid = string.Empty;
        public int level;
        public int rate;
        public int stage;
        internal Definition.RateBattleStage bgStage;
        public int rank;
        public int title1;
        public int title2;
        public bool ready = false;
        public FavoriteData favorite;
        public string anime = string.Empty;
        public List<int> seids;
    }

    /// <summary>
    /// State of a matched room holding this player and the opponent. The parameterless constructor
    /// gives the empty status that BattleStatus starts with.
    /// </summary>
    public class RoomStatus
    {
        public RoomStatus() { }
        public RoomStatus(IDictionary<string, object> data)
        {
            if (data == null) return;
            object obj;
            if (data.TryGetValue("roomsts", out obj))
                this.roomsts = (ROOMSTATUS)int.Parse(obj.ToString());
            if (data.TryGetValue("mydata", out obj) && obj != null)
                this.mydata = new UserData(obj as IDictionary<string, object>);
            if (data.TryGetValue("mattime", out obj))
                this.mattime = float.Parse(obj.ToString());
            if (data.TryGetValue("remain", out obj))
                this.remain = float.Parse(obj.ToString());
            if (data.TryGetValue("vsdata", out obj) && obj != null)
                this.vsdata = new UserData(obj as IDictionary<string, object>);
            // Both lists are cleared before filling and have duplicates removed, so atlases 3, 3,
            // 5 become 3 and 5. A missing key leaves a list empty, which RateBattleChatStamp
            // treats as nothing to replace.
            if (data.TryGetValue("atlases", out obj))
            {
                this.stampAtlasAssetIds.Clear ();
                this.stampAtlasAssetIds.AddRange (
                    (obj as object[]).Select (o => int.Parse (o.ToString ())).Distinct ()
                );
            }
            if (data.TryGetValue("mystamps", out obj))
            {
                this.myOwnStampMids.Clear ();
                this.myOwnStampMids.AddRange (
                    (obj as object[]).Select (o => long.Parse (o.ToString ())).Distinct()
                );
            }
        }

        public ROOMSTATUS roomsts;
        public UserData mydata;
        public float mattime;
        public float remain;
        public UserData vsdata;
        public List<int> stampAtlasAssetIds = new List<int> ();
        public List<long> myOwnStampMids = new List<long> ();

        /// <summary>
        /// Builds a room id both clients agree on by putting the numerically smaller uid first:
        /// mydata "42" and vsdata "7" give "rb_7_42" on either side. Both players must be set with
        /// uids that parse as long, since long.Parse throws otherwise. Equal uids take the second
        /// branch and give the same string.
        /// </summary>
        internal string GetRoomId ()
        {
            string roomId = string.Empty;
            if (long.Parse (this.mydata.uid) < long.Parse (this.vsdata.uid))
            {
                roomId = string.Format ("rb_{0}_{1}", mydata.uid, vsdata.uid);
            } else
            {
                roomId = string.Format ("rb_{0}_{1}", vsdata.uid, mydata.uid);
            }
            return roomId;
        }
    }

    /// <summary>
    /// Pairs a return code with a room status. status is not null after construction: it starts as
    /// an empty RoomStatus, and a present value that is not a dictionary still builds a RoomStatus
    /// with defaults.
    /// </summary>
    public class BattleStatus
    {
        public BattleStatus(IDictionary<string, object> data)
        {
            if (data == null) return;
            object obj;
            if (data.TryGetValue("status", out obj)) this.status = new RoomStatus(obj as IDictionary<string, object>);
            if (data.TryGetValue("rcode", out obj)) this.rcode = (RCODE)(int.Parse(obj.ToString()));
            if (data.TryGetValue("err_info", out obj)) this.err_info = obj.ToString();
        }

        public RCODE rcode;
        public RoomStatus status = new RoomStatus();
        public string err_info = string.Empty;
    }

    /// <summary>
    /// Outcome of one battle: the "replay" key becomes the battle direction, and navi_id stays 1
    /// when absent.
    /// </summary>
    public class ResultInfo
    {
        public ResultInfo(IDictionary<string, object> data)
        {
            if (data == null) return;
            object obj;
            if (data.TryGetValue("win", out obj)) this.win = obj.ToString() == "1";
            if (data.TryGetValue("replay", out obj)) this.direct = new BattleData.BattleDirection(obj as IDictionary<string, object>);
            if (data.TryGetValue("naviid", out obj)) this.navi_id = int.Parse(obj.ToString());
            if (data.TryGetValue("pos", out obj)) this.navi_pos = obj.ToString();
            if (data.TryGetValue("rateinfo", out obj)) this.rateinfo = new RateInfo(obj as IDictionary<string, object>);
            if (data.TryGetValue("vsdata", out obj) && obj != null) this.vsdata = new UserData(obj as IDictionary<string, object>);
        }

        public bool win;
        public BattleData.BattleDirection direct;
        public int navi_id = 1;
        public string navi_pos = string.Empty;
        public RateInfo rateinfo;
        public UserData vsdata;
    }

    /// <summary>
    /// result stays null when the key is missing.
    /// </summary>
    public class BattleResult
    {
        public BattleResult(IDictionary<string, object> data)
        {
            if (data == null) return;
            object obj;
            if (data.TryGetValue("result", out obj)) this.result = new ResultInfo(obj as IDictionary<string, object>);
            if (data.TryGetValue("rcode", out obj)) this.rcode = (RCODE)(int.Parse(obj.ToString()));
        }

        public ResultInfo result;
        public RCODE rcode;
    }

    /// <summary>
    /// seids appends to a list that starts empty, unlike UserData, where seids stays null without
    /// data.
    /// </summary>
    public class StageInfo
    {
        public StageInfo(IDictionary<string, object> data)
        {
            if (data == null) return;
            object obj;
            if (data.TryGetValue("rankup", out obj)) this.rankup = obj.ToString() == "1";
            if (data.TryGetValue("b_stage", out obj)) this.b_stage = int.Parse(obj.ToString());
            if (data.TryGetValue("n_stage", out obj)) this.n_stage = int.Parse(obj.ToString());
            if (data.TryGetValue("seids", out obj))
            {
                foreach(var o in obj as object[])
                {
                    this.seids.Add(int.Parse(o.ToString()));
                }
            }
        }

        public bool rankup;
        public int b_stage;
        public int n_stage;
        public List<int> seids = new List<int>();
    }

    /// <summary>
    /// The parameterless constructor backs the default rateinfo on RateBattleData.
    /// </summary>
    public class RateInfo
    {
        public RateInfo() { }
        public RateInfo(IDictionary<string, object> data)
        {
            if (data == null) return;
            object obj;
            if (data.TryGetValue("rate", out obj)) this.rate = int.Parse(obj.ToString());
            if (data.TryGetValue("stage", out obj)) this.stage = int.Parse(obj.ToString());
            if (data.TryGetValue("rank", out obj)) this.rank = int.Parse(obj.ToString());
            if (data.TryGetValue("info", out obj)) this.info = obj.ToString();
            // isplace defaults to true and turns false only when the key is present with a value
            // other than "1".
            if (data.TryGetValue("isplace", out obj)) this.isplace = obj.ToString() == "1";
            if (data.TryGetValue("change_rate", out obj)) this.change_rate = int.Parse(obj.ToString());
            // change_stage stays null unless the key holds a non-null value.
            if (data.TryGetValue("change_stage", out obj) && obj != null) this.change_stage = new StageInfo(obj as IDictionary<string, object>);
            if (data.TryGetValue("fukidashi", out obj)) this.fukidashi = obj.ToString();
        }
        public int rate;
        public int stage;
        public int rank;
        public string info = string.Empty;
        public bool isplace = true;
        public int change_rate;
        public StageInfo change_stage;
        public string fukidashi = string.Empty;
    }

    /// <summary>
    /// The loaders are handed on to every bonus item, and null entries in bonuses are skipped.
    /// </summary>
    public class RewardData
    {
        public RewardData(BonusData.Loaders loaders, IDictionary<string, object> data)
        {
            if (data == null) return;
            object obj;
            if (data.TryGetValue("stage", out obj)) this.stage = int.Parse(obj.ToString());
            if (data.TryGetValue("bonuses", out obj))
            {
                foreach (var o in obj as object[])
                {
                    if (o != null) this.bonuses.Add(new BonusData.Item(loaders, (o as IDictionary<string, object>)));
                }
            }
            if (data.TryGetValue("plates", out obj))
            {
                foreach (var o in obj as object[])
                {
                    this.plates.Add(o.ToString());
                }
            }
        }
        public int stage;
        public List<BonusData.Item> bonuses = new List<BonusData.Item>();
        public List<string> plates = new List<string>();
    }

    /// <summary>
    /// The player's own entry plus the ranked users in the order received, with null entries
    /// skipped.
    /// </summary>
    public class TopUserData
    {
        public TopUserData(IDictionary<string, object> data)
        {
            if (data == null) return;
            object obj;
            if (data.TryGetValue("mydata", out obj)) this.mydata = new UserData(obj as IDictionary<string, object>);
            if (data.TryGetValue("ranking", out obj))
            {
                foreach (var o in obj as object[])
                {
                    if (o != null) this.ranking.Add(new UserData(o as IDictionary<string, object>));
                }
            }
        }

        public UserData mydata;
        public List<UserData> ranking = new List<UserData>();
    }

    public class RateBattleData
    {
        public IDictionary<string, object> dic;
        public RateBattleData(IDictionary<string,object> data)
        {
            // The raw dictionary is stored before the null check, so dic is null exactly when
            // nothing was parsed.
            this.dic = data;
            if (data == null) return;
            object obj;
            // interval keeps 5 when the key is absent.
            if (data.TryGetValue("interval", out obj)) this.interval = float.Parse(obj.ToString());
            if (data.TryGetValue("rateinfo", out obj))
                this.rateinfo = new RateInfo(obj as IDictionary<string, object>);

            // The navi block nests the navigator id, position and action list; each action is
            // built from its own dictionary.
            if (data.TryGetValue("navi", out obj))
            {
                var navi = obj as IDictionary<string, object>;
                if (navi.TryGetValue("navi_id", out obj)) this.navi_id = int.Parse(obj.ToString());
                if (navi.TryGetValue("pos", out obj)) this.navi_pos = obj.ToString();
                if (navi.TryGetValue("actions", out obj))
                {
                    foreach (var o in obj as object[])
                    {
                        this.action.Add(new ColosseumData.NaviAction(o as IDictionary<string, object>));
                    }
                }
            }

            if (data.TryGetValue("topusers", out obj))
            {
                foreach (var o in obj as object[])
                {
                    if (o != null) this.users.Add(new UserData(o as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("pid", out obj)) this.pid = int.Parse(obj.ToString());
            // start_se ids are appended to seids, which starts empty.
            if (data.TryGetValue("start_se", out obj))
            {
                foreach(var o in obj as object[]) this.seids.Add(int.Parse(o.ToString()));
            }
            if (data.TryGetValue("swininfo", out obj)) this.swin_info = obj.ToString();
        }

        public float interval = 5f;
        public RateInfo rateinfo = new RateInfo();
        public string navi_pos = string.Empty;
        public int navi_id;
        public List<ColosseumData.NaviAction> action = new List<ColosseumData.NaviAction>();
        public List<UserData> users = new List<UserData>();
        public int pid = 1;
        public List<int> seids = new List<int>();
        public string swin_info = string.Empty;
    }
}
