/*
 * Guild member roles and member-list sort keys, each with NONE as the zero default.
 */
namespace GuildData
{
    public enum GuildMemberPosition
    {
        NONE,
        MASTER,
        SUBMASTER,
    }

    public enum GuildMemberSortType
    {
        NONE = 0,
        USER_RANK,
        JOINED_DATE,
        LAST_LOGIN,
        GVG_WIN_COUNT,
        GVG_SCORE,
        GRAN_DONATIONS,
        USER_POWER
    }
}
