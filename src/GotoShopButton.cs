/*
 * A shop shortcut button. Init sets the sale badge from a number and binds the tap, and the tap
 * opens the shop scene that matches the configured shop type.
 */
using UnityEngine;

// 現在ショップへ遷移するための専門ボタンのような感じになっている
// 汎用化を考える必要がありそうだが、商品が増えていくごとに対応を行えないといけないので増やすたびにここに記入していく
public class GotoShopButton : MonoBehaviour
{
	// どのボタンがタップされたか切り替えるための変数
	[SerializeField] private ShopData.SHOPTYPE shopType;

	// おすすめアイコン表示するため（一応どのボタンに表示させるかエディタから切り替え可能）
	[SerializeField] private UISprite saleTypeMark;

	/// <summary>
	/// Read-only, so the shop type can be set only in the editor.
	/// </summary>
	public ShopData.SHOPTYPE ShopType
	{
		get { return shopType; }
	}

	/// <summary>
	/// 0なら非表示 1 = 「おすすめ」　2 = 「NEW」　3 = 「初回キャンペーン」
	/// </summary>
	public void Init(int saleType)
	{
		// もしタグ付けされてなかったらnull
		if(saleTypeMark != null)
		{
			// もし0なら非表示に			当たり前だが0以外なら表示
			saleTypeMark.gameObject.SetActive(saleType != 0);

			// 表示しているときだけsaleTagをここで切り替えておく
			if(saleTypeMark.gameObject.activeSelf)
			{
				// A value of 4 or more shows the badge but leaves the previous sprite unchanged.
				switch(saleType)
				{
					// 1が来たらおすすめに切り替え
					case 1:
						saleTypeMark.spriteName = "shop_icon_sale_02";
						break;
					// 2が来たらNEWに切替
					case 2:
						saleTypeMark.spriteName = "shop_icon_new_02";
						break;
					// 3が来たら初回キャンペーンに切り替え
					case 3:
						saleTypeMark.spriteName = "shop_icon_first_02";
						break;
				}
				// スプライトの画像サイズに対して正確なドット絵にする
				saleTypeMark.MakePixelPerfect();		// ちょうどいい感じに画像がおさまらないときは、atlasを再生成するタイミングなので注意
			}
		}

		// ここから下はコード
		Commons.LongTap longTap = gameObject.GetComponent<Commons.LongTap>();
		// Clearing first means Init can be called again without adding the same handler twice.
		longTap.onTap.Clear();
		// ボタンが押されたらOnClickGotoShopButtonへ遷移するための関数
		longTap.onTap.Add(new EventDelegate(OnClickGotoShopButton));
	}

	/// <summary>
	/// GotoShopButtonを継承しているボタンを押したときに
	/// どの箇所に遷移するか切り替える
	/// </summary>
	public void OnClickGotoShopButton()
	{
		switch(shopType)
		{
			// 「石」でタップされたら
			case ShopData.SHOPTYPE.COIN:
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShopCharge, null);
				break;
			// 「神器」でタップされたら
			case ShopData.SHOPTYPE.ITEM:
			// 「パック」でタップされたら
			case ShopData.SHOPTYPE.PACK:
				// ITEM and PACK both open the basic shop, with the shop type passed so that the
				// right tab is chosen.
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShopBasic, new ShopBase.BootParam(shopType));
				break;
			// 「イベント」でタップされたら
			case ShopData.SHOPTYPE.EVENT:
				// EVENT opens the event shop with false, while the types in the next case and any
				// other type open it with true.
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShopEvent, new Shop.ShopEvent.BootParam(false));
				break;
			// それ以外でタップされたら
			case ShopData.SHOPTYPE.MEDAL:
			case ShopData.SHOPTYPE.MAGIC_ORE:
			case ShopData.SHOPTYPE.PIECE:
			default:
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShopEvent, new Shop.ShopEvent.BootParam(true));
				break;
		}
	}
}
