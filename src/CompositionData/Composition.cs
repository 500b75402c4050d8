/*
 * Builds a composition screen's state from a server dictionary: base character and accessory,
 * material characters, accessories, skill books, items, currency amounts, caps and flags. While
 * parsing, the constructor registers each entry's master id with the matching asset loader, so
 * those icons can be loaded before the lists are shown. The sort methods then rebuild the lists
 * with LINQ and replace each list field with a new List, so callers must read the field again
 * after sorting. The two move methods push awake-4 entries to the end in place, keeping the
 * relative order of both groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CompositionData {
    public class Composition {
        /// <summary>
        /// Set only when an entry's cid string equals base_cid, so it stays null if no material
        /// matches; on duplicate cids the last match wins.
        /// </summary>
        public CharacterIcon.Data baseCharaData;
        /// <summary>
        /// Same rule as baseCharaData, matched on eid against base_eid.
        /// </summary>
        public AccessoryIcon.Data baseAccsData;

        /// <summary>
        /// Reordered and replaced by SortCharacter and moveMAXAwakeCharasToEndOfList; GetMaterial
        /// indexes into it.
        /// </summary>
        public List<Char> materials = new List<Char> ();
        public List<Accessory> accessories = new List<Accessory> ();
        public List<SkillBook> books = new List<SkillBook> ();
        public List<Item> items = new List<Item>();
        /// <summary>
        /// Numeric fields stay 0 when their key is absent from the data.
        /// </summary>
        public int gran;
        public int coin;
        public int userMaxCards;
        public int userMaxAcces;
        public int maxbooks;
        /// <summary>
        /// Never assigned in this class; only baseCharaData is filled from the data.
        /// </summary>
        public Char baseChar;
        public Accessory baseAccs;
        public bool skillsetflg;
        public bool noAwakeTips;
        /// <summary>
        /// Defaults to true, so only an enable_reset value present and not equal to "1" turns it
        /// off.
        /// </summary>
        public bool enableReset = true;
        public string rate_info;

        public Composition( IDictionary<string, object> data, BonusData.Loaders loaders )
        {
            object obj;
            // The "0" defaults mean that when no base id key is sent, only an entry whose own id
            // is the string "0" could become the base.
            var baseCid = "0";
            var baseEid = "0";
            var favCid = "0";
            if( data.TryGetValue( "base_cid", out obj ) )
            {
                baseCid = obj.ToString();
            }

            if( data.TryGetValue( "base_eid", out obj ) )
            {
                baseEid = obj.ToString();
            }

            if ( data.TryGetValue( "favcid", out obj))
            {
                favCid = obj.ToString();
            }

            if( data.TryGetValue( "chars", out obj ) )
            {
                // The value must be an object[]; with any other type the as cast yields null and
                // the foreach throws.
                foreach( var charInfo in obj as object[] )
                {
                    var chara = new Char( charInfo as IDictionary<string, object> );

                    // Characters and skill books both register with iconAsset, while accessories
                    // use accsAsset and items use itemAsset.
                    loaders.iconAsset.AddLoadMasterId( chara.mid );

                    materials.Add( chara );
                    // Comparison is ordinal string equality on the ToString form, so "007" does
                    // not match "7".
                    if(baseCid == chara.cid)
                    {
                        baseCharaData = chara;
                    }
                }
            }

            if( data.TryGetValue( "equips", out obj ) )
            {
                foreach( var equipInfo in obj as object[] )
                {
                    var equip = new Accessory( equipInfo as IDictionary<string, object> );
                    loaders.accsAsset.AddLoadMasterId( equip.mid );
                    accessories.Add( equip );
                    if(baseEid == equip.eid)
                    {
                        baseAccsData = equip;
                    }
                }
            }

            if ( data.TryGetValue( "skillbooks", out obj ) )
            {
                foreach ( var bookInfo in obj as object[] )
                {
                    var book = new SkillBook(bookInfo as IDictionary<string, object>);

                    loaders.iconAsset.AddLoadMasterId( book.mid );

                    books.Add(book);
                }
            }

            if ( data.TryGetValue("items", out obj))
            {
                foreach (var item in obj as object[])
                {
                    var info = new Item( item as IDictionary<string, object> );

                    // Items register with a fixed ITEM category and 0 as the second argument,
                    // unlike the other loaders, which take only the master id.
                    loaders.itemAsset.AddLoadMasterId( BonusData.ITEMCATEGORY.ITEM, 0, info.mid);

                    items.Add(info);
                }
            }

            if ( data.TryGetValue( "gran", out obj ) )
            {
                // int.Parse throws a FormatException on a non-numeric value, which aborts the rest
                // of the constructor.
                gran = int.Parse( obj.ToString() );
            }

            if( data.TryGetValue( "coin", out obj ) )
            {
                coin = int.Parse( obj.ToString() );
            }

            if( data.TryGetValue( "maxcards", out obj ) )
            {
                userMaxCards = int.Parse( obj.ToString() );
            }

            if( data.TryGetValue( "maxequips", out obj ) )
            {
                userMaxAcces = int.Parse( obj.ToString() );
            }

            if ( data.TryGetValue( "maxskills", out obj))
            {
                maxbooks = int.Parse( obj.ToString() );
            }

            if( data.TryGetValue("skillsetflg", out obj))
            {
                // Only the exact integer 1 gives true, so "2" is false, while a non-numeric value
                // throws.
                skillsetflg = int.Parse(obj.ToString()) == 1;
            }

            if (data.TryGetValue("noawaketips", out obj))
            {
                noAwakeTips = int.Parse(obj.ToString()) == 1;
            }

            if (data.TryGetValue("enable_reset", out obj))
            {
                // Unlike the flags above, this is a plain string comparison, so a non-numeric
                // value gives false instead of throwing.
                enableReset = obj.ToString() == "1";
            }

            if (data.TryGetValue("rate_info", out obj))
            {
                rate_info = obj.ToString();
            }
        }

        /// <summary>
        /// Any exception from the indexer, such as a negative or too-large idx, is swallowed and
        /// returned as null, so callers must check for null instead of bounds.
        /// </summary>
        public Char GetMaterial( int idx )
        {
            try
            {
                return materials[idx];
            }
            catch
            {
                return null;
            }
        }

        public void SortCharacter( SortMenu.Result result )
        {
            // The query is lazy. The type key comes from DataManager's master record for each mid
            // and is only looked up when ToList runs in a case below. Type descending is always
            // the outer grouping, so the user's choice only orders entries within a type.
            var materialList = materials.OrderByDescending( ( c ) => { return MonoSingleton<DataManager>.instance.GetCharacter( c.mid ).type; } );
            // A sortType with no case here leaves materials untouched.
            switch( result.sortType )
            {
            case SortMenu.TYPE.RARE:
                // Example: two characters of the same type with rare 5 and 3 under ASC come out 3
                // then 5. Equal rarity falls back to mid, level and id, all descending.
                materials = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? materialList.ThenBy( ( c ) => { return c.rare; } ) : materialList.ThenByDescending( ( c ) => { return c.rare; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.LEVEL:
                // Level is already the chosen key, so the tie-breakers skip it and go straight
                // from mid to id.
                materials = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? materialList.ThenBy( ( c ) => { return c.level; } ) : materialList.ThenByDescending( ( c ) => { return c.level; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.HP:
                materials = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? materialList.ThenBy( ( c ) => { return c.hp; } ) : materialList.ThenByDescending( ( c ) => { return c.hp; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.OFFENSE:
                materials = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? materialList.ThenBy( ( c ) => { return c.offense; } ) : materialList.ThenByDescending( ( c ) => { return c.offense; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.DEFENSE:
                materials = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? materialList.ThenBy( ( c ) => { return c.defense; } ) : materialList.ThenByDescending( ( c ) => { return c.defense; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.AGILITY:
                materials = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? materialList.ThenBy( ( c ) => { return c.agility; } ) : materialList.ThenByDescending( ( c ) => { return c.agility; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.AWAKE:
                materials = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? materialList.ThenBy( ( c ) => { return c.awake; } ) : materialList.ThenByDescending( ( c ) => { return c.awake; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.CREATED:
                // All the remaining cases follow the RARE pattern, swapping in their own field as
                // the key chosen by the user.
                materials = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? materialList.ThenBy( ( c ) => { return c.created; } ) : materialList.ThenByDescending( ( c ) => { return c.created; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.NAME:
                materials = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? materialList.ThenBy( ( c ) => { return c.name; } ) : materialList.ThenByDescending( ( c ) => { return c.name; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            }
        }

        public void SortAccessory( SortMenu.Result result )
        {
            // Unlike SortCharacter, the grouping type is read from the accessory itself with no
            // DataManager lookup.
            var accessoryList = accessories.OrderByDescending( ( c ) => { return c.type; } );
            switch( result.sortType )
            {
            case SortMenu.TYPE.RARE:
                accessories = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? accessoryList.ThenBy( ( c ) => { return c.rare; } ) : accessoryList.ThenByDescending( ( c ) => { return c.rare; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.LEVEL:
                // As in SortCharacter, the level case drops level from the tie-breakers.
                accessories = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? accessoryList.ThenBy( ( c ) => { return c.level; } ) : accessoryList.ThenByDescending( ( c ) => { return c.level; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.HP:
                accessories = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? accessoryList.ThenBy( ( c ) => { return c.hp; } ) : accessoryList.ThenByDescending( ( c ) => { return c.hp; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.OFFENSE:
                accessories = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? accessoryList.ThenBy( ( c ) => { return c.offense; } ) : accessoryList.ThenByDescending( ( c ) => { return c.offense; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.DEFENSE:
                accessories = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? accessoryList.ThenBy( ( c ) => { return c.defense; } ) : accessoryList.ThenByDescending( ( c ) => { return c.defense; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.AGILITY:
                accessories = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? accessoryList.ThenBy( ( c ) => { return c.agility; } ) : accessoryList.ThenByDescending( ( c ) => { return c.agility; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.AWAKE:
                accessories = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? accessoryList.ThenBy( ( c ) => { return c.awake; } ) : accessoryList.ThenByDescending( ( c ) => { return c.awake; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.CREATED:
                accessories = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? accessoryList.ThenBy( ( c ) => { return c.created; } ) : accessoryList.ThenByDescending( ( c ) => { return c.created; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            case SortMenu.TYPE.NAME:
                accessories = ( ( result.orderType == SortMenu.ORDER_TYPE.ASC ) ? accessoryList.ThenBy( ( c ) => { return c.name; } ) : accessoryList.ThenByDescending( ( c ) => { return c.name; } ) ).ThenByDescending( ( c ) => { return c.mid; } ).ThenByDescending( ( c ) => { return c.level; } ).ThenByDescending( ( c ) => { return c.id; } ).ToList();
                break;
            }
        }

        public void SortBook( SortMenu.Result result)
        {
            // Books are not grouped by type. SKILL sorts by skillid and every other bookType falls
            // to rarity, with mid descending as the only tie-breaker.
            switch (result.bookType)
            {
                case SortMenu.BOO_KTYPE.SKILL:
                    books = (result.orderType == SortMenu.ORDER_TYPE.ASC ? books.OrderBy(b => b.skillid) : books.OrderByDescending(b => b.skillid))
                        .ThenByDescending(b => b.mid)
                        .ToList();
                    break;

                default:
                    books = (result.orderType == SortMenu.ORDER_TYPE.ASC ? books.OrderBy(b => b.rare) : books.OrderByDescending(b => b.rare))
                        .ThenByDescending(b => b.mid)
                        .ToList();
                    break;
            }
        }

        public void SortItem(SortMenu.Result result)
        {
            
        }

        /// <summary>
        /// 最大突破のキャラを一番最後に移動させるためのメソッド
        /// </summary>
        public void moveMAXAwakeCharasToEndOfList()
        {
            // charaList is the same List object as materials, so the RemoveAll and AddRange below
            // mutate materials in place, and the later assignment does not change the reference.
            var charaList = this.materials;
            // Only awake values equal to 4 move; values above 4 stay where they are.
            var MAX_AWAKE_COUNT = 4;
            // FindAll and RemoveAll both keep list order. Calling this after a sort therefore
            // keeps the sorted order inside both groups; for example, awake values [4,1,4,2]
            // become [1,2,4,4].
            var result = charaList.FindAll(delegate (Char chara) { return chara.awake == MAX_AWAKE_COUNT; });
            // When nothing matches, the list is left untouched.
            if (result.Count > 0)
            {
                charaList.RemoveAll(delegate (Char chara) { return chara.awake == MAX_AWAKE_COUNT; });
                charaList.AddRange(result);
                this.materials = charaList;
            }

        }

        /// <summary>
        /// 最大突破のアクセサリを一番最後に移動させるためのメソッド
        /// </summary>
        public void moveMAXAwakeAccesToEndOfList()
        {
            // Works like moveMAXAwakeCharasToEndOfList but on accessories. The list is mutated in
            // place, and awake 4 entries move to the end in their existing order.
            var accesList = this.accessories;
            var MAX_AWAKE_COUNT = 4;
            var result = accesList.FindAll(delegate (Accessory acces) { return acces.awake == MAX_AWAKE_COUNT; });
            // When no accessory has awake 4, accessories is left as is.
            if (result.Count > 0)
            {
                accesList.RemoveAll(delegate (Accessory acces) { return acces.awake == MAX_AWAKE_COUNT; });
                accesList.AddRange(result);
                this.accessories = accesList;
            }

        }

    }
}
