/*
 * A final-round result cell that toggles a mask overlay and passes a list of star results to its
 * ResultStar to draw.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tournament
{
	public class ResultItemFinal : MonoBehaviour
	{
		[SerializeField] private ResultStar stars = null;
		[SerializeField] private UISprite maskSprite = null;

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
