/*
 * Turns server response dictionaries into typed objects for the free-battle screens. Each
 * constructor takes an IDictionary<string, object> and returns early on null, leaving field
 * defaults. Otherwise it copies each key that is present, converting values with ToString,
 * int.Parse or long.Parse, so absent keys keep their defaults and non-numeric values make the
 * parse throw. Nested dictionaries and object[] arrays are handed to the smaller classes.
 * FreeBattleData, SelectUserData and GuildUserData build BattlePartyData lists that build
 * CharaData, and the room and user classes build UserData, which builds FavoriteData. Several
 * classes also look up master character data through the DataManager singleton to fill in rarity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FreeBattle
{
    /// <summary>
    /// Banner entry parsed from the "banner" object of FreeBattleData.
    /// </summary>
    public class BannerData
    {
        public TRANSITIONID type;
        public string url = string.Empty;
        public string jump = string.Empty;

        public BannerData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("type", out obj))
            {
                // The integer string is cast directly to the enum, so "3" becomes (TRANSITIONID)3.
                // C# accepts the cast even when no enum member has that value.
                type = (TRANSITIONID)int.Parse(obj.ToString());
            }
            if (data.TryGetValue("url", out obj))
            {
                url = obj.ToString();
            }
            if (data.TryGetValue("jump", out obj))
            {
                jump = obj.ToString();
            }
        }
    }

    /// <summary>
    /// Favorite character shown for a user. mid, attr and awake are written to inherited icon
    /// fields, and rarity comes from master data rather than from the response.
    /// </summary>
    public class FavoriteData : CharacterIconBase.Data
    {
        public string uid = string.Empty;
        public MasterData.Character master;

        public FavoriteData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("uid", out obj))
            {
                uid = obj.ToString();
            }
            if (data.TryGetValue("mid", out obj))
            {
                mid = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("attr", out obj))
            {
                attr = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("awake", out obj))
            {
                awake = int.Parse(obj.ToString());
            }

            // The lookup runs after parsing, using whatever mid holds at that point. When it
            // returns null, master stays null and rare keeps its inherited value.
            master = MonoSingleton<DataManager>.instance.GetCharacter(mid);
            if (master != null)
            {
                rare = master.rare;
            }
        }
    }

    /// <summary>
    /// Favorite card of a guild member, parsed like FavoriteData but keyed by a numeric card id
    /// instead of a user id.
    /// </summary>
    public class FavoriteCardData : CharacterIconBase.Data
    {
        /// <summary>
        /// Declared here as a long, this field hides the inherited cid that CharaData assigns a
        /// string to. Code that reads the object through CharacterIconBase.Data sees the inherited
        /// member, not this value.
        /// </summary>
        public long cid;
        public MasterData.Character master;

        public FavoriteCardData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("cid", out obj))
            {
                cid = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("mid", out obj))
            {
                mid = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("attr", out obj))
            {
                attr = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("awake", out obj))
            {
                awake = int.Parse(obj.ToString());
            }

            master = MonoSingleton<DataManager>.instance.GetCharacter(mid);
            if (master != null)
            {
                rare = master.rare;
            }
        }
    }

    /// <summary>
    /// One character of a battle party, built from an element of the party's "chars" array. Unlike
    /// the favorite classes, it reads rare straight from the response instead of from master data.
    /// It also takes awake from the "awake_cnt" key and stores cid as a string in the inherited
    /// field.
    /// </summary>
    public class CharaData : CharacterIconBase.Data
    {
        public int level;
        public int levelmax;
        public int hp;
        public int offense;
        public int defense;
        public int agility;

        public CharaData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("cid", out obj))
            {
                cid = obj.ToString();
            }
            if (data.TryGetValue("mid", out obj))
            {
                mid = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("attr", out obj))
            {
                attr = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("awake_cnt", out obj))
            {
                awake = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("rare", out obj))
            {
                rare = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("level", out obj))
            {
                level = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("levelmax", out obj))
            {
                levelmax = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("hp", out obj))
            {
                hp = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("offense", out obj))
            {
                offense = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("defense", out obj))
            {
                defense = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("agility", out obj))
            {
                agility = int.Parse(obj.ToString());
            }
        }
    }

    /// <summary>
    /// One row of a guild member list. Ids and timestamps are parsed as long, the remaining numbers
    /// as int.
    /// </summary>
    public class GuildMemberData
    {
        public long uid;
        public string name = string.Empty;
        public int title1;
        public int title2;
        public int level;
        public int mstatus;
        public int position;
        public int gran;
        public long joindt;
        public long lastlogin;
        public int bookmark;
        public int bpt;
        public FavoriteCardData favcard;
        public int friend;

        public GuildMemberData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("uid", out obj))
            {
                uid = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("name", out obj))
            {
                name = obj.ToString();
            }
            if (data.TryGetValue("title1", out obj))
            {
                title1 = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("title2", out obj))
            {
                title2 = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("level", out obj))
            {
                level = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("mstatus", out obj))
            {
                mstatus = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("position", out obj))
            {
                position = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("gran", out obj))
            {
                gran = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("joindt", out obj))
            {
                joindt = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("lastlogin", out obj))
            {
                lastlogin = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("bookmark", out obj))
            {
                bookmark = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("bpt", out obj))
            {
                bpt = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("favcard", out obj))
            {
                // If "favcard" holds something other than a dictionary, the cast yields null and
                // the FavoriteCardData constructor returns early. The result is a card with
                // default fields, not a null favcard.
                favcard = new FavoriteCardData(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("friend", out obj))
            {
                friend = int.Parse(obj.ToString());
            }
        }
    }

    /// <summary>
    /// Player summary used by the room and guild classes. self and ready are not read from this
    /// dictionary; BattleRoomData sets them after construction from room-level flags.
    /// </summary>
    public class UserData
    {
        public string uid = string.Empty;
        public string uname = string.Empty;
        public string guildname = string.Empty;
        public int title1;
        public int title2;
        public int level;
        public FavoriteData favorite;
        public bool self;
        public bool ready;
        /// <summary>
        /// Filled from "bg_stage" by casting the parsed integer to the enum.
        /// </summary>
        internal Definition.RateBattleStage stage;

        public UserData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("uid", out obj))
            {
                uid = obj.ToString();
            }
            if (data.TryGetValue("uname", out obj))
            {
                uname = obj.ToString();
            }
            if (data.TryGetValue("guildname", out obj))
            {
                guildname = obj.ToString();
            }
            if (data.TryGetValue("title1", out obj))
            {
                title1 = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("title2", out obj))
            {
                title2 = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("level", out obj))
            {
                level = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("favorite", out obj))
            {
                // As with favcard, a non-dictionary value still produces a FavoriteData object,
                // with defaults and a master lookup on the default mid.
                favorite = new FavoriteData(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("bg_stage", out obj))
            {
                stage = (Definition.RateBattleStage)int.Parse(obj.ToString());
            }
        }
    }

    /// <summary>
    /// A saved battle party: id, name, the "bpt" value and its characters in array order.
    /// </summary>
    public class BattlePartyData
    {
        public long pid;
        public int bpt;
        public string name = string.Empty;
        public List<CharaData> charas = new List<CharaData>();

        public BattlePartyData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("pid", out obj))
            {
                pid = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("name", out obj))
            {
                name = obj.ToString();
            }
            if (data.TryGetValue("bpt", out obj))
            {
                bpt = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("chars", out obj))
            {
                // The value must be an object[]. Each element that is not a dictionary becomes a
                // CharaData with default fields rather than being skipped, so the list length
                // always equals the array length.
                object[] array = obj as object[];
                foreach (var one in array)
                {
                    charas.Add(new CharaData(one as IDictionary<string, object>));
                }
            }
        }
    }

    /// <summary>
    /// Guild battle status plus the member list, built the same way as party characters from the
    /// "member" array.
    /// </summary>
    public class GuildBattleData
    {
        public int status;
        public List<GuildMemberData> members = new List<GuildMemberData>();

        public GuildBattleData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("status", out obj))
            {
                status = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("member", out obj))
            {
                object[] array = obj as object[];
                foreach (var one in array)
                {
                    members.Add(new GuildMemberData(one as IDictionary<string, object>));
                }
            }
        }
    }

    /// <summary>
    /// Room state for a one-to-one free battle. The parse order matters: both users must exist
    /// before the self and ready flags are applied, and direct must be parsed before its result is
    /// adjusted for the local side.
    /// </summary>
    public class BattleRoomData
    {
        public int status;
        public long no;
        public UserData host_info;
        public UserData chgr_info;
        public BattleData.BattleDirection direct;

        public BattleRoomData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;

            if (data.TryGetValue("status", out obj))
            {
                status = int.Parse(obj.ToString());
            }

            if (data.TryGetValue("no", out obj))
            {
                no = long.Parse(obj.ToString());
            }

            // The extra null test skips an explicit null value. Without it, UserData(null) would
            // still produce an empty user instead of leaving the field null.
            if (data.TryGetValue("host_info", out obj) && obj != null)
            {
                host_info = new UserData(obj as IDictionary<string, object>);
            }

            if (data.TryGetValue("challenger_info", out obj) && obj != null)
            {
                chgr_info = new UserData(obj as IDictionary<string, object>);
            }

            // host_flg "1" marks the local player as host. Any other value, or a missing key,
            // counts as challenger, which makes chgr_info.self true.
            bool selfHost = false;
            if (data.TryGetValue("host_flg", out obj))
            {
                selfHost = (obj.ToString() == "1");
            }

            if (host_info != null)
            {
                host_info.self = selfHost;
                if (data.TryGetValue("host_ready_flg", out obj))
                {
                    host_info.ready = (obj.ToString() == "1");
                }
            }

            if (chgr_info != null)
            {
                // When both users exist, exactly one of them is marked self, because the two flags
                // are complements of selfHost.
                chgr_info.self = !selfHost;
                if (data.TryGetValue("challenger_ready_flg", out obj))
                {
                    chgr_info.ready = (obj.ToString() == "1");
                }
            }

            if (data.TryGetValue("battle", out obj) && obj != null)
            {
                direct = new BattleData.BattleDirection(obj as IDictionary<string, object>);
            }

            // The result is rewritten only for the non-host side. A nonzero result such as 2
            // becomes result 0 with resultType 0, and a result of 0 becomes result 1 with
            // resultType 2. For the host the parsed values are kept unchanged.
            if (direct != null && !selfHost)
            {
                if (direct.result != 0)
                {
                    direct.result = 0;
                    direct.resultType = 0;
                }
                else
                {
                    direct.result = 1;
                    direct.resultType = 2;
                }
            }
        }
    }

    /// <summary>
    /// Data for selecting an opponent's user and parties. The raw response is kept in dic alongside
    /// the parsed fields.
    /// </summary>
    public class SelectUserData
    {
        public int status;
        public UserData user;
        public System.Collections.Generic.IDictionary<string, object> dic;
        public System.Collections.Generic.List<BattlePartyData> party_list = new System.Collections.Generic.List<BattlePartyData>();

        public SelectUserData(IDictionary<string, object> data)
        {
            // dic is the same reference as data, and it is assigned before the null check, so it
            // is null for null input. Later writes to dic change the caller's dictionary.
            dic = data;

            if (data == null)
            {
                return;
            }

            object obj;

            if (data.TryGetValue("status", out obj))
            {
                status = int.Parse(obj.ToString());
            }

            if (data.TryGetValue("user_info", out obj) && obj != null)
            {
                user = new UserData(obj as IDictionary<string, object>);
            }

            if (data.TryGetValue("party_list", out obj))
            {
                // Stores the party array again under "parties" in the shared dictionary. This is
                // the same key that GuildUserData and FreeBattleData write their own party arrays
                // to, whatever the response called them.
                dic["parties"] = obj;
                object[] array = obj as object[];
                foreach (var one in array)
                {
                    party_list.Add(new BattlePartyData(one as IDictionary<string, object>));
                }
            }
        }
    }

    /// <summary>
    /// Character card of a guild master. It is parsed like FavoriteData, except that awake comes
    /// from "awake_cnt".
    /// </summary>
    public class CharacterData : CharacterIconBase.Data
    {
        public string uid = string.Empty;
        public MasterData.Character master;

        public CharacterData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("uid", out obj))
            {
                uid = obj.ToString();
            }
            if (data.TryGetValue("mid", out obj))
            {
                mid = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("attr", out obj))
            {
                attr = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("awake_cnt", out obj))
            {
                awake = int.Parse(obj.ToString());
            }

            master = MonoSingleton<DataManager>.instance.GetCharacter(mid);
            if (master != null)
            {
                rare = master.rare;
            }
        }
    }

    /// <summary>
    /// Summary of the player's own guild, built from "my_guild" in FreeBattleData.
    /// </summary>
    public class GuildData
    {
        public string gname = string.Empty;
        public int glv;
        public int avglv;
        /// <summary>
        /// The field initializer runs before the constructor body, so policy holds the localized
        /// no-setting text even when data is null or "policybtl" is absent.
        /// </summary>
        public string policy = Localization.Get("FREE_BTL_NO_SETTING");
        public CharacterData mcard;
        public string mname = string.Empty;

        public System.Collections.Generic.IDictionary<string, object> dic;

        public GuildData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;

            if (data.TryGetValue("gname", out obj))
            {
                gname = obj.ToString();
            }

            if (data.TryGetValue("glv", out obj))
            {
                glv = int.Parse(obj.ToString());
            }

            if (data.TryGetValue("avglv", out obj))
            {
                avglv = int.Parse(obj.ToString());
            }

            if (data.TryGetValue("policybtl", out obj))
            {
                // The id is an index into policyTensText. Out-of-range values such as -1, or a
                // value equal to Count, keep the default text instead of throwing.
                int id = int.Parse(obj.ToString());
                if (id >= 0 && id < global::GuildData.GuildPolicyData.policyTensText.Count)
                {
                    policy = global::GuildData.GuildPolicyData.policyTensText[id].ToString();
                }
            }

            if (data.TryGetValue("gmaster", out obj))
            {
                // When "gmaster" is not a dictionary, mname stays empty and mcard stays null.
                System.Collections.Generic.IDictionary<string, object> dict = obj as System.Collections.Generic.IDictionary<string, object>;
                if (dict != null)
                {
                    if (dict.TryGetValue("mname", out obj))
                    {
                        mname = obj.ToString();
                    }

                    if (dict.TryGetValue("mcard", out obj))
                    {
                        mcard = new CharacterData(obj as IDictionary<string, object>);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Guild battle pairing: "my_user_info" becomes hostUser and "vs_user_info" becomes chgrUser.
    /// Unlike BattleRoomData, this class sets no self or ready flags on either user.
    /// </summary>
    public class GuildUserData
    {
        public int status;
        public UserData hostUser;
        public UserData chgrUser;
        public System.Collections.Generic.IDictionary<string, object> dic;
        public System.Collections.Generic.List<BattlePartyData> party_list = new System.Collections.Generic.List<BattlePartyData>();

        public GuildUserData(IDictionary<string, object> data)
        {
            dic = data;

            if (data == null)
            {
                return;
            }

            object obj;

            if (data.TryGetValue("status", out obj))
            {
                status = int.Parse(obj.ToString());
            }

            if (data.TryGetValue("my_user_info", out obj) && obj != null)
            {
                hostUser = new UserData(obj as IDictionary<string, object>);
            }

            if (data.TryGetValue("vs_user_info", out obj) && obj != null)
            {
                chgrUser = new UserData(obj as IDictionary<string, object>);
            }

            if (data.TryGetValue("vs_party_list", out obj))
            {
                // The opponent's party array is exposed under the shared "parties" key of the
                // caller's dictionary.
                dic["parties"] = obj;
                object[] array = obj as object[];
                foreach (var one in array)
                {
                    party_list.Add(new BattlePartyData(one as IDictionary<string, object>));
                }
            }
        }
    }

    /// <summary>
    /// Top-level data for the free-battle screen. Each flag is true only when its value prints as
    /// "1"; any other value leaves it false.
    /// </summary>
    public class FreeBattleData
    {
        public string closedID = string.Empty;
        public string closedTitle = string.Empty;
        public string closedInfo = string.Empty;
        public string closedImage = string.Empty;
        public BannerData banner;
        public bool account_flg;
        public bool secret_flg;
        public System.Collections.Generic.IDictionary<string, object> dic;
        public GuildData guild;
        public System.Collections.Generic.List<BattlePartyData> party_list = new System.Collections.Generic.List<BattlePartyData>();
        public bool battalion_flg;

        public FreeBattleData(IDictionary<string, object> data)
        {
            // Keeps a reference to the caller's dictionary, which the "parties" write below
            // modifies.
            dic = data;

            if (data == null)
            {
                return;
            }

            object obj;

            if (data.TryGetValue("banner", out obj) && obj != null)
            {
                banner = new BannerData(obj as IDictionary<string, object>);
            }

            if (data.TryGetValue("sp_account_flg", out obj))
            {
                account_flg = (obj.ToString() == "1");
            }

            if (data.TryGetValue("secret_flg", out obj))
            {
                secret_flg = (obj.ToString() == "1");
            }

            if (data.TryGetValue("my_party_list", out obj))
            {
                // The player's own party array is aliased under "parties", as in the other
                // response classes.
                dic["parties"] = obj;
                object[] array = obj as object[];
                foreach (var one in array)
                {
                    party_list.Add(new BattlePartyData(one as IDictionary<string, object>));
                }
            }

            if (data.TryGetValue("my_guild", out obj) && obj != null)
            {
                guild = new GuildData(obj as IDictionary<string, object>);
            }

            // The closed-tournament strings are read as text, and FreeBattleClosed displays
            // closedTitle and closedInfo on its entry panel.
            if (data.TryGetValue("closed_id", out obj))
            {
                closedID = obj.ToString();
            }

            if (data.TryGetValue("closed_img", out obj))
            {
                closedImage = obj.ToString();
            }

            if (data.TryGetValue("closed_title", out obj))
            {
                closedTitle = obj.ToString();
            }

            if (data.TryGetValue("closed_info", out obj))
            {
                closedInfo = obj.ToString();
            }

            if (data.TryGetValue("battalion_flg", out obj))
            {
                battalion_flg = (obj.ToString() == "1");
            }
        }
    }
}
