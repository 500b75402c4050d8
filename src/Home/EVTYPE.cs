/*
 * Event kinds numbered 0 to 15 by declaration order, so inserting or reordering members shifts
 * every later value.
 */
namespace Home
{
    ///<summary> イベント種類 </summary>
    public enum EVTYPE
    {
        DEFAULT,
        QUEST,
        COLOSSEUM,
        SHARE,
        COLOSSEUM_PT,
        LINKFIELD,
        QUEST_NO_RANK,
        SPABILITY,
        QUEST_REAL,
        PROTECT,
        LUCKYBOX,
        COLOSSEUM_ENTRY,
        MULTIBATTLE,
        ALLUSERBATTLE,
        BINGO,
        EVENTGACHA
    }
}
