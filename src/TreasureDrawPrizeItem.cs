/*
 * Shows a prize category with its count and creates one value row per prize under a table. The
 * widget height grows to the sum of the row heights.
 */
using UnityEngine;

public class TreasureDrawPrizeItem : MonoBehaviour
{
	[SerializeField] private UIWidget widget = null;
	[SerializeField] private UILabel categoryLabel = null;
	[SerializeField] private UILabel numLabel = null;
	[SerializeField] private UITable itemTable = null;
	[SerializeField] private GameObject prizeValue = null;

	public void Init(TreasureDrawData.PrizeTicket data)
	{
		categoryLabel.text = data.category;
		numLabel.text = Localization.Format("CMN_CARD_UNIT_FORMAT", data.num);

		// This sums the row heights. For example, three rows 30 high give 90.
		int height = 0;
		foreach(string value in data.prizes)
		{
			TreasureDrawPrizeItemValue item = NGUITools.AddChild(itemTable.gameObject, prizeValue).GetComponent<TreasureDrawPrizeItemValue>();
			height += item.Init(value);
		}
		itemTable.Reposition();
		// The height only grows; it never drops below the prefab's own height.
		if(widget.height < height)
		{
			widget.height = height;
		}
	}

}
