/*
 * Story frame kinds numbered 0 (NONE) to 5 (BOARD) by declaration order.
 */
namespace StoryData
{
    ///<summary>表示する枠の種類
    /// ※列挙体は外部システムと対応させるために大文字にする
    ///</summary>
    public enum BOXTYPE
    {
        NONE, CENTER, LEFT, RIGHT, SQUARE, BOARD
    };
}
