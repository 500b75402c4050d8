/*
 * Declares an empty DetailData class in the GuildData namespace.
 */
namespace GuildData {
    public class DetailData
    {
    }
}
