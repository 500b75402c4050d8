/*
 * Parses the guild battle item responses: BattleItem lists the usable items, each as an ItemInfo
 * with category, type, master id, stock count and its master data, and BattleItemUse returns the
 * party state after an item is used. The item popup sends category, type and mid back when using
 * an item.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
    public class ItemInfo
    {
        /// <summary>
        /// ITEM is the default when the response omits "category"; otherwise the integer value is
        /// cast to the enum.
        /// </summary>
        public BonusData.ITEMCATEGORY   category    = BonusData.ITEMCATEGORY.ITEM;
        public int                      type;
        public int                      mid;
        /// <summary>
        /// Stock count; the item popup only sends a use request when it is above 0.
        /// </summary>
        public int                      num;
        public MasterData.Item          master;
        /// <summary>
        /// Not set by this constructor.
        /// </summary>
        public IUpdate                  item;

        public ItemInfo(IDictionary<string, object> data)
        {
            if (data == null)
                return;
            object _val;
            if (data.TryGetValue("category", out _val))
                category = (BonusData.ITEMCATEGORY)int.Parse(_val.ToString());
            if (data.TryGetValue("type", out _val))
                type = int.Parse(_val.ToString());
            if (data.TryGetValue("mid", out _val))
                mid = int.Parse(_val.ToString());
            if (data.TryGetValue("num", out _val))
                num = int.Parse(_val.ToString());
            // The master lookup runs even when "mid" was absent, in which case it is made with 0.
            master = MonoSingleton<DataManager>.instance.getItemData(mid);
        }
    }

    public class BattleItem
    {
        public int                  rcode;
        public List<ItemInfo>       items   = new List<ItemInfo>();

        public BattleItem(IDictionary<string, object> data)
        {
            if (data == null)
                return;
            object _val;
            if (data.TryGetValue("rcode", out _val))
                rcode = int.Parse(_val.ToString());
            if (data.TryGetValue("items", out _val))
            {
                foreach (object _o in (_val as object[]))
                    items.Add(new ItemInfo(_o as IDictionary<string, object>));
            }
        }
    }

    public class BattleItemUse
    {
        public int                  rcode;
        /// <summary>
        /// One PartyInfo per element of "party"; the item popup copies this list into the parent's
        /// guild status.
        /// </summary>
        public List<PartyInfo>      party   = new List<PartyInfo>();

        public BattleItemUse(IDictionary<string, object> data)
        {
            if (data == null)
                return;
            object _val;
            if (data.TryGetValue("rcode", out _val))
                rcode = int.Parse(_val.ToString());
            if (data.TryGetValue("party", out _val))
            {
                foreach (object _o in (_val as object[]))
                    party.Add(new PartyInfo(_o as IDictionary<string, object>));
            }
        }
    }
}
