/*
 * Lists every item in a set, one formatted line per itemList entry, and resets the scroll position
 * after filling and whenever the component is enabled.
 */
using UnityEngine;

/// <summary>
/// コインを交換するアイテムの個数に応じて変える
/// </summary>
public class ShopConfirmSetPopup : ShopConfirmPopup
{
	[SerializeField]
	private UIScrollView _scrollView;

	[SerializeField]
	private UILabel _contents;

	protected override void SetContentsLabel()
	{
		_contents.text = string.Empty;

		foreach(var item in _lineupItem.itemList){
			_contents.text += Localization.Format("SHOP_SET_ITEM_VIEWER_FORMAT", item.name,item.num);
		}

		_scrollView.ResetPosition();
	}

	private void OnEnable()
	{
		_scrollView.ResetPosition();
	}
}
