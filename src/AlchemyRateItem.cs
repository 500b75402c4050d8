/*
 * Shows a color's name and rate, where the rate is count times ten, so a count of 3 reads 30%; a
 * null value shows a blank name and --%.
 */
using UnityEngine;

public class AlchemyRateItem : MonoBehaviour
{
	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private UILabel rateLabel;

	public Alchemy.ColorInfo data
	{
		set
		{
			if (value != null)
			{
				nameLabel.text = Localization.Format("CMPS_ALCHEMY_NAME_FORMAT", value.title);
				rateLabel.text = string.Format("{0}%", value.count * 10);
			}
			else
			{
				nameLabel.text = string.Empty;
				rateLabel.text = "--%";
			}
		}
	}
}
