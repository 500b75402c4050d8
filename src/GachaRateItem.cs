/*
 * Displays a text line and a fixed set of rate rows, colouring and marking the rows flagged as
 * raised rates.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaRateItem : MonoBehaviour
{
	[System.Serializable]
	public class Rate {
		public UILabel label;
		public UISprite upMark;
	}

	[SerializeField]
	private UILabel textLabel;
	[SerializeField]
	private List<Rate> rates = new List<Rate>();

	private static Color normalColor = new Color32(0x45, 0x25, 0x10, 0xff);
	private static Color upColor = new Color32(0xeb, 0x00, 0x00, 0xff);

	public void SetText(string txt)
	{
		this.textLabel.text = txt;
	}

	public void SetRatingTable(List<GachaData.RateData> data)
	{
		// Rows beyond data.Count are blanked and unmarked, and entries beyond the row count are
		// ignored; e.g. 3 rows with 2 entries leave row 3 empty.
		for(int i = 0; i < this.rates.Count; i++) {
			Rate rate = this.rates[i];
			bool up = false;
			if(i < data.Count) {
				rate.label.text = data[i].rate;
				up = data[i].up;
			} else {
				rate.label.text = string.Empty;
			}
			rate.label.color = (up) ? upColor : normalColor;
			rate.upMark.gameObject.SetActive(up);
		}
	}
}
