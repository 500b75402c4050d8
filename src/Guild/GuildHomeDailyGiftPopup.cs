/*
 * Shows the result of the guild's daily gift. When receiveFlag is true, it fills the icon and a
 * name line from the gift's name and count and plays a spine effect loaded through the given
 * loaders; when false, it only shows the not-received state. The loaders and data are kept so the
 * gift list button can open GuildHomeGiftList with them.
 */
using UnityEngine;

namespace Guild
{
    /// <summary>
    /// ギルドホームのデイリー受け取り演出ポップアップ
    /// </summary>
    public class GuildHomeDailyGiftPopup : MonoBehaviour
    {
        [SerializeField]
        private MultiTypeIcon giftIcon;
        [SerializeField]
        private UILabel giftName;
        [SerializeField]
        private GameObject giftEnable;
        [SerializeField]
        private GameObject giftDisable;
        [SerializeField]
        private GuildHomeGiftList giftList;
        [SerializeField]
        private SpineUtility spine;

        /// <summary>
        /// Kept from Show for OnClickGiftListBtn, which therefore works only after Show has run.
        /// </summary>
        private BonusData.Loaders loaders;
        private GuildData.GuildHomeData homeData;

        public void Show(BonusData.Loaders loaders, GuildData.GuildHomeData _data, bool receiveFlag)
        {
            this.homeData = _data;
            this.loaders = loaders;

            this.gameObject.SetActive( true );

            if( receiveFlag == true )
            {
                // 受け取ったボーナスを表示
                giftIcon.Init( loaders, _data.dailyGift, false );
                // The line is formatted from the dailyGift name and num through the
                // CMN_GET_ITEMS_UNIT_FORMAT localization entry.
                giftName.text = Localization.Format( "CMN_GET_ITEMS_UNIT_FORMAT", _data.dailyGift.name, _data.dailyGift.num );
                giftEnable.SetActive( true );
                giftDisable.SetActive( false );

                // 演出を表示
                spine.Create( SpineUtility.Load( new SpineUtility.SpineAssetDirect( "quest/result/first_bonus" , "radiation" ) , this.loaders.loader ) , "radiation" );
            }
            else
            {
                // 受け取れなかったボーナス
                giftEnable.SetActive( false );
                giftDisable.SetActive( true );
            }
        }

        /// <summary>
        /// OKボタン
        /// </summary>
        public void OnClickOKBtn()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// ギフト一覧へ
        /// </summary>
        public void OnClickGiftListBtn()
        {
            gameObject.SetActive(false);
            // This popup hides itself before the gift list opens and is passed to the list as its
            // first argument.
            giftList.Init(this, loaders, homeData);
        }

    }
}
