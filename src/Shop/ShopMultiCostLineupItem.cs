/*
 * Fills one shop lineup row for an item priced in several currencies: icon, name, description, end
 * time, one slot per cost, remaining trades, owned count, sold-out and sale badges, and the plate
 * background. Init must run before the tap handlers, which read the stored data. Tapping exchange
 * forwards the data to onTapExchangeButton, and tapping the description opens the item detail
 * scene; both do nothing once the item is sold out.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace Shop
{
	/// <summary>
	/// ショップラインナップ要素のアイテム
	/// </summary>
	internal class ShopMultiCostLineupItem : MonoBehaviour
	{

		/// <summary>
		/// One price slot. It is hidden when there is no cost for it; otherwise it shows the amount
		/// and, when a loader and currency list are given and one currency shares the cost's mid,
		/// that currency's icon.
		/// </summary>
		[Serializable]
		private class Cost
		{
			[SerializeField]
			private GameObject baseObject;
			[SerializeField]
			private UITexture unitTexture;
			[SerializeField]
			private UILabel priceLabel;

			internal void Init(ImageLoader imageLoader, ShopData.LineupItem.TradeCost data, List<ShopData.ShopEventData.EventCurrency> currency)
			{
				baseObject.SetActive(data != null);
				if(baseObject.activeSelf)
				{
					priceLabel.text = data.num.ToString();
					if(imageLoader != null && currency != null)
					{
						ShopData.ShopEventData.EventCurrency cur = currency.FirstOrDefault(c => c.mid == data.mid);
						if(cur != null)
							imageLoader.LoadTexture(unitTexture, cur.url);
					}
				}
			}
		}

		[SerializeField]
		private UISprite bgSprite;    // 背景
		[SerializeField]
		private UISprite maskSprite;  // 背景画像
		[SerializeField]
		private UILabel productNameLabel;  // 商品名
		[SerializeField]
		private MultiTypeIcon productIcon; // アイコン
		[SerializeField]
		private UILabel productDescLabel;  // 商品情報
		[SerializeField]
		private UILabel exchangeEndTimeLabel;	// 交換終了時間
		[SerializeField]
		private UISprite saleTypeSprite;       // セールタイプスプライト
		[SerializeField]
		private UILabel remainLabel;      // 残交換回数
		[SerializeField]
		private UILabel userOwnNumLabel;	// 所持数
		[SerializeField]
		private List<Cost> costs = new List<Cost>();
		[SerializeField]
		private UISprite exchangeButton;      // 購入/交換ボタン
		[SerializeField]
		private UILabel exchangeButtonLabel;  // 購入/交換ボタンラベル
		[SerializeField]
		private GameObject descButton;        // 説明ボタン
		[SerializeField]
		private UILabel descButtonLabel;      // 説明ボタンラベル
		[SerializeField]
		private GameObject descButtonMask;   // 説明ボタンを押せなくするマスク
		[SerializeField]
		private GameObject soldOutMask;   // SOLD！マスク

		/// <summary>
		/// 交換クリック時アクション
		/// </summary>
		internal Action<ShopData.LineupItem> onTapExchangeButton;

		internal ShopData.LineupItem data;

		internal void Init(BonusData.Loaders loaders, ImageLoader imageLoader, ShopData.LineupItem data, ShopData.SHOPTYPE shopType, List<ShopData.ShopEventData.EventCurrency> currency = null)
		{
			this.data = data;

			// アイコン
			this.productIcon.Init(loaders, data.iconData);
			// Tap-to-detail on the icon is enabled only for set items that have no announcement.
			this.productIcon.AddOnTapToShowDetail(data.iconData.announce_flg == false && data.setflg != 0);

			// 名称・説明・終了時間
			this.productNameLabel.text     = data.name;
			this.productDescLabel.text     = data.info;
			this.exchangeEndTimeLabel.text = data.endtime;

			// 説明ボタン
			this.descButton.SetActive(data.iconData.announce_flg);
			// PACK shops use the pack wording; every other shop type uses the generic one.
			this.descButtonLabel.text = Localization.Get((shopType == ShopData.SHOPTYPE.PACK) ? "SHOP_DESCEIPTION_PACK_ITEM" : "SHOP_DESCEIPTION_OTHER_ITEM");

			// 価格
			int i;
			for(i=0;i<this.costs.Count;i++) {
				// Slots beyond the item's cost count get null and hide, e.g. three slots with two
				// costs leave the third hidden; costs beyond the slot count are not shown.
				this.costs[i].Init(imageLoader, data.costs.Count <= i ? null : data.costs[i], currency);
			}

			// 購入/交換
			bool isPurchaseType = ShopData.Utility.isPurchaseType(shopType);
			this.exchangeButtonLabel.text = Localization.Get(isPurchaseType ? "SHOP_BUY" : "SHOP_EXCHANGE");

			// 残交換回数
			this.remainLabel.gameObject.SetActive( data.limit > 0);
			// The text is set even when the label is hidden; limit 10 with 3 traded shows 7/10.
			this.remainLabel.text = string.Format( "{0}/{1}", data.limit-data.tradeCount, data.limit );

			// 所持数
			if(data.setflg == 0 && data.itemList.Count == 1) {
				// 表示に商品情報を使用しているため、itemList[0]として固定
				userOwnNumLabel.text = Localization.Format("SHOP_HAVE_COUNT_FORMAT", data.itemList[0].own);
				// Owned count shows only for a single non-set item, and then only for items,
				// skills, or cards whose master character is of skill type.
				switch(data.itemList[0].category) {
					case BonusData.ITEMCATEGORY.ITEM:
					case BonusData.ITEMCATEGORY.SKILL:
						userOwnNumLabel.gameObject.SetActive(true);
						break;
					
					case BonusData.ITEMCATEGORY.CARD:
						MasterData.Character chara = MonoSingleton<DataManager>.instance.GetCharacter(data.itemList[0].mid);
						userOwnNumLabel.gameObject.SetActive (chara != null && chara.type == MasterData.Character.TYPE.SKILL);
						break;
				
					default:
						userOwnNumLabel.gameObject.SetActive(false);
						break;
				}
			} else {
				userOwnNumLabel.gameObject.SetActive(false);
			}

			if(data.isSoldOut) {
				soldOutMask.SetActive(true);
				// The description mask covers the button only when the button is shown.
				descButtonMask.SetActive(descButton.activeSelf);
				this.saleTypeSprite.gameObject.SetActive(false);
				this.exchangeButton.spriteName = "common_btn_type01_gray";
			} else {
				soldOutMask.SetActive(false);
				descButtonMask.SetActive(false);
				this.saleTypeSprite.gameObject.SetActive( data.isSale || data.isNew || data.isFirstPressLimited );
				// When several flags hold, sale wins over new, and new wins over first-press.
				if(data.isSale)
					this.saleTypeSprite.spriteName = "shop_icon_sale";
				else if(data.isNew)
					this.saleTypeSprite.spriteName = "shop_icon_new";
				else if(data.isFirstPressLimited)
					this.saleTypeSprite.spriteName = "shop_icon_first";

				this.exchangeButton.spriteName = string.Format("common_btn_type01_{0}", isPurchaseType ? "red" : "green");
			}

			// Other plate types keep the current sprites.
			switch(data.plateType) {
				case ShopData.LineupItem.PlateType.NORMAL:
					maskSprite.spriteName = bgSprite.spriteName = "plate_base_l";
					break;
					
				case ShopData.LineupItem.PlateType.RAINBOW:
					maskSprite.spriteName = bgSprite.spriteName = "plate_base_l_sp";
					break;
			}
		}

		public void OnTapExchangeButton()
		{
			// Sold-out rows ignore taps here as well as showing the mask.
			if(data.isSoldOut)
				return;

			if(this.onTapExchangeButton != null) {
				this.onTapExchangeButton(this.data);
			}
		}

		public void OnTapDescButton()
		{
			if(data.isSoldOut)
				return;

			// Opens item detail for the icon's mid with its announce flag and an empty id.
			SceneManager.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam((int)data.iconData.mid, data.iconData.announce_flg, string.Empty));
		}
	}
}
