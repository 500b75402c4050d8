/*
 * Ranking enumerations: scene parameters, category and type selectors for colosseum, raid, guild
 * and event rankings, colosseum grades, periods and terms. The file also holds an interface that
 * scenes implement to be told when the ranking scene is removed. Many members carry a LocalizeText
 * attribute that names the text key for their label. Several enums start at 1, so default(T),
 * which is 0, is not a named member of those enums.
 */
namespace Ranking
{
    ///<summary>引数</summary>
    public enum AddSceneParam
    {
        /// <summary>
        /// Zero means no parameter. Named values are grouped by tens: colosseum 1 to 4, rookie 10
        /// to 14, event 20 to 22, favorites 30 to 32, and my ranking 40.
        /// </summary>
        NONE = 0,

        ///<summary>コロシアム</summary>
        COLOSSEUM_MONTHLY = 1,
        /// <summary>
        /// Colosseum values continue from monthly at 1: weekly is 2, daily 3 and maniac 4.
        /// </summary>
        COLOSSEUM_WEEKLY = 2,
        COLOSSEUM_DAILY = 3,
        COLOSSEUM_MANIAC = 4,

        ///<summary>超級</summary>
        ROOKIE_REALTIME = 10,
        /// <summary>
        /// Rookie values count up from 10. The open and close button values, 13 and 14, are
        /// separate parameters and not the same value with a flag.
        /// </summary>
        ROOKIE_HISTORY = 11,
        ROOKIE_BATTLESHIP = 12,
        ROOKIE_RANKING_OPEN_BUTTON = 13,
        ROOKIE_RANKING_CLOSE_BUTTON = 14,

        ///<summary>イベント</summary>
        EVENT_PERSONAL = 20,
        /// <summary>
        /// Guild event ranking at 21. The internal guild variant that follows is 22.
        /// </summary>
        EVENT_GUILD = 21,
        EVENT_GUILD_INTERNAL = 22,

        ///<summary> お気に入り(オートバトルスキル) </summary>
        FAVORITE_SKILL = 30,

        ///<summary> お気に入り(各種アビリティ) </summary>
        FAVORITE_ABILITY = 31,

        ///<summary> お気に入り(ヴァルキュリア) </summary>
        FAVORITE_CHARACTER = 32,

        // 自分のランキングを見る
        MY_RANKING    = 40,
    }

    ///<summary> キャラランク種別 </summary>
    public enum CHARARANKTYPE
    {
        // 人気
        [LocalizeText("CMN_POPULARITY")]
        FAVORITE = 0
    }
    
    ///<summary> コロシアムグループ </summary>
    public enum COLOSSEUMGROUP
    {
        /// <summary>
        /// Grades run from S = 107 down to F = 101, so a better grade has a larger value. Sorting
        /// by value, as Enum.GetValues does, lists F first, the reverse of the declaration order.
        /// </summary>
        S = 107,
        A = 106,
        B = 105,
        C = 104,
        D = 103,
        E = 102,
        F = 101,
    }

    ///<summary>
    /// コロシアランキングタイプ
    ///</summary>
    public enum COLRANKTYPE
    {
        ///<summary>なし</summary>
        [LocalizeText("CMN_EMPTY")]
        NONE = 0,

        ///<summary>グループ</summary>
        [LocalizeText("CMN_POWER_BY_GROUP")]
        GROUP = 1,

        ///<summary>勝利数</summary>
        [LocalizeText("CMN_WIN_COUNT")]
        WIN = 2,

        ///<summary>連勝数</summary>
        [LocalizeText("CMN_STRAIGH_COUNT")]
        WINS = 3,

        ///<summary>敗北数</summary>
        [LocalizeText("CMN_LOSE_COUNT")]
        LOSE = 4,

        ///<summary>会心数</summary>
        [LocalizeText("CLSM_RECORD_PERFECT_WIN_COUNT")]
        EXCELENT = 5,

        ///<summary>判定勝利数</summary>
        [LocalizeText("CMN_JUDGE_WIN_COUNT")]
        DECISION = 6,

        ///<summary>残数で勝利数</summary>
        [LocalizeText("CMN_LAST_ONE_WIN_COUNT")]
        REMAIN = 7,

        ///<summary>勝率</summary>
        [LocalizeText("CMN_WIN_RATE")]
        RATE = 8,

        ///<summary>回数</summary>
        [LocalizeText("CMN_BATTLE_COUNT")]
        COUNT = 9,

        ///<summary>属性で勝利数</summary>
        [LocalizeText("CMN_WIN_COUNT_BY_ATTR")]
        ATTR = 10,

        ///<summary>最大ダメージ</summary>
        [LocalizeText("CLSM_RECORD_MAX_DAMAGE")]
        DAMAGE = 11,

        ///<summary> 兵法で勝利数 </summary>
        [LocalizeText("CMN_WIN_COUNT_BY_PRIEST")]
        PRIEST = 12,

        ///<summary> コロシアムPt </summary>
        [LocalizeText("CMN_COLOSSEUM_PT")]
        POINT = 13
    }

    ///<summary>
    /// イベントランキングタイプ
    ///</summary>
    public enum EVENTRANKTYPE
    {
        ///<summary>イベントポイント</summary>
        [LocalizeText("CMN_EVENT_POINT")]
        POINT = 1,
    }

    ///<summary>
    /// ギルドランキングタイプ
    ///</summary>
    public enum GUILDRANKTYPE
    {
        ///<summary>結社点</summary>
        [LocalizeText("CMN_GUILD_SCORE")]
        SCORE = 1,

        ///<summary>勝利数</summary>
        [LocalizeText("CMN_GUILD_WIN_COUNT")]
        WINS = 2,

        ///<summary>拡張投資</summary>
        [LocalizeText("CMN_GUILD_EXTEND_INVEST")]
        EXTENT = 3,   // 拡張投資

        ///<summary>イベントポイント</summary>
        [LocalizeText("CMN_EVENT_POINT")]
        EVENTPT = 4,
    }

	///<summary>ランキング中のシーンはこの命令に従うこと。(通知命令が入っているはず)</summary>
    public interface IRankingScene
    {
        ///<summary>ランキングシーンから抜ける時に通知が来る</summary>
        void OnRemoveRankingScene(object param);
    }

    ///<summary>
    /// 期間
    ///</summary>
    public enum PERIODRANKTYPE
    {
        ///<summary>日間</summary>
        [LocalizeText("CMN_DAILY")]
        DAILY = 1,

        ///<summary>月間</summary>
        [LocalizeText("CMN_MONTHLY")]
        MONTHLY = 2,

        ///<summary>トータル</summary>
        [LocalizeText("CMN_SUM_TOTAL")]
        TOTAL = 3
    }

    ///<summary>
    /// 超級ランキング種類
    ///</summary>
    public enum RAIDRANKTYPE
    {
        /// <summary>
        /// Raid ranking kinds are numbered 1 to 6, and each takes its label from the LocalizeText
        /// key above it.
        /// </summary>
        [LocalizeText("CMN_SMASH_COUNT")]
        SLAYCOUNT = 1,

        [LocalizeText("CMN_BOSS_LEVEL")]
        BOSSLEVEL = 2,

        [LocalizeText("CMN_OFFENSIVE_MVP")]
        ATTACKMVP = 3,

        [LocalizeText("CMN_SUPPORT_MVP")]
        SUPPORTMVP = 4,

        [LocalizeText("CMN_RECOVER_MVP")]
        HEALMVP = 5,

        [LocalizeText("CMN_LAST_ATTACK")]
        LASTATK = 6,
    }

    ///<summary>
    /// ランクカテゴリ
    ///</summary>
    public enum RANKCATEGORY
    {
        ///<summary>なし</summary>
        [LocalizeText("CMN_EMPTY")]
        NONE = 0,

        ///<summary> コロシアム </summary>
        [LocalizeText("RKG_NAME_COLOSSEUM")]
        COLOSSEUM = 1,

        ///<summary> 超級 </summary>
        [LocalizeText("CMN_ROOKIE")]
        ROOKIE = 2,

        ///<summary> レイド </summary>
        [LocalizeText("CMN_RAID")]
        RAID = 3,

        ///<summary> 結社 </summary>
        [LocalizeText("CMN_GUILD_S")]
        GUILD = 4,

        ///<summary> キャラ </summary>
        [LocalizeText("CMN_CHARACTER")]
        CHARACTER = 5,

        ///<summary> イベント </summary>
        [LocalizeText("CMN_EVENT")]
        EVENT = 6,

        ///<summary> スキル </summary>
        [LocalizeText("CMN_SKILL")]
        SKILL = 7,

        ///<summary> アビリティ</summary>
        [LocalizeText("CMN_ABILITY")]
        ABILITY = 8,

        ///<summary> ギルド内 </summary>
        [LocalizeText("CMN_ACHIEVEMENT_RANKING")]
        GUILDINSIDE = 998,

        ///<summary>マイランキング</summary>
        [LocalizeText("CMN_MY_RANKING")]
        MYRANK = 999
    }

    /// <summary>
    /// Term selector without LocalizeText keys. Its numbers differ from PERIODRANKTYPE: there DAILY
    /// is 1 and MONTHLY 2, while here MONTH is 2 and TODAY is 3. The two enums cannot be cast into
    /// each other without changing meaning.
    /// </summary>
    public enum TERMTYPE
    {
        ///<summary>トータル</summary>
        TOTAL = 1,

        ///<summary>月間</summary>
        MONTH = 2,

        ///<summary>今日</summary>
        TODAY = 3,

        ///<summary>昨日</summary>
        YESTERDAY = 4,

        ///<summary>週間</summary>
        WEEKLY = 5,
    }
}
