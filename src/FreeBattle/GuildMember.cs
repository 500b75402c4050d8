/*
 * Row component that shows one guild member in a list. Assigning data fills the icon, the role
 * mark, titles, name, level, friend mark and one description line. The description depends on
 * sortType, so the owner must set asset and sortType before data, because the setter reads both. A
 * tap on the row is forwarded to onClick together with this row.
 */
using System;
using Commons;
using UnityEngine;

namespace FreeBattle
{
    /// <summary>
    /// フレンドバトルに参加している、ギルドメンバーのボタンに設定するクラス
    /// </summary>
    public class GuildMember : MonoBehaviour
    {
        /// <summary>
        /// ボタンが押されたら呼ばれるコールバック
        /// </summary>
        public OnClick onClick;

        /// <summary>
        /// アイコン用のクラス
        /// </summary>
        [SerializeField]
        private CharacterIconBase icon;

        /// <summary>
        /// ギルド内での立ち位置を示すマーク
        /// </summary>
        [SerializeField]
        private UISprite mark;

        /// <summary>
        /// プレイヤーの称号
        /// </summary>
        [SerializeField]
        private UserTitlePrefab titlePrefab;

        /// <summary>
        /// プレイヤー名
        /// </summary>
        [SerializeField]
        private UILabel name;

        /// <summary>
        /// プレイヤーレベル
        /// </summary>
        [SerializeField]
        private UILabel level;

        /// <summary>
        /// フレンドなら、フレンド用のマーク
        /// </summary>
        [SerializeField]
        private UISprite friend;

        /// <summary>
        /// ソートしているものによって変わる解説文
        /// </summary>
        [SerializeField]
        private UILabel sortDesc;

        /// <summary>
        /// 表示時の最適化用にアニメーションやEffectを入れ込むアセット
        /// </summary>
        [HideInInspector]
        public CharacterIconAsset asset;

        /// <summary>
        /// ソートしているもの
        /// </summary>
        [HideInInspector]
        public SortMenu.GUILD_TYPE sortType;

        /// <summary>
        /// ギルドのプレイヤー情報
        /// </summary>
        private GuildMemberData _data;

        /// <summary>
        /// All drawing happens in the setter. Assigning null only stores null, and the widgets keep
        /// whatever they showed before.
        /// </summary>
        public GuildMemberData data
        {
            get { return this._data; }
            set
            {
                this._data = value;
                if (this._data != null)
                {
                    // アイコン初期化
                    this.icon.Init(this._data.favcard, this.asset, null);
                    this.icon.userID = this._data.uid.ToString();
                    this.icon.profile = CharacterIconBase.PROFILE.TAP;
                    // 役職にあったマークに変更
                    switch (this._data.position)
                    {
                        case 1:
                            this.mark.spriteName = "guild_obj_master";
                            this.mark.MakePixelPerfect();
                            break;
                        case 2:
                            this.mark.spriteName = "guild_obj_sub";
                            this.mark.MakePixelPerfect();
                            break;
                        default:
                            this.mark.spriteName = null;
                            break;
                    }
                    // 通常称号
                    this.titlePrefab.Init(this._data.title1, this._data.title2);
                    // 名前
                    this.name.text = this._data.name;
                    // レベル
                    this.level.text = this._data.level.ToString();

                    // フレンド状態によってマークの表示を変更する
                    switch (this._data.friend)
                    {
                        default:
                            this.friend.spriteName = null;
                            break;
                        case 2:
                            this.friend.spriteName = "user_data_friend_on";
                            this.friend.MakePixelPerfect();
                            break;
                        case 1:
                            this.friend.spriteName = "user_data_friend_on_light";
                            this.friend.MakePixelPerfect();
                            break;
                    }

                    // ソートしているものによって解説文を変える
                    switch (this.sortType)
                    {
                        // Both rank and last-login sorting show the time since last login. The
                        // level is already shown in its own label.
                        case SortMenu.GUILD_TYPE.USER_RANK:
                        case SortMenu.GUILD_TYPE.LAST_LOGIN:
                            {
                                // 最終ログイン時間から現在時間の差を算出する
                                var last_login = UnixTime.FromUnixTime(data.lastlogin);
                                // The elapsed time is cut to whole seconds and only its largest
                                // unit is shown. For example, 90000 seconds is 1 day 1 hour, shown
                                // as days "1". 5400 seconds is 1 hour 30 minutes, shown as hours
                                // "1". 40 seconds has 0 minutes and is shown as 1 minute.
                                var timespan = TimeSpan.FromSeconds((long)(DateTime.Now - last_login).TotalSeconds);
                                // 0分の場合は、時間がおかしくなるので
                                // 直前にログインしてくれているということなので、1分としてあげる

                                if (timespan.Days > 0)
                                {
                                    this.sortDesc.text = Localization.Format("GLD_MEMBER_LOGIN_DAYS_FORMAT", timespan.Days);
                                }
                                else if (timespan.Hours > 0)
                                {
                                    this.sortDesc.text = Localization.Format("GLD_MEMBER_LOGIN_HOURS_FORMAT", timespan.Hours);
                                }
                                else
                                {
                                    var Minutes = timespan.Minutes;
                                    // 1分未満なら1分とする
                                    if (Minutes == 0)
                                    {
                                        Minutes = 1;
                                    }
                                    this.sortDesc.text = Localization.Format("GLD_MEMBER_LOGIN_MINUTES_FORMAT", Minutes);
                                }
                            }
                            break;
                        case SortMenu.GUILD_TYPE.USER_POWER:
                            // Power sorting shows the member's bpt.
                            this.sortDesc.text = Localization.Format("GLD_MEMBER_POWER_FORMAT", data.bpt);
                            break;
                        // Join-date sorting, and any sort type not listed above, show the join
                        // date as year, month and day.
                        case SortMenu.GUILD_TYPE.JOIN_DATE:
                        default:
                            var dt = UnixTime.FromUnixTime(data.joindt);
                            this.sortDesc.text = Localization.Format("GLD_MEMBER_JOIN_DATE_FORMAT", dt.Year, dt.Month, dt.Day);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// ボタンを押した時の処理
        /// </summary>
        public void OnPressButton()
        {
            // With no handler set, a tap does nothing.
            if (this.onClick != null)
            {
                this.onClick(this);
            }
        }

        /// <summary>
        /// ボタンが押された時に呼ばれるコールバック
        /// </summary>
        /// <param name="item"></param>
        public delegate void OnClick(GuildMember item);
    }
}
