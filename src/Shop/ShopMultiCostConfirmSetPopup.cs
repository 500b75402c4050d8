/*
 * Set-product variant of the confirm popup. It fills a scrollable label with one formatted line
 * per bundled item and rewinds the scroll view whenever the contents are set or the popup is
 * re-enabled.
 */
using UnityEngine;

namespace Shop
{
	internal class ShopMultiCostConfirmSetPopup : ShopMultiCostConfirmPopup
	{
		[SerializeField]
		private UIScrollView _scrollView;

		[SerializeField]
		private UILabel _contents;

		protected override void SetContentsLabel()
		{
			_contents.text = string.Empty;
			foreach(ShopData.LineupItem.ItemInfo itemInfo in data.itemList)
			{
				_contents.text += Localization.Format("SHOP_SET_ITEM_VIEWER_FORMAT", itemInfo.name, itemInfo.num);
			}
			_scrollView.ResetPosition();
		}

		protected override void ResetPosition()
		{
			base.ResetPosition();
			_scrollView.ResetPosition();
		}
		
	}
}
