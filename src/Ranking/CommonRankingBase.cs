/*
 * Blocks the callback-only Show at compile time, leaving an overload with category, type and
 * subtype that only opens the popup.
 */
using UnityEngine;

namespace Ranking
{
	public class CommonRankingBase : RankingPopup
	{
		[SerializeField]
		UILabel titleLabel;

		[System.Obsolete("cannot use this function.", true)]
		public override void Show(UIPopup.Callback callback){
			
		}

		public virtual void Show(RANKCATEGORY category, int type, int subtype, UIPopup.Callback callback){
			base.Show (callback);
		}
	}
}
