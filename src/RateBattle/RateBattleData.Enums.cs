namespace RateBattle
{
    ///<summary>
    /// ステータス
    ///</summary>
    public enum ROOMSTATUS : int
    {
        ///<summary>相手が見つかるのを待っている</summary>
        MATCHING,

        ///<summary>対戦相手が決まった</summary>
        WAITREADY,

        ///<summary>対戦中</summary>
        BATTLE,

        ///<summary>対戦結果</summary>
        RESULT
    }

    ///<summary>処理結果コード</summary>
    public enum RCODE
    {
        ///<summary>OK, 特に問題なし</summary>
        OK = 0,
        NONE = OK,

        ///<summary>レートバトルが無効状態</summary>
        DISABLE=6,

        ///<summary>レートバトルの結果登録時</summary>
        RESULT=8,
    }
}
