/*
 * Turns server dictionaries into plain shop models: the shop top screen flags, statuses and
 * announce URLs, the expand-limit values, and the event shop banners and currencies. Each field is
 * set only when its key is present; otherwise it keeps its initial value. Numbers go through
 * int.Parse or long.Parse of ToString, so a non-numeric value throws FormatException.
 * ShopEventData also queues every banner and currency icon URL into the ImageLoader as it parses.
 */
using System.Collections.Generic;

using Shop;

namespace ShopData {

	public class ShopTopData {

		public bool isUnlockGemShop = false;

		public string packBannerUrl = string.Empty;
		public string eventRemainTxt = string.Empty;
		public string eventBannerUrl = string.Empty;

		public bool isRemainPremium;
		public int remainPrice;

		public string announceUrlOfGemMark = string.Empty;
		public string announceUrlOfOreMark = string.Empty;
		public string announceUrlOfMedalMark = string.Empty;
		public string announceUrlOfPieceMark = string.Empty;

		public int statusOfItemMark;
		public int statusOfCoinMark;
		public int statusOfGemMark;
		public int statusOfOreMark;
		public int statusOfMedalMark;
		public int statusOfPieceMark;
		public int statusOfPackMark;

		public string chargeCpText = string.Empty;

		public ShopTopData (IDictionary<string, object> data){

			object val;
			if( data.TryGetValue("unlock_gemshop", out val) )
				isUnlockGemShop = int.Parse( val.ToString() )==1;
			if( data.TryGetValue("already_premium", out val) )
				isRemainPremium = int.Parse( val.ToString() )==0;
			if( data.TryGetValue("remain_price", out val) )
				remainPrice = int.Parse( val.ToString() );
			if( data.TryGetValue("pack_banner_url", out val) )
				packBannerUrl = val.ToString();
			if( data.TryGetValue("event_remain", out val) )
				eventRemainTxt = val.ToString();
			if( data.TryGetValue("event_banner_url", out val) )
				eventBannerUrl = val.ToString();
			if( data.TryGetValue("item_status", out val) )
				statusOfItemMark = int.Parse( val.ToString() );
			if( data.TryGetValue("coin_status", out val) )
				statusOfCoinMark = int.Parse( val.ToString() );
			if( data.TryGetValue("gem_status", out val) )
				statusOfGemMark = int.Parse( val.ToString() );
			if( data.TryGetValue("ore_status", out val) )
				statusOfOreMark = int.Parse( val.ToString() );
			if( data.TryGetValue("medal_status", out val) )
				statusOfMedalMark = int.Parse( val.ToString() );
			if( data.TryGetValue("piece_status", out val) )
				statusOfPieceMark = int.Parse( val.ToString() );
			if( data.TryGetValue("pack_status", out val) )
				statusOfPackMark = int.Parse( val.ToString() );
			if( data.TryGetValue("gem_announce_url", out val) )
				announceUrlOfGemMark = val.ToString();
			if( data.TryGetValue("ore_announce_url", out val) )
				announceUrlOfOreMark = val.ToString();
			if( data.TryGetValue("medal_announce_url", out val) )
				announceUrlOfMedalMark = val.ToString();
			if( data.TryGetValue("piece_announce_url", out val) )
				announceUrlOfPieceMark = val.ToString();
			if( data.TryGetValue("charge_cp_text", out val) )
				chargeCpText = val.ToString();

		}
		/// <summary>
		/// Shop types without a case return status 0.
		/// </summary>
		internal int GetStatusOf(SHOPTYPE shopType){
			switch(shopType){
					case SHOPTYPE.ITEM:		return statusOfItemMark;

					case SHOPTYPE.COIN:		return statusOfCoinMark;
					case SHOPTYPE.GEM:		return statusOfGemMark;
					case SHOPTYPE.MAGIC_ORE:return statusOfOreMark;
					case SHOPTYPE.MEDAL:	return statusOfMedalMark;
					case SHOPTYPE.PIECE:	return statusOfPieceMark;
					case SHOPTYPE.PACK:		return statusOfPackMark; 
					default:				return 0;
			}
		}

		/// <summary>
		/// Only the gem, ore, medal and piece shops have announce URLs; every other type gets an
		/// empty string.
		/// </summary>
		internal string GetAnnounceUrlOf(SHOPTYPE shopType){
			switch(shopType){
					case SHOPTYPE.GEM:		return announceUrlOfGemMark;
					case SHOPTYPE.MAGIC_ORE:return announceUrlOfOreMark;
					case SHOPTYPE.MEDAL:	return announceUrlOfMedalMark;
					case SHOPTYPE.PIECE:	return announceUrlOfPieceMark;
					default:				return string.Empty;
			}
		}
	}

	/// <summary>
	/// 上限拡張系ショップでのみ利用
	/// </summary>
	public class ShopExpandLimitData{
		public int price;
		public int card_limit;
		public int accs_limit;
		/// <summary>
		/// If the server omits book_limit, this default is kept.
		/// </summary>
		public int book_limit = 100;
		public int friend_limit;
		public int party_limit;
		public bool isEnableExpandCard;
		public bool isEnableExpandAccs;
		public bool isEnableExpandBook;
		public bool isEnableExpandFriend;
		public bool isEnableExpandParty;

		public ShopExpandLimitData (IDictionary<string, object> data){

			// The constructor reuses UpdateData, so a later UpdateData call overwrites only the
			// keys it receives.
			UpdateData(data);

		}

		public void UpdateData(IDictionary<string, object> data){
			object val;
			if( data.TryGetValue("price", out val))
				price = int.Parse( val.ToString() );
			if( data.TryGetValue("card_limit", out val))
				card_limit = int.Parse( val.ToString() );
			if( data.TryGetValue("accs_limit", out val))
				accs_limit = int.Parse( val.ToString() );
			if( data.TryGetValue("book_limit", out val))
				book_limit = int.Parse( val.ToString() );
			if( data.TryGetValue("friend_limit", out val))
				friend_limit = int.Parse( val.ToString() );
			if( data.TryGetValue("party_limit", out val))
				party_limit = int.Parse( val.ToString() );
			
			if( data.TryGetValue("is_enable_expand_card", out val) )
				isEnableExpandCard = int.Parse(val.ToString())==1;
			if( data.TryGetValue("is_enable_expand_accs", out val) )
				isEnableExpandAccs = int.Parse(val.ToString())==1;
			if( data.TryGetValue("is_enable_expand_book", out val) )
				isEnableExpandBook = int.Parse(val.ToString())==1;
			if( data.TryGetValue("is_enable_expand_friend", out val) )
				isEnableExpandFriend = int.Parse(val.ToString())==1;
			if( data.TryGetValue("is_enable_expand_party", out val) )
				isEnableExpandParty = int.Parse(val.ToString())==1;
		}

	}


	public class ShopEventData {
		internal class EventCurrency{
			internal readonly int mid;
			internal readonly int num;
			internal readonly string url;
			/// <summary>
			/// The icon URL is the format with mid substituted, for example format "{0}" and mid 5
			/// give "5". Without a mid, url stays null and nothing is queued.
			/// </summary>
			internal EventCurrency(ImageLoader loader, string format, IDictionary<string, object> data){
				object val;
				if( data.TryGetValue("mid", out val)) {
					this.mid = int.Parse(val.ToString());
					this.url = string.Format(format, mid);
					loader.Add(this.url);
				}
				if( data.TryGetValue("num", out val)) this.num = int.Parse(val.ToString());
			}
		}
		public class EventBanner {
			internal readonly int evid;
			internal readonly long endtime;
			internal readonly string url;
			internal readonly bool locked;
			internal readonly string announceUrl = string.Empty;
			internal readonly string announceDesc = string.Empty;

			internal EventBanner(ImageLoader loader, IDictionary<string, object> data){
				object val;
				if( data.TryGetValue("evid", out val)) this.evid = int.Parse(val.ToString());
				if( data.TryGetValue("endtime", out val)) this.endtime = long.Parse(val.ToString());
				if( data.TryGetValue("url", out val)) {
					this.url = val.ToString();
					loader.Add(this.url);
				}
				// A banner counts as locked only when the value is exactly 1.
				if( data.TryGetValue("locked", out val)) this.locked = int.Parse(val.ToString()) == 1;
				if( data.TryGetValue("an_url", out val)) this.announceUrl = val.ToString();
				if( data.TryGetValue("an_btn", out val)) this.announceDesc = val.ToString();
			}
		}

		internal int bgid;
		internal List<EventBanner> eventBanners = new List<EventBanner>();
		private ImageLoader loader;
		/// <summary>
		/// Read in the constructor before RenewCurrencyData, because the currency icon URLs are
		/// built from it.
		/// </summary>
		private string icon_url_format = "{0}";
		internal List<EventCurrency> currency = new List<EventCurrency>();

		internal ShopEventData(ImageLoader loader, IDictionary<string, object> data){

			this.loader = loader;
			
			object val;
			if( data.TryGetValue("bgid", out val)) bgid = int.Parse(val.ToString());
			if( data.TryGetValue("icon_url_format", out val)) icon_url_format = val.ToString();
			
			eventBanners.Clear();
			if( data.TryGetValue("banners", out val)){
				foreach(var i in val as object[])
					eventBanners.Add( new EventBanner( loader, i as IDictionary<string, object> ) );
			}

			RenewCurrencyData(data);
		}

		/// <summary>
		/// Clears and then rebuilds the list, so a data set without a currency key leaves it empty.
		/// It reuses the loader and icon format stored at construction.
		/// </summary>
		internal void RenewCurrencyData(IDictionary<string, object> data){

			currency.Clear();

			object val;
			if( data.TryGetValue("currency", out val)){
				foreach(var i in val as object[])
					currency.Add( new EventCurrency( loader, icon_url_format, i as IDictionary<string, object> ) );
			}
		}
	}
}
