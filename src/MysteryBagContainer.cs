/*
 * Builds one box entry in the mystery bag list. It sets the box's item icon, then shows either the
 * box's note text or a grid of MysteryBagItem rows made from the box's items. It sizes the
 * background to fit whichever is shown. A limited box with nothing left gets a mask over it. The
 * title adds a remaining/limit count only for limited boxes.
 */
using UnityEngine;

/// <summary>ミステリーバッグコンテナ</summary>
public class MysteryBagContainer : MonoBehaviour
{
	/// <summary>アイテム</summary> 
	[SerializeField] private UIGrid grid;
	/// <summary>情報</summary> 
	[SerializeField] private UILabel infoText;
	/// <summary>背景</summary> 
	[SerializeField] private UIWidget container;
	/// <summary>プレファブ</summary> 
	[SerializeField] private GameObject itemPrefab;
	/// <summary>ラベル</summary> 
	[SerializeField] private UILabel titleLabel;
	/// <summary>アイコン</summary> 
	[SerializeField] private ItemIcon itemIcon;
	/// <summary>マスク</summary> 
	[SerializeField] private GameObject maskPanel;
	/// <summary>マスクスプライト</summary> 
	[SerializeField] private UISprite maskSprite;

	/// <summary>初期化</summary>
	public void Init(BonusData.Loaders loaders, MysteryBag.BagInfo bagInfo)
	{
		itemIcon.Init(loaders.itemAsset, BonusData.ITEMCATEGORY.ITEM, 0, (int)bagInfo.mid);

		int height = 0;
		if(!string.IsNullOrEmpty(bagInfo.info))
		{
			grid.gameObject.SetActive(false);
			infoText.gameObject.SetActive(true);
			infoText.text = bagInfo.info;

			var pos = infoText.transform.localPosition;
			// The height runs from the container top down to the label's bottom, plus a 20-unit
			// margin; a label at y = -50 with height 100 gives 50 + 100 + 20 = 170.
			height = (int)(-pos.y + infoText.height + 20.0f);
		}
		else
		{
			grid.gameObject.SetActive(true);
			infoText.gameObject.SetActive(false);

			foreach(var item in bagInfo.items)
			{
				var obj = NGUITools.AddChild(grid.gameObject, itemPrefab);
				var elem = obj.GetComponent<MysteryBagItem>();
				elem.Init(loaders, item);
			}
			grid.Reposition();

			// The height counts every grid child times the cell height; with the grid at y = -40,
			// 3 items and cellHeight 60 it is 40 + 180 + 20 = 240.
			height = (int)(-grid.transform.localPosition.y + grid.transform.childCount * grid.cellHeight + 20.0f);
		}
		container.height = height;

		// A max of 0 means no limit, so the mask appears only when a limit exists and num is zero
		// or below; the mask is sized to the same height as the container.
		if(bagInfo.max > 0 && bagInfo.num <= 0)
		{
			maskPanel.gameObject.SetActive(true);
			maskSprite.height = height;
		}
		else
		{
			maskPanel.gameObject.SetActive(false);
		}

		if(bagInfo.max > 0)
		{
			titleLabel.text = string.Format("{0} ({1}/{2})", bagInfo.title, bagInfo.num, bagInfo.max);
		}
		else
		{
			titleLabel.text = bagInfo.title;
		}
	}
}
