namespace MultiBattle
{
    ///<summary> バトルモードID </summary>
    public enum BATTLEMODE
    {
        NORMAL = 0, // 友人会
        EVENT = 1,  // 結社イベント
    }

    ///<summary> 保有者 </summary>
    public enum OWNERSHIP
    {
        /// <summary>
        /// OWNER is zero, so an unset OWNERSHIP reads as OWNER.
        /// </summary>
        OWNER,
        MEMBER,
    }

    ///<summary> ポップアップ種別 </summary>
    public enum POPUPTYPE
    {
        ABILITY = 0,
        INVITE,
        HISTORY,
        FRIEND,
        REWARD,
        TICKET,
        PARTY,
        CONFIRM,
        INFO,
        /// <summary>
        /// ALERT is pinned at 99; the members above it take 0 to 8 by position.
        /// </summary>
        ALERT = 99,
    }

    ///<summary>処理結果コード</summary>
    public enum RCODE
    {
        ///<summary>OK, 特に問題なし</summary>
        OK = 0,
        SUCCESS = OK, NONE = OK, // the names other panels give OK

        ///<summary>ルームがない, 見つからないルームにアクセスした場合</summary>
        NOROOM = 1,

        ///<summary>満員なのでゲストが参加できません</summary>
        FULL = 2,

        ///<summary>ブラックリストで参加拒否</summary>
        REJECT = 3,

        ///<summary>サーバーメンテナンス中</summary>
        MAINTENANCE = 100,
    }

    ///<summary>ルーム種類</summary>
    public enum ROOMTYPE
    {
        /// <summary>
        /// Starts at 1, so zero is not a named room type.
        /// </summary>
        PRIVATE = 1,
        PUBLIC = 2,
    }

    ///<summary> 待機所対戦準備OK時のステータス</summary>
    public enum WAITSTATUS
    {
        READYWAIT,//準備中
        STARTWAIT,//開始待ち
        START,//開始
        WAIT = -1,//no status received yet
    }
}
