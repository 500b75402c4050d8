/*
 * Mission categories numbered 1 to 4; zero has no named member.
 */
namespace MissionData
{
    ///<summary>ミッション種類</summary>
    public enum Category
    {
        DAILY  = 1,
        NORMAL = 2,
        EVENT  = 3,
        GUILD  = 4,
    }
}
