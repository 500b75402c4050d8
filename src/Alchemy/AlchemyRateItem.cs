/*
 * Shows a color's title and rate in a row, with the rate as count times 10 percent, so a count of
 * 3 shows "30%"; a null value shows a blank name and "--%".
 */
using UnityEngine;

namespace Alchemy
{
	public class AlchemyRateItem : MonoBehaviour
	{
		[SerializeField] UILabel nameLabel;
		[SerializeField] UILabel rateLabel;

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
}
