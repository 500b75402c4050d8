using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The event shop's currency bar: one row (icon and the amount held) for each event currency that
/// the shown lineup's costs use, rebuilt whenever the selected event changes.
/// </summary>
public class ShopEventCurrencyViewer : MonoBehaviour
{
	[SerializeField] private UIGrid grid;
	[SerializeField] private GameObject itemPrefab;

	internal void Init(ImageLoader imageLoader, List<ShopData.LineupItem> items, List<ShopData.ShopEventData.EventCurrency> currency)
	{
		grid.transform.DestroyChildren();
		if (currency == null || items == null)
		{
			return;
		}
		foreach (var cur in currency.Where(c => items.Any(i => i.costs.Any(k => k.mid == c.mid))))
		{
			GameObject row = NGUITools.AddChild(grid.gameObject, itemPrefab);
			row.name = "currency" + cur.mid;
			row.GetComponent<UILabel>().text = cur.num.ToString("#,0");
			if (imageLoader != null && cur.url != null)
			{
				imageLoader.LoadTexture(NGUITools.AddChild<UITexture>(row), cur.url, false);
			}
		}
		grid.Reposition();
	}
}
