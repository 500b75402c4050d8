/*
 * Parses one favorite-battle record from a response dictionary into Data, splitting its user_list
 * into the viewed player and the opponent. Each User is built from its own list entry, and that
 * same dictionary also yields the User's single Char card, whose mid is handed to the shared
 * CharacterIconAsset during parsing. Every field is read with TryGetValue and then parsed from its
 * ToString form, so a missing key leaves the default value and a non-numeric value makes int.Parse
 * or long.Parse throw.
 */
using System.Collections.Generic;

namespace FavoriteBattleData
{
    public class Char : CharacterIconBase.Data
    {
        public Char(CharacterIconAsset iconAsset, IDictionary<string, object> data)
        {
            object tmp;

            if (data.TryGetValue("mid", out tmp))
            {
                this.mid = long.Parse(tmp.ToString());
                // The icon asset is told about each card while parsing, which is why
                // PopupFavoriteBattle clears its loader before building records and loads
                // afterwards.
                iconAsset.AddLoadMasterId(this.mid);
            }

            if (data.TryGetValue("attr", out tmp))
            {
                this.attr = int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("awake", out tmp))
            {
                this.awake = int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("rare", out tmp))
            {
                this.rare = int.Parse(tmp.ToString());
            }
        }
    }

    public class User
    {
        public string uid;
        public int type;       //ユーザー種別
        public int title1;
        public int title2;
        public string name;
        public int rank;
        /// <summary>
        /// Holds exactly one Char once the constructor has run.
        /// </summary>
        public List<Char> cards = new List<Char>();

        public User(CharacterIconAsset iconAsset, IDictionary<string, object> data)
        {
            object tmp;

            if (data.TryGetValue("uid", out tmp))
            {
                this.uid = tmp.ToString();
            }

            if (data.TryGetValue("type", out tmp))
            {
                this.type = int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("title1", out tmp))
            {
                this.title1 = int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("title2", out tmp))
            {
                this.title2 = int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("name", out tmp))
            {
                this.name = tmp.ToString();
            }

            if (data.TryGetValue("rank", out tmp))
            {
                this.rank = int.Parse(tmp.ToString());
            }

            {//キャラ1体しかいないからリスト記法としてメモ（増やしたくなったらさああげて）
                // The card fields are read from the same dictionary as the user fields, so one
                // user_list entry supplies both the User and its only Char.
                Char unit = new Char(iconAsset, data);
                this.cards.Add(unit);
            }
        }
    }

    public class Data
    {
        public int no;//登録No
        public int register_flg; //0  未登録   1　登録済み
        public int rectime;      //レコードタイム（バトル時間)
        public int group_id;     //グループ（高難易度）
        public string group_name;
        public int total_damage; //総ダメージ量
        public int total_turn;   //総ターン数
        public int open_status;  //表示ステータス　自分しか見れないから自分の分だけ。
        public int save_status;  //保存状態

        public User player;      //プレイヤ　皆このままで見れる　自分の表示時だけ色を変える
        public User vsUser;      //対戦相手

        public Data(CharacterIconAsset iconAsset, IDictionary<string, object> data, string targetUid)
        {
            object tmp;

            if (data.TryGetValue("no", out tmp))
            {
                this.no = int.Parse(tmp.ToString());
            }

            // A missing register_flg is set to 0 explicitly, which FavoriteBattle.Init treats as
            // an empty slot.
            if (data.TryGetValue("register_flg", out tmp))
            {
                this.register_flg = int.Parse(tmp.ToString());
            }
            else
            {
                this.register_flg = 0;
            }

            if (data.TryGetValue("rectime", out tmp))
            {
                this.rectime = int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("group_id", out tmp))
            {
                this.group_id = int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("group_name", out tmp))
            {
                this.group_name = tmp.ToString();
            }

            if (data.TryGetValue("total_damage", out tmp))
            {
                this.total_damage = int.Parse(tmp.ToString());
            }

            // The total turn count arrives under the turn_num key.
            if (data.TryGetValue("turn_num", out tmp))
            {
                this.total_turn = int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("open_status", out tmp))
            {
                this.open_status = int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("save_status", out tmp))
            {
                this.save_status = int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("user_list", out tmp))
            {
                foreach (object obj in tmp as object[])
                {
                    User user = new User(iconAsset, obj as IDictionary<string, object>);
                    // Entries are assigned by uid: the one equal to targetUid becomes player and
                    // every other one becomes vsUser, each overwriting the last. With three
                    // entries the final non-matching one wins, and with no match player stays
                    // null.
                    if (user.uid == targetUid)
                    {
                        this.player = user;
                    }
                    else
                    {
                        this.vsUser = user;
                    }
                }
            }
        }
    }
}
