/*
 * Builds one row of a guild tournament results list: a nested Data class turns a server dictionary
 * into display values, and Init pushes those values into the row's icon and labels. Data is built
 * first, once per ranker, and queues item illustration assets on the shared loader. Init runs
 * later, possibly many times on the same row as the list reuses it, so it reads only from the Data
 * it is given. The row keeps the last Data so its tap handler opens the profile of whichever
 * ranker it currently shows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Guild
{
    public class GuildTournamentRankerPrefab : MonoBehaviour
    {
        [SerializeField] private CharacterIconBase rankerIcon;
        [SerializeField] private UILabel tournamentName;
        [SerializeField] private UILabel rankerName;
        [SerializeField] private UILabel rankerRank;
        [SerializeField] private UILabel rankerPoint;
        [SerializeField] private UITable rewardTable;
        [SerializeField] private MultiTypeIcon rewardIcon;
        [SerializeField] private UILabel rewardNum;

        /// <summary>
        /// Last Data passed to Init; the icon tap handler reads this field at tap time rather than
        /// capturing the argument.
        /// </summary>
        private GuildTournamentRankerPrefab.Data data;

        public void Init(BonusData.Loaders loaders, GuildTournamentRankerPrefab.Data data)
        {
            this.data = data;
            rankerIcon.Init(data.rankerData, loaders.iconAsset, null);
            // Assigning the callback instead of adding to it replaces the handler from any earlier
            // Init on a reused row, so a tap opens only the current ranker's profile, passing the
            // uid as a string.
            rankerIcon.onClickCallback = delegate {
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, this.data.rankerUid.ToString());
            };
            // Only the first reward is shown; an empty rewards list makes this index throw, so
            // Data must have received at least one entry in "bonus_list".
            BonusData.Item rewards = data.rewards[0];
            rewardIcon.Init(loaders, rewards, false);
            rewardIcon.AddOnTapToShowDetail(false);
            rewardNum.text = Localization.Format("GLD_TNM_REWARD_FORMAT", rewards.num);
            tournamentName.text = data.tournamentName;
            rankerName.text = data.rankerName;
            rankerRank.text = Localization.Format("CMN_RANK_UNIT_FORMAT", data.rankerRank);
            rankerPoint.text = data.rankerPointDetail;
        }

        public class Data
        {
            public int sort;
            public string tournamentName;
            public long rankerUid;
            public string rankerName;
            public int rankerRank;
            public string rankerPointDetail;
            public CharacterIconBase.Data rankerData;
            public List<BonusData.Item> rewards = new List<BonusData.Item>();

            /// <summary>
            /// Every key is optional: a missing key leaves the field at its default (0, null, or an
            /// empty rankerData), while a present numeric key that does not parse makes int.Parse
            /// or long.Parse throw.
            /// </summary>
            public Data(BonusData.Loaders loaders, IDictionary<string, object> data)
            {
                rankerData = new CharacterIconBase.Data();
                object obj;
                if (data.TryGetValue("sort", out obj))
                {
                    sort = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("cid", out obj))
                {
                    rankerData.cid = obj.ToString();
                }
                if (data.TryGetValue("mid", out obj))
                {
                    rankerData.mid = long.Parse(obj.ToString());
                    // The character's attribute comes from master data looked up by mid, not from
                    // the server dictionary.
                    MasterData.Character character = MonoSingleton<DataManager>.instance.GetCharacter(rankerData.mid);
                    rankerData.attr = character.attr;
                }
                if (data.TryGetValue("rare", out obj))
                {
                    rankerData.rare = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("awake", out obj))
                {
                    rankerData.awake = int.Parse(obj.ToString());
                }
                string area = string.Empty;
                int count = 0;
                if (data.TryGetValue("area", out obj))
                {
                    area = obj.ToString();
                }
                if (data.TryGetValue("count", out obj))
                {
                    count = int.Parse(obj.ToString());
                }
                // Formatted even when "area" or "count" is missing, using an empty area and "0".
                tournamentName = Localization.Format("GLD_TNM_COUNT_FORMAT", area, count.ToString());
                if (data.TryGetValue("uid", out obj))
                {
                    rankerUid = long.Parse(obj.ToString());
                }
                if (data.TryGetValue("username", out obj))
                {
                    rankerName = obj.ToString();
                }
                if (data.TryGetValue("rank", out obj))
                {
                    rankerRank = int.Parse(obj.ToString());
                }
                int rankerPoint = 0;
                string pointUnit = string.Empty;
                string pointType = string.Empty;
                if (data.TryGetValue("type", out obj))
                {
                    pointType = obj.ToString();
                }
                if (data.TryGetValue("point", out obj))
                {
                    rankerPoint = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("unit", out obj))
                {
                    pointUnit = obj.ToString();
                }
                // Type, a space, then point and unit with no gap: type "Score", point 1200 and
                // unit "pt" give "Score 1200pt", and with every key missing the result is " 0".
                rankerPointDetail = string.Format("{0} {1}{2}", pointType, rankerPoint, pointUnit);
                if (data.TryGetValue("bonus_list", out obj))
                {
                    // Entries are expected as an object array of dictionaries, each becoming one
                    // BonusData.Item in server order.
                    foreach (object pick in obj as object[])
                    {
                        rewards.Add(new BonusData.Item(loaders, pick as IDictionary<string, object>));
                    }
                }
                // Only item-category rewards queue an "item_illust/{mid}" path on the shared
                // loader; other categories queue nothing here.
                foreach (BonusData.Item reward in rewards.Where((BonusData.Item r) => r.category == BonusData.ITEMCATEGORY.ITEM))
                {
                    loaders.loader.Add(string.Format("item_illust/{0}", reward.mid));
                }
            }
        }
    }
}
