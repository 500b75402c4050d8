/*
 * Holds the data objects parsed from server dictionaries. Item combines server fields with the
 * master record for its mid and registers its icon for loading; a null dictionary instead builds a
 * coin entry from player data. SendUser fills recipient fields and the inherited icon fields.
 * Values are parsed from ToString, and absent keys leave field defaults.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ItemList {
	public class ItemListData {
		//アイテムデータ
		internal class Item {
			/// <summary>
			/// Keys the master data, the icon and the "item_illust/&lt;mid&gt;" bundle; the coin
			/// entry uses -1.
			/// </summary>
			internal readonly long     mid;
			internal readonly int      type;
			internal readonly int      sort;
			internal readonly string   info;
			internal readonly string   desc;
			internal readonly int      ef_val;
			internal readonly bool     is_coin;
			internal readonly bool     is_gift;
			internal readonly string   announceUrl;
			internal          string   name;
			/// <summary>
			/// num and is_enable are writable because ItemList overwrites them after a use.
			/// </summary>
			internal          int      num;
			internal          bool     is_enable;

			//コイン量表示用
			internal Item(BonusData.Loaders loaders, IDictionary<string, object> data) {
				// A null dictionary produces the coin entry rather than an item.
				if(data != null) {
					object val;
					// Without "mid", mid stays 0 and type, sort, name, info and desc keep their
					// defaults.
					if(data.TryGetValue("mid", out val)) {
						mid = long.Parse(val.ToString());
						MasterData.Item masterData = MonoSingleton<DataManager>.instance.getItemData(mid);
						type = masterData.type;
						sort = masterData.sort;
						name = masterData.name;
						info = masterData.info;
						desc = masterData.desc;
					}
					if(data.TryGetValue("num", out val)) {
						num = int.Parse(val.ToString());
					}
					if(data.TryGetValue("ef_val", out val)) {
						ef_val = int.Parse(val.ToString());
					}
					if(data.TryGetValue("is_enable", out val)) {
						// Only 1 maps to true; any other integer gives false.
						is_enable = int.Parse(val.ToString()) == 1;
					}
					if(data.TryGetValue("is_gift", out val)) {
						is_gift = int.Parse(val.ToString()) == 1;
					}
					if(data.TryGetValue("url", out val)) {
						announceUrl = val.ToString();
					}
					is_coin = false;
					// Registers this mid under the ITEM category with loaders.itemAsset, the same
					// asset set later handed to ItemIcon.Init.
					loaders.itemAsset.AddLoadMasterId(BonusData.ITEMCATEGORY.ITEM, 0, (int)mid);
				} else {
					mid         = -1;
					// For coins, num shows coins held and ef_val the quest point maximum, so the
					// confirm view shows points rising up to the cap.
					num         = MonoSingleton<DataManager>.instance.playerData.coin;
					ef_val      = MonoSingleton<DataManager>.instance.playerData.qptmax;
					//とりあえず100コイン以上持っていれば回復できるようにする
					is_enable   = MonoSingleton<DataManager>.instance.playerData.coin >= 100;
					is_coin     = true;
					loaders.itemAsset.AddLoadMasterId(BonusData.ITEMCATEGORY.COIN, 0, 0);
				}
			}
		}

		//送付先候補のユーザー
		public class SendUser : CharacterIconBase.Data {
			/// <summary>
			/// Starting from empty strings keeps absent keys from leaving null names in the gift
			/// messages.
			/// </summary>
			internal readonly string uid  = string.Empty;
			internal readonly string name = string.Empty;
			internal readonly int    level;
			internal readonly int    title1;
			internal readonly int    title2;
			internal readonly int    relation;
			internal readonly long   lastplay;

			public SendUser(IDictionary<string, object> data) {
				// With null data every field keeps its default.
				if(data == null) { return; }
				object val;
				if(data.TryGetValue("uid", out val)) {
					uid = val.ToString();
				}
				if(data.TryGetValue("name", out val)) {
					name = val.ToString();
				}
				if(data.TryGetValue("level", out val)) {
					level = int.Parse(val.ToString());
				}
				if(data.TryGetValue("title1", out val)) {
					title1 = int.Parse(val.ToString());
				}
				if(data.TryGetValue("title2", out val)) {
					title2 = int.Parse(val.ToString());
				}
				if(data.TryGetValue("cid", out val)) {
					// cid, mid, attr, rare and awake are assigned here but declared in
					// CharacterIconBase.Data.
					cid = val.ToString();
				}
				if(data.TryGetValue("mid", out val)) {
					mid = long.Parse(val.ToString());
				}
				if(data.TryGetValue("attr", out val)) {
					attr = int.Parse(val.ToString());
				}
				if(data.TryGetValue("rare", out val)) {
					rare = int.Parse(val.ToString());
				}
				if(data.TryGetValue("awake", out val)) {
					awake = int.Parse(val.ToString());
				}
				if(data.TryGetValue("relation", out val)) {
					relation = int.Parse(val.ToString());
				}
				if(data.TryGetValue("lastplay", out val)) {
					// ItemSelectUserPopup sorts recipients on this, largest first.
					lastplay = long.Parse(val.ToString());
				}
			}
		}
	}
}
