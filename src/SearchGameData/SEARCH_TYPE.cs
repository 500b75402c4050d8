/*
 * Internal data source kinds; NONE is zero, then master and user.
 */
namespace SearchGameData
{
    /// <summary>データ読み込み元</summary>
    internal enum SEARCH_TYPE
    {
        NONE = 0,
        ///<summary>マスターデータ</summary>
        MASTER_DATA,
        ///<summary>ユーザーデータ</summary>
        USER_DATA,
    }
}
