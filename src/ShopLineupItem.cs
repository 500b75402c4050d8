/*
 * Fills one shop lineup row priced in a single unit, either coin or a currency with its own icon,
 * and reports taps on the buy button through onClick with the row itself. After Init, Update keeps
 * copying data.tradePrice into the price label each frame until it parses as positive.
 * plusBuyedCount adds one trade after a purchase and switches the row to sold out when the limit
 * is reached. OnClickDeskButton opens the item detail scene, passing the shop id when the icon has
 * no mid but is an announcement.
 */
using UnityEngine;
using System;

public class ShopLineupItem : MonoBehaviour
{
	/// <summary>
	/// クリック時アクション
	/// </summary>
	internal Action<ShopLineupItem> onClick;

	[SerializeField] private UISprite bgSprite;        // 背景
	[SerializeField] private UISprite maskSprite;      // 背景画像
	[SerializeField] private UILabel productNameLabel; // 商品名
	[SerializeField] private UILabel productDescLabel; // 商品情報
	[SerializeField] private UILabel _price;           // 商品価格
	[SerializeField] private UISprite saleTypeSprite;  // セールタイプスプライト
	[SerializeField] private UILabel remainLabel;      // 残交換回数
	[SerializeField] private UILabel userOwnNumLabel;  // 所持数
	[SerializeField] private UILabel endTimeLabel;     // 終了時間
	[SerializeField] private GameObject soldOutMask;   // SOLD！マスク
	[SerializeField] private GameObject descButtonMask;   // 説明ボタンを押せなくするマスク
	[SerializeField] private UITexture unitIcon;       // 単価のアイコン
	[SerializeField] private UILabel _priceLabel;      // 商品の値段を表示させるラベル

	[SerializeField] private UISprite buyButton;     // 購入ボタン
	[SerializeField] private UILabel buyButtonLabel; // 購入ボタンラベル

	[SerializeField] private GameObject descButton;    // 説明ボタン
	[SerializeField] private UILabel descButtonLabel;  // 説明ボタンラベル

	[SerializeField] private MultiTypeIcon icon;	   // アイコン

	internal ShopData.LineupItem _data;    // このラインナップ要素の持つデータ

	private ImageLoader _imageLoader; // 画像ローダー

	private ShopData.SHOPTYPE _shopType; // ショップタイプ

	// 交換アイテムの値段が更新されれば処理を止める
	private bool isFinishToRealPrice;

	// ====================================================
	// Public
	// ====================================================

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(BonusData.Loaders loaders, ImageLoader imageLoader, ShopData.LineupItem data, ShopData.SHOPTYPE shopType = ShopData.SHOPTYPE.COIN, string descLabel = null)
	{
		// _data is read later by the tap handlers, plusBuyedCount and Update.
		_data = data;
		_imageLoader = imageLoader;
		_shopType = shopType;

		// アイコン
		icon.Init(loaders, data.iconData);
		icon.AddOnTapToShowDetail(data.iconData.announce_flg == false && data.setflg != 0);

		// 名称・説明・終了時間
		productNameLabel.text = data.name;
		productDescLabel.text = data.info;
		endTimeLabel.text     = data.endtime;

		// 説明ボタン
		descButton.SetActive(data.iconData.announce_flg);
		descButtonLabel.text = Localization.Get((shopType == ShopData.SHOPTYPE.PACK) ? "SHOP_DESCEIPTION_PACK_ITEM" : "SHOP_DESCEIPTION_OTHER_ITEM");

		// 価格
		_price.text = data.tradePrice.ToString();
		// COIN shows the plain price label and hides the unit icon; other types show the currency
		// icon, loaded from priceIconUrl when a loader is given.
		if (shopType == ShopData.SHOPTYPE.COIN)
		{
			_priceLabel.gameObject.SetActive(true);
			unitIcon.gameObject.SetActive(false);
		}
		else
		{
			_priceLabel.gameObject.SetActive(false);
			unitIcon.gameObject.SetActive(true);

			if (_imageLoader != null)
			{
				imageLoader.LoadTexture (unitIcon, _data.priceIconUrl);
			}

			// Copying the bottom gradient colour to the top makes the price text a single flat
			// colour.
			_price.gradientTop = _price.gradientBottom;
		}

		// 購入/交換
		bool isPurchaseType = ShopData.Utility.isPurchaseType(shopType);
		buyButtonLabel.text = Localization.Get(isPurchaseType ? "SHOP_BUY" : "SHOP_EXCHANGE");

		// 残交換回数
		remainLabel.gameObject.SetActive(data.limit > 0);
		remainLabel.text = string.Format("{0}/{1}", data.limit-data.tradeCount, data.limit);

		// 所持数
		if (data.setflg == 0 && data.itemList.Count == 1 && shopType != ShopData.SHOPTYPE.PACK) {
			// 表示に商品情報を使用しているため、itemList[0]として固定
			userOwnNumLabel.text = Localization.Format("SHOP_HAVE_COUNT_FORMAT", data.itemList[0].own);
			// Owned count needs a single non-set item outside PACK shops; items and skills always
			// show it, and cards show it only when their master character is of skill type.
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

		if(data.isSoldOut)
		{
			soldOutMask.SetActive(true);
			// The description mask covers the button only when the button is shown.
			descButtonMask.SetActive(descButton.activeSelf);
			saleTypeSprite.gameObject.SetActive(false);
			buyButton.spriteName = "common_btn_type01_gray";
		}
		else
		{
			soldOutMask.SetActive(false);
			descButtonMask.SetActive(false);
			saleTypeSprite.gameObject.SetActive( data.isSale || data.isNew || data.isFirstPressLimited );
			// When several flags hold, sale wins over new, and new wins over first-press.
			if(data.isSale)
			saleTypeSprite.spriteName = "shop_icon_sale";
			else if(data.isNew)
			saleTypeSprite.spriteName = "shop_icon_new";
			else if(data.isFirstPressLimited)
			saleTypeSprite.spriteName = "shop_icon_first";

			buyButton.spriteName = string.Format("common_btn_type01_{0}", isPurchaseType ? "red" : "green");
		}

		// Other plate types keep the current sprites.
		switch(data.plateType)
		{
			case ShopData.LineupItem.PlateType.NORMAL:
			maskSprite.spriteName = bgSprite.spriteName = "plate_base_l";
			break;

			case ShopData.LineupItem.PlateType.RAINBOW:
			maskSprite.spriteName = bgSprite.spriteName = "plate_base_l_sp";
			break;
		}

	}

	// ボタンタップ
	public void OnTapBuyButton()
	{
		// Sold-out rows do not raise onClick.
		if ( false == _data.isSoldOut )
		{
			if ( null != onClick ) onClick(this);
		}
	}

	public void plusBuyedCount()
	{
		_data.tradeCount += 1;
		// The row is sold out once a nonzero limit is reached, e.g. with limit 3 it sells out when
		// the third purchase brings tradeCount to 3; a limit of 0 never sells out.
		_data.isSoldOut = _data.limit != 0 && _data.limit <= _data.tradeCount;
		remainLabel.text = string.Format("{0}/{1}", _data.limit - _data.tradeCount, _data.limit);
		if(_data.isSoldOut)
		{
			soldOutMask.SetActive(true);
			saleTypeSprite.gameObject.SetActive(false);
			buyButton.spriteName = "common_btn_type01_gray";
		}
		else
		{
			// The sale badge and button sprite stay as Init left them in this branch.
			soldOutMask.SetActive(false);
		}
	}

	void Update()
	{
		if ( isFinishToRealPrice ) {
			// 交換アイテムが更新されたら、処理を終わる
			return;
		}

		// 交換アイテムを持っていると、常に_data.tradePriceの値が更新され続けているよう。
		// なので、値がちゃんと入った時点で値段を格納する。
		_price.text = _data.tradePrice.ToString();
		// A zero or negative price keeps the refresh running on the next frame.
		if (int.Parse(_price.text) > 0) {
			isFinishToRealPrice = true;
		}

	}

	/// <summary>
	/// 詳細表示ボタンをタップした際の挙動
	/// </summary>
	public void OnClickDeskButton ()
	{
		string accouceId = string.Empty;
		// The shop id is passed as the announcement id only when the icon has no mid and is an
		// announcement; otherwise it stays empty.
		if ( _data.iconData.mid == 0 && _data.iconData.announce_flg == true ) {
			accouceId = _data.shopId;
		}
		SceneManager.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam((int)_data.iconData.mid, _data.iconData.announce_flg, accouceId));

	}
}
