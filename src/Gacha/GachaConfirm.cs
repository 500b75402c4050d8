/*
 * Fills the confirmation panel shown before a gacha pull. Show stores the gacha entry and sets the
 * name and cost labels. For COIN it fills the coin view, splitting the cost between free and paid
 * coins, and otherwise the normal view with the held item count. Each Wallet shows a before and
 * after balance with the pay item's icon, and GetData and SetData read or replace the stored
 * entry.
 */
using UnityEngine;

namespace Gacha
{
    ///////////////////////////////////////////////////////////////////////////
    // UI ガチャ直前確認
    public class GachaConfirm : MonoBehaviour
    {
        [SerializeField] private UITable labelTable = null;

        // プリセットガチャの消費数ラベル (10回引※32個消費)
        [SerializeField] private UILabel consumeItemLabel = null;
        // ガチャ名ラベル
        [SerializeField] private UILabel gachaNameLabel = null;

        // ガチャ消費数表示 ノーマル
        [SerializeField] private GameObject normalCostView = null;
        // ガチャ消費数表示 石
        [SerializeField] private GameObject coinCostView = null;

        // ガチャ消費数表示情報 ノーマル
        [SerializeField] Wallet normalWallet = null;
        // ガチャ消費数表示情報 石/有料石
        [SerializeField] Wallet paidCoinWallet = null;
        // ガチャ消費数表示情報 石/無料石
        [SerializeField] Wallet freeCoinWallet = null;
        // ガチャ消費数情報 石説明文
        [SerializeField] UILocalize coinCostDescLabel = null;

        /// <summary>
        /// Marked serializable so that each Wallet field's labels and textures are set in the Unity
        /// inspector.
        /// </summary>
        [System.Serializable]
        class Wallet
        {
            [SerializeField] UILabel beforeLabel = null;
            [SerializeField] UILabel afterLabel = null;
            [SerializeField] UITexture unitTexture1 = null;
            [SerializeField] UITexture unitTexture2 = null;

            internal void Init(int before, int after, ImageLoader imgLoader, string imgUrl)
            {
                // "#,0" groups thousands by the current culture, so 12345 shows as 12,345 in
                // en-US, and negative values keep their minus sign.
                beforeLabel.text = before.ToString("#,0");
                afterLabel.text = after.ToString("#,0");

                Color value;
                // A negative after balance, meaning the cost exceeds what is held, turns the label
                // red, while zero or more stays yellow.
                if (ColorUtility.TryParseHtmlString(after <= -1 ? "#FF0000" : "#FFFF00", out value))
                    afterLabel.color = value;

                imgLoader.LoadTexture(unitTexture1,imgUrl, false);
                imgLoader.LoadTexture(unitTexture2, imgUrl, false);
            }
        }

        // ガチャデータ
        private GachaData.GachaTable data;

        //=============================================================
        internal void Show( GachaData.GachaTopData topData, GachaData.GachaTable data, ImageLoader imageLoader )
        {
            this.data = data;
            gameObject.SetActive( true );

            // Only MULTI gets the localized ten-times prefix, joined to the name with no
            // separator.
            string gachaName = ( data.gachaType == GachaData.GACHATYPE.MULTI ) ?
                                 Localization.Get( "GACHA_10TIMES" ) + data.gname :
                                 data.gname;
            // The total is the unit price times the repeat count, for example 30 × 10 = 300, and
            // it feeds both the label and the wallets.
            int repeat = data.priceNow * data.repeat;
            string costTitleKey = data.isTicket ? "GACHA_CONSUME_CONFIRM_TICKET_FORMAT" : "GACHA_CONSUME_CONFIRM_FORMAT";
            
            consumeItemLabel.text = Localization.Format(costTitleKey, data.payName ,repeat.ToString("#,0"));
            gachaNameLabel.text = gachaName;

            // Reposition runs after both labels change, so the table lays out their new sizes.
            labelTable.Reposition();

            // COIN shows the coin view; every other pay type (ITEM, GRAN) the normal view, whose wallet the else branch fills.
            coinCostView.SetActive( data.payType == GachaData.PAYTYPE.COIN );
            normalCostView.SetActive( data.payType != GachaData.PAYTYPE.COIN );
            if( data.payType == GachaData.PAYTYPE.COIN )
            {
                int consumePaidCoin;
                int consumeFreeCoin;

                // 有料石のみの消費ができるかどうかで処理分岐
                if (data.isPaidOnly)
                {
                    consumeFreeCoin = 0;
                    consumePaidCoin = repeat;
                }
                else {
                    int beforeFreeCoin = topData.freeCoinNum;
                    // Free coins are spent first and the rest comes from paid coins. With a total
                    // of 300 and 120 free coins, 120 free and 180 paid are used. With 500 free
                    // coins, all 300 come from free coins.
                    consumeFreeCoin = (repeat <= beforeFreeCoin) ? repeat : beforeFreeCoin;
                    consumePaidCoin = repeat - consumeFreeCoin;
                }
                // The paid after value goes negative when coins are short, and Wallet.Init then
                // shows it in red.
                paidCoinWallet.Init(topData.paidCoinNum, topData.paidCoinNum - consumePaidCoin, imageLoader, data.payItemUrl);
                freeCoinWallet.Init(topData.freeCoinNum, topData.freeCoinNum - consumeFreeCoin, imageLoader, data.payItemUrl);

                coinCostDescLabel.key = data.isPaidOnly ? "CMN_COIN_CONSUMPTION_REGULATION_2" : "CMN_COIN_CONSUMPTION_REGULATION_1";
            }
            else
            {
                // Any pay type other than COIN subtracts the whole total from have_num.
                normalWallet.Init(data.have_num, data.have_num - repeat, imageLoader, data.payItemUrl);
            }
        }

        //=============================================================
        public void Hide()
        {
            gameObject.SetActive( false );
        }

        //=============================================================
        internal GachaData.GachaTable GetData()
        {
            return data;
        }

        //=============================================================
        internal void SetData( GachaData.GachaTable d )
        {
            data = d;
        }
    }
}
