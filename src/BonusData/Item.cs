/*
 * Holds one bonus item read from a string-keyed dictionary and queues its asset for loading by
 * category. The dictionary constructor reads each key only if it is present, parsing numbers from
 * the value's text. Given loaders, it then calls AddAssets: cards go to the icon loader, equipment
 * goes to the accessory loader, and any other category goes to the item loader with category, type
 * and id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace BonusData
{
    public class Item
    {
        public ITEMCATEGORY category;
        public int type;
        public long mid;
        public int num;
        public string name;
        public string comment;
        public ITEMOPEN open = ITEMOPEN.NORMAL;
        public int rarity;
        public int skillid;
        public int skill_rare;
        public bool announce_flg;

        public Item()
        {
        }
        public Item(Loaders loaders, IDictionary<string, object> data)
        {
            if (data != null)
            {
                object o;
                // Absent keys keep their defaults, e.g. open stays NORMAL. A present key whose
                // text is not a number makes int.Parse throw FormatException.
                if (data.TryGetValue("category", out o)) { category = (ITEMCATEGORY)int.Parse(o.ToString()); }
                if (data.TryGetValue("type", out o)) { type = int.Parse(o.ToString()); }
                if (data.TryGetValue("mid", out o)) { mid = long.Parse(o.ToString()); }
                if (data.TryGetValue("num", out o)) { num = int.Parse(o.ToString()); }
                if (data.TryGetValue("name", out o)) { name = o.ToString(); }
                if (data.TryGetValue("comment", out o)) { comment = o.ToString(); }
                if (data.TryGetValue("rarity", out o)) { rarity = int.Parse(o.ToString()); }
                if (data.TryGetValue("open", out o)) { open = (ITEMOPEN)int.Parse(o.ToString()); }
                if (data.TryGetValue("skillid", out o)) { skillid = int.Parse(o.ToString()); }
                if (data.TryGetValue("skill_rare", out o)) { skill_rare = int.Parse(o.ToString()); }
                // Only the value 1 gives true; 0, 2 or any other number gives false.
                if (data.TryGetValue("announce_flg", out o)) { announce_flg = int.Parse(o.ToString()) == 1; }
            }
            // Without loaders, only the fields are filled, and AddAssets can be called later.
            if (loaders != null)
            {
                AddAssets(loaders);
            }
        }
        /// <summary>
        /// The CARD and EQUIPMENT branches dereference loaders directly, so loaders must be
        /// non-null; itemAsset may be null and is then skipped.
        /// </summary>
        public void AddAssets(Loaders loaders)
        {
            if (category == ITEMCATEGORY.CARD)
            {
                loaders.iconAsset.AddLoadMasterId(mid);
            }
            else if (category == ITEMCATEGORY.EQUIPMENT)
            {
                loaders.accsAsset.AddLoadMasterId(mid);
            }
            else if (loaders != null)
            {
                if (loaders.itemAsset != null)
                { // item
                    // mid is cast from long to int, so an id outside int range loses its high bits
                    // in the default unchecked context.
                    loaders.itemAsset.AddLoadMasterId(category, type, (int)mid);
                }
            }
        }
    }
}
