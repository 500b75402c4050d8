/*
 * A preliminary-round result cell: it sets the round name and day from a round number, toggles a
 * mask overlay and passes star results to its ResultStar.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tournament
{
	public class ResultItemNormal : MonoBehaviour
	{
		[SerializeField] private ResultStar stars = null;
		[SerializeField] private UILabel roundLabel = null;
		[SerializeField] private UILabel dayLabel = null;
		[SerializeField] private UISprite maskSprite = null;

		/// <summary>
		/// Rounds 1 to 3 are days 1 to 3 of the first preliminary. Rounds 4 and 5 are days 1 and 2
		/// of the second (value minus 3). Any other value leaves both labels unchanged.
		/// </summary>
		public int round
		{
			set
			{
				switch (value)
				{
					case 1:
					case 2:
					case 3:
						roundLabel.text = Localization.Get("TNMT_FIRST_PRE_ROUND");
						dayLabel.text = Localization.Format("CMN_DAYS_FORMAT", value);
						break;
					case 4:
					case 5:
						roundLabel.text = Localization.Get("TNMT_SECOND_PRE_ROUND");
						dayLabel.text = Localization.Format("CMN_DAYS_FORMAT", value - 3);
						break;
				}
			}
		}

		public bool mask
		{
			set
			{
				maskSprite.gameObject.SetActive(value);
			}
		}

		public List<ResultStar.TYPE> results
		{
			set
			{
				stars.Set(value);
			}
		}
	}
}
