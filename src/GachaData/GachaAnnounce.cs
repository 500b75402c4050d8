/*
 * Builds data models for the gacha screen from server dictionaries with string keys. GachaTopData
 * is the root: each "gacha_list" row becomes a Gacha with a 1-based id, and each Gacha turns its
 * "table_list" into GachaTable purchase options. Each table carries the parent's gid, gname and
 * coin URL format, plus a reference back to the Gacha. The rate-detail types split card lists into
 * groups of five and format drop weights as percentages of a total. In every constructor a missing
 * key leaves the field at its initializer or default, while a present but non-numeric value makes
 * Parse throw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GachaData
{
	/// <summary>
	/// A null dictionary gives an instance with empty nid and url and the default type.
	/// </summary>
	class Announce
	{
		#region Constant
		internal readonly AnnounceData.TYPE type;
		internal readonly string nid = string.Empty;
		internal readonly string url = string.Empty;
		#endregion // Constant

		#region Constructor
		internal Announce(IDictionary<string, object> dic)
		{
			if (dic == null)
			{
				return;
			}

			object obj;
			if (dic.TryGetValue("nid", out obj))
			{
				nid = obj.ToString();
			}

			if (dic.TryGetValue("type", out obj))
			{
				type = (AnnounceData.TYPE)int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("url", out obj))
			{
				url = obj.ToString();
			}
		}
		#endregion // Constructor
	}

	public class AddBonus
	{
		#region Constant
		internal readonly List<BonusData.Item> items = new List<BonusData.Item>();

		/// <summary>
		/// These localized texts apply only when the server omits "msgmain" or "msgsub", because
		/// the constructor overwrites them otherwise.
		/// </summary>
		internal readonly string msgMain = Localization.Get("GACHA_GET_BONUS");

		internal readonly string msgSub = Localization.Get("GACHA_GET_NOTE");
		#endregion // Constant

		#region Constructor
		internal AddBonus(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object obj;
			if(data.TryGetValue("items", out obj))
			{
				// Each row of "items" becomes a BonusData.Item built with the shared loaders, and
				// the value must be an object array. AddRange enumerates the rows at once.
				items.AddRange((obj as object[]).Select(row =>
				{
					return new BonusData.Item(loaders, row as IDictionary<string, object>);
				}));
			}
			if (data.TryGetValue("msgmain", out obj))
			{
				msgMain = obj.ToString();
			}
			if (data.TryGetValue("msgsub", out obj))
			{
				msgSub = obj.ToString();
			}
		}
		#endregion // Constructor

	}

	/// <summary>
	/// String fields left unset here stay null, not empty, and the integer fields stay 0.
	/// </summary>
	public class BonusGacha
	{
		#region Constant
		internal readonly string imgUrl;

		internal readonly string topTxt;

		internal readonly int rank;

		internal readonly int next;

		internal readonly string nextText;

		internal readonly string midTxt;

		internal readonly int prev;

		internal readonly int aftr;

		internal readonly string btmTxt;
		#endregion // Constant

		#region Constructor
		internal BonusGacha(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("imgurl", out obj))
			{
				imgUrl = obj.ToString();
			}
			if (data.TryGetValue("toptxt", out obj))
			{
				topTxt = obj.ToString();
			}
			if (data.TryGetValue("rank", out obj))
			{
				rank = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("next", out obj))
			{
				next = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("nexttxt", out obj))
			{
				nextText = obj.ToString();
			}
			if (data.TryGetValue("midtxt", out obj))
			{
				midTxt = obj.ToString();
			}
			if (data.TryGetValue("prev", out obj))
			{
				prev = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("aftr", out obj))
			{
				aftr = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("btmtxt", out obj))
			{
				btmTxt = obj.ToString();
			}

		}
		#endregion // Constructor
	}

	/// <summary>
	/// Keeps the whole source dictionary in rawData alongside the parsed category and mid. The
	/// constructor never sets iconData, and mid stays writable.
	/// </summary>
	public class SelectGacha
	{
		#region Constant
		internal int mid;
		internal CharacterIconBase.Data iconData;
		internal readonly BonusData.ITEMCATEGORY category;
		internal readonly Dictionary<string, object> rawData;
		#endregion // Constant

		#region Constructor
		internal SelectGacha(Dictionary<string, object> data)
		{
			rawData = data;
			object obj;
			if(data.TryGetValue("category", out obj))
			{
				category = (BonusData.ITEMCATEGORY)int.Parse(obj.ToString());
			}
			if (data.TryGetValue("mid", out obj))
			{
				mid = int.Parse(obj.ToString());
			}

		}
		#endregion // Constructor

	}

	public class Gacha
	{
		#region Constant
		internal readonly int id;

		internal readonly int gid;

		internal readonly string gname;

		internal readonly string end_time;

		internal readonly List<GachaTable> tables = new List<GachaTable>();

		internal readonly string img_url;

		internal readonly Announce announce;

		internal readonly string coin_url_format = string.Empty;

		internal readonly bool enableRateBtn;
		/// <summary>
		/// True only when "ratewebview" is exactly 1; any other value, or a missing key, reads
		/// false.
		/// </summary>
		internal bool isWebviewRate { get { return dic_ratewebview == 1; } }
		private readonly int dic_ratewebview;

		internal readonly int stampId;

		internal readonly bool isPreConfirm;

		internal readonly BonusGacha bonusGacha;

		internal readonly bool directBanner;

		internal SelectGacha selectGacha;
		#endregion // Constant

		#region Constructor
		/// <summary>
		/// A null dictionary returns before id is stored, so such a Gacha has id 0 and an empty
		/// table list.
		/// </summary>
		internal Gacha(int id, IDictionary<string, object> dic)
		{
			if (dic == null)
			{
				return;
			}

			this.id = id;
			object obj;

			if (dic.TryGetValue("gid", out obj))
			{
				gid = int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("gname", out obj))
			{
				gname = obj.ToString();
			}

			if (dic.TryGetValue("end_time", out obj))
			{
				end_time = obj.ToString();
			}

			// Announce is created only for a non-null value, so announce may be null. Other
			// sub-objects are built whenever their key exists.
			if (dic.TryGetValue("announce", out obj) && obj != null)
			{
				announce = new Announce(obj as IDictionary<string, object>);
			}

			if (dic.TryGetValue("img_url", out obj))
			{
				img_url = obj.ToString();
			}

			if (dic.TryGetValue("ratebtn", out obj))
			{
				var no = 0;
				// Any non-zero "ratebtn" enables the button, while "preconfirm" and "directbanner"
				// need exactly 1. So "2" counts as true here but as false for those two.
				enableRateBtn = (int.Parse(obj.ToString()) != no);
			}

			if (dic.TryGetValue("ratewebview", out obj))
			{
				dic_ratewebview = int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("stamp", out obj))
			{
				stampId = int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("coin_url_format", out obj))
			{
				coin_url_format = obj.ToString();
			}

			if (dic.TryGetValue("preconfirm", out obj))
			{
				var need = 1;
				isPreConfirm = (int.Parse(obj.ToString()) == need);
			}
			
			// Tables are built after gid, gname and coin_url_format are parsed, so each table gets
			// their final values. Passing this hands each table a Gacha whose bonusGacha,
			// selectGacha and directBanner are not yet set, so reading them inside the GachaTable
			// constructor would see defaults.
			if (dic.TryGetValue("table_list", out obj))
			{
				tables.AddRange((obj as object[])
					.Select(o => 
						{
							return new GachaTable(o as IDictionary<string, object>, gid, gname, coin_url_format, this);
						}
					)
				);
			}

			if (dic.TryGetValue("boardinfo", out obj))
			{
				bonusGacha = new BonusGacha(obj as IDictionary<string, object>);
			}

			if (dic.TryGetValue("selgacha", out obj))
			{
				// The cast is to the concrete Dictionary type because SelectGacha's constructor
				// takes that type.
				selectGacha = new SelectGacha(obj as Dictionary<string, object>);
			}

			if (dic.TryGetValue("directbanner", out obj))
			{
				var igniter = 1;
				directBanner = (int.Parse(obj.ToString()) == igniter);
			}
		}
		#endregion // Constructor
	}

	public class GachaTable
	{
		#region Constant
		internal readonly int gid;
		internal readonly string gname;
		internal readonly GACHATYPE gachaType;
		internal readonly Gacha gacha;

		internal readonly int tid;
		internal readonly int count;
		internal readonly int step;

		internal readonly PAYTYPE payType;
		internal readonly PAYSUBTYPE paySubType;
		internal readonly int payId;
		internal readonly string payName;
		internal readonly bool isTicket;
		internal readonly bool isRepeat;
		internal readonly bool isPaidOnly;

		/// <summary>
		/// priceNow, popup_text and repeat are writable, unlike the readonly fields around them, so
		/// other code may change them after parsing.
		/// </summary>
		internal int priceNow;

		internal readonly int retryFlg;

		internal readonly int limitNum;

		internal readonly string info_text = string.Empty;

		internal readonly int have_num;

		internal readonly int diff_price;

		internal string popup_text = string.Empty;

		internal readonly string payFormat = string.Empty;
		#endregion // Constant

		#region Variable
		internal int repeat = 1;
		#endregion // Variable

		#region Property
		internal string payItemUrl
		{
			get
			{
				// An ITEM pay type puts payId in the {0} slot of payFormat, so payId 12 gives
				// "12". COIN gives "coin", and every other pay type gives "gran".
				var url = (payType == PAYTYPE.ITEM) ? payId.ToString() : ((payType == PAYTYPE.COIN) ? "coin" : "gran");
				return string.Format(payFormat, url);
			}
		}
		#endregion // Property

		#region Constructor
		internal GachaTable(IDictionary<string, object> dic, int gid, string gname, string payFormat, Gacha gacha)
		{
			this.gid = gid;
			this.gname = gname;
			this.payFormat = payFormat;
			this.gacha = gacha;
			object obj;

			if (dic.TryGetValue("gacha_type", out obj))
			{
				gachaType = (GACHATYPE)int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("tid", out obj))
			{
				tid = int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("num", out obj))
			{
				// The server key "num" is stored as count.
				count = int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("step", out obj))
			{
				step = int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("cost_category", out obj))
			{
				payType = (PAYTYPE)int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("cost_sub_category", out obj))
			{
				paySubType = (PAYSUBTYPE)int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("cost_id", out obj))
			{
				payId = int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("cost_name", out obj))
			{
				payName = obj.ToString();
			}

			if (dic.TryGetValue("cost_num", out obj))
			{
				priceNow = int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("retry_flg", out obj))
			{
				retryFlg = int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("limit_num", out obj))
			{
				limitNum = int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("info_text", out obj))
			{
				info_text = obj.ToString();
			}

			if (dic.TryGetValue("have_num", out obj))
			{
				have_num = int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("diff_price", out obj))
			{
				diff_price = int.Parse(obj.ToString());
			}

			if (dic.TryGetValue("popup_text", out obj))
			{
				popup_text = obj.ToString();
			}

			// is_ticket, is_repeat and paid_only are each true only when the value is exactly 1.
			if (dic.TryGetValue("is_ticket", out obj))
			{
				var yes = 1;
				isTicket = int.Parse(obj.ToString()) == yes;
			}

			if (dic.TryGetValue("is_repeat", out obj))
			{
				var yes = 1;
				isRepeat = int.Parse(obj.ToString()) == yes;
			}

			if (dic.TryGetValue("paid_only", out obj))
			{
				var flag = 1;
				isPaidOnly = int.Parse(obj.ToString()) == flag;
			}
		}
		#endregion // Constructor
	}

	class GachaTopData
	{
		#region Constant
		internal readonly int defaultId;
		internal readonly int collaboId;
		internal List<Gacha> gachaList = new List<Gacha>();
		/// <summary>
		/// This initializer applies only when "bgid" is absent.
		/// </summary>
		internal readonly int bgTextureId = 13;
		internal readonly float introSec;
		internal readonly float stopSec;
		internal readonly float outroSecPerChar;
		#endregion // Constant

		#region Variables
		internal int freeCoinNum { get; private set; }

		internal int paidCoinNum { get; private set; }
		#endregion // Variables

		#region Constructor
		internal GachaTopData(IDictionary<string, object> data)
		{
			object obj;

			if (data.TryGetValue("gacha_list", out obj))
			{
				// Ids start at 1 and follow array order. A null row still uses up an id and
				// produces an empty Gacha with id 0.
				var id = 1;
				foreach (var row in (obj as object[]))
				{
					gachaList.Add(new Gacha(id, row as IDictionary<string, object>));
					id++;
				}
			}

			if (data.TryGetValue("collabo", out obj))
			{
				collaboId = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("bgid", out obj))
			{
				bgTextureId = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("free_coin", out obj))
			{
				freeCoinNum = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("paid_coin", out obj))
			{
				paidCoinNum = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("intro", out obj))
			{
				// float.Parse without a culture argument uses the current culture's decimal
				// separator.
				introSec = float.Parse(obj.ToString());
			}

			if (data.TryGetValue("stop", out obj))
			{
				stopSec = float.Parse(obj.ToString());
			}

			if (data.TryGetValue("outro_pace", out obj))
			{
				outroSecPerChar = float.Parse(obj.ToString());
			}
		}
		#endregion // Constructor

		#region Public
		/// <summary>
		/// Replaces both coin counts at once. Their setters are private, so this is the only way to
		/// change them after construction.
		/// </summary>
		internal void UpdateCoinNum(int freeCoinNum, int paidCoinNum)
		{
			this.freeCoinNum = freeCoinNum;
			this.paidCoinNum = paidCoinNum;
		}
		#endregion // Public
	}

	class GachaItemData : BonusData.Item
	{
		#region Variable
		internal IconMark mark = default;

		internal bool isSelected = default;
		#endregion // Variable

		#region Constructor		
		/// <summary>
		/// The mark enum is read from "mark". rarity is assigned after the base constructor runs,
		/// so the rarity passed in overrides whatever the base set.
		/// </summary>
		internal GachaItemData(BonusData.Loaders loaders, int rare, IDictionary<string, object> dic) : base(loaders, dic)
		{
			object obj;
			if (dic.TryGetValue("mark", out obj))
			{
				mark = (IconMark)int.Parse(obj.ToString());
			}

			this.rarity = rare;
		}
		#endregion // Constructor
	}

	public class GachaDetailRare
	{
		#region Variable
		internal int rare = default;
		internal List<GachaItemData> dataList = new List<GachaItemData>();
		/// <summary>
		/// chars returns the same list instance as dataList, not a copy.
		/// </summary>
		internal List<GachaItemData> chars { get { return dataList; } }
		#endregion // Variable

		#region constructor
		internal GachaDetailRare(BonusData.Loaders loaders, int rare, IEnumerable<object> items)
		{
			this.rare = rare;
			this.dataList.Clear();
			this.dataList.AddRange(items.Select((object item) => 
			{
				return new GachaItemData(loaders, rare, item as IDictionary<string, object>);
			}));
		}
		#endregion // constructor

		#region public methods
		/// <summary>
		/// Every entry shares the single "rarity" value. For example, 12 cards with isSelect false
		/// give an empty leading entry followed by groups of 5, 5 and 2, which is four entries.
		/// With isSelect true the leading entry is left out. Without a "cards" key the list is
		/// empty.
		/// </summary>
		internal static List<GachaDetailRare> GetChunkList(BonusData.Loaders loaders, IDictionary<string, object> dic, bool isSelect) 
		{
			var chunkList = new List<GachaDetailRare>();

			var rare = 0;
			object obj;
			if (dic.TryGetValue("rarity", out obj))
			{
				rare = int.Parse(obj.ToString());
			}
			if (dic.TryGetValue("cards", out obj))
			{
				chunkList.Clear();
				if (isSelect == false)
				{
					chunkList.Add(new GachaDetailRare(loaders, rare, Enumerable.Empty<object>()));
				}
				chunkList.AddRange((obj as object[]).Chunk(5).Select((IEnumerable<object> chunk) =>
				{
					return new GachaDetailRare(loaders, rare, chunk);
				}));
			}
			return chunkList;
		}
		#endregion // public methods 
	}
		


	class GroupRateData
	{
		#region Variable
		internal bool up = default;

		internal string rate = string.Empty;
		#endregion // Variable

		#region Constructor		
		internal GroupRateData(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("rate", out obj))
			{
				rate = obj.ToString();
			}
			if (data.TryGetValue("up", out obj))
			{
				// up is true only when the value is exactly 1.
				up = int.Parse(obj.ToString()) == 1;
			}
		}
		#endregion // Constructor
	}

	class SingleRateData
	{
		#region Variable
		internal BonusData.Item iconData = default;

		internal long id = default;

		internal BonusData.ITEMCATEGORY category = default;

		internal long mid = default;

		internal string name = default;
		
		internal string byword = default;
		
		internal string rate = string.Empty;

		internal int rarity = default;

		internal int pickupType = default;
		#endregion // Variable

		#region Constructor		
		/// <summary>
		/// The rate is the raw weight divided by totalRate and formatted as "#0.000%". For example,
		/// weight 3 with totalRate 1000 gives 0.003, which becomes "0.300%".
		/// </summary>
		internal SingleRateData(BonusData.Loaders loaders, IDictionary<string, object> data, int totalRate)
		{
			object obj;
			if (data.TryGetValue("id", out obj))
			{
				id = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("category", out obj))
			{
				category = (BonusData.ITEMCATEGORY)int.Parse(obj.ToString());
			}
			if (data.TryGetValue("mid", out obj))
			{
				mid = long.Parse(obj.ToString());
			}
			switch (category)
			{
				// Both the CARD and EQUIPMENT branches expect the master record to exist, because
				// they read its fields with no null check. Each builds icon data from a new
				// dictionary holding only mid and category, both as strings.
				case BonusData.ITEMCATEGORY.CARD:
					var character = MonoSingleton<DataManager>.instance.GetCharacter(mid);
					this.name = character.name;
					this.byword = character.byword;
					this.rarity = character.rare;
					iconData = new BonusData.Item(
							loaders, 
							new Dictionary<string, object>()
							{
								{ "mid", mid.ToString() }, 
								{ "category", ((int)BonusData.ITEMCATEGORY.CARD).ToString() }, 
							}
						);
					break;
				case BonusData.ITEMCATEGORY.EQUIPMENT:
					var equip = MonoSingleton<DataManager>.instance.GetEquipment(mid);
					this.name = equip.name;
					this.byword = equip.byword;
					this.rarity = equip.rare;
					iconData = new BonusData.Item(
							loaders, 
							new Dictionary<string, object>()
							{
								{ "mid", mid.ToString() }, 
								{ "category", ((int)BonusData.ITEMCATEGORY.EQUIPMENT).ToString() }, 
							}
						);
					break;		
				// Other categories only log an error. name, byword, rarity and iconData keep their
				// defaults, while rate and mark are still parsed.
				default:
					Debug.LogError($"Error ctg:{category} mid:{mid}");
					break;
			}


			if (data.TryGetValue("rate", out obj))
			{
				rate = (float.Parse(obj.ToString()) / totalRate).ToString("#0.000%");
			}
			if (data.TryGetValue("mark", out obj))
			{
				pickupType = int.Parse(obj.ToString());
			}
		}
		/// <summary>
		/// Recomputes rate with the same format from a selection weight. For example, "50" over 200
		/// gives 0.25, which becomes "25.000%".
		/// </summary>
		internal void UpdateForSelection(string selectionRate, int totalRate)
		{
			rate = (float.Parse(selectionRate) / totalRate).ToString("#0.000%");
		}
		#endregion // Constructor
	}
}
