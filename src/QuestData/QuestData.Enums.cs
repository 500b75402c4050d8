/*
 * Enumerations for quest cell events, clear levels, battle outcomes, quest kinds and retry states.
 * Several of them give one number two names, so either name compares equal and casts to the same
 * value. A switch statement cannot list two aliases of one value as separate cases.
 */
namespace QuestData
{
    /// <summary>クエスト</summary>
    public enum EVENTTYPE
    {
        ///<summary>なし</summary>
        BLANK = 0,
        ///<summary>宝箱</summary>
        ITEM = 1,
        ///<summary>戦闘</summary>
        BATTLE = 2
    }

    /// <summary>クエスト、クリア種類</summary>
    public enum CLEARTYPE
    {
        NONE = 0,
        ///<summary>クリア</summary>
        NORMAL = 1,
        ///<summary>真クリア</summary>
        TRUE = 2
    }

    /// <summary>戦闘結果、戦った結果</summary>
    public enum RESULTTYPE
    {
        ///<summary>戦闘ではなく宝箱を取った、および「あしもと」、戦闘に勝ってクリア</summary>
        CLEAR = 0,
        /// <summary>
        /// Same value as CLEAR, so a zero result matches either name.
        /// </summary>
        NONE = 0,
        ///<summary>ボスに勝った</summary>
        BOSS = 1,
        ///<summary>負けたが敗退ではない</summary>
        LOSE_RETRY = 2,
        ///<summary>負けたが途中クリア</summary>
        LOSE_CLEAR = 3,
        ///<summary>負けて敗退</summary>
        LOSE_RETIRE = 4,
        /// <summary>
        /// Alias of LOSE_RETRY; both are 2.
        /// </summary>
        CONTINUE = 2,
        /// <summary>
        /// Alias of LOSE_RETIRE; both are 4.
        /// </summary>
        RETIRE = 4,
    }

    public enum QUESTTYPE
    {
        NORMAL = 0,
        /// <summary>
        /// Alias of NORMAL; both are 0.
        /// </summary>
        REGULAR = 0,
        EVENT = 1,
        SPECIAL = 2
    }

    /// <summary>再戦</summary>
    public enum RETRYTYPE
    {
        ///<summary>戦闘ではなかったので再戦なし、または戦闘はあったが無理矢理再戦メッセージから来た</summary>
        NOT_BATTLE = 0,
        /// <summary>
        /// Alias of NOT_BATTLE; both are 0.
        /// </summary>
        NONE = 0,
        ///<summary>戦闘で負けて、ランクが上がり再戦できる状態</summary>
        POSSIBLE = 1,
        ///<summary>戦闘で自動進行、以下、戦闘で負けて、ランクが上がり再戦できない状態。</summary>
        AUTO = 2,
        ///<summary>「いったん終了」できない(フェアリー連続スカウト失敗等)</summary>
        FAIL_END = 3,
        ///<summary>「いったん終了」できない(消費スタミナマイナス)</summary>
        SP_END = 4,
        BEGIN_NEXT = 5,
    }
}
