/*
 * Sets up one gacha purchase button from a GachaData.GachaTable record and passes presses on to a
 * listener. Init must run first: it stores the record, loads the pay-item icon into each coin
 * texture, picks the button sprite from the gacha and pay type, fills the price and popup labels,
 * and enables or disables the button by the pull limit. OnPressGacha later hands that stored
 * record to onExecute when one is assigned.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Gacha {
    public class GachaExecuteButton : MonoBehaviour {

        /// <summary>
        /// Called with the record stored by Init when the button is pressed.
        /// </summary>
        internal delegate void OnClickGachaExecute (GachaData.GachaTable data);

        internal OnClickGachaExecute onExecute = null;

        [SerializeField]
        internal GachaListItem.GTYPE gType;

        [SerializeField]
        Commons.LongTap button;

        [SerializeField]
        UISprite	buttonSprite;

        [SerializeField]
        List<UITexture>	coinTexture;

        [SerializeField]
        UILabel		defaultPrice;
        [SerializeField]
        UILabel		specialPrice;

        [SerializeField]
        UIGrid		priceGrid;
        [SerializeField]
        UILabel		countLabel;

        GachaData.GachaTable data;


        internal void Init ( GachaData.GachaTable data, ImageLoader imageLoader ) {
            // A null record hides the whole button and leaves the stored data unset.
            if ( data == null ) {
                gameObject.SetActive( false );
                return;
            }

            this.data = data;

            //  支払いアイコン取得
            foreach ( UITexture t in coinTexture ) imageLoader.LoadTexture( t, data.payItemUrl, false );

            //  ボタン画像
            switch ( data.gachaType ) {
            case GachaData.GACHATYPE.SINGLE:    //  1連ガチャ
                // Only paid-only coin single pulls change sprite; every other single pull keeps
                // the sprite set on the prefab.
                if ( data.payType == GachaData.PAYTYPE.COIN && data.isPaidOnly ) {
                    buttonSprite.spriteName = "gacha_btn_sp_s";
                    buttonSprite.MakePixelPerfect();
                }
                break;
            case GachaData.GACHATYPE.MULTI:     //  10連ガチャ
                if ( data.payType == GachaData.PAYTYPE.COIN ) {
                    buttonSprite.spriteName = data.isPaidOnly?	"gacga_btn_sp_l" : "gacga_btn_l";
                } else {
                    buttonSprite.spriteName = "gacha_btn_10ren";
                    buttonSprite.MakePixelPerfect();
                    // The non-coin 10-pull layout moves the price grid down to y = -66 and keeps
                    // its x and z.
                    Vector3 vec = priceGrid.transform.localPosition;
                    priceGrid.transform.localPosition = new Vector3( vec.x, -66f, vec.z );
                }
                break;
            }

            string unit = Localization.Get( data.isTicket? "CMN_CARD_UNIT" : "CMN_ITEM_UNIT" );

            // The old price shows only when diff_price is set and differs from the current price:
            // diff 300 with now 250 shows both labels, while diff 250 with now 250 hides it.
            if ( data.diff_price != 0 && data.diff_price != data.priceNow ) {
                defaultPrice.gameObject.SetActive( true );
                defaultPrice.text = string.Format( "{0}{1}", data.diff_price, unit );
            }
            else defaultPrice.gameObject.SetActive( false );

            specialPrice.text = string.Format( "{0}{1}", data.priceNow, unit );
            // Runs after defaultPrice is shown or hidden, so the grid lays out only the labels
            // that are visible.
            priceGrid.Reposition();

            if ( !string.IsNullOrEmpty( data.popup_text ) ) {
                countLabel.gameObject.SetActive( true );
                countLabel.text = data.popup_text;
            }
            else countLabel.gameObject.SetActive( false );

            // A limitNum of 0 means no limit; otherwise the button stays enabled while count <=
            // limitNum, so with a limit of 3 a count of 3 is enabled and a count of 4 is disabled.
            button.isEnabled = ( data.limitNum == 0 || data.count <= data.limitNum );
        }


		public void OnPressGacha () {
            // If Init never ran or got null, data is still null and the listener receives null.
            if ( onExecute != null ) onExecute( data );
		}
	}

}
