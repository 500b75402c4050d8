namespace Tournament
{
    ///<summary>
    /// 交流試合、エントリークラス、
    ///</summary>
    public enum ENTRYTYPE : int
    {
        /// <summary>
        /// NOENTRY is -1, below ENTRY at 0, so a default ENTRYTYPE means entered, not unentered.
        /// </summary>
        NOENTRY = -1,

        ENTRY = (int)0, // エントリー

        FIRSTROUND = (int)1, // 第1回戦

        SECONDROUND = (int)2, // 第2回戦

        CONSOLATION = (int)3, // 敗者復活戦

        FINALROUND = (int)4, // 決勝戦

        /// <summary>
        /// The stages rise with tournament progress, from ENTRY at 0 to DECIDE at 5.
        /// </summary>
        DECIDE = (int)5,    // 決着
    };

    ///<summary>
    /// 戦闘結果タイプ
    ///</summary>
    public enum RESULTTYPE
    {
        ///<summary>なし</summary>
        NONE = 0,

        ///<summary> 負け </summary>
        LOSE, 

        ///<summary> 勝ち </summary>
        WIN,     
        
        ///<summary> まぐれ勝利 </summary>
        EXCELENT,
        
        ///<summary> 自分の情報 </summary>
        SELF
    }
}
