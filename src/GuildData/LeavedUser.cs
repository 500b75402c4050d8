/*
 * Builds an entry for a user who left the guild, with id, name and icon data. Attribute and rarity
 * are looked up from character master data by card id rather than read from the response.
 */
using System.Collections.Generic;

namespace GuildData
{
    public class LeavedUser : CharacterIconBase.Data
    {
        public string uid;
        public string name;

        public LeavedUser(BonusData.Loaders loaders, IDictionary<string, object> data)
        {
            object value;

            if (data.TryGetValue("uid", out value))
            {
                uid = value.ToString();
            }

            if (data.TryGetValue("name", out value))
            {
                name = value.ToString();
            }

            if (data.TryGetValue("mid", out value))
            {
                mid = int.Parse(value.ToString());

                // A zero id skips the lookup and the icon queueing, leaving attr and rare at their
                // defaults.
                if (mid != 0)
                {
                    MasterData.Character character = MonoSingleton<DataManager>.instance.GetCharacter(mid);

                    attr = character.attr;
                    rare = character.rare;

                    loaders.iconAsset.AddLoadMasterId(mid);
                }
            }

            if (data.TryGetValue("awake", out value))
            {
                awake = int.Parse(value.ToString());
            }

            if (data.TryGetValue("system", out value))
            {
                // Only 1 marks the entry as system; any other number gives false.
                system = (int.Parse(value.ToString()) == 1);
            }


        }
    }
}
