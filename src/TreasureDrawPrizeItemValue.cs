/*
 * Sets one prize text and returns the widget height, so that the caller can size its container.
 */
using UnityEngine;

public class TreasureDrawPrizeItemValue : MonoBehaviour
{
	[SerializeField] private UIWidget widget = null;
	[SerializeField] private UILabel valueLabel = null;

	public int Init(string value)
	{
		valueLabel.text = value;
		return widget.height;
	}
}
