namespace GuildBattle
{
    ///<summary>
    /// 通知用インタフェース
    ///</summary>
    public interface IUpdate
    {
        void OnUpdateData();
    }

    /// <summary>
    /// Values 0 to 4 match Tournament.RESULTTYPE member for member.
    /// </summary>
    public enum RESULTTYPE
    {
        NONE,
        LOSE,    // 負け
        WIN,     // 勝ち
        EXCELENT,// まぐれ勝利
        
        SELF     // 対象プレイヤー行フラグ
    }
}
