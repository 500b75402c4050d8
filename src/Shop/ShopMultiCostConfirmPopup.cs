/*
 * Drives a confirmation popup for buying or exchanging a lineup item whose price is paid in
 * several currencies at once. IconInitPopup must run first. It resets the per-currency cost
 * viewers, matches each cost to the user's currency by mid, works out the largest count that is
 * both affordable and within the trade limit, and fills in the title and message. In exchange
 * shops a hold-to-repeat spinner lets the user pick a count, and Update, SetCount and the
 * press/release handlers share direction, startTime and number so the count speeds up while a
 * button is held. Each count change writes data.itemCount, refreshes every cost viewer's
 * after-trade balance and enables Yes only above zero, and OnClickYes hands that data to the
 * caller.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shop
{
	/// <summary>
	/// ショップ確認ポップアップ
	/// </summary>
	internal class ShopMultiCostConfirmPopup : MonoBehaviour
	{
		/// <summary>
		/// 購入/交換の確定アクション
		/// </summary>
		internal Action<ShopData.LineupItem> onClickYes;
		/// <summary>
		/// Raised by OnClickNo and OnClickCancel with no arguments; each call is skipped when its
		/// action is unset.
		/// </summary>
		internal Action onClickNo;
		internal Action onClickCancel;

		[SerializeField]
		private UILabel confirmTitle;
		[SerializeField]
		private UILabel confirmMessage;
		[SerializeField]
		private MultiTypeIcon icon;

		/// <summary>
		/// Inspector-set parts of the count spinner plus its acceleration tuning: duration is the
		/// number of seconds over which speed ramps up through curve to maxspeed counts per second.
		/// </summary>
		[Serializable]
		private class LayoutInfo
		{
			[SerializeField]
			internal UITable table;
			[SerializeField]
			internal GameObject spiner;
			[SerializeField]
			internal UISprite bgSprite;
			[SerializeField]
			internal UILabel countLabel;
			[SerializeField]
			internal UILabel remainLabel;
			[SerializeField]
			internal UIWidget bottom;
			[SerializeField]
			internal Commons.LongTap yesButton;
			[SerializeField]
			internal float duration = 4f;
			[SerializeField]
			internal float maxspeed = 100f;
			[SerializeField]
			internal AnimationCurve curve = AnimationCurve.EaseInOut(0f,0f,1f,1f);
		}

		/// <summary>
		/// Shows one currency's balance before and after the trade. IconInitPopup binds one viewer
		/// per matched cost, and _isInited marks a viewer as taken even when Init hid it for lack
		/// of data.
		/// </summary>
		[Serializable]
		private class CostViewer
		{
			[SerializeField]
			private GameObject baseObject;
			[SerializeField]
			private ShopCurrency beforeOwn;
			[SerializeField]
			private ShopCurrency afterOwn;
			[SerializeField]
			private UILabel afterLabel;

			private bool _isInited;

			private ShopData.LineupItem.TradeCost cost;

			private ShopData.ShopEventData.EventCurrency currency;

			internal bool isInited{ get {return _isInited;} }

			internal void Reset()
			{
				this.cost = null;
				this.currency = null;
				this._isInited = false;
			}

			internal void Init(ImageLoader imageLoader, ShopData.LineupItem.TradeCost cost, ShopData.ShopEventData.EventCurrency currency, bool isExchangeShopType)
			{
				this._isInited = true;
				this.cost = cost;
				this.currency = currency;
				this.baseObject.SetActive(cost != null && currency != null);
				if(!this.baseObject.activeSelf)
					return;
				this.beforeOwn.SetIcon(imageLoader, currency.url);
				this.afterOwn.SetIcon(imageLoader, currency.url);
				if(isExchangeShopType)
					afterLabel.text = Localization.Get("SHOP_EXCHANGED_HAVE_COUNT");
				else
					afterLabel.text = Localization.Get("SHOP_BOUGHT_HAVE_COUNT");
				this.beforeOwn.num = currency.num;
				// Previews the balance after a single item until the spinner reports another
				// count.
				Reload(1);
			}

			internal void Reload(int itemCount)
			{
				if(this.cost == null || this.currency == null)
					return;
				// For example, holding 250 with a cost of 100 per item and a count of 2 shows 50.
				this.afterOwn.num = this.currency.num - itemCount* this.cost.num;
			}

		}

		[SerializeField]
		private UITable costTable;
		[SerializeField]
		private List<CostViewer> costList = new List<CostViewer>();

		[SerializeField]
		private LayoutInfo layout;

		private List<ShopData.ShopEventData.EventCurrency> currency;

		// 最大交換個数
		private int exchangeLimitNum;

		private bool isExchangeShopType;

		protected ShopData.LineupItem data;

		// 親要素の高さ
		const int TABLEOFFSET = 80;

		// ====================================================

		// ====================================================
		// UI Action

		/// <summary>
		/// キャンセルボタン
		/// </summary>
		public void OnClickCancel()
		{
			if (onClickCancel != null)
			{
				onClickCancel();
			}
		}

		/// <summary>
		/// 購入ボタン
		/// </summary>
		public void OnClickYes()
		{
			if (onClickYes != null)
			{
				onClickYes(data);
			}
		}

		/// <summary>
		/// 購入：否ボタンボタン
		/// </summary>
		public void OnClickNo()
		{
			if (onClickNo != null)
			{
				onClickNo();
			}
		}

		/// <summary>
		/// 初期化呼び出し
		/// </summary>
		internal void IconInitPopup(BonusData.Loaders loaders, ImageLoader imageLoader,ShopData.SHOPTYPE shopType, ShopData.LineupItem data, List<ShopData.ShopEventData.EventCurrency> currency)
		{
			InitSpiner();
			this.data = data;
			this.currency = currency;
			// The count starts at zero, so in exchange shops Yes stays disabled until the user
			// picks at least one; purchase shops keep it at zero.
			this.data.itemCount = 0;
			
			// Resetting first frees every viewer, so the FirstOrDefault below binds them in cost
			// order.
			this.costList.ForEach(c => {
				c.Reset();
			});
			
			int minLimitNum = int.MaxValue;
			this.isExchangeShopType = !ShopData.Utility.isPurchaseType(shopType);
			//商品購入に必要なアイテムで、ユーザーの持っているアイテムを１コストで持てる個数を見て、最大個数を判断する
			foreach (ShopData.LineupItem.TradeCost cost in this.data.costs)
			{
				foreach(ShopData.ShopEventData.EventCurrency c in currency)
				{
					if(c.mid == cost.mid)
					{
						CostViewer cv = this.costList.FirstOrDefault(cc => !cc.isInited);
						if(cv!=null)
							cv.Init(imageLoader, cost, c, this.isExchangeShopType);
						// Affordable count for this currency, using integer division; the smallest
						// over all matched costs wins, e.g. 250/100 = 2 and 30/10 = 3 give 2. A
						// cost with no matching currency is skipped and leaves the limit
						// untouched.
						int num = c.num / cost.num;
						minLimitNum = minLimitNum <= num ? minLimitNum : num;
						break;
					}
				}
			}
			
			this.exchangeLimitNum = minLimitNum;
			
			// Viewers left over after matching are hidden by an Init with a null cost.
			foreach (CostViewer c in this.costList.Where(c => !c.isInited)) {
				c.Init(null, null, null, false);
			}
			// A positive limit caps the count at the trades left, e.g. limit 5 with 4 already
			// traded lowers 2 to 1.
			if(this.data.limit > 0) {
				int remaining = this.data.limit - this.data.tradeCount;
				if (remaining < this.exchangeLimitNum) {
					this.exchangeLimitNum = remaining;
				}
			}
			if(isExchangeShopType) {
				this.confirmMessage.text = Localization.Format("SHOP_EXCHANGE_MULTI_COST_CONFIRM_FORMAT", data.name);
				this.confirmTitle.text = Localization.Get("SHOP_EXCHANGE_TITLE");
			}else {
				this.confirmMessage.text = Localization.Format("SHOP_BUY_MULTI_COST_CONFIRM_FORMAT", data.name);
				this.confirmTitle.text = Localization.Get("SHOP_BUY_TITLE");
			}

			this.SetContentsLabel ();
			
			this.icon.Init(loaders, this.data.iconData);
			// The spinner appears only for exchange shops that have a layout table; SetCount(0)
			// pushes the zero count to the labels, the viewers and the Yes button.
			if(this.layout.table != null && this.isExchangeShopType) {
				this.layout.spiner.SetActive(true);
				SetCount(0);
				this.costList.ForEach(c => {c.Reload(this.data.itemCount);});
			} else if(this.layout.spiner!=null) {
				this.layout.spiner.SetActive(false);
			}
		}

		// 商品説明をセットするラベルを登録する
		protected virtual void SetContentsLabel()
		{

		}

		internal void adjustMessagePos()
		{
			if(layout.table != null) {
				layout.table.Reposition();

				// Background height runs down to the bottom widget's lower edge plus TABLEOFFSET.
				// For example, bottom at y -300 with height 40 gives 420, and the table is then
				// placed at 420/2 - 80 = 130.
				int height = -(int)(layout.bottom.transform.localPosition.y - layout.bottom.height) + TABLEOFFSET;

				layout.bgSprite.height = height;
				layout.table.transform.localPosition = new UnityEngine.Vector3(0f, layout.bgSprite.height / 2 - TABLEOFFSET, 0f);
			}
		}

		// ====================================================
		//スピナー関連処理
		// ====================================================
		private int direction = 0;
		private float startTime;
		/// <summary>
		/// Fractional count built up while a button is held; data.itemCount is its truncated value.
		/// </summary>
		private float number;
		
		private void SetCount(float num)
		{
			// アイテム補充
			if (num > 0) {
				this.number += num;
			
				// Keeps the count within 0..exchangeLimitNum.
				if (this.number > this.exchangeLimitNum) {
					this.number = this.exchangeLimitNum;
				}
			// アイテム消費
			} else if ( num < 0) {
				this.number += num;
				
				if (this.number < 0) {
					this.number = 0;
				}
			}

			this.data.itemCount = (int) this.number;
			this.costList.ForEach(c => { c.Reload(this.data.itemCount); });
			this.layout.countLabel.text = this.data.itemCount.ToString ();
			if (this.data.limit > 0) {
				this.layout.remainLabel.text = Localization.Format("SHOP_REST_FRACTION2_FORMAT", this.data.limit - (this.data.tradeCount + this.data.itemCount), this.data.limit);
			} else {
				this.layout.remainLabel.text = string.Empty;
			}

			bool enabled = 0 < this.data.itemCount;
			if (this.layout.yesButton.isEnabled != enabled)
				this.layout.yesButton.isEnabled = enabled;
		}

		void OnEnable()
		{
			ResetPosition();
		}
		
		protected virtual void ResetPosition()
		{
			costTable.Reposition();
		}

		private void InitSpiner()
		{
			direction = 0;
			number = 0;
		}

		void Update()
		{
			if(direction != 0)
			{
				// Speed ramps with hold time. With the default 4 s duration, 100 maxspeed and ease
				// curve, speed reaches 50 counts per second after 2 s, so about 0.83 is added per
				// frame at 60 fps.
				var t = Mathf.Clamp01( ( Time.time - this.startTime ) / layout.duration );
				var speed = Mathf.Lerp( 0f , layout.maxspeed, layout.curve.Evaluate( t ) ) ;
				SetCount( speed * Time.deltaTime * direction ) ;
			}
		}

		/// <summary>
		/// プラスボタンのボタン押し下げ時にコール
		/// </summary>
		public void OnDownPlus()
		{
			this.startTime = Time.time;
			// Restarting from the shown integer drops any fraction left by the previous hold, and
			// SetCount(1) gives an immediate step of one.
			this.number = this.data.itemCount;
			this.direction = 1;
			SetCount(1);
		}

		/// <summary>
		/// マイナスボタンのボタン押し下げ時にコール
		/// </summary>
		public void OnDownMinus()
		{
			this.startTime = Time.time;
			this.number = this.data.itemCount;
			this.direction = -1;
			// A tiny step is enough to drop one whole count because of truncation: 3 becomes 2.999
			// and shows 2. At 0 it clamps back to 0.
			SetCount(-0.001f);
		}

		/// <summary>
		/// プラスボタンのボタン開放時にコール
		/// </summary>
		public void OnUpPlus()
		{
			// Releasing either button stops Update from changing the count.
			this.direction = 0;
		}

		/// <summary>
		/// マイナスボタンのボタン開放時にコール
		/// </summary>
		public void OnUpMinus()
		{
			this.direction = 0;
		}
	}
}
