namespace ShopData
{
    ///<summary>年齢制限タイプ</summary>
    public enum AGECONFIG
    {
        ///<summary>なし</summary>
        NONE = 0,

        ///<summary>小</summary>
        LOW = 1,

        ///<summary> 中 </summary>
        MIDDLE = 2,

        ///<summary>制限なし</summary>
        UNLIMIT = 3
    }

    ///<summary>
    /// 購入処理結果ステータス
    ///</summary>
    public enum SHOPSTATUS
    {
        /// <summary>
        /// UNKNOWN is zero, so an unset status maps to ERC_00000. Most failure statuses share that
        /// same key; only MISSING_ITEM and NOT_ENOUGH_COIN have their own. Statuses run from 1 to
        /// 10 without gaps.
        /// </summary>
        [LocalizeText("ERC_00000")]
        UNKNOWN = 0,

        ///<summary>成功</summary>
        [LocalizeText("NTF_001")]
        SUCCSES = 1,

        ///<summary>足りないものがある</summary>
        [LocalizeText("ERC_10022")]
        MISSING_ITEM = 2,

        ///<summary>トレードアイテムがない</summary>
        [LocalizeText("ERC_00000")]
        MISSING_TRADE_ITEM = 3,

        ///<summary>コインが足りない</summary>
        [LocalizeText("ERC_10023")]
        NOT_ENOUGH_COIN = 4,

        ///<summary>トレードアイテムが足りない</summary>
        [LocalizeText("ERC_00000")]
        NOT_ENOUGH_TRADE_ITEM = 5,

        ///<summary>アイテム種類エラー</summary>
        [LocalizeText("ERC_00000")]
        ITEMTYPE_ERROR = 6,

        ///<summary>ショップ種類エラー</summary>
        [LocalizeText("ERC_00000")]
        SHOPTYPE_ERROR = 7,

        ///<summary>値段エラー</summary>
        [LocalizeText("ERC_00000")]
        PRICE_NOT_MATCH = 8,

        ///<summary>回数エラー</summary>
        [LocalizeText("ERC_00000")]
        LIMIT_OVER = 9,

        ///<summary>終了時間エラー</summary>
        [LocalizeText("ERC_00000")]
        ENDTIME_OVER = 10
    }

    ///<summary>ショップ種類ID</summary>
    public enum SHOPTYPE
    {
        ///<summary>コイン</summary>
        COIN = 1,

        ///<summary>アイテム</summary>
        ITEM = 2,

        ///<summary>イベントアイテム</summary>
        EVENT = 3,

        ///<summary> メダル </summary>
        MEDAL = 4,

        ///<summary> ジェム </summary>
        GEM = 5,

        ///<summary>魔導石</summary>
        MAGIC_ORE = 6,

        ///<summary>ピース</summary>
        PIECE = 7,

        ///<summary> パック </summary>
        PACK = 8,

        ///<summary> 闇コイン </summary>
        DARKNESS = 1000,

        ///<summary> 闇メダル </summary>
        DARKMEDAL = 1001
    }
    ///<summary>Answer status of shop/stone/check/: only OK lets the store purchase start (a missing status, 0, does not).</summary>
    public enum CHECK_STATUS
    {
        OK = 1,
        MONEY_LIMIT = 2,
        COUNT_LIMIT = 3,
        TIME_LIMIT = 4,
        MAINTENAUNCE = 5
    }

    ///<summary>Answer status of shop/trade/ as the currency view reads it: OK (SHOPSTATUS.SUCCSES) carries the new amount.</summary>
    public enum EXCHANGE_STATUS
    {
        OK = 1
    }
}
