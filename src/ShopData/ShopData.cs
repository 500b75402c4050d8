/*
 * Models shop entries parsed from server dictionaries. In LineupItem every key is optional, and
 * numbers are parsed from their text form. LineupItem queues an illustration bundle for item icons
 * and falls back to a localized price name chosen by shop type. StoneLineupItem reads alternate
 * keys and matches a store product, HistoryItem reads past trades with sorted costs, and Utility
 * classifies shop types.
 */
using System.Collections.Generic;
using System.Linq;
using Commons;
using UnityEngine.Purchasing;

namespace ShopData
{
	public class LineupItem
	{
		internal enum PlateType
		{
			NORMAL = 0,
			RAINBOW = 1
		}

		public class ItemInfo : BonusData.Item
		{
			/// <summary>
			/// Owned count read from "own"; it stays 0 when the key is absent.
			/// </summary>
			public int own;

			public ItemInfo(BonusData.Loaders loaders, IDictionary<string, object> data)
				: base(loaders, data)
			{
				if (data.TryGetValue("own", out var value))
				{
					own = int.Parse(value.ToString());
				}
			}
		}

		internal class TradeCost
		{
			/// <summary>
			/// Each field stays 0 when its key is missing.
			/// </summary>
			internal BonusData.ITEMCATEGORY category;

			internal long mid;

			internal int num;

			internal int sort;

			internal TradeCost(IDictionary<string, object> data)
			{
				if (data.TryGetValue("category", out var value))
				{
					category = (BonusData.ITEMCATEGORY)int.Parse(value.ToString());
				}
				if (data.TryGetValue("mid", out value))
				{
					mid = long.Parse(value.ToString());
				}
				if (data.TryGetValue("num", out value))
				{
					num = int.Parse(value.ToString());
				}
				if (data.TryGetValue("sort", out value))
				{
					sort = int.Parse(value.ToString());
				}
			}
		}

		public string shopId;

		/// <summary>
		/// A value of 0 means a single item; any other value opens the set confirm popup in the
		/// shop screen.
		/// </summary>
		public int setflg;

		public BonusData.ITEMCATEGORY tradeType;

		public int tradePrice;

		public int tradeId;

		public string name;

		public string info;

		/// <summary>
		/// A value of 0 or less means unlimited for the sold-out check.
		/// </summary>
		public int limit;

		public int tradeCount;

		public List<ItemInfo> itemList;

		public BonusData.Item iconData;

		internal readonly PlateType plateType;

		public bool isSale;

		public bool isNew;

		public bool isFirstPressLimited;

		public bool isSoldOut;

		public int evid;

		/// <summary>
		/// Sent as trade_num on purchase only when nonzero.
		/// </summary>
		public int itemCount;

		public string endtime = string.Empty;

		public string priceName = string.Empty;

		public string priceIconUrl = string.Empty;

		internal List<TradeCost> costs = new List<TradeCost>();

		public LineupItem()
		{
			itemList = new List<ItemInfo>();
		}

		/// <summary>
		/// shopType is used only to pick a default price name when the data gives none.
		/// </summary>
		public LineupItem(BonusData.Loaders loaders, IDictionary<string, object> data, SHOPTYPE shopType)
		{
			itemList = new List<ItemInfo>();
			object value;
			if (data.TryGetValue("shop_id", out value))
			{
				shopId = value.ToString();
			}
			if (data.TryGetValue("icondata", out value))
			{
				iconData = new BonusData.Item(loaders, value as IDictionary<string, object>);
				if (iconData.category == BonusData.ITEMCATEGORY.ITEM)
				{
					// Queued on the shared loader, so it loads with the caller's next Load.
					loaders.loader.Add(string.Format("item_illust/{0}", iconData.mid));
				}
			}
			if (data.TryGetValue("setflg", out value))
			{
				setflg = int.Parse(value.ToString());
			}
			if (data.TryGetValue("trade_type", out value))
			{
				tradeType = (BonusData.ITEMCATEGORY)int.Parse(value.ToString());
			}
			if (data.TryGetValue("trade_price", out value))
			{
				tradePrice = int.Parse(value.ToString());
			}
			if (data.TryGetValue("trade_id", out value))
			{
				tradeId = int.Parse(value.ToString());
			}
			costs.Clear();
			if (data.TryGetValue("costs", out value))
			{
				// Costs are sorted ascending by sort; OrderBy is stable, so equal keys keep their
				// server order.
				costs.AddRange((from c in (value as object[]).Select((object c) => new TradeCost(c as IDictionary<string, object>))
					orderby c.sort
					select c).ToList());
			}
			if (data.TryGetValue("name", out value))
			{
				name = value.ToString();
			}
			if (data.TryGetValue("info", out value))
			{
				info = value.ToString();
			}
			if (data.TryGetValue("limit", out value))
			{
				limit = int.Parse(value.ToString());
			}
			if (data.TryGetValue("endtime", out value))
			{
				// An empty endtime stays empty; otherwise it is wrapped in the localized "until"
				// format.
				endtime = ((value.ToString().Length != 0) ? Localization.Format("CMN_UNTIL_FORMAT", value.ToString()) : string.Empty);
			}
			if (data.TryGetValue("saleicon", out value))
			{
				// Exactly one flag is set for values 1 to 3; for example, 2 sets only isNew, and
				// any other value clears all three.
				isSale = (isNew = (isFirstPressLimited = false));
				int num = int.Parse(value.ToString());
				isSale = num == 1;
				isNew = num == 2;
				isFirstPressLimited = num == 3;
			}
			if (data.TryGetValue("sp_plate", out value))
			{
				plateType = (PlateType)int.Parse(value.ToString());
			}
			if (data.TryGetValue("trade_count", out value))
			{
				tradeCount = int.Parse(value.ToString());
			}
			if (data.TryGetValue("event_price_name", out value))
			{
				priceName = value.ToString();
			}
			if (data.TryGetValue("event_price_icon", out value))
			{
				priceIconUrl = value.ToString();
			}
			if (data.TryGetValue("evid", out value))
			{
				evid = int.Parse(value.ToString());
			}
			// For example, limit 5 with tradeCount 5 is sold out, while limit 0 is never sold out.
			isSoldOut = limit > 0 && limit <= tradeCount;
			if (data.TryGetValue("itemlist", out value))
			{
				object[] array = value as object[];
				object[] array2 = array;
				foreach (object obj2 in array2)
				{
					itemList.Add(new ItemInfo(loaders, obj2 as IDictionary<string, object>));
				}
			}
			// A server-given price name wins; the switch runs only when it is empty, and types not
			// listed, such as COIN, keep it empty.
			if (!string.IsNullOrEmpty(priceName))
			{
				return;
			}
			switch (shopType)
			{
			case SHOPTYPE.ITEM:
			case SHOPTYPE.PACK:
			case SHOPTYPE.DARKNESS:
				priceName = Localization.Get("CMN_COIN");
				break;
			case SHOPTYPE.GEM:
				priceName = Localization.Get("CMN_DRAGON_SOUL");
				break;
			case SHOPTYPE.MAGIC_ORE:
				priceName = Localization.Get("CMN_MAGIC_RAW_STONE");
				break;
			case SHOPTYPE.MEDAL:
				priceName = Localization.Get("CMN_MEDAL");
				break;
			case SHOPTYPE.PIECE:
				priceName = Localization.Get("CMN_PIECE");
				break;
			}
		}

		/// <summary>
		/// Only fills an empty URL. For example, with format "x/{0}", COIN gives "x/coin", GRAN
		/// gives "x/gran", and any other type with tradeId 42 gives "x/42".
		/// </summary>
		public void ResetIconUrl(string format)
		{
			if (string.IsNullOrEmpty(priceIconUrl))
			{
				string arg = tradeId.ToString();
				if (tradeType == BonusData.ITEMCATEGORY.COIN)
				{
					arg = "coin";
				}
				else if (tradeType == BonusData.ITEMCATEGORY.GRAN)
				{
					arg = "gran";
				}
				priceIconUrl = string.Format(format, arg);
			}
		}

		/// <summary>
		/// Keys are cost mids, so two costs sharing a mid make Dictionary.Add throw.
		/// </summary>
		internal Dictionary<string, string> GetCostDictToRequestProtocol()
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			foreach (TradeCost cost in costs)
			{
				dictionary.Add(cost.mid.ToString(), cost.num.ToString());
			}
			return dictionary;
		}
	}

	public class StoneLineupItem : LineupItem
	{
		public string product_id;

		public Product product;

		/// <summary>
		/// The base constructor is called with COIN, which the price-name switch does not cover, so
		/// the name stays empty unless "event_price_name" is given.
		/// </summary>
		public StoneLineupItem(BonusData.Loaders loaders, IDictionary<string, object> data)
			: base(loaders, data, SHOPTYPE.COIN)
		{
			object value;
			if (data.TryGetValue("product_id", out value))
			{
				product_id = value.ToString();
			}
			if (data.TryGetValue("limited_number", out value))
			{
				limit = int.Parse(value.ToString());
			}
			if (data.TryGetValue("end_date", out value))
			{
				endtime = ((value.ToString().Length != 0) ? Localization.Format("CMN_UNTIL_FORMAT", value.ToString()) : string.Empty);
			}
			if (data.TryGetValue("sale_icon", out value))
			{
				isSale = (isNew = (isFirstPressLimited = false));
				int num = int.Parse(value.ToString());
				isSale = num == 1;
				isNew = num == 2;
				isFirstPressLimited = num == 3;
			}
			if (data.TryGetValue("num", out value))
			{
				tradeCount = int.Parse(value.ToString());
			}
			// Recomputed here because the alternate keys above can change limit and tradeCount.
			isSoldOut = limit > 0 && limit <= tradeCount;
		}

		public void SetProduct()
		{
			// Takes the first purchasable product whose store id matches; if none matches, product
			// is null and tradePrice keeps its parsed value.
			product = MonoSingleton<IapManager>.instance.GetAllProducts().FirstOrDefault((Product i) => i.availableToPurchase && i.definition.storeSpecificId == product_id);
			if (product != null)
			{
				// The cast drops any fraction, so a localized price of 120.50 becomes 120.
				tradePrice = (int)product.metadata.localizedPrice;
			}
		}
	}

	public class ChargeData
	{
		public AGECONFIG ageConfig;

		public List<StoneLineupItem> lineup = new List<StoneLineupItem>();
	}

	public class HistoryItem : BonusData.Item
	{
		internal int index;

		internal string info;

		internal int price;

		internal int setflg;

		internal string date;

		internal bool last;

		internal string priceIconUrlFormat;

		internal List<LineupItem.TradeCost> costs = new List<LineupItem.TradeCost>();

		/// <summary>
		/// idx is stored as the caller gives it; format is kept unapplied for later use.
		/// </summary>
		public HistoryItem(int idx, BonusData.Loaders loaders, IDictionary<string, object> history, string format)
			: base(loaders, history)
		{
			index = idx;
			object value;
			if (history.TryGetValue("info", out value))
			{
				info = value.ToString();
			}
			if (history.TryGetValue("tradetime", out value))
			{
				date = value.ToString();
			}
			if (history.TryGetValue("setflg", out value))
			{
				setflg = int.Parse(value.ToString());
			}
			if (history.TryGetValue("price", out value))
			{
				price = int.Parse(value.ToString());
			}
			priceIconUrlFormat = format;
			costs.Clear();
			if (history.TryGetValue("costs", out value))
			{
				costs.AddRange((from c in (value as object[]).Select((object c) => new LineupItem.TradeCost(c as IDictionary<string, object>))
					orderby c.sort
					select c).ToList());
			}
		}
	}

	public class HistoryData
	{
		public int numPaid;

		public int numFree;

		public List<HistoryItem> histories = new List<HistoryItem>();
	}

	public static class Utility
	{
		public static bool isPurchaseType(SHOPTYPE shopType)
		{
			// Exactly four types count as purchase types; all other types return false.
			SHOPTYPE[] purchaseTypes = new SHOPTYPE[4]
			{
				SHOPTYPE.COIN,
				SHOPTYPE.ITEM,
				SHOPTYPE.PACK,
				SHOPTYPE.DARKNESS
			};
			return System.Array.IndexOf(purchaseTypes, shopType) != -1;
		}
	}

	public class HistoryBootParam
	{
		public SHOPTYPE type;

		public int evid;

		/// <summary>
		/// evid defaults to 0 when the caller omits it.
		/// </summary>
		public HistoryBootParam(SHOPTYPE type, int evid = 0)
		{
			this.type = type;
			this.evid = evid;
		}
	}
}
