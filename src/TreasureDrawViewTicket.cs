/*
 * Shows the ticket count, maximum and date text from a server response, and lists the tickets
 * three per row in a recycling scroll list. OnReceiveResponse builds the view data, sets the index
 * range and creates the first row objects. The scroll content then calls OnInitializeItem to
 * refill reused rows by their real index. OnLoadAsset re-sorts the rows and resets the scroll
 * position.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreasureDrawViewTicket : TreasureDrawView
{
    [SerializeField]
    private UILabel numLabel;
    [SerializeField]
    private UILabel maxLabel;
    [SerializeField]
    private UILabel dateLabel;
    [SerializeField]
    private UIScrollContent scrollContent;
    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private GameObject listItem;

    private TreasureDrawData.TicketViewData viewData;

    public override void OnReceiveResponse(AssetBundleLoader loader, IDictionary<string, object> data)
    {
        this.viewData = new TreasureDrawData.TicketViewData(data);

        this.numLabel.text = viewData.numTicket;
        this.maxLabel.text = viewData.maxTicket;
        this.dateLabel.text = viewData.dateText;

        // For example, 7 tickets give ceil(7/3) = 3 rows and a maxIndex of 2. With no tickets,
        // maxIndex is -1 and no rows are created.
        var totalItem = Mathf.CeilToInt(viewData.tickets.Count / 3f);
        this.scrollContent.onInitializeItem = OnInitializeItem;
        this.scrollContent.minIndex = 0;
        this.scrollContent.maxIndex = totalItem - 1;

        // At most 16 row objects are created; further rows are shown by the scroll content reusing
        // these objects through onInitializeItem.
        int loop = System.Math.Min(totalItem, 16);
        for (int n = 0; n < loop; ++n)
        {
            GameObject go = NGUITools.AddChild(this.scrollContent.gameObject, this.listItem);
            this.OnInitializeItem(go, 0, n);
        }
    }

    private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
    {
        var listItem = obj.GetComponent<TreasureDrawListItem>();
        if (listItem != null)
        {
            int itemIndex = realIdx * 3;
            int range = 3;
            // For example, with 7 tickets and realIdx 2: itemIndex is 6 and left is 7 - 9 = -2, so
            // range becomes 1 and the row shows only the last ticket.
            var left = viewData.tickets.Count - (itemIndex + range);
            if (left <= 0)
            {
                range = viewData.tickets.Count - itemIndex;
            }

            listItem.Init(viewData.tickets.GetRange(itemIndex, range));
        }
    }

    public override void OnLoadAsset(AssetBundleLoader loader)
    {
        this.scrollContent.SortBasedOnScrollMovement();
        this.scrollView.ResetPosition();
    }
}
