/*
 * Builds the player's accessory list from a decoded server dictionary and reorders it for the sort
 * menu. The constructor reads the "equipments" array into Accessory objects and registers each
 * master id with the icon asset as it goes. It also reads the "maxequipments" capacity. Sort
 * replaces acceList with a newly ordered list. Code holding the old list reference will not see
 * the new order, and Add and ClearAll act on whichever list is current.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace  CompositionData
{
   public class AccessoryList
        {
            /// <summary>
            /// Capacity parsed from "maxequipments"; it stays 0 when that key is absent, and
            /// ClearAll does not reset it.
            /// </summary>
            public int maxAccs = 0;
            public List<Accessory> acceList = new List<Accessory>();

            /// <summary>
            /// Throws if "equipments" holds anything other than an object array of dictionaries, or
            /// if a price or capacity value does not parse as an integer.
            /// </summary>
            public AccessoryList(IDictionary<string, object> data, AccessoryIconAsset iconAsset)
            {
                object obj;

                if (data.TryGetValue("equipments", out obj))
                {
                    foreach (object elem in obj as object[])
                    {
                        IDictionary<string, object> iData = elem as IDictionary<string, object>;
                        var acce = new Accessory(iData);

                        // Price is optional per element; when the key is missing, acce.price keeps
                        // whatever value the Accessory constructor gave it.
                        object priceObj = null;
                        if (iData.TryGetValue("price", out priceObj))
                        {
                            acce.price = int.Parse(priceObj.ToString());
                        }
                        // Queues the icon for this master id on the shared asset; the asset is not
                        // loaded here, so the caller must trigger loading later.
                        iconAsset.AddLoadMasterId(acce.mid);
                        acceList.Add(acce);
                    }
                }

                if (data.TryGetValue("maxequipments", out obj))
                {
                    maxAccs = int.Parse(obj.ToString());
                }
            }

            /// <summary>
            /// Empties the list only; maxAccs and icons already queued on the icon asset are left
            /// as they were.
            /// </summary>
            public void ClearAll()
            {
                acceList.Clear();
            }

            /// <summary>
            /// Unlike the constructor, this appends without registering the accessory's icon with
            /// any asset.
            /// </summary>
            public void Add(Accessory data)
            {
                acceList.Add(data);
            }

            /// <summary>
            /// Every case sorts on one primary key in the chosen direction, then breaks ties by
            /// mid, level and id, all descending regardless of direction. Example: two items with
            /// rare 3 and mids 10 and 12 put mid 12 first under both ascending and descending rare.
            /// Sort types with no case leave the list unchanged. OrderBy is stable, so fully tied
            /// items keep their previous relative order.
            /// </summary>
            public void Sort(SortMenu.Result result)
            {
                switch (result.sortType)
                {

                    case SortMenu.TYPE.RARE:
                        {
                            // A ternary picks OrderBy or OrderByDescending so that both branches
                            // share the same ThenBy chain; ToList materialises the result into a
                            // new list object.
                            this.acceList = (
                               result.orderType == SortMenu.ORDER_TYPE.ASC ?
                                    (this.acceList
                                    .OrderBy(c => c.rare))
                                :
                                    (this.acceList
                                    .OrderByDescending(c => c.rare))
                            )
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                        }
                        break;

                    case SortMenu.TYPE.LEVEL:
                        {
                            // Level is the primary key here, so it is left out of the
                            // tie-breakers, which are mid then id.
                            this.acceList = (
                               result.orderType == SortMenu.ORDER_TYPE.ASC ?
                                    (this.acceList
                                    .OrderBy(c => c.level))
                                :
                                    (this.acceList
                                    .OrderByDescending(c => c.level))
                            )
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                        }
                        break;

                    case SortMenu.TYPE.HP:
                        {
                            this.acceList = (
                               result.orderType == SortMenu.ORDER_TYPE.ASC ?
                                    (this.acceList
                                    .OrderBy(c => c.hp))
                                :
                                    (this.acceList
                                    .OrderByDescending(c => c.hp))
                            )
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                        }
                        break;

                    case SortMenu.TYPE.OFFENSE:
                        {
                            this.acceList = (
                               result.orderType == SortMenu.ORDER_TYPE.ASC ?
                                    (this.acceList
                                    .OrderBy(c => c.offense))
                                :
                                    (this.acceList
                                    .OrderByDescending(c => c.offense))
                            )
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                        }
                        break;

                    case SortMenu.TYPE.DEFENSE:
                        {
                            this.acceList = (
                               result.orderType == SortMenu.ORDER_TYPE.ASC ?
                                    (this.acceList
                                    .OrderBy(c => c.defense))
                                :
                                    (this.acceList
                                    .OrderByDescending(c => c.defense))
                            )
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                        }
                        break;

                    case SortMenu.TYPE.AGILITY:
                        {
                            this.acceList = (
                               result.orderType == SortMenu.ORDER_TYPE.ASC ?
                                    (this.acceList
                                    .OrderBy(c => c.agility))
                                :
                                    (this.acceList
                                    .OrderByDescending(c => c.agility))
                            )
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                        }
                        break;

                    case SortMenu.TYPE.AWAKE:
                        {
                            this.acceList = (
                               result.orderType == SortMenu.ORDER_TYPE.ASC ?
                                    (this.acceList
                                    .OrderBy(c => c.awake))
                                :
                                    (this.acceList
                                    .OrderByDescending(c => c.awake))
                            )
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                        }
                        break;

                    case SortMenu.TYPE.CREATED:
                        {
                            // The created value is compared with its type's default comparer, so
                            // ascending puts the smallest created value first.
                            this.acceList = (
                               result.orderType == SortMenu.ORDER_TYPE.ASC ?
                                    (this.acceList
                                    .OrderBy(c => c.created))
                                :
                                    (this.acceList
                                    .OrderByDescending(c => c.created))
                            )
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                        }
                        break;

                    case SortMenu.TYPE.NAME:
                        {
                            // Names are compared with the default string comparer, which is
                            // culture-sensitive rather than ordinal.
                            this.acceList = (
                               result.orderType == SortMenu.ORDER_TYPE.ASC ?
                                    (this.acceList
                                    .OrderBy(c => c.name))
                                :
                                    (this.acceList
                                    .OrderByDescending(c => c.name))
                            )
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                        }
                        break;
                }
            }

        }
}
