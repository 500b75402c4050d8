/*
 * Confirms a coin purchase in the colosseum. AddAssets prepares a fixed bonus item for the icon.
 * IconInitPopup needs AddAssets to have run first, and fills the title, the message and the before
 * and after amounts. A Yes press is forwarded to onClickYes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ColosseumPopupBuyConfirm : ShopConfirmPopup
{
    public OnClickCallback onClickYes;

    private BonusData.Loaders loaders;
    private BonusData.Item itemData;
    private string defaultColor;

    public void AddAssets(AssetBundleLoader loader)
    {
        loaders = new BonusData.Loaders(loader);

        IDictionary<string, object> itemDic = new Dictionary<string, object>();
        itemDic.Add("category", 1.ToString());
        itemDic.Add("mid", 700001.ToString());  // アニエテ
        itemData = new BonusData.Item(loaders, itemDic);
    }

    // 消費アイテム購入 確認ポップアップ
    public void IconInitPopup(ItemIconAsset itemAsset, int ticket_price, int currency)
    {
        string confirmStr = Localization.Get("CMN_COIN");
        confirmTitle.text = Localization.Get("CLSM_BUY_CONFIRM");
        afterLabel.text = Localization.Get("CLSM_BUY_AFTER_HAVE_COUNT");
        confirmMessage.text = Localization.Format("CLSM_BUY_NO_HAVE_FORMAT", Localization.Get("BATTLE_TICKET"), System.Environment.NewLine, confirmStr, ticket_price);

        messageAdjust.Reposition();

        beforeOwn.num = currency;
        // Nothing limits this value: currency 500 and price 100 give 400, and a price above the
        // currency gives a negative number.
        afterOwn.num = currency - ticket_price;
        
        // 抽選券の個数見やすくする為SetContentsLabelで文字色を設定
        SetContentsLabel();

        // Uses the loaders and item created in AddAssets.
        icon.Init(loaders, itemData, false);
    }

    public override void OnClickYes()
    {
        if(onClickYes != null)
        {
            onClickYes();
        }
    }
}
